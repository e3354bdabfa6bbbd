/*
 * Pairs the base item with its appraisal outcome, a retry flag and an enchant-count cap.
 */
namespace Jalriren.VO
{
    public class AppraisementResultVO
    {
        public int id;
        public ItemVO baseItemVO;
        public AppraisementResultItemVO resultItemVO;
        public bool retry_flg;
        public int max_enchant_count;
    }
}
