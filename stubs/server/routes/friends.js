// The friend routes of the game-server stand-in: the friend list, a search by display id, offers sent, answered
// and listed, and removal. Friendships (data.friends: {id, players: [a, b]}) and offers (data.friend_offers:
// {id, from, to}) join players by player id.
'use strict';
module.exports = s => {
	const opts = { auth: true, player: true };
	const data = s.data;
	const userOf = id => Object.values(data.players).find(u => u.player && u.player.id === +id);
	const friendsOf = u => data.friends.filter(f => f.players.includes(u.player.id));
	const areFriends = (a, b) => friendsOf(a).some(f => f.players.includes(b.player.id));
	// Another player as the lists show them: the player's fields and the first party's support unit (else the heroine).
	const otherJson = u => {
		const json = s.playerJson(u);
		const party = u.parties.find(p => p.index === 0) || {};
		delete json.configs;
		json.support_unit = s.unitJson(u, u.units.find(x => x.id === party.support_unit_id) || u.units.find(x => x.player_unit));
		return json;
	};
	const refuseFull = (u, message) => {
		if (friendsOf(u).length >= u.player.friend_max_num) throw new s.ApiError(1, message);
	};

	s.route('GET', '/api/friends/list\\.json', opts, c => friendsOf(c.user).map(f => {
		const other = userOf(f.players.find(id => id !== c.user.player.id));
		return Object.assign(otherJson(other), { friend_status: 4, friend_id: f.id, friend_player_id: other.player.id });
	}));
	s.route('POST', '/api/players/search_display_id\\.json', opts, c => {
		const other = Object.values(data.players).find(u => u.player && u.player.display_id === +c.body.display_id);
		if (!other) throw new s.ApiError(1, 'そのIDのプレイヤーは見つかりません。');
		if (other === c.user) throw new s.ApiError(1, 'ご自身のIDです。');
		return otherJson(other);
	});
	s.route('POST', '/api/friends/send_offer\\.json', opts, c => {
		const other = userOf(c.body.send_offer_player_id);
		if (!other || other === c.user) throw new s.ApiError(1, 'そのプレイヤーには申請できません。');
		if (areFriends(c.user, other)) throw new s.ApiError(1, 'すでにフレンドです。');
		if (data.friend_offers.some(o => o.from === c.user.player.id && o.to === other.player.id)) throw new s.ApiError(1, 'すでに申請しています。');
		refuseFull(c.user, 'フレンドの数が上限に達しています。');
		data.friend_offers.push({ id: data.friend_offers.reduce((m, o) => Math.max(m, o.id), 0) + 1, from: c.user.player.id, to: other.player.id });
		return {};
	});
	s.route('GET', '/api/friends/offerd_list\\.json', opts, c => ({
		friend_count: friendsOf(c.user).length, friend_max_count: c.user.player.friend_max_num,
		offerd_list: data.friend_offers.filter(o => o.to === c.user.player.id && userOf(o.from)).map(o =>
			Object.assign(otherJson(userOf(o.from)), { offer_id: o.id, player_id: o.to, from_player_id: o.from }))
	}));
	// answer_type 0 accepts (each goes on the other's list), 1 declines; either way the offer is gone.
	s.route('POST', '/api/friends/answer_offer\\.json', opts, c => {
		const offer = data.friend_offers.find(o => o.id === +c.body.offer_id && o.to === c.user.player.id);
		if (!offer) throw new s.ApiError(1, 'その申請はありません。');
		const other = userOf(offer.from);
		if (+c.body.answer_type === 0 && !areFriends(c.user, other)) {
			refuseFull(c.user, 'フレンドの数が上限に達しています。');
			refuseFull(other, '相手のフレンドの数が上限に達しています。');
			data.friends.push({ id: data.friends.reduce((m, f) => Math.max(m, f.id), 0) + 1, players: [offer.from, offer.to] });
		}
		data.friend_offers.splice(data.friend_offers.indexOf(offer), 1);
		return {};
	});
	s.route('POST', '/api/friends/remove\\.json', opts, c => {
		const friend = friendsOf(c.user).find(f => f.id === +c.body.friend_id);
		if (!friend) throw new s.ApiError(1, 'そのフレンドはいません。');
		data.friends.splice(data.friends.indexOf(friend), 1);
		return {};
	});
};
