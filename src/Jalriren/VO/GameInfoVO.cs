/*
 * Holds game-wide settings and master tables as public mutable fields whose defaults are mostly 0,
 * false or null, so a value has meaning only once something assigns it.
 * ItemVOExtension.GetActiveAbilityMasterVO reads active_abilities through App.core.gameInfoVO, so
 * that dictionary must be filled before any item's ability lookup. The static kanji_text table and
 * the constant groups belong to the type, not to an instance. The constants give fixed integer
 * codes for actions, attack attributes, equipment types, targets and party status.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class GameInfoVO
    {
        public int level_cap = 99; // 99_MASTERDATA

        /// <summary>
        /// Holds 21 entries, so valid indexes run from 0 to 20 and any other index throws
        /// IndexOutOfRangeException. It is static and not readonly, so the array can be replaced or
        /// edited, and every reader sees the change.
        /// </summary>
        public static string[] kanji_text = new string[] { "零", "壱", "弐", "参", "肆", "伍", "陸", "漆", "捌", "玖", "拾", "拾壱", "拾弐", "拾参", "拾肆", "拾伍", "拾陸", "拾漆", "拾捌", "拾玖", "弐拾" };
        public bool battle_sp = false;   // SPバトルフィルターだけのON/OFF
        public bool battle_restart = false;  // 前回のエリアを保ったままバトルメニューに戻す

        /// <summary>
        /// Typed as object and left null here, so callers must cast and null-check them before use.
        /// </summary>
        public object guild_bases = null;
        public object guild_policies = null;
        public object guild_symbols = null;

        /// <summary>
        /// These lookups all start null; reading one before it is assigned throws
        /// NullReferenceException, which is what TryGetValue on active_abilities in
        /// GetActiveAbilityMasterVO would do.
        /// </summary>
        public Dictionary<int, ActiveAbilityMasterVO> active_abilities = null;
        public Dictionary<string, Jalriren.VO.BattleEffectVO> battle_effect_vos = null;
        public Dictionary<int, DualAbilityMasterVO> dual_abilities = null;
        public List<AbilityNameMasterVO> magic_names = null;
        public List<AbilityNameMasterVO> passive_ability_names = null;
        public List<int> production_equipment_codes = null;
        public List<AbilityNameMasterVO> skill_names = null;
        public Dictionary<int, ItemVO> soulItemMasters = null;

        /// <summary>
        /// Every value below defaults to 0, or null for passive_reset_item_name, until something
        /// assigns it.
        /// </summary>
        public bool guild_function_enable = false;
        public int max_current_quest_count = 0;
        public int exhibit_market_max_count = 0;
        public int exhibit_market_limit_price = 0;
        /// <summary>
        /// The only double among these settings, so it can carry a fractional value where the
        /// others cannot.
        /// </summary>
        public double exhibit_market_charge = 0;
        public int max_exhibit_count = 0;
        public int exhibit_limit_price = 0;
        public int max_garden_shikihime_count = 0;
        public int limit_important_item_count = 0;
        public int unit_max_num = 0;
        public int limit_money = 0;
        public int exhibit_require_scenario_code = 0;
        public int retry_appraisement_item_code = 0;
        public int change_name_power = 0;
        public int super_compose_power = 0;
        public int solo_continue_power = 0;
        public int passive_reset_item_code = 0;
        public string passive_reset_item_name = null;
        public int increase_unit_max_num_item_code = 0;
        public int increase_unit_max_num_by_item = 0;
        public int increase_unit_max_num_shop_code = 0;
        public int increase_friend_max_num_item_code = 0;
        public int increase_friend_max_num_by_item = 0;
        public int increase_friend_max_num_shop_code = 0;
        public int increase_bag_limit_quantity_item_code = 0;
        public int silver_ticket_code = 0;
        public int gold_ticket_code = 0;
        public int rainbow_piece_code = 0;
        public int peach_pattern_code = 0;
        public int license_cut_code = 0;
        public int license_pierce_code = 0;
        public int license_crush_code = 0;
        public int license_shoot_code = 0;
        public int license_magic_code = 0;
        public int license_heal_code = 0;
        public int carrier_one_code = 0;
        public int carrier_two_code = 0;
        public int sword_soul_item_code = 0;
        public int spear_soul_item_code = 0;
        public int axe_soul_item_code = 0;
        public int bow_soul_item_code = 0;
        public int magic_soul_item_code = 0;
        public int heal_soul_item_code = 0;
        public int almighty_soul_item_code = 0;
        public int require_skill_book_gacha_charge_point = 0;
        public int require_chain_skill_book_gacha_charge_point = 0;
        public int chain_skill_book_gacha_exec_count = 0;
        public int require_gold_gacha_charge_point = 0;
        public int require_chain_gold_gacha_charge_point = 0;
        public int chain_gold_gacha_exec_count = 0;
        public int gold_gacha_get_rainbow_piece_count = 0;
        public int require_rainbow_gacha_rainbow_piece_count = 0;
        public int require_rainbow_gacha_plus_rainbow_piece_count = 0;
        public int require_special_gacha_peach_count = 0;
        public int money_produceable_facility_code = 0;
        public int soul_produceable_facility_code = 0;
        public int weapon_material_produceable_facility_code = 0;
        public int armor_material_produceable_facility_code = 0;
        public int katagami_produceable_facility_code = 0;
        public int matching_poll_interval = 0;
        public int use_ap_for_travel_finish = 0;
        public int travel_sec = 0;
        public int max_group_chat_member_count = 0;
        public int max_blocks = 0;
        public int recover_ap_sec = 0;
        public int wallpaper_require_scenario_code = 0;

        /// <summary>
        /// Being const, these values are copied into each place that uses them when that code is
        /// compiled, so changing one requires rebuilding those users.
        /// </summary>
        public const int ACTION_DEFAULT = 0;
        public const int ACTION_SIT_ON = 1;
        public const int ACTION_SIT_TOWARD = 2;
        public const int ACTION_ATTACK = 3;

        // 属性種別
        public const int ATTRIBUTE_KIND_0 = 0;    // 攻撃-打撃
        public const int ATTRIBUTE_KIND_1 = 1;    // 攻撃-斬撃
        public const int ATTRIBUTE_KIND_2 = 2;    // 攻撃-刺突
        public const int ATTRIBUTE_KIND_3 = 3;    // 攻撃-射撃
        /// <summary>
        /// The codes come in separate runs (0 to 3, 10 to 12, 20 to 21), so they do not form one
        /// contiguous index range.
        /// </summary>
        public const int ATTRIBUTE_KIND_10 = 10;   // 攻撃-火
        public const int ATTRIBUTE_KIND_11 = 11;   // 攻撃-水
        public const int ATTRIBUTE_KIND_12 = 12;   // 攻撃-風
        public const int ATTRIBUTE_KIND_20 = 20;   // 攻撃-聖
        public const int ATTRIBUTE_KIND_21 = 21;   // 攻撃-呪

        /// <summary>
        /// Same values 1 to 7, with matching labels, as ItemShopItemVO.ITEM_TYPE_*, so codes from
        /// either set compare equal.
        /// </summary>
        public const int ITEM_EQUIP_TYPE_WEAPON = 1;     // 武器
        public const int ITEM_EQUIP_TYPE_SHIELD = 2;     // 盾
        public const int ITEM_EQUIP_TYPE_ARMOR = 3;      // 鎧
        public const int ITEM_EQUIP_TYPE_ARM = 4;        // 腰
        public const int ITEM_EQUIP_TYPE_LOWER_PART = 5; // 脚
        public const int ITEM_EQUIP_TYPE_ACCESSORY = 6;  // アクセサリー
        public const int ITEM_EQUIP_TYPE_ITEM = 7;       // アイテム

        /// <summary>
        /// Ally kinds use 1 to 7 and enemy kinds use 10 and 11, while 0 marks an invalid target.
        /// </summary>
        public const int TARGET_KIND_INVALID = 0; // 無効
        public const int TARGET_KIND_ALLY_ONE = 1; // 味方1人
        public const int TARGET_KIND_ALLY_PARTY = 2; // 味方全体（1軍2軍分け）
        public const int TARGET_KIND_ALLY_ALL = 3; // 味方全体（3軍全員）
        public const int TARGET_KIND_ALLY_SELF = 4; // 自分


        public const int TARGET_KIND_ALLY_DEAD = 6;  // 味方1人(死亡)
        public const int TARGET_KIND_ALLY_ALL_DEAD = 7;  // 味方全体(死亡)
        public const int TARGET_KIND_ENEMY_ONE = 10; // 敵1単体
        public const int TARGET_KIND_ENEMY_ALL = 11; // 敵1軍全体

        /// <summary>
        /// Only PARY_STATUS_SORTIE is non-negative; the other two statuses are below zero.
        /// </summary>
        public const int PARY_STATUS_WAIT   = -1;     // 待機
        public const int PARY_STATUS_SORTIE = 0;      // 出撃
        public const int PARY_STATUS_WIPED  = -2;
    }
}
