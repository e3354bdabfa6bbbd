// The other menu's account calls of the game-server stand-in: the player's transfer code and password, and the
// take-over code for the partner service, issued once the required scenario is cleared; and the debug builds'
// log-in by player id.
'use strict';
module.exports = s => {
	s.route('GET', '/api/users/hang_over_code\\.json', { auth: true, player: true }, c => ({ code: c.user.transfer_code, pass: c.user.transfer_password }));

	s.route('GET', '/debug/users/mobile_force_login', {}, c => {
		const uuid = Object.keys(s.data.players).find(k => s.data.players[k].player && s.data.players[k].player.id === +c.query.user_id);
		if (!uuid) throw new s.ApiError(2, 'ユーザーが見つかりません。');
		return s.login(uuid);
	});

	s.route('GET', '/api/users/hinemosu_take_over_code\\.json', { auth: true, player: true }, c => {
		const t = s.data.take_over;
		if (c.user.player.current_scenario_code < t.scenario_code) return { scenario_name: t.scenario_name };
		return { code: c.user.take_over_code || (c.user.take_over_code = s.randomHex(6).toUpperCase()) };
	});
};
