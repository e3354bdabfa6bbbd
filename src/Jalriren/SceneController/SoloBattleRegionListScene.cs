/*
 * Shows the solo region list as one button per region, in either a story mode or an event mode.
 * Load fetches the world data for the requested mode, opens the scene and then hands that data to
 * CreateRegionButtons. CreateRegionButtons sizes the scroll view, sets the toggle texture and the
 * banner, and rebuilds the buttons. OnClickEventeButton flips the mode in _is_event, then fetches
 * and rebuilds the list in place without reloading the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.UI;
using Scenes.ExpeditionMenu.Solo;
using Jalriren.SceneController;
using UniLinq;

namespace Jalriren.SceneController
{
    public class SoloBattleRegionListScene : SceneControllerBase
    {
        public GameObject scrollContentGO;
        public GameObject buttonPrefab;
        public Button eventButton;
        public Texture2D eventTex;
        public Texture2D storyTex;

        [SerializeField]
        private RectTransform _scrollViewRT;
        [SerializeField]
        private GameObject _eventBannerGO;
        [SerializeField]
        private GameObject _exclamationGO;

        /// <summary>
        /// Mode of the list being shown; false means story mode. Awake resets it and each
        /// CreateRegionButtons call overwrites it.
        /// </summary>
        bool _is_event = false;
        /// <summary>
        /// Scroll view heights per mode: event mode uses the smaller one, 625 against 750 in story
        /// mode.
        /// </summary>
        static float STOTY_SCROLL_HEIGHT = 750;
        static float EVENT_SCROLL_HEIGHT = 625;


        public override string sceneName
        {
            get
            {
                return "SoloBattleRegionList";
            }
        }

        public override string bgmName
        {
            get
            {
                return "worldmap";
            }
        }

        public static void Load(
          bool isEvent, Action returnButtonCallback = null)
        {
            // Two callbacks are chained: the world data arrives first, then the scene loads, and
            // only then is the controller filled. The return callback is set before the buttons
            // are built, and a null callback is passed through as is.
            App.proxy.fieldProxy.LoadWorld(isEvent, (Action<List<RegionVO>, string, bool>)((regionVOList, bannerPath, existTimelyDungeon) => App.sceneLoader.LoadSceneAsync("SoloBattleRegionList", (Action<SceneControllerBase>)(controller =>
            {
                SoloBattleRegionListScene regionListScene = controller as SoloBattleRegionListScene;
                regionListScene.onReturnButtonClick = returnButtonCallback;
                regionListScene.CreateRegionButtons(regionVOList, isEvent, bannerPath, existTimelyDungeon);
            }))));
        }

        protected override void Awake()
        {
            base.Awake();
            _is_event = false;
            // The default return target is the school scene; Load may set onReturnButtonClick
            // alongside it.
            this.onReturnButtonClickDefault = new Action(SchoolSceneController.Load);
            // Before each entry, any scrolling inertia is stopped and the content's y position is
            // set back to 0, so the list opens at its top.
            onBeforeEnter += delegate {
                GameObject button = transform.FindDeep("ScrollView", false);
                ScrollRect rect = button.GetComponent<ScrollRect>();
                RectTransform contentTransform = this.scrollContentGO.transform as RectTransform;
                rect.StopMovement();
                contentTransform.anchoredPosition = new Vector2(contentTransform.anchoredPosition.x, 0);
            };

        }

        // Create Solo Region buttons.
        public void CreateRegionButtons(
          List<RegionVO> regionVOList, bool is_event, string bannerPath, bool existTimelyDungeon)
        {
            _is_event = is_event;
            // The toggle button shows the other mode's texture: the story texture while in event
            // mode and the event texture while in story mode, matching the flip done by
            // OnClickEventeButton.
            if (_is_event)
            {
                _scrollViewRT.sizeDelta = new Vector2(_scrollViewRT.sizeDelta.x, EVENT_SCROLL_HEIGHT);
                this.eventButton.GetComponent<RawImage>().texture = (Texture)this.storyTex;
            }
            else
            {
                _scrollViewRT.sizeDelta = new Vector2(_scrollViewRT.sizeDelta.x, STOTY_SCROLL_HEIGHT);
                this.eventButton.GetComponent<RawImage>().texture = (Texture)this.eventTex;
            }

            // The banner appears only in event mode and only when a banner path is given;
            // otherwise it is hidden.
            if (bannerPath != string.Empty && _is_event)
            {
                _eventBannerGO.SetActive(true);
                _eventBannerGO.GetComponent<WWWTexture>().setTexture(bannerPath);
            }
            else
            {
                _eventBannerGO.SetActive(false);
            }

            _exclamationGO.SetActive(existTimelyDungeon);

            // Destroy is deferred to the end of the frame, so in this same call the old buttons
            // are still children while the new ones are added after them.
            foreach (Transform current in this.scrollContentGO.transform)
            {
                Destroy(current.gameObject);
            }
            // Buttons are created in descending code order, so the region with the highest code is
            // laid out first.
            foreach (RegionVO regionVO in GetDecendSortedRegionsList(regionVOList))
            {
                GameObject gameObject = Instantiate<GameObject>(this.buttonPrefab);
                gameObject.transform.SetParent(this.scrollContentGO.transform, false);
                var regionListButtonComponent = gameObject.GetComponent<RegionListButton>();
                regionListButtonComponent.Init(regionVO, _is_event);
            }
        }

        //共闘が下になっていたので降順ソートをかける
        private List<RegionVO> GetDecendSortedRegionsList(List<RegionVO> regionVOs)
        {
            // A new list is returned, so the caller's list keeps its order. Example: codes 1, 3, 2
            // come back as 3, 2, 1, and equal codes keep their input order because
            // OrderByDescending is stable.
            var sortedregionList = new List<RegionVO> { };

            sortedregionList.AddRange(regionVOs.OrderByDescending(vo => vo.code));

            return sortedregionList;

        }

        public void OnClickEventeButton()
        {
            // The flag is flipped before the request, so LoadWorld asks for the new mode, and the
            // callback reads the same flag when it rebuilds.
            ChangeEventFlag();
            App.proxy.fieldProxy.LoadWorld(_is_event, (Action<List<RegionVO>, string, bool>)((regionVOList, bannerPath, existTimelyDungeon) => 
            {
                CreateRegionButtons(regionVOList, _is_event, bannerPath, existTimelyDungeon);
            }));
        }

        // 共闘フラグ切り替え
        private void ChangeEventFlag()
        {
            if(_is_event)
            {
                _is_event = false;
            }
            else
            {
                _is_event = true;
            }
        }
    }
}
