/*
 * Runs the job-change screen: one JobInfo page per job in a carousel, kept in step with a tab
 * group and a page indicator. Load fetches all heroine jobs, then loads the scene.
 * CreateAssetBundleList stores the unit and requests its chip and portrait bundles. Init pairs tab
 * i, JobInfo i and job i by index. The onBeforeEnter handler gives every page the movie clip asset
 * and portrait texture, then moves the carousel to the current job. Quitting disposes each page's
 * clip and drops the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Core.AssetBundle;
using Jalriren.SceneController;
using Jalriren.SwfMovieClip;

namespace Scenes.HeroineMenu
{
    public class ChangeJobScene : SceneControllerBase
    {
        public TabGroup tabGroup;

        public CarouselRect carouselRect;

        public UIIndicator indicator;

        public GameObject movieClip;

        /// <summary>
        /// Set in CreateAssetBundleList and read by the onBeforeEnter handler and SetJobInfo.
        /// </summary>
        private UnitVO _heroineUnitVO;

        private List<SpriteChangeTab> _tabs;

        private List<JobInfo> _jobInfos;

        /// <summary>
        /// Optional callback passed to Init and forwarded to every JobInfo; Load passes none, so it
        /// is null on that path.
        /// </summary>
        private Action _returnDetailSceneCallback;

        override public string sceneName {
            get {
                return "ChangeJob";
            }
        }

        override protected void Awake()
        {
            base.Awake ();
            // Returning reloads the heroine menu through its Load, which fetches its data again.
            onReturnButtonClickDefault = () => Jalriren.SceneController.HeroineMenuScene.Load();
            onBeforeEnter += () => {
                // Set up movie clips
                var movieClipAsset = FindAsset<GameObject>(_heroineUnitVO.chip_path);
                // Without the chip asset nothing is set up, including the carousel position.
                if (movieClipAsset == null) {
                    return;
                }
                // use the first image in the scene
                var imageScene = FindAsset<GameObject>(_heroineUnitVO.face_scene_image_path);
                Texture2D faceScene = null;
                if (imageScene != null) {
                    // Takes the texture of the first Image under the portrait prefab, counting
                    // inactive children.
                    faceScene = imageScene.GetComponentsInChildren<UnityEngine.UI.Image>(true).FirstOrDefault().mainTexture as Texture2D;
                }
                foreach(var jobInfoCs in carouselRect.content.GetComponentsInChildren<JobInfo>()) {
                    jobInfoCs.InitMovieClip(movieClipAsset.GetComponent<MovieClipAsset>());
                    jobInfoCs.SetFaceScene(faceScene);
                }
                // job_kind is 1-based and carousel indices are 0-based, e.g. job_kind 3 starts on
                // page 2.
                carouselRect.SetForceIndexPosition(_heroineUnitVO.job_kind - 1);
            };
        }

        public void CreateAssetBundleList()
        {
            loadAssetBundleNameList.Clear();
            _heroineUnitVO = UnitVO.GetMyUnit();

            AssetBundleVO vo;
            // Each path is requested only if AssetBundleManager has an entry for it.
            if (AssetBundleManager.FindVO(_heroineUnitVO.chip_path, out vo))
                loadAssetBundleNameList.Add(_heroineUnitVO.chip_path);
            if (AssetBundleManager.FindVO(_heroineUnitVO.face_scene_image_path, out vo))
                loadAssetBundleNameList.Add(_heroineUnitVO.face_scene_image_path);
        }

        public static void Load()
        {
            // LoadScene runs as the callback once the job list arrives.
            App.proxy.unitProxy.LoadHeroineAllJobs(LoadScene);
        }

        private static void LoadScene(List<JobMasterVO> jobVOs)
        {
            App.sceneLoader.LoadSceneAsync("ChangeJob",
                    scene =>
                    {
                        var changeJobScene = scene as ChangeJobScene;
                        changeJobScene.CreateAssetBundleList();
                    },
                    scene =>
                    {
                        var changeJobScene = scene as ChangeJobScene;
                        changeJobScene.Init(jobVOs);
                    },
                true);
        }

        override protected void OnQuitCompleteLocal()
        {
            // Each page's movie clip is disposed before the list references are dropped.
            for (var i = 0; i < _jobInfos.Count; ++i)
            {
                _jobInfos[i].DisposeMovieClip();
            }
            if (_jobInfos != null)
            {
                _jobInfos.Clear();
                _jobInfos = null;
            }
            if (_tabs != null)
            {
                _tabs.Clear();
                _tabs = null;
            }
            // Cleared so that a page change no longer calls into released pages.
            indicator.onChangeCurrentPage = null;
            this.Dispose();
        }

        public void Init(List<JobMasterVO> jobVOs, Action returnDetailSceneCallback = null)
        {
            this._returnDetailSceneCallback = returnDetailSceneCallback;
            _jobInfos = carouselRect.content.GetComponentsInChildren<JobInfo>().ToList();
            _tabs = tabGroup.GetComponentsInChildren<SpriteChangeTab>().ToList();
            // Tabs, pages and job entries are matched by index and the loop runs once per tab, so
            // jobVOs and the pages must hold at least as many items as there are tabs.
            for (var i = 0; i < _tabs.Count; ++i)
            {
                // Copying i gives each closure its own index; capturing i directly would leave
                // every tab with the final loop value.
                var tmp_i = i;
                _tabs[i].onSelectedFunction = () => {
                    carouselRect.MoveToOptionalIndex(tmp_i);
                };
                SetJobInfo(_jobInfos[i], jobVOs[i]);
            }
            // A page change selects the matching tab and replays that page's clip.
            indicator.onChangeCurrentPage = (int page) => {
                tabGroup.SetOptionalTabSelected(page);
                _jobInfos[page].OnClickMoveClip();
            };
        }

        private void SetJobInfo(JobInfo jobInfo, JobMasterVO vo)
        {
            jobInfo.Init(_heroineUnitVO, vo, this._returnDetailSceneCallback);
        }

        public void OnClickMovieClip()
        {
            var movieClipCs = movieClip.GetComponent<HeroineMovieClip>();
            // Plays the "win_f_2" label on the scene-level movieClip object.
            movieClipCs.GotoAndPlay("win_f_2");
        }
    }
}
