using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Jalriren.Core;

namespace Prime31 {
  public partial class AppIABEventListener {
    /// <summary>
    /// A purchase still owned was never confirmed by the server (PaymentChecker consumes it only
    /// then), so the receipt of each owned power item is sent again, as right after a purchase.
    /// This is how a purchase cut off by an error is finished on the next visit.
    /// </summary>
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
      Debug.Log("queryInventorySucceededEvent: purchases " + purchases.Count + ", skus " + skus.Count);
      SceneLoader.Instance.HideHTTPConnectionModal();
      var paymentChecker = GetComponent<PaymentChecker>();
      foreach (var purchase in purchases.Where((p) => _powerItemVOList.Any((vo) => vo.android_product_id == p.productId))) {
        paymentChecker.ResetRetryCount();
        paymentChecker.AfterPayment(_powerItemVOList, purchase.productId, toReceiptParam(purchase).ToJson(), purchase.purchaseToken);
      }
    }
  }
}
