/*
 * Shop menu scene that shows a greeting balloon and offers buy and sell. The return button goes to
 * the school scene. The balloon is shrunk to zero scale before the scene enters and animated once
 * entry completes, so it appears after the transition. Selling first loads every equipment from
 * the inventory proxy, then opens the sell scene.
 */
using Jalriren.Core;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	/// <summary>
	/// 学校 ショップメニュー
	/// </summary>
	public class EquipmentShopMenuSceneController : SceneControllerBase
	{
		/// <summary>シーン名</summary>
		public override string sceneName { get { return "EquipmentShopMenu"; } }

		public override string explainText { get { return string.Empty; } }

		[SerializeField]
		private BalloonMove _balloonMove;

		[SerializeField]
		private Text _balloonMoveSerif;

		protected override void Awake()
		{
			base.Awake();

			// Replaces the default return behaviour so the back button leads to the school scene.
			this.onReturnButtonClickDefault = () => SchoolSceneController.Load();

			_balloonMoveSerif.text = "おう！いらっしゃい！\n今日はどんな用事だい？";

			this.onBeforeEnter += () =>
			{
				_balloonMove.SetLocalScaleZero();
			};

			this.onEnterComplete += () =>
			{
				_balloonMove.StartAnimation();
			};
		}


		public void OnClickBuyButton()
		{
			BuyEquipmentInShopSceneController.Load();
		}


		public void OnClickSellButton()
		{
			// The sell scene is loaded only after LoadAllEquipments calls back, and its bundle
			// list is then built from that loaded inventory.
			App.proxy.inventoryProxy.LoadAllEquipments(() =>
			{
				SceneLoader.Instance.LoadSceneAsync("SellEquipmentInShop", (controller) =>
				{
					var sellEquipmentSceneController = controller as SellEquipmentInShopSceneController;

					sellEquipmentSceneController.BuildLoadAsseBundleNameList();
				} , null, true);	
			}, null);
		}
	}
}
