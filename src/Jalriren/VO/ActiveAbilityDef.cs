/*
 * Defines the ability-kind codes with their Japanese display labels, plus small lookup tables for
 * charge types, target kinds and equipment types. The kinds are plain int constants rather than an
 * enum, so other code compares them directly against ability data. Labels are read only through
 * ability_kind_label, which falls back to "その他" for any code not in the table. The charge-type
 * ints are also reused as the values of the CHARGE_TYPE enum, so the constant and the enum member
 * for a slot compare as equal once cast. Nothing here holds per-instance state; every member is
 * static or const.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.VO
{
    public class ActiveAbilityDef
    {
        // 通常は通常攻撃のみで特殊能力無し
        public const int ABILITY_KIND_NONE = 0;
        // 通常攻撃
        public const int ABILITY_KIND_ATTACK = 1;
        // 耐性変化
        public const int ABILITY_KIND_TOLERANCE = 2;
        // 体力回復
        public const int ABILITY_KIND_HEAL = 3;
        // 体力吸収
        public const int ABILITY_KIND_DRAIN = 4;
        // かばう系
        public const int ABILITY_KIND_COVER = 5;
        // 挑発系
        public const int ABILITY_KIND_PROVOKE = 6;
        // 体力再生
        public const int ABILITY_KIND_REGEN = 7;
        // 速度変化
        public const int ABILITY_KIND_HASTE = 8;
        // 反撃系
        public const int ABILITY_KIND_COUNTER = 9;
        // 攻撃力変化
        public const int ABILITY_KIND_OFFENSE = 10;
        // 復活
        public const int ABILITY_KIND_RAISE = 11;
        // 毒
        public const int ABILITY_KIND_POISON = 12;
        // 毒治療
        public const int ABILITY_KIND_DETOXIFY = 13;
        // 行動停止スキル
        public const int ABILITY_KIND_STUN = 14;
        // 悪臭
        public const int ABILITY_KIND_STINK = 15;
        // 悪臭治療
        public const int ABILITY_KIND_CURE_STINK = 16;
        // 我忘
        public const int ABILITY_KIND_BERSERKER = 17;
        // 沈黙
        public const int ABILITY_KIND_SILENCE = 18;
        // 敵視最大
        public const int ABILITY_KIND_TAUNT = 19;
        // 護法壁
        public const int ABILITY_KIND_SKIN = 20;
        // 双魂
        public const int ABILITY_KIND_REVIVE = 21;
        // 黙想
        public const int ABILITY_KIND_REFRESH = 22;
        // 呪縛
        public const int ABILITY_KIND_BIND = 23;
        // 生断
        public const int ABILITY_KIND_ANTI_REGENE = 24;
        // 吸収撃
        public const int ABILITY_KIND_BLOODBUS = 25;
        // 抗体
        public const int ABILITY_KIND_PROTECT = 26;
        // 衰退
        public const int ABILITY_KIND_WEAKEN = 27;
        // 大打撃率変化
        public const int ABILITY_KIND_CRITICAL_UP = 28;
        // 最大HP上昇
        public const int ABILITY_KIND_HP_BURST = 29;

        // 1 カード 2 効果
        public const int ABILITY_KIND_DUAL_ABILITY = 30;

        /// <summary>
        /// Composite kinds start at 1001, well above the single-effect range 0 to 30, so their
        /// codes cannot collide with a single kind; each one stands for a pair of effects.
        /// </summary>
        public const int ABILITY_KIND_RESIST_AND_TAUNT = 1001;  // 耐性上昇 敵視上昇
        public const int ABILITY_KIND_RESIST_AND_PROTECT = 1002;  // 耐性上昇 抗体
        public const int ABILITY_KIND_SPEED_AND_ATTACK = 1003;  // 速度上昇 攻撃


        /// <summary>
        /// Covers every kind constant except ABILITY_KIND_DUAL_ABILITY (30), so that code gets the
        /// fallback label; a kind added above also needs an entry here or it will show as "その他".
        /// </summary>
        private static readonly Dictionary<int, string> kind_label = new Dictionary<int, string>
		{
			{ ABILITY_KIND_NONE      , "無" },
			{ ABILITY_KIND_ATTACK    , "攻撃" },
			{ ABILITY_KIND_TOLERANCE , "耐性変化" },
			{ ABILITY_KIND_HEAL      , "体力回復" },
			{ ABILITY_KIND_DRAIN     , "吸収" },
			{ ABILITY_KIND_COVER     , "保護" },
			{ ABILITY_KIND_PROVOKE   , "敵視変化" },
			{ ABILITY_KIND_REGEN     , "再生" },
			{ ABILITY_KIND_HASTE     , "速度変化" },
			{ ABILITY_KIND_COUNTER   , "反撃" },
			{ ABILITY_KIND_OFFENSE   , "攻撃力変化" },
			{ ABILITY_KIND_RAISE     , "復活" },
			{ ABILITY_KIND_POISON    , "毒" },
			{ ABILITY_KIND_DETOXIFY  , "解毒" },
			{ ABILITY_KIND_STUN      , "行動停止" },
			{ ABILITY_KIND_STINK     , "悪臭" },
			{ ABILITY_KIND_CURE_STINK, "浄化" },
			{ ABILITY_KIND_BERSERKER , "我忘" },
			{ ABILITY_KIND_SILENCE   , "沈黙" },
			{ ABILITY_KIND_TAUNT     , "敵視最大" },
			{ ABILITY_KIND_SKIN      , "護法壁" },
			{ ABILITY_KIND_REVIVE    , "双魂" },
			{ ABILITY_KIND_REFRESH   , "黙想" },
			{ ABILITY_KIND_BIND      , "呪縛" },
			{ ABILITY_KIND_ANTI_REGENE	 , "生断" },
			{ ABILITY_KIND_BLOODBUS	 , "吸収撃" },
			{ ABILITY_KIND_PROTECT	 , "抗体" },
			{ ABILITY_KIND_WEAKEN	 , "衰退" },
			{ ABILITY_KIND_CRITICAL_UP	, "大打撃率変化" },
			{ ABILITY_KIND_HP_BURST	, "最大HP上昇" },
			{ ABILITY_KIND_RESIST_AND_TAUNT	, "耐性上昇・敵視上昇"},
			{ ABILITY_KIND_RESIST_AND_PROTECT	, "耐性上昇・抗体"},
			{ ABILITY_KIND_SPEED_AND_ATTACK	, "速度上昇・攻撃"},

		};

        /// <summary>
        /// Returns the label when the code is a key and "その他" otherwise, so it never throws on an
        /// unknown code: 3 gives "体力回復", while 30 or 999 give "その他".
        /// </summary>
        public static string ability_kind_label (int a_ability_kind)
        {
            // The key is checked before the indexer is used, because Dictionary's indexer throws
            // on a missing key.
            if (kind_label.Keys.Contains(a_ability_kind))
                return kind_label[a_ability_kind];
            else
                return "その他";
        }

        // スロットアンロックレベル
        public static int[] min_level_of_limited_slot = { 5, 8 };

        // 漢字テキスト
        public static string[] kanji_text = {"零","壱","弐","参","肆","伍","陸","漆","捌","玖","拾","拾壱","拾弐","拾参","拾肆","拾伍","拾陸","拾漆","拾捌","拾玖","弐拾"};

        // チャージ実行タイプ
        public const int CHARGE_TYPE_NORMAL = 0;		// バトル外
        /// <summary>
        /// The enum below uses these values: CHARGE_TYPE.LB equals 1 and CHARGE_TYPE.Immediately
        /// equals 2, so either form can be compared after a cast.
        /// </summary>
        public const int CHARGE_TYPE_IN_BATTLE = 1;		// バトル中（自分からための系）
        public const int CHARGE_TYPE_WAITING = 2;		// バトル中（敵からのアクションでのため）
        /// <summary>
        /// Slot names of the charge types: the LB slot takes skills charged in battle, the EX slot
        /// skills charged beforehand and so usable at once.
        /// </summary>
        public enum CHARGE_TYPE { LB = CHARGE_TYPE_IN_BATTLE, Immediately = CHARGE_TYPE_WAITING }


        /// <summary>
        /// Maps target codes to display text; keys 5, 8 and 9 are absent, and reading any missing
        /// code through the indexer throws KeyNotFoundException. Codes 1 and 6 share a label, as do
        /// 3 and 7.
        /// </summary>
        public static Dictionary<int, string> kind_target = new Dictionary<int, string>
        {
            { 0, "なし" },
            { 1, "味方単体" },
            { 2, "自パーティ" },
            { 3, "味方全体" },
            { 4, "自分" },
            { 6, "味方単体" },
            { 7, "味方全体" },
            { 10, "敵単体" },
            { 11, "敵全体" },
        };


        /// <summary>
        /// Maps equipment codes 1 to 5 to an "equip X" label; any other value, including 0 or a
        /// negative, keeps the default "なし". Because every case breaks, their order makes no
        /// difference.
        /// </summary>
        public static string GetEquipmentType(int equipment_type)
        {
            string type = "なし";
            switch (equipment_type)
            {
                case 1://刀
                    type = "刀を装備";
                    break;
                case 2://槍
                    type = "槍を装備";
                    break;
                case 4://弓
                    type = "弓を装備";
                    break;
                case 3://斧
                    type = "斧を装備";
                    break;
                case 5://扇
                    type = "扇を装備";
                    break;
            }
            return type;
        }

    }
}
