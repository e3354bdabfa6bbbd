/*
 * Holds one ability master record: numeric settings, three bonus values that each have their own
 * attribute list, and a target type enum.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class DualAbilityMasterVO
    {
        /// <summary>
        /// The values 5, 8 and 9 are not defined. DualAbilityVO.IsAllyTargetKind returns true for
        /// the ally values here and false for the two enemy values.
        /// </summary>
        public enum TARGET_TYPE
        {
            ally_one = 1,
            ally_party = 2,
            ally_all = 3,
            ally_self = 4,
            ally_dead = 6,
            ally_all_dead = 7,

            enemy_one = 10,
            enemy_all = 11
        }

        public int ability_kind;
        public int attack_count;
        public int bonus1;
        public int bonus2;
        public int bonus3;
        public int code;
        public double damage1_ratio;
        public double damage2_ratio;
        public int dot_per_sec;
        public int dual_ability_code;
        public int duration_sec;
        public string effect;
        public int effect_type;
        public int equipment_type;
        public bool front_only_flg;
        public int hate;
        public int id;
        public int kind;
        public string kind_name;
        public int level;
        public bool magic_flg;
        public int mp;
        public double revision_ratio;
        public int revision_status;
        public bool sp_enable;
        public int target_kind;
        public int value_lower_limiter;
        public int value_upper_limiter;

        /// <summary>
        /// The three attribute lists start empty rather than null, so they can be iterated without
        /// a null check.
        /// </summary>
        public List<int> bonus1_attrs = new List<int>();
        public List<int> bonus2_attrs = new List<int>();
        public List<int> bonus3_attrs = new List<int>();

        public string level_label
        {
            // Level 3 gives "Lv.3".
            get { return "Lv." + level; }
        }
    }
}
