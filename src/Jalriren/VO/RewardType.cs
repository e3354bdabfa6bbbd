namespace Jalriren.VO
{
    /// <summary>
    /// Reward of an item exchange (ExchangeItemMasterVO.reward_type): the six equipment slots, an
    /// item, a soul core (shown like an item), power and money.
    /// </summary>
    public enum RewardType
    {
        Equipment = ExchangeItemMasterVO.REWARD_TYPE_WEAPON,
        Building = ExchangeItemMasterVO.REWARD_TYPE_SHIELD,
        BuildingCode = ExchangeItemMasterVO.REWARD_TYPE_ARMOR,
        EquipmentSchoolPoint = ExchangeItemMasterVO.REWARD_TYPE_ARM,
        EquipmentClubPoint = ExchangeItemMasterVO.REWARD_TYPE_LOWER_PART,
        EquipmentVolunteerPoint = ExchangeItemMasterVO.REWARD_TYPE_ACCESSORY,
        Item = ExchangeItemMasterVO.REWARD_TYPE_ITEM,
        Skill = ExchangeItemMasterVO.REWARD_TYPE_SOUL,
        Power = ExchangeItemMasterVO.REWARD_TYPE_POWER,
        CashPayment = ExchangeItemMasterVO.REWARD_TYPE_MON,
    }
}
