namespace Jalriren.VO
{
    /// <summary>
    /// 熟練度レベルマスターのVO
    /// </summary>
    public class ProficientLevelMaster
    {
        /// <summary>種別：攻撃</summary>
        public const int KIND_OFFENSE = 1;

        /// <summary>種別：防御</summary>
        public const int KIND_DEFENSE = 2;

        /// <summary>レベル</summary>
        public int level;

        /// <summary>必要な経験値</summary>
        public int require_exp;

        /// <summary>攻撃/防具</summary>
        public int kind;
    }
}
