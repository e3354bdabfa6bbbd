/*
 * Pairs an ItemVO with its list of enchant entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.VO
{
    public class EnchantVO
    {
        public ItemVO itemVO;
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<EnchantInfoVO> enchant_infoVO = new List<EnchantInfoVO>();
    }
}
