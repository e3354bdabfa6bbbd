/*
 * Shop stock grouped into one item list and six equipment lists by slot: weapon, shield, upper
 * body, arm, lower body and accessory.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
    /// <summary>
    /// Shop情報のVO
    /// </summary>
    public class ShopVO
    {
        /// <summary>アイテムリスト</summary>
        public List<ItemVO> itemVOs;

        /// <summary>武器リスト</summary>
        public List<EquipmentVO> weaponVOs;

        /// <summary>盾リスト</summary>
        public List<EquipmentVO> shieldVOs;

        /// <summary>上半身リスト</summary>
        public List<EquipmentVO> armorVOs;

        /// <summary>腕リスト</summary>
        public List<EquipmentVO> armVOs;

        /// <summary>下半身リスト</summary>
        public List<EquipmentVO> lowerPartVOs;

        /// <summary>アクセリスト</summary>
        public List<EquipmentVO> accessoryVOs;

        /// <summary>
        /// All seven lists start empty, never null, so code that fills the shop can Add to any of
        /// them directly.
        /// </summary>
        public ShopVO()
        {
            this.itemVOs = new List<ItemVO>();
            this.weaponVOs = new List<EquipmentVO>();
            this.shieldVOs = new List<EquipmentVO>();
            this.armorVOs = new List<EquipmentVO>();
            this.armVOs = new List<EquipmentVO>();
            this.lowerPartVOs = new List<EquipmentVO>();
            this.accessoryVOs = new List<EquipmentVO>();
        }
    }
}
