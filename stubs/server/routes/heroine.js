// Stand-in routes for the heroine's profile: the player's name and comment, and the heroine's class. The classes are
// data.heroine_jobs (one per job kind, in kind order); changing to one needs its token (an important item, the job's
// open_item_code) and keeps a level per class. A class lists its abilities: the merit abilities of its job.
'use strict';
module.exports = s => {
	const heroineOf = u => u.units.find(x => x.player_unit);

	// The class's level and exp: the heroine's own for her class, else what she left it at (level 1 at first).
	function levelOf(u, code) {
		const heroine = heroineOf(u);
		if (heroine.job_code === code) return { job_level: heroine.job_level || 1, exp: heroine.exp || 0 };
		return (u.heroine_levels || {})[code] || { job_level: 1, exp: 0 };
	}
	const hasToken = (u, job) => (u.important_items || []).some(x => x.code === job.open_item_code && x.num > 0);

	s.route('POST', '/api/players/update_name\\.json', { auth: true, player: true }, c => {
		const name = typeof c.body.name === 'string' ? c.body.name.trim() : '';
		if (!name) throw new s.ApiError(1, '名前を入力してください。');
		c.user.player.name = name;
		return { name: name };
	});
	s.route('POST', '/api/players/update_emotion\\.json', { auth: true, player: true }, c => {
		c.user.player.emotion = { emotion: c.body.emotion | 0, emotion_comment: String(c.body.comment || '') };
		return c.user.player.emotion;
	});
	s.route('GET', '/api/units/heroine_job_info\\.json', { auth: true, player: true }, c => s.data.heroine_jobs.map(h => {
		const job = s.jobOf(h.job_code);
		return {
			job_master: {
				name: job.name, description: job.description || '', open_item_code: h.open_item_code, is_open: hasToken(c.user, h),
				is_current_job: heroineOf(c.user).job_code === job.code, lv: levelOf(c.user, job.code).job_level
			},
			passive_master: [],
			active_master: s.data.merit.abilities.filter(a => a.job_code === job.code).map(a => ({ code: a.kind, kind: a.kind, kind_name: a.kind_name, name: a.name, description: a.description, mp: a.mp, magic_flg: !!a.magic_flg, icon_name: a.icon_name }))
		};
	}));
	s.route('POST', '/api/units/job_change\\.json', { auth: true, player: true }, c => {
		const u = c.user, heroine = heroineOf(u), h = s.data.heroine_jobs[(c.body.job_code | 0) - 1];
		if (!h) throw new s.ApiError(1, '職業が正しくありません。');
		if (!hasToken(u, h)) throw new s.ApiError(1, s.jobOf(h.job_code).name + 'の証がありません。');
		if (heroine.job_code === h.job_code) throw new s.ApiError(1, '現在の職業です。');
		const levels = u.heroine_levels || (u.heroine_levels = {});
		levels[heroine.job_code] = levelOf(u, heroine.job_code);
		Object.assign(heroine, { job_code: h.job_code }, levelOf(u, h.job_code));
		return { unit: s.unitJson(u, heroine), message: '' };
	});
};
