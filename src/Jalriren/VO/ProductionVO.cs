using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
    /// <summary>
    /// プレイヤー生産情報のVO
    /// </summary>
    public class ProductionVO
    {
        /// <summary>武器リスト</summary>
        public List<EquipmentVO> weaponVOs = new List<EquipmentVO>();

        /// <summary>盾リスト</summary>
        public List<EquipmentVO> shieldVOs = new List<EquipmentVO>();

        /// <summary>上半身リスト</summary>
        public List<EquipmentVO> armorVOs = new List<EquipmentVO>();

        /// <summary>腕リスト</summary>
        public List<EquipmentVO> armVOs = new List<EquipmentVO>();

        /// <summary>足リスト</summary>
        public List<EquipmentVO> lowerPartVOs = new List<EquipmentVO>();

        /// <summary>アクセリスト</summary>
        public List<EquipmentVO> accessoryVOs = new List<EquipmentVO>();
    }
}
