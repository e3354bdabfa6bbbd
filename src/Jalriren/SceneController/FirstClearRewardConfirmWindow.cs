/*
 * Small confirmation window that shows the first-clear achievement point bonus as "x" followed by
 * the number. Pressing confirm runs the optional callback and then starts the close animation;
 * disposing the window destroys its game object.
 */
using System;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {

    public class FirstClearRewardConfirmWindow : WindowBase {

        [SerializeField]
        private Text _firstAchievementPointBonusText;

        Action _callback;

        public void Initialize (int firstAchievementPointBonus, Action callback = null) {
            _callback = callback;
            _firstAchievementPointBonusText.text = "x" + firstAchievementPointBonus;
        }

        public void OnClickConfirmButton () {
            if (_callback != null) {
                _callback ();
            }
            this.AnimationClose();
        }

        protected override void Dispose () {
            base.Dispose ();
            Destroy (this.gameObject);
        }
    }
}
