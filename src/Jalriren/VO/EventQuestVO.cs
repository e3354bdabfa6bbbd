/*
 * Carries an event quest's banner, NPC line and code, event item holdings, period texts, region
 * flag and offered exchanges.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class EventQuestVO
    {
        public string banner_img_path;
        public string npc_serif;
        public int npc_code;
        public int event_item_num;
        public ItemVO event_item_vo;
        public string receiving_period_value;
        public string event_to_value;
        public bool event_region_flg;
        public List<ExchangeItemVO> exchange_list;
    }
}
