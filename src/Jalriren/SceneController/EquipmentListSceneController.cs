/*
 * Provides the concrete equipment list scene. Tapping or long-pressing a row opens the equipment
 * detail window. The window is given the row's category list, the row's index within it, and a
 * callback that rebuilds every list after a sale. Load queues all unit face icons before the scene
 * is shown. The return button leads to the equipment menu.
 */
using UnityEngine;
using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.Core;

using Jalriren.UI;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
		public class EquipmentListSceneController : EquipmentListSceneControllerBase
		{
				public override string sceneName {
						get { return "EquipmentList"; }
				}
		
				public override string explainText {
						get { return string.Empty; }
				}
		
				[SerializeField] private GameObject _equipDetailWindowPrefab;
		
				/// <summary>
				/// Each unit's face icon path is added before the scene appears, because list rows
				/// read those icons from the loaded asset map.
				/// </summary>
				public static void Load()
				{
						// 生成
						SceneLoader.Instance.LoadSceneAsync(
								"EquipmentList",
								(controller)=>{
										var targetController = controller as EquipmentListSceneController;
										targetController.BuildLoadAsseBundleNameList();
								}, null
						);
				}

				protected override void Awake()
				{
						base.Awake();

						onReturnButtonClickDefault = () => {
								SceneLoader.Instance.LoadSceneAsync("EquipmentMenu");
						};
				}
		
				/// <summary>
				/// A tap and a long tap do the same thing here.
				/// </summary>
				protected override void OnClickListItemCallback(EquipmentVO equipmentVO, int itemIndex)
				{
						OpenEquipmentDetailWindow(equipmentVO, itemIndex);
				}
		
				protected override void OnLongTapListItemCallback(EquipmentVO equipmentVO, int itemIndex)
				{
						OpenEquipmentDetailWindow(equipmentVO, itemIndex);
				}
		
				/// <summary>
				/// itemIndex is the row's position inside its own category's sorted list. So the
				/// window must receive the list for the same type, or it would show a different
				/// item. For example, the third shield row arrives as index 2 and is read from
				/// _shieldsListItemVOs[2].
				/// </summary>
				private void OpenEquipmentDetailWindow(EquipmentVO equipmentVO, int itemIndex)
				{
						var equipmentDetailWindow = Instantiate(_equipDetailWindowPrefab).GetComponent<EquipmentDetailWindow>();
						
						if(equipmentVO.type == (int)Constants.Type.EQUIPMENT.WEAPON) {
								equipmentDetailWindow.Initialize(_weaponsListItemVOs, itemIndex, () => UpdateScrollViews());
						}
						else if(equipmentVO.type == (int)Constants.Type.EQUIPMENT.SHIELD) {
								equipmentDetailWindow.Initialize(_shieldsListItemVOs, itemIndex, () => UpdateScrollViews());
						}
						else if(equipmentVO.type == (int)Constants.Type.EQUIPMENT.ARMOR) {
								equipmentDetailWindow.Initialize(_armorsListItemVOs, itemIndex, () => UpdateScrollViews());
						}
						else if(equipmentVO.type == (int)Constants.Type.EQUIPMENT.GAUNTLET) {
								equipmentDetailWindow.Initialize(_armsListItemVOs, itemIndex, () => UpdateScrollViews());
						}
						else if(equipmentVO.type == (int)Constants.Type.EQUIPMENT.LEGS) {
								equipmentDetailWindow.Initialize(_lowerPartsListItemVOs, itemIndex, () => UpdateScrollViews());
						}
						else if(equipmentVO.type == (int)Constants.Type.EQUIPMENT.ACCESSORY) {
								equipmentDetailWindow.Initialize(_accessoriesListItemVOs, itemIndex, () => UpdateScrollViews());
						}
						
						// The window opens even when the type matches none of the branches above.
						WindowManager.OpenWithModal(equipmentDetailWindow, true);
				}
		}
}
