using UnityEngine;


namespace Jalriren.VO
{
    /// <summary>
    /// An encounter with a named enemy in the world, and the battle that goes with it.
    /// </summary>
    public class NamedEncountVO
    {
        /// <summary>
        /// The player's answer to a named encounter, as posted to named_encount_answer.
        /// </summary>
        public enum AnswerType { YES = 1, NO = 2 }

        public int id;
        public int battle_id;
        public int member_count;
        public string owner_name;
        public int exp;
        public EnemyUnitVO enemyUnitVO;
    }
}
