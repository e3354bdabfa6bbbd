using System.Collections.Generic;

namespace Jalriren.VO
{
    /// <summary>
    /// What ally and enemy units share: identity and the state a battle keeps on them.
    /// </summary>
    public class UnitVOBase
    {
        public int id;
        public string name;

        /// <summary>
        /// Position in the battle, matched against the server's battle_index on every sync.
        /// </summary>
        public int battle_index;

        /// <summary>
        /// Effects played for this unit's attacks; starts empty so units sent without them can
        /// still be walked when assets are gathered.
        /// </summary>
        public List<BattleEffectVO> battle_effects = new List<BattleEffectVO>();

        /// <summary>
        /// HP as the battle shows it; alive follows it on each sync.
        /// </summary>
        public int battle_real_hp;
        public bool alive;
        public bool targeted;

        // Status ailments, set from the unit's buff list in battle.
        public bool hasStink;
        public bool hasStun;
        public bool hasBerserker;
        public bool hasPoison;
        public bool hasSilence;
    }
}
