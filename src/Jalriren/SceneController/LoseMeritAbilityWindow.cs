/*
 * Fills a confirmation window for lowering a merit active ability by one level. It mirrors the
 * gain window but has no experience figures, and it reports the choice through a callback.
 * Initialize stores the unit and the callback and sets the skill icon and title. It then writes
 * before/after pairs for the ability level, the ability total and the skill level sum, where each
 * after value is one lower. The lose button invokes the callback and then closes, while cancel
 * only closes. Dispose destroys the window's GameObject after the base cleanup.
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
    public class LoseMeritAbilityWindow : WindowBase
    {
        private Action _afterLoseMeritAbility;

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

        private UnitVO _unitVO;

        protected override void Awake()
        {
            base.Awake();
        }

        public void Initialize(UnitVO unitVO, MeritActiveAbilityVO meritActiveAbilityVO, Texture2D skillIcon, int currentAbilityTotal, int currentAbilityMax, SkillIconAsset skillIconAssets, Action callback)
        {
            _unitVO = unitVO;
            // Invoked by OnClickLoseButton without a null check, so it must be non-null before
            // that button is used.
            _afterLoseMeritAbility = callback;

            var skillIconGO = _skillIconGO.GetComponent<SkillIcon>();
            skillIconGO.SetData(meritActiveAbilityVO.currentAbility, skillIcon, skillIconAssets);

            var titleText = transform.FindDeep("TitleGroup", true).FindDeep("Title").GetComponent<Text>();
            titleText.text = meritActiveAbilityVO.currentAbility.name;

            var currentMeritAbilityLevelCurrentValueText = _currentMeritAbilityLevelGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            currentMeritAbilityLevelCurrentValueText.text = (meritActiveAbilityVO.merit_level + 1).ToString();

            var currentMeritAbilityLevelTotalValueText = _currentMeritAbilityLevelGO.FindDeep("TotalValue", true).GetComponent<Text>();
            currentMeritAbilityLevelTotalValueText.text = "/" + (meritActiveAbilityVO.max_level + 1).ToString();

            var nextMeritAbilityLevelCurrentValueText = _nextMeritAbilityLevelGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            // The next level is merit_level itself because the displayed level is merit_level + 1.
            // With merit_level 2 and max_level 4 the labels read 3 /5 then 2 /5.
            nextMeritAbilityLevelCurrentValueText.text = meritActiveAbilityVO.merit_level.ToString();

            var nextMeritAbilityLevelTotalValueText = _nextMeritAbilityLevelGO.FindDeep("TotalValue", true).GetComponent<Text>();
            nextMeritAbilityLevelTotalValueText.text = "/" + (meritActiveAbilityVO.max_level + 1).ToString();

            var currentMeritAbilityValueCurrentValueText = _currentMeritAbilityValueGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            currentMeritAbilityValueCurrentValueText.text = currentAbilityTotal.ToString();

            var currentMeritAbilityValueTotalValueText = _currentMeritAbilityValueGO.FindDeep("TotalValue", true).GetComponent<Text>();
            currentMeritAbilityValueTotalValueText.text = "/" + currentAbilityMax.ToString();

            var nextMeritAbilityValueCurrentValueText = _nextMeritAbilityValueGO.FindDeep("CurrentValue", true).GetComponent<Text>();
            // The after value is the caller's total minus one with the cap unchanged, e.g. 7 /10
            // becomes 6 /10.
            nextMeritAbilityValueCurrentValueText.text = (currentAbilityTotal - 1).ToString();

            var nextMeritAbilityValueTotalValueText = _nextMeritAbilityValueGO.FindDeep("TotalValue", true).GetComponent<Text>();
            nextMeritAbilityValueTotalValueText.text = "/" + currentAbilityMax.ToString();

            var currentSkillLevelSumText = _skillLevelSumGO.FindDeep("BeforeValue", true).GetComponent<Text>();
            currentSkillLevelSumText.text = "SLv:" + _unitVO.GetActiveAbilityLevelSum().ToString();

            var nextSkillLevelSumText = _skillLevelSumGO.FindDeep("AfterValue", true).GetComponent<Text>();
            // Read from the stored unit, so this shows the current sum minus one, without the SLv:
            // prefix used by the before label, e.g. SLv:12 then 11.
            nextSkillLevelSumText.text = (_unitVO.GetActiveAbilityLevelSum() - 1).ToString();
        }

        public void OnClickLoseButton()
        {
            // The callback comes first and the close animation second. If the callback throws, the
            // window is not closed.
            _afterLoseMeritAbility();
            AnimationClose();
        }

        public void OnClickCancelButton()
        {
            // Leaves the ability untouched, because the callback is never called on this path.
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();

            Destroy(gameObject);
        }
    }
}
