/*
 * Sell-in-shop scene built on SellEquipmentListSceneController. It adds a warning balloon and
 * makes the back button return to "EquipmentShopMenu".
 */
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using UnityEngine;

namespace Jalriren.SceneController
{
	public class SellEquipmentInShopSceneController : SellEquipmentListSceneController
	{
		/// <summary>シーン名</summary>
		public override string sceneName { get { return "SellEquipmentInShop"; } }

		public override string explainText { get { return string.Empty; } }

		[SerializeField]
		private BalloonMove _balloonMove;

		[SerializeField]
		private UnityEngine.UI.Text _balloonSerif;

		protected override void Awake()
		{
			base.Awake();

			_balloonSerif.text = "一度売った装備は買いなおす必要があるから\n注意してくれよな！";

			this.onBeforeEnter += () =>
			{
				// Here the scale reset and the animation start both run in onBeforeEnter, whereas
				// the menu scene waits for onEnterComplete before animating.
				_balloonMove.SetLocalScaleZero();
				_balloonMove.StartAnimation();
			};

			this.onReturnButtonClickDefault = ()=>
			{
				SceneLoader.Instance.LoadSceneAsync( "EquipmentShopMenu");	
			};
		}
	}
}
