// Stand-in for the game's server, which is not rebuilt: a plain HTTP/JSON + Faye server on 127.0.0.1 that
// lets the client run. One process serves the access point, the auth calls, the API, the asset-bundle host,
// the site pages of the web views and Faye (/faye for chat, /battle for matching and raids).
// State lives in memory, seeded from data.json (or --data FILE); changes last until the process ends.
// Usage: node server.js --port N [--data FILE] [--maintenance [api]]
// Maintenance ("maintenance": true or "api" in the data file, --maintenance [api], or at run time
// POST /debug/maintenance?mode=on|api|off): every /api/ reply carries head.status 102 with the message, and
// unless the mode is "api" the access point also answers status_num 4 (MAINTENANCE).
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');
const faye = require('faye');

const args = process.argv.slice(2);
const arg = (name, def) => { const i = args.indexOf(name); return i >= 0 ? args[i + 1] : def; };
const port = parseInt(arg('--port', '3000'), 10);
const data = JSON.parse(fs.readFileSync(path.resolve(arg('--data', path.join(__dirname, 'data.json'))), 'utf8'));
const mi = args.indexOf('--maintenance');
let maintenance = mi >= 0 ? (args[mi + 1] === 'api' ? 'api' : true) : data.maintenance || false;
const host = 'http://127.0.0.1:' + port;
const masters = data.masters;

const tokens = {};	// access_token -> uuid
const STATS = ['hp', 'mp', 'strength', 'intellect', 'agility', 'dexterity', 'mind'];
const MERIT_ATTRS = STATS.concat([1, 2, 3, 10, 11, 12, 20, 21].flatMap(n => ['offense_attr' + n, 'defense_attr' + n]));

class ApiError extends Error {
	constructor(status, message) { super(message); this.status = status; }
}

// ---------------------------------------------------------------- state helpers

const jobOf = code => masters.job_masters.find(j => j.code === code) || { code: code, name: '', kind: 0 };
// A player's own unit or piece of equipment by its id; else the call is refused.
function ownUnit(u, id) {
	const unit = u.units.find(x => x.id === +id);
	if (!unit) throw new ApiError(1, '式姫が見つかりません。');
	return unit;
}
function ownPiece(u, id) {
	const e = u.equipments.find(x => x.id === +id);
	if (!e) throw new ApiError(1, '装備が見つかりません。');
	return e;
}
const itemOf = code => data.items.find(i => i.code === code) || masters.soul_items.find(i => i.code === code);
const randomHex = n => crypto.randomBytes(n).toString('hex');
const jstDate = () => new Date(Date.now() + 9 * 3600e3).toISOString().slice(0, 10);

function nextId(list) {
	let max = 0;
	for (const u of Object.values(data.players)) for (const x of list(u) || []) max = Math.max(max, x.id || 0);
	return max + 1;
}

function faceName(unit) {
	return unit.player_unit ? unit.hair + '_0' : '0_' + unit.job_code;
}

function nextExp(group, level) {
	const row = masters.job_level_masters.find(r => r.exp_group === group && r.level === level);
	return row ? row.next_exp : 0;
}

function slotOf(party, unitId) {
	return party ? party.units.indexOf(unitId) : -1;
}

// Equipment: masters in data.equipments, a player's pieces in u.equipments ({ id, code, unit_id (0: unworn),
// max_enchant_count, enchants: [enchant code] }); an enchant (data.enchants) adds its stats to the piece.
const EQUIP_KEYS = [null, 'weapon', 'shield', 'armor', 'arm', 'lower_part', 'accessory'];
const equipOf = code => data.equipments.find(e => e.code === code);
const enchantOf = code => data.enchants.find(e => e.code === code);

function equipJson(u, e) {
	const unit = e.unit_id ? u.units.find(x => x.id === e.unit_id) : null;
	const enchants = (e.enchants || []).map(enchantOf);
	const json = Object.assign({}, equipOf(e.code), {
		id: e.id, player_id: u.player.id, unit_id: unit ? unit.id : 0, tradable: false, trashable: true,
		enchant_count: enchants.length, max_enchant_count: e.max_enchant_count || 0,
		enchant_description: enchants.map(x => x.description).join('\n'),
		enchant_info: enchants.map((x, i) => ({ id: i + 1, ratio: x.ratio, description: x.description }))
	});
	for (const x of enchants) for (const k in x.params) json[k] = (json[k] || 0) + x.params[k];
	if (unit) {
		const uj = unitJson(u, unit, true);
		json.unit_info = { name: uj.name, job_kind: uj.job_kind, face_icon_image_path: 'c_' + uj.face_name + '_0001', player_unit_flg: uj.player_unit_flg };
	}
	return json;
}

// Abilities: active masters in masters.active_ability_masters, passive ones in data.passive_abilities; what each unit has learned in
// u.unit_abilities[unit id] ({ id, code, exp, index: its slot, 0 when not set }) and u.unit_passives ({ id, code, exp, is_set }).
function abilityLevel(table, exp) {
	const reached = masters[table].filter(r => r.base_exp <= exp);
	const next = masters[table].find(r => r.base_exp > exp);
	return { level: Math.max(1, reached.length), exp: exp, next_exp: next ? next.base_exp : 0, max_level_flg: !next };
}
const activeJson = a => Object.assign({}, masters.active_ability_masters.find(m => m.code === a.code), abilityLevel('active_ability_exp_masters', a.exp || 0), { id: a.id, index: a.index || 0, is_set: !!a.index });
const passiveJson = p => Object.assign({}, data.passive_abilities.find(m => m.code === p.code), abilityLevel('passive_ability_exp_masters', p.exp || 0), { id: p.id, is_set: !!p.is_set, unit_owner: true });

// Proficiency of an attribute (unit.attr_exp['offense_attr2'], cumulative): the levels of masters.proficient_level_masters
// (kind 1 offense, 2 defense) whose summed require_exp it reaches; attrMaxExp: the sum over all of them.
const proficiencyOf = attr => (masters.proficient_level_masters || []).filter(r => r.kind === (attr.startsWith('offense') ? 1 : 2)).sort((a, b) => a.level - b.level);
const attrMaxExp = attr => proficiencyOf(attr).reduce((sum, r) => sum + r.require_exp, 0);
function attrLevel(attr, exp) {
	let sum = 0;
	return proficiencyOf(attr).filter(r => (sum += r.require_exp) <= exp).length;
}

function unitJson(u, unit, plain) {
	const job = jobOf(unit.job_code);
	const level = unit.job_level || 1;
	const face = faceName(unit);
	const current = u.parties.find(p => p.index === u.current_party);
	const slot = slotOf(current, unit.id);
	// A weapon skill is usable with a weapon of its type; one of type 0 (a spell) with any.
	const weapon = (u.equipments || []).map(e => e.unit_id === unit.id && equipOf(e.code)).find(m => m && m.type === 1);
	const useable = a => { const j = activeJson(a); j.equip_useable = !j.equipment_type || !!weapon && weapon.equipment_type === j.equipment_type; return j; };
	const json = {
		id: unit.id, player_id: u.player.id, name: unit.player_unit ? u.player.name : (unit.name || job.name),
		job_code: unit.job_code, job_kind: job.kind, job_level: level, job_name: job.name, job_name_avatar: jobOf(unit.avatar_code || unit.job_code).name,
		face_name: face, face_name_avatar: unit.avatar_code ? '0_' + unit.avatar_code : face, rarity: job.rarity || 1,
		exp: unit.exp || 0, next_exp: nextExp(job.exp_group, level), merit_exp: unit.merit_exp || 0, merit_exp_max: data.merit ? data.merit.exp_max : 0,
		level_cap: masters.game_info.level_cap, bonus_total: Object.values(unit.bonus || {}).reduce((a, b) => a + b, 0), bonus_total_cap: job.total_cap || 0, sp: 0, ai_type: unit.ai_type || 1,
		in_party: u.parties.some(p => slotOf(p, unit.id) >= 0), in_current_party: slot >= 0, current_party_index: slot + 1,
		player_unit_flg: !!unit.player_unit, deletion_lock: !!unit.deletion_lock, traveling: false, returnable: false, left_sec: 0,
		description: job.description || '', flavor_text: job.flavor_text || '', guide_serif: job.guide_serif || '',
		is_summon_new: false, in_mikoshi: false, story_master_code: 0, release_level_cap_story_master_code: 0,
		magic_limit_count: 3, skill_limit_count: 3, passive_limit_count: 3,
		active_abilities: ((u.unit_abilities || {})[unit.id] || []).map(useable), passive_abilities: ((u.unit_passives || {})[unit.id] || []).map(passiveJson)
	};
	for (const k of STATS) {
		const v = (job[k] || 0) + (level - 1) * (k === 'hp' || k === 'mp' ? 10 : 2), b = (unit.bonus || {})[k] || 0;
		json[k] = b;	// the bonus part, raised by doping items (the client adds it to base_ for total_)
		json['base_' + k] = v;
		if (k === 'hp' || k === 'mp') { json['max_' + k] = v + b; json['real_' + k] = v + b; } else json['total_' + k] = v + b;
	}
	for (const k of MERIT_ATTRS.slice(STATS.length)) { const exp = (unit.attr_exp || {})[k] || 0; json[k + '_exp'] = exp; json[k + '_level'] = attrLevel(k, exp); }
	const caps = masters.job_merit_masters.find(m => m.job_code === unit.job_code) || {};
	for (const k of MERIT_ATTRS) { json['merit_' + k] = (unit.merit || {})[k] || 0; json['merit_' + k + '_cap'] = caps[k + '_cap'] || 0; }
	if (plain) return json;
	const types = (data.equipable_types || {})[job.kind] || {};
	json.equipable_weapon_types = types.weapon || null; json.equipable_shield_types = types.shield || null; json.equipable_armor_types = types.armor || null;
	for (const key of EQUIP_KEYS.slice(1)) json[key] = null;
	for (const k of ['offense', 'defense', 'resistance']) for (const n of [1, 2, 3, 10, 11, 12, 20, 21]) json['total_' + k + '_attr' + n] = 0;
	for (const e of u.equipments || []) if (e.unit_id && e.unit_id === unit.id) {
		const ej = json[EQUIP_KEYS[equipOf(e.code).type]] = equipJson(u, e);
		for (const k of Object.keys(ej).filter(k => STATS.includes(k) || /^(offense|defense|resistance)_attr\d+$/.test(k))) {
			const key = k === 'hp' || k === 'mp' ? 'max_' + k : 'total_' + k;
			json[key] = (json[key] || 0) + ej[k];
		}
	}
	return json;
}

function partyJson(u, party) {
	return {
		id: u.player.id * 10 + party.index, index: party.index, current: party.index === u.current_party,
		support_unit_id: party.support_unit_id || 0,
		unit_info: [0, 1, 2, 3, 4].map(i => ({ unit_index: i, unit_id: party.units[i] == null ? null : party.units[i] }))
	};
}

function playerJson(u) {
	const p = u.player;
	const heroine = u.units.find(x => x.player_unit) || {};
	return Object.assign({}, p, {
		player_ch: '/players/' + p.id, player_battle_ch: '/players/' + p.id + '/battle', player_private_chat_ch: '/players/' + p.id + '/chat',
		unit_id: heroine.id || 0, chip_path: 'gameobject/char_chip/c_' + faceName(heroine) + '_0001',
		job_level_total: u.units.reduce((s, x) => s + (x.job_level || 1), 0),
		at_home: true, at_town: false, mail_unread: false, has_unread_mail: false, status: 0, in_legion: false, legion_status: 0,
		legion_leader: false, trading: false, battling: false, battle_id: 0, current_event_point: u.event_point || 0,
		last_login: (u.login_bonus && u.login_bonus.last_received || jstDate()) + ' 00:00:00',
		soloBattleTutorialComplete: p.tutorial_step >= 99,
		emotion: p.emotion || { emotion: 0, emotion_comment: '' },
		configs: u.configs || (u.configs = {
			se_volume: 5, bgm_volume: 5, main_volume: 5, battle_effect_type: 0, chat_filter_world: true, chat_filter_field: true,
			chat_filter_legion: true, chat_filter_recruit: true, chat_filter_group0: true, chat_filter_group1: true, chat_filter_group2: true,
			publish_garden: false, garden_training_se: true
		})
	});
}

function itemJson(stack, index) {
	return Object.assign({ id: index + 1, num: stack.num, total_num: stack.num, item_index: index }, itemOf(stack.code));
}

function addItem(list, code, num) {
	const stack = list.find(s => s.code === code);
	if (stack) stack.num += num; else list.push({ code: code, num: num });
}

function loginBonusJson(u, received) {
	const conf = data.login_bonus.normal;
	const now = new Date(Date.now() + 9 * 3600e3);
	const days = new Date(Date.UTC(now.getUTCFullYear(), now.getUTCMonth() + 1, 0)).getUTCDate();
	const list = [];
	for (let d = 1; d <= days; d++) {
		const r = Object.assign({ day_count: d }, conf.rewards[(d - 1) % conf.rewards.length]);
		if (r.reward_type === 7) r.reward_master = itemOf(r.reward_item_code);
		list.push(r);
	}
	return {
		kind: 1, day_count: u.login_bonus.day_count, days_of_month: days, bonus_description: conf.bonus_description,
		job_code: conf.job_code, message: conf.message, is_receive: received, bonus_list: list
	};
}

function grantReward(u, r) {
	if (r.reward_type === 11) u.player.money += r.reward_count;
	else if (r.reward_type === 10) u.player.point += r.reward_count;
	else if (r.reward_type === 7) addItem(u.bag, r.reward_item_code, r.reward_count);
	else if (r.reward_type === 8) u.units.push({ id: nextId(x => x.units), job_code: r.reward_job_code, job_level: 1, exp: 0 });
}

// The beginner and special calendars, when the data holds them: one reward a day through their list, then no more.
function extraBonusJson(u, name, dayKey) {
	const conf = data.login_bonus[name], today = jstDate();
	const lb = u.login_bonus[name] || (u.login_bonus[name] = { day_count: 0, last_received: null });
	const received = lb.last_received !== today && lb.day_count < conf.rewards.length;
	if (received) {
		lb.day_count++;
		lb.last_received = today;
		grantReward(u, conf.rewards[lb.day_count - 1]);
	}
	return {
		day_count: lb.day_count, days_of_month: conf.rewards.length, bonus_description: conf.bonus_description, job_code: conf.job_code,
		message: conf.message, is_receive: received, bonus_list: conf.rewards.map((r, i) =>
			Object.assign({ [dayKey]: i + 1 }, r, r.reward_type === 7 ? { reward_master: itemOf(r.reward_item_code) } : {}))
	};
}

// The first call of a (Japan) day grants that day's reward; the streak restarts each month.
function receiveLoginBonus(u) {
	const lb = u.login_bonus || (u.login_bonus = { day_count: 0, last_received: null });
	const today = jstDate();
	const reply = {};
	if (data.login_bonus.special) reply.special_bonus = extraBonusJson(u, 'special', 'special_day_count');
	if (data.login_bonus.beginner) reply.beginner_bonus = extraBonusJson(u, 'beginner', 'beginner_day_count');
	if (lb.last_received === today) return Object.assign(reply, { normal_bonus: loginBonusJson(u, false) });
	lb.day_count = lb.last_received && lb.last_received.slice(0, 7) === today.slice(0, 7) ? lb.day_count + 1 : 1;
	lb.last_received = today;
	const rewards = data.login_bonus.normal.rewards;
	grantReward(u, rewards[(lb.day_count - 1) % rewards.length]);
	return Object.assign(reply, { normal_bonus: loginBonusJson(u, true) });
}

function createPlayer(u, body) {
	const name = typeof body.name === 'string' ? body.name.trim() : '';
	if (!name) throw new ApiError(1, '名前を入力してください。');
	if (u.player) throw new ApiError(1, 'プレイヤーは作成済みです。');
	const job = masters.job_masters.find(j => j.code === body.job_code && !j.shikihime);
	if (!job) throw new ApiError(1, '職業が正しくありません。');
	const tpl = data.new_player;
	const unitId = nextId(x => x.units);
	const id = nextId(x => x.player ? [x.player] : []);
	u.player = Object.assign({ id: id, name: name, display_id: 100000 + id, invite_code: randomHex(3).toUpperCase() }, tpl.player);
	u.units = [{ id: unitId, job_code: job.code, player_unit: true, hair: (body.hair_style | 0) + (body.hair_color | 0), job_level: 1, exp: 0 }]
		.concat(tpl.shikihime.map((code, i) => ({ id: unitId + 1 + i, job_code: code, job_level: 1, exp: 0 })));
	u.parties = [0, 1, 2].map(i => ({ index: i, units: i === 0 ? u.units.map(x => x.id).concat([null, null, null]).slice(0, 4) : [null, null, null, null], support_unit_id: 0 }));
	u.current_party = 0;
	let abilityId = nextId(x => Object.values(x.unit_abilities || {}).flat());
	u.unit_abilities = {};
	u.units.forEach((unit, i) => { u.unit_abilities[unit.id] = (tpl.abilities[i] || []).map(a => Object.assign({ id: abilityId++, exp: 0 }, a)); });
	u.bag = tpl.bag.map(s => Object.assign({}, s));
	u.cellar = [];
	u.souls = (tpl.souls || []).map(x => Object.assign({}, x));
	if (body.transfer_code) u.transfer_code = body.transfer_code;
	if (body.transfer_pass) u.transfer_password = body.transfer_pass;
	return {};
}

function loginReply(u, token) {
	return {
		api_host: host, faye_url: host + '/faye', battle_faye_url: host + '/battle', assets_version: data.assets_version,
		access_token: token, game_type: data.game_type, transfer_code: u.transfer_code, transfer_password: u.transfer_password
	};
}

function assetBundleMasters() {
	const names = new Set(data.asset_bundles);
	const faces = [];
	for (const s of masters.unit_hair_styles) for (const c of masters.unit_hair_colors) faces.push((s + c) + '_0');
	for (const j of masters.job_masters) if (j.shikihime) faces.push('0_' + j.code);
	for (const f of faces) for (const dir of ['texture2d/face_icon/', 'gameobject/face_scene/', 'gameobject/char_chip/', 'texture2d/face_paper/']) names.add(dir + 'c_' + f + '_0001');
	for (const i of data.items.concat(masters.soul_items)) if (i.icon_path) names.add('texture2d/item_icon/' + path.basename(i.icon_path, '.png'));
	for (const a of masters.active_ability_masters) names.add('texture2d/skill_icon/' + a.icon_name);
	for (const s of data.stories) {
		if (s.bg_code > 0) names.add('gameobject/story_bg/' + s.bg_code);
		for (const sc of s.scenes) { names.add('gameobject/story_bg/' + sc.story_master_code); if (sc.bgm_name) names.add('gameobject/bgm/' + sc.bgm_name); }
	}
	return Array.from(names).map((name, i) => {
		const crc = String(parseInt(crypto.createHash('md5').update(name).digest('hex').slice(0, 8), 16));
		const type = name.startsWith('texture2d/') ? 'Texture2D' : name.startsWith('textasset/') ? 'TextAsset' : name.startsWith('audioclip/') ? 'AudioClip' : 'GameObject';
		return { id: i + 1, asset_bundle_name: name, asset_name: name.split('/').pop(), type: type, crc_ios: crc, crc_android: crc };
	});
}

// A character, enemy or effect chip's motion (its prefab's MovieClipAsset.motion): one 64x64 cell held for 30 frames per label.
const CHIP_LABELS = ['stay', 'walk', 'item', 'astay', 'attack', 'magic', 'down', 'up', 'run', 'fishing', 'search']
	.flatMap(m => [m + '_b', m + '_f']).concat(['start_f', 'win_f', 'down_f_end', 'search_success_f', 'default'],
		[1, 2, 3, 4, 5, 6].flatMap(i => ['win_f_' + i, 'astay_b_' + i, 'astay_f_' + i, 'attack_b_' + i, 'magic_b_' + i]));
function chipMotion(name) {
	return {
		resourceType: 'chip', header: { name: name, scaling: 1, minBoundX: -32, maxBoundX: 32, minBoundY: -64, maxBoundY: 0, maxWidth: 64, maxHeight: 64, textureWidth: 64, textureHeight: 64 },
		patterns: [{ tx: 0, ty: 0, width: 64, height: 64 }],
		motions: CHIP_LABELS.map(l => ({ name: l, totalFrames: 30, frames: [{ frame: 0, pattern: 0, anchorx: 32, anchory: 64 }], events: [] }))
	};
}

function downloadSceneMasters() {
	return masters.job_masters.filter(j => j.shikihime).map((j, i) => ({
		sort_order: i + 1, job_code: j.code, guide_serif: j.guide_serif || '', job_kind: j.kind, flavor_text: j.flavor_text || '', job_name: j.name
	}));
}

function storyJson(s, withScenes) {
	const json = Object.assign({}, s);
	delete json.scenes;
	if (withScenes) json.scenes = s.scenes;
	return json;
}

// ---------------------------------------------------------------- routes
// Each handler gets { user, body, query, params } and returns the reply body. `auth` says whether the
// token header must name a user, `player` whether that user must have created a player.

const routes = [], watchers = [];
const route = (method, pattern, opts, handler) => routes.push({ method: method, re: new RegExp('^' + pattern + '$'), opts: opts, handler: handler });
// A route file's watch on the calls that succeed: f(c, 'METHOD /path') after the handler.
const watch = f => watchers.push(f);

// A new access token for the user of uuid.
function login(uuid) {
	const u = data.players[uuid];
	if (!u) throw new ApiError(2, 'ユーザーが見つかりません。');
	const token = randomHex(16);
	tokens[token] = uuid;
	return loginReply(u, token);
}
route('POST', '/api/users/login', {}, c => login(c.body.uuid));
route('POST', '/api/users/register', {}, c => {
	const uuid = c.body.uuid;
	if (typeof uuid !== 'string' || !uuid) throw new ApiError(1, 'uuidがありません。');
	if (data.players[uuid]) throw new ApiError(1, '登録済みです。');
	const u = data.players[uuid] = { transfer_code: String(10000000 + crypto.randomInt(90000000)), transfer_password: randomHex(4), player: null };
	const token = randomHex(16);
	tokens[token] = uuid;
	return loginReply(u, token);
});
// Device transfer: the account holding code + password moves to the new device's uuid (a retry finds it there).
route('POST', '/api/users/hang_over.json', {}, c => {
	const uuid = c.body.uuid;
	const old = Object.keys(data.players).find(k => data.players[k].transfer_code === String(c.body.code) && data.players[k].transfer_password === String(c.body.password));
	if (typeof uuid !== 'string' || !uuid || !old) throw new ApiError(1, '機種変更コードまたはパスワードが正しくありません。');
	if (old !== uuid) { data.players[uuid] = data.players[old]; delete data.players[old]; }
	return {};
});
route('GET', '/api/games/asset_bundle_masters\\.json', {}, () => ({ asset_bundle_masters: assetBundleMasters(), download_scene_masters: downloadSceneMasters() }));

route('POST', '/api/games/init\\.json', { auth: true }, c => {
	c.user.client_id = randomHex(16);
	return { client_id: c.user.client_id, player_created: !!c.user.player };
});
route('GET', '/api/games/masters\\.json', { auth: true }, () => {
	const json = Object.assign({}, masters.game_info, masters);
	delete json.game_info;
	json.asset_bundle_masters = assetBundleMasters();
	return json;
});

route('POST', '/api/players\\.json', { auth: true }, c => createPlayer(c.user, c.body));
route('GET', '/api/players/check_player_created\\.json', { auth: true }, c => ({
	client_id: c.user.client_id || (c.user.client_id = randomHex(16)), player_created: !!c.user.player
}));
route('GET', '/api/players\\.json', { auth: true, player: true }, c => playerJson(c.user));
route('GET', '/api/players/info\\.json', { auth: true, player: true }, c => ({ player: playerJson(c.user) }));
route('GET', '/api/players/can_restart\.json', { auth: true, player: true }, c => ({ can_solo_restart: !!c.user.solo_run, can_raid_restart: !!c.user.battle_id }));
route('GET', '/api/players/mypage_new_arrival\\.json', { auth: true, player: true }, c => {
	const latest = data.informations.map(i => i.date).sort().pop();
	return Object.assign({
		is_travel: false, mail_count: (data.mails || []).filter(m => m.to === c.user.player.id && !m.opened && !m.deleted).length,
		friend_offerd_count: (data.friend_offers || []).filter(o => o.to === c.user.player.id).length, is_quest: false, is_enemy_catalog: false, is_event_quest: false,
		is_event_quest_open: false, event_quest_term: '', is_ranking_event_open: false, ranking_event_term: '', new_notice_time: latest || null
	}, module.exports.newArrivalMarks(c.user));
});
// Friend points that borrowing the player's support unit earned (friend_gacha_received) are granted once, at the home screen.
route('POST', '/api/players/receive_friend_gacha_point\\.json', { auth: true, player: true }, c => {
	const r = Object.assign({ friend_count: 0, others_count: 0, add_point_from_friend: 0, add_point_from_others: 0 }, c.user.friend_gacha_received);
	const p = c.user.player;
	delete c.user.friend_gacha_received;
	p.friend_gacha_point += r.add_point_from_friend + r.add_point_from_others;
	return Object.assign(r, { is_receive: r.add_point_from_friend + r.add_point_from_others > 0, point: p.friend_gacha_point, gacha_count: Math.floor(p.friend_gacha_point / 200) });
});
route('POST', '/api/players/receive_login_bonus\\.json', { auth: true, player: true }, c => receiveLoginBonus(c.user));

const allUnits = c => c.user.units.map(x => unitJson(c.user, x));
route('GET', '/api/units\\.json', { auth: true, player: true }, allUnits);
route('GET', '/api/units/update_units\\.json', { auth: true, player: true }, allUnits);
route('GET', '/api/units/detail\\.json', { auth: true, player: true }, allUnits);
route('GET', '/api/units/party_units\\.json', { auth: true, player: true }, c =>
	c.user.units.filter(x => c.user.parties.some(p => slotOf(p, x.id) >= 0)).map(x => unitJson(c.user, x)));
route('GET', '/api/units/party\\.json', { auth: true, player: true }, c => c.user.parties.map(p => partyJson(c.user, p)));

const equipsOfType = (u, type) => (u.equipments || []).filter(e => equipOf(e.code).type === type).map(e => equipJson(u, e));
route('GET', '/api/inventories\\.json', { auth: true, player: true }, c => {
	const u = c.user;
	const bagLimit = 50, cellarLimit = 200;
	return {
		bag: { real_limit_quantity: bagLimit, used_space: u.bag.length, free_space: bagLimit - u.bag.length, items_without_zero: u.bag.filter(s => s.num > 0).map(itemJson) },
		cellar: {
			real_limit_quantity: cellarLimit, used_space: u.cellar.length, free_space: cellarLimit - u.cellar.length,
			weapons: equipsOfType(u, 1), shields: equipsOfType(u, 2), armors: equipsOfType(u, 3), arms: equipsOfType(u, 4), lower_parts: equipsOfType(u, 5),
			accessories: equipsOfType(u, 6), items_without_zero: u.cellar.filter(s => s.num > 0).map(itemJson)
		},
		important_items: (u.important_items || []).map(itemJson).filter(i => i.num > 0), trades: [], souls: u.souls.map(itemJson)
	};
});
route('GET', '/api/summons/lot_list\\.json', { auth: true, player: true }, c => data.lots[c.query.kind] || []);
route('GET', '/api/shops/all_shop_items\\.json', { auth: true, player: true }, () => data.shop_items.map(s => {
	const json = Object.assign({}, s);
	delete json.code;
	json.master = s.item_type === 7 ? itemOf(s.code) : equipOf(s.code);
	return json;
}));
route('GET', '/api/passives\\.json', { auth: true, player: true }, () => ({ passive_abilities: [], passive_statuses: [] }));
route('POST', '/api/debug_logs/create_log\\.json', { auth: true }, c => {
	console.log('client log [' + c.body.scene_name + '] ' + c.body.message);
	return {};
});
route('GET', '/api/stories\\.json', { auth: true, player: true }, () => data.stories.map(s => storyJson(s, false)));
route('GET', '/api/stories/story_scenes\\.json', { auth: true, player: true }, c => {
	const s = data.stories.find(x => String(x.code) === c.query.code);
	if (!s) throw new ApiError(1, 'ストーリーが見つかりません。');
	return { story: storyJson(s, true), is_achieve_reward: false, first_achievement_point_bonus: 0, open: [] };
});

// The Faye servers: /faye (chat) and /battle (matching and raids); route files publish through bayeux[mount].getClient().
const bayeux = {};
for (const mount of ['/faye', '/battle']) bayeux[mount] = new faye.NodeAdapter({ mount: mount, timeout: 45 });

// The other parts of the game: each file of routes/ exports a function that adds its routes, given these helpers.
module.exports = {
	data, masters, host, route, watch, ApiError, STATS, MERIT_ATTRS, bayeux, login, jobOf, itemOf, randomHex, jstDate, nextId, faceName, nextExp, slotOf,
	unitJson, partyJson, playerJson, itemJson, addItem, storyJson
};
Object.assign(module.exports, { equipOf, enchantOf, equipJson, attrMaxExp, grantReward, ownUnit, ownPiece });
const routesDir = path.join(__dirname, 'routes');
if (fs.existsSync(routesDir)) for (const f of fs.readdirSync(routesDir).filter(f => f.endsWith('.js')).sort()) require(path.join(routesDir, f))(module.exports);

// ---------------------------------------------------------------- http

function send(res, code, type, text) {
	res.writeHead(code, { 'Content-Type': type });
	res.end(text);
}
const sendJson = (res, code, obj) => send(res, code, 'application/json; charset=utf-8', JSON.stringify(obj));
const envelope = (status, body, message) => ({ response: { head: message === undefined ? { status: status } : { status: status, message: message }, body: body } });

function page(res, title, body) {
	send(res, 200, 'text/html; charset=utf-8', '<!DOCTYPE html><html><head><meta charset="utf-8"><title>' + title + '</title></head><body><h1>' + title + '</h1>' + body + '</body></html>');
}

const esc = s => String(s).replace(/[&<>"]/g, ch => ({ '&': '&amp;', '<': '&lt;', '>': '&gt;', '"': '&quot;' })[ch]);
const PAGES = { '/terms': '利用規約', '/trade': '特定商取引法に基づく表記', '/privacy': '個人情報保護方針', '/licenses': 'ライセンス', '/supports': 'お問い合わせ' };

function handle(req, res, rawBody) {
	const url = new URL(req.url, host);
	const p = url.pathname;
	let m;
	if (req.method === 'GET' && (m = p.match(/^\/api\/access_points\/(\w+)$/))) {
		return sendJson(res, 200, maintenance === true
			? { status_num: 4, message: data.maintenance_message, url: host, asset_url: host }
			: { status_num: 1, message: '', url: host, asset_url: host });
	}
	if (req.method === 'GET' && p.startsWith('/asset_bundles/')) {
		// A blank bundle: the name and type of the one asset it holds (or, for the manifest, every bundle name);
		// a character, boss, enemy or effect chip's also carries its motion text, a sound's the class of its sound data.
		const [platform, ...rest] = p.slice('/asset_bundles/'.length).split('/');
		const name = decodeURIComponent(rest.join('/'));
		if (name === platform) return sendJson(res, 200, { manifest: platform, asset_bundles: assetBundleMasters().map(v => v.asset_bundle_name) });
		const vo = assetBundleMasters().find(v => v.asset_bundle_name === name);
		if (vo && /^gameobject\/(char|enemy|boss|effect)_chip\//.test(name)) vo.motion = chipMotion(vo.asset_name);
		if (vo && name.startsWith('gameobject/bgm/')) vo.components = ['BGMData'];
		if (vo && name.startsWith('gameobject/se/')) vo.components = ['SEData'];
		return vo ? sendJson(res, 200, vo) : send(res, 404, 'text/plain', 'no such asset bundle: ' + name);
	}
	if (req.method === 'GET' && p === '/informations') {
		return page(res, 'お知らせ', '<ul>' + data.informations.map(i => '<li><a href="/informations/' + i.id + '">' + esc(i.date) + ' ' + esc(i.title) + '</a></li>').join('') + '</ul>');
	}
	if (req.method === 'GET' && (m = p.match(/^\/informations\/(\d+)$/))) {
		const info = data.informations.find(i => i.id === +m[1]);
		return info ? page(res, esc(info.title), '<p>' + esc(info.date) + '</p><p>' + esc(info.body) + '</p>') : send(res, 404, 'text/plain', 'not found');
	}
	if (req.method === 'GET' && PAGES[p]) return page(res, PAGES[p], '<p>' + PAGES[p] + 'のページです。</p>');

	if (req.method === 'POST' && p === '/debug/maintenance') {
		const mode = url.searchParams.get('mode');
		maintenance = mode === 'api' ? 'api' : mode === 'on';
		return sendJson(res, 200, { maintenance: maintenance });
	}
	if (maintenance && p.startsWith('/api/')) return sendJson(res, 200, envelope(102, {}, data.maintenance_message));
	const r = routes.find(x => x.method === req.method && x.re.test(p));
	if (!r) return sendJson(res, 404, envelope(1, {}, 'not found: ' + req.method + ' ' + p));
	let body = {};
	try { body = rawBody.length ? JSON.parse(rawBody.toString('utf8')) : {}; } catch (e) { body = {}; }
	const uuid = tokens[req.headers.token];
	if (r.opts.auth && !uuid) return sendJson(res, 401, envelope(1, {}, 'ログインが必要です。'));
	const user = uuid && data.players[uuid];
	try {
		if (r.opts.player && !user.player) throw new ApiError(2, 'プレイヤーが見つかりません。');
		const c = { user: user, body: body, query: Object.fromEntries(url.searchParams), params: p.match(r.re).slice(1) };
		const reply = r.handler(c);
		for (const f of watchers) f(c, req.method + ' ' + p);
		sendJson(res, 200, envelope(0, reply));
	} catch (e) {
		if (!(e instanceof ApiError)) { console.error(e); e = new ApiError(1, 'サーバーエラー'); }
		sendJson(res, 200, envelope(e.status, {}, e.message));
	}
}

const server = http.createServer((req, res) => {
	const chunks = [];
	req.on('data', ch => chunks.push(ch));
	req.on('end', () => {
		res.on('finish', () => console.log(req.method + ' ' + req.url + ' ' + res.statusCode));
		handle(req, res, Buffer.concat(chunks));
	});
});
for (const mount in bayeux) bayeux[mount].attach(server);
server.listen(port, '127.0.0.1', () => console.log('game server stand-in listening on ' + host + (maintenance ? ' (maintenance: ' + maintenance + ')' : '')));
