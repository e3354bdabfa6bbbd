/*
 * Holds one producible equipment row: the production info, the previous equipment and its
 * equipping unit, pre-built textures, a status type, and handlers; a tap passes the production
 * info and a long tap passes equipment.
 */
using System;
using UnityEngine;
using Jalriren.UI;

namespace Jalriren.VO
{
    public class ProducableEquipmentsListItemVO
    {
        public ProductionInfoVO         productionVO;            // 装備生産情報
        public EquipmentVO              preEquipmentVO;          // 前の装備VO
        public UnitVO                   equippingUnitVO;         // 装備ユニット
        public EquipmentIconTextures    equipmentIconTexture;    // 装備画像(生成済み)
        public Texture2D                equippingUnitTexture;    // 装備ユニット画像(生成済み)
        public int                      currentStatusType;       // 現在のステータスタイプ
        public Action<ProductionInfoVO> callback = null;
        public Action<EquipmentVO> longTapCallback = null;
    }
}
