// Stand-in for the game server's production calls: the recipes (data.productions) that turn a piece of equipment into
// another, and producing one: money and items are taken; by success_rate / fumble_rate (percent) the piece becomes the
// recipe's product (result 1), stays (2) or is lost (3).
'use strict';
module.exports = s => {
	const owned = (c, code) => c.user.bag.filter(x => x.code === code).reduce((n, x) => n + x.num, 0);

	s.route('GET', '/api/productions/(\\d+)\\.json', { auth: true, player: true }, c => {
		const e = s.ownPiece(c.user, c.params[0]);
		return s.data.productions.filter(r => r.base_code === e.code).map(r => Object.assign({}, r, {
			required_profession_level: 0, can_produce_level: true, reequipment: e.unit_id ? 1 : 0, enable_item: false,
			success_master: Object.assign({}, s.equipOf(r.success_code), { enchant_count: 0 }), enchant_params: [],
			require_items: r.require_items.map(x => ({ code: x.code, name: s.itemOf(x.code).name, required_num: x.required_num, icon_path: s.itemOf(x.code).icon_path }))
		}));
	});
	s.route('POST', '/api/productions/(\\d+)/produce\\.json', { auth: true, player: true }, c => {
		const u = c.user, e = s.ownPiece(c.user, c.params[0]);
		const r = s.data.productions.find(x => x.code === c.body.code && x.base_code === e.code);
		if (!r) throw new s.ApiError(1, '製造できません。');
		if (u.player.money < r.required_money) throw new s.ApiError(1, '文が足りません。');
		if (r.require_items.some(x => owned(c, x.code) < x.required_num)) throw new s.ApiError(1, '素材が足りません。');
		u.player.money -= r.required_money;
		for (const x of r.require_items) u.bag.find(st => st.code === x.code).num -= x.required_num;
		const base = s.equipOf(e.code), roll = Math.random() * 100;
		const result = roll < r.success_rate ? 1 : roll < r.success_rate + r.fumble_rate ? 3 : 2;
		const unit = e.unit_id && u.units.find(x => x.id === e.unit_id);
		if (result === 1) { e.code = r.success_code; e.enchants = []; }
		if (result === 3) u.equipments.splice(u.equipments.indexOf(e), 1);
		const made = s.equipOf(r.success_code);
		return {
			product: {
				base_equipment_name: base.name, base_equipment_icon_path: base.icon_path, production_equipment_name: made.name,
				production_equipment_icon_path: made.icon_path, production_equipment_max_enchant_count: e.max_enchant_count || 0,
				result: result, kind: r.kind, use_item: false
			},
			equiped_unit: unit && result !== 2 ? s.unitJson(u, unit) : null, new_equip: result === 1 ? s.equipJson(u, e) : null
		};
	});
};
