// The unit (shikihime) catalog for the server stand-in: every shikihime of the job masters, held (guide status 3:
// the player has or had one, with its story codes from data.unit_stories) or unknown (1); the detail (info) of any job.
'use strict';
module.exports = s => {
	const { data, masters, ApiError } = s;
	const HOLD = 3, UNKNOWN = 1;

	function catalogJson(u, job) {
		const held = (u.held_jobs || []).includes(job.code) || u.units.some(x => x.job_code === job.code);
		const unit = Object.assign(s.unitJson(u, { id: 0, job_code: job.code }), data.unit_stories[job.code] || {}, {
			guide_status: held ? HOLD : UNKNOWN, skill_space: 3, magic_space: 3, passive_space: 3
		});
		return { unit_info: unit, active_ability_masters: [], passive_ability_masters: [] };
	}

	s.route('GET', '/api/shikihime_catalogs\\.json', { auth: true, player: true }, c => masters.job_masters.filter(j => j.shikihime)
		.sort((a, b) => a.kind - b.kind || a.code - b.code).map(j => catalogJson(c.user, j)));
	s.route('GET', '/api/shikihime_catalogs/info\\.json', { auth: true, player: true }, c => {
		const job = masters.job_masters.find(j => String(j.code) === c.query.job_code);
		if (!job) throw new ApiError(1, '式姫が見つかりません。');
		return catalogJson(c.user, job);
	});
};
