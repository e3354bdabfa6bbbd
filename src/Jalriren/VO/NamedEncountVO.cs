using UnityEngine;


namespace Jalriren.VO
{
    /// <summary>
    /// An encounter with a named enemy in the world, and the battle that goes with it.
    /// </summary>
    public class NamedEncountVO
    {
        public int id;
        public int battle_id;
        public int member_count;
        public string owner_name;
        public int exp;
        public EnemyUnitVO enemyUnitVO;
    }
}
