// Stand-in for the game server's enchant calls: enchanting a piece of equipment with a magatama (item_type 160; its
// enchant is drawn by the enchants' ratios), opening an enchant slot with an item that has open_slot_ratio (per mille),
// and taking an enchant off with the disenchant item. The items come from the bag.
'use strict';
module.exports = s => {
	const stackOf = (c, code) => {
		const stack = c.user.bag.find(x => x.code === +code && x.num > 0);
		if (!stack) throw new s.ApiError(1, s.itemOf(+code) ? s.itemOf(+code).name + 'を所持していません。' : 'アイテムがありません。');
		return stack;
	};
	const held = (c, test) => c.user.bag.map(s.itemJson).filter(i => i.num > 0 && test(i));
	const infoJson = (x, i) => ({ id: i + 1, ratio: x.ratio, description: x.description });
	const wearer = (c, e) => {
		const unit = e.unit_id && c.user.units.find(x => x.id === e.unit_id);
		return unit ? s.unitJson(c.user, unit) : null;
	};
	const reply = (c, e, enchant) => ({ equip: s.equipJson(c.user, e), enchant: enchant, equiped_unit: wearer(c, e) });

	s.route('GET', '/api/enchants/candidates\\.json', { auth: true, player: true }, c => {
		s.ownPiece(c.user, c.query.id);
		return held(c, i => i.item_type === 160).map(i => ({ item: i, enchant_info: s.data.enchants.filter(x => x.item_code === i.code).map(infoJson) }));
	});
	s.route('GET', '/api/enchants/equip_info\\.json', { auth: true, player: true }, c => {
		const code = s.data.disenchant_item_code;
		const stack = c.user.bag.find(x => x.code === code);
		return { equipment: s.equipJson(c.user, s.ownPiece(c.user, c.query.equip_id)), disenchant_item: stack ? s.itemJson(stack, c.user.bag.indexOf(stack)) : Object.assign({ num: 0 }, s.itemOf(code)) };
	});
	s.route('POST', '/api/enchants/enchant\\.json', { auth: true, player: true }, c => {
		const e = s.ownPiece(c.user, c.body.equip_id);
		if (e.enchants.length >= (e.max_enchant_count || 0)) throw new s.ApiError(1, '付与枠に空きがありません。');
		const stack = stackOf(c, c.body.item_code);
		const table = s.data.enchants.filter(x => x.item_code === stack.code);
		let roll = Math.random() * table.reduce((sum, x) => sum + x.ratio, 0);
		const got = table.find(x => (roll -= x.ratio) < 0) || table[table.length - 1];
		stack.num--;
		e.enchants.push(got.code);
		return reply(c, e, infoJson(got, e.enchants.length - 1));
	});
	s.route('POST', '/api/enchants/disenchant\\.json', { auth: true, player: true }, c => {
		const e = s.ownPiece(c.user, c.body.equip_id);
		const i = +c.body.enchant_id - 1;
		if (!(i >= 0 && i < e.enchants.length)) throw new s.ApiError(1, '付与が見つかりません。');
		stackOf(c, s.data.disenchant_item_code).num--;
		const gone = infoJson(s.enchantOf(e.enchants.splice(i, 1)[0]), i);
		return reply(c, e, gone);
	});
	s.route('GET', '/api/enchants/open_slot_items\\.json', { auth: true, player: true }, c => {
		s.ownPiece(c.user, c.query.equip_id);
		return held(c, i => i.open_slot_ratio > 0).map(i => ({ success_ratio: i.open_slot_ratio, item: i }));
	});
	s.route('POST', '/api/enchants/open_slot\\.json', { auth: true, player: true }, c => {
		const e = s.ownPiece(c.user, c.body.equip_id);
		if ((e.max_enchant_count || 0) >= (s.equipOf(e.code).limit_enchant_count || 0)) throw new s.ApiError(1, 'これ以上付与枠を開けられません。');
		const stack = stackOf(c, c.body.open_item_code);
		if (!(s.itemOf(stack.code).open_slot_ratio > 0)) throw new s.ApiError(1, 'このアイテムでは付与枠を開けられません。');
		stack.num--;
		const success = Math.random() * 1000 < s.itemOf(stack.code).open_slot_ratio;
		if (success) e.max_enchant_count = (e.max_enchant_count || 0) + 1;
		return { equip: s.equipJson(c.user, e), success: success };
	});
};
