/*
 * Shows the details of a skill item and offers a use action. Initialize stores the item, fills the
 * SkillItemInfo panel and sets the buttons. The sell button is always disabled here, and the use
 * button follows the item's usable flag. Using an item that can target a unit opens the target
 * selection flow; any other item only logs an error.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using Scenes.ItemMenu.ItemsList;
using Scenes.ItemMenu;
using Scenes.ItemMenu.List.Window;

namespace Jalriren.SceneController {
    /// <summary>
    /// アイテムの詳細ウィンドウ
    /// </summary>
    public class SkillItemDetailWindow : WindowBase {

    	[SerializeField] private SkillItemInfo skillItemInfo;
    	[SerializeField] private ColorOutlinedTextButton _useButton;
        [SerializeField] private ColorOutlinedTextButton _sellButton;

        private ItemVO _itemVO;

        /// <summary>
        /// ItemVOをセットして初期化する
        /// </summary>
    	public void Initialize(ItemVO itemVO) {
    		_itemVO = itemVO;

            skillItemInfo.SetData(_itemVO);
            // The button states depend on _itemVO, so they are set only after it is stored.
            SetButtonsInteractable();
    	}

        private void SetButtonsInteractable() {
            _useButton.interactable = _itemVO.usable;
            _sellButton.interactable = false;
        }

        /// <summary>
        /// Useボタンのクリック
        /// </summary>
        public void OnClickUseButton() {

            // Only items flagged usable_to_unit go to target selection; this window's
            // AnimationClose and ItemListSceneController.Load are handed to that call.
            if (_itemVO.usable_to_unit) {
                ItemMenuCommand.Instance.LoadSelectTarget(
                    _itemVO, AnimationClose, ItemListSceneController.Load, true);
            } else {
                Debug.logger.LogError("Error", string.Concat(
                    "[SkillItemDetailWindow.OnClickUseButton] not usable to unit item code:",
                                             _itemVO.code, " name:", _itemVO.name));
            }
        }

        protected override void Dispose() {
    		base.Dispose();
    		GameObject.Destroy(gameObject);
    	}
    }
}
