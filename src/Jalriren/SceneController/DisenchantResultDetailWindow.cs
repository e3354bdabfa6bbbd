/*
 * Detail popup for the equipment after a disenchant; it passes the updated equipment, the shared
 * icon textures and an optional unit face to the base class's SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
namespace Jalriren.SceneController{
	public class DisenchantResultDetailWindow : EquipmentDetailWindowBase {

		public void Initialize (EquipmentVO afterEquipmentVO, Jalriren.UI.EquipmentIconTextures equipmentIconTextures, Texture2D equippingUnitTexture = null) {
			SetData (afterEquipmentVO, equipmentIconTextures, equippingUnitTexture);
		}
		
	}
	
}
