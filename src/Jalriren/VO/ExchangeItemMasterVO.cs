/*
 * Master record for one item exchange: required item and count, reward kind, item and count,
 * display order and text, NPC codes, a scenario range, a day range and an exchange limit.
 */
using System;

namespace Jalriren.VO
{
    public class ExchangeItemMasterVO
    {
        /// <summary>
        /// Reward codes from 8 on differ from EventRewardItemVO, which puts katagami at 8 and
        /// shifts soul, power and mon up by one.
        /// </summary>
        public const int REWARD_TYPE_WEAPON      = 1;  // 武器
        public const int REWARD_TYPE_SHIELD      = 2;  // 盾
        public const int REWARD_TYPE_ARMOR       = 3;  // 防具
        public const int REWARD_TYPE_ARM         = 4;  // 腕部
        public const int REWARD_TYPE_LOWER_PART  = 5;  // 下半身
        public const int REWARD_TYPE_ACCESSORY   = 6;  // アクセサリ
        public const int REWARD_TYPE_ITEM        = 7;  // アイテム
        public const int REWARD_TYPE_SOUL        = 8;  // ソウルコア
        public const int REWARD_TYPE_POWER       = 9; // 力の欠片
        public const int REWARD_TYPE_MON         = 10; // mon

        public int id;
        public int code;
        public int sort_order;
        public string npc_codes;
        public string title;
        public int require_item_code;
        public int require_count;
        public int reward_type;
        public int reward_item_code;
        public int reward_item_count;
        public string content;
        public int from_scenario_code;
        public int to_scenario_code;
        /// <summary>
        /// ExchangeItemVO.tradeAvailableNum applies its remaining-count cap only when this value is
        /// above 0.
        /// </summary>
        public int exchenge_limit;
        public DateTime from_exchange_day;
        public DateTime to_exchange_day;
    }
}
