using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// モデルポイント内の内容物
    /// </summary>
    public class Content
    {
        /// <summary>出現割合(%)</summary>
        public int weight;

        /// <summary>敵グループのコード</summary>
        public int enemy_group_code;

        /// <summary>採掘物情報のコード</summary>
        public int mining_code;

        /// <summary>ポイント情報のコード</summary>
        public int solo_battle_field_point_code;

        /// <summary>ID</summary>
        public int id;
    }
}
