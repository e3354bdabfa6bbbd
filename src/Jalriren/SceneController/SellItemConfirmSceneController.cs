/*
 * Drives the scene where the player picks how many of one item to sell and confirms the sale. The
 * item arrives through Initialize. On each entry the quantity resets to 1, and the item panel,
 * owned count, total price and button states are refreshed. Quantity and total are
 * ReactiveProperty values bound to their Text fields, so each handler only writes values and then
 * re-evaluates which stepper buttons are usable. Selling goes through a yes/no dialog and then the
 * shop proxy; on success the completion window opens, and closing it returns to the sell list
 * scene.
 */
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Sound;

namespace Jalriren.SceneController {
    /// <summary>
    /// 売却を決定するシーン
    /// </summary>
    public class SellItemConfirmSceneController : SceneControllerBase {

        /// <summary>
        /// Must be set through Initialize before the scene is entered, because the onBeforeEnter
        /// handler and every button handler read it.
        /// </summary>
        private ItemVO _itemVO;

        [SerializeField]
        public GameObject _sellItemCompleteWindowPrefab;

        [SerializeField]
        private GameObject _itemInfoGO;

        [SerializeField]
        private GameObject _gainExpGO;

        [SerializeField]
        private Text _haveItemNumText;

        [SerializeField]
        private Text _currentSelectedNumText;

        [SerializeField]
        private Text _totalSellPriceText;

        [SerializeField]
        private ColorOutlinedTextButton _plusButton;

        [SerializeField]
        private ColorOutlinedTextButton _minusButton;

        [SerializeField]
        private ColorOutlinedTextButton _plus10Button;

        [SerializeField]
        private ColorOutlinedTextButton _minus10Button;

        private SEContainer _seContainer;

        /// <summary>
        /// The selected quantity stays between 1 and the item's owned count through the button
        /// states and the clamps in the ±10 handlers.
        /// </summary>
        private ReactiveProperty<int> _currentSelectedNum = new ReactiveProperty<int>(0);
        private ReactiveProperty<int> _totalSellPrice = new ReactiveProperty<int>(0);

        public override string sceneName {
            get {
                return "SellItemConfirm";
            }
        }

        public override string explainText {
            get {
                return string.Empty;
            }
        }

        protected override void Awake() {
            base.Awake();

            // The bindings are made once in Awake; after that, any assignment to Value updates the
            // text with no further calls.
            _currentSelectedNum.SubscribeToText(_currentSelectedNumText);
            _totalSellPrice.SubscribeToText(_totalSellPriceText);

            onBeforeEnter += () =>
            {
                // Each entry starts at quantity 1, so a previous selection is not carried over;
                // the item-dependent refreshes follow and need _itemVO.
                _currentSelectedNum.Value = 1;
                UpdateTotalSellPrice();
                UpdatePlusAndMinusButton();
                SetItemData();
                SetItemHaveNum();
            };

            onReturnButtonClickDefault = () =>
            {
                SceneLoader.Instance.LoadSceneAsync("SellItemList");
            };

            _seContainer = GetComponent<SEContainer>();
        }

        public void Initialize(ItemVO itemVO) {
            _itemVO = itemVO;
        }

        private void SetItemData() {
            _itemInfoGO.GetComponent<ItemInfoGameObject>().SetData(_itemVO);
            // The gain-exp object is shown only for items with a positive exp_value.
            _gainExpGO.SetActive(_itemVO.exp_value > 0);
        }

        private void SetItemHaveNum() {
            _haveItemNumText.text = _itemVO.num.ToString();
        }

        public void OnClickPlusButton() {
            // There is no clamp here because the plus button is disabled once the quantity reaches
            // the owned count, so the UI can't push the value past it.
            _currentSelectedNum.Value += 1;
            UpdateTotalSellPrice();
            UpdatePlusAndMinusButton();
        }

        public void OnClickMinusButton() {
            _currentSelectedNum.Value -= 1;
            UpdateTotalSellPrice();
            UpdatePlusAndMinusButton();
        }

        public void OnClickPlus10Button() {
            _currentSelectedNum.Value += 10;

            // Clamp to the owned count: with 15 owned and 8 selected, 8 + 10 = 18 becomes 15.
            if (_currentSelectedNum.Value > _itemVO.num) {
                _currentSelectedNum.Value = _itemVO.num;
            }

            UpdateTotalSellPrice();
            UpdatePlusAndMinusButton();
        }

        public void OnClickMinus10Button() {
            _currentSelectedNum.Value -= 10;

            // Clamp to the minimum of 1: from 7, 7 - 10 = -3 becomes 1.
            if (_currentSelectedNum.Value <= 0) {
                _currentSelectedNum.Value = 1;
            }

            UpdateTotalSellPrice();
            UpdatePlusAndMinusButton();
        }

        public void OnClickSellButton() {

            // Only the yes choice has an action, so choosing no closes the dialog without selling.
            var tmpYesNoWindow = YesNoWindow.Build("確認",
                                                    "アイテムを売却します\nよろしいですか？",
                                                    () => {
                                                        SellItem();
                                                    },
                                                    null,
                                                    "はい",
                                                    "いいえ",
                                                    true);
            WindowManager.OpenWithModal(tmpYesNoWindow, true);
        }

        private void SellItem() {
            // The quantity is read when the sale is sent and read again inside the success
            // callback for the completion window.
            App.proxy.shopProxy.Sell(7, _itemVO.code, _currentSelectedNum.Value,
                                     true, () =>
                                     {
                // Everything in this callback runs after the shop proxy reports success. The
                // completion window gets this controller's OnClickCloseButton, so closing it
                // reloads the sell list.
                _seContainer.PlaySE();

                var tmpSellItemCompleteWindow = GameObject.Instantiate(_sellItemCompleteWindowPrefab)
                        .GetComponent<SellItemCompleteWindow>();
                tmpSellItemCompleteWindow.Initialize(_itemVO, _currentSelectedNum.Value,
                                                     OnClickCloseButton);
                WindowManager.OpenWithModal(tmpSellItemCompleteWindow, true);
            });
        }

        public void OnClickCloseButton() {
            SceneLoader.Instance.LoadSceneAsync("SellItemList");
        }

        public void UpdateTotalSellPrice() {
            // For example, quantity 3 at sell_price 120 gives 360, which the binding shows in the
            // total text.
            _totalSellPrice.Value = _currentSelectedNum.Value * _itemVO.sell_price;
        }

        public void UpdatePlusAndMinusButton() {
            // Both increase buttons share one condition and both decrease buttons share another;
            // with 1 owned and 1 selected, all four are disabled.
            _plusButton.interactable = _itemVO.num > _currentSelectedNum.Value; // あと1回選択出来る
            _minusButton.interactable = 1 < _currentSelectedNum.Value; // あと1回選択解除出来る
            _plus10Button.interactable = _itemVO.num > _currentSelectedNum.Value;
            _minus10Button.interactable = 1 < _currentSelectedNum.Value;
        }

        protected override void OnQuitCompleteLocal() {
            this.Dispose();
        }

        public override void Dispose() {
            base.Dispose();
        }
    }
}
