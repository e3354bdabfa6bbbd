/*
 * Lists the items that can be sold, sending a tap to the sell confirm scene and a long press to a
 * detail window. List building comes from the base class. This subclass supplies the scene name,
 * the return target, the two item callbacks and the filter that decides which items appear.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.SceneController {
    /// <summary>
    /// 売却アイテム一覧シーン
    /// </summary>
    public class SellItemListSceneController : ItemListSceneControllerBase {

        [SerializeField]
        private GameObject _itemDetailWindowBasePrefab;

        public override string sceneName {
            get {
                return "SellItemList";
            }
        }

        public override string explainText {
            get {
                return string.Empty;
            }
        }

        protected override void Awake() {
            base.Awake();

            onReturnButtonClickDefault = () =>
            {
                SceneLoader.Instance.LoadSceneAsync("ItemMenu");
            };
        }

        protected override void OnClickListItemCallback(ItemVO itemVO, int index) {
            // The tapped item is handed to the confirm scene by calling Initialize on the
            // controller passed to the load callback, so that scene knows which item to sell.
            SceneLoader.Instance.LoadSceneAsync(
                                    "SellItemConfirm",
                                    (SceneControllerBase controller) =>
            {
                SellItemConfirmSceneController tmpController =
                        controller as SellItemConfirmSceneController;
                tmpController.Initialize(itemVO);
            });
        }


        protected override void OnLongTapListItemCallback(ItemVO itemVO, int index) {
            // A new window is instantiated from the prefab for each long press and opened modally.
            var tmpItemDetailWindow = GameObject.Instantiate(_itemDetailWindowBasePrefab)
                    .GetComponent<ItemDetailWindowBase>();
            tmpItemDetailWindow.SetData(itemVO);
            WindowManager.OpenWithModal(tmpItemDetailWindow, true);
        }

        protected override IEnumerable<ItemVO> GetDefaultFilter(
            IEnumerable<ItemVO> currentFilter) {
            // Only items with a positive sell_price that are not flagged is_exclusion_from_list
            // are listed, so an item with sell_price 0 never shows here.
            return currentFilter.Where(itemVO => itemVO.sell_price > 0 && !itemVO.is_exclusion_from_list);
        }
        }
}
