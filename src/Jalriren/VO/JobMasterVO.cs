/*
 * Holds one job's display data, open state and level, with both ability lists created empty so
 * they can be iterated without a null check unless replaced.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class JobMasterVO
    {
        public string name;
        public string description;
        public List<PassiveStatusVO> passive_master = new List<PassiveStatusVO>();
        public List<ActiveAbilityVO> active_master  = new List<ActiveAbilityVO>();
        public int open_item_code;
        public bool is_open;
        public bool is_current_job;
        public int lv;       // 職レベル 
        public int kind;     // タイプ：基本技の種類

    }
}
