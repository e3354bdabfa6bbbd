// The exchange counters of the School (npc 102 quest rewards, 104 items, 107 spirit stones, 106 souls): required
// items (from the bag, cellar or souls) for an item or a soul; a row with exchenge_limit > 0 trades that many times
// per player. The trade serves the event quest's counter too (routes/events.js lists its rows; 神力 or money there).
'use strict';
module.exports = s => {
	const { data, route, ApiError, itemOf, addItem } = s;

	const lists = u => [u.bag, u.cellar, u.souls];
	const owned = (u, code) => lists(u).reduce((n, l) => n + l.filter(x => x.code === code).reduce((m, x) => m + x.num, 0), 0);
	const used = (u, row) => (u.exchanges_traded || {})[row.code] || 0;

	function rowJson(u, row) {
		const req = itemOf(row.require_item_code), rew = itemOf(row.reward_item_code);
		return {
			exchange_require_item_name: req.name, exchange_require_item_icon_path: req.icon_path, exchange_require_item_rarity: req.rarity,
			exchange_reward_item_name: rew.name, exchange_reward_item_icon_path: rew.icon_path, exchange_reward_item_rarity: rew.rarity,
			has_require_item_num: owned(u, row.require_item_code), has_reward_item_num: owned(u, row.reward_item_code),
			reward_item_limit_quantity: rew.limit_quantity,
			exchange_limit_num: row.exchenge_limit > 0 ? row.exchenge_limit - used(u, row) : 0,
			exchanges: row
		};
	}

	route('GET', '/api/item_exchanges/item_exchange_list\\.json', { auth: true, player: true }, c =>
		data.item_exchanges.filter(x => x.npc_codes === c.query.npc_code).map(x => rowJson(c.user, x)));

	// A GET that trades: count times the required items for count times the reward.
	route('GET', '/api/item_exchanges/exchange_item\\.json', { auth: true, player: true }, c => {
		const u = c.user, count = parseInt(c.query.count, 10);
		const row = data.item_exchanges.concat(data.event_quest ? data.event_quest.exchanges : []).find(x => String(x.code) === c.query.code);
		if (!row || !(count > 0)) throw new ApiError(1, '交換できません。');
		if (row.exchenge_limit > 0 && used(u, row) + count > row.exchenge_limit) throw new ApiError(1, '交換回数の上限に達しています。');
		let need = row.require_count * count;
		if (owned(u, row.require_item_code) < need) throw new ApiError(1, itemOf(row.require_item_code).name + 'が足りません。');
		for (const l of lists(u)) for (const x of l.filter(y => y.code === row.require_item_code)) {
			const take = Math.min(x.num, need);
			x.num -= take;
			need -= take;
			if (x.num === 0) l.splice(l.indexOf(x), 1);
		}
		// 神力 (reward_type 9) and money (10) go to the player, a soul (8) to the souls, an item (7) to the bag.
		const gain = row.reward_item_count * count;
		if (row.reward_type === 9) u.player.point += gain;
		else if (row.reward_type === 10) u.player.money += gain;
		else addItem(row.reward_type === 8 ? u.souls : u.bag, row.reward_item_code, gain);
		if (row.exchenge_limit > 0) (u.exchanges_traded || (u.exchanges_traded = {}))[row.code] = used(u, row) + count;
		return { exchanges: { reward_item_count: row.reward_item_count }, player_update_flag: row.reward_type >= 9 };
	});
};
