// The payment shop of the game-server stand-in: 神力 packs (bought through the store; the billing stand-in answers
// unpaid unless a test says otherwise), the month's limit by age band, and spending 神力 on AP and caps.
// A player's 神力 (`point`) is its bought part (`charge_point`) plus its free part; spending takes the free part first.
'use strict';
module.exports = s => {
	const pay = s.data.payment;
	const month = () => s.jstDate().slice(0, 7);
	const charged = p => p.charge_point || 0;

	function spend(p, cost) {
		if (p.point < cost) throw new s.ApiError(1, '神力が足りません。');
		p.point -= cost;
		p.charge_point = Math.min(charged(p), p.point);
	}

	// The packs of a kind (1 神力, 2 神力 sets), with how often this player bought each.
	s.route('POST', '/api/payment_shops/mobile_item_list\\.json', { auth: true, player: true }, c => pay.packs.filter(x => x.kind === c.body.kind)
		.map(x => Object.assign({ buy_count: (c.user.purchases || []).filter(b => b.code === x.code).length }, x)));

	// Status 1 when this month's purchases and this pack would pass the age band's limit.
	s.route('POST', '/api/payment_shops/prepare_payment\\.json', { auth: true, player: true }, c => {
		const pack = pay.packs.find(x => x.code === c.body.shop_code);
		if (!pack) throw new s.ApiError(1, '商品が見つかりません。');
		const limit = pay.age_limits[c.body.age_type];
		const spent = (c.user.purchases || []).filter(b => b.month === month()).reduce((sum, b) => sum + b.price, 0);
		c.user.age_type = c.body.age_type;
		return { status: limit != null && spent + pack.price > limit ? 1 : 0 };
	});

	// The store's receipt: the pack's points are added once per purchase token (status 10, complete).
	s.route('POST', '/api/payment_shops/after_payment\\.json', { auth: true, player: true }, c => {
		const u = c.user, p = u.player;
		const pack = pay.packs.find(x => x.android_product_id === c.body.product_id);
		if (!pack) return { status: 4 };
		u.purchases = u.purchases || [];
		if (!c.body.purchase_token || u.purchases.some(b => b.token === c.body.purchase_token)) return { status: 7 };
		u.purchases.push({ code: pack.code, price: pack.price, month: month(), token: c.body.purchase_token });
		p.charge_point = charged(p) + pack.add_charge_point;
		p.point += pack.add_charge_point + pack.add_free_point;
		return { status: 10 };
	});

	s.route('GET', '/api/payment_shops/buy_information\\.json', { auth: true, player: true }, c =>
		({ charge_point: charged(c.user.player), free_point: c.user.player.point - charged(c.user.player) }));

	// AP back to its maximum for the recovery price.
	s.route('GET', '/api/payment_shops/buy_payment_ap\\.json', { auth: true, player: true }, c => {
		const p = c.user.player;
		spend(p, pay.recover_ap_point);
		p.ap = Math.max(p.ap, p.max_ap);
		return {};
	});

	// Cap expansions paid with 神力 (payment method 3).
	s.route('POST', '/api/payment_shops/buy_payment_items\\.json', { auth: true, player: true }, c => {
		const item = pay.items.find(x => x.code === c.body.code);
		if (!item) throw new s.ApiError(1, '商品が見つかりません。');
		const count = Math.max(1, c.body.count | 0), p = c.user.player;
		spend(p, item.buy_point_price * count);
		p[item.raises] += item.item_count * count;
		const json = Object.assign({}, item);
		delete json.raises;
		return json;
	});
};
