/*
 * Describes one active ability a unit owns: its master data, experience, equip state and slot
 * index. The derived properties read the shared level-to-experience table
 * App.core.activeAbilityExpMasters and the ActiveAbilityDef label tables, so those must be loaded
 * before the properties are read. Static helpers count a unit's equipped abilities by category and
 * supply comparisons for sorting. CopyFrom fills this instance from another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Util;


#pragma warning disable 1591
#pragma warning disable 693
namespace Jalriren.VO {
    public class ActiveAbilityVO : IPassiveAndActiveVO
    {
        public int    id;
        public List<int>   bonus1_attrs = new List<int>();
        public List<int>   bonus2_attrs = new List<int>();
        public List<int>   bonus3_attrs = new List<int>();
        public int    code;
        public string kind_name;
        public string name;
        public bool   max_level_flg;
        public string description;
        public bool   sp_enable;
        /// <summary>
        /// Defaults to ally_one, so a new instance starts with a target kind that IsAllyTargetKind
        /// recognises.
        /// </summary>
        public int    target_kind    = (int)TARGET_TYPE.ally_one;
        public bool   magic_flg;
        public int    mp;
        public bool   is_set;
        public int    exp;
        public int    next_exp;
        public int    level;
        public int    rarity;
        public int    kind;
        public int    ability_kind;
        public bool   icon_enable;
        public int    icon_kind;
        public string icon_name;
        public bool                    equip_useable;
        public int                     equipment_type;
        public bool                    front_only_flg;
        public int                     charge_type;
        public int                     recast_sec;
        public bool                    esoterica;
        public int                     left_msec;
        public bool                    compose_add;
        public bool                    compose_upgrade;
        public int                     compose_upgrade_ratio;
        public bool                    compose_added;
        public bool                    compose_upgraded;
        /// <summary>
        /// Equip slot index; 21 and 22 are the limit slots checked by is_set_in_limit_slot.
        /// </summary>
        public int                     index;
        public List<DualAbilityVO>     dual_abilities = new List<DualAbilityVO>();

        public string level_label
        {
            get
            {
                return "Lv." + this.level;
            }
        }

        /// <summary>
        /// True only for an equipped ability in index 21 or 22. The counting helpers below use it
        /// to keep these slots apart from ordinary skill and magic slots.
        /// </summary>
        public bool is_set_in_limit_slot
        {
            get
            {
                return this.is_set && 21 <= this.index && this.index <= 22;
            }
        }

        /// <summary>
        /// The table maps a level to the cumulative experience at that level. This returns the
        /// entry for the next level, or 0 when the table has none, which rest_exp and
        /// exp_fill_amount read as nothing left to gain.
        /// </summary>
        public int total_next_exp
        {
            get
            {
                if (App.core.activeAbilityExpMasters.Keys.Contains(this.level + 1))
                {
                    return App.core.activeAbilityExpMasters[this.level+1];
                }
                return 0;
            }
        }

        /// <summary>
        /// Example: total_next_exp 250 and exp 175 gives 75.
        /// </summary>
        public int rest_exp
        {
            get
            {
                if (this.total_next_exp > 0)
                {
                    return this.total_next_exp - this.exp;
                }
                return 0;
            }
        }

        /// <summary>
        /// Progress within the current level, from 0 to 1. Example: table[3] = 100, table[4] = 250
        /// and exp 175 gives (175 - 100) / (250 - 100) = 0.5. The current level is indexed
        /// directly, so the table needs that entry whenever a next level exists.
        /// </summary>
        public float exp_fill_amount
        {
            get
            {
                return this.total_next_exp > 0 ? (float)(this.exp - App.core.activeAbilityExpMasters[this.level]) / (this.total_next_exp - App.core.activeAbilityExpMasters[this.level]) : 0;
            }
        }

        public int GetLevel()
        {
            return this.level;
        }

        public int GetCode()
        {
            return this.code;
        }

        public string ability_kind_label()
        {
            return ActiveAbilityDef.ability_kind_label(this.ability_kind);
        }

        /// <summary>
        /// kanji_text is indexed by level; outside its range the fallback "無" is returned.
        /// </summary>
        public string current_ability_level_label()
        {
            if (this.level >= ActiveAbilityDef.kanji_text.Length || this.level < 0)
            {
                return "無";
            }
            return ActiveAbilityDef.kanji_text[this.level];
        }

        /// <summary>
        /// Stops one short of the end so that level + 1 stays inside kanji_text; at the last index
        /// the fallback is returned.
        /// </summary>
        public string next_ability_level_label()
        {
            if (this.level >= ActiveAbilityDef.kanji_text.Length - 1 || this.level < 0)
            {
                return "無";
            }
            return ActiveAbilityDef.kanji_text[this.level + 1];
        }

        /// <summary>
        /// target_kind is used directly as the lookup into ActiveAbilityDef.kind_target, with no
        /// fallback like the one the level labels have.
        /// </summary>
        public string ability_target_label()
        {
            return ActiveAbilityDef.kind_target[this.target_kind];
        }

        public string icon_image_path
        {
            get
            {
                // Joins the skill icon folder path with icon_name.
                return AssetBundlePaths.skill_icon_path + this.icon_name;
            }
        }

        /// <summary>
        /// Only left_msec is cleared; every other field keeps its value.
        /// </summary>
        public void Reset()
        {
            this.left_msec = 0;
        }

        /// <summary>
        /// Uses the same numbers as ActiveAbilityMasterVO.TARGET_TYPE; the gaps at 5, 8 and 9 have
        /// no name.
        /// </summary>
        public enum TARGET_TYPE
        {
            ally_one   = 1,
            ally_party = 2,
            ally_all   = 3,
            ally_self  = 4,
            ally_dead  = 6,
            ally_all_dead  = 7,
            enemy_one  = 10,
            enemy_all  = 11
        }

        /// <summary>
        /// Codes 1–4, 6 and 7 count as ally targets, and 10 and 11 as enemy targets; any other
        /// value is logged and treated as not ally.
        /// </summary>
        public bool IsAllyTargetKind()
        {
            switch (this.target_kind)
            {
            case (int)TARGET_TYPE.ally_one:
            case (int)TARGET_TYPE.ally_party:
            case (int)TARGET_TYPE.ally_all:
            case (int)TARGET_TYPE.ally_self:
            case (int)TARGET_TYPE.ally_dead:
            case (int)TARGET_TYPE.ally_all_dead:
                return true;
            case (int)TARGET_TYPE.enemy_one:
            case (int)TARGET_TYPE.enemy_all:
                return false;
            }
            Debug.logger.LogError("Error", "[TaretSelector.IsAllyTargetKind] target_kind is unknown");
            return false;
        }

        //アクティブスキル数には入らないアビリティは引かれる式になっている
        public static int GetEquipSkillsNum(UnitVO unitVO)
        {
            // Counts equipped non-magic abilities, leaving out those in limit slots 21–22 and
            // esoterica ones; a null list gives 0.
            var num = 0;
            if (unitVO.active_abilities != null)
            {
                //装着__限界突破___エソテリカ__数
                num = unitVO.active_abilities.Count(activeAbilityVO => !activeAbilityVO.magic_flg &&
                                                                       activeAbilityVO.is_set && 
                                                                       !activeAbilityVO.is_set_in_limit_slot && 
                                                                       !activeAbilityVO.esoterica);
            }
            return num;
        }

        public static int GetEquipMagicsNum(UnitVO unitVO)
        {
            var num = 0;
            if (unitVO.active_abilities != null)
            {
                // Uses the same filters as GetEquipSkillsNum but for magic abilities, so an
                // equipped ability lands in at most one of the two counts.
                num = unitVO.active_abilities.Count(activeAbilityVO => activeAbilityVO.magic_flg && 
                                                                       activeAbilityVO.is_set && 
                                                                       !activeAbilityVO.is_set_in_limit_slot && 
                                                                       !activeAbilityVO.esoterica);
            }
            return num;
        }

        public static int GetEquipLimitAbilitiesNum(UnitVO unitVO)
        {
            var num = 0;
            if (unitVO.active_abilities != null)
            {
                // is_set_in_limit_slot already requires is_set, so this counts only equipped
                // abilities in slots 21–22, whether magic or not.
                num = unitVO.active_abilities.Count(activeAbilityVO => activeAbilityVO.is_set_in_limit_slot);
            }
            return num;
        }

        public static int GetEquipEsotericaNum(UnitVO unitVO)
        {
            // Counts every equipped esoterica ability whatever its slot, so one placed in a limit
            // slot is counted here and also in GetEquipLimitAbilitiesNum.
            var num = 0;
            if (unitVO.active_abilities != null)
            {
                //エソ_装着
                num = unitVO.active_abilities.Count(activeAbilityVO => activeAbilityVO.is_set && 
                                                                       activeAbilityVO.esoterica);
            }
            return num;
        }

        /// <summary>
        /// Comparison for List.Sort that orders by the sign of the code difference, e.g. codes 5
        /// and 9 give -4, so 5 sorts first.
        /// </summary>
        public static int CodeAscending(ActiveAbilityVO x, ActiveAbilityVO y)
        {
            return x.code - y.code;
        }

        /// <summary>
        /// Orders by level, then by code within equal levels. For example, level 2 with code 9
        /// sorts before level 3 with code 1, and level 2 with code 5 sorts before level 2 with code
        /// 9.
        /// </summary>
        public static int LevelAsceding(ActiveAbilityVO x, ActiveAbilityVO y)
        {
            if (x.level == y.level)
            {
                return x.code - y.code;
            }
            return x.level - y.level;
        }

        /// <summary>
        /// Copies the scalar fields one by one, then appends the source's list entries to this
        /// instance's lists. Entries already in this instance's lists stay, so only a fresh
        /// instance ends up with lists matching the source.
        /// </summary>
        public void CopyFrom(ActiveAbilityVO vo)
        {
            this.id                     = vo.id;
            this.code                   = vo.code;
            this.kind_name              = vo.kind_name;
            this.name                   = vo.name;
            this.max_level_flg          = vo.max_level_flg;
            this.description            = vo.description;
            this.sp_enable              = vo.sp_enable;
            this.magic_flg              = vo.magic_flg;
            this.mp                     = vo.mp;
            this.is_set                 = vo.is_set;
            this.exp                    = vo.exp;
            this.next_exp               = vo.next_exp;
            this.level                  = vo.level;
            this.rarity                 = vo.rarity;
            this.kind                   = vo.kind;
            this.ability_kind           = vo.ability_kind;
            this.target_kind            = vo.target_kind;
            this.icon_enable            = vo.icon_enable;
            this.icon_kind              = vo.icon_kind;
            this.icon_name              = vo.icon_name;
            this.equip_useable          = vo.equip_useable;
            this.equipment_type         = vo.equipment_type;
            this.front_only_flg         = vo.front_only_flg;
            this.charge_type            = vo.charge_type;
            this.recast_sec             = vo.recast_sec;
            this.esoterica              = vo.esoterica;
            this.left_msec              = vo.left_msec;
            this.compose_add            = vo.compose_add;
            this.compose_added          = vo.compose_added;
            this.compose_upgrade        = vo.compose_upgrade;
            this.compose_upgraded       = vo.compose_upgraded;
            this.compose_upgrade_ratio  = vo.compose_upgrade_ratio;
            this.index                  = vo.index;
            // Each list is filled entry by entry rather than shared, so later changes to vo's
            // lists do not reach this instance.
            foreach (var bonus1 in vo.bonus1_attrs)
            {
                this.bonus1_attrs.Add(bonus1);
            }
            foreach (var bonus2 in vo.bonus2_attrs)
            {
                this.bonus2_attrs.Add(bonus2);
            }
            foreach (var bonus3 in vo.bonus3_attrs)
            {
                this.bonus3_attrs.Add(bonus3);
            }
            foreach (var dua in vo.dual_abilities)
            {
                this.dual_abilities.Add(dua);
            }
        }
    }
}
