/*
 * Holds a received friend offer: offer and player ids, the sender's face icon, a support unit
 * detail callback, and the sender's player and unit records, both created at construction.
 */
using System;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.VO
{
    public class FriendOfferdVO
    {
        public const int FRIEND_OFFERD_ANSWER_OK = 0;
        public const int FRIEND_OFFERD_ANSWER_NG = 1;

        public int offer_id;
        public int player_id;
        public int from_player_id;
        public Texture2D from_player_face_icon;
        public Action loadSupportUnitDetailScene;
        public PlayerVO from_player_vo = new PlayerVO();
        public UnitVO from_player_unit_vo = new UnitVO();
    }
}
