/*
 * Lets the player pick a unit for equipment shopping and then loads the "BuyEquipmentInShop" scene
 * prepared for that unit. A normal tap first loads the unit's own data through unitProxy. Only
 * then is the shop scene loaded, with the unit passed to BuildLoadAsseBundleNameList in the first
 * callback and to InitializeUnitVO in the second. Returning, tapping the empty icon, and
 * long-tapping for the detail view all go through SceneLoader.Instance.LoadSceneAsync.
 */
using Jalriren.Core;
using System.Collections.Generic;

namespace Jalriren.SceneController
{
	public class BuyEquipmentTargetUnitSelectSceneController : UnitListSceneController
	{
		public override string sceneName
		{
			get
			{
				return "BuyEquipmentTargetUnitSelect";
			}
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
		}


		/// <summary>
		/// Going back reopens the shop, and the asset bundle list is rebuilt only when the loaded
		/// shop controller's unitVO is not null.
		/// </summary>
		protected override void SetReturnEvent()
		{
			SceneLoader.Instance.LoadSceneAsync("BuyEquipmentInShop", (controller) =>
			{
				var buyEquipmentSceneController = controller as BuyEquipmentInShopSceneController;

				if (buyEquipmentSceneController.unitVO != null)
					buyEquipmentSceneController.BuildLoadAsseBundleNameList(buyEquipmentSceneController.unitVO);
			}, null, true);	
		}


		protected override void SetOnClickEvent(UnitFaceIcon unitFaceIcon)
		{
			unitFaceIcon.onClick += () =>
			{
				// The shop scene load starts inside LoadUnitSelf's completion callback, so it
				// always comes after the unit's data load for that id.
				App.proxy.unitProxy.LoadUnitSelf(unitFaceIcon.unitVO.id, () =>
				{
					SceneLoader.Instance.LoadSceneAsync("BuyEquipmentInShop", (controller) =>
					{
						var buyEquipmentSceneController = controller as BuyEquipmentInShopSceneController;

						buyEquipmentSceneController.BuildLoadAsseBundleNameList(unitFaceIcon.unitVO);
					}, (controller) =>
					{
						var buyEquipmentSceneController = controller as BuyEquipmentInShopSceneController;

						buyEquipmentSceneController.InitializeUnitVO(unitFaceIcon.unitVO);
					}, true);			
				});
			};
		}


		protected override void SetOnLongTapEvent(UnitFaceIcon unitFaceIcon)
		{
			unitFaceIcon.onLongTap += () =>
			{
				// Opens the unit detail view with the whole current unit list. Its completion
				// callback reloads this same scene by sceneName and rebuilds its bundle list with
				// no unit argument.
				UnitDetailSceneController.Load(unitFaceIcon.unitVO, GetUnitVOs(), () =>
				{
					SceneLoader.Instance.LoadSceneAsync(sceneName, (controller) =>
					{
						var equipSelectController = controller as BuyEquipmentTargetUnitSelectSceneController;

						equipSelectController.BuildLoadAsseBundleNameList();
					}, (controller) =>
					{
					}, true);
				}, true);
			};
		}


		/// <summary>
		/// Opens the shop with no target unit: InitializeUnitVO gets null and no bundle list is
		/// built. Unlike the other loads here, this call passes only three arguments.
		/// </summary>
		public void OnClickEmptyUnitFaceIcon()
		{
			SceneLoader.Instance.LoadSceneAsync("BuyEquipmentInShop", (controller) =>
			{
				var buyEquipmentSceneController = controller as BuyEquipmentInShopSceneController;

				buyEquipmentSceneController.InitializeUnitVO(null);
			}, null);	
		}


		protected override void CheckAndSetIconDisable(UnitFaceIcon unitFaceIcon)
		{
			// 小道具の装備画面では無効処理は何もしない
		}


		/// <summary>
		/// Hands back the incoming filter unchanged, so this scene adds no default narrowing of the
		/// unit list.
		/// </summary>
		protected override IEnumerable<VO.UnitVO> GetDefaultFilter(IEnumerable<VO.UnitVO> currentFilter)
		{
			return currentFilter;
		}
	}
}
