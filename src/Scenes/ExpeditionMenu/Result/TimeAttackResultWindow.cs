/*
 * Shows a time-attack result: map name, best time, rank stars, AP cost and icon, then plays the
 * rank-up sound. The caller's close action runs when the close button is pressed, before the
 * cancel sound and close animation. Dispose drops that action and destroys the window object.
 */
namespace Scenes.ExpeditionMenu.Result
{
    using Jalriren.UI;
    using Jalriren.Util;
    using Jalriren.VO;
    using Jalriren.SceneController;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using Jalriren.Core;
    using Jalriren.Sound;
    using Jalriren.Battle.UI;
    using UnityEngine.SceneManagement;
    public class TimeAttackResultWindow : Jalriren.SceneController.WindowBase
    {
        [SerializeField]
        private Text _mapNameText;
        [SerializeField]
        private BattleTimer _battleTimer;
        [SerializeField]
        private RankStars _rankStars;
        [SerializeField]
        private Text _point;
        [SerializeField]
        private RawImage _icon;
        [SerializeField]
        private SEContainer _seContainer;
        private Action _onCloseAction;

        public void Initialize(ExpeditionResultVO resultVO, AreaVO areaVO, Action onCloseAction)
        {
            // Results without time-attack data leave the window unfilled and with no close action,
            // so closing it calls nothing.
            if (resultVO.time_attack == null)
            {
                return;
            }
            _mapNameText.text = resultVO.map_name;
            _onCloseAction = onCloseAction;
            // Passing true makes the timer visible; a negative best time shows the dashed
            // placeholder.
            _battleTimer.SetTime(resultVO.time_attack.best_time, true);
            _rankStars.SetRank(resultVO.time_attack.best_rank);
            _point.text = "消費行動力 " + areaVO.required_ap + "ポイント";
            _icon.texture = resultVO.time_attack.icon_texture;

            _seContainer.PlaySEByName("RankUp");
        }

        /// <summary>
        /// 閉じるボタンを押した際の処理
        /// </summary>
        public void OnClickCloseButton()
        {
            if (_onCloseAction != null)
            {
                _onCloseAction();
            }
            _seContainer.PlaySEByName("cancel");
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            _onCloseAction = null;
            // The whole window GameObject goes, after the base cleanup and after the callback
            // reference is dropped.
            UnityEngine.GameObject.Destroy(gameObject);
        }
    }
}
