/*
 * Holds one merit active ability: its merit and max level, cost, current ability, upgrade and
 * downgrade flags, and job code.
 */
using UnityEngine;

namespace Jalriren.VO
{
    public class MeritActiveAbilityVO
    {
        public int merit_level;
        public int max_level;
        public int cost;
        public ActiveAbilityVO currentAbility;
        public bool upgradable;
        public bool downgradable;
        public int job_code;
    }
}
