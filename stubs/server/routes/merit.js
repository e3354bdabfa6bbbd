// Stand-in routes for merits (心技体): a unit spends merit exp on a merit stat (up to the cap of its job's
// job_merit_masters row; the n-th point costs data.merit.status_cost * n), and the heroine on merit abilities of the
// heroine jobs (data.merit.abilities; the n-th level costs the ability's cost * n, at most data.merit.ability_max
// levels in all). Lowering an ability gives no merit exp back.
'use strict';
module.exports = s => {
	const conf = () => s.data.merit;
	const statusCost = (unit, attr) => conf().status_cost * (((unit.merit || {})[attr] || 0) + 1);

	function spend(unit, cost) {
		if ((unit.merit_exp || 0) < cost) throw new s.ApiError(1, '心技体ポイントが足りません。');
		unit.merit_exp -= cost;
	}

	function bonusJson(unit) {
		const json = {};
		for (const k of s.MERIT_ATTRS) json['merit_' + k + '_cost'] = statusCost(unit, k);
		return json;
	}

	// The heroine's merit abilities: each ability's level (0-based) by "job_code:kind".
	function abilitiesJson(u) {
		const heroine = u.units.find(x => x.player_unit), levels = u.merit_abilities || {};
		const list = conf().abilities.map(a => {
			const level = levels[a.job_code + ':' + a.kind] || 0, cost = a.cost * (level + 1);
			return {
				merit_level: level, max_level: a.max_level, cost: cost, job_code: a.job_code,
				upgradable: level < a.max_level && cost <= (heroine.merit_exp || 0), downgradable: level > 0,
				current: {
					id: a.kind, code: a.kind, kind: a.kind, kind_name: a.kind_name, name: a.name, level: level + 1, exp: 0, next_exp: 0,
					icon_name: a.icon_name, magic_flg: !!a.magic_flg, mp: a.mp || 0, description: a.description || '', rarity: 1,
					ability_kind: a.magic_flg ? 2 : 1, is_set: false, bonus1_attrs: [], bonus2_attrs: [], bonus3_attrs: []
				}
			};
		});
		return { merit_ability_total: list.reduce((sum, a) => sum + a.merit_level, 0), merit_ability_max: conf().ability_max, merit_active_abilities: list };
	}

	// The heroine's merit ability named by the body (job_code, kind), its level and the heroine.
	function abilityOf(u, body) {
		const a = conf().abilities.find(x => x.job_code === body.job_code && x.kind === body.kind);
		if (!a) throw new s.ApiError(1, '心技体が見つかりません。');
		const levels = u.merit_abilities || (u.merit_abilities = {}), key = a.job_code + ':' + a.kind;
		return { a: a, key: key, levels: levels, level: levels[key] || 0, heroine: u.units.find(x => x.player_unit) };
	}

	s.route('GET', '/api/units/(\\d+)/merit_bonus\\.json', { auth: true, player: true }, c => bonusJson(s.ownUnit(c.user, c.params[0])));
	s.route('POST', '/api/units/(\\d+)/gain_merit_bonus\\.json', { auth: true, player: true }, c => {
		const unit = s.ownUnit(c.user, c.params[0]), attr = c.body.attr;
		if (!s.MERIT_ATTRS.includes(attr)) throw new s.ApiError(1, '能力が正しくありません。');
		const merit = unit.merit || (unit.merit = {});
		if ((merit[attr] || 0) >= (s.unitJson(c.user, unit)['merit_' + attr + '_cap'])) throw new s.ApiError(1, 'これ以上上げられません。');
		spend(unit, statusCost(unit, attr));
		merit[attr] = (merit[attr] || 0) + 1;
		return { unit: s.unitJson(c.user, unit), passive_abilities: [], merit: bonusJson(unit) };
	});
	s.route('GET', '/api/units/get_merit_active_abilities\\.json', { auth: true, player: true }, c => abilitiesJson(c.user));
	s.route('POST', '/api/units/gain_merit_active_ability\\.json', { auth: true, player: true }, c => {
		const r = abilityOf(c.user, c.body), merit = abilitiesJson(c.user);
		if (r.level >= r.a.max_level || merit.merit_ability_total >= merit.merit_ability_max) throw new s.ApiError(1, 'これ以上上げられません。');
		spend(r.heroine, r.a.cost * (r.level + 1));
		r.levels[r.key] = r.level + 1;
		return { unit: s.unitJson(c.user, r.heroine), passive_abilities: [], merit: abilitiesJson(c.user) };
	});
	s.route('POST', '/api/units/lose_merit_active_ability\\.json', { auth: true, player: true }, c => {
		const r = abilityOf(c.user, c.body);
		if (r.level <= 0) throw new s.ApiError(1, 'これ以上下げられません。');
		r.levels[r.key] = r.level - 1;
		return { unit: s.unitJson(c.user, r.heroine), is_unset: false, passive_abilities: [], merit: abilitiesJson(c.user) };
	});
};
