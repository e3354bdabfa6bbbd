/*
 * Shows a finished compose: the resulting unit's info, face icon, skill and magic ability lists,
 * ability counts and overall status. Initialize stores the result and the pre-compose unit; the
 * onBeforeEnter handler set in Awake reads both. Icon textures come from
 * assetBundleNameToAssetMap, keyed by paths that BuildLoadAsseBundleNameList registered. Continue
 * and Close both reload player and unit data. Continue then goes back to material selection with
 * the result as the base, and Close opens the unit detail view.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Scenes.ExpeditionMenu.Battle;
using System.Diagnostics.CodeAnalysis;

namespace Jalriren.SceneController
{
    [SuppressMessage("Microsoft.Naming", "CA1706:ShortAcronymsShouldBeUppercase", Justification = "iOS ONLY project.")]
    public class ComposeResultSceneController : SceneControllerBase
    {
        [SerializeField] DetailStatuses _detailStatuses;
        [SerializeField] GameObject _baseInfoGO;
        [SerializeField] GameObject _abilitiesListGO;
        [SerializeField] GameObject _unitFaceIconSimple;
        [SerializeField] GameObject _skillsListGO;
        [SerializeField] GameObject _magicsListGO;
        [SerializeField] GameObject _activeAbilityNumGO;
        [SerializeField] GameObject _activeAbilityLevelSumGO;
        [SerializeField] GameObject _abilitiesListItemPrefab;
        [SerializeField] GameObject _skillIconAssetsPrefab;

        /// <summary>
        /// Instance created from _skillIconAssetsPrefab on enter; Dispose destroys it and clears
        /// the field.
        /// </summary>
        SkillIconAsset _skillIconAsset;
        UnitVO _unitVO;
        /// <summary>
        /// Unit state from before the compose, read only to find the previous version of upgraded
        /// abilities.
        /// </summary>
        UnitVO _preUnitVO;

        public override DisplayType displayType
        {
            get { return DisplayType.Fullscreen; }
        }
        public override string sceneName
        {
            get { return "ComposeResult"; }
        }

        public override string bgmName
        {
            get
            {
                return "summon";
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // This runs at scene entry and needs _unitVO to be set through Initialize beforehand.
            // The face icon lookup needs face_icon_image_path among the loaded assets.
            onBeforeEnter += () =>
            {
                _skillIconAsset = Instantiate(_skillIconAssetsPrefab).GetComponent<SkillIconAsset>();

                _baseInfoGO.GetComponent<UnitInfoGameObject>().SetData(_unitVO, null);
                _unitFaceIconSimple.GetComponent<UnitFaceIcon>().Initialize(_unitVO, (Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path]);
                //取得能力一覧のインスタンス生成
                InstantiateAbilities();
                //能力の数等を取得見
                InstantiateActiveAbilityInfo();

                //総合力、能力一覧のスクロールの初期化
                InitializeDetailStatuses();
            };
        }

        public void Initialize(UnitVO unitVO, UnitVO preUnitVO)
        {
            _unitVO = unitVO;
            _preUnitVO = preUnitVO;

        }

        /// <summary>
        /// Old entries are cleared before rebuilding. The list content is then moved to y = 0 so it
        /// opens scrolled to the top.
        /// </summary>
        private void InstantiateAbilities()
        {
            ClearAbilitiesList();
            // 習得中のアクティブ能力一覧生成
            InstantiateActiveAbilities();

            var content = _abilitiesListGO.GetComponent<ScrollRect>().content;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
        }

        private void InstantiateActiveAbilityInfo()
        {
            _activeAbilityNumGO.GetComponent<Text>().text = "[技][術]習得数:" + _unitVO.GetActiveAbilityNum().ToString();
            _activeAbilityLevelSumGO.GetComponent<Text>().text = "SLv:" + _unitVO.GetActiveAbilityLevelSum().ToString();
        }

        private void InstantiateActiveAbilities()
        {
            if (_unitVO.active_abilities != null)
            {
                var skillLabelGO = _abilitiesListGO.FindDeep("SkillLabel");
                var magicLabelGO = _abilitiesListGO.FindDeep("MagicLabel");
                // Sorting on a bool in descending order puts abilities that
                // AbleToSetActiveAbilityCheck accepts before those it rejects. Each label and
                // container is turned on only when an item of its kind appears, so an empty
                // category stays hidden.
                _unitVO.active_abilities.OrderByDescending(activeAbilityVO => _unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO)).ForEach(activeAbilityVO =>
                {
                    var activeAbility = Instantiate(_abilitiesListItemPrefab);
                    if (activeAbilityVO.magic_flg)
                    {
                        if (!magicLabelGO.activeSelf) magicLabelGO.SetActive(true);
                        if (!_magicsListGO.activeSelf) _magicsListGO.SetActive(true);
                        activeAbility.transform.SetParent(_magicsListGO.transform, false);
                    }
                    else
                    {
                        if (!skillLabelGO.activeSelf) skillLabelGO.SetActive(true);
                        if (!_skillsListGO.activeSelf) _skillsListGO.SetActive(true);
                        activeAbility.transform.SetParent(_skillsListGO.transform, false);
                    }
                    //強化済み能力であるかのチェック
                    ActiveAbilityVO preActiveAbility = null;
                    // For an upgraded ability, the match is the first ability of the same kind in
                    // _preUnitVO. That unit and its ability list must be non-null here; if no kind
                    // matches, preActiveAbility stays null.
                    if (activeAbilityVO.compose_upgraded)
                    {
                        preActiveAbility = _preUnitVO.active_abilities.FirstOrDefault(a => a.kind == activeAbilityVO.kind);
                    }
                    //習得済み能力であるかのチェック
                    bool isAlreadySetting = false;
                    // True when any ability of the same kind on the result unit has is_set.
                    if (_unitVO.active_abilities != null) {
                        isAlreadySetting = _unitVO.active_abilities.FirstOrDefault(
                            vo => vo.is_set && vo.kind == activeAbilityVO.kind) != null;
                    }
                    activeAbility.GetComponent<Scenes.UnitMenu.EstimateAbilitiesList.EstimateAbilitiesListItem>()
                        .SetActiveData(activeAbilityVO, (Texture2D)assetBundleNameToAssetMap[activeAbilityVO.icon_image_path], _skillIconAsset, _unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO), isAlreadySetting, preActiveAbility);
                });
            }
        }

        private void InitializeDetailStatuses()
        {
            _detailStatuses.Initialize(DetailStatusesVO.BuildDetailStatusesVOFromUnitVO(_unitVO), null, 0);
        }

        public void OnClickContinueButton()
        {
            // Material selection starts with a new empty list, and the result unit becomes the new
            // base.
            var emptyUnitVOs = new List<UnitVO>();
            // Player data, then unit details, are reloaded before the scene change, so the next
            // scene builds from refreshed data.
            App.proxy.playerProxy.LoadSelf(() => {
                App.proxy.unitProxy.LoadSelfUnitsDetail(() =>
                {
                    SceneLoader.Instance.LoadSceneAsync(
                        "ComposeMaterialUnitSelect",
                        (controller) =>
                        {
                            var materialUnitSelectSceneController =
                                controller as ComposeMaterialUnitSelectSceneController;
                            materialUnitSelectSceneController.BuildLoadAsseBundleNameList();
                        },
                        (controller) =>
                        {
                            var materialUnitSelectSceneController =
                                controller as ComposeMaterialUnitSelectSceneController;
                            materialUnitSelectSceneController.Initialize(_unitVO, emptyUnitVOs);
                        }
                    );
                });
            });
        }

        /// <summary>
        /// 閉じるボタン
        /// ユニット詳細へ戻る
        /// </summary>
        public void OnClickCloseButton()
        {
            App.proxy.playerProxy.LoadSelf(() =>
            {
                App.proxy.unitProxy.LoadSelfUnitsDetail(() =>
                {
                    // No unit list or return callback is passed to the detail view.
                    UnitDetailSceneController.Load(_unitVO, null, null, false);
                });
            });
        }

        /// <summary>
        /// Hides both labels and both containers and destroys every item built in the skill and
        /// magic lists. It is used both before a rebuild and on Dispose.
        /// </summary>
        private void ClearAbilitiesList()
        {
            _abilitiesListGO.FindDeep("SkillLabel").SetActive(false);
            _abilitiesListGO.FindDeep("MagicLabel").SetActive(false);

            foreach (Transform child in _skillsListGO.transform) Destroy(child.gameObject);
            foreach (Transform child in _magicsListGO.transform) Destroy(child.gameObject);
            _skillsListGO.SetActive(false);
            _magicsListGO.SetActive(false);
        }

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        /// <summary>
        /// Registers the face icon and each active ability icon path. These are the keys the enter
        /// handler later reads from assetBundleNameToAssetMap.
        /// </summary>
        public void BuildLoadAsseBundleNameList(UnitVO unitVO)
        {
            loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
            if (unitVO.active_abilities != null)
            {
                unitVO.active_abilities.ForEach(activeAbilityVO =>
                {
                    loadAssetBundleNameList.Add(activeAbilityVO.icon_image_path);
                });
            }
        }

        /// <summary>
        /// The field is cleared after destroying the asset instance, so a second Dispose skips it.
        /// </summary>
        public override void Dispose()
        {
            ClearAbilitiesList();
            if (_skillIconAsset != null) 
            {
                Destroy(_skillIconAsset.gameObject);
                _skillIconAsset = null;
            }
            base.Dispose();
        }
    }
}
