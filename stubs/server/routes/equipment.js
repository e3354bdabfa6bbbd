// Stand-in for the game server's equipment calls: the player's equipment list and putting pieces on and off a unit.
'use strict';
module.exports = s => {
	const unitOf = (c, id) => {
		const unit = c.user.units.find(x => x.id === +id);
		if (!unit) throw new s.ApiError(1, 'ユニットが見つかりません。');
		return unit;
	};
	const unitReply = (c, unit) => ({ unit: s.unitJson(c.user, unit), passive_abilities: [] });
	const takeOff = (c, unit, type) => {
		for (const e of c.user.equipments) if (e.unit_id === unit.id && (!type || s.equipOf(e.code).type === +type)) e.unit_id = 0;
	};

	// A unit's detail (its own route file serves it; this one, added after every route file, only when none does).
	setImmediate(() => s.route('GET', '/api/units/(\\d+)\\.json', { auth: true, player: true }, c => unitReply(c, unitOf(c, c.params[0]))));
	s.route('GET', '/api/inventories/all_equipments\\.json', { auth: true, player: true }, c => c.user.equipments.map(e => s.equipJson(c.user, e)));
	// The piece moves to the unit (from its former wearer, if any); the unit's former piece of that type comes off.
	s.route('POST', '/api/units/(\\d+)/equip\\.json', { auth: true, player: true }, c => {
		const unit = unitOf(c, c.params[0]);
		const e = c.user.equipments.find(x => x.id === +c.body.equipment_id);
		if (!e || s.equipOf(e.code).type !== +c.body.type) throw new s.ApiError(1, '装備が見つかりません。');
		takeOff(c, unit, c.body.type);
		e.unit_id = unit.id;
		return unitReply(c, unit);
	});
	s.route('POST', '/api/units/(\\d+)/unequip\\.json', { auth: true, player: true }, c => {
		const unit = unitOf(c, c.params[0]);
		takeOff(c, unit, c.body.type);
		return unitReply(c, unit);
	});
	s.route('POST', '/api/units/(\\d+)/unequip_all\\.json', { auth: true, player: true }, c => {
		const unit = unitOf(c, c.params[0]);
		takeOff(c, unit, 0);
		return unitReply(c, unit);
	});
};
