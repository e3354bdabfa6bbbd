/*
 * Drives the scene that lists raid bosses the player can recruit for. Load fetches the boss list
 * and then loads the scene. It hands that list first to BuildLoadAsseBundleNameList, which queues
 * each boss icon path, and then to Initialize, which stores it. Before the scene enters, the
 * stored list is turned into row VOs whose icons come from the loaded asset map, and the scroll
 * view is filled. Tapping a row opens party selection, and a row's detail button opens a
 * RaidBossDetailWindow.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.School.Raidmatching;
using UnityEngine;
using Jalriren.UI;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class RecruitBossListSceneController : SceneControllerBase
    {
        [SerializeField] private GameObject _raidBossDetailWindowPrefab;
        [SerializeField] private Texture2D[] _lampTextures;
        private List<MatchingVO> _matchingVOs;

        [SerializeField] private RaidBossesScrollView _scrollView;
        [SerializeField] private BalloonMove _balloonMove;
        [SerializeField] private Text _balloonSerif;

        public override string sceneName
        {
            get { return "RecruitBossList"; }
        }

        public override DisplayType displayType
        {
            get
            {
                return DisplayType.Main;
            }
        }

        /// <summary>
        /// The same fetched list feeds both scene callbacks. The icon paths queued in the first
        /// callback are the keys that BuildPopBossesListItemVO later looks up in
        /// assetBundleNameToAssetMap.
        /// </summary>
        public static void Load()
        {
            App.proxy.matchingProxy.LoadOpenPossibleEnemyList(0, (matchingVO) =>
            {
                SceneLoader.Instance.LoadSceneAsync("RecruitBossList",
                    (c) =>
                    {
                        var controller = c as RecruitBossListSceneController;
                        controller.BuildLoadAsseBundleNameList(matchingVO);
                    },
                    (c) =>
                    {
                        var controller = c as RecruitBossListSceneController;
                        controller.Initialize(matchingVO);
                    }, true
               );
            });
        }

        /// <summary>
        /// Only stores the list. The rows are built later, in the onBeforeEnter handler registered
        /// in Awake, so this call must come before the scene enters.
        /// </summary>
        public void Initialize(List<MatchingVO> matchingVOs)
        {
            _matchingVOs = matchingVOs;
        }

        /// <summary>
        /// Awake only registers handlers. Nothing reads _matchingVOs until onBeforeEnter fires.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _balloonSerif.text = "どの協力戦を募集しますか？";

            // The balloon is shrunk to zero scale before entering, and it is animated in only once
            // entering completes.
            onBeforeEnter += () =>
            {
                _balloonMove.SetLocalScaleZero();
                var vos = BuildPopBossesListItemVO();
                _scrollView.Init(vos);
            };

            onEnterComplete += () =>
            {
                _balloonMove.StartAnimation();
            };
            
            // Returning leads to the join boss list scene, with all of its arguments null.
            onReturnButtonClickDefault = () =>
            {
                JoinBossListSceneController.Load(null, null, null);
            };
        }

        /// <summary>
        /// Each row gets the shared lamp textures and two click callbacks bound to this controller,
        /// so the cells stay unaware of scenes and windows.
        /// </summary>
        private List<PopBossesListItemVO> BuildPopBossesListItemVO()
        {
            var result = new List<PopBossesListItemVO>();

            foreach (var matchingVO in _matchingVOs)
            {
                var vo = new PopBossesListItemVO();
                vo.matchingVO = matchingVO;
                vo.lampTextures = _lampTextures;
                // The cast and lookup rely on icon_path having been queued by
                // BuildLoadAsseBundleNameList before the scene loaded.
                vo.iconTexture = (Texture2D)assetBundleNameToAssetMap[matchingVO.enemyUnitVO.icon_path];
                vo.onClick = OnClickListItem;
                vo.onClickDetailButton = OnClickRaidBossDetailButton;

                result.Add(vo);
            }

            return result;
        }

        /// <summary>
        /// The player's own party units are loaded first, then SelectRaidParty opens with the
        /// chosen boss and those parties.
        /// </summary>
        private void OnClickListItem(MatchingVO matchingVO)
        {
            App.proxy.unitProxy.LoadSelfPartyUnitsInfo((partyVOs) =>
            {
                SceneLoader.Instance.LoadSceneAsync("SelectRaidParty", (controller) =>
                {
                    var newController = controller as SelectRaidPartySceneController;
                    newController.BuildLoadAsseBundleNameList();
                }, (controller) =>
                {
                    var newController = controller as SelectRaidPartySceneController;
                    newController.Initialize(matchingVO, partyVOs, false, false, null);
                }, true);

            });
        }

        /// <summary>
        /// The window is given drop type 0, so it shows the required item and only type-0 drops. It
        /// is opened as a modal.
        /// </summary>
        private void OnClickRaidBossDetailButton(MatchingVO matchingVO, Texture2D iconTexture)
        {
            var detailWindow = Instantiate(_raidBossDetailWindowPrefab).GetComponent<RaidBossDetailWindow>();
            detailWindow.Initialize(matchingVO, iconTexture, _lampTextures, 0);
            WindowManager.OpenWithModal(detailWindow, true);
        }

        public void BuildLoadAsseBundleNameList(List<MatchingVO> matchingVOs)
        {
            matchingVOs.ForEach(vo =>
            {
                loadAssetBundleNameList.Add(vo.enemyUnitVO.icon_path);
            });
        }

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        /// <summary>
        /// The scroll view is emptied before the list is released, so no rows built from it remain
        /// displayed.
        /// </summary>
        public override void Dispose()
        {
            _scrollView.Init(new List<PopBossesListItemVO>());
            _matchingVOs = null;
            base.Dispose();
        }
    }
}
