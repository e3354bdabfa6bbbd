/*
 * Equipment list screen for choosing what to enchant, built on the shared equipment list base.
 * Tapping an item opens EnchantSelect for it. A long tap opens a detail window over that item's
 * category list. Return goes to the equipment menu.
 */
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.SceneController
{
	public class EnchantTargetEquipmentListSceneController : EquipmentListSceneControllerBase
	{
		[SerializeField]
		private GameObject _enchantTargetDetailWindowPrefab;

		public override string sceneName
		{
			get { return "EnchantTargetEquipmentList"; }
		}

		public override string explainText
		{
			get
			{
				return string.Empty;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			onReturnButtonClickDefault = () =>
			{
				SceneLoader.Instance.LoadSceneAsync("EquipmentMenu",
					(SceneControllerBase controller) =>
					{
					});
			};
		}

		/// <summary>
		/// Only the first scene callback is given; it asks the controller to queue its asset
		/// bundles before the scene shows.
		/// </summary>
		public static void Load()
		{
			SceneLoader.Instance.LoadSceneAsync("EnchantTargetEquipmentList",
			(SceneControllerBase controller) =>
			{
				EnchantTargetEquipmentListSceneController enchantTargetEquipmentListContoller = controller as EnchantTargetEquipmentListSceneController;
				enchantTargetEquipmentListContoller.BuildLoadAsseBundleNameList();
			}, null);
		}


		// リスト要素クリック時の処理
		protected override void OnClickListItemCallback(EquipmentVO equipmentVO, int itemIndex)
		{
			// 付呪対象のEnchantSelectへ
			EnchantSelectSceneController.Load(equipmentVO);
		}

		// リスト要素長押し時の処理
		protected override void OnLongTapListItemCallback(EquipmentVO equipmentVO, int itemIndex)
		{
			// Type codes 1 to 6 pick the weapons, shields, armors, arms, lower parts or
			// accessories list. itemIndex is therefore taken as a position within that category's
			// list.
			EnchantTargetDetailWindow enchantTargetDetailWindow = GameObject.Instantiate(_enchantTargetDetailWindowPrefab).GetComponent<EnchantTargetDetailWindow>();
			if (equipmentVO.type == 1)
			{
				enchantTargetDetailWindow.Initialize(_weaponsListItemVOs, itemIndex);
			}
			else if (equipmentVO.type == 2)
			{
				enchantTargetDetailWindow.Initialize(_shieldsListItemVOs, itemIndex);
			}
			else if (equipmentVO.type == 3)
			{
				enchantTargetDetailWindow.Initialize(_armorsListItemVOs, itemIndex);
			}
			else if (equipmentVO.type == 4)
			{
				enchantTargetDetailWindow.Initialize(_armsListItemVOs, itemIndex);
			}
			else if (equipmentVO.type == 5)
			{
				enchantTargetDetailWindow.Initialize(_lowerPartsListItemVOs, itemIndex);
			}
			else if(equipmentVO.type == 6)
			{
				enchantTargetDetailWindow.Initialize(_accessoriesListItemVOs, itemIndex);
			}
            WindowManager.OpenWithModal(enchantTargetDetailWindow);
        }
	}
}
