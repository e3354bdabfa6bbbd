/*
 * Scene for the item menu hub. Each button opens one item-related scene. The equipment menu loads
 * only after the inventory proxy has loaded all equipment, while the sell, use and item lists load
 * directly.
 */
using Jalriren.Core;
using Jalriren.UI;
using Scenes.ItemMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
    public class ItemMenuSceneController : SceneControllerBase {
        public override string sceneName {
            get { return "ItemMenu"; }
        }

        public override string explainText {
            get { return string.Empty; }
        }

        public void OnClickEquipmentMenuButton()
        {
            // The scene change runs only from the success callback. The second callback is null,
            // so nothing happens here if loading fails.
            App.proxy.inventoryProxy.LoadAllEquipments(
                () => SceneLoader.Instance.LoadSceneAsync("EquipmentMenu"),
                null
            );
        }

        public void OnClickSellItemListButton()
        {
            SceneLoader.Instance.LoadSceneAsync("SellItemList");
        }

        public void OnClickUseItemListButton()
        {
            SceneLoader.Instance.LoadSceneAsync("UseItemList");
        }

        public void OnClickItemListButton()
        {
            // Uses the list scene's static Load so the scene name is defined in one place.
            ItemListSceneController.Load();
        }

        public void OnClickTreasureListButton()
        {
            Debug.logger.Log("TODO: implement");
        }
    }
}
