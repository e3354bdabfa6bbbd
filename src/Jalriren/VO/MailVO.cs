/*
 * Holds one mail: its kind, attachment state, sender and receiver, text, timestamp and flags, with
 * a comparer for JSON mail records and a derived lock state.
 */
using LitJson;
using UnityEngine;

namespace Jalriren.VO
{
    public class MailVO
    {
        public static int KIND_PRIVATE    = 1;
        public static int KIND_GUILD      = 2;
        public static int KIND_SYSTEM     = 3;
        public static int KIND_ATTACHMENT = 4;

        /// <summary>
        /// Orders JSON records by sort_key, largest first: it returns 1 when x is smaller, -1 when
        /// x is larger and 0 when they are equal, so key 9 comes before key 4.
        /// </summary>
        public static double sort_key_Descending(JsonData x, JsonData y)
        {
            if ((int)x["sort_key"] < (int)y["sort_key"]) return 1;
            if ((int)x["sort_key"] > (int)y["sort_key"]) return -1;
            return 0;
        }

        public int kind; // 1:個人 2:ギルド 3: システム 4: 添付ファイル
        public string attach_name; // 添付物品名
        public int attach_num; // 添付数
        public bool attach_recived; // 添付物受け取り済み？
        public int id; // メールID
        public uint sort_key; // メール・フレンド申請ソートキー
        public int sender_player_id; // 差出人Id
        public string sender_name; // 差出人の名前
        public string sender_face_name; // 差出人のフェイス
        public string reciever_name; // 宛先名
        public string subject; // パス
        public string body; // ボディ
        public string send_timestamp; // 受信日時
        public bool important; // 重要マーカー？
        public bool opened; // 開封済み？
        public bool deletion_lock; // 削除ロック中
        public bool locked
        {
            get { 
                var retval = false;
                // && binds tighter than ||, so the mail is locked when deletion_lock is set, or
                // when it is an attachment mail whose attachment has not been received yet.
                if (this.deletion_lock || this.kind == KIND_ATTACHMENT && !this.attach_recived)
                {
                    retval = true;
                }
                return retval;
            }
        }
    }
}
