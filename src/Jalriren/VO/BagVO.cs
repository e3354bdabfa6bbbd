/*
 * Holds a bag's items with its capacity and space counts, and looks items up by code.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class BagVO
    {
        public List<ItemVO> itemVOs = new List<ItemVO>();
        public int real_limit_quantity;
        public int free_space;
        public int used_space;

        /// <summary>
        /// Scans the list in order and returns the first item whose code matches, or null if none
        /// does.
        /// </summary>
        public ItemVO Search(int a_code)
        {
            foreach (var itemVO in itemVOs)
            {
                if (a_code == itemVO.code)
                {
                    return itemVO;
                }
            }
            return null;
        }
    }
}
