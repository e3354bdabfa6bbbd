// Stand-in for the server's field (world map) calls: the regions of the solo expedition and the areas in each,
// with the player's progress (times cleared, best time) kept in user.areas by solo.js.
'use strict';
module.exports = s => {
	const solo = s.data.solo;
	const progress = (u, code) => (u.areas || {})[code] || { achieved_times: 0, best_time: null };
	const enemyNames = area => {
		const group = solo.enemy_groups.find(g => g.code === area.enemy_group_code);
		return group ? group.enemy_units.map(e => e.name) : [];
	};
	const areaJson = (u, area) => {
		const p = progress(u, area.code);
		const json = Object.assign({
			start_story_code: 0, open_region_flg: false, enable: true, solo_battle_flg: true, weekly_flg: false, unit_num: 5,
			rank_exp_rate: 1.0, area_exp_rate: 1.0, enemy_exp_rate: 1.0, skip_enable: true, reach_required_point_flg: p.achieved_times > 0
		}, area, { achieved_times: p.achieved_times, enemy_names: enemyNames(area), available_quests: null, time_attack_master: null });
		delete json.enemy_group_code;
		delete json.reward_item_code;
		return json;
	};
	const regionAreas = code => solo.areas.filter(a => a.region_code === code);

	s.route('POST', '/api/fields/area\\.json', { auth: true, player: true }, c => ({
		regions: solo.regions.filter(r => (r.view_type === 1) === !!c.body.is_event).map(r => ({
			region: r, end_at: null,
			is_new: regionAreas(r.code).every(a => progress(c.user, a.code).achieved_times === 0),
			is_complete: regionAreas(r.code).every(a => progress(c.user, a.code).achieved_times > 0)
		})),
		banner_path: '', exist_timely_dungeon: false
	}));
	s.route('POST', '/api/fields/region\\.json', { auth: true, player: true }, c => {
		const region = solo.regions.find(r => String(r.id) === String(c.body.id));
		if (!region) throw new s.ApiError(1, '地域が見つかりません。');
		return { regions: regionAreas(region.code).map(a => areaJson(c.user, a)), skip_ticket_num: c.user.player.skip_ticket_num };
	});
	s.route('GET', '/api/fields/enable_areas\\.json', { auth: true, player: true }, c => solo.areas.map(a => areaJson(c.user, a)));
	s.areaJson = areaJson;
};
