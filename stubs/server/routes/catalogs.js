// Stand-in for the game server's enemy catalog: data.json "enemy_catalogs" (each enemy group's wanted poster: the
// regions it appears in, the defeats its reward needs, the reward), per player the defeats counted and whether the
// reward was taken (user.enemy_catalogs). A catalog never met shows "?"; its reward is given once, when the defeats
// reached require_count.
'use strict';
module.exports = s => {
	const REWARD_TYPES = { 7: 'ItemMaster', 9: 'Power', 10: 'Money' };
	const stateOf = (u, x) => (u.enemy_catalogs || (u.enemy_catalogs = {}))[x.id] || { total: 0, gained: false };
	const rewardable = (u, x) => !stateOf(u, x).gained && stateOf(u, x).total >= x.require_count;
	s.catalogGainable = u => s.data.enemy_catalogs.some(x => rewardable(u, x));
	// Items given as a reward: what goes over the item's limit is lost (the clients warn of it).
	s.giveItem = (list, code, num) => {
		s.addItem(list, code, num);
		const stack = list.find(x => x.code === code), item = s.itemOf(code);
		if (item && item.limit_quantity) stack.num = Math.min(stack.num, item.limit_quantity);
	};

	function catalogJson(u, x) {
		const st = stateOf(u, x), known = st.total > 0, item = x.reward_type === 7 ? s.itemOf(x.reward_id) : null;
		return {
			id: x.id, name: known ? x.name : '？？？', group_code: x.group_code, graphic: x.graphic, size: x.size, term: 1, total: st.total,
			require_count: known ? x.require_count : '?', reward_id: known ? x.reward_id : '?', reward_type: REWARD_TYPES[x.reward_type],
			reward_name: item ? item.name : x.reward_type === 9 ? '神力' : '文', reward_num: x.reward_num, reward_rarity: item ? item.rarity : 0,
			reward_icon_path: item ? item.icon_path : '', reward_equipment_equipment_type: 0, reward_equipment_type: 0,
			rewardable: rewardable(u, x), completed: st.gained, description: known ? x.description : '', sort_order: x.sort_order
		};
	}

	function gain(u, x) {
		if (!x || !rewardable(u, x)) throw new s.ApiError(1, 'この手配書の報酬はまだ受け取れません。');
		u.enemy_catalogs[x.id] = Object.assign({}, stateOf(u, x), { gained: true });
		if (x.reward_type === 9) u.player.point += x.reward_num;
		else if (x.reward_type === 10) u.player.money += x.reward_num;
		else s.giveItem(u.bag, x.reward_id, x.reward_num);
	}

	s.route('GET', '/api/enemy_catalogs\\.json', { auth: true, player: true }, c => ({
		code_to_region_hash: s.data.enemy_catalogs.filter(x => stateOf(c.user, x).total > 0).flatMap(x => x.regions.map(r => [x.group_code, r])),
		catalogs: s.data.enemy_catalogs.map(x => catalogJson(c.user, x))
	}));
	s.route('GET', '/api/enemy_catalogs/rewards_enable_check\\.json', { auth: true, player: true }, c => ({ rewards_enable: s.catalogGainable(c.user) }));
	s.route('POST', '/api/enemy_catalogs/(\\d+)/gain_reward\\.json', { auth: true, player: true }, c => {
		const x = s.data.enemy_catalogs.find(e => e.id === +c.params[0]);
		gain(c.user, x);
		return { catalog: catalogJson(c.user, x), player: s.playerJson(c.user) };
	});
	s.route('POST', '/api/enemy_catalogs/gain_all_rewards\\.json', { auth: true, player: true }, c => {
		const list = (c.body.catalog_ids || []).map(id => s.data.enemy_catalogs.find(e => e.id === id));
		if (list.some(x => !x || !rewardable(c.user, x))) gain(c.user, null);
		for (const x of list) gain(c.user, x);
		return { player: s.playerJson(c.user), catalogs: list.map(x => catalogJson(c.user, x)) };
	});
};
