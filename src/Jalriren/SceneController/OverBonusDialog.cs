using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    /// <summary>
    /// Warns before a compose that some of the added status would go over the base job's caps and
    /// be lost; yes goes on with the compose.
    /// </summary>
    public class OverBonusDialog : WindowBase
    {
        [SerializeField] Button _yesButton;
        [SerializeField] Button _noButton;
        [SerializeField] Text _overBonusText;
        [SerializeField] Text _overTotalText;

        /// <summary>
        /// overBonus lists "name amount" per stat over its cap (null when none is); overTotal is
        /// how far the sum is over the job's total cap, shown only when positive.
        /// </summary>
        public void Initialize(string overBonus, int overTotal, Action onClickYes)
        {
            _overBonusText.text = overBonus ?? string.Empty;
            _overTotalText.text = overTotal > 0 ? "合計 " + overTotal : string.Empty;

            _yesButton.onClick.AddListener(() => {
                AnimationClose();
                onClickYes();
            });
            _noButton.onClick.AddListener(() => AnimationClose());
        }

        protected override void Dispose()
        {
            base.Dispose();
            Destroy(this.gameObject);
        }
    }
}
