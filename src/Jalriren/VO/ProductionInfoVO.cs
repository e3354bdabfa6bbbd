/*
 * Data for one producible item: the base code, production kind, required job level, money and
 * materials, success and fumble rates, the equipment made on success, a reequipment code and
 * ownership flags. KindLabel turns kind into the Japanese label shown for it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
    /// <summary>
    /// プレイヤー生産情報のVO
    /// </summary>
    public class ProductionInfoVO
    {
        /// <summary>武器鍛冶</summary>
        private const int KIND_WEAPON_BLACKSMITH = 1;
        /// <summary>防具鍛冶</summary>
        private const int KIND_ARMOR_BLACKSMITH = 2;
        /// <summary>工芸</summary>
        private const int KIND_HANDCRAFT = 3;
        /// <summary>裁縫</summary>
        private const int KIND_TAILORING = 4;

        /// <summary>再装備有無：なし</summary>
        public const int REEQUIPMENT_NONE = 0;
        /// <summary>再装備有無：OK</summary>
        public const int REEQUIPMENT_OK = 1;
        /// <summary>再装備有無：NG</summary>
        public const int REEQUIPMENT_NG = 2;

        /// <summary>ベースとなる防具コード</summary>
        public int code;

        /// <summary>生産の種類</summary>
        public int kind;

        /// <summary>生産に必要なジョブLv</summary>
        public int required_profession_level;

        /// <summary>生産可能なジョブLv</summary>
        public bool can_produce_level;


        /// <summary>生産に必要な金額</summary>
        public int required_money;

        /// <summary>成功時に出現するマスター防具</summary>
        public EquipmentVO success_master;


        /// <summary>再装備が必要かどうか</summary>
        public int reequipment;

        /// <summary>必要なアイテムリスト</summary>
        public List<ProductionRequireItemVO> require_items;
        /// <summary>成功確率</summary>
        public int success_rate;
        /// <summary>失敗確率</summary>
        public int fumble_rate;
        /// <summary>アイテム所持状況</summary>
        public bool enable_item;
        /// <summary>該当装備を作成するのに必要なアイテムがあるか否か</summary>
        public bool has_require_items = true;

        /// <summary>
        /// KINDのラベルを返します
        /// </summary>
        /// <returns>The label.</returns>
        public string KindLabel()
        {
            // Starts empty so an unlisted kind, such as 0 or 5, returns an empty string rather
            // than null.
            string value = string.Empty;

            // kind 1 gives 武器鍛冶, 2 防具鍛冶, 3 工芸 and 4 裁縫; these private constants hold the same
            // values 1 to 4 as ProductionResultVO's public PRODUCTION_KIND_* constants, which are
            // kept separately.
            switch (kind)
            {
                case KIND_WEAPON_BLACKSMITH:
                    value = "武器鍛冶";
                    break;
                case KIND_ARMOR_BLACKSMITH:
                    value = "防具鍛冶";
                    break;
                case KIND_HANDCRAFT:
                    value = "工芸";
                    break;
                case KIND_TAILORING:
                    value = "裁縫";
                    break;
                default:
                    break;
            }
            return value;
        }
    }
}
