// The mail routes of the game-server stand-in: the inbox, opening a mail, receiving its attachment (an item or
// 神力, once), the deletion lock, deleting one or all, and sending a mail to another player. Mails
// (data.mails) hold to/from player ids (from -1 for the game's own mail) and the inbox state of the receiver.
'use strict';
module.exports = s => {
	const opts = { auth: true, player: true };
	const data = s.data;
	const userOf = id => Object.values(data.players).find(u => u.player && u.player.id === +id);
	const inbox = u => data.mails.filter(m => m.to === u.player.id && !m.deleted);
	const locked = m => m.deletion_lock || (m.kind === 4 && !m.attach_recived);
	const mailJson = m => {
		const sender = userOf(m.from), receiver = userOf(m.to);
		const heroine = sender && sender.units.find(x => x.player_unit);
		const attach = m.attach_code ? s.itemOf(m.attach_code) : null;
		return {
			id: m.id, sort_key: m.id, kind: m.kind, sender_player_id: sender ? m.from : -1, sender_name: sender ? sender.player.name : m.sender_name,
			sender_face_name: heroine ? s.faceName(heroine) : '', reciever_name: receiver ? receiver.player.name : '',
			subject: m.subject, body: m.body, send_timestamp: m.send_timestamp, important: !!m.important, opened: !!m.opened,
			deletion_lock: !!m.deletion_lock, attach_name: attach ? attach.name : m.attach_code === 0 ? '神力' : '', attach_num: m.attach_num || 0,
			attach_recived: !!m.attach_recived
		};
	};
	const mailOf = (c, id) => {
		const mail = inbox(c.user).find(m => m.id === +id);
		if (!mail) throw new s.ApiError(1, '書簡が見つかりません。');
		return mail;
	};
	const now = () => new Date().toISOString().slice(0, 16).replace('T', ' ').replace(/-/g, '/');

	s.route('GET', '/api/mail_messages/inbox\\.json', opts, c => inbox(c.user).sort((a, b) => b.id - a.id).map(mailJson));
	s.route('POST', '/api/mail_messages/(\\d+)/open\\.json', opts, c => {
		const mail = mailOf(c, c.params[0]);
		mail.opened = true;
		return mailJson(mail);
	});
	// attach_code names an item of the seed, or 0 for 神力.
	s.route('POST', '/api/mail_messages/(\\d+)/recive_attachment\\.json', opts, c => {
		const mail = mailOf(c, c.params[0]);
		if (mail.kind !== 4 || mail.attach_recived) throw new s.ApiError(1, '受け取れる添付物はありません。');
		if (mail.attach_code) s.addItem(c.user.bag, mail.attach_code, mail.attach_num); else c.user.player.point += mail.attach_num;
		mail.attach_recived = true;
		return mailJson(mail);
	});
	for (const [name, flag] of [['deletion_lock_inbox', true], ['deletion_unlock_inbox', false]]) {
		s.route('POST', '/api/mail_messages/(\\d+)/' + name + '\\.json', opts, c => {
			const mail = mailOf(c, c.params[0]);
			mail.deletion_lock = flag;
			return mailJson(mail);
		});
	}
	s.route('POST', '/api/mail_messages/(\\d+)/delete_inbox\\.json', opts, c => {
		const mail = mailOf(c, c.params[0]);
		if (locked(mail)) throw new s.ApiError(1, '保護中または添付物を受け取っていない書簡は削除できません。');
		mail.deleted = true;
		return {};
	});
	// Deleting all keeps the locked mails and those whose attachment is not received yet.
	s.route('POST', '/api/mail_messages/delete_all_inbox\\.json', opts, c => {
		for (const mail of inbox(c.user)) if (!locked(mail)) mail.deleted = true;
		return {};
	});
	s.route('POST', '/api/mail_messages\\.json', opts, c => {
		const b = c.body;
		const to = b.to_player_id ? userOf(b.to_player_id) : Object.values(data.players).find(u => u.player && u.player.name === b.to_player_name);
		if (!to || to === c.user) throw new s.ApiError(1, '宛先が見つかりません。');
		if (typeof b.body !== 'string' || !b.body.trim()) throw new s.ApiError(1, '内容を入力してください');
		data.mails.push({
			id: data.mails.reduce((m, x) => Math.max(m, x.id), 0) + 1, to: to.player.id, from: c.user.player.id, kind: 1,
			subject: String(b.subject || ''), body: b.body, important: !!b.important, send_timestamp: now()
		});
		return {};
	});
};
