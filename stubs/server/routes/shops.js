// The item shop (buying with money at npc 201, with 神力 at npc 202) and selling.
'use strict';
module.exports = s => {
	const { data, route, ApiError, itemOf, playerJson, addItem } = s;

	// What /api/shops/sell.json sells, by the sold kind (`type`): 7 items (code, count, in_bag); equipment kinds add
	// their own seller here.
	const sellers = s.sellers = s.sellers || {};
	sellers[7] = (u, b) => {
		const list = b.in_bag === false ? u.cellar : u.bag;
		const stack = list.find(x => x.code === b.code);
		const item = itemOf(b.code);
		if (!item || !(item.sell_price > 0)) throw new ApiError(1, 'このアイテムは売却できません。');
		if (!(b.count > 0) || !stack || stack.num < b.count) throw new ApiError(1, 'アイテムが足りません。');
		stack.num -= b.count;
		if (stack.num === 0) list.splice(list.indexOf(stack), 1);
		u.player.money += item.sell_price * b.count;
	};
	route('POST', '/api/shops/sell\\.json', { auth: true, player: true }, c => {
		const sell = sellers[c.body.type];
		if (!sell) throw new ApiError(1, '売却できません。');
		sell(c.user, c.body);
		return playerJson(c.user);
	});

	// The price is the shop's (money_price at 201, power_price at 202), not the one the client sends.
	route('POST', '/api/shops/buy_multiple\\.json', { auth: true, player: true }, c => {
		const u = c.user, b = c.body;
		const codes = b.buy_item_code_list || [], counts = b.buy_item_count_list || [];
		const key = b.shop_type === 202 ? 'point' : 'money';
		let total = 0;
		const goods = codes.map((code, i) => {
			const good = data.shop_items.find(x => x.shop_item_code === code && x.npc_code === b.shop_type);
			const count = counts[i];
			if (!good || !(count > 0)) throw new ApiError(1, '購入できない品物です。');
			const item = itemOf(good.code), stack = u.bag.find(x => x.code === good.code);
			if ((stack ? stack.num : 0) + count > item.limit_quantity) throw new ApiError(1, item.name + 'はこれ以上持てません。');
			total += (key === 'point' ? good.power_price : good.money_price) * count;
			return { code: good.code, count: count };
		});
		if (!goods.length) throw new ApiError(1, '購入する品物がありません。');
		if (u.player[key] < total) throw new ApiError(1, key === 'point' ? '神力が足りません。' : '文が足りません。');
		u.player[key] -= total;
		for (const g of goods) addItem(u.bag, g.code, g.count);
		return playerJson(u);
	});
};
