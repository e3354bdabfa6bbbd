/*
 * Plays the summon animation. Initialize spawns the animation prefab under MainContent and hands
 * it the gacha result, this controller and a callback that returns to the summon introduction.
 * BuildLoadAsseBundleNameList lists each unit's face scene image path for loading. Dispose stops
 * the animation and destroys it.
 */
using System.Collections.Generic;
using Jalriren.VO;
namespace Jalriren.SceneController {
  using UnityEngine;
  using UnityEngine.SceneManagement;
  using Jalriren.Core;
  using Jalriren.Sound;
    using Jalriren.Effect;

    public class SummonSceneController : SceneControllerBase {
    [SerializeField] private GameObject _summonAnimationPrefab;

    private GameObject _summonAnimationGO;

    public override string sceneName {
      get { return "Summon"; }
    }

    public override string bgmName {
      get { return "summon"; }
    }

    public override DisplayType displayType {
      get { return DisplayType.Fullscreen; }
    }

    protected override void Awake() {
      base.Awake();
    }

    public void Initialize(GachaResultVO gachaResultVO) {
      _summonAnimationGO = (GameObject) Instantiate(_summonAnimationPrefab);
      _summonAnimationGO.transform.SetParent(transform.FindDeep("MainContent", true).transform, false);
      // The third argument passes LoadSummonIntroductionScene, which takes the player back to the
      // summon introduction.
      _summonAnimationGO.GetComponent<SingleSummonAnimation>().Initialize(gachaResultVO, this, LoadSummonIntroductionScene);
    }

    public void BuildLoadAsseBundleNameList(List<UnitVO> unitVOs) {
      foreach (var unitVO in unitVOs) {
        loadAssetBundleNameList.Add(unitVO.face_scene_image_path);
      }
    }

    public void LoadSummonIntroductionScene() {
      SummonIntroductionSceneController.Load();
    }

    protected override void OnQuitCompleteLocal() {
      Dispose();
    }

    public override void Dispose() {
      base.Dispose();
      // The null check covers Dispose running before Initialize has created the animation. The
      // tween chain is stopped before the object is destroyed.
      if (_summonAnimationGO != null) {
        _summonAnimationGO.GetComponent<SingleSummonAnimation>().StopTweenChain();
        Destroy(_summonAnimationGO);
      }
    }
  }
}
