// Stand-in for the game server's equipment calls: the player's equipment list, putting pieces on and off a unit, and buying and
// selling them (the School's equipment shop).
'use strict';
module.exports = s => {
	const unitReply = (c, unit) => ({ unit: s.unitJson(c.user, unit), passive_abilities: [] });
	const takeOff = (c, unit, type) => {
		for (const e of c.user.equipments) if (e.unit_id === unit.id && (!type || s.equipOf(e.code).type === +type)) e.unit_id = 0;
	};

	s.route('GET', '/api/inventories/all_equipments\\.json', { auth: true, player: true }, c => c.user.equipments.map(e => s.equipJson(c.user, e)));
	// The piece moves to the unit (from its former wearer, if any); the unit's former piece of that type comes off.
	s.route('POST', '/api/units/(\\d+)/equip\\.json', { auth: true, player: true }, c => {
		const unit = s.ownUnit(c.user, c.params[0]);
		const e = c.user.equipments.find(x => x.id === +c.body.equipment_id);
		if (!e || s.equipOf(e.code).type !== +c.body.type) throw new s.ApiError(1, '装備が見つかりません。');
		takeOff(c, unit, c.body.type);
		e.unit_id = unit.id;
		return unitReply(c, unit);
	});
	// Selling a piece (the shops' file's POST /api/shops/sell.json with its type 1-6, id and code): not a worn one, nor
	// one without a price.
	const sellers = s.sellers = s.sellers || {};
	for (let type = 1; type <= 6; type++) sellers[type] = (u, b) => {
		const e = u.equipments.find(x => x.id === b.id && x.code === b.code);
		if (!e) throw new s.ApiError(1, '装備が見つかりません。');
		if (e.unit_id) throw new s.ApiError(1, '装備中の装備は売却できません。');
		if (!(s.equipOf(e.code).sell_price > 0)) throw new s.ApiError(1, 'この装備は売却できません。');
		u.equipments.splice(u.equipments.indexOf(e), 1);
		u.player.money += s.equipOf(e.code).sell_price;
	};
	// The equipment shop (npc 103): count pieces at the shop's money price.
	s.route('POST', '/api/shops/buy\\.json', { auth: true, player: true }, c => {
		const u = c.user, b = c.body;
		const good = s.data.shop_items.find(x => x.npc_code === b.npc_code && x.item_type === b.type && x.code === b.code);
		if (!good || good.item_type === 7 || !(b.count > 0)) throw new s.ApiError(1, '購入できない品物です。');
		if (u.player.money < good.money_price * b.count) throw new s.ApiError(1, '文が足りません。');
		u.player.money -= good.money_price * b.count;
		const bought = [];
		for (let i = 0; i < b.count; i++) {
			const e = { id: s.nextId(x => x.equipments), code: good.code, unit_id: 0, max_enchant_count: 1, enchants: [] };
			u.equipments.push(e);
			bought.push(s.equipJson(u, e));
		}
		return { player: s.playerJson(u), equipments: bought };
	});
	s.route('POST', '/api/units/(\\d+)/unequip\\.json', { auth: true, player: true }, c => {
		const unit = s.ownUnit(c.user, c.params[0]);
		takeOff(c, unit, c.body.type);
		return unitReply(c, unit);
	});
	s.route('POST', '/api/units/(\\d+)/unequip_all\\.json', { auth: true, player: true }, c => {
		const unit = s.ownUnit(c.user, c.params[0]);
		takeOff(c, unit, 0);
		return unitReply(c, unit);
	});
};
