using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu.EstimateAbilitiesList {
    /// <summary>
    /// Ability row of the compose and evolve screens. Active abilities are shown as in the bulk
    /// acquire list; passive abilities have no icon and show their name, level and experience.
    /// </summary>
    public class EstimateAbilitiesListItem : BulkAcquireEstimateAbilityListItem {

        [SerializeField]
        private GameObject _passiveEquippingIconGO;
        [SerializeField]
        private Image _passiveExpGauge;

        public void SetPassiveData(PassiveAbilityVO passiveAbilityVO, bool isEquipping) {
            this.FindDeep("AbilityNameText").GetComponent<Text>().text = passiveAbilityVO.name;
            this.FindDeep("BeforeLevelText").GetComponent<Text>().text = passiveAbilityVO.level_label;
            this.FindDeep("SkillIconArea").SetActive(false);
            _passiveEquippingIconGO.SetActive(isEquipping);
            _passiveExpGauge.fillAmount = passiveAbilityVO.exp_fill_amount;
        }
    }
}
