/*
 * Detail popup for one equipment in the disenchant target list, filled from the selected entry's
 * equipment, icon and unit face. Its disenchant button asks the enchant proxy for the equipment
 * and material, closes itself and loads the BeforeDisenchant scene. The unit face icon is queued
 * when a unit is found, and the controller is initialized in the second callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
namespace Jalriren.SceneController{
	public class DisenchantTargetDetailWindow : EquipmentDetailWindowBase {
		
		protected int _selectedIndex;
		
		public void Initialize (List<EquipmentsListItemVO> equipmentListItemVOs, int selectedIndex) {
			// selectedIndex must be a valid index into equipmentListItemVOs.
			SetData (equipmentListItemVOs [selectedIndex].equipmentVO, equipmentListItemVOs [selectedIndex].equipmentIconTexture, equipmentListItemVOs [selectedIndex].equippingUnitTexture);
			_selectedIndex = selectedIndex;
		}

		public void OnClickDisenchantButton () {
			App.proxy.enchantProxy.EquipInfo (_equipmentVO, (argEquipmentVO, argDisenchantItemVO) => {
				AnimationClose ();
				var unitVO = UnitVO.FindBy (argEquipmentVO.unit_id);
				SceneLoader.Instance.LoadSceneAsync ("BeforeDisenchant", (controller) => {
					if (unitVO != null) {
						var c = (controller as BeforeDisenchantSceneController);
						c.BuildLoadAsseBundleNameList (unitVO.face_icon_image_path);
					}
				}, (controller) => {
					var c = (controller as BeforeDisenchantSceneController);
					c.Initialize (argEquipmentVO, unitVO, argDisenchantItemVO);
				}, true);
			});
		}
		
	}
	
}
