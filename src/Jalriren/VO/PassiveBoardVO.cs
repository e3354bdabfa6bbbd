/*
 * Holds a passive board: the current and max page, free and max slots, the reset item count, and
 * its trees.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.VO
{
    public class PassiveBoardVO
    {
        public int current_page;
        public int max_page;
        public int free_slot;
        public int max_slot;
        public int reset_item_count;
        public List<PassiveTreeVO> passiveTreeVOs = new List<PassiveTreeVO>();
    }
}
