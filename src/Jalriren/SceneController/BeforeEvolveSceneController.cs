/*
 * Builds the screen shown before a unit evolves, with the base unit, the required items and souls,
 * and the normal and accident results side by side. The static Load asks evolveProxy for an
 * EvolveVO and then loads the scene. Its first callback queues face-icon asset names, and its
 * second stores the data through Initialize. The onBeforeEnter handler registered in Awake then
 * fills every panel, reading textures from assetBundleNameToAssetMap under the same keys. The item
 * and soul shortage flags it computes are shared with the soul tab switch and the evolve button
 * state. Confirming evolution sends the chosen soul code and the toggle state to evolveProxy and
 * then loads the Evolve scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Jalriren.Proxy;
using Jalriren.Util;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;

namespace Jalriren.SceneController {
    public class BeforeEvolveSceneController : SceneControllerBase {
        /// <summary>
        /// The two values _selectedSoulTab takes. Every check compares against SELECT_ALMIGHTY_SOUL
        /// only, so any other value is handled as the kind soul tab.
        /// </summary>
        private const int SELECT_ALMIGHTY_SOUL = 0;
        private const int SELECT_KIND_SOUL = 1;

        /// <summary>
        /// Packed color given to Utils.ConvertHexToColor for the accident panel's background, used
        /// only when an accident result exists.
        /// </summary>
        public const uint ACCIDENT_BACK_COLOR = 0xEE57FFFF;

        
        /// <summary>
        /// Set by Initialize and read by every Set method, so Initialize has to run before
        /// onBeforeEnter fires.
        /// </summary>
        private UnitVO _unitVO;
        private EvolveVO _evolveVO;
        /// <summary>
        /// Asset-bundle keys for the result face icons. An empty accident path means no accident
        /// texture was queued, so no lookup is done for it.
        /// </summary>
        private string _successFaceIconPath = string.Empty;
        private string _accidentFaceIconPath = string.Empty;
        
        private int _selectedSoulTab;

        /// <summary>
        /// Shortage flags recomputed on each entry. SetEvolveButtonInterActive combines _isLackItem
        /// with the flag for the selected soul tab.
        /// </summary>
        private bool _isLackAlMightySoul;

        private bool _isLackKindSoul;

        private bool _isLackItem;

        
        /// <summary>
        /// These serialized references are reassigned in Awake by name lookup, so any values set in
        /// the Inspector are replaced.
        /// </summary>
        [SerializeField]
        private GameObject _baseUnitGO;
        
        [SerializeField]
        private GameObject _requireMaterialsGO;
        
        [SerializeField]
        private GameObject _normalEvolveUnitGO;
        
        [SerializeField]
        private GameObject _accidentEvolveUnitGO;
        
        [SerializeField]
        private Toggle _notAccidentToggle;
        
        [SerializeField]
        private CherryButton _evolveButton;

		[SerializeField]
		private GameObject _overLevelDialogPrefab;
        
        public override string sceneName {
            get {
                // Same scene name that Load passes to LoadSceneAsync.
                return "BeforeEvolve";
            }
        }
        
        public override string explainText {
            get {
                return string.Empty;
            }
        }

        public BeforeEvolveSceneController()
            : base()
        {
        }

        protected override void Awake()
        {
            // Finds the panels by child name and wires the base unit icon's long tap once per
            // instance. Data-dependent setup is deferred to onBeforeEnter.
            base.Awake();
            _baseUnitGO = this.transform.FindDeep("BaseUnit", false);
            var unitFaceIconSimpleGO = _baseUnitGO.FindDeep("UnitFaceIconSimple", false);
            unitFaceIconSimpleGO.GetComponent<LongTap>().onLongTap += () => OnLongTapUnitIcon();
            
            _requireMaterialsGO = this.transform.FindDeep("RequireMaterials", false);
            _normalEvolveUnitGO = this.transform.FindDeep("NormalEvolveUnit", false);
            _accidentEvolveUnitGO = this.transform.FindDeep("AccidentEvolveUnit", false);
            _evolveButton = this.transform.FindDeep("EvolveButton", false).GetComponent<CherryButton>();
            
            _notAccidentToggle = this.transform.FindDeep("NotAccidentToggle", false).GetComponent<Toggle>();
            // The order matters. Items and souls set the shortage flags before
            // OnChangeSelectedSoulTab reads them to show the lack logo and enable the button.
            onBeforeEnter += () => {
                SetBaseUnit();
                SetRequireItems();
                SetRequireSouls();
                SetAfterNormalEvolveUnit();
                SetAfterAccidentEvolveUnit();
                // Each entry starts on the kind soul tab, whichever tab was selected last time.
                _selectedSoulTab = SELECT_KIND_SOUL;
                OnChangeSelectedSoulTab(_selectedSoulTab);
            };

            onReturnButtonClickDefault = () => {
                UnitDetailSceneController.Load(_unitVO, null, null, false);
            };
        }

        public static void Load(UnitVO baseUnitVO) {
            // The two temporary UnitVOs exist only to turn the success and accident face names
            // into face_icon_image_path values.
            App.proxy.evolveProxy.Show(baseUnitVO, (evolveVO) => {
				var successUnitVO = new UnitVO();
				successUnitVO.face_name = evolveVO.success_job_face_name;
				successUnitVO.face_name_avatar = successUnitVO.face_name;
				var accidentUnitVO = new UnitVO();
				accidentUnitVO.face_name = evolveVO.accident_job_face_name;
				accidentUnitVO.face_name_avatar = accidentUnitVO.face_name;
				
                SceneLoader.Instance.LoadSceneAsync("BeforeEvolve", (controller) => {
                    var c = controller as BeforeEvolveSceneController;
					
					// An accident path is passed only when accident_job_star_num is above zero.
					// Otherwise the empty string keeps it out of the load list and out of the
					// texture lookup.
					if(evolveVO.accident_job_star_num > 0) {
                        c.BuildLoadAsseBundleNameList(baseUnitVO, successUnitVO.face_icon_image_path, accidentUnitVO.face_icon_image_path);
                    } else {
                        c.BuildLoadAsseBundleNameList(baseUnitVO, successUnitVO.face_icon_image_path, string.Empty);	
                    }
                }, (controller) => {
                    var c = controller as BeforeEvolveSceneController;
					if(evolveVO.accident_job_star_num > 0) {
                        c.Initialize(baseUnitVO, evolveVO, successUnitVO.face_icon_image_path, accidentUnitVO.face_icon_image_path);
                    } else {
                        c.Initialize(baseUnitVO, evolveVO, successUnitVO.face_icon_image_path, string.Empty);	
                    }
                }, true);
            }, null, false);
        }

        /// <summary>
        /// Only stores its arguments. All display work happens later in onBeforeEnter.
        /// </summary>
        public void Initialize(
            UnitVO unitVO,
            EvolveVO evolveVO,
            string successFaceIconPath,
            string accidentIconImagePath
        ) {
            _unitVO = unitVO;
            _evolveVO = evolveVO;
            _successFaceIconPath = successFaceIconPath;
            _accidentFaceIconPath = accidentIconImagePath;
        }

        private void SetBaseUnit()
        {
            // Reads the texture under face_icon_image_path_origin, the first key
            // BuildLoadAsseBundleNameList queues.
            _baseUnitGO.GetComponent<UnitInfoGameObject>().SetData(_unitVO, assetBundleNameToAssetMap[_unitVO.face_icon_image_path_origin] as Texture2D);
        }

        /// <summary>
        /// Pairs the i-th child row of RequireItemsList with itemVOs[i]. With 3 rows and 2 items,
        /// the third row's icon is hidden and its texts are emptied. Items past the last row are
        /// neither shown nor checked.
        /// </summary>
        private void SetRequireItems()
        {
            var itemListGO = _requireMaterialsGO.FindDeep("RequireItemsList", false);

            var itemIndex = 0;
            // Reset before the loop, so the flag ends true only if a shown item is short on this
            // pass.
            _isLackItem = false;
            foreach (Transform itemTransform in itemListGO.transform) {
                var itemIconGO = itemTransform.FindDeep("ItemIcon", true);
                var itemNameTextGO = itemTransform.FindDeep("ItemNameText", false);
                var haveNumTextGO = itemTransform.FindDeep("HaveNumValue", false);
                var requireNumTextGO = itemTransform.FindDeep("RequireNumValue", false);

                var itemNameText = itemNameTextGO.GetComponent<Text>();
                var haveNumText = haveNumTextGO.GetComponent<Text>();
                var requireNumText = requireNumTextGO.GetComponent<Text>();

                if (itemIndex >= _evolveVO.itemVOs.Count) {
                    itemIconGO.SetActive(false);
                    haveNumText.text = requireNumText.text = itemNameText.text = string.Empty;
                } else {
                    // Owned count comes from the important-item inventory, compared with the
                    // item's num. For example, having 1 of 3 sets the flag and colors "1" with the
                    // highlight color.
                    var haveNum = App.proxy.inventoryProxy.GetItemNumFromImportant(_evolveVO.itemVOs[itemIndex].code);
                    var requireNum = _evolveVO.itemVOs[itemIndex].num;
                    itemIconGO.SetActive(true);
                    itemIconGO.GetComponent<ItemIcon>().SetItemIcon(_evolveVO.itemVOs[itemIndex]);
                    itemNameText.text = _evolveVO.itemVOs[itemIndex].name;
                    haveNumText.text = haveNum.ToString();
                    // Shown after the owned count. For example, "2" followed by " / 5".
                    requireNumText.text = " / " + requireNum;
                    
                    if (haveNum < requireNum) {
                        _isLackItem = true;
                        haveNumText.color = Utils.ConvertHexToColor(0xff4e4eff);
                    } else {
                        haveNumText.color = Color.white;
                    }
                }
                itemIndex++;
            }

            // The logo reflects _isLackItem, so only the rows that are shown affect it.
            var lackLogoGO = _requireMaterialsGO.FindDeep("RequireItemLabel", false).FindDeep("LackMaterialLogo", true);
            lackLogoGO.SetActive(_isLackItem);
        }

        /// <summary>
        /// Shows both required soul counts and compares each with the soul inventory. For example,
        /// owning 4 when 5 are needed sets that flag and colors the count. Both flags are computed
        /// whichever tab is selected.
        /// </summary>
        private void SetRequireSouls()
        {
            var requireSoulsGO = _requireMaterialsGO.FindDeep("Souls", false);

            var requireAlMightySoulsGO = requireSoulsGO.FindDeep("RequireAlMightySouls", false);
            var requireKindSoulsGO = requireSoulsGO.FindDeep("RequireKindSouls", false);

            var numValueGO = requireAlMightySoulsGO.FindDeep("NumValue", false);
            var almightyNumValueText = numValueGO.GetComponent<Text>();
            almightyNumValueText.text = _evolveVO.require_almighty_soul_num.ToString();

            // The almighty soul's code comes from gameInfoVO, while the kind soul's code comes
            // from the EvolveVO.
            _isLackAlMightySoul = InventoryProxy.GetItemNumFromSoul(App.core.gameInfoVO.almighty_soul_item_code) < _evolveVO.require_almighty_soul_num;
            if (_isLackAlMightySoul) {
                almightyNumValueText.color = Utils.ConvertHexToColor(0xff4e4eff);
            } else {
                almightyNumValueText.color = Color.white;
            }

            var kindNumValueGO = requireKindSoulsGO.FindDeep("NumValue", false);
            var kindNumValueText = kindNumValueGO.GetComponent<Text>();
            kindNumValueText.text = _evolveVO.require_soul_num.ToString();

            _isLackKindSoul = InventoryProxy.GetItemNumFromSoul(_evolveVO.require_soul_code) < _evolveVO.require_soul_num;
            if (_isLackKindSoul) {
                kindNumValueText.color = Utils.ConvertHexToColor(0xff4e4eff);
            } else {
                kindNumValueText.color = Color.white;
            }

            SetKindSoulImageAndLabel();
        }

        /// <summary>
        /// Sets the kind soul's icon from require_soul_code and picks a one-character label by
        /// comparing that code with five codes in gameInfoVO. Any code that matches none of them
        /// gets the final label.
        /// </summary>
        private void SetKindSoulImageAndLabel()
        {
            var requireKindSoulsGO = _requireMaterialsGO.
                FindDeep("Souls", false).
                FindDeep("RequireKindSouls", false);

            var iconImageGO = requireKindSoulsGO.FindDeep("Icon", false);
            var iconTextureRawImage = iconImageGO.GetComponent<RawImage>();

            var kindNameGO = requireKindSoulsGO.FindDeep("KindName", false);
            var kindNameText = kindNameGO.GetComponent<Text>();
            
            iconTextureRawImage.texture = App.Instance.itemIconManager.GetSoulIconTextureFromCode(_evolveVO.require_soul_code);

            if (_evolveVO.require_soul_code == App.core.gameInfoVO.sword_soul_item_code) {
                kindNameText.text = "刀";
            } else if (_evolveVO.require_soul_code == App.core.gameInfoVO.spear_soul_item_code) {
                kindNameText.text = "槍";
            } else if (_evolveVO.require_soul_code == App.core.gameInfoVO.axe_soul_item_code) {
                kindNameText.text = "斧";
            } else if (_evolveVO.require_soul_code == App.core.gameInfoVO.bow_soul_item_code) {
                kindNameText.text = "弓";
            } else if (_evolveVO.require_soul_code == App.core.gameInfoVO.magic_soul_item_code) {
                kindNameText.text = "術";
            } else {
                kindNameText.text = "癒";
            }
        }

        /// <summary>
        /// Flips between the two tabs, then reapplies the markers, colors, lack logo and button
        /// state.
        /// </summary>
        public void OnClickSelectedSoulTab()
        {
            if (_selectedSoulTab == SELECT_ALMIGHTY_SOUL) {
                _selectedSoulTab = SELECT_KIND_SOUL;
            } else {
                _selectedSoulTab = SELECT_ALMIGHTY_SOUL;
            }
            OnChangeSelectedSoulTab(_selectedSoulTab);
        }

        /// <summary>
        /// Shows the selected tab's marker, highlights its name in yellow, and shows the lack logo
        /// for that soul type only. SetEvolveButtonInterActive reads _selectedSoulTab rather than
        /// selectType, so callers assign the field first, as both callers do.
        /// </summary>
        private void OnChangeSelectedSoulTab(int selectType)
        {
            var requireSoulsGO = _requireMaterialsGO.FindDeep("Souls", false);

            var selectedTabGO = requireSoulsGO.FindDeep("SelectedTab", false);
            var isAlmightySoul = selectType == SELECT_ALMIGHTY_SOUL;
            
            var kindSoulTabGO = selectedTabGO.FindDeep("KindSoulTab", true);
            var almightySoulTabGO = selectedTabGO.FindDeep("AlMightySoulTab", true);
            
            kindSoulTabGO.SetActive(!isAlmightySoul);
            almightySoulTabGO.SetActive(isAlmightySoul);

            var requireAlMightySoulsGO = requireSoulsGO.FindDeep("RequireAlMightySouls", false);
            var requireKindSoulsGO = requireSoulsGO.FindDeep("RequireKindSouls", false);

            var kindNameText = requireKindSoulsGO.FindDeep("KindName", false).GetComponent<Text>();
            var almightyNameText = requireAlMightySoulsGO.FindDeep("KindName", false).GetComponent<Text>();

            var lackLogoGO = _requireMaterialsGO.
                FindDeep("RequireSoulsLabel", false).
                FindDeep("LackSoulLogo", true);

            if (isAlmightySoul) {
                almightyNameText.color = Color.yellow;
                kindNameText.color = Color.white;
                
                lackLogoGO.SetActive(_isLackAlMightySoul);
            } else {
                almightyNameText.color = Color.white;
                kindNameText.color = Color.yellow;

                lackLogoGO.SetActive(_isLackKindSoul);
            }

            SetEvolveButtonInterActive();
        }

        /// <summary>
        /// Only the selected soul type counts. For example, lacking kind souls but not almighty
        /// souls, with enough items, enables the button only on the almighty tab.
        /// </summary>
        private void SetEvolveButtonInterActive()
        {
            if (_selectedSoulTab == SELECT_ALMIGHTY_SOUL) {
                _evolveButton.SetInterActive(!_isLackAlMightySoul && !_isLackItem);
            } else {
                _evolveButton.SetInterActive(!_isLackKindSoul && !_isLackItem);
            }
        }

        /// <summary>
        /// Fills the normal result panel from the success_job fields of the EvolveVO.
        /// </summary>
        private void SetAfterNormalEvolveUnit()
        {
            var jobNameTextGO = _normalEvolveUnitGO.FindDeep("JobNameText", false);
            jobNameTextGO.GetComponent<Text>().text = _evolveVO.success_job_name;

            var levelValueTextGO = _normalEvolveUnitGO.FindDeep("LevelValue", false);
            levelValueTextGO.GetComponent<Text>().text = "Lv." + _evolveVO.success_job_level;

            var expGaugeGO = _normalEvolveUnitGO.FindDeep("ExpGauge", false);
            // Fraction of exp toward the next level. For example, 30 of 120 gives a fill of 0.25.
            expGaugeGO.GetComponent<Image>().fillAmount = (float)_evolveVO.success_job_exp / _evolveVO.success_job_next_exp;

            var jobKindIconGO = _normalEvolveUnitGO.FindDeep("JobKindIcon", false);
            jobKindIconGO.GetComponent<JobKindIcon>().SetJobKindIconFromJobKind(_evolveVO.success_job_kind);
            
            var rarityStarsGO = _normalEvolveUnitGO.FindDeep("RarityStars", false);
            rarityStarsGO.GetComponent<RarityStars>().InstantiateRarityStars(_evolveVO.success_job_rarity);

            var bonusIconGO = _normalEvolveUnitGO.FindDeep("BonusIcon", false);
            // The bonus icon is built from the base unit, not from the result job.
            bonusIconGO.GetComponent<BonusIcon>().SetBonusIcon(_unitVO);

            var afterUnitFaceIcon = _normalEvolveUnitGO.FindDeep("UnitFaceIconSimple", false).GetComponent<UnitFaceIcon>();
            afterUnitFaceIcon.SetJobKindColor(_evolveVO.success_job_kind);
            // Uses the texture queued under _successFaceIconPath by BuildLoadAsseBundleNameList.
            afterUnitFaceIcon.SetUnitIcon(assetBundleNameToAssetMap[_successFaceIconPath] as Texture2D);
			// Assigned rather than added, so repeated entries replace the handler instead of
			// stacking it.
			afterUnitFaceIcon.onLongTap = () => {
				OnLongTapAfterEvolveUnitIcon(_evolveVO.success_job_code);
			};

            var rateImageGO = _normalEvolveUnitGO.FindDeep("RateImages", false);
            SetRateImages(rateImageGO, _evolveVO.success_job_star_num);
        }

        /// <summary>
        /// Expects children named Image0 to Image9. The first starNum images are enabled and the
        /// rest disabled, so 3 turns on Image0 to Image2, and 0 or less turns all of them off.
        /// </summary>
        private void SetRateImages(GameObject rateImageGO, int starNum)
        {
            var rateImages = new Image[10];
            for (var i = 0; i < rateImages.Length; i++) {
                rateImages[i] = rateImageGO.FindDeep("Image" + i, false).GetComponent<Image>();
            }

            var index = 0;
            for (; index < starNum; index++) {
                rateImages[index].enabled = true;
            }
            for (; index < rateImages.Length; index++) {
                rateImages[index].enabled = false;
            }
        }

        private void SetAfterAccidentEvolveUnit()
        {
            var afterUnitFaceIcon = _accidentEvolveUnitGO.FindDeep("UnitFaceIconSimple", true).GetComponent<UnitFaceIcon>();
            // Cleared first, so the panel has no long tap when there is no accident result.
            afterUnitFaceIcon.onLongTap = null;

            // With no accident result, the panel gets a plain background and the no-accident
            // toggle and all children are hidden. The else branch shows them again, since the same
            // instance may be entered again with different data.
            if (_evolveVO.accident_job_star_num <= 0) {
                _accidentEvolveUnitGO.GetComponent<Image>().color = Color.white;
                _notAccidentToggle.gameObject.SetActive(false);
                foreach (Transform childTransform in _accidentEvolveUnitGO.transform) {
                    childTransform.gameObject.SetActive(false); 
                }
            } else {
                _accidentEvolveUnitGO.GetComponent<Image>().color = Utils.ConvertHexToColor(ACCIDENT_BACK_COLOR);
                _notAccidentToggle.gameObject.SetActive(true);
                foreach (Transform childTransform in _accidentEvolveUnitGO.transform) {
                    childTransform.gameObject.SetActive(true); 
                }
                var jobNameTextGO = _accidentEvolveUnitGO.FindDeep("JobNameText", false);
                jobNameTextGO.GetComponent<Text>().text = _evolveVO.accident_job_name;

                var levelValueTextGO = _accidentEvolveUnitGO.FindDeep("LevelValue", false);
                levelValueTextGO.GetComponent<Text>().text = "Lv." + _evolveVO.accident_job_level;

                var expGaugeGO = _accidentEvolveUnitGO.FindDeep("ExpGauge", false);
                expGaugeGO.GetComponent<Image>().fillAmount = (float)_evolveVO.accident_job_exp / _evolveVO.accident_job_next_exp;

                var jobKindIconGO = _accidentEvolveUnitGO.FindDeep("JobKindIcon", false);
                jobKindIconGO.GetComponent<JobKindIcon>().SetJobKindIconFromJobKind(_evolveVO.accident_job_kind);

                var rarityStarsGO = _accidentEvolveUnitGO.FindDeep("RarityStars", false);
                rarityStarsGO.GetComponent<RarityStars>().InstantiateRarityStars(_evolveVO.accident_job_rarity);

                var bonusIconGO = _accidentEvolveUnitGO.FindDeep("BonusIcon", false);
                bonusIconGO.GetComponent<BonusIcon>().SetBonusIcon(_unitVO);

                afterUnitFaceIcon.SetJobKindColor(_evolveVO.accident_job_kind);
                // Skips the texture lookup when no accident icon path was stored.
                if (_accidentFaceIconPath != string.Empty) {
                    afterUnitFaceIcon.SetUnitIcon(assetBundleNameToAssetMap[_accidentFaceIconPath] as Texture2D);
                }
				afterUnitFaceIcon.onLongTap = () => {
					OnLongTapAfterEvolveUnitIcon(_evolveVO.accident_job_code);
				};

				var rateImageGO = _accidentEvolveUnitGO.FindDeep("RateImages", false);
				SetRateImages(rateImageGO, _evolveVO.accident_job_star_num);
            }
        }

        public void OnClickEvolveButton()
        {
            int useSoulCode;
            // The toggle and soul choice are read at click time and captured by the confirm
            // callbacks, so later changes while the dialog is open are not used.
            var dontAccident = _notAccidentToggle.isOn;

            if (_selectedSoulTab == SELECT_ALMIGHTY_SOUL) {
                useSoulCode = App.core.gameInfoVO.almighty_soul_item_code;
            } else {
                useSoulCode = _evolveVO.require_soul_code;
            }

			// 式姫が100以下の場合
			if (_unitVO.job_level <= 100) {
				// Units at level 100 or below get a plain yes/no confirmation. Higher levels get
				// an OverLevelDialog instance built from the prefab instead. Both confirm into
				// Evolve with the same arguments.
				WindowManager.OpenWithModal(YesNoWindow.Build(
					"進化",
					"選択した式姫を進化させますか？",
					() => this.Evolve(dontAccident, useSoulCode),
					null,
					"はい",
					"いいえ",
					true
				), true);
			} else {
				var dialogObj = (Instantiate(_overLevelDialogPrefab) as GameObject).GetComponent<OverLevelDialog>();
				dialogObj.Initialize(() => this.Evolve(dontAccident, useSoulCode));
				WindowManager.OpenWithModal(dialogObj, true);
			}
        }

        private void Evolve(bool dontAccident, int useSoulCode)
        {
            // After the evolve result arrives, avatarProxy.PutOff runs on the returned unit before
            // the Evolve scene loads with that unit and its story data.
            App.proxy.evolveProxy.Evolve(_unitVO, dontAccident, useSoulCode, (unitVO, storyVO, partyAlert) => {
                App.proxy.avatarProxy.PutOff(unitVO, () => {
                    SceneLoader.Instance.LoadSceneAsync("Evolve", (controller) => {
                        var c = controller as EvolveSceneController;
                        c.BuildLoadAsseBundleNameList();
                    }, (controller) => {
                        var c = controller as EvolveSceneController;
                        c.Initialize(unitVO, storyVO);
                    }, true);
                });
            }, false);
        }

        private void OnLongTapUnitIcon()
        {
            // Ignores long taps that arrive before Initialize has set the unit.
            if (_unitVO == null) { return; }

            // Leaving the detail screen calls Load again, which fetches the evolve data anew
            // instead of reusing this instance's state.
            UnitDetailSceneController.Load(_unitVO, App.core.unitVOs, () => {
                Load(_unitVO);
            }, true);
        }
		
        private void OnLongTapAfterEvolveUnitIcon(int jobCode)
        {
            // A job code of 0 is ignored, so no catalog lookup is made for it.
            if (jobCode == 0L) { return; }

            App.proxy.shikihimeCatalogProxy.Info(jobCode, (shikihimeCatalogVO) => {
                ShikihimeCatalogDetailSceneController.Load(shikihimeCatalogVO, 0f, () => {
                    Load(_unitVO);
                }, true);
            });
        }

        /// <summary>
        /// Queues the keys in the order base icon, success icon, then the accident icon only if its
        /// path is non-empty. The default empty argument behaves the same as passing string.Empty.
        /// </summary>
        public void BuildLoadAsseBundleNameList(UnitVO unitVO, string successFaceIconPath, string accidentFaceIconPath = "")
        {
            loadAssetBundleNameList.Add(unitVO.face_icon_image_path_origin);
            loadAssetBundleNameList.Add(successFaceIconPath);
            if (accidentFaceIconPath != string.Empty) {
                loadAssetBundleNameList.Add(accidentFaceIconPath);
            }
        }

        protected override void OnQuitCompleteLocal()
        {
            // Disposal is triggered by the quit completing. Dispose itself only defers to the base
            // class.
            this.Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
