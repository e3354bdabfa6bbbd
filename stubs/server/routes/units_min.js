// Stand-in routes: the least of a unit's detail (GET /api/units/{id}.json) that compose, evolve, merits and class
// change reach it through, and taking off an avatar (evolve does). The units and party routes (routes/units.js and
// the like, loaded before this file) serve the full ones; where they do, these are unused.
'use strict';
module.exports = s => {
	function unitOf(c) {
		const unit = c.user.units.find(x => x.id === +c.params[0]);
		if (!unit) throw new s.ApiError(1, '式姫が見つかりません。');
		return unit;
	}
	s.route('GET', '/api/units/(\\d+)\\.json', { auth: true, player: true }, c => ({ unit: s.unitJson(c.user, unitOf(c)), passive_abilities: [] }));
	s.route('POST', '/api/units/(\\d+)/remove_avatar\\.json', { auth: true, player: true }, c => {
		const unit = unitOf(c);
		return { face_name_avatar: s.faceName(unit), job_name_avatar: s.jobOf(unit.job_code).name };
	});
};
