// Stand-in for the server's rental calls: the other players' support units a solo expedition can take along
// (each other player's support unit; friends are data.friends) and the field party set for the next area (kept in
// user.field_party).
'use strict';
module.exports = s => {
	const areFriends = (a, b) => s.data.friends.some(f => f.players.includes(a.player.id) && f.players.includes(b.player.id));
	const ownerOf = unitId => Object.values(s.data.players).find(u => u.player && u.units.some(x => x.id === unitId));
	// A unit as the solo battle reads it: its weapon's attribute and the offense and defense its stats give.
	const fieldUnitJson = (u, unit) => {
		const json = s.unitJson(u, unit);
		const attr = ['attr1', 'attr2', 'attr2', 'attr3', 'attr10', 'attr11', 'attr12'][json.job_kind] || 'attr1';
		json.weapon_attr = attr;
		json.battle_index = unit.id;
		json.battle_effects = s.data.solo.battle_effects;
		json['total_offense_' + attr] = json.total_strength * 10 + json.total_intellect * 5;
		for (const a of ['attr1', 'attr2', 'attr3', 'attr10', 'attr11', 'attr12']) json['total_defense_' + a] = json.total_mind * 3;
		return json;
	};
	const rentals = u => Object.values(s.data.players).filter(o => o !== u && o.player && o.parties && o.parties.some(p => p.support_unit_id));
	const supportOf = o => o.units.find(x => x.id === o.parties.find(p => p.index === o.current_party).support_unit_id);

	s.route('GET', '/api/player_rentals/list\\.json', { auth: true, player: true }, c => rentals(c.user).map(o => Object.assign(s.playerJson(o), {
		player_id: o.player.id, is_friend: areFriends(c.user, o), support_unit: fieldUnitJson(o, supportOf(o))
	})));
	s.route('POST', '/api/player_rentals/set_field_party\\.json', { auth: true, player: true }, c => {
		const u = c.user, owner = ownerOf(c.body.rental_unit_id);
		const party = u.parties.find(p => p.index === c.body.use_party_index);
		if (!party || !owner || owner === u || owner.player.id !== c.body.rental_player_id) throw new s.ApiError(1, 'パーティを設定できません。');
		u.field_party = { party_index: party.index, rental_player_id: owner.player.id, rental_unit_id: c.body.rental_unit_id, area_code: c.body.area_code };
		return s.fieldPartyJson(u);
	});
	// The units the field party takes: the player's party and the rented unit (in the party's fifth slot); with a
	// carrier item (game_info's carrier_one_code / carrier_two_code) held, the second (and third) party's other units.
	s.fieldPartyJson = u => {
		const fp = u.field_party, owner = ownerOf(fp.rental_unit_id);
		const party = u.parties.find(p => p.index === fp.party_index);
		const held = code => (u.important_items || []).some(x => x.code === code && x.num > 0);
		const units = ids => ids.filter(id => id != null).map(id => fieldUnitJson(u, u.units.find(x => x.id === id)));
		const carrier = i => units(u.parties.find(p => p.index === i).units.filter(id => !party.units.includes(id)));
		const json = {
			my_unit: units(party.units),
			rental_unit: Object.assign(fieldUnitJson(owner, owner.units.find(x => x.id === fp.rental_unit_id)), { current_party_index: 5 })
		};
		if (held(s.masters.game_info.carrier_one_code) || held(s.masters.game_info.carrier_two_code)) json.carrier1_unit = carrier(1);
		if (held(s.masters.game_info.carrier_two_code)) json.carrier2_unit = carrier(2);
		return json;
	};
	s.ownerOf = ownerOf;
	s.areFriends = areFriends;
	s.fieldUnitJson = fieldUnitJson;
};
