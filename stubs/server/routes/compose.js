// Stand-in routes for composing (feeding material units to a base unit): the secret-book count, the estimate and the
// compose itself. A material gives its exp plus data.compose.exp_per_level a level (super compose: times
// super_rate) and merit exp per level; locked, party, heroine and traveling units are refused as materials.
'use strict';
module.exports = s => {
	const conf = () => s.data.compose;

	// The level an amount of exp reaches in the job's exp table (exp counts from 0; next_exp is the exp of the next level).
	function levelOf(job, exp) {
		let level = 1;
		for (const r of s.masters.job_level_masters) if (r.exp_group === job.exp_group && exp >= r.next_exp) level = Math.max(level, r.level + 1);
		return Math.min(level, s.masters.game_info.level_cap);
	}

	// The base unit and its materials as they would stand after the compose (nothing is changed).
	function composed(u, body, superCompose) {
		const base = u.units.find(x => x.id === body.base_unit_id);
		if (!base) throw new s.ApiError(1, 'ベース式姫が見つかりません。');
		const ids = Array.isArray(body.material_unit_id) ? body.material_unit_id : [];
		if (!ids.length || ids.length > 10 || new Set(ids).size !== ids.length) throw new s.ApiError(1, '素材の式姫を選択してください。');
		const materials = ids.map(id => u.units.find(x => x.id === id));
		for (const m of materials) {
			if (!m || m.id === base.id) throw new s.ApiError(1, '素材の式姫が見つかりません。');
			if (m.deletion_lock) throw new s.ApiError(1, 'ロック中の式姫は素材にできません。');
			if (m.player_unit || u.parties.some(p => s.slotOf(p, m.id) >= 0 || p.support_unit_id === m.id)) throw new s.ApiError(1, '討伐隊の式姫は素材にできません。');
		}
		const c = conf();
		let addExp = materials.reduce((sum, m) => sum + (m.exp || 0) + c.exp_per_level * (m.job_level || 1), 0);
		if (superCompose) addExp = Math.floor(addExp * c.super_rate);
		const meritBonus = materials.reduce((sum, m) => sum + c.merit_exp_per_level * (m.job_level || 1), 0);
		const exp = (base.exp || 0) + addExp;
		return {
			base: base, materials: materials, meritBonus: meritBonus,
			after: Object.assign({}, base, { exp: exp, job_level: levelOf(s.jobOf(base.job_code), exp), merit_exp: (base.merit_exp || 0) + meritBonus })
		};
	}

	s.route('GET', '/api/composes/info\\.json', { auth: true, player: true }, c => {
		const stack = c.user.bag.find(x => x.code === conf().secret_item_code);
		return { secret_item_quantity: stack ? stack.num : 0 };
	});
	s.route('POST', '/api/composes/confirm\\.json', { auth: true, player: true }, c => {
		const r = composed(c.user, c.body, false);
		const unit = s.unitJson(c.user, r.after);
		return { unit: Object.assign(unit, { c_max_hp: unit.max_hp, c_max_mp: unit.max_mp }), merit_exp_bonus: r.meritBonus };
	});
	s.route('POST', '/api/composes\\.json', { auth: true, player: true }, c => {
		const u = c.user, power = s.masters.game_info.super_compose_power;
		if (c.body.use_item && u.player.point < power) throw new s.ApiError(1, '神力が足りません。');
		const r = composed(u, c.body, !!c.body.use_item);
		if (c.body.use_item) u.player.point -= power;
		Object.assign(r.base, { exp: r.after.exp, job_level: r.after.job_level, merit_exp: r.after.merit_exp });
		u.units = u.units.filter(x => !r.materials.includes(x));
		return s.unitJson(u, r.base);
	});
};
