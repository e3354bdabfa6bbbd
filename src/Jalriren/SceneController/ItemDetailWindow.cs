/*
 * Shows the detail window for one owned item and routes its two actions. Initialize fills the
 * window and enables Use only for usable items and Sell only for items with a positive sell price.
 * Use goes one of two ways. Items usable on a unit go to the target-selection scene through
 * ItemMenuCommand. Other items go straight to the player-use confirmation scene. Sell goes to the
 * sale confirmation scene. Every route passes ItemListSceneController.Load as the back-button
 * action, so backing out of those scenes returns to the item list.
 */
using System;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.ItemMenu;
using UnityEngine;
using UnityEngine.Events;

namespace Jalriren.SceneController
{
    public class ItemDetailWindow : ItemDetailWindowBase
    {
        [SerializeField]
        private UI.ColorOutlinedTextButton _useButton;
        [SerializeField]
        private UI.ColorOutlinedTextButton _sellButton;
        [SerializeField]
        private GameObject _itemDumpWindowPrefab;

        private Action _updateScrollList;

        public void Initialize(ItemVO itemVO, Action updateScrollList)
        {
            // The buttons are set after SetData because SetButtonsInteractable reads _itemVO
            // rather than the argument.
            SetData(itemVO);
            SetButtonsInteractable();
            _updateScrollList = updateScrollList;
        }

        private void SetButtonsInteractable()
        {
            _useButton.interactable = _itemVO.usable;
            // A sell price of 0 disables selling, while 1 or more enables it.
            _sellButton.interactable = _itemVO.sell_price > 0;
        }

        public void OnClickUseButton()
        {
            // usable_to_unit decides whether the item needs a unit target before use.
            if (_itemVO.usable_to_unit)
            {
                SelectTarget();
            }
            else
            {
                ConfirmToUseItem();
            }
        }
        
        /// <summary>
        /// 使用アイテムの対象を選ぶシーンへ遷移
        /// </summary>
        private void SelectTarget()
        {
            ItemMenuCommand itComu = ItemMenuCommand.Instance;
            // AnimationClose is passed as the after-load action, so this window stays open until
            // the unit details have loaded, and only then closes before the scene change.
            itComu.LoadSelectTarget(_itemVO, AnimationClose, ItemListSceneController.Load);
        }
        
        /// <summary>
        /// アイテム使用の確認へ
        /// その後の遷移はItemListSceneControllerにて処理
        /// </summary>
        private void ConfirmToUseItem()
        {
            // Unlike SelectTarget, the window closes at once because no data is loaded before the
            // scene change.
            AnimationClose();
            ItemMenuCommand itComu = Scenes.ItemMenu.ItemMenuCommand.Instance;
            itComu.LoadConfirmUseItemToPlayer(_itemVO, ItemListSceneController.Load);
        }

        public void OnClickSellButton()
        {
            // The window closes before the sale confirmation scene loads, the same order as
            // ConfirmToUseItem.
            AnimationClose();
            ItemMenuCommand itComu = Scenes.ItemMenu.ItemMenuCommand.Instance;
            itComu.LoadConfirmSellItem(_itemVO, ItemListSceneController.Load);
        }
    }
}
