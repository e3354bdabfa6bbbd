/*
 * Lets the player choose how many of one item to discard, confirm it, and send the discard
 * request. _selectedNum holds the chosen count. Its text label is bound to it, and a per-frame
 * observer enables plus and minus so the count stays between 0 and the owned number. Confirming
 * opens a yes/no dialog whose yes branch calls Dump. The proxy call then runs DumpedCallback,
 * which notifies the caller, shows a result dialog and closes this window.
 */
using System;
using Jalriren.UI;
using Jalriren.Core;
using UniRx;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace Jalriren.SceneController
{
    public class ItemDumpWindow : ItemDetailWindowBase
    {
        [SerializeField]
        private ItemIcon _itemIcon;
        [SerializeField]
        private Text _itemNameText;
        [SerializeField]
        private Text _itemHaveNumText;
        [SerializeField]
        private Text _inputDumpNumText;
        [SerializeField]
        private ColorOutlinedTextButton _dumpButton;
        [SerializeField]
        private ColorOutlinedTextButton _plusButton;
        [SerializeField]
        private ColorOutlinedTextButton _minusButton;

        private Action _onDumpItem;

        /// <summary>
        /// Starts at 1. Initialize sets it to 1 again, so each opening begins from one item.
        /// </summary>
        private ReactiveProperty<int> _selectedNum = new ReactiveProperty<int>(1);

        public void Initialize(ItemVO itemVO, Action onDumpItem)
        {
            _itemVO = itemVO;

            _itemNameText.text   = itemVO.name;
            _itemHaveNumText.text = itemVO.num.ToString();

            _itemIcon.SetItemIcon(itemVO);

            _onDumpItem = onDumpItem;
            // The number label follows every later change of _selectedNum.
            _selectedNum.SubscribeToText(_inputDumpNumText);
            // ObserveEveryValueChanged checks the value every frame. With num 3, plus turns off at
            // 3 and minus turns off at 0, so the buttons keep the count in 0..3.
            transform.ObserveEveryValueChanged(_ => _selectedNum.Value).Subscribe(
                a =>
                {
                    _plusButton.interactable = (a < itemVO.num);
                    _minusButton.interactable = (a > 0);

                });
            _selectedNum.Value = 1;
        }

        public void OnClickPlusButton()
        {
            _selectedNum.Value += 1;
        }

        public void OnClickMinusButton()
        {
            _selectedNum.Value -= 1;
        }

        public void OnClickDumpButton()
        {
            WindowManager.OpenWithModal(YesNoWindow.Build(
                "確認",
                $"{_itemVO.name}を{_selectedNum.Value}個捨てます\nよろしいですか？",
                Dump,
                null,
                "はい",
                "いいえ"), true);
        }

        /// <summary>
        /// Important items and bag items are discarded through different inventory calls. Both take
        /// the item code, the chosen count and the same completion callback.
        /// </summary>
        private void Dump()
        {
            if (_itemVO.important_item)
            {
                App.proxy.inventoryProxy.TrashImportantItems(_itemVO.code, _selectedNum.Value, DumpedCallback);
            }
            else
            {
                App.proxy.inventoryProxy.TrashItemsInBag(_itemVO.code, _selectedNum.Value, DumpedCallback);
            }
        }

        private void DumpedCallback()
        {
            // The caller is told first so it can refresh its lists. The result dialog then reads
            // the item name and count while this window still holds them, and only then does the
            // window close.
            _onDumpItem();
            OpenDumpedWindow();
            OnClickCloseButton();
        }

        private void OpenDumpedWindow()
        {
            WindowManager.OpenWithModal(ConfirmWindow.Build(
                "確認",
                $"{_itemVO.name}を{_selectedNum.Value}個捨てました",
                null,
                "閉じる"), true);
        }

        protected override void Dispose()
        {
            // Dropping the callback ensures a disposed window can no longer reach the scene that
            // opened it.
            _onDumpItem = null;
            base.Dispose();
        }
    }
}
