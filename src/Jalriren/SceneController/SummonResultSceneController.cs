/*
 * Shows the summon result. Initialize places one face icon per received unit under
 * Result/UnitIcon, textures each icon from an asset loaded for the scene, and wires it to play
 * that unit's story. BuildLoadAsseBundleNameList must list the face icon paths beforehand, because
 * SetUnitFaceIcon looks textures up by the same path. Dispose destroys the icons, clears the asset
 * list and drops the unit list.
 */
namespace Jalriren.SceneController {
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.SceneManagement;
  using Jalriren.Core;
  using Jalriren.Sound;
  using Jalriren.VO;

  public class SummonResultSceneController : SceneControllerBase {
    private List<UnitVO> _unitVOs;

    private GameObject _unitFaceIconPrefab;

    private GameObject _singleResultGO;

    public override string sceneName {
      get { return "SummonResult"; }
    }

    public override DisplayType displayType {
      get { return DisplayType.Fullscreen; }
    }

    protected override void Awake() {
      base.Awake();

      _unitFaceIconPrefab = Resources.Load<GameObject>("Prefabs/UnitFaceIcon");
    }

    public void Initialize(GachaResultVO gachaResultVO) {
      _unitVOs = gachaResultVO.receiveUnitVOList;
      foreach (var unitVO in _unitVOs) {
        // Result is looked up again on every pass, and the last lookup is kept so that Dispose can
        // clear icons from the same container.
        _singleResultGO = transform.FindDeep("Result", false);
        var instance = (GameObject) Instantiate(_unitFaceIconPrefab);
        var unitFaceIcon = instance.GetComponent<UnitFaceIcon>();
        SetUnitFaceIcon(unitFaceIcon, unitVO);
        instance.transform.SetParent(_singleResultGO.FindDeep("UnitIcon", false).transform, false);
        SetOnClickUnitEvent(unitFaceIcon, unitVO.story_master_code);
      }
    }

    // 召喚紹介画面に戻る
    public void OnClickCloseButton() {
      SummonIntroductionSceneController.Load();
    }

    public void BuildLoadAsseBundleNameList(List<UnitVO> unitVOs) {
      foreach (var unitVO in unitVOs) {
        loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
      }
    }

    private void SetUnitFaceIcon(UnitFaceIcon unitFaceIcon, UnitVO unitVO) {
      // The map entry is cast to Texture2D, so its key must be the face_icon_image_path added in
      // BuildLoadAsseBundleNameList.
      unitFaceIcon.Initialize(unitVO, (Texture2D) assetBundleNameToAssetMap[unitVO.face_icon_image_path]);
    }

    protected virtual void SetOnClickUnitEvent(UnitFaceIcon unitFaceIcon, int storyCode) {
      unitFaceIcon.onClick += () => {
        // The story list is reloaded before the scenes for this story code are requested, and
        // SummonResult is loaded again once the story has played.
        App.proxy.storyProxy.LoadList(null);
        App.proxy.storyProxy.StoryScenes(storyCode, (storyVO) => {
          Jalriren.Core.StoryManager.Instance.storyPlay(storyVO, () => {
            SceneLoader.Instance.LoadSceneAsync("SummonResult");
          });
        });
      };
    }

    protected override void OnQuitCompleteLocal() {
      Dispose();
    }

    public override void Dispose() {
      base.Dispose();
      loadAssetBundleNameList.Clear();
      foreach (Transform instance in _singleResultGO.FindDeep("UnitIcon", false).transform) {
        Destroy(instance.gameObject);
      }
      _unitVOs = null;
    }
  }
}
