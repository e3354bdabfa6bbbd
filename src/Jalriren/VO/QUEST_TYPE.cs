namespace Jalriren.VO
{
    /// <summary>
    /// Quest board tabs for quests without an explicit quest_kind: 0 daily, 1 weekly (weekday
    /// events), 2 subjugation (the ordinary quests).
    /// </summary>
    public static class QUEST_TYPE
    {
        public const int DAILY = 0;
        public const int EVENT_DAY = 1;
        public const int NORMAL = 2;
    }
}
