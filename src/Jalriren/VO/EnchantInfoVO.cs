/*
 * Holds one enchant entry's id, ratio and description.
 */
using UnityEngine;

namespace Jalriren.VO
{
    public class EnchantInfoVO
    {
        public int id;
        public double ratio;
        public string description;
    }
}
