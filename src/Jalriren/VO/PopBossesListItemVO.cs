/*
 * Holds one boss row: the matching data, icon and lamp textures, join and detail handlers, and an
 * onUpdateResistNum handler.
 */
using System;
using UnityEngine;

namespace Jalriren.VO
{
    public class PopBossesListItemVO
    {
        public MatchingVO       matchingVO;       // マッチング情報
        public Texture2D        iconTexture;      // ユニットアイコン情報
        public Texture2D[]      lampTextures;     // 参加ボタンの電球画像
        public Action<MatchingVO> onClick = null;
        public Action<MatchingVO, Texture2D> onClickDetailButton = null;
        public Action onUpdateResistNum = null;
    }
}
