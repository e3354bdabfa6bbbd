/*
 * Holds an ability record and turns its target_kind and ability_kind codes into labels and an
 * ally-or-enemy check.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class DualAbilityVO
    {
        public int id;
        public int code;
        public string kind_name;
        public bool sp_enable;
        public bool magic_flg;
        public int mp;
        public int level;
        public int rarity;
        public int kind;
        public int ability_kind;
        public bool equip_useable;
        public bool front_only_flg;
        public int equipment_type;
        /// <summary>
        /// Defaults to 1, which IsAllyTargetKind counts as an ally code, when no value is assigned.
        /// </summary>
        public int target_kind = 1;
        public List<int> bonus1_attrs = new List<int>();
        public List<int> bonus2_attrs = new List<int>();
        public List<int> bonus3_attrs = new List<int>();

        public string ability_target_label()
        {
            // Indexes ActiveAbilityDef.kind_target by the raw target_kind code.
            return ActiveAbilityDef.kind_target[target_kind];
        }

        public bool IsAllyTargetKind()
        {
            // Codes 1 to 4, 6 and 7 return true and codes 10 and 11 return false, matching the
            // ally and enemy values of DualAbilityMasterVO.TARGET_TYPE. Any other code, such as 5,
            // logs an error and returns false, the same answer as an enemy code.
            switch (target_kind)
            {
                case 1:
                    return true;
                case 2:
                    return true;
                case 3:
                    return true;
                case 4:
                    return true;
                case 6:
                    return true;
                case 7:
                    return true;

                case 10:
                    return false;
                case 11:
                    return false;

                default:
                    Debug.logger.LogError("Error", "[TaretSelector.IsAllyTargetKind] target_kind is unknown");
                    return false;
            }
        }

        public string ability_kind_label()
        {
            // The label lookup for ability_kind is handed to ActiveAbilityDef.
            return ActiveAbilityDef.ability_kind_label(ability_kind);
        }
    }

}
