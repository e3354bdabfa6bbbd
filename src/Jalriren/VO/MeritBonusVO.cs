/*
 * Holds the merit cost of raising each base stat and each attack or defense attribute, covering
 * the same 23 fields as the caps in JobVO.
 */
using UnityEngine;

namespace Jalriren.VO
{
    public class MeritBonusVO
    {
        public int merit_hp_cost;
        public int merit_mp_cost;
        public int merit_strength_cost;
        public int merit_dexterity_cost;
        public int merit_intellect_cost;
        public int merit_agility_cost;
        public int merit_mind_cost;
        /// <summary>
        /// The attribute suffixes 1, 2, 3, 10, 11, 12, 20 and 21 follow the offense_attr and
        /// defense_attr numbering in JobVO.
        /// </summary>
        public int merit_offense_attr1_cost;
        public int merit_offense_attr2_cost;
        public int merit_offense_attr3_cost;
        public int merit_offense_attr10_cost;
        public int merit_offense_attr11_cost;
        public int merit_offense_attr12_cost;
        public int merit_offense_attr20_cost;
        public int merit_offense_attr21_cost;
        public int merit_defense_attr1_cost;
        public int merit_defense_attr2_cost;
        public int merit_defense_attr3_cost;
        public int merit_defense_attr10_cost;
        public int merit_defense_attr11_cost;
        public int merit_defense_attr12_cost;
        public int merit_defense_attr20_cost;
        public int merit_defense_attr21_cost;
    }
}
