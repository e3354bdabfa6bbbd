// Using items (the item menu): on a unit (class experience; merit points on the heroine; an attribute's proficiency
// (105, exp_type 1 offense / 2 defense, exp_attr) up to the proficiency table's last level; doping (90) raises the
// heroine's stat of its doping_type by the item's doping_value, random doping (91) a random stat of a 式姫 by it, both
// in the unit's bonus, the random one within the job's bonus cap), on the player (action points, past the maximum),
// item packs (their contents).
'use strict';
module.exports = s => {
	const { route, ApiError, STATS, jobOf, itemOf, nextExp, unitJson, addItem } = s;
	const DOPING = [null, 'hp', 'mp', 'strength', 'dexterity', 'intellect', 'agility', 'mind'];

	// Takes num of the item from the bag; refuses when the bag holds fewer.
	function takeFromBag(u, code, num) {
		const stack = u.bag.find(x => x.code === code);
		if (!(num > 0) || !stack || stack.num < num) throw new ApiError(1, 'アイテムが足りません。');
		stack.num -= num;
		if (stack.num === 0) u.bag.splice(u.bag.indexOf(stack), 1);
	}

	// Class experience: the levels it reaches (up to the last level the exp table lists), with the stat rise they give.
	function gainExp(u, unit, add) {
		const job = jobOf(unit.job_code);
		const before = unitJson(u, unit);
		let exp = (unit.exp || 0) + add, level = unit.job_level || 1, need;
		while (level < s.masters.game_info.level_cap && (need = nextExp(job.exp_group, level)) > 0 && exp >= need) { exp -= need; level++; }
		const times = level - (unit.job_level || 1);
		unit.exp = exp;
		unit.job_level = level;
		const after = unitJson(u, unit);
		const diff = {};
		for (const k of STATS) diff[k] = after['base_' + k] - before['base_' + k];
		return times > 0 ? {
			status_diff: diff, levelup_times: times, add_exp: add, add_merit_point: 0,
			learned_active_abilities: [], learned_passive_abilities: [], learned_heroine_passive_abilities: []
		} : null;
	}

	route('POST', '/api/items/use\\.json', { auth: true, player: true }, c => {
		const u = c.user, b = c.body;
		const unitId = b.item_params ? b.item_params.unit_id : -1;
		const item = itemOf(b.code);
		if (unitId != null && unitId !== -1) {
			const unit = u.units.find(x => x.id === unitId);
			if (!unit) throw new ApiError(1, 'ユニットが見つかりません。');
			if (!item || ![100, 101, 105, 90, 91].includes(item.item_type)) throw new ApiError(1, 'このアイテムはユニットに使えません。');
			if ((item.item_type === 101 || item.item_type === 90) && !unit.player_unit) throw new ApiError(1, '主人公にのみ使えます。');
			if (item.item_type === 91 && unit.player_unit) throw new ApiError(1, '式姫にのみ使えます。');
			const num = b.item_num || 1;
			const attr = (item.exp_type === 1 ? 'offense_attr' : 'defense_attr') + item.exp_attr, attrs = unit.attr_exp || (unit.attr_exp = {});
			if (item.item_type === 105 && (attrs[attr] || 0) >= s.attrMaxExp(attr)) throw new ApiError(1, '熟練度が最大です。');
			const bonus = unit.bonus || (unit.bonus = {}), room = () => (jobOf(unit.job_code).total_cap || 0) - unitJson(u, unit).bonus_total;
			if (item.item_type === 91 && room() <= 0) throw new ApiError(1, 'ボーナス値が上限です。');
			takeFromBag(u, b.code, num);
			if (item.item_type === 105) {
				const gain = Math.min(item.exp_value * num, s.attrMaxExp(attr) - (attrs[attr] || 0));
				attrs[attr] = (attrs[attr] || 0) + gain;
				return { units: [unitJson(u, unit)], exp: gain };
			}
			if (item.item_type === 90 || item.item_type === 91) {
				for (let i = 0; i < num; i++) {
					const k = item.item_type === 90 ? DOPING[item.doping_type] : STATS[Math.floor(Math.random() * STATS.length)];
					bonus[k] = (bonus[k] || 0) + (item.item_type === 90 ? item.doping_value : Math.min(item.doping_value, room()));
				}
				return { units: [unitJson(u, unit)] };
			}
			if (item.item_type === 101) {
				// Merit points, up to the unit's maximum.
				const merit = unit.merit_exp || 0, gain = Math.max(0, Math.min(item.exp_value * num, unitJson(u, unit).merit_exp_max - merit));
				unit.merit_exp = merit + gain;
				return { units: [unitJson(u, unit)], exp: gain };
			}
			const exp = item.exp_value * num;
			const info = gainExp(u, unit, exp);
			const reply = { units: [unitJson(u, unit)], exp: exp };
			if (info) reply.level_up_info = info;
			return reply;
		}
		if (item && item.item_type === 180) {
			takeFromBag(u, b.code, 1);
			for (const p of item.pack_items) addItem(u.bag, p.code, p.count);
			return { items: item.pack_items.map(p => ({ item_master: itemOf(p.code), count: p.count })) };
		}
		if (!item || item.item_type !== 6) throw new ApiError(1, 'このアイテムは使えません。');
		takeFromBag(u, b.code, 1);
		u.player.ap += item.ap_value;
		return {};
	});
};
