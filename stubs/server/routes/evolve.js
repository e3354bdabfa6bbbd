// Stand-in routes for evolving a unit: what an evolve costs and gives (data.evolves, by the unit's job), and the
// evolve itself, which takes the chosen souls (the job's kind of soul, or almighty souls) and turns the unit into the
// success job at level 1. The seed has no accident outcome and no required items.
'use strict';
module.exports = s => {
	function evolveOf(u, id) {
		const unit = s.ownUnit(u, id);
		const evolve = unit.player_unit ? null : s.data.evolves.find(e => e.job_code === unit.job_code);
		if (!evolve) throw new s.ApiError(1, 'この式姫は進化できません。');
		return { unit: unit, evolve: evolve, job: s.jobOf(evolve.success_job_code) };
	}

	s.route('GET', '/api/evolves/(\\d+)\\.json', { auth: true, player: true }, c => {
		const r = evolveOf(c.user, c.params[0]), job = r.job;
		return {
			require_soul_code: r.evolve.require_soul_code, require_soul_num: r.evolve.require_soul_num,
			require_almighty_soul_num: r.evolve.require_almighty_soul_num, require_items: [],
			success_job_code: job.code, success_job_name: job.name, success_job_kind: job.kind, success_job_rarity: job.rarity || 1,
			success_job_star_num: r.evolve.star_num, success_job_over_cap: false, success_job_level: 1, success_job_exp: 0,
			success_job_next_exp: s.nextExp(job.exp_group, 1), success_job_face_name: '0_' + job.code,
			accident_job_star_num: 0, accident_job_code: 0, accident_job_name: '', accident_job_face_name: ''
		};
	});
	s.route('POST', '/api/evolves\\.json', { auth: true, player: true }, c => {
		const u = c.user, r = evolveOf(u, c.body.id);
		const almighty = c.body.use_soul_code === s.masters.game_info.almighty_soul_item_code;
		const code = almighty ? c.body.use_soul_code : r.evolve.require_soul_code;
		const need = almighty ? r.evolve.require_almighty_soul_num : r.evolve.require_soul_num;
		const souls = u.souls.find(x => x.code === code);
		if (!souls || souls.num < need) throw new s.ApiError(1, '魂が足りません。');
		souls.num -= need;
		u.souls = u.souls.filter(x => x.num > 0);
		Object.assign(r.unit, { job_code: r.job.code, job_level: 1, exp: 0 });
		return { unit: s.unitJson(u, r.unit), party_alert: false };
	});
};
