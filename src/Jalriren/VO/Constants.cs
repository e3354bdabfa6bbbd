namespace Jalriren.VO
{
    /// <summary>
    /// Names of quest statuses and equipment slots used by the level-cap quest and equipment
    /// list screens; each is the VO constant of the same meaning.
    /// </summary>
    public static class Constants
    {
        public static class Quest
        {
            public const int StatusNotOrdered = QuestVO.STATUS_UNODERED;
            public const int StatusOrdered = QuestVO.STATUS_UNACHIEVE;
            public const int StatusAchieved = QuestVO.STATUS_ACHIEVE;
            public const int StatusCompelte = QuestVO.STATUS_COMPLETED;
        }

        public static class Type
        {
            public enum EQUIPMENT
            {
                WEAPON = EquipmentVO.TYPE_WEAPON,
                SHIELD = EquipmentVO.TYPE_SHIELD,
                ARMOR = EquipmentVO.TYPE_ARMOR,
                GAUNTLET = EquipmentVO.TYPE_OTHERS1,
                LEGS = EquipmentVO.TYPE_OTHERS2,
                ACCESSORY = EquipmentVO.TYPE_ACCESSORY,
            }
        }
    }
}
