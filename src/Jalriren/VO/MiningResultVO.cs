/*
 * Holds one mining result: whether anything was found, a treasure flag, and the reward as soul,
 * money or an item, with reward_item_kind telling which.
 */
using UnityEngine;


namespace Jalriren.VO
{
    public class MiningResultVO
    {
        public const int REWARD_ITEM_KIND_ITEM  = 1;
        public const int REWARD_ITEM_KIND_MONEY  = 2;
        public const int REWARD_ITEM_KIND_SOUL  = 3;

        public int reward_item_kind;  // 入手したのはアイテム        
        public bool lost;             // 何も発掘できませんでした
        public bool tresure_flg;      // あたり宝箱

        // 魂報酬
        public int soul;

        // お金報酬
        public int money;

        // アイテム報酬
        public ItemVO itemVO;
    }
}
