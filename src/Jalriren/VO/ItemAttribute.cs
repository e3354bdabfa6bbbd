namespace Jalriren.VO
{
    /// <summary>
    /// The two kinds of proficiency an item trains (ItemVO.ITEM_EXP_TYPE_*), which are also the
    /// kinds of the proficient level masters.
    /// </summary>
    public class ItemAttribute
    {
        public enum Kind
        {
            offense = ItemVO.ITEM_EXP_TYPE_OFFENSE,
            defense = ItemVO.ITEM_EXP_TYPE_DEFENSE,
        }
    }
}
