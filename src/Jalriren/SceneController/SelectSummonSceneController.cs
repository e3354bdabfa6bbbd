/*
 * Full-screen scene with the summon BGM that plays a single summon animation for a gacha result.
 * Initialize instantiates the animation under MainContent and hands it the result, this controller
 * and LoadSelectSummonScene as a callback. That callback reopens the SelectList scene with a
 * freshly fetched summon list. Dispose stops the animation's tween chain before destroying it.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.SceneController;
using Jalriren.VO;

namespace Jalriren.SceneController {
public class SelectSummonSceneController : SceneControllerBase {
    #region Fields
    [SerializeField]
    private GameObject _summonAnimationPrefab;
    private GameObject _summonAnimationGO;
    private UnitVO _unitVO;
    #endregion
    #region Properties
    public override string sceneName {
        get {
            return "SelectSummon";
        }
    }
    public override string bgmName {
        get {
            return "summon";
        }
    }
    public override DisplayType displayType {
        get {
            return DisplayType.Fullscreen;
        }
    }

    #endregion

    #region Methods
    protected override void Awake() {
        base.Awake();
    }

    public void Initialize(GachaResultVO gachaResultVO) {
        // 演出
        _summonAnimationGO = GameObject.Instantiate(_summonAnimationPrefab);
        // Placed under the MainContent child with false, so it keeps the prefab's local layout.
        _summonAnimationGO.transform.SetParent(this.transform.FindDeep("MainContent").transform, false);
        SingleSummonAnimation singleSummonAnimation = _summonAnimationGO.GetComponent<SingleSummonAnimation>();
        singleSummonAnimation.Initialize(gachaResultVO, this, LoadSelectSummonScene);
    }

    /// <summary>
    /// Registers face scene image paths, unlike the list scene, which registers face icon paths.
    /// </summary>
    public void BuildLoadAsseBundleNameList(List<UnitVO> unitVOs) {
        foreach (var unitVO in unitVOs) {
            loadAssetBundleNameList.Add(unitVO.face_scene_image_path);
        }
    }

    protected override void OnQuitCompleteLocal() {
        Dispose();
    }

    #region　implement
    /// <summary>
    /// Tweens are stopped before the object is destroyed, and the field is nulled so a second
    /// Dispose skips this block.
    /// </summary>
    public override void Dispose() {
        base.Dispose();
        if (_summonAnimationGO != null) {
            _summonAnimationGO.GetComponent<SingleSummonAnimation>().StopTweenChain();
            GameObject.Destroy(_summonAnimationGO);
            _summonAnimationGO = null;
        }
    }
    #endregion

    #endregion

    #region Loader
    /// <summary>
    /// Same fetch-then-load sequence as SelectListSceneController.Load.
    /// </summary>
    public void LoadSelectSummonScene() {
        App.proxy.summonProxy.SummonList((List<SummonVO> summonVOs) => {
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
}
}
