/*
 * Asks to confirm spending power to raise the friend limit. Initialize fills the cost, balance and
 * old-to-new limit texts, shows the shortage notice and disables the expand button when the cost
 * exceeds the balance, and stores the callback. Expanding buys the shop item, then closes, hands
 * the returned shop VO to the callback and opens a notice; Dispose clears the callback and
 * destroys the window.
 */
using Jalriren.Core;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Result
{
    public class FriendExpandConfirmWindow : Jalriren.SceneController.WindowBase
    {
        [SerializeField] Text _requirePowerText;
        [SerializeField] Text _havePowerText;
        [SerializeField] Text _maxFriendText;
        [SerializeField] ColorOutlinedTextButton _expandButton;
        [SerializeField] GameObject _lackPointGO;

        private System.Action<Jalriren.VO.PaymentShopVO> _onExpandFriend = null;

        public void Initialize(int requirePower, int havePower, int currentMaxFriend, System.Action<Jalriren.VO.PaymentShopVO> onExpandFriend)
        {
            _requirePowerText.text = requirePower.ToString();
            _havePowerText.text = havePower.ToString();
            // The new limit adds the per-item increase from game info; a limit of 50 with an
            // increase of 5 shows 50→55.
            _maxFriendText.text = currentMaxFriend + "→" + (currentMaxFriend + App.core.gameInfoVO.increase_friend_max_num_by_item);

            // Equal cost and balance still allow the purchase.
            if (requirePower > havePower)
            {
                _lackPointGO.SetActive(true);
                _expandButton.interactable = false;
            }
            else
            {
                _lackPointGO.SetActive(false);
                _expandButton.interactable = true;
            }

            _onExpandFriend = onExpandFriend;
        }

        public void OnClickExpandButton()
        {
            // Closing, the callback and the notice all happen inside the purchase callback, so
            // nothing changes until the purchase reports back.
            App.proxy.paymentShopProxy.Buy(
                App.core.gameInfoVO.increase_friend_max_num_shop_code, 3, 1, 
                (paymentShopVO) => {
                    this.AnimationClose();
                    // Invoked without a null check, so Initialize must have stored a callback
                    // before this button is pressed.
                    _onExpandFriend.Invoke(paymentShopVO);
                    Jalriren.SceneController.WindowManager.OpenWithModal(Jalriren.SceneController.ConfirmWindow.Build("確認", "フレンド枠の上限が増えました", null,"閉じる"), true);
                },
                null
            );
        }

        public void OnClickCloseButton()
        {
            this.AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            _onExpandFriend = null;
            Destroy(gameObject);
        }
    }
}
