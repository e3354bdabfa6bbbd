// Stand-in for the server's solo expedition calls. The battles themselves run inside the client; the server
// opens an area (AP, the field map of points, the rewards of each point, the items the party may use), and on
// leaving counts what the client reports (cleared points, used items) into exp, money, drops and the area's
// progress (user.areas). An expedition left unfinished (user.solo_run) can be restarted or abandoned.
'use strict';
module.exports = s => {
	const solo = s.data.solo;
	for (const g of solo.enemy_groups) if (!s.masters.enemy_group_masters.some(x => x.code === g.code)) s.masters.enemy_group_masters.push(g);
	for (const e of solo.battle_effects) if (!s.masters.battle_effects.some(x => x.name === e.name)) s.masters.battle_effects.push(e);
	// The bundles the field and the battle load: backgrounds, enemy chips and icons, effects.
	const effects = solo.battle_effects.map(e => e.name).concat(solo.common_effects);
	const bundles = ['gameobject/battle_field/bg1', ...effects.map(e => 'gameobject/effect_chip/' + e), ...effects.map(e => 'gameobject/se/se_' + e)];
	for (const g of solo.enemy_groups) for (const e of g.enemy_units) bundles.push(e.chip_path, e.thumb_large_path);
	for (const a of solo.areas) bundles.push('gameobject/field_map/bg/' + a.field_map_bg_code);
	for (const code of [1, 2, 3, 4]) bundles.push('gameobject/field_map/object/' + code);
	bundles.push('gameobject/field_map/part/1');
	for (const b of bundles) if (!s.data.asset_bundles.includes(b)) s.data.asset_bundles.push(b);

	const areaOf = code => {
		const area = solo.areas.find(a => a.code === code);
		if (!area) throw new s.ApiError(1, 'エリアが見つかりません。');
		return area;
	};
	const groupOf = area => solo.enemy_groups.find(g => g.code === area.enemy_group_code);
	// The field of an area: start, a battle with the area's enemy group, a harvest of its reward item, the goal.
	const KINDS = [1, 3, 4, 2];
	const points = area => KINDS.map((kind, i) => {
		const code = area.code * 10 + i + 1;
		return {
			code: code, field_code: area.code * 10, field_map_part_code: 1, field_map_object_code: kind, layer_index: 0, row_index: 10, column_index: 1 + i * 3, kind: kind,
			relations: [code - 1, code + 1].filter(x => x > area.code * 10 && x <= area.code * 10 + KINDS.length),
			content: kind === 3 ? { id: code, weight: 100, enemy_group_code: area.enemy_group_code, mining_code: 0, solo_battle_field_point_code: code } : null
		};
	});
	const pointRewards = area => points(area).filter(p => p.kind === 3 || p.kind === 4).map(p => p.kind === 3
		? { code: p.code, money: groupOf(area).money, exp: groupOf(area).exp, item: [] }
		: { code: p.code, money: 100, exp: 0, item: [{ code: area.reward_item_code, drop_num: 1, rarity: s.itemOf(area.reward_item_code).rarity }] });
	const fieldJson = (u, area) => ({
		field: {
			code: area.code * 10, area_code: area.code, floor_num: 1, map_name: area.name, battle_bg_config: '1', info: '', dir_path: '', battle_json_path: '',
			bgm_path: 'worldmap', env_path: '', boss_field: area.kind === 2, item_use_count_limit: 3
		},
		rewards: { exp: area.exp, mon: pointRewards(area).reduce((t, r) => t + r.money, 0), item_num: 1 },
		cleared_point_codes: u.solo_run.cleared, points: points(area), selected_point_code: null, item_use_count_limit: 3
	});
	const rewardJson = area => ({ field: { code: area.code * 10 }, field_exp: area.exp, rewards: pointRewards(area) });
	const itemsJson = u => u.bag.filter(b => b.num > 0 && s.itemOf(b.code).item_type === 1).map((b, i) => {
		const it = s.itemOf(b.code);
		return { id: i + 1, num: b.num, code: b.code, name: it.name, hp: it.hp || 0, mp: it.mp || 0, item_type: it.item_type, target_kind: it.target_kind || 1, effect: '', description: it.description || '' };
	});

	const takeAp = (u, area) => {
		if (u.player.ap < area.required_ap) throw new s.ApiError(1, '行動力が不足しています。');
		u.player.ap -= area.required_ap;
	};
	const startRun = (u, area) => {
		if (!u.field_party || u.field_party.area_code !== area.code) throw new s.ApiError(1, 'パーティが設定されていません。');
		takeAp(u, area);
		u.solo_run = { area_code: area.code, cleared: [area.code * 10 + 1] };
	};
	const runJson = (u, area) => ({ player: s.playerJson(u), field: fieldJson(u, area), reward: rewardJson(area), items: itemsJson(u) });

	// The results of an area left through its goal (or skipped): the rewards of the cleared points, exp for
	// the own units of the field party, rank exp, the area's progress and the event points of the enemies beaten.
	function finish(u, area, pointCodes, battleTime) {
		const fp = u.field_party, owner = s.ownerOf(fp.rental_unit_id);
		const region = solo.regions.find(r => r.code === area.region_code);
		const rewards = pointRewards(area).filter(r => pointCodes.includes(r.code));
		const progress = (u.areas = u.areas || {})[area.code] || (u.areas[area.code] = { achieved_times: 0, best_time: null });
		const first = progress.achieved_times === 0;
		progress.achieved_times++;
		if (battleTime > 0 && (progress.best_time === null || battleTime < progress.best_time)) progress.best_time = battleTime;
		const money = rewards.reduce((t, r) => t + r.money, 0);
		const exp = area.exp + rewards.reduce((t, r) => t + r.exp, 0);
		u.player.money += money;
		const drops = [];
		for (const r of rewards) for (const it of r.item) { s.addItem(u.bag, it.code, it.drop_num); drops.push(Object.assign({}, s.itemOf(it.code), { num: it.drop_num })); }
		const bonus = first ? 5 : 0;
		u.player.point += bonus;
		const rankExp = Math.floor(exp / 10);
		let upRank = 0;
		u.player.rank_exp += rankExp;
		u.player.current_rank_exp += rankExp;
		while (u.player.current_rank_exp >= u.player.next_rank_up_exp) { u.player.current_rank_exp -= u.player.next_rank_up_exp; u.player.rank++; upRank++; }
		const party = u.parties.find(p => p.index === fp.party_index);
		const units = party.units.filter(id => id != null).map(id => {
			const unit = u.units.find(x => x.id === id);
			const before = s.fieldUnitJson(u, unit);
			const level = unit.job_level || 1;
			unit.exp = (unit.exp || 0) + exp;
			const next = () => s.nextExp(s.jobOf(unit.job_code).exp_group, unit.job_level || 1);
			while (next() > 0 && unit.exp >= next()) unit.job_level = (unit.job_level || 1) + 1;
			return {
				unit: Object.assign(s.fieldUnitJson(u, unit), { exp_old: before.exp, exp_next_old: before.next_exp, merit_exp_old: 0 }),
				status_diff: {}, levelup_times: unit.job_level - level, add_exp: exp, add_merit_point: 0,
				learned_active_abilities: null, learned_passive_abilities: null, learned_heroine_passive_abilities: null
			};
		});
		const beaten = points(area).filter(p => p.kind === 3 && pointCodes.includes(p.code)).flatMap(() => groupOf(area).enemy_units);
		delete u.solo_run;
		return {
			map_name: area.name, region_name: region.name, region_id: region.id, view_type: region.view_type, money: money, rank_exp: rankExp,
			up_rank_num: upRank, up_max_ap: 0, exp: exp, bonus_exp: 0, is_achieve_reward: first, first_achievement_point_bonus: bonus,
			rental_owner_is_friend: s.areFriends(u, owner), rental_owner_rank: owner.player.rank, rental_owner_name: owner.player.name,
			time_attack_result: null, is_great_success: false, units: units, items: drops, open: [], ...s.eventPoints(u, beaten)
		};
	}

	s.route('POST', '/api/solo_battles/enter_area\\.json', { auth: true, player: true }, c => {
		const area = areaOf(c.body.area_code);
		startRun(c.user, area);
		return Object.assign(runJson(c.user, area), { party_units: s.fieldPartyJson(c.user).my_unit });
	});
	s.route('POST', '/api/solo_battles/skip_area\\.json', { auth: true, player: true }, c => {
		const u = c.user, area = areaOf(c.body.area_code);
		if (!(u.areas && u.areas[area.code] && u.areas[area.code].achieved_times > 0)) throw new s.ApiError(1, 'このエリアはまだスキップできません。');
		if (u.player.skip_ticket_num <= 0) throw new s.ApiError(1, '通行手形がありません。');
		startRun(u, area);
		u.player.skip_ticket_num--;
		return finish(u, area, points(area).map(p => p.code), 0);
	});
	s.route('POST', '/api/solo_battles/exit_mobile\\.json', { auth: true, player: true }, c => {
		const u = c.user;
		if (!u.solo_run) throw new s.ApiError(1, '遠征中ではありません。');
		const codes = (c.body.point_codes || []).filter(x => typeof x === 'number');
		for (const it of c.body.used_items || []) {
			const stack = Array.isArray(it) && u.bag.find(b => b.code === it[0]);
			if (stack) stack.num = Math.max(0, stack.num - it[1]);
		}
		return finish(u, areaOf(u.solo_run.area_code), codes, +c.body.battle_time || 0);
	});
	s.route('POST', '/api/solo_battles/surrender\\.json', { auth: true, player: true }, c => {
		delete c.user.solo_run;
		return {};
	});
	s.route('POST', '/api/solo_battles/abort_restart\\.json', { auth: true, player: true }, c => {
		delete c.user.solo_run;
		return {};
	});
	s.route('POST', '/api/solo_battles/restart\\.json', { auth: true, player: true }, c => {
		const u = c.user;
		if (!u.solo_run) throw new s.ApiError(1, '再開できる遠征がありません。');
		const area = areaOf(u.solo_run.area_code);
		const json = Object.assign(runJson(u, area), s.fieldPartyJson(u));
		json.field.area = s.areaJson(u, area);
		return json;
	});
};
