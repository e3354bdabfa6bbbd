// Summons (gacha) for the server stand-in: the introduction, the lots (gold units for 神力, skill books for 神力,
// items for friend points or free once a day) drawn by weight from data.lots, the select summon (a unit chosen
// from data.select_summons for its summon item and souls), and the gold present campaign (data.gacha_present).
// The lot lists themselves (GET /api/summons/lot_list.json) are served by server.js.
'use strict';
module.exports = s => {
	const { data, masters, ApiError } = s;
	const info = masters.game_info;
	const FRIEND_POINT_ONCE = 200;

	const draw = list => {
		let r = Math.random() * list.reduce((t, g) => t + g.weight, 0);
		return list.find(g => (r -= g.weight) < 0) || list[list.length - 1];
	};
	const held = u => new Set((u.held_jobs || []).concat(u.units.map(x => x.job_code)));
	const countOf = (list, code) => list.filter(x => x.code === code).reduce((t, x) => t + x.num, 0);

	function take(list, code, num) {
		for (const stack of list.filter(x => x.code === code)) {
			const n = Math.min(stack.num, num);
			stack.num -= n;
			num -= n;
		}
		return num;
	}

	const result = (u, kind, fields) => Object.assign({ id: u.summon_count = (u.summon_count || 0) + 1, kind: kind, result_type: 1 }, fields);

	// New units of these job codes join the player; the reply carries them (new to the player or not) and their stories.
	function unitResult(u, kind, codes) {
		const before = held(u);
		const units = codes.map(code => {
			const unit = { id: s.nextId(x => x.units), job_code: code, job_level: 1, exp: 0 };
			u.units.push(unit);
			return unit;
		});
		u.held_jobs = Array.from(held(u));
		const stories = [];
		const json = units.map(unit => {
			const codesOf = data.unit_stories[unit.job_code] || {};
			const story = data.stories.find(x => x.code === codesOf.story_master_code);
			if (story) stories.push({ unit_id: unit.id, story: s.storyJson(story, true) });
			return Object.assign(s.unitJson(u, unit), codesOf, { is_summon_new: !before.has(unit.job_code) });
		});
		return result(u, kind, { receive_item_count: units.length, is_summon_new: json.some(x => x.is_summon_new) ? 1 : 0, units: json, stories: stories, item: null });
	}

	function itemResult(u, kind, codes) {
		const item = codes.map(code => {
			const isNew = countOf(u.bag.concat(u.cellar), code) === 0;
			s.addItem(u.bag, code, 1);
			const i = s.itemOf(code);
			return {
				code: code, name: i.name, rarity: i.rarity || 1, icon_path: i.icon_path || '', item_type: i.item_type, limit_quantity: i.limit_quantity || 0,
				exp_value: i.exp_value || 0, buy_price: i.buy_price || 0, sell_price: i.sell_price || 0, description: i.description || '',
				active_ability_code: i.active_ability_code || 0, is_new: isNew
			};
		});
		return result(u, kind, { receive_item_count: item.length, is_summon_new: 0, units: null, stories: null, item: item });
	}

	function pay(u, kind, chain) {
		const p = u.player;
		if (kind === 101) {
			if (chain === 1 && u.daily_gacha !== s.jstDate()) return void (u.daily_gacha = s.jstDate());
			if (p.friend_gacha_point < FRIEND_POINT_ONCE * chain) throw new ApiError(1, 'フレンドPが足りません。');
			p.friend_gacha_point -= FRIEND_POINT_ONCE * chain;
			return;
		}
		if (kind === 2 && chain === 1 && u.gold_ticket_num > 0) return void u.gold_ticket_num--;
		const cost = kind === 2
			? (chain > 1 ? info.require_chain_gold_gacha_charge_point : info.require_gold_gacha_charge_point)
			: (chain > 1 ? info.require_chain_skill_book_gacha_charge_point : info.require_skill_book_gacha_charge_point);
		if (p.point < cost) throw new ApiError(1, '神力が不足しています。');
		p.point -= cost;
	}

	// The gold present campaign: every gold summon counts; a reward whose count is reached goes to the bag and is
	// shown (receive_item_num) at the next introduction.
	function countGoldSummons(u, n) {
		const before = u.gold_summon_count || 0;
		u.gold_summon_count = before + n;
		data.gacha_present.rewards.forEach((r, i) => {
			if (before < r.require_count && r.require_count <= u.gold_summon_count) {
				s.addItem(u.bag, r.reward_item_code, r.reward_item_count);
				u.gacha_present_received = i + 1;
			}
		});
	}

	s.route('POST', '/api/summons/is_daily_gacha\\.json', { auth: true, player: true }, c => ({ is_daily_gacha: c.user.daily_gacha !== s.jstDate() }));

	s.route('GET', '/api/summons/introduction_info\\.json', { auth: true, player: true }, c => {
		const u = c.user, gp = data.gacha_present;
		const received = u.gacha_present_received || 0;
		u.gacha_present_received = 0;
		return {
			is_select_summon: data.select_summons.some(x => countOf(u.bag.concat(u.cellar), x.summon_item_code) >= x.item_num),
			friend_gacha_num: Math.floor(u.player.friend_gacha_point / FRIEND_POINT_ONCE), gold_ticket_num: u.gold_ticket_num || 0,
			image_list: data.summon_images,
			gacha_present: {
				current_summon_count: u.gold_summon_count || 0, period_time: gp.period_time, receive_item_num: received, mail_flg: false,
				reward_items: gp.rewards.map(r => ({
					require_count: r.require_count, reward_item_count: r.reward_item_count, reward_item_master: s.itemOf(r.reward_item_code), reward_job_master: null
				}))
			}
		};
	});

	s.route('POST', '/api/summons/lot\\.json', { auth: true, player: true }, c => {
		const u = c.user, kind = c.body.kind | 0, chain = Math.max(1, c.body.chain | 0);
		const list = data.lots[kind];
		if (!list || !list.length) throw new ApiError(1, 'この召喚は行えません。');
		pay(u, kind, chain);
		const codes = Array.from({ length: chain }, () => draw(list).code);
		if (kind !== 2) return itemResult(u, kind, codes);
		countGoldSummons(u, chain);
		return unitResult(u, kind, codes);
	});

	s.route('GET', '/api/summons/summon_list\\.json', { auth: true, player: true }, () => data.select_summons.map(x => {
		const job = s.jobOf(x.job_code), item = s.itemOf(x.summon_item_code);
		return {
			id: x.id, code: x.code, job_name: job.name, require_soul_code: x.require_soul_code, require_soul_num: x.require_soul_num,
			require_almighty_soul_num: x.require_almighty_soul_num, special: !!x.special, face_name: '0_' + job.code,
			summon_item: { id: item.code, code: item.code, name: item.name, icon_path: item.icon_path, item_num: x.item_num, item_type: item.item_type },
			job_kind: job.kind, job_rarity: job.rarity || 1, job_face_name: '0_' + job.code, job_code: job.code
		};
	}));

	// The select summon: `count` units of the chosen job for its summon items and the souls paid with (its own or the
	// almighty soul).
	s.route('POST', '/api/summons\\.json', { auth: true, player: true }, c => {
		const u = c.user, count = Math.max(1, c.body.count | 0), soul = c.body.use_soul_code | 0;
		const x = data.select_summons.find(e => e.code === (c.body.code | 0));
		if (!x) throw new ApiError(1, 'この召喚は行えません。');
		const souls = count * (soul === x.require_soul_code ? x.require_soul_num : x.require_almighty_soul_num);
		const items = count * x.item_num;
		if (soul !== x.require_soul_code && soul !== info.almighty_soul_item_code) throw new ApiError(1, 'この魂は使えません。');
		if (countOf(u.bag.concat(u.cellar), x.summon_item_code) < items) throw new ApiError(1, s.itemOf(x.summon_item_code).name + 'が足りません。');
		if (countOf(u.souls, soul) < souls) throw new ApiError(1, '魂が足りません。');
		take(u.cellar, x.summon_item_code, take(u.bag, x.summon_item_code, items));
		take(u.souls, soul, souls);
		return unitResult(u, 0, Array(count).fill(x.job_code));
	});
};
