/*
 * Gives six ItemVO item types a second name each; every value is the ItemVO constant itself, so
 * either name matches the same item and a change in ItemVO carries over here.
 */
namespace Jalriren.VO
{
    /// <summary>
    /// Other names of ItemVO.ITEM_TYPE_* used by the use-item-on-unit screens.
    /// </summary>
    public static class ItemEntity
    {
        public const int ITEM_TYPE_CHANGE_LEVEL = ItemVO.ITEM_TYPE_EXP_JOB;
        public const int ITEM_TYPE_CHANGE_MERIT_EXP = ItemVO.ITEM_TYPE_EXP_MERIT;
        public const int ITEM_TYPE_ATTR_EXP1 = ItemVO.ITEM_TYPE_EXP_PROFICIENT;
        public const int ITEM_TYPE_DOPING_NUMBER = ItemVO.ITEM_TYPE_DOPING;
        public const int ITEM_TYPE_DOPING_PERCENT = ItemVO.ITEM_TYPE_DOPING_RANDOM;
        public const int ITEM_TYPE_ACQUIRE_BOOK = ItemVO.ITEM_TYPE_ACQUIRE_BOOK;
    }
}
