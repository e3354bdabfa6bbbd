/*
 * Holds one chat message: its id, content, time, poster, support face icon and job kind, and
 * whether the poster is a friend; the TYPE_ constants name the chat channels.
 */
using UnityEngine;

using Jalriren.Core;

namespace Jalriren.VO
{
    public class MessageVO
    {
        /// <summary>
        /// The type values skip 4, 6 and 9, so compare against these constants rather than assuming
        /// a range.
        /// </summary>
        public static int TYPE_WORLD      = 1;
        public static int TYPE_FIELD      = 2;
        public static int TYPE_GUILD      = 3;
        public static int TYPE_RECRUIT    = 5;
        public static int TYPE_LEGION     = 7;
        public static int TYPE_GROUP_CHAT = 8;
        public static int TYPE_SYSTEM     = 10; // サーバサイドからの発言。メモリ中にだけ登録していい
        public static int TYPE_PRIVATE    = 11;
        public static int TYPE_ADMIN      = 12;

        public int    id;                     // メッセージID
        public string content;                // 投稿内容
        public string time;                   // 投稿時間
        public string player_name;            // 投稿者の名前(フレンドでなければ)
        public int player_id;                 // 投稿者のプレイヤーID
        public string support_unit_face_name; // 使用サポフェイスアイコン名
        public Texture2D support_unit_face_icon_textures;  // 使用しているサポフェイスアイコン
        public int support_unit_job_kind;     // ジョブ属性コード
        public bool is_friend;                // フレンドからの発言だよ
    }
}
