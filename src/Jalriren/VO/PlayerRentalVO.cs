/*
 * Record for a player who can lend a unit: the player and unit data (both created empty at
 * construction), the unit's face icon, a friend flag, an area, and a callback that opens the unit
 * detail scene for a given UnitVO.
 */
using UnityEngine;
using System;

namespace Jalriren.VO
{
    public class PlayerRentalVO
    {

        /// <summary>貸出可能なプレイヤーデータ</summary>
        public PlayerVO player_vo = new PlayerVO();

        /// <summary>プレイヤーid</summary>
        public int player_id;
        /// <summary>貸出ユニットの情報</summary>
        public UnitVO unit_vo = new UnitVO();
        /// <summary>貸出ユニットとして登録されている式姫のアイコン</summary>
        public Texture2D unit_face_icon;
        /// <summary>フレンドかどうか</summary>
        public bool is_friend;
        /// <summary>現在地情報</summary>
        public AreaVO areaVO;
        /// <summary>ユニット詳細画面へシーン遷移する</summary>
        public System.Action<UnitVO> loadRentalUnitDetailScene;
    }
}
