/*
 * Pairs an ItemVO with an integer success ratio.
 */
using UnityEngine;

namespace Jalriren.VO
{
    public class EnchantSlotVO
    {
        public ItemVO itemVO;
        public int success_ratio;
    }
}
