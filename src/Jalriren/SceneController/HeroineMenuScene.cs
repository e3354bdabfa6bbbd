/*
 * Shows the heroine menu: the heroine's portrait, player and job details, an editable comment, the
 * passive list and a rank popup. Load asks playerProxy and passiveProxy for data in parallel and
 * waits on one promise per request. When both resolve, it loads the scene, passing
 * CreateAssetBundleList as the first callback and Init as the second. Init relies on the unit that
 * CreateAssetBundleList stored, so that call must come first. Ending a comment edit sends it
 * through UpdateEmotion. A long tap on the rank area shows the rank dropdown until the finger is
 * released.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.SceneController;
using RSG.Utils;

namespace Jalriren.SceneController
{
    public class HeroineMenuScene : SceneControllerBase 
    {
        /** ヒロイン立ち絵 **/
        public GameObject heroineFaceScene;

        public Text playerName;

        public Text className;

        public Text id;

        public Text level;

        public Text rankValue;

        /** クラスアイコン **/
        public JobKindIcon jobIcon;

        public ColorOutlinedTextButton classChangeButton;

        public ColorOutlinedTextButton skillButton;

        public Scenes.HeroineMenu.PassiveList passiveList;

        public InputField comment;

        public GameObject rankDropDownGO;

        public Text rankTextInDropDown;

        public Text requireExpTextInDropDown;

        /** ランク詳細ウィンドウのトリガ **/
        public LongTap rankAreaLongTap;

        /// <summary>
        /// Set only by CreateAssetBundleList and read by Init, so it stays null until the first
        /// scene-load callback has run.
        /// </summary>
        private UnitVO _heroineUnitVO;

        override public string sceneName {
            get {
                return "HeroineMenu";
            }
        }

        override protected void Awake()
        {
            base.Awake();
            // The return button goes back to the main menu, with null as the load argument.
            onReturnButtonClickDefault = () => MainMenuSceneController.Load(null);
            // onEndEdit also fires when the edit ends through Escape, so that key press is checked
            // and the comment is not sent in that case.
            comment.onEndEdit.AddListener((string val) => {
                if (Input.GetKeyDown(KeyCode.Escape)) {
                    return;
                }
                comment.DeactivateInputField();
                Debug.logger.Log("End edit on enter:" + val);
                // Sends the edited text with 0 as the first argument; only the success callback
                // does anything, opening a modal confirmation.
                App.proxy.playerProxy.UpdateEmotion(0, val, () => {
                    var confimWindow = ConfirmWindow.Build("確認", "コメントを修正しました。");
                    WindowManager.OpenWithModal(confimWindow);
                }, null);
            });
            classChangeButton.onClick.AddListener(Scenes.HeroineMenu.ChangeJobScene.Load);
            rankAreaLongTap.onLongTap = OnLongTapRankArea;
            rankAreaLongTap.onRelease = OnReleaseRankArea;
        }

        public static void Load()
        {
            // One promise per request, each resolved from that request's completion callback.
            var promises = new Promise<string>[] {
                new Promise<string>(),
                new Promise<string>()
            };
            App.proxy.playerProxy.LoadSelf(() => {
                promises[0].Resolve("loadSelf succeed");
            });
            App.proxy.passiveProxy.LoadPassives(() => {
                promises[1].Resolve("loadPassives succeed");
            });
            // All completes only after both promises resolve, so the scene loads only after both
            // requests have called back; the resolved strings are only logged.
            Promise<string>.All(promises).Done(results => {
                results.ForEach(r => {Debug.logger.Log(r);});
                App.sceneLoader.LoadSceneAsync("HeroineMenu", 
                scene => {
                    var heroineMenuScene = scene as HeroineMenuScene;
                    heroineMenuScene.CreateAssetBundleList();
                }, 
                scene => {
                    var heroineMenuScene = scene as HeroineMenuScene;
                    heroineMenuScene.Init();
                },
                true);
            });
        }

        override protected void OnQuitCompleteLocal()
        {
            // Leaving the scene releases this controller's resources through Dispose.
            this.Dispose();
        }

        public void CreateAssetBundleList()
        {
            // Cleared first so that names from an earlier load are not requested again.
            loadAssetBundleNameList.Clear();
            _heroineUnitVO = UnitVO.GetMyUnit();
            AssetBundleVO vo;
            var sceneName = _heroineUnitVO.face_scene_image_path;
            // The portrait bundle is requested only if AssetBundleManager has an entry for its
            // path; otherwise SetFaceScene gets no asset and returns early.
            if (AssetBundleManager.FindVO(sceneName, out vo))
                loadAssetBundleNameList.Add(sceneName);
        }

        public void Init()
        {
            SetFaceScene(_heroineUnitVO);
            SetUnitInfo(_heroineUnitVO);
            // The list gets the player's passive abilities and statuses from App.core and no
            // active abilities.
            passiveList.Init(App.core.passiveAbilityVOs, App.core.passiveStatusVOs, null);
        }

        private void SetFaceScene(UnitVO vo)
        {
            var obj = FindAsset<GameObject>(vo.face_scene_image_path);
            // With no asset, heroineFaceScene keeps whatever active state it already had.
            if (obj == null)
            {
                return;
            }
            var faceSceneClone = Instantiate(obj) as GameObject;
            if (faceSceneClone != null)
            {
                // Passing false keeps the clone's local layout under the portrait holder rather
                // than its world position.
                faceSceneClone.transform.SetParent(heroineFaceScene.transform, false);
                heroineFaceScene.gameObject.SetActive(true);
            }
            else
            {
                heroineFaceScene.gameObject.SetActive(false);
            }
        }

        private void SetUnitInfo(UnitVO vo)
        {
            var playerVO = App.core.playerVO;
            this.playerName.text = playerVO.name;
            // For example, a display_id of 12345 shows as "ID:12345".
            this.id.text = "ID:" + playerVO.display_id;
            this.rankValue.text = playerVO.rank.ToString();
            this.level.text = "Lv." + vo.job_level;
            this.className.text = vo.job_name;
            this.jobIcon.SetJobKindIcon(vo);
            this.comment.text = playerVO.emotionVO.emotion_comment;
        }

        public void LoadPlayerNameScene()
        {
            App.sceneLoader.LoadSceneAsync("PlayerName");
        }

        public void OnClickMeritTypeSelect()
        {
            var unitVO = UnitVO.GetMyUnit();
            MeritTypeSelectSceneController.LoadSceneOfReturnTypeHeroineMenu(unitVO);
        }

        public void OnClickEditComment()
        {
            Debug.logger.Log("OnClickEditComment called");
            // Activating and selecting focuses the field; when editing ends, the onEndEdit
            // listener set in Awake saves the text.
            comment.ActivateInputField();
            comment.Select();
        }

        public void OnLongTapRankArea()
        {
            OpenRankDetailWindow();
        }

        public void OnReleaseRankArea()
        {
            // The dropdown is visible only while the rank area is held: long tap shows it, release
            // hides it.
            rankDropDownGO.SetActive(false);
        }

        public void OpenRankDetailWindow()
        {
            var playerVO = App.core.playerVO;
            rankDropDownGO.SetActive(true);
            rankTextInDropDown.text = playerVO.rank.ToString();
            // Exp still needed is next_rank_up_exp minus rank_exp, e.g. 500 - 320 shows "180".
            requireExpTextInDropDown.text = (playerVO.next_rank_up_exp - playerVO.rank_exp).ToString();
        }
    }
}
