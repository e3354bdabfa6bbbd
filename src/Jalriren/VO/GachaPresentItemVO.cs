/*
 * Pairs a present's item or unit with the summon count it needs and the amount given.
 */
namespace Jalriren.VO
{
    public class GachaPresentItemVO
    {
        public ItemVO itemVO;
        public UnitVO unitVO;
        public int require_count;
        public int reward_item_count;

        public bool katagami_flg {
            get {
                // True only for an item whose item_type is 120; a null itemVO gives false.
                return (this.itemVO != null && this.itemVO.item_type == 120) ? true : false;
            }
        }

        public string item_name_with_count
        {
            get
            {
                // Reads itemVO.name without a null check; name "X" with count 3 gives "「X」x3".
                return "「" + this.itemVO.name + "」x" + this.reward_item_count;
            }
        }
    }
}
