/*
 * Builds the summon selection list scene, sorting summon entries into six rarity tabs. Load
 * fetches the summon list and registers each face icon path through BuildLoadAsseBundleNameList.
 * It then calls Initialize, which instantiates one list item per entry into the matching tab.
 * Awake must run first: it collects the six tab scroll views into _rareNodes and the six toggles
 * into _rareToggles in the same order, so one index addresses both lists. Lifecycle hooks turn
 * scroll inertia on and off around entering and quitting, and Dispose destroys the created items
 * and clears the asset list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.SceneController;
using Jalriren.Sound;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.UI;

namespace Jalriren.SceneController {
public class SelectListSceneController : SceneControllerBase {
    #region Fields
    [SerializeField]
    private GameObject _selectSummonItemListPrefab;
    [SerializeField]
    private GameObject __selectSummonWindowPrefab;
    /// <summary>
    /// Static copy of the serialized prefab, set in Awake so other code can read it through
    /// selectSummonWindowPrefab without a controller reference; it stays null until a SelectList
    /// scene has run Awake.
    /// </summary>
    public static GameObject _selectSummonWindowPrefab;
    [SerializeField]
    private SEContainer _tabClickSE;
    private List<SummonVO> _summonVOs;
    private List<RareNode> _rareNodes;
    private List<GameObject> _rareToggles;
    /// <summary>
    /// Vertical anchored positions of a tab's Rarity icon: raised for the selected tab, lowered for
    /// the others.
    /// </summary>
    private const float TAB_RARITY_ICON_DEFAULT_POSY = -5.0f;
    private const float TAB_RARITY_ICON_SELECTED_POSY = 5.0f;
    #endregion
    #region Properties
    public override string sceneName {
        get {
            return "SelectList";
        }
    }
    public override string explainText {
        get {
            return string.Empty;
        }
    }

    public static GameObject selectSummonWindowPrefab {
        get {
            return _selectSummonWindowPrefab;
        }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Relies on assetBundleNameToAssetMap already holding each face_icon_image_path, which Load
    /// arranges by building the name list in its first callback.
    /// </summary>
    public void Initialize(List<SummonVO> summonVOs) {
        _summonVOs = summonVOs;
        foreach (var summonVO in _summonVOs) {
            GameObject summonItemListGo = GameObject.Instantiate(_selectSummonItemListPrefab);
            // Tab choice: special entries go to index 5; otherwise (rarity - 1) / 2 in integer
            // division, so rarity 1-2 maps to 0, 3-4 to 1 and 5-6 to 2. Rarity 7-10 gives 3 or 4,
            // which are moved to 5, and rarity 11 or more goes to 0. Rarity 0 or below stays at 0,
            // so indices 3 and 4 receive no items here.
            int toggleIndex = 0;
            if (summonVO.special == true) {
                toggleIndex = 5;
            } else if (summonVO.summonUnitVO.rarity > 0) {
                toggleIndex = (summonVO.summonUnitVO.rarity - 1) / 2;
                if (toggleIndex >= 5) {
                    toggleIndex = 0;
                }
                if (toggleIndex == 3 || toggleIndex == 4) {
                    toggleIndex = 5;
                }
            }
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the new parent.
            summonItemListGo.transform.SetParent(_rareNodes[toggleIndex]._scrollViewContentGO.transform, false);
            summonItemListGo.GetComponent<global::Scenes.SummonMenu.Select.SelectSummonListItem>().SetSelectSummonItem(summonVO, (Texture2D)assetBundleNameToAssetMap[summonVO.summonUnitVO.face_icon_image_path], OnLongTapUnitIcon);
            // Only in the index-5 tab, entries whose has_item_num is 0 are hidden.
            if (toggleIndex == 5 && summonItemListGo.GetComponent<global::Scenes.SummonMenu.Select.SelectSummonListItem>().ShikihimeExists() == false) {
                summonItemListGo.SetActive(false);
            }
        }
    }

    protected override void Awake() {
        base.Awake();

        _rareNodes = new List<SelectListSceneController.RareNode>();
        _rareToggles = new List<GameObject>();

        // Six nodes, i from 0 to 5, are found by the names SelectListScrollViewRare1 to Rare6;
        // this order is the tab index used everywhere else.
        for (int i = 0; i <= 5; i++) {
            RareNode rareNode = new RareNode();
            GameObject go = rootGO.FindDeep("SelectListScrollViewRare" + (i + 1).ToString());
            rareNode._unitListScrollViewGO = go;
            rareNode._scrollRect = go.GetComponent<ScrollRect>();
            rareNode._scrollViewContentGO = go.FindDeep("Content");
           _rareNodes.Add(rareNode);
        }
        // Toggle numbers are 1-based (ToggleRare1 to ToggleRare6) and are added to _rareToggles in
        // this order, matching _rareNodes.
        this.InitToggleHandle("ToggleRare", 1, this.OnToggleChangeRarity1);
        this.InitToggleHandle("ToggleRare", 2, this.OnToggleChangeRarity2);
        this.InitToggleHandle("ToggleRare", 3, this.OnToggleChangeRarity3);
        this.InitToggleHandle("ToggleRare", 4, this.OnToggleChangeRarity4);
        this.InitToggleHandle("ToggleRare", 5, this.OnToggleChangeRarity5);
        this.InitToggleHandle("ToggleRare", 6, this.OnToggleChangeRarity6);

        _selectSummonWindowPrefab = __selectSummonWindowPrefab;
        // In tutorial mode an overlay is entered before the scene is shown.
        onBeforeEnter += () => {
            if (App.core.playerVO.is_tutorial) {
                SceneLoader.Instance.EnterOverlay();
            }
        };
        onEnterComplete += () => {
            foreach (SelectListSceneController.RareNode node in this._rareNodes) {
                node._scrollRect.inertia = true;
            }
            // During the tutorial the first tab's ScrollRect is disabled and pinned to a computed
            // position; otherwise the first tab scrolls normally.
            if (App.core.playerVO.is_tutorial) {
                _rareNodes[0]._scrollRect.enabled = false;
                _rareNodes[0]._scrollRect.verticalNormalizedPosition = CalcVerticalNormalizedPosition();
            } else {
                _rareNodes[0]._scrollRect.enabled = true;
            }
        };
        // Inertia is switched off before quitting and back on after entering, so it is only active
        // while the scene is shown.
        onBeforeQuit += () => {
            foreach (SelectListSceneController.RareNode node in this._rareNodes) {
                node._scrollRect.inertia = false;
            }
        };
        onReturnButtonClickDefault = () => {
            SummonIntroductionSceneController.Load();
        };
    }

    /// <summary>
    /// Adds one face icon path per entry; Dispose clears the list, so entries from an earlier visit
    /// do not pile up.
    /// </summary>
    public void BuildLoadAsseBundleNameList(List<SummonVO> summonVOs) {
        foreach (var summonVO in summonVOs) {
            loadAssetBundleNameList.Add(summonVO.summonUnitVO.face_icon_image_path);
        }
    }

    protected override void OnQuitCompleteLocal() {
        Dispose();
    }

    #endregion
    #region Loader

    /// <summary>
    /// LoadSceneAsync gets two callbacks: the first only registers asset names, and the second
    /// builds the list items from the same summonVOs using those assets.
    /// </summary>
    public static void Load() {
        App.proxy.summonProxy.SummonList(
        (List<SummonVO> summonVOs) => {
            SceneLoader.Instance.LoadSceneAsync("SelectList", (SceneControllerBase controller) => {
                SelectListSceneController selectListController = controller as SelectListSceneController;
                selectListController.BuildLoadAsseBundleNameList(summonVOs);
            }, (SceneControllerBase controller) => {
                SelectListSceneController selectListController = controller as SelectListSceneController;
                selectListController.Initialize(summonVOs);
            }, true);
        });
    }
    #endregion

    #region Callback

    /// <summary>
    /// Ignored during the tutorial. Otherwise it fetches catalog info by job_code and opens the
    /// detail scene, whose return callback reopens this list through Load and so refetches the
    /// summon list.
    /// </summary>
    private void OnLongTapUnitIcon(UnitVO unitVO) {
        if (App.core.playerVO.is_tutorial) {
            return;
        }
        App.proxy.shikihimeCatalogProxy.Info(unitVO.job_code, (ShikihimeCatalogVO shikihimeCatalogVO) => {
            ShikihimeCatalogDetailSceneController.Load(shikihimeCatalogVO, 0.0f, () => {
                Load();
            }, true);
        });
    }
    #endregion

    #region implement
    /// <summary>
    /// Destroys every child under each tab's content, then clears the asset name list before base
    /// cleanup.
    /// </summary>
    public override void Dispose() {
        foreach (var node in _rareNodes) {
            foreach (Transform transform in node._scrollViewContentGO.transform) {
                GameObject.Destroy(transform.gameObject);
            }
        }
        loadAssetBundleNameList.Clear();
        base.Dispose();
    }
    #endregion

    #region toggle
    private void InitToggleHandle(string name, int index, UnityAction<bool> func) {
        GameObject toggle = rootGO.FindDeep(name + index.ToString());
        toggle.GetComponent<Toggle>().onValueChanged.AddListener(func);
        _rareToggles.Add(toggle);
    }

    private void OnToggleChangeRarity1(bool flag) {
        if (flag == true) {
            this.UpdateRareWindow(1);
        }
    }

    private void OnToggleChangeRarity2(bool flag) {
        if (flag == true) {
            this.UpdateRareWindow(2);
        }
    }

    private void OnToggleChangeRarity3(bool flag) {
        if (flag == true) {
            this.UpdateRareWindow(3);
        }
    }

    private void OnToggleChangeRarity4(bool flag) {
        if (flag == true) {
            this.UpdateRareWindow(4);
        }
    }

    private void OnToggleChangeRarity5(bool flag) {
        if (flag == true) {
            this.UpdateRareWindow(5);
        }
    }

    private void OnToggleChangeRarity6(bool flag) {
        if (flag == true) {
            this.UpdateRareWindow(6);
        }
    }

    /// <summary>
    /// index is 1-based, as passed by the toggle handlers; only the matching tab is shown and plays
    /// the click sound, while every other tab is hidden with its icon lowered.
    /// </summary>
    private void UpdateRareWindow(int index) {
        for (int i = 0; i < _rareNodes.Count; ++i) {
            if (i == (index - 1)) {
                _tabClickSE.PlaySE();
                _rareToggles[i].FindDeep("Rarity").GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, TAB_RARITY_ICON_SELECTED_POSY);
                this.SetActive(_rareNodes[i]._unitListScrollViewGO, true);
            } else {
                _rareToggles[i].FindDeep("Rarity").GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, TAB_RARITY_ICON_DEFAULT_POSY);
                this.SetActive(_rareNodes[i]._unitListScrollViewGO, false);
            }
        }
    }

    /// <summary>
    /// Calls SetActive only when the state would change.
    /// </summary>
    private void SetActive(GameObject go, bool flag) {
        if (go.activeSelf != flag) {
            go.SetActive(flag);
        }
    }

    /// <summary>
    /// Subtracts 1 and 5 from the first tab's child count and returns 1 - 1/n clamped to 0..1, e.g.
    /// 16 children give n = 10 and 0.9. With exactly 6 children n is 0, 1/0 is positive infinity
    /// and the result clamps to 0. With fewer children n is negative and the result clamps to 1.
    /// </summary>
    private float CalcVerticalNormalizedPosition() {
        int childNum = _rareNodes[0]._scrollViewContentGO.transform.childCount;
        childNum -= 1;
        childNum -= 5;
        float num = 1.0f / childNum;
        return Mathf.Clamp01(1.0f - num);
    }

    #endregion

    /// <summary>
    /// References for one rarity tab: its scroll view object, its ScrollRect and the content object
    /// that parents the list items.
    /// </summary>
    private class RareNode {
        public GameObject _unitListScrollViewGO;
        public ScrollRect _scrollRect;
        public GameObject _scrollViewContentGO;
    }
}
}
