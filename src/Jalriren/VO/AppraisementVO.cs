/*
 * Holds one appraisal entry: its possible result items, its retry flag and the money it requires.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class AppraisementVO
    {
        public int id;
        public int code;
        public bool retry_flg;
        public List<AppraisementResultItemVO> resultItemVOs = new List<AppraisementResultItemVO>();
        public int required_money;
    }
}
