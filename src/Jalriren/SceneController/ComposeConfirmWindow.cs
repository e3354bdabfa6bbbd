/*
 * Fills and shows the compose confirmation popup. It lists abilities that cannot be equipped, one
 * per line, and optionally shows secret book usage. Yes closes the window and then runs the
 * caller's action; No only closes it. Dispose destroys the window's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UniLinq;

namespace Jalriren.SceneController
{
    [SuppressMessage("Microsoft.Naming", "CA1706:ShortAcronymsShouldBeUppercase", Justification = "iOS ONLY project.")]
    public class ComposeConfirmWindow : WindowBase
    {
        /// <summary>
        /// Panel height used only when a secret book will be consumed; the width is left unchanged.
        /// </summary>
        private const float SECRET_BOOK_CONFIRM_HEIGHT = 570f;

        [SerializeField] Button _yesButton;
        [SerializeField] Button _noButton;
        [SerializeField] Text _cannotEquipAbilityNames;
        [SerializeField] Text _useSecretBookNumText;

        public void Initialize(List<string> cannotEquipAbilityNames, bool isUseBook, int secretBookNum, Action onClickYes)
        {
            // Names are joined with a newline between them and none after the last. For
            // ["A","B","C"] the text is "A\nB\nC". An empty list leaves the text empty.
            _cannotEquipAbilityNames.text = string.Empty;
            // One-based counter, so it equals Count only on the final name.
            var index = 1;
            foreach (var abilityName in cannotEquipAbilityNames) 
            {
                _cannotEquipAbilityNames.text += abilityName;
                if (index != cannotEquipAbilityNames.Count)
                {
                    _cannotEquipAbilityNames.text += "\n";
                }
                index++;
            }

            if (isUseBook)
            {
                (this.transform as RectTransform).sizeDelta = new Vector2((this.transform as RectTransform).sizeDelta.x, SECRET_BOOK_CONFIRM_HEIGHT);
                _useSecretBookNumText.text = "※式姫合体の秘伝書を1個使用します\n\n所持数: " + secretBookNum;
                _useSecretBookNumText.enabled = true;
            }
            else 
            {
                _useSecretBookNumText.enabled = false;
            }

            // The window is closed before onClickYes runs, so the caller's action runs after the
            // close has started.
            _yesButton.onClick.AddListener(() => {
                AnimationClose();
                onClickYes();
            });

            _noButton.onClick.AddListener(() => AnimationClose());
        }

        protected override void Dispose()
        {
            base.Dispose();
            // The base cleanup runs first, and then the whole popup object is destroyed.
            Destroy(this.gameObject);
        }
    }
}
