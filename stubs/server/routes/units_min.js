// Stand-in routes: the least of a unit's detail (GET /api/units/{id}.json) that compose, evolve, merits and class
// change reach it through. routes/units.js, loaded before this file, serves the full one; there this one is unused.
'use strict';
module.exports = s => {
	s.route('GET', '/api/units/(\\d+)\\.json', { auth: true, player: true }, c => {
		const unit = c.user.units.find(x => x.id === +c.params[0]);
		if (!unit) throw new s.ApiError(1, '式姫が見つかりません。');
		return { unit: s.unitJson(c.user, unit), passive_abilities: [] };
	});
};
