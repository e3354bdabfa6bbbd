/*
 * Shows a unit's face art, guide line, story buttons and a zoomed face view. Awake caches the
 * line's child objects. SetData clones the face art, copies its sprite into the zoom view, and
 * enables the line image and buttons only when guide_status is 3. The story handlers play a story
 * and then reload the catalogue detail scene. The zoom handler swaps the main content for the zoom
 * view, and Dispose removes the button listeners SetData added.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.UI {
    public class ShikihimeCatalogUnitInfo : MonoBehaviour {
        // ==================================
        // インスペクターから扱うパラメーター
        // ==================================
        [SerializeField] private GameObject _unitFaceScene;
        [SerializeField] private GameObject _serifGroup;
        [SerializeField] private GameObject _storyButton;
        [SerializeField] private GameObject _storyButton2;
        [SerializeField] private GameObject _zoomButton;
        [SerializeField] private GameObject _unitFaceViewSceneGO;
        [SerializeField] private GameObject _mainContentGO;

        // ==================================
        // スクリプトから扱うパラメーター
        // ==================================
        private GameObject _serifImageDisabledGO;
        private GameObject _serifImageGO;
        private Text _serifText;

        private ShikihimeCatalogVO _shikihimeCatalogVO;
        private UnitVO _unitVO;

        void Awake() {
            _serifImageDisabledGO = _serifGroup.FindDeep( "SerifImageDisabled", isErrorCheck: true );
            _serifImageGO = _serifGroup.FindDeep( "SerifImage", isErrorCheck: true );
            _serifText = _serifGroup.FindDeep( "SerifText", isErrorCheck: true ).GetComponent<Text>();
        }

        /// <summary>
        /// ユニット詳細情報を反映
        /// </summary>
        public void SetData(ShikihimeCatalogVO shikihimeCatalogVO, GameObject faceSceneImageGO, bool isShowOnlySkill ) {
            // 変数初期化
            _shikihimeCatalogVO = shikihimeCatalogVO;
            _unitVO = shikihimeCatalogVO.unitVO;            

            // ユニットフェイスシーン
            var faceSceneImage = GameObject.Instantiate(faceSceneImageGO);
            // The clone's Image child is re-centred at (0, 0) before the clone is placed under
            // _unitFaceScene.
            var rawImageGO = faceSceneImage.FindDeep("Image", true);
            rawImageGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            faceSceneImage.transform.SetParent(_unitFaceScene.transform, false);

            // ユニットフェイスのズーム画面
            _unitFaceViewSceneGO.FindDeep("Image", false).GetComponent<Image>().sprite = faceSceneImageGO.FindDeep("Image", false).GetComponent<Image>().sprite;

            // セリフ
            _serifText.text = _unitVO.guide_serif;

            // ボタン設定
            Button storyButton = _storyButton.GetComponent<Button>();
            Button storyButton2 = _storyButton2.GetComponent<Button>();
            Button zoomButton = _zoomButton.GetComponent<Button>();

            // Only guide_status 3 unlocks the line image and buttons; any other value shows the
            // disabled image and leaves all three buttons non-interactable.
            if( _unitVO.guide_status == 3 ){
                _serifImageDisabledGO.SetActive(false);
                _serifImageGO.SetActive(true);

                // Listeners are added on every SetData call, and Dispose removes them.
                storyButton.onClick.AddListener( OnClickStoryButton );
                storyButton.interactable = true;

                // With a zero code, the second story button is disabled and gets no listener.
                if(_unitVO.release_level_cap_story_master_code != 0){
                    storyButton2.onClick.AddListener( OnClickStoryButton2 );
                    storyButton2.interactable = true;
                } else {
                    storyButton2.interactable = false;
                }

                zoomButton.onClick.AddListener( OnClickZoomButton );
                zoomButton.interactable = true;
            } else {
                _serifImageDisabledGO.SetActive(true);
                _serifImageGO.SetActive(false);

                storyButton.interactable = false;
                storyButton2.interactable = false;
                zoomButton.interactable = false;
            }

            // スキル表示モードの場合ボタン非表示
            _storyButton.SetActive( !isShowOnlySkill );
            _storyButton2.SetActive( !isShowOnlySkill );
            _zoomButton.SetActive( !isShowOnlySkill );
        }

        /// <summary>
        /// フェイスストーリーを再生
        /// </summary>
        private void OnClickStoryButton() {
            // The story list is loaded before the scenes for story_master_code are requested; when
            // the story finishes, the ShikihimeCatalogDetail scene is loaded again.
            App.proxy.storyProxy.LoadList();
            App.proxy.storyProxy.StoryScenes(
                _unitVO.story_master_code,
                (storyVO) => StoryManager.Instance.storyPlay(storyVO, () => { SceneLoader.Instance.LoadSceneAsync("ShikihimeCatalogDetail"); })
            );
        }

        /// <summary>
        /// 覚醒フェイスストーリーを再生
        /// </summary>
        private void OnClickStoryButton2() {
            // Same flow as OnClickStoryButton, keyed by release_level_cap_story_master_code.
            App.proxy.storyProxy.LoadList();
            App.proxy.storyProxy.StoryScenes(
                _unitVO.release_level_cap_story_master_code,
                (storyVO) => StoryManager.Instance.storyPlay(storyVO, () => { SceneLoader.Instance.LoadSceneAsync("ShikihimeCatalogDetail"); })
            );
        }

        /// <summary>
        /// ユニットフェイスのズーム画面
        /// </summary>
        private void OnClickZoomButton() {
            _unitFaceViewSceneGO.SetActive(true);
            _mainContentGO.SetActive(false);
            _unitFaceViewSceneGO.FindDeep("Image", false).transform.localPosition = new Vector3(0, 0);

            // A close listener is added on each open; CloseUnitFaceView removes all listeners on
            // that button, so they do not pile up across repeated opens.
            _unitFaceViewSceneGO.FindDeep("Button", false).GetComponent<Button>().onClick.AddListener(() => CloseUnitFaceView());
        }

        public void CloseUnitFaceView(){
            _unitFaceViewSceneGO.SetActive(false);
            _mainContentGO.SetActive(true);
            _unitFaceViewSceneGO.FindDeep("Button", false).GetComponent<Button>().onClick.RemoveAllListeners();
        }

        public void Dispose() {
            Button storyButton = _storyButton.GetComponent<Button>();
            Button storyButton2 = _storyButton2.GetComponent<Button>();
            Button zoomButton = _zoomButton.GetComponent<Button>();

            // RemoveListener matches by target and method, so these method groups remove the
            // delegates SetData added. The zoom view's close listener is cleared by
            // CloseUnitFaceView instead.
            storyButton.onClick.RemoveListener(OnClickStoryButton);
            storyButton2.onClick.RemoveListener(OnClickStoryButton2);
            zoomButton.onClick.RemoveListener(OnClickZoomButton);
        }
    }
}
