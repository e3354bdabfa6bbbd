// Stand-in for the raid battle server: the host's room becomes a battle (enemy_pop), the members join it
// (match_join), and the fight runs here in real time on the /battle Faye mount. The clients publish their commands on
// /battle/{id}/command; what they cause goes out on /battle/{id}/info (actions, the result) and on each player's
// private channel (sync_all, battle_finished). Every unit acts when its turn comes round (sooner with more agility):
// a player unit by its player's last command (an item, an ability), else by its party's AI or with a normal attack on
// the boss; the boss hits a player unit.
// Damage comes from the units' and the boss's stats. The battle ends when the boss or every party falls, or the host
// withdraws; the winners' drops and money are kept, and finish.json reports them.
'use strict';
const { rooms, STATUS } = require('./matchings.js');

const battles = new Map();	// id -> battle
let lastBattleId = 100;
const TICK_MS = 100;
const RESULT_DELAY_MS = 5000;

module.exports = s => {
	const fayeServer = s.bayeux['/battle'];
	const publish = (channel, message) => fayeServer.getClient().publish(channel, message);
	const battleOf = u => battles.get(u.battle_id);
	const partyIds = u => u.parties.find(p => p.index === u.current_party).units.filter(id => id != null).slice(0, 3);
	const turnMs = agility => Math.max(1200, 3200 - agility * 40);

	// A party's units as the battle keeps them, numbered after the units already in the battle.
	function battleUnits(u, first) {
		return partyIds(u).map((id, i) => {
			const json = s.unitJson(u, u.units.find(x => x.id === id));
			return {
				unit_type: 1, id: id, battle_index: first + i, player_id: u.player.id, name: json.name, level: json.job_level,
				max_hp: json.max_hp, real_hp: json.max_hp, max_mp: json.max_mp, real_mp: json.max_mp,
				strength: json.total_strength, intellect: json.total_intellect, mind: json.total_mind, agility: json.total_agility,
				turn: turnMs(json.total_agility), next_at: 0, command: null, given: 0, taken: 0,
				abilities: json.active_abilities.filter(a => a.is_set && a.equip_useable).map(a => a.code), recast: {}
			};
		});
	}

	function unitInfo(b, x, effect) {
		const json = {
			unit_type: x.unit_type, id: x.id, battle_index: x.battle_index, party_index: x.unit_type === 1 ? partyOf(b, x).party_index : -1,
			until_next_turn: Math.max(0, x.next_at - Date.now()), atb_total_msec: x.turn, real_hp: x.real_hp, real_mp: x.real_mp,
			max_hp: x.max_hp, max_mp: x.max_mp, sp: 0, pos: 1, hate_unit_id: 0, buffs: [], ability_info: []
		};
		if (effect) json.effect_infos = [effect];
		return json;
	}
	const partyOf = (b, x) => b.parties.find(p => p.user.player.id === x.player_id);

	function itemsOf(u) {
		return u.bag.filter(st => st.num > 0 && (s.itemOf(st.code) || {}).item_type === 1);
	}

	function playerDetail(b, p) {
		return {
			player_id: p.user.player.id, party_index: p.party_index, target_index: 1, party_type: 'player', name: p.user.player.name,
			waiting: false, knockback: false, in_out_status: 0, units: p.units.map(x => unitInfo(b, x)),
			items: itemsOf(p.user).map(st => ({ code: st.code, left_msec: 0, num: st.num }))
		};
	}
	const enemyDetail = b => ({
		player_id: 0, party_index: -1, target_index: 0, party_type: 'enemy', name: b.boss.name, waiting: false, knockback: false,
		in_out_status: 0, units: [unitInfo(b, b.enemy)]
	});

	function enemyUnit(b) {
		const e = b.enemy;
		return {
			id: e.id, code: b.boss.code, name: b.boss.name, graphic: b.boss.graphic, size: b.boss.size, battle_index: 1, pos: 1,
			real_hp: e.real_hp, max_hp: e.max_hp, real_mp: 0, max_mp: 0, hate_unit_id: 0, chip_path: 'gameobject/char_chip/' + b.boss.graphic
		};
	}

	// What a player's client needs to start or resume the battle (BattleStart): the battle, the boss, the player's
	// own party units and battle items (none for a message to all) and the other parties.
	function battleStart(b, u) {
		const own = u && b.parties.find(p => p.user === u);
		return {
			battle: { id: b.id, owner_id: b.owner.player.id, matching_id: b.room.id, enemy_group_code: b.boss.enemy_group_code, mode: b.mode, status: 0, kind: 0 },
			mode: b.mode,
			enemy_group: { enemy_units: [enemyUnit(b)] },
			player_info: own ? {
				items: itemsOf(u).map((st, i) => s.itemJson(st, i)),
				party_units: own.units.map(x => Object.assign(s.unitJson(u, u.units.find(y => y.id === x.id)), unitInfo(b, x)))
			} : null,
			other_parties: b.parties.filter(p => p !== own).map(p => ({
				player_id: p.user.player.id, player_name: p.user.player.name,
				units: p.units.map(x => Object.assign(s.unitJson(p.user, p.user.units.find(y => y.id === x.id)), unitInfo(b, x)))
			}))
		};
	}

	// ---------------------------------------------------------------- the fight

	const alive = x => x.real_hp > 0;
	const fighters = b => b.parties.filter(p => p.party_index > 0).flatMap(p => p.units);

	// One hit (hp_type 2: a loss), shown with one of the effects every battle loads.
	function act(b, actor, target, name, damage, effectName) {
		target.real_hp = Math.max(0, target.real_hp - damage);
		actor.given = (actor.given || 0) + damage;
		target.taken = (target.taken || 0) + damage;
		const effect = { effect_name: effectName, hp_value: [damage], mp_value: [], hp_type: 2, mp_type: 0, name: name, ability_kind: 0, critical: false, miss: false };
		publish('/battle/' + b.id + '/info', {
			info_type: 'action',
			info: {
				action: { action: 'attack', name: name, code: 0, kind: 0, ability_kind: 0, magic_flg: false, target_kind: 1, use_sp: false, stance: false },
				targets: [unitInfo(b, target, effect)], actor: unitInfo(b, actor)
			}
		});
	}

	// A battle item the player chose for this unit's turn: it heals its target (target_index 0: the whole party) by the
	// item's hp and mp, one is used from the bag, and the player's item counts follow on its private channel.
	function useItem(b, x, cmd) {
		const p = partyOf(b, x), item = s.itemOf(cmd.item_code), stack = p.user.bag.find(st => st.code === cmd.item_code);
		if (!item || !stack || stack.num < 1) return false;
		stack.num -= 1;
		const targets = p.units.filter(y => alive(y) && (cmd.target_index === 0 || y.battle_index === cmd.target_index));
		for (const y of targets) {
			y.real_hp = Math.min(y.max_hp, y.real_hp + (item.hp || 0));
			y.real_mp = Math.min(y.max_mp, y.real_mp + (item.mp || 0));
		}
		const effect = { effect_name: 'hp_auto_recovery', hp_value: [item.hp || 0], mp_value: [item.mp || 0], hp_type: 1, mp_type: 1, name: item.name, ability_kind: 0, critical: false, miss: false };
		publish('/battle/' + b.id + '/info', {
			info_type: 'action',
			info: {
				action: { action: 'item', name: item.name, code: item.code, kind: 0, ability_kind: 0, magic_flg: false, target_kind: item.target_kind || 1, use_sp: false, stance: false },
				targets: targets.map(y => unitInfo(b, y, effect)), actor: unitInfo(b, x)
			}
		});
		publish(s.playerJson(p.user).player_battle_ch, { info_type: 'sync_item', info: { player_id: p.user.player.id, items: itemsOf(p.user).map(st => ({ code: st.code, left_msec: 0, num: st.num })) } });
		return true;
	}

	// An ability the player chose for the unit's turn (ability_enemy / ability_player as the client sends them) or that
	// the AI picked: the seed's master gives its MP, recast and target (ability_player: the unit of target_index, 0 the
	// party); its power is damage1_ratio times the unit's plain blow (a heal: times its mind). It goes out under its own
	// name and code.
	function useAbility(b, x, cmd, now) {
		const a = cmd && cmd.ability_code && s.masters.active_ability_masters.find(m => m.code === cmd.ability_code);
		if (!a || !x.abilities.includes(a.code) || x.real_mp < a.mp || (x.recast[a.code] || 0) > now) return false;
		x.real_mp -= a.mp;
		x.recast[a.code] = now + a.recast_sec * 1000;
		const heal = cmd.command_type === 'ability_player', ratio = a.damage1_ratio || 1;
		const targets = heal ? fighters(b).filter(y => alive(y) && (cmd.target_index ? y.battle_index === cmd.target_index : partyOf(b, y) === partyOf(b, x))) : [b.enemy];
		const value = heal ? Math.round(x.mind * ratio) : Math.max(1, Math.round((a.magic_flg ? x.intellect * 3 : x.strength * 2) * ratio) + x.level * 2 - b.boss.defense);
		for (const y of targets) y.real_hp = heal ? Math.min(y.max_hp, y.real_hp + value) : Math.max(0, y.real_hp - value);
		if (!heal) { x.given += value; b.enemy.taken = (b.enemy.taken || 0) + value; }
		const effect = { effect_name: heal ? 'hp_auto_recovery' : a.magic_flg ? '00_magic' : '00_ws', hp_value: [value], mp_value: [], hp_type: heal ? 1 : 2, mp_type: 0, name: a.name, ability_kind: a.ability_kind, critical: false, miss: false };
		publish('/battle/' + b.id + '/info', {
			info_type: 'action',
			info: {
				action: { action: 'ability', name: a.name, code: a.code, kind: 0, ability_kind: a.ability_kind, magic_flg: !!a.magic_flg, target_kind: a.target_kind, use_sp: false, stance: false },
				targets: targets.map(y => unitInfo(b, y, effect)), actor: unitInfo(b, x)
			}
		});
		return true;
	}

	// With the AI on, as the solo engine's full attacker (the units' AI type) against the one boss: the unit's usable
	// attack ability on an enemy with the longest recast, unless a plain blow fells the boss.
	function aiCommand(b, x, now) {
		if (x.strength * 2 + x.level * 2 - b.boss.defense >= b.enemy.real_hp) return null;
		const usable = x.abilities.map(code => s.masters.active_ability_masters.find(m => m.code === code))
			.filter(a => a.ability_kind === 1 && a.target_kind === 10 && x.real_mp >= a.mp && (x.recast[a.code] || 0) <= now);
		const a = usable.sort((p, q) => q.recast_sec - p.recast_sec)[0];
		return a ? { command_type: 'ability_enemy', ability_code: a.code } : null;
	}

	function tick(b) {
		const now = Date.now();
		const boss = b.enemy;
		for (const x of fighters(b).filter(alive)) {
			if (!alive(boss) || now < x.next_at) continue;
			x.next_at = now + x.turn;
			const cmd = x.command;
			x.command = null;
			if (cmd && cmd.command_type === 'battle_item' && useItem(b, x, cmd)) continue;
			if (useAbility(b, x, cmd || (partyOf(b, x).ai !== false ? aiCommand(b, x, now) : null), now)) continue;
			const magic = cmd && cmd.command_type === 'ability_enemy';
			const power = magic ? x.intellect * 3 : x.strength * 2;
			act(b, x, boss, magic ? '術' : '攻撃', Math.max(1, power + x.level * 2 - b.boss.defense), magic ? '00_magic' : '00_ws');
		}
		const targets = fighters(b).filter(alive);
		if (alive(boss) && targets.length && now >= boss.next_at) {
			boss.next_at = now + boss.turn;
			const target = targets[b.turns++ % targets.length];
			act(b, boss, target, b.boss.name + 'の攻撃', Math.max(1, b.boss.strength * 2 - Math.floor(target.mind / 2)), '00_ws');
		}
		if (!alive(boss)) finish(b, 1);
		else if (b.parties.some(p => p.party_index > 0) && !fighters(b).some(alive)) finish(b, 2);
	}

	// The battle is decided: the result goes to everyone once the last blow has been played out (RESULT_DELAY_MS), the
	// winners keep the drops, the money, their units' exp and the event points, as the boss's seed gives them.
	function finish(b, result) {
		if (b.mode === 10) return;
		clearInterval(b.timer);
		b.mode = 10;
		b.result = result;
		b.drops = result === 1 ? b.boss.drops.map(d => ({ code: d.code, num: d.num })) : [];
		b.money = result === 1 ? b.boss.money : 0;
		for (const p of b.parties) {
			if (result !== 1 || p.party_index <= 0) continue;
			p.user.player.money += b.money;
			for (const d of b.drops) s.addItem(p.user.bag, d.code, d.num);
			for (const x of p.units) { const unit = p.user.units.find(y => y.id === x.id); unit.exp = (unit.exp || 0) + b.boss.exp; }
			p.event = s.eventPoints(p.user, [b.boss]);
		}
		setTimeout(() => publishResult(b), RESULT_DELAY_MS);
	}

	const resultInfo = b => ({
		result: b.result, money: b.money,
		drop_items: b.drops.map((d, i) => ({ item_index: i, code: d.code, name: s.itemOf(d.code).name, description: s.itemOf(d.code).description }))
	});

	function publishResult(b) {
		publish('/battle/' + b.id + '/info', { info_type: 'battle_result', info: resultInfo(b) });
		for (const p of b.parties) publish(s.playerJson(p.user).player_battle_ch, { info_type: 'battle_finished' });
	}

	function start(b) {
		if (b.timer) return;
		b.enemy.next_at = Date.now() + b.enemy.turn;
		b.timer = setInterval(() => tick(b), TICK_MS);
	}

	// Commands from the clients: sync_all, mode, player_ids and set_auto_target are answered on the player's private
	// channel (the first sync_all of the host starts the fight); action commands (attack, ability, item) are kept for
	// the unit's next turn.
	fayeServer.addExtension({
		incoming: (message, callback) => {
			const m = /^\/battle\/(\d+)\/command$/.exec(message.channel || '');
			const b = m && battles.get(+m[1]);
			const data = message.data || {};
			const p = b && b.parties.find(x => x.user.player.id === data.player_id);
			if (p) {
				const ch = s.playerJson(p.user).player_battle_ch;
				if (data.command_type === 'sync_all') {
					publish(ch, { info_type: 'sync_all', info: b.parties.map(x => playerDetail(b, x)).concat([enemyDetail(b)]) });
					if (p.party_index > 0 && b.mode < 10) start(b);
				} else if (data.command_type === 'mode') publish(ch, { info_type: 'mode', info: { mode: b.mode } });
				else if (data.command_type === 'player_ids') publish(ch, { info_type: 'player_ids', info: b.parties.map(x => x.user.player.id) });
				else if (data.command_type === 'set_auto_target') publish(ch, { info_type: 'next_auto_target', info: { player_id: p.user.player.id, target_index: data.target_index } });
				// The AI plays the units of a party that have no command; it is on until its player sets it off.
				else if (data.command_type === 'set_ai' || data.command_type === 'unset_ai') p.ai = data.command_type === 'set_ai';
				else if (['battle_command', 'ability_enemy', 'ability_player', 'battle_item'].includes(data.command_type)) {
					const x = p.units.find(y => y.battle_index === data.battle_index);
					if (x) x.command = data;
				}
			}
			callback(message);
		}
	});

	// ---------------------------------------------------------------- routes

	// The host starts the battle of the room: the required items are used up and the members are carried along.
	s.route('POST', '/api/battles/enemy_pop\\.json', { auth: true, player: true }, c => {
		const u = c.user, room = rooms.get(u.room_id);
		if (!room || room.owner !== u || room.status !== STATUS.matching) throw new s.ApiError(1, '開始できる部屋がありません。');
		const boss = room.boss;
		const stack = u.bag.find(x => x.code === boss.require_item);
		if (stack && stack.num >= boss.require_num) stack.num -= boss.require_num;
		else {
			const upper = u.bag.find(x => x.code === boss.require_upper_item);
			if (!upper || upper.num < 1) throw new s.ApiError(1, '募集に必要なアイテムが足りません。');
			upper.num -= 1;
		}
		const b = { id: ++lastBattleId, room: room, boss: boss, owner: u, mode: 1, turns: 0, parties: [] };
		for (const m of room.members) {
			b.parties.push({ user: m, party_index: m === u ? 1 : 0, units: battleUnits(m, b.parties.reduce((n, p) => n + p.units.length, 1)) });
			m.battle_id = b.id;
		}
		b.enemy = { unit_type: 2, id: boss.code, battle_index: 1, max_hp: boss.hp, real_hp: boss.hp, max_mp: 0, real_mp: 0, turn: turnMs(boss.agility), next_at: 0 };
		battles.set(b.id, b);
		room.status = STATUS.in_battle;
		room.battle_id = b.id;
		rooms.delete(room.id);
		room.members.forEach(m => delete m.room_id);
		publish('/matching/' + room.id, { command_type: 'scene_load_info', info: battleStart(b, null) });
		publish('/matching/' + room.id, { command_type: 'battle_started' });
		publish('/matching/list', { command_type: 'delete' });
		return battleStart(b, u);
	});

	// A member whose scene is loaded joins the fight: its party takes the next place.
	s.route('POST', '/api/battles/match_join\\.json', { auth: true, player: true }, c => {
		const b = battleOf(c.user);
		if (!b) throw new s.ApiError(1, '参加できる戦闘がありません。');
		const p = b.parties.find(x => x.user === c.user);
		if (b.mode >= 10) return Object.assign(battleStart(b, c.user), { mode: 10, battle_result: { info: resultInfo(b) } });
		if (p.party_index <= 0) {
			p.party_index = Math.max(...b.parties.map(x => x.party_index)) + 1;
			p.units.forEach(x => { x.next_at = Date.now() + x.turn; });
			publish('/battle/' + b.id + '/info', { info_type: 'join', info: playerDetail(b, p) });
		}
		return battleStart(b, c.user);
	});

	// A player back in the game with a battle left open: it resumes it, or sees its end (finish.json gives the result).
	s.route('GET', '/api/battles/restart\\.json', { auth: true, player: true }, c => {
		const b = battleOf(c.user);
		if (!b) return {};
		const json = battleStart(b, c.user);
		if (b.mode >= 10) Object.assign(json, { mode: 10, battle_result: { info: resultInfo(b) } });
		return json;
	});
	s.route('POST', '/api/battles/abort_restart\\.json', { auth: true, player: true }, c => {
		delete c.user.battle_id;
		return {};
	});
	s.route('POST', '/api/battles/surrender\\.json', { auth: true, player: true }, c => {
		const b = battleOf(c.user);
		if (b && b.owner === c.user) finish(b, 2);
		return {};
	});
	s.route('GET', '/api/battles/battle_mode', { auth: true, player: true }, c => ({ mode: battleOf(c.user) ? battleOf(c.user).mode : 10 }));
	s.route('POST', '/api/battles/others\\.json', { auth: true, player: true }, c => {
		const b = battleOf(c.user);
		return b ? b.parties.filter(p => (c.body.player_ids || []).includes(p.user.player.id)).map(p => ({
			player_id: p.user.player.id, player_name: p.user.player.name,
			units: p.units.map(x => Object.assign(s.unitJson(p.user, p.user.units.find(y => y.id === x.id)), unitInfo(b, x)))
		})) : [];
	});

	// The result of the player's last battle: what it won, its units' exp and who did what.
	s.route('POST', '/api/battles/finish\\.json', { auth: true, player: true }, c => {
		const u = c.user, b = battleOf(u);
		if (!b || b.mode < 10) return { response_result: 0 };
		delete u.battle_id;
		const p = b.parties.find(x => x.user === u);
		const won = b.result === 1 && p.party_index > 0;
		// Who did most among all the battle's units (by unit id): "take" ranks the damage dealt, "give" the damage taken.
		const all = b.parties.flatMap(x => x.units);
		const ranked = key => Object.fromEntries(all.map(x => [String(x.id), x[key] || 0]));
		return {
			response_result: 1, battle_result: b.result, goto_home: false, exp_chain: false, is_lot: false, lot_timer: 0, money: won ? b.money : 0,
			units: p.units.map(x => s.unitJson(u, u.units.find(y => y.id === x.id))),
			unit_exps: p.units.map(x => ({ unit_id: x.id, exp: won ? b.boss.exp : 0, chain_exp: 0 })),
			items: won ? b.drops.map((d, i) => Object.assign(s.itemJson(d, i), { is_rank_bonus: false })) : [],
			achievement: { take: ranked('given'), give: ranked('taken') }, ...(won ? p.event : {})
		};
	});
	// After a raid: the other members of the battle, to ask for friendship (data.friends, data.friend_offers as the
	// friend routes keep them).
	const friends = (a, b) => s.data.friends.some(f => f.players.includes(a.player.id) && f.players.includes(b.player.id));
	const offered = (a, b) => s.data.friend_offers.some(o => o.from === a.player.id && o.to === b.player.id);
	s.route('GET', '/api/friends/raid_friend_list\\.json', { auth: true, player: true }, c => {
		const u = c.user, b = Array.from(battles.values()).find(x => x.room.id === +c.query.matching_id && x.parties.some(p => p.user === u));
		return {
			member_list: (b ? b.parties.filter(p => p.user !== u) : []).map(p => {
				const party = p.user.parties.find(x => x.index === p.user.current_party);
				const support = p.user.units.find(x => x.id === party.support_unit_id) || p.user.units[0];
				return {
					player_id: p.user.player.id, player: s.playerJson(p.user), support_unit: s.unitJson(p.user, support),
					friend_status: friends(u, p.user) ? 4 : offered(u, p.user) ? 2 : 1
				};
			}),
			friend_count: s.data.friends.filter(f => f.players.includes(u.player.id)).length, friend_max_count: u.player.friend_max_num
		};
	});
	s.route('POST', '/api/friends/send_multi_offer\\.json', { auth: true, player: true }, c => {
		for (const id of c.body.send_offer_player_ids || []) {
			const other = Object.values(s.data.players).find(x => x.player && x.player.id === id);
			if (!other || other === c.user || friends(c.user, other) || offered(c.user, other)) continue;
			s.data.friend_offers.push({ id: s.data.friend_offers.reduce((m, o) => Math.max(m, o.id), 0) + 1, from: c.user.player.id, to: id });
		}
		return {};
	});
	// The point-shop entry the raid's friend screen offers (the friend cap expansion, when the code names none).
	s.route('GET', '/api/payment_shops/item\\.json', { auth: true, player: true }, c => {
		const items = s.data.payment.items;
		const item = Object.assign({}, items.find(x => x.code === +c.query.code) || items.find(x => x.raises === 'friend_max_num'));
		delete item.raises;
		return item;
	});
	s.route('GET', '/api/players/field_buffs\\.json', { auth: true, player: true }, () => ({ buffs: [], named_battle_ids: [] }));
	s.route('GET', '/api/units/raid_achievements\\.json', { auth: true, player: true }, c => {
		const ids = String(c.query.unit_ids || '').split(',').map(Number);
		return Object.values(s.data.players).filter(x => x.player).flatMap(x => x.units.filter(y => ids.includes(y.id)).map(y => s.unitJson(x, y)));
	});
};
Object.assign(module.exports, { battles });
