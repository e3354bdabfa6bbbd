/*
 * Shows a confirmation screen for using a skill book item on one unit. It compares the unit's
 * current skill level, summed skill level and experience gauge with the values after use.
 * BuildLoadAsseBundleNameList registers the face icon and skill icon paths that SetUnitInfo and
 * SetSkillIcon later look up with FindAsset. Initialize stores the unit, item and post-use
 * experience, then fills the unit info and the skill info. Both buttons end in LoadUseSkillItem,
 * which sends the use request, reloads the inventory and opens a success or failure window as a
 * modal; the level-up button asks for confirmation first.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using System.Linq;
using Scenes.ExpeditionMenu.Battle;
using Scenes.ItemMenu.List.Window;
using Scenes.Shared;
using Jalriren.Core.AssetBundle;

namespace Jalriren.SceneController
{
    public class UseSkillItemToUnitConfirmSceneController : SceneControllerBase
    {
        /// <summary>
        /// A new instance is created for each result, so each prefab must carry
        /// AcquireSuccessWindow or AcquireFailureWindow respectively, because ShowSuccessWindow and
        /// ShowFailureWindow fetch those components.
        /// </summary>
        [SerializeField]
        private GameObject successPrefab;
        [SerializeField]
        private GameObject failurePrefab;
        [SerializeField]
        private SkillItemInfo skillItemInfo;
        [SerializeField]
        private Image acquireLogo;
        [SerializeField]
        private Image levelupLogo;
        [SerializeField]
        private ColorOutlinedTextButton acquireButton;
        [SerializeField]
        private ColorOutlinedTextButton levelUpButton;
        [SerializeField]
        private Text unitName;
        [SerializeField]
        private FaceIcon unitFaceIcon;
        [SerializeField]
        private BonusIcon bonusIcon;
        /// <summary>
        /// Container that is searched by child name for the BeforeSkillLevel and AfterSkillLevel
        /// texts, which show the unit's summed skill level.
        /// </summary>
        [SerializeField]
        private GameObject _skillLevelSumGO;
        [SerializeField]
        private GameObject _skillLevelSumArrowGO;
        [SerializeField]
        private Text skillName;
        [SerializeField]
        private Text skillLevelFrom;
        [SerializeField]
        private GameObject levelUpArrowGO;
        [SerializeField]
        private RawImage skillLevelArrow;
        [SerializeField]
        private Text skillLevelTo;
        [SerializeField]
        private RawImage skillIconFrame;
        [SerializeField]
        private RawImage skillIcon;
        [SerializeField]
        private Image _expGugeImage;
        [SerializeField]
        private Image _preExpGaugeImage;
        [SerializeField]
        private Text _restExpText;

        /// <summary>
        /// Set by Initialize and read later by the back action, the button handlers and the success
        /// window; they stay null if Initialize returned early on a null argument.
        /// </summary>
        private UnitVO _unitVO;
        private ItemVO _itemVO;
        /// <summary>
        /// Skill experience after using the item, as passed to Initialize; it is compared against
        /// the experience table for the gauge and the remaining-experience text.
        /// </summary>
        private int _afterExp;

        public override string sceneName
        {
            get { return "UseSkillItemToUnitConfirm"; }
        }

        public override string explainText
        {
            get { return string.Empty; }
        }

        protected override void Awake()
        {
            base.Awake();

            // Back navigation reopens the target selection for the same item, passing a callback
            // that loads the item list scene.
            onReturnButtonClickDefault = () =>
            {
                Scenes.ItemMenu.ItemMenuCommand.Instance.LoadSelectTarget(_itemVO, null, () => ItemListSceneController.Load(), true);
            };

            // Both listeners are added once here; ShowButtons later decides which button is usable
            // by toggling interactable.
            acquireButton.onClick.AddListener(this.OnClickAcquire);
            levelUpButton.onClick.AddListener(this.OnClickLevelUp);
        }

        public void Initialize(ItemVO itemVO, UnitVO unitVO, ActiveAbilityMasterVO masterVO, int afterExp, bool isNew)
        {
            // A null item or unit returns silently, before any field is stored.
            if (itemVO == null)
            {
                return;
            }

            if (unitVO == null)
            {
                return;
            }

            _unitVO = unitVO;
            _itemVO = itemVO;
            _afterExp = afterExp;

            // The fields are already stored at this point, so a wrong item type leaves them set
            // while the unit and skill UI stay unfilled.
            if (itemVO.item_type != ItemEntity.ITEM_TYPE_ACQUIRE_BOOK)
            {
                Debug.logger.LogError("Error", "[UseSkillItemToUnitConfirmSceneController.Initialize] item_type != ITEM_TYPE_ACQUIRE_BOOK");
                return;
            }

            SetUnitInfo(unitVO);
            SetSkillItemInfo(itemVO, unitVO, masterVO, afterExp, isNew);
        }

        private void SetUnitInfo(UnitVO unitVO)
        {
            unitName.text = unitVO.name;
            bonusIcon.SetBonusIcon(unitVO);
            // Looks up the same face icon path that AddUnitImageNames registers.
            var texture = FindAsset<Texture2D>(unitVO.face_icon_image_path);
            unitFaceIcon.Init(unitVO, texture);

            var text = _skillLevelSumGO.FindDeep("BeforeSkillLevel").GetComponent<Text>();
            // The before value carries an "SLv:" prefix, while the after value set in
            // SetSkillLevel is the bare number.
            text.text = "SLv:" + unitVO.GetActiveAbilityLevelSum();
        }

        private void SetSkillItemInfo(ItemVO itemVO, UnitVO unitVO, ActiveAbilityMasterVO masterVO, int afterExp, bool isNew)
        {
            skillItemInfo.SetData(itemVO);

            skillName.text = masterVO.kind_name;

            SetSkillIcon(masterVO);
            SetSkillLevel(unitVO, masterVO, afterExp);

            // The caller's isNew decides the buttons and logos, independently of the isNew that
            // SetSkillLevel derives from the unit's own abilities.
            ShowButtons(isNew);
            ShowLogos(isNew);
        }

        private void SetSkillIcon(ActiveAbilityMasterVO masterVO)
        {
            // SkillIconAsset must sit on the same GameObject; the frame is chosen by the ability
            // kind and the target kind.
            SkillIconAsset skillIconAsset = GetComponent<SkillIconAsset>();
            skillIconFrame.texture = skillIconAsset.GetFrame(masterVO.ability_kind, masterVO.target_kind);
            skillIcon.texture = FindAsset<Texture2D>(AssetBundlePaths.skill_icon_path + masterVO.icon_name);
        }

        private void SetSkillLevel(UnitVO unitVO, ActiveAbilityMasterVO masterVO, int afterExp)
        {
            // Finds the unit's existing ability of the same kind; null means the unit does not
            // have that skill yet.
            ActiveAbilityVO vo = unitVO.active_abilities.Where(vo1 => vo1.kind == masterVO.kind).FirstOrDefault();

            bool isLevelUp = false;
            bool isNew = false;

            // The level-up arrow is hidden by default and shown only when the item's level is
            // higher than the current one.
            levelUpArrowGO.SetActive(false);

            // For a new skill only the item's level label is shown, and the "to" text and its
            // arrow are hidden.
            if (vo == null)
            {
                isNew = true;
                skillLevelFrom.text = masterVO.level_label;
                skillLevelTo.gameObject.SetActive(false);
                skillLevelArrow.gameObject.SetActive(false);
            }
            else
            {
                skillLevelFrom.text = vo.level_label;

                // A level-up happens only when the item's level is strictly higher; an equal or
                // lower level shows just the current label.
                if (masterVO.level > vo.level)
                {
                    isLevelUp = true;

                    skillLevelArrow.gameObject.SetActive(true);
                    skillLevelTo.gameObject.SetActive(true);
                    skillLevelTo.text = masterVO.level_label;

                    levelUpArrowGO.SetActive(true);
                }
                else
                {
                    skillLevelTo.gameObject.SetActive(false);
                }
            }

            //decide sla level text
            if (isLevelUp)
            {
                // The after-sum adds only the level gain: a sum of 10, a current level of 2 and an
                // item level of 3 give 11. vo is non-null here because isLevelUp is set only in
                // the existing-skill branch.
                var text = _skillLevelSumGO.FindDeep("AfterSkillLevel").GetComponent<Text>();
                text.text = (unitVO.GetActiveAbilityLevelSum() + (masterVO.level - vo.level)).ToString();
            }
            else if (isNew)
            {
                // A new skill adds the item's whole level: a sum of 10 and an item level of 3 give
                // 13.
                var text = _skillLevelSumGO.FindDeep("AfterSkillLevel").GetComponent<Text>();
                text.text = (unitVO.GetActiveAbilityLevelSum() + masterVO.level).ToString();
            }
            else
            {
                var text = _skillLevelSumGO.FindDeep("AfterSkillLevel").GetComponent<Text>();
                text.text = unitVO.GetActiveAbilityLevelSum().ToString();
            }
            // Makes sure the AfterSkillLevel object is active, whichever branch set its text.
            _skillLevelSumGO.FindDeep("AfterSkillLevel", false).SetActive(true);

            //decide sla exp gauge
            Dictionary<int, int> expMaster = App.core.activeAbilityExpMasters;
            // Fill fraction within the level reached after use; a level-up always shows a full
            // gauge.
            float afterExpGugeFill = 0;
            if (isLevelUp)
            {
                afterExpGugeFill = 1;
            }
            else
            {
                // The fill is progress from the item level's threshold to the next one. With
                // thresholds of 100 at level 2 and 300 at level 3 and afterExp 150, the fill is 50
                // / 200 = 0.25. Without a next-level entry the fill stays 0, and expMaster must
                // contain masterVO.level itself.
                if (expMaster.Keys.Contains(masterVO.level + 1))
                {
                    afterExpGugeFill = (afterExp - expMaster[masterVO.level]) / (float)(expMaster[masterVO.level + 1] - expMaster[masterVO.level]);
                }
            }

            // The current gauge uses the unit's own level and exp; it stays 0 for a new skill or
            // when no next level exists.
            float currentexpGugeFill = 0;
            if (vo != null)
            {
                if (expMaster.Keys.Contains(vo.level + 1))
                {
                    currentexpGugeFill = (vo.exp - expMaster[vo.level]) / (float)(expMaster[vo.level + 1] - expMaster[vo.level]);
                }
            }

            _expGugeImage.fillAmount = afterExpGugeFill;
            _preExpGaugeImage.fillAmount = currentexpGugeFill;

            // Remaining experience to the next level: with the numbers above, 300 - 150 = 150. A
            // level-up or a missing next level shows "0".
            if (isLevelUp || !expMaster.Keys.Contains(masterVO.level + 1))
            {
                _restExpText.text = "0";
            }
            else
            {
                _restExpText.text = (expMaster[masterVO.level + 1] - afterExp).ToString();
            }
        }

        private void ShowButtons(bool isNew)
        {
            if (isNew)
            {
                acquireButton.interactable = true;
                levelUpButton.interactable = false;
            }
            else
            {
                acquireButton.interactable = false;
                levelUpButton.interactable = true;
            }
        }

        private void ShowLogos(bool isNew)
        {
            if (isNew)
            {
                acquireLogo.gameObject.SetActive(true);
                levelupLogo.gameObject.SetActive(false);
            }
            else
            {
                acquireLogo.gameObject.SetActive(false);
                levelupLogo.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Disposal runs once the scene has finished quitting.
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        /// <summary>
        /// Adds the unit's face icon and face paper paths, plus every skill icon path, to
        /// loadAssetBundleNameList.
        /// </summary>
        public void BuildLoadAsseBundleNameList(UnitVO unitVO, ItemVO itemVO)
        {
            AddUnitImageNames(unitVO);
            AddSkillKindNames(unitVO, itemVO.GetActiveAbilityMasterVO());
        }

        private void AddUnitImageNames(UnitVO unitVO)
        {
            loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
            loadAssetBundleNameList.Add(unitVO.face_paper_image_path);
        }

        private void AddSkillKindNames(UnitVO unitVO, ActiveAbilityMasterVO activeAbilityMasterVO)
        {
            // Takes the icons of all the unit's abilities and adds the item's skill icon only if
            // no existing ability already uses that name; duplicates within the unit's own list
            // are kept.
            List<string> skillIconNameList = unitVO.active_abilities.Select(vo => vo.icon_name).ToList();
            if (!skillIconNameList.Contains(activeAbilityMasterVO.icon_name))
            {
                skillIconNameList.Add(activeAbilityMasterVO.icon_name);
            }

            foreach (var iconName in skillIconNameList)
            {
                loadAssetBundleNameList.Add(AssetBundlePaths.skill_icon_path + iconName);
            }
        }

        private void OnClickAcquire()
        {
            this.LoadUseSkillItem(_unitVO, _itemVO);
        }

        private void OnClickLevelUp()
        {
            // A level-up goes through a yes/no confirmation that a book will be consumed, and only
            // the yes callback sends the request.
            YesNoWindow w = YesNoWindow.Build("確認", "スキル習得書を1個消費します\nよろしいですか？",
                () => { LoadUseSkillItem(_unitVO, _itemVO); }, null);
            WindowManager.OpenWithModal(w);
        }

        private void LoadUseSkillItem(UnitVO unitVO, ItemVO itemVO)
        {
            // The server result supplies the master data, a success flag and a new-skill flag. The
            // inventory is reloaded before either result window opens, so the window appears only
            // after that reload completes.
            App.proxy.unitProxy.UseAcquireBook(unitVO, itemVO.id, (masterVO, isSuccess, isNew) =>
            {
                App.proxy.inventoryProxy.LoadInventory(() =>
                {//この中で スキル習得成否を表すダイアログを表示
                    if (isSuccess)
                    {
                        ShowSuccessWindow(masterVO, isNew);
                    }
                    else
                    {
                        ShowFailureWindow();
                    }
                });
            });
        }

        private void ShowSuccessWindow(ActiveAbilityMasterVO masterVO, bool isNew)
        {
            var window = Instantiate(successPrefab).GetComponent<AcquireSuccessWindow>();
            // The success window receives this scene's asset map and SkillIconAsset, along with
            // the stored unit, item and post-use experience.
            window.Init(this.assetBundleNameToAssetMap, GetComponent<SkillIconAsset>(), _unitVO, _itemVO, masterVO, _afterExp, isNew);
            WindowManager.OpenWithModal(window);
        }

        private void ShowFailureWindow()
        {
            var window = Instantiate(failurePrefab).GetComponent<AcquireFailureWindow>();
            WindowManager.OpenWithModal(window);
        }
    }
}
