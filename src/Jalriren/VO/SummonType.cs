namespace Jalriren.VO
{
    /// <summary>
    /// Lot kinds whose results are items, not units: the skill book lot and the lot of friend
    /// points (GachaVO.GACHA_KIND_*).
    /// </summary>
    public enum SummonType
    {
        SkillBook = GachaVO.GACHA_KIND_SKILLBOOK,
        Item = GachaVO.GACHA_KIND_FRIEND,
    }

    /// <summary>
    /// result_type of a summon result; Success marks a result the player has not received yet.
    /// </summary>
    public enum GachaResultType
    {
        Success = 1,
    }
}
