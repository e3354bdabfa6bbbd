/*
 * Holds one equipment list row: the equipment, textures already built for it and its equipping
 * unit, a status type, and tap and long-tap handlers.
 */
using System;
using UnityEngine;
using Jalriren.UI;

namespace Jalriren.VO
{
    public class EquipmentsListItemVO
    {
        public EquipmentVO              equipmentVO;             // 装備VO
        public EquipmentIconTextures    equipmentIconTexture;    // 装備画像(生成済み)
        public Texture2D                equippingUnitTexture;    // 装備ユニット画像(生成済み)
        public int                      currentStatusType;       // 現在のステータスタイプ
        public Action<EquipmentVO> callback = null;
        public Action<EquipmentVO> longTapCallback = null;
    }
}
