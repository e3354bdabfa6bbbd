/*
 * Concrete owned-items list scene. It gives the base list controller its scene name, a return
 * action to the item menu, and the tap handling. A tap or long tap on a row opens a modal detail
 * window. Items of type 190 get a separate skill-item window. All others get ItemDetailWindow,
 * which also receives UpdateScrollViews so it can refresh the tab lists. Load is the static entry
 * that other windows and commands use to come back to this scene.
 */
using Jalriren.Core;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;
using Scenes.ItemMenu;
using Scenes.ItemMenu.ItemsList;
using Jalriren.VO;

namespace Jalriren.SceneController {
    /// <summary>
    /// 所持しているアイテム一覧
    /// </summary>
    public class ItemListSceneController : ItemListSceneControllerBase{
        public override string sceneName {
            // Matches the scene name that Load passes to the scene loader.
            get { return "ItemList"; }
        }

        public override string explainText {
            get { return string.Empty; }
        }

        [SerializeField]
        private GameObject _itemDetailWindowPrefab;

        [SerializeField]
        private GameObject _skillItemDetailWindowPrefab;

        public static void Load() {
            // Static so that windows and commands can pass it as a plain Action back-button
            // callback.
            SceneLoader.Instance.LoadSceneAsync ("ItemList");
        }

        protected override void Awake() {
            base.Awake();
            // Returning from the list always goes back to the item menu scene.
            onReturnButtonClickDefault = () => {
                SceneLoader.Instance.LoadSceneAsync("ItemMenu");
            };
        }

        protected override void OnClickListItemCallback(ItemVO itemVO, int index) {
            OpenDetailWindow(itemVO);
        }

        protected override void OnLongTapListItemCallback(ItemVO itemVO, int index) {
            // A long tap behaves the same as a tap.
            OpenDetailWindow(itemVO);
        }

        private void OpenDetailWindow(ItemVO itemVO)
        {
            // A null item opens nothing.
            if (itemVO == null) { return; }
            
            // スキルの書はItemDetailWindowとはまた違うレイアウトが必要なので、分ける
            if (itemVO.item_type == 190)
            {
                OpenSkillItemDetailWindow(itemVO);
                return;
            }

            OpenItemDetailWindow(itemVO);
        }
        
        private void OpenItemDetailWindow(ItemVO itemVO)
        {
            // Each call makes a new window from the prefab, and WindowManager shows it as a modal.
            ItemDetailWindow window = Instantiate(_itemDetailWindowPrefab).GetComponent<ItemDetailWindow>();
            window.Initialize(itemVO, UpdateScrollViews);
            WindowManager.OpenWithModal(window, true);
        }

        private void OpenSkillItemDetailWindow(ItemVO itemVO)
        {
            SkillItemDetailWindow window = Instantiate(_skillItemDetailWindowPrefab).GetComponent<SkillItemDetailWindow>();
            // The skill-item window gets no refresh callback, unlike the normal detail window.
            window.Initialize(itemVO);
            WindowManager.OpenWithModal(window, true);
        }
    }
}
