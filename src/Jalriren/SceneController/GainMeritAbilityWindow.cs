/*
 * Fills a confirmation window for raising a merit active ability by one level, and reports the
 * player's choice back through a callback. Initialize must run first. It stores the unit and the
 * callback, then writes the skill icon, the title, the held and required merit experience, and
 * before/after pairs for the ability level, the ability total and the skill level sum. The gain
 * button invokes the stored callback and then closes the window, while cancel only closes it.
 * Dispose runs the base cleanup and then destroys the window's GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.UI;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.SceneController
{
    public class GainMeritAbilityWindow : WindowBase
    {
        /// <summary>
        /// Set only by Initialize and invoked without a null check, so OnClickGainButton needs
        /// Initialize to have run with a non-null callback.
        /// </summary>
        private Action _afterGainMeritAbility;

        [SerializeField]
        private GameObject _haveMeritExpGO;
        [SerializeField]
        private GameObject _nextMeritExpGO;
        [SerializeField]
        private GameObject _currentMeritAbilityValueGO;
        [SerializeField]
        private GameObject _nextMeritAbilityValueGO;
        [SerializeField]
        private GameObject _currentMeritAbilityLevelGO;
        [SerializeField]
        private GameObject _nextMeritAbilityLevelGO;
        [SerializeField]
        private GameObject _skillIconGO;
        [SerializeField]
        private GameObject _skillLevelSumGO;

        /// <summary>
        /// Kept so both skill level sum labels can read GetActiveAbilityLevelSum from the unit.
        /// </summary>
        private UnitVO _unitVO;

        protected override void Awake()
        {
            base.Awake();
        }

        public void Initialize(UnitVO unitVO, MeritActiveAbilityVO meritActiveAbilityVO, int haveMeritExp, Texture2D skillIcon, int currentAbilityTotal, int currentAbilityMax, SkillIconAsset skillIconAssets, Action callback)
        {
            _unitVO = unitVO;
            _afterGainMeritAbility = callback;

            var skillIconGO = _skillIconGO.GetComponent<SkillIcon>();
            skillIconGO.SetData(meritActiveAbilityVO.currentAbility, skillIcon, skillIconAssets);

            var titleText = transform.FindDeep("TitleGroup", true).FindDeep("Title").GetComponent<Text>();
            titleText.text = meritActiveAbilityVO.currentAbility.name;

            var haveMeritExpValueText = _haveMeritExpGO.FindDeep("Value", true).GetComponent<Text>();
            haveMeritExpValueText.text = Utils.ConvertIntegerToCommaString(haveMeritExp);

            var nextMeritExpValueText = _nextMeritExpGO.FindDeep("Value", true).GetComponent<Text>();
            nextMeritExpValueText.text = Utils.ConvertIntegerToCommaString(meritActiveAbilityVO.cost);

            var currentMeritAbilityLevelCurrentValueText = _currentMeritAbilityLevelGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            // merit_level is shown one higher, so it is stored zero-based. With merit_level 2 and
            // max_level 4 the current level reads 3 /5 and the next level below reads 4 /5.
            currentMeritAbilityLevelCurrentValueText.text = (meritActiveAbilityVO.merit_level + 1).ToString();

            var currentMeritAbilityLevelTotalValueText = _currentMeritAbilityLevelGO.FindDeep("TotalValue", true).GetComponent<Text>();
            currentMeritAbilityLevelTotalValueText.text = "/" + (meritActiveAbilityVO.max_level + 1).ToString();

            var nextMeritAbilityLevelCurrentValueText = _nextMeritAbilityLevelGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            nextMeritAbilityLevelCurrentValueText.text = (meritActiveAbilityVO.merit_level + 2).ToString();

            var nextMeritAbilityLevelTotalValueText = _nextMeritAbilityLevelGO.FindDeep("TotalValue", true).GetComponent<Text>();
            nextMeritAbilityLevelTotalValueText.text = "/" + (meritActiveAbilityVO.max_level + 1).ToString();

            var currentMeritAbilityValueCurrentValueText = _currentMeritAbilityValueGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            // The ability total and its cap come from the caller. The after value is simply one
            // more with the same cap, e.g. 7 /10 becomes 8 /10.
            currentMeritAbilityValueCurrentValueText.text = currentAbilityTotal.ToString();

            var currentMeritAbilityValueTotalValueText = _currentMeritAbilityValueGO.FindDeep("TotalValue", true).GetComponent<Text>();
            currentMeritAbilityValueTotalValueText.text = "/" + currentAbilityMax.ToString();

            var nextMeritAbilityValueCurrentValueText = _nextMeritAbilityValueGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            nextMeritAbilityValueCurrentValueText.text = (currentAbilityTotal + 1).ToString();

            var nextMeritAbilityValueTotalValueText = _nextMeritAbilityValueGO.FindDeep("TotalValue", true).GetComponent<Text>();
            nextMeritAbilityValueTotalValueText.text = "/" + currentAbilityMax.ToString();

            var currentSkillLevelSumText = _skillLevelSumGO.FindDeep("BeforeValue", true).GetComponent<Text>();
            // The sum is fetched separately for each label. The before label carries the SLv:
            // prefix while the after label shows only the number, e.g. SLv:12 then 13.
            currentSkillLevelSumText.text = "SLv:" + _unitVO.GetActiveAbilityLevelSum().ToString();

            var nextSkillLevelSumText = _skillLevelSumGO.FindDeep("AfterValue", true).GetComponent<Text>();
            nextSkillLevelSumText.text = (_unitVO.GetActiveAbilityLevelSum() + 1).ToString();
        }

        public void OnClickGainButton()
        {
            // The callback runs before the close animation starts, so if it throws, AnimationClose
            // is not reached and the window stays open.
            _afterGainMeritAbility();
            AnimationClose();
        }

        public void OnClickCancelButton()
        {
            // Closes without calling the callback, so no ability level is gained on this path.
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();

            // Destroying the GameObject after base cleanup means each window instance serves a
            // single confirmation and has to be created again to show another.
            Destroy(gameObject);
        }
    }
}
