/*
 * Connects Google in-app billing events to the game. OnEnable subscribes one handler per
 * GoogleIABManager event, and OnDisable removes the same set. When billing is supported, the
 * inventory is queried for the Android product ids in the list given through SetPowerItemVOList,
 * so that list must be set before billing starts. A successful purchase is packed into a JSON
 * receipt and handed to the PaymentChecker on the same GameObject. Billing, query, purchase and
 * consume failures each hide the connection modal and show an error window that returns to the
 * main menu.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;

using LitJson;

namespace Prime31 {
  public partial class AppIABEventListener : MonoBehaviour {
    private List<Jalriren.VO.PowerItemVO>       _powerItemVOList;

    public void SetPowerItemVOList(List<Jalriren.VO.PowerItemVO> vos) {
      _powerItemVOList = vos;
    }

    void OnEnable() {
      // Listen to all events
      GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
      GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
      GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
      GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
      GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
      GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
      GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
      GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
      GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    /// <summary>
    /// Without this removal, the static manager events would keep calling into a disabled or
    /// destroyed listener.
    /// </summary>
    void OnDisable() {
      // Remove all event handlers
      GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
      GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
      GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
      GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
      GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
      GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
      GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
      GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
      GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    void billingSupportedEvent() {
      Debug.Log("billingSupportedEvent");
      // Queries one product id per power item, in list order. _powerItemVOList is read here, so it
      // has to be set first.
      GoogleIAB.queryInventory(_powerItemVOList.Select((vo) => vo.android_product_id).ToArray());
    }

    void billingNotSupportedEvent(string error) {
      Debug.Log("billingNotSupportedEvent: " + error);
      // The confirm window's close callback loads the main menu, leaving the purchase screen.
      ConfirmWindow window = ConfirmWindow.Build("エラー", "現在、神力を購入することができません。自宅に戻ります。", () => {  MainMenuSceneController.Load();  }, "閉じる");
      WindowManager.OpenWithModal(window, true);
      SceneLoader.Instance.HideHTTPConnectionModal();
    }

    void queryInventoryFailedEvent(string error) {
      Debug.Log("queryInventoryFailedEvent: " + error);
      SceneLoader.Instance.HideHTTPConnectionModal();

      ConfirmWindow window = ConfirmWindow.Build("エラー", "現在、神力を購入することができません。自宅に戻ります。", () => {  MainMenuSceneController.Load();  }, "閉じる");
      WindowManager.OpenWithModal(window, true);
    }

    /// <summary>
    /// Only logs; no verification step happens in this handler.
    /// </summary>
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature) {
      Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }

    void purchaseSucceededEvent(GooglePurchase purchase) {
      Debug.Log("purchaseSucceededEvent: " + purchase);
      SceneLoader.Instance.HideHTTPConnectionModal();
      var paymentChecker = GetComponent<PaymentChecker>();
      // Debug builds ask before sending the receipt and do not reset the retry count. Other builds
      // reset the count and send at once.
      if (Debug.isDebugBuild) {
        YesNoWindow window = YesNoWindow.Build("確認", "サーバにレシートを送信しますか？",
          () => {  paymentChecker.AfterPayment(_powerItemVOList, purchase.productId, toReceiptParam(purchase).ToJson(), purchase.purchaseToken); }, null,"はい", "いいえ");
        WindowManager.OpenWithModal(window, true);
      } else {
        paymentChecker.ResetRetryCount();
        paymentChecker.AfterPayment(_powerItemVOList, purchase.productId, toReceiptParam(purchase).ToJson(), purchase.purchaseToken);
      }
    }

    private JsonData toReceiptParam(GooglePurchase purchase) {
      JsonData data = new JsonData();
      data["packageName"] = purchase.packageName;
      data["orderId"] = purchase.orderId;
      data["productId"] = purchase.productId;
      data["developerPayload"] = purchase.developerPayload;
      data["type"] = purchase.type;
      data["purchaseTime"] = purchase.purchaseTime;
      // purchaseState is stored as its integer value, since JsonData holds primitive values.
      data["purchaseState"] = (int)purchase.purchaseState;
      data["purchaseToken"] = purchase.purchaseToken;
      // originalJson is sent along with the separately extracted fields.
      data["originalJson"] = purchase.originalJson;

      return data;
    }

    void purchaseFailedEvent(string error, int response) {
      Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
      SceneLoader.Instance.HideHTTPConnectionModal();
      ConfirmWindow window = ConfirmWindow.Build("エラー", "現在、神力を購入することができません。自宅に戻ります。", () => {  MainMenuSceneController.Load();  }, "閉じる");
      WindowManager.OpenWithModal(window, true);
    }


    void consumePurchaseSucceededEvent(GooglePurchase purchase) {
      // A successful consume is only logged.
      Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }

    void consumePurchaseFailedEvent(string error) {
      Debug.Log("consumePurchaseFailedEvent: " + error);
      SceneLoader.Instance.HideHTTPConnectionModal();
      ConfirmWindow window = ConfirmWindow.Build("エラー", "現在、神力を購入することができません。自宅に戻ります。", () => {  MainMenuSceneController.Load();  }, "閉じる");
      WindowManager.OpenWithModal(window, true);
    }
  }
}
