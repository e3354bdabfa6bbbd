/*
 * Equipment list screen limited to items with at least one enchantment. A tap fetches the
 * equipment's info and disenchant material from the enchant proxy and loads BeforeDisenchant. The
 * first callback queues the equipping unit's face icon, and the second passes the equipment, unit
 * and material to Initialize. A long tap opens a detail window over the list for the tapped item's
 * type, and the return button goes back to the equipment menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Util;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;

namespace Jalriren.SceneController{
	public class DisenchantTargetEquipmentListSceneController : EquipmentListSceneControllerBase {

		[SerializeField]
		private GameObject _disenchantTargetDetailWindowPrefab;
		
		public override string sceneName { get { return "DisenchantTargetEquipmentList"; } }
		
		public override string explainText {
			get {
				return string.Empty;
			}
		}

		protected override void Awake () {
			base.Awake ();
			
			onBeforeEnter += () => {
			};
			
			onReturnButtonClickDefault = () => {
								SceneLoader.Instance.LoadSceneAsync("EquipmentMenu", (controller) => {
				});
			};
		}
		
		protected override void OnClickListItemCallback (EquipmentVO equipmentVO, int itemIndex) {
			App.proxy.enchantProxy.EquipInfo (equipmentVO, (argEquipmentVO, argDisenchantItemVO) => {
				// unitVO is null when no unit matches unit_id; then no face icon is queued and the
				// next scene gets a null unit.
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

		protected override void OnLongTapListItemCallback (EquipmentVO equipmentVO, int itemIndex) {
			var window = Instantiate (_disenchantTargetDetailWindowPrefab).GetComponent <DisenchantTargetDetailWindow>();
			// itemIndex is used as an index into the list for the item's type, so it must point
			// into that typed list rather than a combined one.
			if (equipmentVO.type == (int)EquipmentVO.EquipmentType.Weapon) {
				window.Initialize (_weaponsListItemVOs, itemIndex);
			} else if (equipmentVO.type == (int)EquipmentVO.EquipmentType.Shield) {
				window.Initialize (_shieldsListItemVOs, itemIndex);
			} else if (equipmentVO.type == (int)EquipmentVO.EquipmentType.Armor) {
				window.Initialize (_armorsListItemVOs, itemIndex);
			} else if (equipmentVO.type == (int)EquipmentVO.EquipmentType.Arm) {
				window.Initialize (_armsListItemVOs, itemIndex);
			} else if (equipmentVO.type == (int)EquipmentVO.EquipmentType.LowerPart) {
				window.Initialize (_lowerPartsListItemVOs, itemIndex);
			} else if (equipmentVO.type == (int)EquipmentVO.EquipmentType.Accessory) {
				window.Initialize (_accessoriesListItemVOs, itemIndex);
			}
			WindowManager.OpenWithModal (window, true);
		}
		
		protected override IEnumerable<EquipmentVO> GetDefaultFilter (IEnumerable<EquipmentVO> currentFilter) {
			// Items with enchant_count 0 are dropped; for example, of counts 0, 2 and 1, only the
			// last two stay.
			return currentFilter.Where (equipmentVO => equipmentVO.enchant_count > 0);
		}
		
	}
}
