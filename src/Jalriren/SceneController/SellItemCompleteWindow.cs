/*
 * Shows the result of a finished sale (the sold item, the quantity and the total price) and runs a
 * caller-supplied action when the close button is pressed. Initialize must run before the window
 * is shown, because it looks up its child objects by name and fills them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;

namespace Jalriren.SceneController {
    /// <summary>
    /// 売却完了ウィンドウ
    /// </summary>
    public class SellItemCompleteWindow : WindowBase {

        private Action _callBack;

        public void Initialize(ItemVO itemVO, int sellNum, Action callBack) {

            // FindDeep searches by object name, so the prefab must contain children with these
            // names.
            var tmpItemInfo = transform.FindDeep("ItemInfo")
                                       .GetComponent<ItemInfoGameObject>();
            tmpItemInfo.SetData(itemVO);

            var tmpDescriptionText = transform.FindDeep("DescriptionText")
                                              .GetComponent<Text>();
            tmpDescriptionText.text = "下記アイテムを" + sellNum.ToString() +
                                      "個売却しました。";

            var tmpTotalSellPriceText = transform.FindDeep("TotalSellPrice")
                                                .FindDeep("TotalSellPriceValue")
                                                .GetComponent<Text>();
            // The total is recomputed here as quantity times unit price, e.g. 4 × 150 = 600, the
            // same formula the confirm scene uses for its total.
            tmpTotalSellPriceText.text = (sellNum * itemVO.sell_price).ToString();

            _callBack = callBack;
        }

        public void OnClickCloseButton() {
            // The callback may be null, and it runs before the close animation starts.
            if (_callBack != null) {
                _callBack();
            }

            AnimationClose();
        }

        protected override void Dispose() {
            base.Dispose();
            GameObject.Destroy(gameObject);
        }
    }
}
