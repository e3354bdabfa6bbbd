/*
 * Holds a unit's merit ability total and maximum, with the list of merit active abilities.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.VO
{
    public class MeritAbilityVO
    {
        public int merit_ability_total;
        public int merit_ability_max;
        public List<MeritActiveAbilityVO> active_abilities;
    }
}
