namespace Jalriren.VO
{
    /// <summary>
    /// What a trade exhibits (TradeVO.exhibit_type), numbered like GameInfoVO.ITEM_EQUIP_TYPE_*.
    /// </summary>
    public enum ExhibitType
    {
        ITEM = GameInfoVO.ITEM_EQUIP_TYPE_ITEM,
    }
}
