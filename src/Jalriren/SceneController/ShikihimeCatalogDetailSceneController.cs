/*
 * Shows the detail screen for one catalog entry as three carousel pages: unit info, statuses and
 * abilities. Load first queues the unit's asset bundle paths through BuildLoadAsseBundleNameList.
 * Once the scene is ready, Load calls Initialize, which reads those loaded assets back from
 * assetBundleNameToAssetMap to fill each page. The list scroll position passed in is kept so that
 * closing can reopen the list at the same place. Dispose destroys the children instantiated into
 * the info and ability containers, so a later visit starts from empty containers.
 */
namespace Jalriren.SceneController {
  using Jalriren.VO;
  using System;
  using UnityEngine;
  using Jalriren.UI;
  using Jalriren.Core;

  public class ShikihimeCatalogDetailSceneController : SceneControllerBase {
    [SerializeField] private GameObject     _page1GO;
    [SerializeField] private GameObject     _page2GO;
    [SerializeField] private GameObject     _page3GO;
    [SerializeField] private GameObject     _shikihimeInfoGO;
    [SerializeField] private DetailStatuses _detailStatuses;
    [SerializeField] private CarouselRect   _carousel;
    [SerializeField] private GameObject     _uiIndicatorGO;

    private UnitVO                  _unitVO;
    private ShikihimeCatalogVO      _shikihimeCatalogVO;
    /// <summary>
    /// Vertical scroll offset of the list scene. It is passed back to
    /// ShikihimeCatalogListSceneController.Load when no close action was given.
    /// </summary>
    private float                   _catalogListPosition;
    private bool                    _isShowOnlySkill            = false;
    private Action                  _onClickCloseButtonAction   = null;

    public override string sceneName {
      get {
        return "ShikihimeCatalogDetail";
      }
    }

    public override DisplayType displayType {
      get {
        return DisplayType.Fullscreen;
      }
    }

    protected override void Awake() {
      base.Awake();
      onBeforeEnter += () => {
        // Skill-only mode starts on index 2, the abilities page, because Initialize deactivates
        // pages 1 and 2 in that mode. Otherwise the carousel opens on the first page.
        if(_isShowOnlySkill) {
          _carousel.SetForceIndexPosition(2);
        } else {
          _carousel.SetForceIndexPosition(0);
        }
      };
    }

    public void Initialize(ShikihimeCatalogVO shikihimeCatalogVO, float position, Action onClickCloseButtonAction, bool isShowOnlySkill = false) {
      _shikihimeCatalogVO           = shikihimeCatalogVO;
      _unitVO                       = shikihimeCatalogVO.unitVO;
      _catalogListPosition          = position;
      _onClickCloseButtonAction     = onClickCloseButtonAction;
      _isShowOnlySkill              = isShowOnlySkill;

      // In skill-only mode only the info panel and page 3 stay active, and the page indicator is
      // hidden.
      _page1GO.SetActive(!_isShowOnlySkill);
      _page2GO.SetActive(!_isShowOnlySkill);
      _uiIndicatorGO.SetActive(!_isShowOnlySkill);


      // Each Set step looks up assetBundleNameToAssetMap by a path added in
      // BuildLoadAsseBundleNameList, so Initialize must run after those bundles have loaded.
      SetShikihimeInfo();
      SetPage1();
      SetPage2();
      SetPage3();
    }

    private void SetShikihimeInfo() {
      var instance = _shikihimeInfoGO.GetComponent<ShikihimeCatalogUnitInfo>();
      instance.SetData(_shikihimeCatalogVO, (GameObject)assetBundleNameToAssetMap[_unitVO.face_scene_image_path], _isShowOnlySkill);
    }

    private void SetPage1() {
      var PageInstance = _page1GO.GetComponent<ShikihimeCatalogUnitDetail>();
      PageInstance.SetData(_shikihimeCatalogVO.unitVO, (GameObject)assetBundleNameToAssetMap[_unitVO.chip_path]);
    }

    private void SetPage2() {
      _detailStatuses.Initialize(DetailStatusesVO.BuildDetailStatusesVOFromUnitVO(_unitVO));
      // The statuses panel's display type switch is hidden on this screen.
      _detailStatuses.FindDeep("DisplayTypeSwitch").SetActive(false);
    }

    private void SetPage3() {
      var instance = _page3GO.GetComponent<ShikihimeCatalogAbilities>();
      instance.SetData(_shikihimeCatalogVO.unitVO, this);
    }

    public static void Load(ShikihimeCatalogVO shikihimeCatalogVO, float position = 0, Action onClickCloseButtonAction = null, bool isShowOnlySkill = false) {
      // The first callback fills the bundle list before assets load. The second runs after loading
      // and initializes the pages with the same arguments.
      SceneLoader.Instance.LoadSceneAsync("ShikihimeCatalogDetail", (SceneControllerBase controller) => {
        var instance = controller as ShikihimeCatalogDetailSceneController;
        instance.BuildLoadAsseBundleNameList(shikihimeCatalogVO.unitVO);
      }, ((SceneControllerBase controller) => {
        var instance = controller as ShikihimeCatalogDetailSceneController;
        instance.Initialize(shikihimeCatalogVO, position, onClickCloseButtonAction, isShowOnlySkill);
      }), true);
    }

    public void BuildLoadAsseBundleNameList(UnitVO unitVO) {
      loadAssetBundleNameList.Add(unitVO.chip_path);
      loadAssetBundleNameList.Add(unitVO.face_scene_image_path);
      // Units with no active abilities add only the chip and face scene paths.
      if (unitVO.active_abilities != null) {
        unitVO.active_abilities.ForEach((ActiveAbilityVO activeAbilityVO) => {
          loadAssetBundleNameList.Add(activeAbilityVO.icon_image_path);});
      }
    }

    public void onClickCloseButton() {
      // A caller-supplied action replaces the default of returning to the list at the saved scroll
      // offset.
      if (_onClickCloseButtonAction != null) {
        _onClickCloseButtonAction();
      } else {
        ShikihimeCatalogListSceneController.Load(_catalogListPosition);
      }
    }

    protected override void OnQuitCompleteLocal() {
      Dispose();
    }

    /**
     * メモリを解放
     */
    public override void Dispose() {
      base.Dispose();
      loadAssetBundleNameList.Clear();
      // 詳細ではListの戻り位置が正確に記録される必要があるので、シーンのDestroyではInstantiateしたものを全てDestroyする必要がある


      foreach (Transform child in _shikihimeInfoGO.FindDeep("UnitFaceScene").transform) {
        GameObject.Destroy(child.gameObject);
      }

      // The passive and active ability pages each have their own Content container, and both are
      // cleared the same way.
      GameObject page3Contents1 = _page3GO.FindDeep("PassiveAbility", false).FindDeep("Content", false);
      // Contentの中にあるゲームオブジェクトを全部取得する
      foreach (Transform child in page3Contents1.transform) {
        GameObject.Destroy(child.gameObject);
      }
      GameObject page3Contents2 = _page3GO.FindDeep("ActiveAbility", false).FindDeep("Content", false);
      // Contentの中にあるゲームオブジェクトを全部取得する
      foreach (Transform child in page3Contents2.transform) {
        GameObject.Destroy(child.gameObject);
      }
      _shikihimeInfoGO.GetComponent<ShikihimeCatalogUnitInfo>().Dispose();

    }

  } // class ShikihimeCatalogDetailSceneController
} // namespace Jalriren.SceneController
