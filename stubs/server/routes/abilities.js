// Stand-in for the game server's ability calls: setting a unit's active and passive abilities and its AI strategy,
// learning abilities from skill books (one, or several at once).
'use strict';
module.exports = s => {
	const actives = (c, unit) => (c.user.unit_abilities || (c.user.unit_abilities = {}))[unit.id] || (c.user.unit_abilities[unit.id] = []);
	const passives = (c, unit) => (c.user.unit_passives || (c.user.unit_passives = {}))[unit.id] || (c.user.unit_passives[unit.id] = []);
	const unitReply = (c, unit) => ({ unit: s.unitJson(c.user, unit), passive_abilities: [] });
	const unitRoute = (name, handler) => s.route('POST', '/api/units/(\\d+)/' + name + '\\.json', { auth: true, player: true }, c => {
		const unit = s.ownUnit(c.user, c.params[0]);
		handler(c, unit);
		return unitReply(c, unit);
	});

	unitRoute('set_all_active_ability', (c, unit) => {
		for (const a of actives(c, unit)) a.index = 0;
		for (const set of c.body.set_ability || []) {
			const a = actives(c, unit).find(x => x.id === set.ability_id);
			if (a) a.index = set.index;
		}
	});
	unitRoute('unset_all_active_ability', (c, unit) => { for (const a of actives(c, unit)) a.index = 0; });
	unitRoute('set_all_passive_ability', (c, unit) => { for (const p of passives(c, unit)) p.is_set = (c.body.set_ability || []).includes(p.code); });
	unitRoute('unset_all_passive_abilities', (c, unit) => { for (const p of passives(c, unit)) p.is_set = false; });
	s.route('POST', '/api/units/(\\d+)/set_ai_type\\.json', { auth: true, player: true }, c => {
		s.ownUnit(c.user, c.params[0]).ai_type = c.body.ai_type;
		return {};
	});

	// Skill books (item_type 190) are important items: material_item_id is the id of the book's stack there.
	const books = c => c.user.important_items || (c.user.important_items = []);
	const bookOf = (c, id) => {
		const stack = books(c)[+id - 1];
		if (!stack || stack.num <= 0 || s.itemOf(stack.code).item_type !== 190) throw new s.ApiError(1, 'スキル習得書が見つかりません。');
		return stack;
	};
	// A book teaches its ability, or adds exp when learned already; a job that cannot wield the ability's weapon
	// cannot learn it.
	const learnable = (unit, master) => {
		const types = ((s.data.equipable_types || {})[s.jobOf(unit.job_code).kind] || {}).weapon || '';
		return !(master.equipment_type >= 1 && master.equipment_type <= 5) || types.split(',').includes(String(master.equipment_type));
	};
	// A book gives the exp of its ability master's level.
	const study = (c, unit, code, times) => {
		const master = s.masters.active_ability_masters.find(m => m.code === s.itemOf(code).active_ability_code);
		const gain = (s.masters.active_ability_exp_masters.find(r => r.level === master.level) || { base_exp: 0 }).base_exp * times;
		const list = actives(c, unit);
		const had = list.find(a => a.code === master.code);
		return { master: master, had: !!had, learnable: learnable(unit, master), exp: (had ? had.exp : 0) + gain, apply: () => {
			if (had) had.exp += gain;
			else list.push({ id: s.nextId(x => Object.values(x.unit_abilities || {}).flat()), code: master.code, exp: gain, index: 0 });
		} };
	};
	s.route('POST', '/api/units/confirm_acquire_book\\.json', { auth: true, player: true }, c => {
		const unit = s.ownUnit(c.user, c.body.base_unit_id);
		const r = study(c, unit, bookOf(c, c.body.material_item_id).code, 1);
		return { learn_active_ability_master: r.master, is_new_active_ability: !r.had, exp: r.exp };
	});
	s.route('POST', '/api/units/use_acquire_book\\.json', { auth: true, player: true }, c => {
		const unit = s.ownUnit(c.user, c.body.base_unit_id);
		const book = bookOf(c, c.body.material_item_id);
		const r = study(c, unit, book.code, 1);
		if (r.learnable) { r.apply(); book.num--; }
		return { is_success: r.learnable, learn_active_ability_master: r.master, is_new_active_ability: !r.had, unit: s.unitJson(c.user, unit) };
	});
	s.route('POST', '/api/units/bulk_acquire\\.json', { auth: true, player: true }, c => {
		const unit = s.ownUnit(c.user, c.body.unit_id);
		const codes = c.body.use_item_codes || [], counts = c.body.use_item_counts || [];
		const stacks = codes.map((code, i) => {
			const stack = books(c).find(x => x.code === code && s.itemOf(code).item_type === 190);
			if (!stack || stack.num < counts[i] || counts[i] < 1) throw new s.ApiError(1, 'スキル習得書が足りません。');
			if (!study(c, unit, code, 1).learnable) throw new s.ApiError(1, 'このユニットは習得できません。');
			return stack;
		});
		stacks.forEach((stack, i) => { study(c, unit, stack.code, counts[i]).apply(); stack.num -= counts[i]; });
		return { unit: s.unitJson(c.user, unit) };
	});
};
