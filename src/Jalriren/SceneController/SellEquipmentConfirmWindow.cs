/*
 * Confirms the sale of one equipment item and reports the result. Initialize fills the
 * EquipmentInfo child and stores the item, the textures and the after-sell callback. The sell
 * button asks again with a yes/no dialog, and only "yes" calls SellEquipment. That closes this
 * window and asks the shop proxy to sell; in the proxy's callback it plays the sound, opens a
 * completion window and then runs the after-sell callback.
 */
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class SellEquipmentConfirmWindow : WindowBase {
		private System.Action _afterSellCallBack;
		private EquipmentVO _equipmentVO;
		private EquipmentIconTextures _equipmentIconTextures;
		private SEContainer _seContainer;

		[SerializeField]
		private GameObject _sellEquipmentCompleteWindowPrefab;

		public SellEquipmentConfirmWindow() {}

		public void Initialize(EquipmentVO equipmentVO, EquipmentIconTextures equipmentIconTextures, System.Action afterSellCallBack) {
			EquipmentInfoGameObject equipmentInfoGameObject = this.transform.FindDeep("EquipmentInfo").GetComponent<EquipmentInfoGameObject>();
			equipmentInfoGameObject.SetData(equipmentVO, equipmentIconTextures);

			_equipmentVO = equipmentVO;
			_equipmentIconTextures = equipmentIconTextures;
			_afterSellCallBack = afterSellCallBack;
			_seContainer = this.GetComponent<SEContainer>();
		}

		public void OnClickSellButton() {
			WindowManager.OpenWithModal(YesNoWindow.Build("確認","装備を売却します\nよろしいですか？",() => this.SellEquipment(),null,"はい","いいえ"));
		}

		private void SellEquipment() {
			this.AnimationClose();

			App.proxy.shopProxy.SellEquipment(_equipmentVO,() => {
				_seContainer.PlaySE();

				SellEquipmentCompleteWindow sellEquipmentCompleteWindow = GameObject.Instantiate(_sellEquipmentCompleteWindowPrefab).GetComponent<SellEquipmentCompleteWindow>();
				sellEquipmentCompleteWindow.Initialize(_equipmentVO,_equipmentIconTextures);

				WindowManager.OpenWithModal(sellEquipmentCompleteWindow);

				// Runs after the completion window is opened; a null callback is skipped.
				if(_afterSellCallBack != null) {
					_afterSellCallBack();
				}
			});
		}

		protected override void Dispose() {
			base.Dispose();

			GameObject.Destroy(this.gameObject);
		}
	}
}
