/*
 * A StoreKit-side holder that stores the chosen Apple product id and the power item list set by
 * callers, and logs when it starts.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;

namespace Prime31 {
  public class AppStoreKitEventListener : MonoBehaviour {
    private string _purchaseProductID;
    private List<Jalriren.VO.PowerItemVO>       _powerItemVOList;

    void Start() {
      Debug.Log("AppStoreKitEventListener.Start");
    }

    public void SetPurchaseProduct(string apple_product_id) {
      _purchaseProductID = apple_product_id;
    }

    public void SetPowerItemVOList(List<Jalriren.VO.PowerItemVO> vos) {
      _powerItemVOList = vos;
    }
  }
}
