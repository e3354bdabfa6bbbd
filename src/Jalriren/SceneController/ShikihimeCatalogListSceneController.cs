/*
 * Builds the catalog list scene. Entries are fetched from shikihimeCatalogProxy and their face
 * icon bundles are queued. Once the scene loads, Initialize restores the scroll offset and
 * instantiates icons grouped under job kind headers. Clicking an eligible icon records the current
 * scroll offset and opens the detail scene, which hands that offset back when it closes. The
 * default return button goes to the main menu, and Dispose destroys every child of the scroll
 * content so that a fresh load rebuilds the whole list.
 */
namespace Jalriren.SceneController {
  using Jalriren.VO;
  using Jalriren.Core;
  using System;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;
  using Jalriren.UI;
  using Jalriren.Sound;

  public class ShikihimeCatalogListSceneController : SceneControllerBase {
    [SerializeField] private GameObject               _jobKindTitlePrefab;
    [SerializeField] private GameObject               _jobKindContentPrefab;
    [SerializeField] private GameObject               _unitFaceIconPrefab;
    [SerializeField] private GameObject               _selectSEPrefab;


    private GameObject                                _unitListScrollViewGO;
    private GameObject                                _scrollViewContentGO;
    private List<UnitFaceIcon>                        _unitFaceIconList       = new List<UnitFaceIcon>();
    private List<ShikihimeCatalogVO>                  _shikihimeCatalogVOs    = new List<ShikihimeCatalogVO>();
    /// <summary>
    /// The content's RectTransform. Its anchoredPosition.y is the scroll offset passed to and from
    /// the detail scene.
    /// </summary>
    private RectTransform                             _scroll                 = null;
    public override string sceneName {
      get {
        return "ShikihimeCatalogList";
      }
    }

    /**
     * Overrideで実装することが好ましい。
     * シーンに説明文が表示されない場合はプロパティをOverrideする必要はない
     */
    public override string explainText {
      get {
        return String.Empty;
      }
    }

    protected override void Awake() {
      base.Awake();

      _unitListScrollViewGO = rootGO.FindDeep("UnitListScrollView", true);
      _scrollViewContentGO  = _unitListScrollViewGO.FindDeep("ContentAll", true);
      // Elastic scrolling is restored once entry completes. The icon click handler switches it to
      // Clamped just before leaving for the detail scene.
      onEnterComplete += () => {
        var instance = _unitListScrollViewGO.GetComponent<ScrollRect>();
        instance.movementType = ScrollRect.MovementType.Elastic;
      };
      onReturnButtonClickDefault = () => {
        // 現在シーンに戻れないように
        MainMenuSceneController.Load();
      }; // onReturnButtonClickDefault
    }

    public void Initialize(List<ShikihimeCatalogVO> shikihimeCatalogVOs, float position) {
      _scroll = _scrollViewContentGO.transform as RectTransform;
      // Only y is overwritten. For example, a position of 320 from the detail scene puts the
      // content back at y 320 with x unchanged.
      _scroll.anchoredPosition = new Vector2(_scroll.anchoredPosition.x, position);
      Debug.Log(_scroll.anchoredPosition);
      _shikihimeCatalogVOs = shikihimeCatalogVOs;
      InstantiateUnitFaceIcons();
    }

    public static void Load(float position = 0) {
      // The scene loads only after the proxy callback delivers the entries, so both loader
      // callbacks work on the same list.
      App.proxy.shikihimeCatalogProxy.List((shikihimeCatalogVOs) => {
        SceneLoader.Instance.LoadSceneAsync("ShikihimeCatalogList", (SceneControllerBase controller) => {
          var instance = controller as ShikihimeCatalogListSceneController;
          instance.BuildLoadAsseBundleNameList(shikihimeCatalogVOs);
        }, ((SceneControllerBase controller) => {
          var instance = controller as ShikihimeCatalogListSceneController;
          instance.Initialize(shikihimeCatalogVOs, position);
        }), true);

      });
    }

    private void InstantiateUnitFaceIcons() {
      // prevJobKind starts at 0 and instance starts as null. If the first entries have job_kind 0,
      // no header is made for them and, with instance still null, they get no icon.
      int prevJobKind       = 0;
      GameObject instance   = null;
      foreach(ShikihimeCatalogVO shikihimeCatalogVO in _shikihimeCatalogVOs) {
        // A header and a new content block are made whenever job_kind differs from the previous
        // entry's. Grouping therefore follows the incoming order: kinds 1, 1, 2, 1 give three
        // headers. The header color is taken from UIConstValues.COLOR_JOB at index job_kind.
        if (prevJobKind != shikihimeCatalogVO.unitVO.job_kind) {
          prevJobKind = (int)shikihimeCatalogVO.unitVO.job_kind;
          GameObject jobKindTitleGO = Instantiate(_jobKindTitlePrefab);
          jobKindTitleGO.FindDeep("BG", true).GetComponent<Image>().color = UIConstValues.COLOR_JOB[(int)prevJobKind];
          jobKindTitleGO.FindDeep("JobKindName", true).GetComponent<Text>().text = shikihimeCatalogVO.unitVO.kind_name;
          jobKindTitleGO.FindDeep("JobKindIcon", true).GetComponent<JobKindIcon>().SetJobKindIcon(shikihimeCatalogVO.unitVO);
          jobKindTitleGO.SetActive(true);
          jobKindTitleGO.transform.SetParent(_scrollViewContentGO.transform, false);
          instance = Instantiate(_jobKindContentPrefab);
          instance.SetActive(true);
          instance.transform.SetParent(_scrollViewContentGO.transform, false);
        }
        // Icons always go into the most recently created content block.
        if (instance != null) {
          GameObject gameOrbGO   = Instantiate(_unitFaceIconPrefab);
          UnitFaceIcon unitFaceIcon = gameOrbGO.GetComponent<UnitFaceIcon>();
          _unitFaceIconList.Add(unitFaceIcon);
          SetUnitFaceIcon(unitFaceIcon, shikihimeCatalogVO.unitVO);
          gameOrbGO.transform.SetParent(instance.transform, false);
          // Icons are shown for every entry that reaches here, but only entries with guide_status
          // 2 or 3 get a click handler.
          if (shikihimeCatalogVO.unitVO.guide_status == 2 || shikihimeCatalogVO.unitVO.guide_status == 3) {
            SetOnClickEvent(unitFaceIcon, shikihimeCatalogVO);
          }
        }
      }
    }

    public void BuildLoadAsseBundleNameList(List<ShikihimeCatalogVO> shikihimeCatalogVOs) {
      foreach (ShikihimeCatalogVO shikihimeCatalogVO in shikihimeCatalogVOs) {
        loadAssetBundleNameList.Add(shikihimeCatalogVO.unitVO.face_icon_image_path);
      }
    }

    private void SetUnitFaceIcon(UnitFaceIcon unitFaceIcon, UnitVO unitVO) {
      // The texture comes from the face icon path queued in BuildLoadAsseBundleNameList.
      unitFaceIcon.Initialize(unitVO, (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path]);
    } // private void SetUnitFaceIcon(UnitFaceIcon unitFaceIcon, UnitVO unitVO)

    /**
     * ユニットアイコンクリック時の処理
     */
    protected virtual void SetOnClickEvent(UnitFaceIcon unitFaceIcon, ShikihimeCatalogVO shikihimeCatalogVO) {
      var seContainer = _selectSEPrefab.GetComponent<SEContainer>();
      unitFaceIcon.onClick += () => {
        var instance = _unitListScrollViewGO.GetComponent<ScrollRect>();

        instance.movementType = ScrollRect.MovementType.Clamped;
        // The y offset is read when the click happens, not when the handler is set up, so the
        // detail scene receives wherever the list was scrolled.
        ShikihimeCatalogDetailSceneController.Load(shikihimeCatalogVO, _scroll.anchoredPosition.y);
        seContainer.PlaySE();
      };
    } // protected virtual void SetOnClickEvent

    /**
     * シーン遷移完了後に呼ばれる
     * メモリを解放
     */
    protected override void OnQuitCompleteLocal() {
      // シーン遷移完了後に呼ばれるので、このタイミングでメモリを解放する
      Dispose();
    }

    /**
     * メモリを解放
     */
    public override void Dispose() {
      base.Dispose();
      loadAssetBundleNameList.Clear();
      // Headers, content blocks and the icons inside them all sit under this content, so this loop
      // removes all of them.
      foreach (Transform child in _scrollViewContentGO.transform) {
        GameObject.Destroy(child.gameObject);
      }
      _unitFaceIconList.Clear();
    }
  } // class ShikihimeCatalogListSceneController
} // namespace Jalriren.SceneController
