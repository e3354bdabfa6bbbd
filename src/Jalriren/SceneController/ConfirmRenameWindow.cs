/*
 * Shows a confirmation window for randomly renaming a unit. Initialize shows the cost, the
 * player's current points and a message built from the unit's job name and name, and disables the
 * yes button when points fall short of the cost. Choosing yes starts the close animation and then
 * runs the stored callback, while the close button only animates closing. Dispose destroys the
 * window's GameObject after the base cleanup.
 */
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.VO;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class ConfirmRenameWindow : WindowBase
    {
        [SerializeField]
        private Text _havePowerNumText;

        [SerializeField]
        private Text _usePowerNumText;

        [SerializeField]
        private Text _explainText;

        [SerializeField]
        private GameObject _lackPowerTextGO;

        [SerializeField]
        private ColorOutlinedTextButton _yesButton;

        private Action _onClickYesCallback;

        public void Initialize(UnitVO unitVO, Action onClickYesCallback)
        {
            _onClickYesCallback = onClickYesCallback;

            _usePowerNumText.text = App.core.gameInfoVO.change_name_power.ToString();
            _havePowerNumText.text = App.core.playerVO.point.ToString();
            _explainText.text =
                App.core.gameInfoVO.change_name_power.ToString() + "神力を消費して" +
                unitVO.job_name + "の名前「<color=#A5E94BFF>" + unitVO.name + "</color>」をランダムに変更します。よろしいですか？";

            // Equal amounts count as enough: 10 points against a cost of 10 keeps the yes button
            // active and the shortage text hidden.
            var isEnoughPoint = App.core.playerVO.point >= App.core.gameInfoVO.change_name_power;
            _lackPowerTextGO.SetActive(!isEnoughPoint);
            _yesButton.interactable = isEnoughPoint;
        }

        public void OnClickYesButton()
        {
            AnimationClose();

            if(_onClickYesCallback != null)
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

            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
