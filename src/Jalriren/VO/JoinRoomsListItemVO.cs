/*
 * Holds one joinable-room row: the matching data, seconds left until sortie when the response
 * arrived, unit icon and lamp textures, and join and detail click handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.VO
{
    public class JoinRoomsListItemVO
    {
        public MatchingVO       matchingVO;       // マッチング情報
        public int              leftSecFromAPICalled;    // API応答を受け取ってから、出撃までの残り秒数
        public Dictionary<string, Texture2D> unitIconTextureDic = new Dictionary<string, Texture2D>();
        public Texture2D[]      lampTextures;            // 参加ボタンの電球画像
        public Action<MatchingVO> onClick = null;
        public Action<MatchingVO, Texture2D> onClickDetailButton = null;
    }
}
