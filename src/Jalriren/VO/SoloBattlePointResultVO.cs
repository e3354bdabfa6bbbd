using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
    /// <summary>
    /// ポイント処理の結果VO
    /// </summary>
    public class SoloBattlePointResultVO
    {
        /// <summary>ポイントVO</summary>
        public SoloBattlePointVO soloBattlePointVO = new SoloBattlePointVO();

        /// <summary>到達可能なポイントのコードリスト</summary>
        public List<int> reachableCodes = new List<int>();
    }
}
