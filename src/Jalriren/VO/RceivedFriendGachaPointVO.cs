using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// フレンドガチャポイントのVO
    /// </summary>
    public class RceivedFriendGachaPointVO
    {
        /// <summary> 受け取り済みかどうか</summary>
        public bool is_receive;
        /// <summary> フレンド数</summary>
        public int friend_count;
        /// <summary> フレンド以外の人数</summary>
        public int others_count;
        /// <summary> フレンドからの加算ポイント</summary>
        public int add_point_from_friend;
        /// <summary> フレンド以外からの加算ポイント</summary>
        public int add_point_from_others;
        /// <summary> 加算総計</summary>
        public int point;
        /// <summary> 加算後フレンド召喚回数</summary>
        public int gacha_count;
    }
}
