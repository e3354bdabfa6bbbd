/*
 * Fills a confirmation window for raising a merit status by one level, copying its values from an
 * existing list row, and hands the decision back through a callback. Initialize reads the
 * MeritStatusesListItem component and the Title text on the given row. It then writes the held
 * experience, the required points, and the current and next level against the cap. The gain button
 * invokes the callback before closing, while cancel only closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren;
using Jalriren.Util;
using Scenes.UnitMenu.MeritStatusesList;

namespace Jalriren.SceneController
{
    public class GainMeritStatusWindow : WindowBase
    {
        private Action _afterGainMeritStatus;

        [SerializeField]
        private GameObject _haveMeritExpGO; // 所持メリット経験値
        [SerializeField]
        private GameObject _nextMeritExpGO; // 次回レベルアップ経験値
        [SerializeField]
        private GameObject _currentMeritStatusLevelGO; // メリット特性現レベル数
        [SerializeField]
        private GameObject _nextMeritStatusLevelGO; // メリット特性次回レベル数

        protected override void Awake()
        {
            base.Awake();
        }

        public void Initialize(GameObject go, int haveMeritExp, Action callback)
        {
            // go must carry a MeritStatusesListItem and a child named Title. The window's title is
            // copied from that row's text, not looked up from data.
            var status = go.GetComponent<MeritStatusesListItem>();

            _afterGainMeritStatus = callback;

            var titleText = transform.FindDeep("Title").GetComponent<Text>();
            titleText.text = go.FindDeep("Title").GetComponent<Text>().text;

            var haveMeritExpValueText = _haveMeritExpGO.FindDeep("Value", true).GetComponent<Text>();
            haveMeritExpValueText.text = Utils.ConvertIntegerToCommaString(haveMeritExp);

            var nextMeritExpValueText = _nextMeritExpGO.FindDeep("Value", true).GetComponent<Text>();
            nextMeritExpValueText.text = Utils.ConvertIntegerToCommaString(status.requirePoint);

            var currentMeritStatusLevelCurrentValueText = _currentMeritStatusLevelGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            // Unlike the ability windows, merit is shown as it is. With merit 3 and meritCap 10
            // the current level reads 3 /10 and the next reads 4 /10.
            currentMeritStatusLevelCurrentValueText.text = status.merit.ToString();

            var currentMeritStatusLevelTotalValueText = _currentMeritStatusLevelGO.FindDeep("TotalValue", true).GetComponent<Text>();
            currentMeritStatusLevelTotalValueText.text = "/" + status.meritCap.ToString();

            var nextMeritStatusLevelCurrentValueText = _nextMeritStatusLevelGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            nextMeritStatusLevelCurrentValueText.text = (status.merit + 1).ToString();

            var nextMeritStatusLevelTotalValueText = _nextMeritStatusLevelGO.FindDeep("TotalValue", true).GetComponent<Text>();
            nextMeritStatusLevelTotalValueText.text = "/" + status.meritCap.ToString();
        }

        public void OnClickGainButton()
        {
            // Invoked without a null check, so Initialize must have supplied a callback. It runs
            // before the close animation, so an exception here leaves the window open.
            _afterGainMeritStatus();
            AnimationClose();
        }

        public void OnClickCancelButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();

            Destroy(gameObject);
        }
    }
}
