/*
 * Shows a confirmation window for a super compose that displays the player's point balance next to
 * the power cost, enables the yes button only when the balance covers the cost, and runs a
 * caller-supplied callback when the player confirms.
 */
using UnityEngine;
using System;
using Jalriren.Core;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class ConfirmSuperComposeWindow : WindowBase
    {
        [SerializeField] private Text _havePowerNumText;
        [SerializeField] private Text _usePowerNumText;
        [SerializeField] private GameObject _lackPowerTextGO;
        [SerializeField] private UI.ColorOutlinedTextButton _yesButton;

        private Action _onClickYesCallback;

        public void Initialize(Action onClickYesCallback)
        {
            _onClickYesCallback = onClickYesCallback;
            _usePowerNumText.text = App.core.gameInfoVO.super_compose_power.ToString();
            _havePowerNumText.text = App.core.playerVO.point.ToString();
            // Equal values count as enough, so a point balance of 50 against a cost of 50 enables
            // the button and hides the shortage message.
            bool isUseOver = App.core.playerVO.point >= App.core.gameInfoVO.super_compose_power;
            _lackPowerTextGO.SetActive(!isUseOver);
            _yesButton.interactable = isUseOver;
        }

        public void OnClickYesButton()
        {
            // The close animation starts before the callback runs, so the callback runs while this
            // window is closing.
            AnimationClose();
            if (_onClickYesCallback != null)
            {
                _onClickYesCallback();
            }
        }

        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            // Destroying the GameObject after base cleanup means a closed window cannot be reused,
            // so each confirmation needs a new instance.
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
