/*
 * Fills the window shown after an item is used, which reports the active ability that a unit
 * gained or improved. Init writes the unit header first. SetSkillInfo then compares the ability
 * master record with the unit's own ability of the same kind, to show the level change and the
 * experience gauges. The two Instantiate methods then list the unit's other active abilities and
 * its passive abilities. Every texture comes from the assets dictionary through Find. Closing the
 * window clears effects and loads the UseItemList scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Effect;
using Jalriren.VO;
using Jalriren.UI;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.SceneController;

namespace Jalriren.SceneController
{
    public class AcquireSuccessWindow : WindowBase
    {
        [SerializeField]
        private Text descriptionText;

        [SerializeField]
        private Text skillName;

        [SerializeField]
        private Text skillLevelFrom;

        [SerializeField]
        private GameObject skillLevelArrow;

        [SerializeField]
        private Text skillLevelTo;

        [SerializeField]
        private RawImage skillIcon;

        [SerializeField]
        private RawImage skillIconFrame;

        [SerializeField]
        private GameObject newCherry;

        [SerializeField]
        private UnitPaper unitPaper;

        [SerializeField]
        private Text unitName;

        [SerializeField]
        private Text unitLevel;

        [SerializeField]
        private Text _skillLevelSum;

        [SerializeField]
        private BonusIcon bonusIcon;

        [SerializeField]
        private GameObject abilitiesListGO;

        [SerializeField]
        private GameObject activeListPrefab;

        [SerializeField]
        private GameObject passiveListPrefab;

        [SerializeField]
        private Text _restExpText;

        [SerializeField]
        private Image _preExpGaugeImage;

        [SerializeField]
        private Image _expGaugeImage;

        /// <summary>
        /// Both SetSkillInfo and InstantiateActiveAbilities key off masterVO.kind. afterExp is
        /// measured against the experience thresholds of masterVO.level.
        /// </summary>
        public void Init(Dictionary<string, UnityEngine.Object> assets, SkillIconAsset skillIconAsset, UnitVO unitVO, ItemVO itemVO, ActiveAbilityMasterVO masterVO, int afterExp, bool isNew)
        {
            descriptionText.text = itemVO.name + "を使用しました";
            var tex = this.Find<Texture2D>(assets, unitVO.face_paper_image_path);
            unitPaper.SetData(unitVO, tex);
            unitName.text = unitVO.name;
            unitLevel.text = "Lv." + unitVO.job_level;
            bonusIcon.SetBonusIcon(unitVO);
            this.SetSkillInfo(unitVO, masterVO, afterExp, assets, skillIconAsset, isNew);
            this.InstantiateActiveAbilities(abilitiesListGO, unitVO, masterVO, assets, skillIconAsset, afterExp, isNew);
            this.InstantiatePassiveAbilities(abilitiesListGO, unitVO);
        }

        public void OnClickCloseButton()
        {
            // Effects are cleared before the close animation and the scene load, so none carry
            // over into UseItemList.
            EffectManager.ClearAllEffects();
            AnimationClose();
            SceneLoader.Instance.LoadSceneAsync("UseItemList");
        }

        /// <summary>
        /// TryGetValue leaves temp null when the key is missing, and `as T` gives null when the
        /// stored asset is of another type. Callers get null in both cases, not an exception.
        /// </summary>
        public T Find<T>(Dictionary<string, UnityEngine.Object> assets, string a_name) where T : UnityEngine.Object
        {
            UnityEngine.Object temp;
            assets.TryGetValue(a_name, out temp);
            return temp != null ? temp as T : null;
        }

        private void SetSkillInfo(UnitVO unitVO, ActiveAbilityMasterVO masterVO, int afterExp, Dictionary<string, UnityEngine.Object> assets, SkillIconAsset skillIconAsset, bool isNew) 
        {
            if (masterVO == null)
            {
                Debug.logger.LogError("Error", "[AcquireSuccessWindow.SetSkillInfo] not found ActiveAbilityMasterVO");
                return;
            }

            this.SetSkillIcon(masterVO, assets, skillIconAsset);
            this.skillName.text = masterVO.kind_name;
            // Finds the unit's own entry of the acquired kind. Null means the unit's list holds no
            // ability of that kind.
            var unitABVO = unitVO.active_abilities.Where(vo => vo.kind == masterVO.kind).FirstOrDefault();
            var expUp = false;
            // The arrow stays hidden unless the level-up branch below turns it on.
            skillLevelArrow.SetActive(false);

            // 新規・レベル変化なし
            if(isNew || unitABVO == null)
            {
                // A new or unmatched ability shows only the master's label, with no target level
                // or arrow, and turns on the new marker.
                this.skillLevelFrom.text = masterVO.level_label;
                skillLevelTo.gameObject.SetActive(false);
                skillLevelArrow.SetActive(false);
                newCherry.SetActive(true);
                // UnitProxy.UseAcquireBook has rebuilt the unit from the reply, so its level sum
                // already counts the new skill.
                _skillLevelSum.text = "SLv:" + unitVO.GetActiveAbilityLevelSum();
            }
            else
            {
                this.skillLevelFrom.text = unitABVO.level_label;
                newCherry.SetActive(false);
                // レベルアップした
                if(masterVO.level > unitABVO.level)
                {
                    // expUp makes the previous-experience gauge empty further down.
                    expUp = true;
                    skillLevelFrom.text = unitABVO.level_label;
                    skillLevelTo.gameObject.SetActive(true);
                    skillLevelTo.text = masterVO.level_label;
                    skillLevelArrow.SetActive(true);
                    // The sum is raised by the level gap. For example, old level 2, new level 4
                    // and a sum of 10 show "SLv:12".
                    _skillLevelSum.text = "SLv:" + (unitVO.GetActiveAbilityLevelSum() + (masterVO.level - unitABVO.level));
                }
                // レベルアップしていない
                else
                {
                    skillLevelTo.gameObject.SetActive(false);
                    _skillLevelSum.text = "SLv:" + unitVO.GetActiveAbilityLevelSum();
                }
            }

            // EXPゲージ
            var expMasters = App.core.activeAbilityExpMasters;
            var afterExpGaugeAmount = (float)0;
            // The fill is the share of the current level band that afterExp has reached. With
            // thresholds {3:100, 4:250}, level 3 and afterExp 160, the fill is (160-100)/(250-100)
            // = 0.4. If the table has no next level, the fill stays 0.
            if(expMasters.Keys.Contains(masterVO.level + 1))
            {
                afterExpGaugeAmount = (float)(afterExp - expMasters[masterVO.level]) / (float)(expMasters[masterVO.level + 1] - expMasters[masterVO.level]);
            }

            var gaugeAmount = (float)0;
            if (expUp)
            {
                // After a level-up the old experience belongs to a lower band, so the earlier
                // gauge is left empty.
                gaugeAmount = 0;
            }
            else if(unitABVO != null)
            {
                // When the level is unchanged, the old experience is placed in the same band as
                // the new one. The gap between the two gauges then shows what the item added. A
                // new ability leaves this gauge at 0.
                if (expMasters.Keys.Contains(unitABVO.level + 1))
                {
                    gaugeAmount = (float)(unitABVO.exp - expMasters[unitABVO.level]) / (float)(expMasters[unitABVO.level + 1] - expMasters[unitABVO.level]);
                }
            }

            _expGaugeImage.fillAmount = afterExpGaugeAmount;
            _preExpGaugeImage.fillAmount = gaugeAmount;

            // The remaining experience is the next threshold minus afterExp: with the numbers
            // above, 250-160 = 90. With no next level, "0" is shown.
            if(!expMasters.Keys.Contains(masterVO.level + 1))
            {
                _restExpText.text = "0";
            }
            else
            {
                _restExpText.text = (expMasters[masterVO.level + 1] - afterExp).ToString();
            }
        }

        private void SetSkillIcon(ActiveAbilityMasterVO masterVO, Dictionary<string, UnityEngine.Object> assets, SkillIconAsset skillIconAsset)
        {
            // The frame depends on ability_kind and target_kind. The icon is looked up by the
            // skill icon path prefix plus icon_name, and a missing asset gives a null texture.
            this.skillIconFrame.texture = skillIconAsset.GetFrame(masterVO.ability_kind, masterVO.target_kind);
            this.skillIcon.texture = this.Find<Texture2D>(assets, AssetBundlePaths.skill_icon_path + masterVO.icon_name);
        }

        private void InstantiatePassiveAbilities(GameObject listGO, UnitVO unitVO)
        {
            var passiveLabelGO = listGO.FindDeep("PassiveAbilityLabel", true);
            var passiveListGO = listGO.FindDeep("PassiveAbilities", true);
            // A null list and an empty list both hide the label and add no rows.
            if(unitVO.passive_abilities == null)
            {
                passiveLabelGO.SetActive(false);
                return;
            }

            if(unitVO.passive_abilities.Count == 0)
            {
                passiveLabelGO.SetActive(false);
                return;
            }

            passiveLabelGO.SetActive(true);

            foreach(var vo in unitVO.passive_abilities)
            {
                var passiveListItem = Instantiate(passiveListPrefab);
                // Passing false keeps the prefab's local layout under the list, instead of its
                // world position.
                passiveListItem.transform.SetParent(passiveListGO.transform, false);
                SetPassiveData(passiveListItem, vo);
            }
        }

        private void SetPassiveData(GameObject listItemGO, PassiveAbilityVO passiveAbilityVO)
        {
            // Passive rows hide the icon and frame, and show the name, level and experience values
            // taken straight from the record.
            listItemGO.FindDeep("SkillIcon").SetActive(false);
            listItemGO.FindDeep("SkillIconFrame").SetActive(false);
            listItemGO.FindDeep("SkillName").GetComponent<Text>().text = passiveAbilityVO.kind_name;
            listItemGO.FindDeep("LevelText").GetComponent<Text>().text = passiveAbilityVO.level_label;
            listItemGO.FindDeep("ExpImage").GetComponent<Image>().fillAmount = passiveAbilityVO.exp_fill_amount;
            listItemGO.FindDeep("RestExpText").GetComponent<Text>().text = passiveAbilityVO.rest_exp.ToString();
        }

        private void InstantiateActiveAbilities(GameObject listGO, UnitVO unitVO, ActiveAbilityMasterVO masterVO, Dictionary<string, UnityEngine.Object> assets, SkillIconAsset skillIconAsset, int afterExp, bool isNew)
        {
            if(unitVO.active_abilities == null)
            {
                return;
            }

            var skillLabelGO = listGO.FindDeep("SkillLabel", true);
            var magicLabelGO = listGO.FindDeep("MagicLabel", true);
            var skillListGO = listGO.FindDeep("Skills", true);
            var magicListGO = listGO.FindDeep("Magics", true);

            foreach(var vo in unitVO.active_abilities)
            {
                // The acquired ability is skipped here because the header section already shows
                // it.
                if(vo.kind == masterVO.kind)
                {
                    continue;
                }

                var listItem = Instantiate(activeListPrefab);

                // 魔法とスキルの親オブジェクトに振り分ける
                if(vo.magic_flg)
                {
                    listItem.transform.SetParent(magicListGO.transform, false);
                    // A label is switched on when the first row of its group is placed. A group
                    // with no rows leaves its label unchanged.
                    if(magicLabelGO.activeSelf == false)
                    {
                        magicLabelGO.SetActive(true);
                    }
                }
                else
                {
                    listItem.transform.SetParent(skillListGO.transform, false);
                    if(skillLabelGO.activeSelf == false)
                    {
                        skillLabelGO.SetActive(true);
                    }
                }
                SetActiveData(listItem, vo, masterVO, assets, skillIconAsset, afterExp, isNew);
            }
        }

        private void SetActiveData(GameObject listItemGO, ActiveAbilityVO activeAbilityVO, ActiveAbilityMasterVO masterVO, Dictionary<string, UnityEngine.Object> assets, SkillIconAsset skillIconAsset, int afterExp, bool isNew)
        {
            // Values are copied from the ability record as given. The gauge and remaining
            // experience come from its precomputed fields, not from the exp table.
            var tex = this.Find<Texture2D>(assets, activeAbilityVO.icon_image_path);
            var skillName = listItemGO.FindDeep("SkillName").GetComponent<Text>();
            var skillIcon = listItemGO.FindDeep("SkillIcon").GetComponent<RawImage>();
            var skillIconFrame = listItemGO.FindDeep("SkillIconFrame").GetComponent<RawImage>();
            var skillLevelImage = listItemGO.FindDeep("LevelText").GetComponent<Text>();
            var expImage = listItemGO.FindDeep("ExpImage").GetComponent<Image>();
            var restExpText = listItemGO.FindDeep("RestExpText").GetComponent<Text>();
            skillName.text = activeAbilityVO.kind_name;
            skillIcon.texture = tex;
            skillIconFrame.texture = skillIconAsset.GetFrame(activeAbilityVO.ability_kind, activeAbilityVO.target_kind);
            skillLevelImage.text = activeAbilityVO.level_label;
            expImage.fillAmount = activeAbilityVO.exp_fill_amount;
            restExpText.text = activeAbilityVO.rest_exp.ToString();
        }

        protected override void Dispose()
        {
            // The base cleanup runs before the window's own object is destroyed.
            base.Dispose();
            Destroy(this.gameObject);
        }
    }
}
