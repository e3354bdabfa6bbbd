/*
 * Holds one ability's master definition as public fields, with no behaviour beyond a level label.
 * Its TARGET_TYPE uses the same numbers and names as ActiveAbilityVO.TARGET_TYPE, so an int
 * target_kind reads the same in both enums.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Jalriren.VO {
    public class ActiveAbilityMasterVO
    {
        public int                   ability_kind;
        public List<int>             bonus1_attrs         = new List<int>();
        public List<int>             bonus2_attrs         = new List<int>();
        public List<int>             bonus3_attrs         = new List<int>();
        public int                   attack_count;
        public int                   bonus1;
        public int                   bonus2;
        public int                   bonus3;
        public int                   charge_type;
        public int                   code;
        public double                damage1_ratio;
        public double                damage2_ratio;
        public string                description;
        public int                   dot_per_sec;
        public int                   duration_sec;
        public string                effect;
        public int                   effect_type;
        public int                   equipment_type;
        public bool                  front_only_flg;
        public int                   hate;
        public int                   id;
        public int                   kind;
        public string                kind_name;
        public int                   level;
        public bool                  magic_flg;
        public bool                  max_level;
        public int                   mp;
        public int                   recast_sec;
        public double                revision_ratio;
        public int                   revision_status;
        public bool                  sp_enable;
        /// <summary>
        /// Holds a TARGET_TYPE number as a plain int.
        /// </summary>
        public int                   target_kind;
        public int                   value_lower_limiter;
        public int                   value_upper_limiter;
        public string                name;
        public string                icon_name;

        /// <summary>
        /// The numbers are not contiguous: 5, 8 and 9 have no name, and
        /// ActiveAbilityVO.IsAllyTargetKind logs any value outside this set as unknown.
        /// </summary>
        public enum TARGET_TYPE
        {
            ally_one  = 1,
            ally_party = 2,
            ally_all = 3,
            ally_self = 4,
            ally_dead = 6,
            ally_all_dead = 7,
            enemy_one = 10,
            enemy_all = 11
        }

        /// <summary>
        /// Formats the level for display, e.g. level 3 gives "Lv.3".
        /// </summary>
        public string level_label
        {
            get
            {
                return "Lv." + this.level;
            }
        }
    }
}
