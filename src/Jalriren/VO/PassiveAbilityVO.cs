/*
 * Describes a passive ability a unit owns: its identity, level and experience, kind, attribute
 * values and composition flags. Level progress comes from App.core.passiveAbilityExpMasters, which
 * maps a level to an experience threshold; total_next_exp, rest_exp and exp_fill_amount read it
 * for the next threshold, the remaining experience and the bar fill. Static comparers sort by code
 * or by level, and a helper counts a unit's equipped passives.
 */
using System;
using LitJson;
using UnityEngine;

using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Util;
using System.Linq;


namespace Jalriren.VO
{
	public class PassiveAbilityVO : IPassiveAndActiveVO
	{
		public int     id;                        // パッシブアビリティID
		public int     code;                      // パッシブアビリティコード
        public string  _name;                     // パッシブアビリティ名
        public bool    max_level_flg;             // 最大レベルフラグ
		public string  description;               // 説明
		public bool    is_set;                    // 装備中フラグ
        public bool    unit_owner;                // 装備者自身
        public int     level;                     // Lv
        public int     exp;                       // 経験値
        public int     next_exp;                  // 次の経験値

        /// <summary>
        /// Returns _name when it is set and differs from kind_name; otherwise builds kind_name, a
        /// space and level_label, so kind name K at level 3 gives "K Lv.3".
        /// </summary>
        public string name {
            get {
                if (_name != kind_name && _name != null)
                    return _name;
                else
                    return kind_name + " " + level_label;
            }
            set {
                _name = value;
            }
        }
        public string level_label
        {
            get
            {
                return "Lv." + level;
            }
        }
        /// <summary>
        /// Threshold for level + 1 from the master table, or 0 when that level is absent, which
        /// rest_exp and exp_fill_amount treat as having no next level.
        /// </summary>
        public int total_next_exp
        {
            get
            {
                if (App.core.passiveAbilityExpMasters.Keys.Contains(level + 1))
                {
                    return App.core.passiveAbilityExpMasters[level + 1];
                }
                return 0;
            }
        }
        public int rest_exp
        {
            get {
                // With a next-level threshold of 300 and exp 250 this gives 50; it is 0 whenever
                // total_next_exp is 0.
                return this.total_next_exp > 0 ? this.total_next_exp - this.exp : 0;
            }
        }
        /// <summary>
        /// Fraction of the way from the current level's threshold to the next one: thresholds 100
        /// and 300 with exp 250 give 150 / 200 = 0.75. It returns 0 when there is no next level, or
        /// when next_exp is not above the current level's threshold.
        /// </summary>
        public float exp_fill_amount
        {
            get
            {
                if (this.total_next_exp > 0)
                {
                    if (this.next_exp > App.core.passiveAbilityExpMasters[level])
                    {
                        return (float)(this.exp - App.core.passiveAbilityExpMasters[level]) / (float)(this.total_next_exp - App.core.passiveAbilityExpMasters[level]);
                    }
                }
                return 0.0f;
            }
        }

        public string  kind_name;                 // パッシブアビリティ種別名
		public int     kind;                      // パッシブアビリティ種別
		public int     rarity;                    // 倍率倍数(0～4)
		// 武器効果
        public int     offense_attr1;  // 亜人に有効
        public int     offense_attr2;  // 機械に有効
        public int     offense_attr3;  // 竜に有効
        public int     offense_attr10; // 炎属性
        public int     offense_attr11; // 氷属性
        public int     offense_attr12; // 雷属性
        public int     offense_attr20; // 聖属性
        public int     offense_attr21; // 暗属性
        // 防具効果
        public int     defense_attr1;  // 亜人に強い
        public int     defense_attr2;  // 機械に強い
        public int     defense_attr3;  // 竜に強い
        public int     defense_attr10; // 炎属性耐性
        public int     defense_attr11; // 氷属性耐性
        public int     defense_attr12; // 雷属性耐性
        public int     defense_attr20; // 聖属性耐性
        public int     defense_attr21; // 暗属性耐性
		// 錬成
        public bool    compose_add;      // 追加可
        public bool    compose_upgrade;  // 強化可
        public int     compose_upgrade_ratio; // UP素材上限
        public bool    compose_added;    // 追加済み
        public bool    compose_upgraded; // 強化済み

        public int GetLevel()
        {
            return this.level;
        }

        public int GetCode()
        {
            return this.code;
        }

		/// <summary>
		/// Negative, zero or positive from the code difference, for use as a Comparison when
		/// sorting.
		/// </summary>
		public static int CodeAscending(PassiveAbilityVO x, PassiveAbilityVO y)
		{
			return x.code - y.code;
        }

        /// <summary>
        /// Sorts by level first, then by code among equal levels.
        /// </summary>
        public static int LevelAsceding(PassiveAbilityVO x, PassiveAbilityVO y)
        {
            if (x.level == y.level)
                return x.code - y.code;
            else
                return x.level - y.level;            
        }

        /// <summary>
        /// Counts the entries whose is_set is true; a null passive_abilities list counts as 0.
        /// </summary>
        public static int GetEquipPassivesNum(UnitVO unitVO)
        {
            int num = 0;
            if (unitVO.passive_abilities != null)
                num = unitVO.passive_abilities.Count(passiveAbilityVO => passiveAbilityVO.is_set);
            return num;
        }
    }
}
