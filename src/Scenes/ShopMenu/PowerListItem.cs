/*
 * One purchasable item in the PowerShop list. Init fills in the banner, the remaining purchase
 * count, the campaign mark and the time limit. It also registers a click that disables every item
 * through the controller and asks the server to prepare the payment with the item code and age
 * type. OnPreparePayment then starts the Google Play purchase on status 0, or shows an
 * age-restriction or error window otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using Prime31;

using Jalriren.SceneController;

namespace Scenes.ShopMenu
{
	public class PowerListItem : MonoBehaviour
	{
		//拡張枠よりベースのが大きいのでサイズは違うのですがコードは共通で制御出来るのでしておきます。
		[SerializeField]
		private Text limitTimeGO;		//残り1～3日とか
		[SerializeField]
		private Text buyCountGO;		//残り購入可能な回数
		[SerializeField]
		private GameObject campaignGO;	//バナーに表示されるマーク

		PowerShopSceneController _controller;	//課金オブジェクトのコントローラー

		//初期化処理　（コントローラーと文字列を設定、ボタンよりサーバに課金情報を送信する関数を登録
		public void Init (PowerShopSceneController controller, List<PowerItemVO> vos, PowerItemVO vo, int age_type)
		{
			_controller = controller;

			//残り購入可能回数 [購入最大回数] - [購入回数]
			var result = vo.buy_count_limit - vo.buy_count;

			GetComponent<Jalriren.UI.WWWTexture>().setTexture(vo.banner_img_path);//バナーに表示される画像
			buyCountGO.text = result.ToString();//回数設定
			campaignGO.SetActive (vo.is_campaign);
			//残り有効期限日
			limitTimeGO.text = vo.limit_time;


			//ボタンに神力ポイント購入処理の登録
			GetComponent<Button> ().onClick.RemoveAllListeners ();
			GetComponent<Button> ().onClick.AddListener (() => {
				OnClick (vos, vo, age_type);
			});

			//長期アイテムで購入可能回数が残っていない場合は、ボタンを押せないようにする。
			if (vo.kind == 2 && result <= 0) {
				DisableButton ();
			}
		}

		//ボタン押下後に処理
		private void OnClick (List<PowerItemVO> vos, PowerItemVO vo, int age_type)
		{
			// 課金時間分待つなどの処理を入れた時にボタンを選択不可にしています
			if (_controller != null) {
				_controller.DisableAllButtons ();
			}
			
			App.proxy.paymentShopProxy.PreparePayment (vo.code, age_type, (json) => {
				OnPreparePayment (json, vos, vo);
			});
		}

		public void EnableButton ()
		{
			this.GetComponent<Button> ().interactable = true;
			// Keeps the text color and changes only its alpha: 1.0 when enabled and 0.5 when
			// disabled, so the count shows the state.
			buyCountGO.color = new Color(buyCountGO.color.r, buyCountGO.color.g, buyCountGO.color.b, 1.0f);
		}

		public void DisableButton ()
		{
			this.GetComponent<Button> ().interactable = false;
			buyCountGO.color = new Color(buyCountGO.color.r, buyCountGO.color.g, buyCountGO.color.b, 0.5f);
		}


		//課金オブジェクトを押下時の店舗リストにサーバに情報を送る
		private void OnPreparePayment(JsonData json, List<PowerItemVO> vos, PowerItemVO vo) {
			if (json.Keys.Contains ("status")) {
				//ステータスチェック
				int status = (int) json["status"];
				if (status == 0) {//OK
					StartPayment (vos, vo);//次に進む									
				}
				else if (status == 1) {//エラー
					// Status 1 is the age refusal; closing this window returns to the shop menu.
					var confirm = ConfirmWindow.Build("エラー", "年齢制限のため、このアイテムを購入できません。", ShopMenuSceneController.Load);
					WindowManager.OpenWithModal(confirm);

				} else {
					Debug.logger.LogError ("PowerItem", "status is error: " + status);
					var confirm = ConfirmWindow.Build("エラー", "サーバからの応答が正しくありません。運営サポートに問い合わせてください。");
					WindowManager.OpenWithModal(confirm);
				}
			} else {
				Debug.logger.LogError ("PowerItem", "preparePayment result is error ");
				var confirm = ConfirmWindow.Build("エラー", "サーバからの応答が正しくありません。運営サポートに問い合わせてください。");
				WindowManager.OpenWithModal(confirm);
			}
		}

		//決済開始
		private void StartPayment (List<PowerItemVO> vos, PowerItemVO vo)
		{
			//Androidの場合だけ
			StartPaymentForAndroid (vos, vo);
		}

		private void StartPaymentForAndroid(List<PowerItemVO> vos, PowerItemVO vo) {
			//AndroidのInApp課金始める
			Debug.logger.Log ("課金開始 name:" + vo.name + " productID:" + vo.android_product_id);
			SceneLoader.Instance.ShowHTTPConnectionModal ("通信中", true);
			//androidの決済処理を開始 playerIdは決済でユーザーを特定するために使用
			Prime31.GoogleIAB.purchaseProduct (vo.android_product_id, App.core.playerVO.id.ToString());

		}
	}
}
