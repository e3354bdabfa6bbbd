// Stand-in for the game server's event routes: the ranking event (data.json "ranking_event": its rewards by points
// and by rank; the players' kept event points, user.event_point, are ranked; a won battle adds the points of its
// enemies that carry event_point in the seed and gives the point rewards newly reached), the event quest's
// exchange counter (data.json "event_quest": its info, event item and exchanges; the count traded per player in
// user.exchanges_traded, which the trade of routes/exchanges.js keeps) and the one-unit catalog detail the ranking
// rewards open.
'use strict';
module.exports = s => {
	const ev = () => s.data.ranking_event;

	// An item's master is the item's; a unit card's (type 8) names the unit's card, its icon k_<job code>.
	const masterOf = i => i.reward_item_type === 7 ? s.itemOf(i.code)
		: i.reward_item_type === 8 ? { code: i.reward_job_code, name: i.name, graphic_id: 'k_' + i.reward_job_code, rarity: s.jobOf(i.reward_job_code).rarity } : null;
	function rewardJson(r) {
		return Object.assign({}, r, { items: r.items.map(i => Object.assign({ reward_job_code: 0 }, i, masterOf(i) ? { reward_master: masterOf(i) } : {})) });
	}
	s.route('GET', '/api/ranking_events/event_info\\.json', { auth: true, player: true }, () => ({ rewards: ev().rewards.map(rewardJson), info: ev().info }));
	s.route('GET', '/api/ranking_events/ranking\\.json', { auth: true, player: true }, () => {
		const rows = Object.values(s.data.players).filter(u => u.player && u.event_point > 0)
			.map(u => ({ player_name: u.player.name, point: u.event_point }));
		return { ranking: rows.sort((a, b) => b.point - a.point), updated_time: ev().updated_time };
	});
	// What a won battle's enemies earn the player (a battle result's event_point, per enemy name, and
	// event_reward_info); nothing when none of them carries points.
	s.eventPoints = (u, enemies) => {
		const rows = [];
		for (const e of enemies.filter(x => x.event_point > 0)) {
			const row = rows.find(r => r.enemy_name === e.name);
			if (row) row.count++;
			else rows.push({ enemy_name: e.name, point: e.event_point, count: 1 });
		}
		if (!rows.length) return {};
		const before = u.event_point || 0;
		u.event_point = before + rows.reduce((t, r) => t + r.point * r.count, 0);
		const reached = ev().rewards.filter(r => r.kind === 1 && r.require_point > before && r.require_point <= u.event_point);
		for (const r of reached) for (const i of r.items) s.grantReward(u, { reward_type: i.reward_item_type, reward_item_code: i.code, reward_job_code: i.reward_job_code, reward_count: i.reward_count });
		return { event_point: rows, event_reward_info: { current_point: u.event_point, achieved_reward_list: reached.map(rewardJson) } };
	};

	// The event quest's counter: each exchange gives its reward for require_count event items, up to exchenge_limit times.
	const eq = () => s.data.event_quest;
	const held = (u, code) => (u.bag.find(x => x.code === code) || { num: 0 }).num;
	const traded = (u, code) => (u.exchanges_traded || {})[code] || 0;
	function exchangeJson(u, x) {
		const need = s.itemOf(x.require_item_code), reward = s.itemOf(x.reward_item_code) || { name: x.reward_type === 9 ? '神力' : '文' };
		return {
			exchange_require_item_name: need.name, exchange_require_item_icon_path: need.icon_path, exchange_require_item_rarity: need.rarity,
			exchange_reward_item_name: reward.name, exchange_reward_item_icon_path: reward.icon_path || '', exchange_reward_item_rarity: reward.rarity || 0,
			has_require_item_num: held(u, x.require_item_code), has_reward_item_num: held(u, x.reward_item_code), reward_item_limit_quantity: reward.limit_quantity || 0,
			exchange_limit_num: x.exchenge_limit ? x.exchenge_limit - traded(u, x.code) : 0, exchanges: x
		};
	}
	s.route('GET', '/api/item_exchanges/event_item_exchange_list\\.json', { auth: true, player: true }, c => ({
		exchange_list: eq().exchanges.map(x => exchangeJson(c.user, x)),
		event_info: Object.assign({}, eq().info, { event_item_num: held(c.user, eq().event_item_code) }),
		event_item: s.itemOf(eq().event_item_code)
	}));
};
