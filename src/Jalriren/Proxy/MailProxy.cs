/*
 * Wraps the server's mail endpoints. Each public method sends one GET or POST through the
 * inherited loader and, on success, either turns the JSON reply into MailVO objects or just
 * signals completion. Inbox and outbox lists go through BuildMailVOs, which walks a JSON array and
 * builds each element with BuildMailVO; single-mail actions pass the reply object straight to
 * BuildMailVO. The two private-mail senders differ only in the recipient key they write, and both
 * hand off to SendPrivateMail. The class declares no fields of its own, so calls do not depend on
 * each other's order.
 */
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using System.Collections.Generic;

namespace Jalriren.Proxy
{
    /*******************************
     * メール関連のプロクシです
     *******************************/
    public class MailProxy : BaseProxy
    {
        /// <summary>
        /// BuildMailVOs indexes the reply with Count and [i], so the inbox reply must be a JSON
        /// array; an empty array gives the callback an empty list.
        /// </summary>
        public void Inbox(System.Action<List<MailVO>> callback, AppLoader.ErrorCallback error_callback = null)
        {
            loader.GetJSON("/api/mail_messages/inbox.json", null, (JsonData json) =>
            {
                callback (BuildMailVOs(json));
            }, error_callback, null, true, true);
        }

        /// <summary>
        /// Same flow as Inbox against the outbox path; the callback gets one MailVO per array
        /// element, in server order.
        /// </summary>
        public void Outbox(System.Action<List<MailVO>> callback, AppLoader.ErrorCallback error_callback = null)
        {
            loader.GetJSON("/api/mail_messages/outbox.json", null, (JsonData json) =>
            {
                callback (BuildMailVOs(json));
            }, error_callback, null, true, true);
        }

		/*********************************
		 * 個別メール送信
		 *********************************/
		private void SendPrivateMail(JsonData postParams, System.Action callback, AppLoader.ErrorCallback error_callback = null)
		{
            // Shared POST for both private-mail variants; the reply body is ignored and the
            // callback gets no arguments, so the caller learns only that the send succeeded.
            loader.PostJSON ("/api/mail_messages.json", postParams, (JsonData json) =>
            {
                callback();
            }, error_callback, false, null, true, true);
		}

		public void SendPrivateMailById(int player_id, string subject, string body, bool important, System.Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			// The body carries the recipient as a numeric id under "to_player_id", with subject,
			// body and the important flag beside it.
			JsonData post_params = new JsonData ();
			post_params ["to_player_id"] = player_id;
			post_params ["subject"] = subject;
			post_params ["body"] = body;
			post_params ["important"] = important;

			this.SendPrivateMail (post_params, callback, error_callback);
		}

		public void SendPrivateMailByName(string player_name, string subject, string body, bool important, System.Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData post_params = new JsonData ();
			// Identical to SendPrivateMailById except that the recipient is named by
			// "to_player_name" instead of "to_player_id".
			post_params ["to_player_name"] = player_name;
			post_params ["subject"] = subject;
			post_params ["body"] = body;
			post_params ["important"] = important;

			this.SendPrivateMail (post_params, callback, error_callback);
		}

		/*********************************
		 * ギルドメール送信
		 *********************************/
		public void SendGuildMail(string subject, string body, bool important, System.Action<MailVO> callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData post_params = new JsonData ();
			post_params ["subject"] = subject;
			post_params ["body"] = body;
			post_params ["important"] = important;

            // Unlike the private sends, the reply is parsed into a MailVO and passed to the
            // callback, so the caller receives the created guild mail.
            loader.PostJSON ("/api/mail_messages/create_guild_mail.json", post_params, (JsonData json) =>
            {
				callback(BuildMailVO(json));
			}, null, false, null, true, true);
		}

        /*********************************
         * メール開封
         *********************************/
        public void Open(int id, System.Action<MailVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            // The id is spliced into the path, e.g. id 42 gives "/api/mail_messages/42/open.json";
            // the reply is the opened mail rebuilt as a MailVO.
            loader.PostJSON ("/api/mail_messages/" + id + "/open.json", null, (JsonData json) =>
            {
                callback (BuildMailVO(json));
            }, null, false,null, true, true);
        }

        /*********************************
         * 添付ファイル受取
         *********************************/
        public void ReciveAttachment(int id, System.Action<MailVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            loader.PostJSON ("/api/mail_messages/" + id + "/recive_attachment.json", null, (JsonData json) =>
            {
                // The inventory is reloaded before the callback runs, so received items are
                // already present when the caller continues; the captured reply is converted only
                // after that reload completes.
                App.proxy.inventoryProxy.LoadInventory(() =>
                {
                    callback (BuildMailVO(json));
                });
            }, error_callback, false, null, true, true);
        }

        /*********************************
         * メール削除
         *********************************/
        public void DeleteInboxMail(int id, System.Action callback, AppLoader.ErrorCallback error_callback = null)
        {
            // Deletes one inbox mail by id; the reply is ignored.
            loader.PostJSON ("/api/mail_messages/" + id + "/delete_inbox.json", null, (JsonData json) =>
            {
                callback ();
            }, error_callback, false ,null, true, true);
        }

        public void DeleteAllInboxMail(System.Action callback, AppLoader.ErrorCallback error_callback = null)
        {
            // Takes no id: a single request covers the whole inbox, and the caller only hears back
            // once it succeeds.
            loader.PostJSON ("/api/mail_messages/delete_all_inbox.json", null, (JsonData json) =>
            {
                callback ();
            }, error_callback,false, null, true, true);
        }
        
        public void DeleteOutboxMail(int id, System.Action callback, AppLoader.ErrorCallback error_callback = null)
        {
            // Outbox counterpart of DeleteInboxMail, using the same id-in-path pattern.
            loader.PostJSON ("/api/mail_messages/" + id + "/delete_outbox.json", null, (JsonData json) =>
            {
                callback ();
            }, error_callback, false, null, true, true);
        }

        public void DeletionLockInboxMail(int id, System.Action<MailVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            // The four lock and unlock methods differ only in the final path segment; each passes
            // the reply, as a rebuilt MailVO, to the callback so the caller can show the new
            // state.
            loader.PostJSON ("/api/mail_messages/" + id + "/deletion_lock_inbox.json", null, (JsonData json) =>
            {
                callback (BuildMailVO(json));
            }, error_callback, false, null, true, true);
        }

        public void DeletionUnLockInboxMail(int id, System.Action<MailVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            loader.PostJSON ("/api/mail_messages/" + id + "/deletion_unlock_inbox.json", null, (JsonData json) =>
            {
                callback (BuildMailVO(json));
            }, error_callback,false, null, true, true);
        }

        public void DeletionLockOutboxMail(int id, System.Action<MailVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            loader.PostJSON ("/api/mail_messages/" + id + "/deletion_lock_outbox.json", null, (JsonData json) =>
            {
                callback (BuildMailVO(json));
            }, error_callback,false, null, true, true);
        }

        public void DeletionUnLockOutboxMail(int id, System.Action<MailVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            loader.PostJSON ("/api/mail_messages/" + id + "/deletion_unlock_outbox.json", null, (JsonData json) =>
            {
                callback (BuildMailVO(json));
            }, error_callback,false, null, true, true);
        }

        /*********************************
         * VO生成
         *********************************/
        MailVO BuildMailVO(JsonData json)
        {
            MailVO mailVO = new MailVO ();

            // The inherited json2vo fills the freshly created MailVO from the reply object.
            json2vo (mailVO, json);

            return mailVO;
        }

        List<MailVO> BuildMailVOs(JsonData json)
        {
            List<MailVO> list = new List<MailVO> ();

            // One MailVO per array element, in order: a three-element reply yields a three-item
            // list in the same sequence.
            for (int i = 0; i < json.Count; i++)
            {
                MailVO mailVO = BuildMailVO(json [i]);

                list.Add (mailVO);
            }

            return list;
        }

    }
}
