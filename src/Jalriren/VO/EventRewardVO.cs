/*
 * Lists reward items under a kind, a required point total and a rank range; the list starts empty
 * rather than null.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class EventRewardVO
    {
        public int kind;
        public int require_point;
        public int require_rank_from;
        public int require_rank_to;
        public List<EventRewardItemVO> reward_list = new List<EventRewardItemVO>();
    }
}
