// Stand-in for the raid matching part of the game server: the raid bosses a player can call (data.json's
// raid_bosses, each needing its required item), the rooms players recruit in and join (by the list, by a password
// or at random), and the room events on the /battle Faye mount (/matching/list, /matching/{id}). Rooms live in
// memory; battles.js starts their battles.
'use strict';

const rooms = new Map();	// id -> { id, boss, owner, members: [user], kicked: [player id], password, status, created }
let lastRoomId = 0;

const STATUS = { matching: 1, in_battle: 3, quited: 5 };

module.exports = s => {
	const bossOf = code => s.data.raid_bosses.find(b => b.enemy_pop_code === code);
	const have = (u, code) => (u.bag.find(x => x.code === code) || { num: 0 }).num;
	const publish = (channel, message) => s.bayeux['/battle'].getClient().publish(channel, message);
	const roomOf = u => rooms.get(u.room_id);
	const partyUnits = u => u.parties.find(p => p.index === u.current_party).units.filter(id => id != null).slice(0, 3)
		.map(id => s.unitJson(u, u.units.find(x => x.id === id)));

	function enemyJson(boss, battleIndex) {
		return {
			id: boss.code, code: boss.code, name: boss.name, graphic: boss.graphic, size: boss.size, battle_index: battleIndex || 1, pos: 1,
			real_hp: boss.hp, max_hp: boss.hp, real_mp: boss.mp, max_mp: boss.mp, hate_unit_id: 0,
			chip_path: 'gameobject/char_chip/' + boss.graphic, thumb_small_path: '', thumb_large_path: ''
		};
	}
	const itemNum = (code, num) => Object.assign({}, s.itemOf(code), { num: num });

	// What every matching row carries about its boss: the pop code, the boss, the required items and the drops.
	function bossPart(boss, u) {
		const json = {
			enemy_pop_code: boss.enemy_pop_code, matching_player_max: boss.max, matching_player_min: boss.min,
			enemy_unit_info: enemyJson(boss), reward_currency_info: null, require_item: itemNum(boss.require_item, boss.require_num),
			drop_item: boss.drops.flatMap(d => [0, 1].map(type => Object.assign(itemNum(d.code, d.num), { drop_type: type, is_wday_bonus: false }))),
			have_require_item_num: have(u, boss.require_item), have_require_upper_item_num: boss.require_upper_item ? have(u, boss.require_upper_item) : 0
		};
		if (boss.require_upper_item) json.require_upper_item = itemNum(boss.require_upper_item, 1);
		return json;
	}

	const joinUnit = x => ({
		job_kind: x.job_kind, face_name: x.face_name, face_name_avatar: x.face_name_avatar, job_level: x.job_level,
		player_unit_flg: x.player_unit_flg, bonus_total: x.bonus_total, bonus_total_cap: x.bonus_total_cap
	});

	function roomJson(room, u) {
		const owner = room.owner;
		return Object.assign(bossPart(room.boss, u), {
			id: room.id, status: room.status, owner_id: owner.player.id, owner_name: owner.player.name, owner_rank: owner.player.rank,
			member_count: room.members.length, left_sec: Math.max(0, room.boss.left_sec - Math.floor((Date.now() - room.created) / 1000)),
			password: u === owner ? room.password : '', other_recruit_num: 0,
			players_json: room.members.map(s.playerJson),
			owner_current_party_units_json: partyUnits(owner),
			current_party_units_json_except_owner: room.members.filter(m => m !== owner).map(partyUnits)
		});
	}

	const openRooms = code => Array.from(rooms.values()).filter(r => r.status === STATUS.matching && (code == null || r.boss.enemy_pop_code === code));

	function leave(u, room) {
		room.members = room.members.filter(m => m !== u);
		delete u.room_id;
	}

	function enter(u, room) {
		if (u.room_id && rooms.has(u.room_id)) throw new s.ApiError(1, 'すでに別の部屋に参加しています。');
		room.members.push(u);
		u.room_id = room.id;
		publish('/matching/' + room.id, { command_type: 'join', player: s.playerJson(u), units: partyUnits(u).map(joinUnit) });
		publish('/matching/list', { command_type: 'update_member' });
		return { reason: 0, match: roomJson(room, u) };
	}

	// Why u cannot join room (the client's join reasons), or 0.
	function refusal(u, room, byPassword) {
		if (!room || room.status === STATUS.quited) return 3;
		if (room.status !== STATUS.matching) return 2;
		if (room.kicked.includes(u.player.id) || room.owner === u) return 5;
		if (room.members.length >= room.boss.max) return 1;
		if (room.password && !byPassword) return 6;
		return 0;
	}

	s.route('POST', '/api/matchings/open_possible_enemy_list\\.json', { auth: true, player: true }, c =>
		s.data.raid_bosses.map(b => Object.assign(bossPart(b, c.user), { id: 0, status: STATUS.matching, other_recruit_num: openRooms(b.enemy_pop_code).length })));
	s.route('POST', '/api/matchings/enemy_pop_list\\.json', { auth: true, player: true }, c => ({
		matchings: openRooms(c.body.enemy_pop_code).map(r => roomJson(r, c.user))
	}));
	s.route('GET', '/api/matchings\\.json', { auth: true, player: true }, c => ({
		matchings: roomOf(c.user) ? [roomJson(roomOf(c.user), c.user)] : [], reserve_enemy_pops: []
	}));

	// Recruit: the host needs the boss's required items (or its upper item); they are used when the battle starts.
	s.route('POST', '/api/matchings\\.json', { auth: true, player: true }, c => {
		const u = c.user, boss = bossOf(c.body.code);
		if (!boss) throw new s.ApiError(1, 'このボスは募集できません。');
		if (have(u, boss.require_item) < boss.require_num && !(boss.require_upper_item && have(u, boss.require_upper_item) > 0)) {
			throw new s.ApiError(1, '募集に必要なアイテムが足りません。');
		}
		if (u.room_id && rooms.has(u.room_id)) throw new s.ApiError(1, 'すでに別の部屋に参加しています。');
		const password = typeof c.body.password === 'string' ? c.body.password : '';
		const room = { id: ++lastRoomId, boss: boss, owner: u, members: [u], kicked: [], password: password, status: STATUS.matching, created: Date.now() };
		rooms.set(room.id, room);
		u.room_id = room.id;
		publish('/matching/list', { command_type: 'new' });
		return roomJson(room, u);
	});

	s.route('POST', '/api/matchings/(\\d+)/join\\.json', { auth: true, player: true }, c => {
		const room = rooms.get(+c.params[0]);
		const reason = refusal(c.user, room, false);
		return reason ? { reason: reason } : enter(c.user, room);
	});
	s.route('POST', '/api/matchings/password_join\\.json', { auth: true, player: true }, c => {
		const room = openRooms().find(r => r.password && r.password === String(c.body.password));
		const reason = refusal(c.user, room, true);
		return reason ? { reason: reason } : enter(c.user, room);
	});
	s.route('GET', '/api/matchings/join_random\\.json', { auth: true, player: true }, c => {
		const room = openRooms().find(r => !refusal(c.user, r, false));
		return room ? enter(c.user, room).match : '';
	});
	s.route('POST', '/api/matchings/unlock_password\\.json', { auth: true, player: true }, c => {
		const room = roomOf(c.user);
		if (!room || room.owner !== c.user) throw new s.ApiError(1, '部屋の主催者ではありません。');
		room.password = '';
		return {};
	});
	s.route('GET', '/api/matchings/member_list\\.json', { auth: true, player: true }, c => {
		const room = roomOf(c.user);
		return room ? { in_match: true, info: roomJson(room, c.user) } : { in_match: false };
	});
	s.route('POST', '/api/matchings/poll\\.json', { auth: true, player: true }, c => {
		const room = roomOf(c.user);
		if (room) room.polled = Date.now();
		return {};
	});

	// A member leaves (not once the battle has started); the host dissolves the room or sends a member out.
	s.route('POST', '/api/matchings/cancel\\.json', { auth: true, player: true }, c => {
		const room = roomOf(c.user);
		if (room && room.status !== STATUS.matching) return { success: false };
		if (room) {
			leave(c.user, room);
			publish('/matching/' + room.id, { command_type: 'leave', player_id: c.user.player.id });
			publish('/matching/list', { command_type: 'update_member' });
		}
		return { success: true };
	});
	s.route('POST', '/api/matchings/quit\\.json', { auth: true, player: true }, c => {
		const room = roomOf(c.user);
		if (room && room.owner === c.user && room.status === STATUS.matching) {
			room.status = STATUS.quited;
			room.members.forEach(m => delete m.room_id);
			rooms.delete(room.id);
			publish('/matching/' + room.id, { command_type: 'quit' });
			publish('/matching/list', { command_type: 'delete' });
		} else if (room) leave(c.user, room);
		return {};
	});
	// A stamp a member sends in the room (the master id): every member's device shows it with the sender's name.
	s.route('POST', '/api/matchings/stamp\\.json', { auth: true, player: true }, c => {
		const room = roomOf(c.user);
		if (room) publish('/matching/' + room.id, { command_type: 'stamp', player_id: c.user.player.id, stamp_id: c.body.stamp_id });
		return {};
	});
	s.route('POST', '/api/matchings/kick\\.json', { auth: true, player: true }, c => {
		const room = roomOf(c.user);
		if (!room || room.owner !== c.user) throw new s.ApiError(1, '部屋の主催者ではありません。');
		const member = room.members.find(m => m.player.id === c.body.id && m !== c.user);
		if (!member) throw new s.ApiError(1, 'そのプレイヤーは部屋にいません。');
		leave(member, room);
		room.kicked.push(member.player.id);
		publish('/matching/' + room.id, { command_type: 'kick', player_id: member.player.id });
		publish('/matching/list', { command_type: 'update_member' });
		return {};
	});
};
Object.assign(module.exports, { rooms, STATUS });
