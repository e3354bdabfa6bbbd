// Stand-in for the game server's School routes: the new-content marks of the School hub and the world chat
// (history, and a sent line kept and published to every client subscribed to /chat/world on the /faye server).
'use strict';
module.exports = s => {
	const messages = [];	// the world chat, oldest first
	const MAX_HISTORY = 50;

	// A mark shows where something waits to be received (an achieved quest: normal, level-cap or event; a catalog
	// reward); the events are open while data.json holds them (the School and the home screen show these).
	s.newArrivalMarks = u => ({
		is_quest: s.questAchieved(u, 101), is_release_level_cap_quest: s.questAchieved(u, 901),
		is_event_quest: s.questAchieved(u, s.data.event_quest.info.npc_code), is_enemy_catalog: s.catalogGainable(u),
		is_event_quest_open: true, event_quest_term: s.data.event_quest.info.event_to_value + 'まで',
		is_ranking_event_open: true, ranking_event_term: s.data.ranking_event.info.event_to_value + 'まで'
	});
	s.route('GET', '/api/players/school_new_arrival\\.json', { auth: true, player: true }, c => s.newArrivalMarks(c.user));

	s.route('GET', '/api/messages\\.json', { auth: true, player: true }, () => ({ all: messages.slice(-MAX_HISTORY) }));
	s.route('POST', '/api/messages\\.json', { auth: true, player: true }, c => {
		const m = c.body.message || {};
		const content = typeof m.content === 'string' ? m.content.trim() : '';
		if (!content) throw new s.ApiError(1, 'メッセージを入力してください。');
		const u = c.user;
		const party = u.parties.find(p => p.index === u.current_party);
		const face = u.units.find(x => x.id === (party && party.support_unit_id)) || u.units.find(x => x.player_unit);
		const line = {
			id: messages.length + 1, kind: m.kind | 0 || 1, content: content, time: new Date(Date.now() + 9 * 3600e3).toISOString().slice(11, 16),
			player_name: u.player.name, player_id: u.player.id, support_unit_face_name: s.faceName(face),
			support_unit_job_kind: s.jobOf(face.job_code).kind, is_friend: false
		};
		messages.push(line);
		s.bayeux['/faye'].getClient().publish('/chat/world', line);
		return {};
	});
};
