/*
 * Sends the receipt of a finished Google Play purchase to the server and acts on the returned
 * status. AfterPayment shows a connection modal and sends the product id, receipt, transaction id
 * and the version from the required VersionChecker. It then branches on the status. Success and
 * final error codes consume the product. Codes meaning the receipt is not yet confirmed prompt the
 * player and resend without consuming. Transport failures are retried through a yes/no prompt and
 * counted in retryCount, which only ResetRetryCount clears; each resend calls AfterPayment again
 * with the same arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.Core;
using Jalriren.SceneController;
using LitJson;

[RequireComponent(typeof(VersionChecker))]
public class PaymentChecker : MonoBehaviour
{
	/// <summary>
	/// 正常
	/// </summary>
	private const int STATUS_RESIST = 0;
	/// <summary>
	/// 期間が過ぎている
	/// </summary>
	private const int STATUS_LIMIT_PRICE_ERROR = 1;
	/// <summary>
	/// OSが種類誤り
	/// </summary>
	private const int STATUS_OS_TYPE_DIFFERENCE = 2;
	/// <summary>
	/// OSタイプ誤り
	/// </summary>
	private const int STATUS_OS_TYPE_ERROR = 3;
	/// <summary>
	/// 商品マスタ確認失敗(各ストアとの照合失敗)
	/// </summary>
	private const int STATUS_SHOP_MASTER_CHECK_ERROR = 4;
	/// <summary>
	/// 商品マスタ確認OK
	/// </summary>
	private const int STATUS_SHOP_MASTER_CHECK_SUCCESS = 5;
	/// <summary>
	/// レシート確認のサーバ側に失敗
	/// </summary>
	private const int STATUS_RECIPT_SERVER_ERROR = 6;
	/// <summary>
	/// レシート確認失敗
	/// </summary>
	private const int STATUS_RECIEPT_FAILED = 7;
	/// <summary>
	/// レシート確認OK
	/// </summary>
	private const int STATUS_RECEIPT_SUCCESS = 8;
	/// <summary>
	/// 加算失敗
	/// </summary>
	private const int STATUS_ADD_POINT_ERROR = 9;
	/// <summary>
	/// 完了
	/// </summary>
	private const int STATUS_COMPLETE = 10;
	
	/// <summary>
	/// 最大リトライ回数
	/// </summary>
	private const int MAX_RETRY_COUNT = 3;
	/// <summary>
	/// Counts transport failures across resends. A successful response does not reset it; only
	/// ResetRetryCount does.
	/// </summary>
	private int retryCount;

	/// <summary>
	/// リトライ回数のリセット
	/// </summary>
	public void ResetRetryCount()
	{
		retryCount = 0;
	}
	
	/// <summary>
	/// 決済完了後のレシート確認処理
	/// </summary>
	/// <param name="vos">Vos.</param>
	/// <param name="productID">Product I.</param>
	/// <param name="receipt">Receipt.</param>
	/// <param name="transactionID">Transaction I.</param>
	public void AfterPayment(List<PowerItemVO> vos, string productID, string receipt, string transactionID)
	{
		SceneLoader.Instance.ShowHTTPConnectionModal ("レシートを送信中", true);//処理中
		string version = GetComponent<VersionChecker> ().GetVersion ();
		App.proxy.paymentShopProxy.AfterPayment (productID, receipt, transactionID, version, json => {
			Debug.logger.Log ("response success result:" + json.ToJson ());
			if (json.Keys.Contains ("status")) {
				int status = (int) json["status"];
				switch (status) {
				case STATUS_COMPLETE: 
					Complete(productID, transactionID);
					// Price stays 0 if no item matches. The conversion event is sent only when an
					// item is found by its Android product id.
					int price = 0;
					PowerItemVO vo = vos.Where (vok => {
						return vok.android_product_id == productID;
					}).FirstOrDefault();
					if (vo != null) 
					{
						price = vo.price;
						AppsFlyerConversionData.PurchaseConversionData (price);
					}
					//完了
					Confirm ("課金完了", "購入が完了しました。", () => {
						SceneLoader.Instance.HideHTTPConnectionModal ();
						App.proxy.playerProxy.LoadSelf (ShopMenuSceneController.Load);
					});
					break;

				// These codes are final: the product is consumed, the code is shown (for example,
				// status 7 shows code 7), and the player returns to the shop menu.
				case STATUS_LIMIT_PRICE_ERROR://1
				case STATUS_OS_TYPE_DIFFERENCE://2
				case STATUS_OS_TYPE_ERROR://3
					//エラーで消耗をする商品
				case STATUS_SHOP_MASTER_CHECK_ERROR://4
				case STATUS_RECIEPT_FAILED://7
				case STATUS_ADD_POINT_ERROR://9
					Complete(productID, transactionID);
					Confirm ("エラー", "購入に失敗しました。\nエラーコード:" + status, () => {
						SceneLoader.Instance.HideHTTPConnectionModal ();
						App.proxy.playerProxy.LoadSelf (ShopMenuSceneController.Load);
					});
					break;
				case STATUS_RESIST://0
					//レシートが確認されていないのでリトライをさせます。
				case STATUS_SHOP_MASTER_CHECK_SUCCESS://5
				case STATUS_RECIPT_SERVER_ERROR://6
				case STATUS_RECEIPT_SUCCESS://8
					//レシートの確認が完了するまでは消耗しない
					Confirm ("エラー", "購入に失敗したため、再度送信します。\nエラーコード:" + status, () => {
						AfterPayment (vos, productID, receipt, transactionID);
					});
					break;
				// Unknown codes, like a response with no status key, are logged and consumed with
				// no dialog.
				default:
					Debug.logger.LogError ("AfterPayment", "unknown status:" + status);
					Complete(productID, transactionID);
					break;
				}
			} else {
				Debug.logger.LogError ("AfterPayment", "json parse error not found status");
				Complete(productID, transactionID);
			}
		}, www => {
			Debug.logger.LogWarning ("AfterPayment", "response error");
			SceneLoader.Instance.HideHTTPConnectionModal ();
			//レスポンスエラーの判定(ネットワークエラーであれば再送)
			if (Application.internetReachability != NetworkReachability.NotReachable) {//通信可能
				retryCount++;
				// retryCount is incremented first, so failures 1 to 3 offer a resend and the
				// fourth ends with the restart message.
				if (retryCount <= MAX_RETRY_COUNT) {//規定回数になるまでリトライ
					YesNoConfirm ("送信エラー", "エラーが発生しました。\nもう一度、サーバにレシートを送信しますか？", () => {
						AfterPayment (vos, productID, receipt, transactionID);
					});
				} else {//それでもダメなら仕方なく抜ける
					Confirm ("送信エラー", "エラーが発生しました。アプリの再起動後に、再度、神力を購入する画面に移動してください。");
				}
			} else {
				Confirm ("接続エラー", "ネットワーク接続エラーが発生しました。アプリの再起動後に、再度、神力を購入する画面に移動してください。");
			}
		});
	}

	private void YesNoConfirm (string title, string message, Action yesAction)
	{
		// The no choice passes no action, so it only closes the window and nothing is resent.
		WindowManager.OpenWithModal (YesNoWindow.Build(title, message, yesAction, null, "はい", "いいえ", true), true);
	}

	private void Confirm (string title, string message, Action onConfirm = null)
	{
		WindowManager.OpenWithModal (ConfirmWindow.Build(title, message, onConfirm, "閉じる"), true);
	}

	private void Complete(string productIdentifier, string transactionIdentifier)
	{
		// Consumes by product id, which lets Google Play sell the same product again.
		Prime31.GoogleIAB.consumeProduct(productIdentifier);
	}
}
