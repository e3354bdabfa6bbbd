// The unit routes of the game-server stand-in: a unit's detail (own or another player's), rename, deletion lock,
// the party slots, support unit and current party, and the avatars (another job's look) of a unit.
'use strict';
module.exports = s => {
	const opts = { auth: true, player: true };
	const unitP = (u, unit) => ({ unit: s.unitJson(u, unit), passive_abilities: [] });
	const parties = u => u.parties.map(p => s.partyJson(u, p));
	const partyOf = (u, index) => {
		const party = u.parties.find(p => p.index === +index);
		if (!party) throw new s.ApiError(1, 'パーティが見つかりません。');
		return party;
	};

	s.route('GET', '/api/units/(\\d+)\\.json', opts, c => unitP(c.user, s.ownUnit(c.user, c.params[0])));
	s.route('GET', '/api/units/(\\d+)/others_detail\\.json', opts, c => {
		for (const u of Object.values(s.data.players)) {
			const unit = u.player && u.units.find(x => x.id === +c.params[0]);
			if (unit) return s.unitJson(u, unit);
		}
		throw new s.ApiError(1, '式姫が見つかりません。');
	});

	// A rename draws a new name (other than the current one) from the seed's list and costs change_name_power 神力.
	s.route('POST', '/api/units/(\\d+)/rename\\.json', opts, c => {
		const unit = s.ownUnit(c.user, c.params[0]);
		const cost = s.masters.game_info.change_name_power;
		if (unit.player_unit) throw new s.ApiError(1, '主人公の名前は変更できません。');
		if (c.user.player.point < cost) throw new s.ApiError(1, '神力が足りません。');
		const names = s.data.unit_names.filter(n => n !== unit.name);
		unit.name = names[Math.floor(Math.random() * names.length)];
		c.user.player.point -= cost;
		return { new_name: unit.name };
	});
	for (const [name, flag] of [['deletion_lock', true], ['deletion_unlock', false]]) {
		s.route('POST', '/api/units/(\\d+)/' + name + '\\.json', opts, c => {
			const unit = s.ownUnit(c.user, c.params[0]);
			unit.deletion_lock = flag;
			return unitP(c.user, unit);
		});
	}

	// Every party sent replaces its slots; a unit may stand in one slot of a party only.
	s.route('POST', '/api/units/update_party\\.json', opts, c => {
		const sent = Array.isArray(c.body.parties) ? c.body.parties : [];
		for (const p of sent) {
			const ids = (p.unit_info || []).map(i => i.unit_id).filter(id => id != null);
			for (const id of ids) s.ownUnit(c.user, id);
			if (new Set(ids).size < ids.length) throw new s.ApiError(1, '同じ式姫は一つのパーティに一度しか入れられません。');
		}
		for (const p of sent) {
			const party = partyOf(c.user, p.index);
			for (const i of p.unit_info || []) party.units[i.unit_index] = i.unit_id == null ? null : i.unit_id;
		}
		return parties(c.user);
	});
	s.route('POST', '/api/units/update_current_party\\.json', opts, c => {
		c.user.current_party = partyOf(c.user, c.body.party_index).index;
		return parties(c.user);
	});
	s.route('POST', '/api/units/update_support_unit_id\\.json', opts, c => {
		const party = partyOf(c.user, c.body.party_index);
		party.support_unit_id = c.body.unit_id ? s.ownUnit(c.user, c.body.unit_id).id : 0;
		return parties(c.user);
	});

	// Avatars: a unit may take the look of another shikihime job, once the player has obtained it (avatar_codes).
	const avatarReply = (u, unit) => {
		const json = s.unitJson(u, unit);
		return { face_name_avatar: json.face_name_avatar, job_name_avatar: json.job_name_avatar };
	};
	s.route('GET', '/api/units/(\\d+)/avatars\\.json', opts, c => {
		const unit = s.ownUnit(c.user, c.params[0]);
		return s.masters.job_masters.filter(j => j.shikihime && j.code !== unit.job_code).map(j => ({
			avatar_code: j.code, job_kind: j.kind, job_name: j.name, icon_path: '',
			available: (c.user.avatar_codes || []).includes(j.code), active: unit.avatar_code === j.code
		}));
	});
	s.route('POST', '/api/units/(\\d+)/change_avatar\\.json', opts, c => {
		const unit = s.ownUnit(c.user, c.params[0]);
		const code = +c.body.code;
		if (unit.player_unit || code === unit.job_code || !(c.user.avatar_codes || []).includes(code)) throw new s.ApiError(1, 'その姿には変化できません。');
		unit.avatar_code = code;
		return avatarReply(c.user, unit);
	});
	s.route('POST', '/api/units/(\\d+)/remove_avatar\\.json', opts, c => {
		const unit = s.ownUnit(c.user, c.params[0]);
		delete unit.avatar_code;
		return avatarReply(c.user, unit);
	});
};
