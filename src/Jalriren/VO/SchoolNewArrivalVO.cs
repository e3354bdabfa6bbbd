using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// 本部新着情報管理VO
    /// </summary>
    public class SchoolNewArrivalVO
    {
        /// <summary>クエストの新着</summary>
        public bool is_quest;
        /// <summary>特別クエストの新着</summary>
        public bool is_event_quest;
        /// <summary>敵catalogの新着</summary>
        public bool is_enemy_catalog;
        /// <summary>LVCAP解放がの新着</summary>
        public bool is_release_level_cap_quest;
    }
}
