/*
 * Fills one row of the planned-abilities list with its name, a newly created icon, equipped or
 * unequipped backgrounds, and a level and experience preview that compares the planned ability
 * with the unit's current one. SetActiveData is the single entry point, called once per row by the
 * confirmation window after the row is instantiated.
 */
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu.EstimateAbilitiesList {
    public class BulkAcquireEstimateAbilityListItem : Jalriren.UI.ListItem.ListItemBase {

        [SerializeField]
        private GameObject _abilityNameTextsGO;
        [SerializeField]
        private GameObject _upgradeInfoGO;
        [SerializeField]
        private GameObject _newCherryGO;
        [SerializeField]
        private GameObject _equippingBackGO;
        [SerializeField]
        private GameObject _notEquippingBackGO;
        [SerializeField]
        private GameObject _equippingIconGO;
        [SerializeField]
        private Image _preSkillExpGauge;
        [SerializeField]
        private Image _skillExpGauge;
        [SerializeField]
        private Text _expText;
        [SerializeField]
        private Material _grayScaleMat;
        [SerializeField]
        GameObject _iconWrapperPrefab;
        [SerializeField]
        Jalriren.UI.LongTap _longTap;

        public void SetActiveData(
            ActiveAbilityVO activeAbilityVO,
            Texture2D iconTexture,
            Scenes.ExpeditionMenu.Battle.SkillIconAsset skillIconAsset,
            bool isEquippable,
            bool isEquipping,
            ActiveAbilityVO preActiveAbilityVO = null
        ) {

            var abilityText = _abilityNameTextsGO.FindDeep("AbilityNameText").GetComponent<Text>();
            abilityText.text = activeAbilityVO.kind_name;

            // Every call creates a new icon wrapper under SkillIconArea, so calling SetActiveData
            // twice on one row adds a second icon.
            var iconWrapperTransform = (GameObject.Instantiate(_iconWrapperPrefab) as GameObject).transform;
            iconWrapperTransform.SetParent(this.gameObject.FindDeep("SkillIconArea").transform, false);
            var skillIcon = iconWrapperTransform.FindDeep("SkillIcon").GetComponent<SkillIcon>();
            skillIcon.SetData(activeAbilityVO, iconTexture, skillIconAsset);

            // Abilities the unit cannot equip get the grayscale material on their icon, and the
            // name text takes that material's color.
            if (isEquippable) {
                skillIcon.SetMaterial(null);
                abilityText.color = Color.white;
            } else {
                skillIcon.SetMaterial(_grayScaleMat);
                abilityText.color = _grayScaleMat.color;
            }

            _equippingBackGO.SetActive(isEquipping);
            _equippingIconGO.SetActive(isEquipping);
            _notEquippingBackGO.SetActive(!isEquipping);
            // Moving it to the last sibling makes the equipped icon draw above the other children
            // of its parent.
            _equippingIconGO.transform.SetAsLastSibling();

            var hasUpdatedAbility = false;
            // An upgrade is shown only for an existing ability whose planned level is higher; a
            // missing previous ability or an equal level uses the other branch.
            if (preActiveAbilityVO != null && activeAbilityVO.level > preActiveAbilityVO.level) {
                hasUpdatedAbility = true;
            }

            if (hasUpdatedAbility) {
                _upgradeInfoGO.SetActive(true);
                _abilityNameTextsGO.FindDeep("BeforeLevelText").GetComponent<Text>().text = preActiveAbilityVO.level_label;
                _upgradeInfoGO.FindDeep("AfterLevelText").GetComponent<Text>().text = activeAbilityVO.level_label;

                _expText.text = activeAbilityVO.rest_exp.ToString();
                _skillExpGauge.fillAmount = activeAbilityVO.exp_fill_amount;
                // After a level-up the earlier-progress gauge is emptied, so only the new level's
                // progress is visible.
                _preSkillExpGauge.fillAmount = 0;
            } else {
                _abilityNameTextsGO.FindDeep("BeforeLevelText").GetComponent<Text>().text = activeAbilityVO.level_label;
                if (preActiveAbilityVO != null) {
                    _preSkillExpGauge.fillAmount = preActiveAbilityVO.exp_fill_amount;
                    _skillExpGauge.fillAmount = activeAbilityVO.exp_fill_amount;
                } else {
                    // With no previous ability the row is marked as new, its progress goes on the
                    // earlier gauge and the main gauge is emptied.
                    _newCherryGO.SetActive(true);
                    _preSkillExpGauge.fillAmount = activeAbilityVO.exp_fill_amount;
                    _skillExpGauge.fillAmount = 0;
                }
                _expText.text = activeAbilityVO.rest_exp.ToString();
            }

        }

    }
}
