/*
 * Runs the shop menu scene. Load opens the scene asynchronously and calls Initialize, which shows
 * the banner of the first open payment campaign or hides it. The power buttons open
 * PowerConfirmSceneController with a kind constant. The other buttons build PowerYesNoDialog
 * confirmations whose yes-action sends a purchase through the proxies and shows a ConfirmWindow on
 * success. The campaign chosen in Initialize is kept in a field that the banner click reads.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;

namespace Jalriren.SceneController
{
	/// <summary>
	/// 決済アプリケーション最初の確認
	/// </summary>
	public class ShopMenuSceneController : SceneControllerBase
	{
		/// <summary>
		/// Passed to PowerConfirmSceneController.Load to tell the single power purchase from the
		/// set purchase.
		/// </summary>
		public const int KIND_POWER = 1;
		public const int KIND_POWER_SET = 2;
		public override string sceneName
		{
			get
			{
				return "ShopMenu";
			}
		}
		public override string explainText
		{
			get
			{
				return string.Empty;
			}
		}
		
		[SerializeField]
		private GameObject _paymentCampaignBannerGO = null;
		
		public GameObject yesNoDialogPrefab;
		public GameObject confirmDialog;
		
		private PaymentCampaignVO _openPaymentCampaignVO;
		
		
		/// <summary>
		/// 画面を生成する
		/// </summary>
		public static void Load()
		{
			SceneLoader.Instance.LoadSceneAsync("ShopMenu",
				(c) =>
				{
					var controller = c as ShopMenuSceneController;

					// Initialize runs only after the scene has loaded and its controller exists.
					controller.Initialize();
				});
		}
		
		public void Initialize()
		{
			setpaymentCampaign();
		}
		
		/// <summary>
		/// キャンペーン情報の設定
		/// </summary>
		private void setpaymentCampaign()
		{
			// With a null list the banner keeps its scene default and _openPaymentCampaignVO is
			// left unchanged.
			if (App.core.PaymentCampaignVOList == null)
			{
				return;
			}

			List<PaymentCampaignVO> OpenPaymentCampaignVOList = App.core.PaymentCampaignVOList.Where(vo => vo.IsOpen).ToList();
			
			if(OpenPaymentCampaignVOList.Count > 0)
			{
				// Only the first open campaign in list order is shown; for example, [closed A,
				// open B, open C] shows B.
				_openPaymentCampaignVO = OpenPaymentCampaignVOList[0];
				
				_paymentCampaignBannerGO.GetComponent<WWWTexture>().setTexture(_openPaymentCampaignVO.banner_path);
				
				_paymentCampaignBannerGO.SetActive(true);
				
			}else
			{
				// Cleared together with hiding the banner, so no earlier campaign stays selected.
				_openPaymentCampaignVO = null;
				_paymentCampaignBannerGO.SetActive(false);				
			}
			
		}
		
		
		/// <summary>
		/// 神力購入ボタンイベント
		/// </summary>
		public void OnClickBuyPowerButton()
		{
			PowerConfirmSceneController.Load(KIND_POWER);
		}

		/// <summary>
		/// 神力セット購入ボタンイベント
		/// </summary>
		public void OnClickBuyPowerSetButton()
		{
			PowerConfirmSceneController.Load(KIND_POWER_SET);
		}
		
		public void OnClickRecoverPointButton()
		{
			// The {0} placeholder is filled with 100 as the displayed cost; BuyRecoverAP is the
			// yes-action and null the no-action.
			var dialog = Scenes.ShopMenu.PowerYesNoDialog.Build(yesNoDialogPrefab, "行動力回復", 
				string.Format("{0}神力を消費して現在の最大行動力分\nだけ行動力を回復します。\n\n行動力を回復しますか？"
			    , 100), 
				BuyRecoverAP, 
				null
				);
			
			WindowManager.OpenWithModal(dialog, true);
		}
		
		public void OnClickExpandCharaMaxButton()
		{
			// Also passes the current unit count, the player's maximum and the increase step, read
			// when the button is clicked.
			var dialog = Scenes.ShopMenu.PowerYesNoDialog.Build(yesNoDialogPrefab, "式姫の最大所持数の拡張", 
				string.Format("{0}神力を消費して\n式姫の最大所持数を" + App.core.gameInfoVO.increase_unit_max_num_by_item + "つ拡張させることができます。\n\n式姫の最大所持数を拡張しますか？"
			    , 80),
				BuyExpandCharaMaxItem, 
				null,
				App.core.unitVOs.Count,
				App.core.playerVO.unit_max_num,
				App.core.gameInfoVO.increase_unit_max_num_by_item,
				false
			    );
			
			WindowManager.OpenWithModal(dialog, true);			
		}
		
		public void OnClickExpandFriendMaxButton()
		{
			// The friend list is fetched first because the dialog needs the current friend count;
			// the dialog opens only in the success callback.
			App.proxy.friendProxy.FriendList((friendVOList) => {
				var dialog = Scenes.ShopMenu.PowerYesNoDialog.Build(yesNoDialogPrefab, "フレンドの最大数の拡張", 
					string.Format("{0}神力を消費して\nフレンドの最大数を" + App.core.gameInfoVO.increase_friend_max_num_by_item + "つ拡張させることができます。\n\nフレンドの最大数を拡張しますか？"
				    , 80),
					BuyExpandFriendMaxItem, 
					null,
					friendVOList.Count,
					App.core.playerVO.friend_max_num,
					App.core.gameInfoVO.increase_friend_max_num_by_item,
					true
				    );
				
				WindowManager.OpenWithModal(dialog, true);	
			}, null);
		}
		
		private void BuyExpandFriendMaxItem()
		{
			// The shop code comes from gameInfoVO and the success callback shows the confirmation;
			// the failure callback is null.
			App.proxy.paymentShopProxy.Buy(
				App.core.gameInfoVO.increase_friend_max_num_shop_code,
				3,
				1,
				(paymentShopVO) => {
					WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "フレンド枠の上限が\n+" + App.core.gameInfoVO.increase_friend_max_num_by_item + "増えました", null), true);
				},
				null
				);	
		}
		
		private void BuyExpandCharaMaxItem()
		{
			App.proxy.paymentShopProxy.Buy(
				App.core.gameInfoVO.increase_unit_max_num_shop_code,
				3,
				1,
				(paymentShopVO) => {
					WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "式姫の最大所持数が\n+" + App.core.gameInfoVO.increase_unit_max_num_by_item + " 増えました", null), true);
				},
				null
				);	
		}
		
		public void OnClickCampaignBanner()
		{
			// Requires _openPaymentCampaignVO to have been set by setpaymentCampaign; the URL is
			// siteHost followed by the campaign's information_url.
			App.webView.Show(ServerConfig.Instance.siteHost + _openPaymentCampaignVO.information_url, "キャンペーン", false);
		}
		
		private void BuyRecoverAP()
		{
			// BuyAP is sent only after the Polling callback. The message then reads max_ap as the
			// amount restored.
			App.proxy.playerProxy.Polling(() => {
                // APを回復させる
				App.proxy.paymentShopProxy.BuyAP(
					() => {
						WindowManager.OpenWithModal(ConfirmWindow.Build("確認", string.Format("神力を消費して\n行動力を{0}回復しました", App.core.playerVO.max_ap), null), true);
					},
					null
					);
			}, true);
		}
	}
}
