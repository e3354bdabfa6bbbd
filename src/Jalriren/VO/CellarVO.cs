/*
 * Groups stored contents: one item list, six equipment lists split by slot, and capacity counters.
 * Only items can be looked up by code.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class CellarVO
    {
        public List<ItemVO> itemVOs = new List<ItemVO>();
        public List<EquipmentVO> weaponVOs = new List<EquipmentVO>();
        public List<EquipmentVO> shieldVOs = new List<EquipmentVO>();
        public List<EquipmentVO> armorVOs = new List<EquipmentVO>();
        public List<EquipmentVO> armVOs = new List<EquipmentVO>();
        public List<EquipmentVO> lowerPartVOs = new List<EquipmentVO>();
        public List<EquipmentVO> accessoryVOs = new List<EquipmentVO>();
        public int real_limit_quantity;
        public int free_space;
        public int used_space;

        /// <summary>
        /// Scans itemVOs in order and returns the first item whose code matches, or null; the
        /// equipment lists are not searched.
        /// </summary>
        public ItemVO Search(int a_code)
        {
            foreach (ItemVO itemVO in this.itemVOs)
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
