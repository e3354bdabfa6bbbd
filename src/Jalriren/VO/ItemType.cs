namespace Jalriren.VO
{
    /// <summary>
    /// Other names of ItemVO.ITEM_TYPE_* used by the item menu and ItemProxy.
    /// </summary>
    public static class ItemType
    {
        /// <summary>
        /// The two items whose effect comes back with the field buffs: meeting named enemies (their
        /// battle ids are part of the buffs reply) and the experience boost.
        /// </summary>
        public const int LUCK_UP = ItemVO.ITEM_TYPE_NAMED_ENCOUNT;
        public const int DROP_UP = ItemVO.ITEM_TYPE_EXP_UP;
        public const int DOPING_ITEM = ItemVO.ITEM_TYPE_DOPING;
        public const int DOPING_ITEM_RANDOM = ItemVO.ITEM_TYPE_DOPING_RANDOM;
        /// <summary>
        /// Proficiency experience of one attribute (target_kind, exp_attr).
        /// </summary>
        public const int PROFICIENT_EXP_ITEM = ItemVO.ITEM_TYPE_EXP_PROFICIENT;
        public const int EXP_ITEM = ItemVO.ITEM_TYPE_EXP_JOB;
        public const int MERIT_EXP_ITEM = ItemVO.ITEM_TYPE_EXP_MERIT;
        public const int ITEM_PACK = ItemVO.ITEM_TYPE_ITEM_PACK;
    }
}
