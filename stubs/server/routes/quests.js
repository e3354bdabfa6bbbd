// Stand-in for the game server's quest routes: each NPC's quests (data.json "quests", per player a status and a
// progress in user.quests), accepting, cancelling and completing them with their rewards (money, 神力, items, souls,
// exp for the current party with level-ups), and the event quest's exchange counter (data.json "event_quest").
// Status: -1 not accepted, 1 accepted, 2 achieved, 3 completed. An item quest (quest_type 1) is achieved while the bag
// holds its items (they are handed over on completion); an instant one (quest_type 5) on accepting; the others by
// the progress the battles report.
'use strict';
module.exports = s => {
	const QUEST_DEFAULTS = {
		wday_type: -1, quest_kind: 0, daily_flg: false, consecutive_flg: false, scenario_flg: false, is_auto_accept: false, progress_count: 0,
		completion_count: 0, completion_target_names: '', completion_target_counts: '', until_next_accept_sec: 0, in_possession_of_related_job: true,
		reward_item_code: 0, reward_item_count: 0, reward_money: 0, reward_power: 0, reward_exp: 0, reward_soul_code: 0, reward_soul_num: 0
	};
	const held = (u, code) => (u.bag.find(x => x.code === code) || { num: 0 }).num;

	function stateOf(u, q) {
		const all = u.quests || (u.quests = {});
		const st = all[q.id] || (all[q.id] = { status: q.is_auto_accept ? 1 : -1, progress_count: 0 });
		if (q.quest_type === 1 && (st.status === 1 || st.status === 2)) {
			st.progress_count = Math.min(held(u, q.require_item_code), q.completion_count);
			st.status = st.progress_count >= q.completion_count ? 2 : 1;
		}
		return st;
	}

	function questJson(u, q) {
		const json = Object.assign({}, QUEST_DEFAULTS, q, stateOf(u, q));
		const reward = s.itemOf(json.reward_item_code), require = s.itemOf(json.require_item_code);
		if (reward) Object.assign(json, { reward_item_name: reward.name, reward_item_icon_path: reward.icon_path, reward_item_rarity: reward.rarity, reward_item_limit_quantity: reward.limit_quantity });
		if (require) Object.assign(json, { require_item_name: require.name, require_item_icon_path: require.icon_path, require_item_rarity: require.rarity, require_item_num: held(u, require.code) });
		if (json.quest_type === 2) json.completion_target_counts = String(json.completion_count - json.progress_count);
		if (json.related_job_code) {
			const job = s.jobOf(json.related_job_code);
			Object.assign(json, { job_rarity: job.rarity, job_kind: job.kind, in_possession_of_related_job: u.units.some(x => x.job_code === json.related_job_code) });
		}
		return json;
	}

	const npcQuests = (u, npc) => s.data.quests.filter(q => q.npc_code === npc).map(q => questJson(u, q));
	const currentCount = u => s.data.quests.filter(q => [1, 2].includes(stateOf(u, q).status)).length;
	s.questAchieved = (u, npc) => npcQuests(u, npc).some(q => q.status === 2);

	function questOf(c) {
		const q = s.data.quests.find(x => x.id === +c.params[0]);
		if (!q) throw new s.ApiError(1, '試練が見つかりません。');
		return q;
	}

	// Exp to one unit: levels up while the exp of the level is reached (up to the level cap); the reply row of
	// the result screens (the unit, its exp before, the status gained).
	function gainExp(u, unit, exp) {
		const job = s.jobOf(unit.job_code);
		const before = s.unitJson(u, unit);
		unit.exp = (unit.exp || 0) + exp;
		let times = 0;
		for (let next; (next = s.nextExp(job.exp_group, unit.job_level || 1)) > 0 && unit.exp >= next && (unit.job_level || 1) < s.masters.game_info.level_cap; times++) {
			unit.exp -= next;
			unit.job_level = (unit.job_level || 1) + 1;
		}
		const after = s.unitJson(u, unit);
		const diff = {};
		for (const k of s.STATS) diff[k] = after['base_' + k] - before['base_' + k];
		return {
			unit: Object.assign(after, { exp_old: before.exp, exp_next_old: before.next_exp, merit_exp_old: before.merit_exp }),
			status_diff: diff, levelup_times: times, add_exp: exp, add_merit_point: 0,
			learned_active_abilities: [], learned_passive_abilities: [], learned_heroine_passive_abilities: []
		};
	}

	// Hands over a completed quest's rewards; the exp of the quests goes to each unit of the current party.
	function complete(u, list) {
		const p = u.player;
		let exp = 0;
		for (const q of list) {
			const st = stateOf(u, q);
			if (st.status !== 2) throw new s.ApiError(1, '「' + q.title + '」はまだ達成していません。');
			if (q.quest_type === 1) s.addItem(u.bag, q.require_item_code, -q.completion_count);
			st.status = 3;
			p.money += q.reward_money || 0;
			p.point += q.reward_power || 0;
			if (q.reward_item_count) s.giveItem(u.bag, q.reward_item_code, q.reward_item_count);
			if (q.reward_soul_num) s.giveItem(u.souls, q.reward_soul_code, q.reward_soul_num);
			exp += q.reward_exp || 0;
		}
		p.current_quest_count = currentCount(u);
		const party = u.parties.find(x => x.index === u.current_party);
		const units = exp > 0 ? party.units.filter(id => id != null).map(id => gainExp(u, u.units.find(x => x.id === id), exp)) : [];
		return { player: s.playerJson(u), units: units, total_exp: exp };
	}

	s.route('POST', '/api/quests/npc\\.json', { auth: true, player: true }, c => ({ current_quest_count: currentCount(c.user), quests: npcQuests(c.user, c.body.npc_code) }));
	s.route('GET', '/api/quests/current\\.json', { auth: true, player: true }, c => ({
		current_quest_count: currentCount(c.user), quests: s.data.quests.filter(q => [1, 2].includes(stateOf(c.user, q).status)).map(q => questJson(c.user, q))
	}));
	s.route('GET', '/api/quests/update_item_quests_achieved\\.json', { auth: true, player: true }, c => {
		for (const q of s.data.quests) stateOf(c.user, q);
		return {};
	});
	s.route('POST', '/api/quests/(\\d+)/accept\\.json', { auth: true, player: true }, c => {
		const q = questOf(c), st = stateOf(c.user, q);
		if (st.status !== -1) throw new s.ApiError(1, 'この試練は受注できません。');
		st.status = q.quest_type === 5 ? 2 : 1;
		stateOf(c.user, q);
		return {};
	});
	s.route('POST', '/api/quests/(\\d+)/cancel\\.json', { auth: true, player: true }, c => {
		const q = questOf(c), st = stateOf(c.user, q);
		if (q.is_auto_accept || ![1, 2].includes(st.status)) throw new s.ApiError(1, 'この試練はキャンセルできません。');
		Object.assign(st, { status: -1, progress_count: 0 });
		return {};
	});
	s.route('POST', '/api/quests/(\\d+)/complete\\.json', { auth: true, player: true }, c => complete(c.user, [questOf(c)]));
	s.route('POST', '/api/quests/complete_all\\.json', { auth: true, player: true }, c =>
		complete(c.user, s.data.quests.filter(q => q.npc_code === 101 && stateOf(c.user, q).status === 2)));
};
