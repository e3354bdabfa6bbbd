/*
 * Opens the rental-player list for an area and lets the player inspect a rental unit. Load fetches
 * the rental list and queues each face-icon path while the scene loads. Once loading is done,
 * Initialize gives each entry its loaded texture, the area and a long-tap detail loader, then
 * fills the scroll view. _disposeFlg keeps the scene from disposing while the unit detail scene is
 * open, and is set back once this list is reloaded from there.
 */
namespace Jalriren.SceneController
{
    using Jalriren.Core;
    using Jalriren.Util;
    using Jalriren.VO;
    using Scenes.ExpeditionMenu.Solo;
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class PlayerRentalListSceneController : SceneControllerBase
    {
        [SerializeField]
        private PlayerRentalListScrollView scrollView;

        /// <summary>
        /// True by default; cleared only when leaving for the unit detail scene and set again when
        /// this scene is reloaded afterwards.
        /// </summary>
        private bool _disposeFlg = true;

        public override string sceneName { get { return "PlayerRentalList"; } }
        public override string bgmName { get { return "worldmap"; } }
        public override string explainText { get { return string.Empty; } }

        protected override void Awake()
        {
            base.Awake();
            onReturnButtonClickDefault = () =>
            {
                App.sceneLoader.LoadSceneAsync("SoloBattleAreaList");
            };
        }


        public static void Load(AreaVO vo)
        {
            App.proxy.playerRentalProxy.List(playerRentalVOList =>
            {
                SceneLoader.Instance.LoadSceneAsync("PlayerRentalList", controller =>
                {
                    var scene = controller as PlayerRentalListSceneController;
                    // Runs in the first callback so the face-icon paths are already in
                    // loadAssetBundleNameList when Initialize looks them up in
                    // assetBundleNameToAssetMap.
                    scene.BuildLoadAssetBundleNameList(playerRentalVOList);
                }, controller =>
                {
                    // シーンのロードが終わり次第実行される
                    var scene = controller as PlayerRentalListSceneController;
                    scene.Initialize(playerRentalVOList , vo);
                }, true);
            }, null);
        }

        public void Initialize(List<PlayerRentalVO> playerRentalVOList, AreaVO areaVO)
        {
            foreach (PlayerRentalVO playerRentalVO in playerRentalVOList)
            {
                playerRentalVO.unit_face_icon = GetSupportUnitTexture(playerRentalVO.unit_vo);
                playerRentalVO.areaVO = areaVO;
                // The id is copied per entry so each lambda fetches its own unit; the unitVO
                // argument the delegate receives is not used.
                var rentalUnitId = playerRentalVO.unit_vo.id;

                playerRentalVO.loadRentalUnitDetailScene = unitVO =>
                {
                    App.proxy.unitProxy.LoadOthersSelf(rentalUnitId, otherUnitVO => {
                        // An empty list is passed, so the detail scene gets an empty unit list
                        // alongside the fetched unit.
                        LoadRentalUnitDetailSceneController(otherUnitVO, new List<PlayerRentalVO>());
                    });
                };
            }

            scrollView.Init(playerRentalVOList);
        }

        protected override void OnQuitCompleteLocal()
        {
            if (_disposeFlg)
            {
                // Skipped while _disposeFlg is false, which is the case when leaving for the unit
                // detail scene.
                Dispose();
            }
        }

        public void BuildLoadAssetBundleNameList(List<PlayerRentalVO> playerRentalVOList)
        {
            foreach (PlayerRentalVO playerRentalVO in playerRentalVOList)
            {
                //サポートユニットのフェイスアイコン読み込み
                loadAssetBundleNameList.Add(playerRentalVO.unit_vo.face_icon_image_path);
            }
        }

        private Texture2D GetSupportUnitTexture(UnitVO unitVO)
        {
            UnityEngine.Object unitTexture;
            // Returns null when the path was not loaded or the loaded asset is not a Texture2D.
            if (assetBundleNameToAssetMap.TryGetValue(unitVO.face_icon_image_path, out unitTexture))
            {
                return unitTexture as Texture2D;
            }

            return null;
        }

        private void LoadRentalUnitDetailSceneController(UnitVO unitVO, List<PlayerRentalVO> playerRentalVOList)
        {
            // During the tutorial a long tap does nothing and the flags stay as they were.
            if (App.core.playerVO.is_tutorial)
            {
                return;
            }

            _disposeFlg = false;
            loadAssetBundleNameList.Clear();

            List<UnitVO> unitVOList = new List<UnitVO>();
            foreach (PlayerRentalVO playerRentalVO in playerRentalVOList)
            {
                unitVOList.Add(playerRentalVO.unit_vo);
            }

            UnitDetailSceneController.Load(unitVO, unitVOList, () =>
            {
                // Coming back from the detail scene reloads this scene and restores _disposeFlg,
                // so the next exit disposes normally.
                SceneLoader.Instance.LoadSceneAsync("PlayerRentalList", c => {
                    _disposeFlg = true;
                });
            }, true);
        }
    }
}
