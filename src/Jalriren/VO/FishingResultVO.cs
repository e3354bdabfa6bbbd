/*
 * Reports a fishing outcome: battle encounter flag, unit experience, points and item.
 */
namespace Jalriren.VO
{
    public class FishingResultVO
    {
        public bool battle_encount;
        public int unit_exp;
        public int point;
        public ItemVO itemVO;
    }
}
