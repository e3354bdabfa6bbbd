/*
 * Shows a selected unit's info and lets the player go to its passive ability or skill screens, or
 * long-tap its icon to open the detail screen. LoadScene drives entry in two steps: its first
 * callback queues the unit's face icon path in loadAssetBundleNameList, and its second hands the
 * unit to Initialize. Awake wires up three things: the long tap, the return button back to
 * PartyList, and an onBeforeEnter handler that fills the unit panel. That handler reads _unitVO
 * and the face icon texture stored under the same path.
 */
using UnityEngine;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.SceneController
{
    public class AbilityTypeSelectSceneController : SceneControllerBase
    {
        /// <summary>
        /// 画面名取得用
        /// </summary>
        public override string sceneName { get { return "AbilityTypeSelect"; } }

        /// <summary>
        /// Root of the unit info panel, found once in Awake; later lookups for the icon and the
        /// label search beneath it.
        /// </summary>
        private GameObject _unitInfo;
        /// <summary>
        /// Null until Initialize is called; OnLongTapUnitIcon checks for that, while SetUnitInfo
        /// and the button handlers assume it is set.
        /// </summary>
        private UnitVO _unitVO;

        protected override void Awake()
        {
            base.Awake();

            _unitInfo = transform.FindDeep( "UnitInfo" );

            //ユニットアイコンの長押しのイベント登録
            GameObject unitFaceIconImageObject = _unitInfo.FindDeep( "UnitFaceIconSimple" );
            unitFaceIconImageObject.GetComponent<Jalriren.UI.LongTap>().onLongTap += delegate {
                OnLongTapUnitIcon();
            };

            //シーン開始時にユニットデータを表示
            onBeforeEnter += delegate {
                // Fills the panel from whatever _unitVO holds when the scene is about to be
                // entered.
                SetUnitInfo();
            };

            //一覧戻る
            onReturnButtonClickDefault = delegate {
                SceneLoader.Instance.LoadSceneAsync(
                    "PartyList",
                    (SceneControllerBase controller) => {
                        var c = controller as PartyListSceneController;
                        c.BuildLoadAsseBundleNameListFromParty(null);
                    },
                    null,
                    true
                                );
            };
        }

        /// <summary>
        /// 式姫能力選択画面へ遷移する.
        /// </summary>
        /// <param name="unitVO">式姫のユニットVO.</param>
        public static void LoadScene( UnitVO unitVO )
        {
            SceneLoader.Instance.LoadSceneAsync(
                "AbilityTypeSelect"
                , c => {
                    // First callback: queue the face icon so its texture is available under its
                    // path when SetUnitInfo looks it up.
                    var s = c as AbilityTypeSelectSceneController;
                    s.BuildLoadAsseBundleNameList( unitVO );
                }
                , c => {
                    var s = c as AbilityTypeSelectSceneController;
                    s.Initialize( unitVO );
                }
                ,true 
            );
        }

        /// <summary>
        /// データを設定する
        /// </summary>
        /// <param name="unitVO">式姫VO.</param>
        public void Initialize ( UnitVO unitVO ){
            _unitVO = unitVO;
        }

        void SetUnitInfo()
        {
            // The texture key is the face_icon_image_path that BuildLoadAsseBundleNameList added,
            // and the loaded asset is cast to Texture2D for the panel.
            _unitInfo.GetComponent<UnitInfoGameObject>().SetData( _unitVO, assetBundleNameToAssetMap[ _unitVO.face_icon_image_path ] as Texture2D );
            var label = _unitInfo.FindDeep( "Label" ).FindDeep( "Text" ).GetComponent<UnityEngine.UI.Text>();
            // Player units get the 主人公 label; every other unit gets 式姫.
            if ( _unitVO.player_unit_flg ) {
                label.text = "主人公";
            }else {
                label .text = "式姫";
            }
        }

        /// <summary>
        /// 受動能力画面へ遷移する.
        /// </summary>
        public void OnClickPassiveAbilityButton(){
            //式姫が装備しているアイテム一覧を載せ替えできないとだめなので、ユニットデータだけど
            //自分自身のAPIを呼びだす必要がある
            App.proxy.unitProxy.LoadUnitSelf(
                _unitVO.id
                ,()=> {
                    //APIのコールバック呼び出しでアイテム情報などが新規に作られてるので
                    //舐めなおす必要がある
                    SceneLoader.Instance.LoadSceneAsync(
                        "PassiveAbilityChange"
                        , controller => {
                            var c = controller as PassiveAbilityChangeSceneController;
                            // Queues the same unit's face icon for the passive ability screen,
                            // using the _unitVO captured when the button was clicked.
                            c.BuildLoadAsseBundleNameList( _unitVO );
                        }
                        , controller => {
                            // The passive ability screen receives the unit, the whole unit list
                            // and this scene's name, the same three arguments OnClickSkillButton
                            // passes.
                            PassiveAbilityChangeSceneController c = controller as PassiveAbilityChangeSceneController;
                            c.Initialize(
                                _unitVO
                                ,App.core.unitVOs
                                ,sceneName
                            );
                        },
                        true
                    );
                }
            );
        }

        /// <summary>
        /// 式姫のスキル一覧へ遷移する.
        /// </summary>
        public void OnClickSkillButton(){
            // Unlike the passive path, this switches screens straight away without asking the unit
            // proxy to reload the unit first.
            ActiveAbilityChangeSceneController.LoadScene(
                _unitVO
                ,App.core.unitVOs
                ,sceneName
            );
        }

        /// <summary>
        /// Leaving this scene releases its resources through Dispose.
        /// </summary>
        protected override void OnQuitCompleteLocal ()
        {
            Dispose ();
        }

        /// <summary>
        /// ロードするアセットバンドルのリストを作成する.
        /// </summary>
        /// <param name="unitVO">式姫VO.</param>
        public void BuildLoadAsseBundleNameList( UnitVO unitVO )
        {
            // Only the face icon is queued, matching the single asset SetUnitInfo reads.
            loadAssetBundleNameList.Add( unitVO.face_icon_image_path );
        }

        /// <summary>
        /// 式姫アイコンの長押し処理.
        /// 式姫詳細画面へ遷移する.
        /// </summary>
        void OnLongTapUnitIcon()
        {
            // A long tap before Initialize has supplied a unit does nothing.
            if ( _unitVO == null ) {
                return;
            }

            // The callback given to the detail screen reloads this scene and queues the same
            // unit's face icon again, with an empty second callback.
            UnitDetailSceneController.Load( _unitVO, App.core.unitVOs, delegate {
                SceneLoader.Instance.LoadSceneAsync(
                    sceneName
                    , controller => {
                        var c = controller as AbilityTypeSelectSceneController;
                        c.BuildLoadAsseBundleNameList( _unitVO );
                    }
                    , controller => {
                    }
                    , true
                );
            }, false );
        }
    }
}
