using UnityEngine;
using System.Collections.Generic;
using Jalriren.Core;

namespace Jalriren.VO
{
    /// <summary>
    /// プレイヤー情報VO
    /// </summary>
    public class RaidPlayerVO
    {
        /// <summary>プレイヤー情報</summary>
        public PlayerVO playerVO;

        /// <summary>パーティユニット情報リスト</summary>
        public List<UnitVO> partyUnitVOs = new List<UnitVO>();

    }
}
