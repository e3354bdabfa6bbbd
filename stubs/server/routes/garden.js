// The production facilities (garden) of the game-server stand-in. An active facility stacks one product every
// produce_min minutes up to max_stack, counted from its last harvest or activation; producing takes the stack.
'use strict';
module.exports = s => {
	const now = () => Math.floor(Date.now() / 1000);
	const masterOf = g => s.data.garden_facilities.find(f => f.item_code === g.item_code);

	// Stacks made since `since`, and the seconds to the next one (-1 when the facility is idle or full).
	function state(g) {
		const m = masterOf(g), period = m.produce_min * 60;
		if (!g.active) return { stack: 0, left: -1 };
		const made = Math.floor((now() - g.since) / period);
		return made >= m.max_stack ? { stack: m.max_stack, left: -1 } : { stack: made, left: period - (now() - g.since) % period };
	}

	function gardenObjectJson(g) {
		const m = masterOf(g), st = state(g);
		return {
			id: g.id, name: m.name, item_code: g.item_code, collision: 0, icon_path: m.icon_path || '', image_path: '', action_for_garden_object: 0,
			pos_x: 0, pos_y: 0, reverse: false, produceable: true, active: !!g.active, left_sec: st.left, produce_min: m.produce_min,
			stack_count: st.stack, max_stack: m.max_stack
		};
	}

	const gardenOf = u => u.garden || (u.garden = []);
	const find = (u, id) => {
		const g = gardenOf(u).find(x => x.id === id);
		if (!g) throw new s.ApiError(1, '施設が見つかりません。');
		return g;
	};

	s.route('GET', '/api/housings\\.json', { auth: true, player: true }, c => ({ garden_objects: gardenOf(c.user).map(gardenObjectJson) }));

	// The stack becomes money (kind 2), souls (kind 3) or items (kind 1); the facility starts counting again.
	s.route('POST', '/api/produceable_facilities/produce\\.json', { auth: true, player: true }, c => {
		const u = c.user, g = find(u, c.body.garden_object_id), m = masterOf(g), stack = state(g).stack;
		if (stack < 1) throw new s.ApiError(1, 'まだ生産できません。');
		const num = stack * m.produce_num, production = { kind: m.kind, num: num };
		if (m.kind === 2) u.player.money += num;
		else if (m.kind === 3) s.addItem(u.souls, m.produce_code, num);
		else { s.addItem(u.bag, m.produce_code, num); production.master = s.itemOf(m.produce_code); }
		g.since = now();
		return { productions: [production], broken: false, garden_object: gardenObjectJson(g) };
	});

	// Switches each named facility on or off; at most max_active facilities run at once.
	s.route('POST', '/api/produceable_facilities/switch_active\\.json', { auth: true, player: true }, c => {
		const list = (c.body.garden_object_ids || []).map(id => find(c.user, id));
		for (const g of list) {
			if (!g.active && gardenOf(c.user).filter(x => x.active).length >= s.data.garden_max_active) throw new s.ApiError(1, '同時に稼働できる施設は' + s.data.garden_max_active + 'つまでです。');
			g.active = !g.active;
			g.since = now();
		}
		return list.map(gardenObjectJson);
	});
};
