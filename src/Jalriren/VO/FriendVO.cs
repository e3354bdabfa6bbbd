/*
 * Describes one friend entry: status, ids, face icon, a support unit detail callback, and the
 * friend's player and unit records, both created at construction so they start non-null.
 */
using System;
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.VO
{
    public class FriendVO
    {
        /// <summary>
        /// Same status numbers as FriendCandidateVO's, with the default 0 matching none.
        /// </summary>
        public const int NONE = 1;
        public const int SEND_OFFER = 2;
        public const int FULL_OFFER = 3;
        public const int FRIEND = 4;

        public int friend_status;
        public int friend_id;
        public int friend_player_id;
        public Texture2D friend_face_icon;
        public Action loadSupportUnitDetailScene;
        public PlayerVO friend_player_vo = new PlayerVO();
        public UnitVO friend_unit_vo = new UnitVO();
    }
}
