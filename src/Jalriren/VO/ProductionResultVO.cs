/*
 * Outcome of one production attempt: names and icon paths of the base and produced equipment, the
 * produced item's enchant count, the result code, the kind, an item-use flag and the new
 * equipment. exp_kind_label maps kind to a label with the same numbers and texts as
 * ProductionInfoVO.KindLabel.
 */
namespace Jalriren.VO
{
    /// <summary>
    /// 生産結果管理VO
    /// </summary>
    public class ProductionResultVO
    {
        /// <summary> 成功</summary>
        public const int PRODUCTION_RESULT_SUCCESS = 1;

        /// <summary>失敗</summary>
        public const int PRODUCTION_RESULT_FAIL = 2;

        /// <summary> 大失敗</summary>
        public const int PRODUCTION_RESULT_FAMBLE = 3;

        /// <summary>武器鍛冶</summary>
        public const int PRODUCTION_KIND_WEAPON_BLACKSMITH = 1;

        /// <summary>防具鍛冶</summary>
        public const int PRODUCTION_KIND_ARMOR_BLACKSMITH = 2;

        /// <summary>工芸</summary>
        public const int PRODUCTION_KIND_HANDCRAFT = 3;

        /// <summary>裁縫</summary>
        public const int PRODUCTION_KIND_TAILORING = 4;

        /// <summary>
        /// 作成した防具のベースとなっている防具の名前
        /// </summary>
        public string base_equipment_name;

        /// <summary>
        /// 作成した防具のベースとなっている防具のアイコン
        /// </summary>
        public string base_equipment_icon_path;

        /// <summary>
        /// 作成した防具の名前
        /// </summary>
        public string production_equipment_name;

        /// <summary>
        /// 作成した防具のアイコン
        /// </summary>
        public string production_equipment_icon_path;

        /// <summary>洗錬可能回数</summary>
        public int production_equipment_max_enchant_count;

        /// <summary>作成結果 1：成功、2：失敗、3：大失敗</summary>
        public int result;

        /// <summary>生産の種類</summary>
        public int kind;

        /// <summary> 壊れやすい武器を使用したかどうか</summary>
        public bool use_item;

        /// <summary>生産した防具の情報</summary>
        public EquipmentVO new_equipVO;

        /// <summary>
        /// グローバルフィールドに設定されているKINDからラベルを返す
        /// </summary>
        /// <returns>The label.</returns>
        public string exp_kind_label()
        {
            // Unlisted kinds, such as 0, fall through to the empty string.
            string value = string.Empty;

            // Uses this class's public PRODUCTION_KIND_* constants, so changing a kind number
            // means changing it here and in ProductionInfoVO separately.
            switch (kind)
            {
                case PRODUCTION_KIND_WEAPON_BLACKSMITH:
                    value = "武器鍛冶";
                    break;
                case PRODUCTION_KIND_ARMOR_BLACKSMITH:
                    value = "防具鍛冶";
                    break;
                case PRODUCTION_KIND_HANDCRAFT:
                    value = "工芸";
                    break;
                case PRODUCTION_KIND_TAILORING:
                    value = "裁縫";
                    break;
                default:
                    break;
            }
            return value;
        }
    }
}
