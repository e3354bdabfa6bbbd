namespace Jalriren.VO
{
    /// <summary>
    /// Quest statuses as the quest menu names them (QuestVO.STATUS_*): not yet accepted, accepted,
    /// achieved.
    /// </summary>
    public static class QuestStatus
    {
        public const int INCOMPLETE = QuestVO.STATUS_UNODERED;
        public const int ACCEPTED = QuestVO.STATUS_UNACHIEVE;
        public const int ACHIEVED = QuestVO.STATUS_ACHIEVE;
    }

    /// <summary>
    /// The NPC whose quests the quest menu lists: the normal quest giver.
    /// </summary>
    public static class NPCType
    {
        public const int TABIBITO_TATSU = QuestVO.NPC_CODE_QUEST_NORMAL;
    }

    /// <summary>
    /// QuestProxy.Accept posts this as the npc_code of the order, so accepting from the quest
    /// menu orders from the NPC the menu lists.
    /// </summary>
    public static class QuestOrderType
    {
        public const int ACCEPT = NPCType.TABIBITO_TATSU;
    }
}
