/*
 * Drives the main menu scene: it shows the player's three parties as discs of unit chips with face
 * art, fills in notice badges, event buttons and a rotating event banner, and routes button clicks
 * to other scenes. The static Load chains the needed server calls, opens the scene, then calls
 * BuildLoadAsseBundleNameList and Initialize so the assets and data are ready when onBeforeEnter
 * lays out chips, faces and unit info. onEnterComplete shows pending reward windows one after
 * another and then offers to resume an interrupted solo battle. Face images and banners are built
 * on enter and destroyed in OnQuitCompleteLocal.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Battle.Solo;
using Jalriren.SwfMovieClip;
using Scenes.MainMenu;
using UniRx;

namespace Jalriren.SceneController
{
    public class MainMenuSceneController : SceneControllerBase
    {
        /*******************************
        シーン名
        *******************************/
        public override string sceneName { get { return "MainMenu"; }}

        /*******************************
        SerializeFields
        *******************************/
        private GameObject[][] _faceSceneGOs;
        /// <summary>
        /// Root object that Awake searches for the 3 by 4 grid of face scene objects.
        /// </summary>
        [SerializeField] private GameObject _faceScenes;
        /// <summary>
        /// One label texture per party, indexed by the selected party index in
        /// ChangeCurrentSelectedParty.
        /// </summary>
        [SerializeField] private Texture2D[] _partyLabelTextures;

        [SerializeField] private RawImage _partyLabelImage;
        [SerializeField] private GameObject _partyChangeButtonGroupGO;
        /// <summary>
        /// One disc per party, indexed by party index; each disc holds that party's unit chips in
        /// slot order.
        /// </summary>
        [SerializeField] private CharChipsOnDisc[] _charChipsOnDiscs;

        [SerializeField] private Text _unitNameText;
        [SerializeField] private Text _unitLevelText;
        [SerializeField] private Text _unitActiveAbilityLevelText;
        [SerializeField] private JobKindIcon _jobKindIcon;
        [SerializeField] private GameObject _bonusIcon;
        
        [SerializeField] private GameObject _friendGachaPointWindowPrefab;
        [SerializeField] private GameObject _loginBonusWindowPrefab;
        [SerializeField] private GameObject _beginnerLoginBonusWindowPrefab;
        [SerializeField] private GameObject _specialLoginBonusWindowPrefab;

        [SerializeField] private GameObject _eventBannerGO;
        /// <summary>
        /// Looked up again from _eventBannerGO each time SetEventBanner runs.
        /// </summary>
        private CarouselRect _eventBanner;

        [SerializeField] private UIIndicator _uiIndicator;
        [SerializeField] private GameObject _bannerPrefab;
        /// <summary>
        /// Subscription for the five-second banner rotation; non-null while it runs, so
        /// SetEventBanner never starts a second one.
        /// </summary>
        private IDisposable _autoScrollBanner;

        private NewArrivalVO _newArrivalVO;
        private RceivedFriendGachaPointVO _rceivedFriendGachaPointVO;

        [SerializeField] private GameObject _newNoticeExclamationIcon;
        [SerializeField] private GameObject _mailBadgeIcon;
        [SerializeField] private GameObject _friendBadgeIcon;
        [SerializeField] private GameObject _questExclamationIcon;
        [SerializeField] private GameObject _enemyCatalogExclamationIcon;
        [SerializeField] private GameObject _eventQuestExclamationIcon;

        [SerializeField] private GameObject _eventQuestButtonGO;
        [SerializeField] private Text _eventQuestTermText;

        [SerializeField] private GameObject _eventRankingButtonGO;
        [SerializeField] private Text _eventRankingTermText;

        [SerializeField] private GameObject _backGroundGO;
        [SerializeField] private Texture2D _beforeBackGround;
        [SerializeField] private Texture2D _afterBackGround;

        private List<PartyVO> _partyVOList= new List<PartyVO>();
        private UnitVO _selectUnitVO;
        /// <summary>
        /// Index of the party disc shown; it starts at 0 and only ChangeCurrentSelectedParty
        /// changes it.
        /// </summary>
        private int _selectedPartyIndex;

        private LoginBonusVO _loginBonusVO;
        private LoginBonusVO _beginnerLoginBonusVO;
        private LoginBonusVO _specialLoginBonusVO;

        /// <summary>
        /// Visibility state toggled by OnClickDebugButton for every object in _hiddenButtons.
        /// </summary>
        private bool _buttonsVisible = false;
        [SerializeField] private GameObject[] _hiddenButtons;

        /// <summary>
        /// When false, OnQuitCompleteLocal skips Dispose; OnClickLoginBonusShikihimeIcon clears it
        /// before leaving for the catalog detail scene.
        /// </summary>
        private bool _disposeFlg = true;

        /*******************************
        メソッド
        *******************************/

        // 生成時にやる事
        protected override void Awake()
        {
            // The base Awake runs first so the base class is set up before the enter and quit
            // handlers are added.
            base.Awake();

            // 顔絵シーンゲームオブジェクトの取得
            _faceSceneGOs = new GameObject[3][];
            // Fills _faceSceneGOs[party][slot] by name, e.g. i = 1, j = 2 looks for
            // "FaceScene2_3"; the grid is fixed at 3 parties of 4 slots.
            for (int i = 0; i < 3 ; i++)
                {
                _faceSceneGOs[i] = new GameObject[4];
                for (int j = 0; j < 4 ; j++)
                {
                    _faceSceneGOs[i][j] = _faceScenes.FindDeep("FaceScene" + (i + 1) .ToString() + "_" + (j + 1) .ToString(), true);
                }
            }

            // 同心円上アイコンの初期設定
            _charChipsOnDiscs.ForEach (a => a.onClickCallBack = OnClickDiscCallBack);

            // シーン開始前に行う処理
            onBeforeEnter += () =>
            {
                // 同心円上アイコンの初期化処理
                for (int i = 0; i < _charChipsOnDiscs.Length; i++)
                {
                    // Every disc gets its own index and 0 as the second argument; the third is
                    // false only for the first disc.
                    _charChipsOnDiscs[i].Initialize(i, 0, i == 0 ? false : true);
                    if (i == _selectedPartyIndex)
                    {
                        // Only the selected party's disc is shown, with no fade; the others are
                        // hidden at once.
                        _charChipsOnDiscs[i].FadeInNoTime();
                    }
                    else
                    {
                        _charChipsOnDiscs[i].FadeOutNoTime();
                    }
                }

                // PartyチップをPartyに設定し、顔絵の表示非表示を決める流れ
                SetPartyUnitChips();
                // Starts with the first unit of the selected party showing its face and info. This
                // must follow SetPartyUnitChips, because both calls read the unitVO each chip was
                // just given.
                SetFaceScenesImage(_selectedPartyIndex, 0);
                SetUnitInfo(_charChipsOnDiscs[_selectedPartyIndex].charChips[0].GetComponent<CharChipOnArea>().unitVO);

                // Keeps the shared overlay in its entered state and switches its going button to
                // the large form; onBeforeQuit switches it back.
                SceneLoader.Instance.EnterOverlay();
                SceneLoader.Instance.SwitchGoingButtonToLarge();

                UpdateNewNotice();

                // Reads each bonus icon texture from the asset map by its path. These are the same
                // paths BuildLoadAsseBundleNameList adds, so they must have been listed there
                // before the scene loaded.
                _loginBonusVO.bonus_list.Where(a => a.face_icon_path != null).ForEach(a => a.face_icon = (Texture2D)assetBundleNameToAssetMap[a.face_icon_path]);
                if(_beginnerLoginBonusVO.bonus_list != null) _beginnerLoginBonusVO.bonus_list.Where(a => a.face_icon_path != null).ForEach(a => a.face_icon = (Texture2D)assetBundleNameToAssetMap[a.face_icon_path]);
                if(_specialLoginBonusVO.bonus_list != null) _specialLoginBonusVO.bonus_list.Where(a => a.face_icon_path != null).ForEach(a => a.face_icon = (Texture2D)assetBundleNameToAssetMap[a.face_icon_path]);

                // Hides the party change buttons for the one carrier that
                // ChangeCurrentSelectedParty limits to a single party.
                _partyChangeButtonGroupGO.SetActive(App.core.playerVO.carrier != PlayerVO.Carrier.DOCOMO);
            };

            // シーン開始後に行う処理
            onEnterComplete += () =>
            {
                // Reloads the player first, then opens the special, normal and beginner login
                // bonus windows, then the friend gacha point window, then the solo resume check.
                // Each step receives the next as its callback, so at most one modal is open at a
                // time.
                App.proxy.playerProxy.LoadSelf(() =>
                {
                    OpenSpecialLoginBonusWindow(() =>
                    {
                        OpenLoginBonusWindow(() =>
                        {
                            OpenBeginnerLoginBonusWindow(() =>
                            {
                                OpenFriendGachaPointWindow(() =>
                                {
                                    soloBattleRestart();
                                });
                            });
                        });
                    });
                });
            };

            // シーン終了時に行う処理
            onBeforeQuit += () =>
            {
                SceneLoader.Instance.SwitchGoingButtonToNormal();
            };

			// Guarded by a flag on App.main, so the raid resume check runs only while that flag is
			// unset, not on every Awake. The solo resume check instead runs on each enter through
			// soloBattleRestart.
			if(!App.main.battleCanRestartApiCalled){
				App.main.battleCanRestartApiCalled = true;
				// Only raid_flg is used here; the solo flag is checked again later in
				// soloBattleRestart.
				App.proxy.playerProxy.CanRestart((solo_flg, raid_flg) => {
                    if (raid_flg)
					{
						// Opens the private channel before RestartRaidBattle asks the server how
						// to resume.
						App.proxy.fayeProxy.OpenPrivateCh();
					    RestartRaidBattle();
					}
				});
			}
        }

        /// <summary>
        /// When the bonus has been received, the window is built under the scene's "Canvas" and
        /// given the continuation; otherwise the continuation runs right away so the chain in
        /// onEnterComplete still moves on.
        /// </summary>
        private void OpenLoginBonusWindow(System.Action callback)
        {
            if(_loginBonusVO.is_receive)
            {
                var canvas = GameObject.Find("Canvas");
                var window = GameObject.Instantiate (_loginBonusWindowPrefab).GetComponent<LoginBonusWindow>();
                window.transform.SetParent (canvas.transform, false);
                window.Initialize(_loginBonusVO, assetBundleNameToAssetMap, OnClickLoginBonusShikihimeIcon, callback);
                WindowManager.OpenWithModal (window, true);
            }
            else if(callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Same flow as OpenLoginBonusWindow, using the beginner bonus data and prefab.
        /// </summary>
        private void OpenBeginnerLoginBonusWindow(System.Action callback)
        {
            if (_beginnerLoginBonusVO.is_receive)
            {
                var canvas = GameObject.Find("Canvas");
                var window = GameObject.Instantiate(_beginnerLoginBonusWindowPrefab).GetComponent<LoginBonusWindow>();
                window.transform.SetParent(canvas.transform, false);
                window.Initialize(_beginnerLoginBonusVO, assetBundleNameToAssetMap, OnClickLoginBonusShikihimeIcon, callback);
                WindowManager.OpenWithModal(window, true);
            }
            else if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Same flow as OpenLoginBonusWindow, using the special bonus data and prefab;
        /// onEnterComplete calls this one first.
        /// </summary>
        private void OpenSpecialLoginBonusWindow(System.Action callback)
        {
            if (_specialLoginBonusVO.is_receive)
            {
                var canvas = GameObject.Find("Canvas");
                var window = GameObject.Instantiate(_specialLoginBonusWindowPrefab).GetComponent<LoginBonusWindow>();
                window.transform.SetParent(canvas.transform, false);
                window.Initialize(_specialLoginBonusVO, assetBundleNameToAssetMap, OnClickLoginBonusShikihimeIcon, callback);
                WindowManager.OpenWithModal(window, true);
            }
            else if (callback != null)
            {
                callback();
            }
        }

        /// <summary> フレンドガチャポイント受領ウィンドウを表示する </summary>
        private void OpenFriendGachaPointWindow(System.Action callback)
        {
            // Unlike the login bonus windows, this one is not re-parented under "Canvas" after it
            // is created.
            if (_rceivedFriendGachaPointVO.is_receive)
            {
                var window = GameObject.Instantiate(_friendGachaPointWindowPrefab).GetComponent<FriendGachaPointWindow>();
                window.Initialize(_rceivedFriendGachaPointVO, callback);
                WindowManager.OpenWithModal(window, true);
            }
            else if (callback != null)
            {
                callback();
            }
        }

        /// <summary> バトル再開処理 </summary>
        private void soloBattleRestart()
        {
            // Asks the server whether a solo battle can be resumed. An offer appears only if the
            // server allows it, the local save is not cleared, and the player is not in the
            // tutorial.
            SaveData saveData = SavableSingleton<SaveData>.Instance;
            App.proxy.playerProxy.CanRestart((solo_flg, _) => {
                if (solo_flg && !saveData.IsClear() && !App.core.playerVO.is_tutorial)
                {
                    // Offers a resume only while returnNum is at most 3, the battle was not lost,
                    // and the save was made with the current asset version. For example, returnNum
                    // 3 still gets the offer and becomes 4 when accepted, so the next check goes
                    // to the else branch and resets the save.
                    if(saveData.returnNum <= 3 && !saveData.loseFlg && ServerConfig.Instance.assetsVersion == saveData.version)
                    {
                        // Answering yes starts the restart. Answering no aborts the restart on the
                        // server and resets the local save.
                        WindowManager.OpenWithModal(YesNoWindow.Build(string.Empty, "中断した所から再開しますか？", () =>
                        {
                            App.proxy.soloBattleProxy.Restart(RestartFieldCallback, (www) => {
                                // If the restart request fails, an error window is shown, and
                                // closing it aborts the restart and resets the save.
                                WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "再開に失敗しました", () => {
                                    App.proxy.soloBattleProxy.AbortRestart();
                                    saveData.Reset();
                                }, "閉じる"), true);
                            });
                            // The counter is raised and saved right after the restart request is
                            // sent, not when it succeeds.
                            saveData.returnNum++;
                            saveData.Save();
                        }, () => {
                            App.proxy.soloBattleProxy.AbortRestart();
                            saveData.Reset();
                        }, "はい", "いいえ"), true);
                    }else{
                        saveData.Reset();
                    }
                }
            });
        }

        /// <summary>
        /// Success callback of the solo restart: it stores the returned area, field, reward and
        /// field party on App.core, then loads the solo field scene in its resume mode.
        /// </summary>
        private void RestartFieldCallback(AreaVO a_areaVO, SoloBattleFieldVO a_fieldVO, SoloBattleRewardVO a_rewardVO, List<UnitVO> a_fieldPartyUnitVOs) 
        {
			App.proxy.unitProxy.LoadSelfPartyUnitsInfo (partyVOList => {
				App.core.currentAreaVO = a_areaVO;
				App.core.currentSoloBattleFieldVO = a_fieldVO;
				App.core.currentSoloBattleRewardVO = a_rewardVO;
				App.core.fieldPartyUnitVOs = a_fieldPartyUnitVOs;
				// The loaded party list becomes the current party. originPartyVO gets a separate
				// list of new PartyVO objects built from each entry, so changes to the current
				// list's items don't alter it.
				App.core.currentPartyVO = partyVOList;
				App.core.originPartyVO = new List<PartyVO>();
				foreach(var org in partyVOList){
					App.core.originPartyVO.Add(new PartyVO(org));
				}
				SoloBattleFieldScene.Load(a_fieldPartyUnitVOs, true);
			}, null);
        }

        /// <summary> バトル再開処理 </summary>
        private void RestartRaidBattle()
        {
            // The server returns a mode number. 0 and 1 resume the battle scene, 2 only logs, and
            // 3 and 10 go on to finish the battle and load its result.
            App.proxy.battleProxy.Restart(mode_num =>
            {
                switch (mode_num)
                {
                    case 0:
                    case 1:
                        {
                            Utils.Log("RestartRaidBattle: Start");

                            App.core.currentRaidBattle.isBattleRestarted = true;
                            // Reconnects to the battle's channel by the current battle id before
                            // the raid scene is loaded.
                            App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);

                            if (App.core.currentRaidBattle != null)
                            {
                                App.core.currentRaidBattle.LoadScene();
                            }
                        }
                        break;
                    case 2:
                        {
                            Utils.Log("RestartRaidBattle: LOT");
                        }
                        break;
                    case 3:
                    case 10:
                        {
                            Utils.Log("RestartRaidBattle: Finish");
                            StartLoadResultForRestart();
                        }
                        break;
                }
            });
        }

        private void StartLoadResultForRestart()
        {
            // Finishes the battle on the server. If no result came back, it clears the current
            // battle and raid state and stays on the menu.
            App.proxy.battleProxy.Finish(() =>
            {
                if (App.core.currentBattleVO == null || App.core.currentBattleVO.battleResultVO == null)
                {
                    App.core.currentBattleVO = null;
                    App.core.currentRaidBattle = null;
                    return;
                }
                // A battle_result of 1 counts as cleared; any other value skips the result scene
                // and only clears state.
                bool cleared = (App.core.currentBattleVO.battleResultVO.battle_result == 1);
                if (cleared)
                {
                    // These values are copied into locals before currentBattleVO is set to null
                    // below, because the scene callback runs later and could no longer read them.
                    ExpeditionResultVO expVO = App.core.currentBattleVO.expeditionResultVO;
                    int mathcingId = App.core.currentBattleVO.matching_id;
                    // isJoin is true when someone other than this player owns the battle.
                    bool isJoin = App.core.currentBattleVO.owner_id == App.core.playerVO.id ? false : true;
                    SceneLoader.Instance.LoadSceneAsync("ExpeditionResultDrop", (scene) =>
                    {
                        var controller = scene as ExpeditionResultDropSceneController;
                        controller.Initialize(expVO, mathcingId, isJoin);
                    });
                }
                App.core.currentBattleVO = null;
                App.core.currentRaidBattle = null;
            });
        }

        /// <summary>
        /// Returns an empty explanation text for this scene.
        /// </summary>
        public override string explainText
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// シーン遷移前イベント
        /// </summary>
        public void Initialize(List<PartyVO> partyVOList, NewArrivalVO newArrivalVO, RceivedFriendGachaPointVO rceivedFriendGachaPointVO)
        {
            // Must run before onBeforeEnter: the party list and the three login bonus objects
            // stored here are read there and by the window openers.
            _partyVOList = partyVOList;
            _newArrivalVO = newArrivalVO;
            _rceivedFriendGachaPointVO = rceivedFriendGachaPointVO;
            _loginBonusVO = App.core.loginBonusVO;
            _beginnerLoginBonusVO = App.core.beginnerLoginBonusVO;
            _specialLoginBonusVO = App.core.specialLoginBonusVO;

            // Exclamation icons show only when the server flags new items for them.
            _questExclamationIcon.SetActive(_newArrivalVO.is_quest);
            _enemyCatalogExclamationIcon.SetActive(_newArrivalVO.is_enemy_catalog);

            _eventQuestButtonGO.GetComponent<Button>().interactable = _newArrivalVO.is_event_quest_open;
            _eventQuestExclamationIcon.SetActive(_newArrivalVO.is_event_quest);
            _eventQuestTermText.text = _newArrivalVO.event_quest_term;
            if (_newArrivalVO.is_event_quest_open)
            {
                // The term text uses a fixed highlight colour while the event quest is open and
                // white otherwise, matching whether its button can be pressed.
                _eventQuestTermText.color = Utils.ConvertHexToColor(0XFFFC00FF);
            }
            else
            {
                _eventQuestTermText.color = UnityEngine.Color.white;
            }

            // Same rule as the event quest: the button is pressed only while the ranking event is
            // open, and the term text is highlighted then.
            _eventRankingButtonGO.GetComponent<Button>().interactable = _newArrivalVO.is_ranking_event_open;
            _eventRankingTermText.text = _newArrivalVO.ranking_event_term;
            if (_newArrivalVO.is_ranking_event_open)
            {
                _eventRankingTermText.color = Utils.ConvertHexToColor(0XFFFC00FF);
            }
            else
            {
                _eventRankingTermText.color = UnityEngine.Color.white;
            }

            // Picks the background by comparing the local clock with
            // App.core.changeBackGroundTime; the after texture is used only once that time has
            // passed.
            if(DateTime.Now > App.core.changeBackGroundTime)
            {
                _backGroundGO.GetComponent<RawImage>().texture = _afterBackGround;
            }
            else
            {
                _backGroundGO.GetComponent<RawImage>().texture = _beforeBackGround;
            }

            // The mail badge shows the count only when it is above zero and is hidden at zero.
            if (_newArrivalVO.mail_count > 0)
            {
                _mailBadgeIcon.SetActive(true);
                _mailBadgeIcon.FindDeep("Value", true).GetComponent<Text>().text = _newArrivalVO.mail_count.ToString();
            } else {
                _mailBadgeIcon.SetActive(false);
            }
            
            // The friend badge follows the same rule using the count of received friend offers.
            if (_newArrivalVO.friend_offerd_count > 0)
            {
                _friendBadgeIcon.SetActive(true);
                _friendBadgeIcon.FindDeep("Value", true).GetComponent<Text>().text
                    = _newArrivalVO.friend_offerd_count.ToString();
            }
            else
            {
                _friendBadgeIcon.SetActive(false);
            }

            // Banners are rebuilt on each Initialize; SetEventBanner clears the earlier ones
            // first.
            SetEventBanner();
        }

        /// <summary>
        /// Runs the login-time loads one after another: shop items, own units, quest list 101 and
        /// ranking event rewards. The caller's callback runs only after the last one returns.
        /// </summary>
        public static void OnLoginLoad(Action callback)
        {
            Debug.Log("called OnLoginLoad...");
            
            App.proxy.shopProxy.LoadAllShopItem(() => {
                App.proxy.unitProxy.UpdateSelfUnits (() => {
                
                    App.proxy.questProxy.LoadQuests(101, (questVOs, code) => {
                        
                        App.proxy.rankingEventProxy.LoadRewards (() => {
                            callback ();
                        });
                    });
                });
            });

        }

        /// <summary>
        /// シーン初期化処理
        /// </summary>
        public static void Load(Action beforeEnterCallback = null)
        {
            
            // メインメニュー用APIを呼ぶ
            App.proxy.playerProxy.RceivedFriendGachaPoint(receivedFriendGachaPointVO =>
            {
                // Each call starts inside the previous one's callback, so the scene opens only
                // after every menu API has returned. The party list and the two server objects are
                // carried through the closures into Initialize.
                App.proxy.unitProxy.LoadSelfUnits(() =>
                {
                    App.proxy.unitProxy.LoadSelfPartyUnitsInfo(PartyVOList =>
                    {
                        App.proxy.playerProxy.ReceiveLoginBonus(() => 
                            {
                                App.proxy.passiveProxy.LoadPassives(() =>
                                {
                                    App.proxy.questProxy.UpdateItemQuests(() => {
                                        App.proxy.playerProxy.NewArrival(newArrivalVO => {
                                            SceneLoader.Instance.LoadSceneAsync("MainMenu", controller =>
                                            {
                                                var controllerImpl = controller as MainMenuSceneController;
                                                // The asset list is built before Initialize, from
                                                // the data those calls stored on App.core.
                                                controllerImpl.BuildLoadAsseBundleNameList();
                                                controllerImpl.Initialize(PartyVOList, newArrivalVO, receivedFriendGachaPointVO);
                                            }, controller => {
                                                // The second callback runs the caller's optional
                                                // hook; a null hook is skipped.
                                                if (beforeEnterCallback != null) beforeEnterCallback();
                                            });
                                        });
                                    });
                                });
                            });
                    });
                });
            });
        }

        // PartyユニットチップをPartyに設定
        void SetPartyUnitChips()
        {
            // Clearing first means any chip with no unit in the new lists keeps a null unitVO,
            // which SetFaceScenesImage uses to hide that slot.
            ClearPartyUnitChips();
            // The lists are packed: a party with units only in slots 0 and 2 gives a 2-item list,
            // so chips 0 and 1 are filled.
            List<List<UnitVO>> inPartyUnitVOList = GetInPartyUnitVOList();
            for (int partyIndex = 0;partyIndex < inPartyUnitVOList.Count; partyIndex++)
            {
                for (int unitIndex = 0;unitIndex < inPartyUnitVOList[partyIndex].Count; unitIndex++)
                {
                    SetPartyUnitChip(partyIndex, unitIndex, inPartyUnitVOList);
                }
            }
        }

        void ClearPartyUnitChips()
        {
            _charChipsOnDiscs.ForEach(charChipsOnDisc => charChipsOnDisc.charChips.ForEach(charChip => charChip.GetComponent<CharChipOnArea>().ClearCharChip()));
        }

        // Partyユニットチップを設定
        void SetPartyUnitChip(int partyIndex, int unitIndex, List<List<UnitVO>> inPartyUnitVOs)
        {
            // The chip prefab is read from the asset map by the unit's chip_path, which
            // BuildLoadAsseBundleNameList adds for every unit in a party.
            GameObject chipPrefab = (GameObject)(assetBundleNameToAssetMap[inPartyUnitVOs[partyIndex][unitIndex].chip_path]);
            // The last argument is true only for the chip at the disc's current selected index on
            // the party being shown.
            _charChipsOnDiscs[partyIndex].charChips[unitIndex].GetComponent<CharChipOnArea>().Initialize(inPartyUnitVOs[partyIndex][unitIndex], chipPrefab.GetComponent<MovieClipAsset>(), inPartyUnitVOs[partyIndex], _selectedPartyIndex == partyIndex && _charChipsOnDiscs[partyIndex].currentSelectedUnitIndex == unitIndex);
        }

        /// <summary>
        /// Always returns 3 lists, one for each party index 0 to 2, built from the party's
        /// unit_info entries in slot order 0 to 3.
        /// </summary>
        List<List<UnitVO>> GetInPartyUnitVOList()
        {
            List<List<UnitVO>> inPartyUnitVOList = new List<List<UnitVO>>();

            for (int partyIndex = 0; partyIndex < 3; partyIndex++)
            {
                List<UnitVO> unitVOList = new List<UnitVO>();
                PartyVO party = _partyVOList.FirstOrDefault(partyVO => partyVO.index == partyIndex);
                for (int unitIndex = 0; unitIndex < 4; unitIndex++)
                {
                    // Takes the first unit_info entry with this slot's unit_index. A slot with no
                    // entry, or an entry without "unit_id", adds nothing.
                    var unit_info = party.unit_info.FirstOrDefault(unit => unit["unit_index"] == unitIndex);
                    if (unit_info != null && unit_info.ContainsKey("unit_id"))
                    {
                        // Every owned unit with a matching id is added, so two unitVOs with the
                        // same id would both appear in the list.
                        App.core.unitVOs.Where(unitVO => unit_info.ContainsKey("unit_id") && unit_info["unit_id"] == unitVO.id).ForEach(unitVO => unitVOList.Add(unitVO));
                    }
                }
                inPartyUnitVOList.Add(unitVOList);
            }

            return inPartyUnitVOList;
        }

        /// <summary>
        /// ディスクをクリックした時に同じパーティ同士での入れ替えを行なう
        /// </summary>
        public void OnClickDiscCallBack(int partyIndex,int unitIndex = -1)
        {
            // Plays the chip motion, fades in the face (0.3 s) and shows info for the chip at
            // unitIndex, and stops or fades out all the others. With the default -1 no chip
            // matches, so the whole disc is turned off.
            CharChipsOnDisc chipsOnDisc = _charChipsOnDiscs[partyIndex];
            for (int i = 0; i < chipsOnDisc.charChips.Length; i++)
            {
                if (i == unitIndex)
                {
                    chipsOnDisc.charChips[i].GetComponent<CharChipOnArea>().SetCharChipMotion(true);
                    _faceSceneGOs[partyIndex][i].GetComponent<CutInFaceScene>().StartFadeIn(0.3f);
                    SetUnitInfo(chipsOnDisc.charChips[i].GetComponent<CharChipOnArea>().unitVO);
                }
                else
                {
                    chipsOnDisc.charChips[i].GetComponent<CharChipOnArea>().SetCharChipMotion(false);
                    _faceSceneGOs[partyIndex][i].GetComponent<CutInFaceScene>().StartFadeOut(0.3f);
                }
            }
        }

        /// <summary>
        /// ユニット情報を設定
        /// </summary>
        /// <param name="unitVO"></param>
        public void SetUnitInfo(UnitVO unitVO)
        {
            // Stored even when null; the equip and ability buttons return early while no unit is
            // selected.
            _selectUnitVO = unitVO;
            if (unitVO != null)
            {
                _jobKindIcon.gameObject.SetActive(true);
                _jobKindIcon.SetJobKindIcon(unitVO);
                
                _unitNameText.text = unitVO.name;
                _unitLevelText.text = "Lv." + unitVO.job_level.ToString();
                // The SLv text shows the sum of the unit's active ability levels.
                _unitActiveAbilityLevelText.text = "SLv:" + unitVO.GetActiveAbilityLevelSum();
            }
            else
            {
                _jobKindIcon.gameObject.SetActive(false);

                _unitNameText.text = string.Empty;
                _unitLevelText.text = string.Empty;
                _unitActiveAbilityLevelText.text = string.Empty;
            }
            // Runs in both branches, so the bonus icon also gets null when no unit is selected.
            _bonusIcon.GetComponent<BonusIcon>().SetBonusIcon(unitVO);
        }

        /// <summary> 顔絵の表示、非表示を決める。
        /// 実装方法補足：初めは全て非表示にした状態で初期化し、それぞれのユニットチップをクリックした際に、表示させる時は表示させます。
        /// </summary>
        public void SetFaceScenesImage(int firstPartyIndex, int firstUnitIndex)
        {
            // Walks all 3 discs. Empty slots hide their face object; filled slots get a new face
            // image, visible only at the given start position and faded out elsewhere.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < _charChipsOnDiscs[i].charChips.Length; j++)
                {
                    if(_charChipsOnDiscs[i].charChips[j].GetComponent<CharChipOnArea>().unitVO == null)
                    {
                        _faceSceneGOs[i][j].SetActive(false);
                    }
                    else
                    {
                        if(j == firstUnitIndex && i == firstPartyIndex)
                        {
                            _faceSceneGOs[i][j].GetComponent<CutInFaceScene>().FadeInNoTime();
                        }
                        else
                        {
                            _faceSceneGOs[i][j].GetComponent<CutInFaceScene>().FadeOutNoTime();
                        }
                        _faceSceneGOs[i][j].SetActive(true);
                        // The face prefab is read from the asset map by face_scene_image_path,
                        // which BuildLoadAsseBundleNameList adds for units in a party. It is
                        // placed under the slot's face object at 0.8 scale, and
                        // OnQuitCompleteLocal destroys it.
                        var image = (GameObject)(UnityEngine.Object.Instantiate(assetBundleNameToAssetMap[_charChipsOnDiscs[i].charChips[j].GetComponent<CharChipOnArea>().unitVO.face_scene_image_path]));
                        image.transform.SetParent(_faceSceneGOs[i][j].transform, false);
                        image.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    }
                }
            }
        }


        public void ChangeCurrentSelectedParty(bool increment)
        {
            int preSelectedPartyIndex = _selectedPartyIndex;
            // The number of parties the player can switch between depends on the carrier: 1, 2 or
            // 3 for the three listed values, and 1 for any other.
            int carrierNumber = 1;
            switch(App.core.playerVO.carrier)
            {
                case PlayerVO.Carrier.DOCOMO:
                    carrierNumber = 1;
                    break;
                case PlayerVO.Carrier.AU:
                    carrierNumber = 2;
                    break;
                case PlayerVO.Carrier.SOFTBANK:
                    carrierNumber = 3;
                    break;
                default:
                    break;
            }
            if (increment)
            {
                // Wraps around in both directions. With 3 parties, going forward from 2 gives (2 +
                // 1) % 3 = 0 and going back from 0 gives (0 + 3 - 1) % 3 = 2; with 1 party the
                // result is always 0.
                _selectedPartyIndex = (_selectedPartyIndex + 1) % carrierNumber;
            }
            else
            {
                _selectedPartyIndex = (_selectedPartyIndex + carrierNumber - 1) % carrierNumber;
            }
            // The old disc fades out and its faces are turned off with -1. The new disc then shows
            // the chip it last had selected and takes that unit's info.
            _charChipsOnDiscs[preSelectedPartyIndex].FadeOut();
            _charChipsOnDiscs[_selectedPartyIndex].FadeIn();
            OnClickDiscCallBack(preSelectedPartyIndex, -1);
            OnClickDiscCallBack(_selectedPartyIndex, _charChipsOnDiscs[_selectedPartyIndex].currentSelectedUnitIndex);
            _partyLabelImage.texture = _partyLabelTextures[_selectedPartyIndex];
        }

        /// <summary>
        /// EventBanner描画
        /// </summary>
        public void SetEventBanner()
        {

            // Removes earlier banners and stops the rotation first. With no banner data at all,
            // the page indicator is hidden and nothing is built.
            _eventBanner = _eventBannerGO.GetComponent<CarouselRect>();
            ClearEventBanner();
            if (App.core.eventBannerVOs == null || App.core.eventBannerVOs.Count == 0)
            {
                _uiIndicator.gameObject.SetActive(false);
                return;
            }
            _uiIndicator.gameObject.SetActive(true);

            int[] osList = new int[] { (int)EventBannerVO.OS_TYPE.ios, (int)EventBannerVO.OS_TYPE.all };
            // Keeps banners whose begin time has passed, whose end time has not yet come, and
            // whose OS type is iOS or all platforms.
            IEnumerable<EventBannerVO> viewEventBannerVOs = App.core.eventBannerVOs.Where(a => a.begin_time < DateTime.Now).Where(a => a.end_time > DateTime.Now).Where(a => osList.Contains(a.os_type));

            foreach (EventBannerVO eventBanner in viewEventBannerVOs)
            {
                GameObject newBanner = (GameObject)GameObject.Instantiate(_bannerPrefab);
                newBanner.SetActive(true);
                newBanner.transform.SetParent(_eventBanner.content.transform, false);
                newBanner.GetComponent<WWWTexture>().setTexture(eventBanner.image_path);

                // Copied into locals inside the loop so each button's listener uses its own
                // banner's URL and opener type.
                var url = eventBanner.absoluteUrl;
                var openerType = eventBanner.opener_type;
                newBanner.GetComponent<Button>().onClick.AddListener(() => {
                    // Banners of the webview opener type open in the in-app web view; every other
                    // type opens with the system's URL handler.
                    if (openerType == (int)EventBannerVO.OPENER_TYPE.webview)
                    {
                        App.webView.Show(url, "イベント", true);
                    }
                    else
                    {
                        Application.OpenURL(url);
                    }
                });
            }

            // The page count is the number of filtered banners; the carousel is reset to the first
            // page.
            _uiIndicator.setTotalPage(viewEventBannerVOs.Count());
            _eventBanner.SetForceIndexPosition(0);
            _eventBanner.content.anchoredPosition = new Vector2(0, 0);

            // Rotation starts only when App.core holds more than one banner. Every five seconds it
            // moves to the next page and wraps back to the first after the last child.
            if (App.core.eventBannerVOs.Count > 1 && _autoScrollBanner == null)
            {
                _autoScrollBanner = Observable.Interval(TimeSpan.FromSeconds(5.0)).Subscribe(_ =>
                {
                    if (_eventBanner.currentItemIndex < _eventBanner.content.childCount - 1)
                    {
                        _eventBanner.MoveToNext();
                    }
                    else
                    {
                        _eventBanner.MoveToFirst();
                    }
                });
            }
        }

        /// <summary>
        /// EventBanner削除
        /// </summary>
        public void ClearEventBanner()
        {
            // Destroys every banner object under the carousel content and stops the rotation.
            // SetEventBanner can then start a new subscription.
            foreach (Transform child in _eventBanner.content)
            {
                GameObject.Destroy(child.gameObject);
            }

            if (_autoScrollBanner != null)
            {
                _autoScrollBanner.Dispose();
                _autoScrollBanner = null;
            }
        }

        public void OnClickProduceableFacilityMenuButton()
        {
            // Loads the garden objects before opening the facility menu scene.
            App.proxy.housingProxy.LoadGardenObjects(() =>
            {
                SceneLoader.Instance.LoadSceneAsync("ProduceableFacilityMenu");
            });
        }

        /// <summary>
        /// 式姫図鑑ボタン
        /// </summary>
        public void OnClickCatalogButton()
        {
            ShikihimeCatalogListSceneController.Load(0f);
        }

        /// <summary>
        /// お知らせボタン
        /// </summary>
        public void OnClickNoticeButton()
        {
            App.proxy.playerProxy.NewArrival(newArrivalVO =>
            {
                // Opens the notices page after refreshing the new arrival data. If the newest
                // notice time is later than the saved one, it saves it and refreshes the icon so
                // the exclamation mark goes away.
                App.webView.Show(ServerConfig.Instance.siteHost + "/informations", "お知らせ");
                _newArrivalVO = newArrivalVO;
                if (_newArrivalVO.new_notice_time > SavableSingleton<NewNoticeTime>.Instance.time)
                {
                    SavableSingleton<NewNoticeTime>.Instance.time = _newArrivalVO.new_notice_time;
                    SavableSingleton<NewNoticeTime>.Instance.Save();
                    UpdateNewNotice();
                }
            });
        }

        /// <summary>
        /// その他ボタン
        /// </summary>
        public void OnClickOtherMenuButton()
        {
            SceneLoader.Instance.LoadSceneAsync("OtherMenu");
        }

        /// <summary>
        /// 受信箱ボタン
        /// </summary>
        public void OnClickMailButton()
        {
            InBoxMailMenuSceneController.Load();
        }

        /// <summary>
        /// フレンドメニューボタン
        /// </summary>
        public void OnClickFriendMenuButton()
        {
            FriendMenuSceneController.Load();
        }

        public void OnClickBanner()
        {
            // Opens one fixed notices page in the in-app web view.
            App.webView.Show(ServerConfig.Instance.siteHost + "/informations/15", "イベント");
        }


        /// <summary>
        /// 装備画面へ遷移
        /// </summary>
        public void OnClickEquipButton()
        {
            // Does nothing without a selected unit. The party list is taken now, at click time,
            // before the async loads.
            if (_selectUnitVO == null) return;
            List<UnitVO> inPartyUnitVOs = GetInPartyUnitVOList()[_selectedPartyIndex];
            // Loads unit details and all equipment before opening the equip scene. Its return
            // button rebuilds this menu through Load, so all menu data is fetched again.
            App.proxy.unitProxy.LoadSelfUnitsDetail(() =>
            {
                App.proxy.inventoryProxy.LoadAllEquipments(() =>
                {
                    SceneLoader.Instance.LoadSceneAsync("EquipChange", controller =>
                    {
                        var controllerImpl = controller as EquipChangeSceneController;
                        controllerImpl.BuildLoadAsseBundleNameList();
                    }, controller =>
                    {
                        var controllerImpl = controller as EquipChangeSceneController;
                        controllerImpl.Initialize(_selectUnitVO, inPartyUnitVOs);
                        controllerImpl.onReturnButtonClick = () =>
                        {
                            MainMenuSceneController.Load();
                        };
                    });
                });
            });
        }

        /// <summary>
        /// 奥義へ遷移
        /// </summary>
        public void OnClickActiveAbilityButton()
        {
            if (_selectUnitVO == null) return;
            List<UnitVO> inPartyUnitVOs = GetInPartyUnitVOList()[_selectedPartyIndex];
            // Loads unit details, then opens the active ability scene and passes this scene's name
            // to it.
            App.proxy.unitProxy.LoadSelfUnitsDetail(() =>
            {
                SceneLoader.Instance.LoadSceneAsync("ActiveAbilityChange", controller =>
                {
                    var controllerImpl = controller as ActiveAbilityChangeSceneController;
                    controllerImpl.BuildLoadAsseBundleNameList(_selectUnitVO);
                }, controller =>
                {
                    var controllerImpl = controller as ActiveAbilityChangeSceneController;
                    controllerImpl.Initialize(_selectUnitVO, inPartyUnitVOs, sceneName);
                });
            });
        }

        /// <summary>
        /// 秘伝へ遷移
        /// </summary>
        public void OnClickPassiveAbilityButton()
        {
            if (_selectUnitVO == null) return;
            List<UnitVO> inPartyUnitVOs = GetInPartyUnitVOList()[_selectedPartyIndex];
            // Also reloads the selected unit itself, so the passive scene gets its newest data.
            App.proxy.unitProxy.LoadSelfUnitsDetail(() =>
            {
				// 最新の情報を取得する
				App.proxy.unitProxy.LoadUnitSelf(_selectUnitVO.id, () =>
                {
					SceneLoader.Instance.LoadSceneAsync("PassiveAbilityChange", controller =>
					{
					    var controllerImpl = controller as PassiveAbilityChangeSceneController;
					    controllerImpl.BuildLoadAsseBundleNameList(_selectUnitVO);
					}, controller =>
					{
					    var controllerImpl = controller as PassiveAbilityChangeSceneController;
					    controllerImpl.Initialize(_selectUnitVO, inPartyUnitVOs, sceneName);
					});
                });
            });
        }

        /// <summary>
        /// クエストへ遷移
        /// </summary>
        public void OnClickQuestButton()
        {
            // Each of these scene buttons gives the target scene Load as its return path, so the
            // menu is fetched and rebuilt on the way back.
            QuestSceneController.Load(101,() =>
            {
                Load();
            });
        }

        /// <summary>
        /// イベント報酬クエストへ遷移
        /// </summary>
        public void OnClickEventQuestButton()
        {
            EventQuestSceneController.Load(true, () =>
            {
                Load();
            });
        }

        /// <summary>
        /// イベントランキングへ遷移
        /// </summary>
        public void OnClickEventRankingButton()
        {
            RankingEventInfoSceneController.Load(() =>
            {
                Load();
            });
        }

        public void OnClickEnemyCatalogButton()
        {
            EnemyCatalogListSceneController.Load(() =>
            {
                Load();
            });
        }

        // 新規お知らせの表示更新
        public void UpdateNewNotice()
        {
            // The icon shows while the server's newest notice time is later than the time saved
            // when notices were last opened.
            if (_newArrivalVO.new_notice_time > SavableSingleton<NewNoticeTime>.Instance.time)
            {
                _newNoticeExclamationIcon.SetActive(true);
            }
            else
            {
                _newNoticeExclamationIcon.SetActive(false);
            }
        }

        /// <summary>
        /// Opens the catalog detail for a bonus unit's job code; it does nothing during the
        /// tutorial.
        /// </summary>
        public void OnClickLoginBonusShikihimeIcon(int job_code)
        {
            if (App.core.playerVO.is_tutorial == true) {
                return;
            }
            // Keeps this instance from being disposed when it quits and clears its pending asset
            // list before moving to the detail scene.
            _disposeFlg = false;
            loadAssetBundleNameList.Clear();
            App.proxy.shikihimeCatalogProxy.Info(job_code, (shikihimeCatalogVO) =>
            {
                ShikihimeCatalogDetailSceneController.Load(shikihimeCatalogVO, 0f, () =>
                {
                    // The way back reloads the MainMenu scene directly with this instance's stored
                    // data, without the server calls in Load, and then sets this instance's flag
                    // back to true.
                    SceneLoader.Instance.LoadSceneAsync("MainMenu", controller =>
                    {
                        var controllerImpl = controller as MainMenuSceneController;
                        controllerImpl.Initialize(_partyVOList, _newArrivalVO, _rceivedFriendGachaPointVO);
                        _disposeFlg = true;
                    });
                }, true);
            });
        }

        /// <summary>
        /// Lists the asset paths the scene needs before it loads: the chip and face of each unit in
        /// a party, the face icons of bonus entries that have one, and a bonus character chip when
        /// its job code is not NON.
        /// </summary>
        public void BuildLoadAsseBundleNameList()
        {
            // Partyの編成キャラクターの顔絵とチップを読み込む
            App.core.unitVOs.Where(unitVO => unitVO.in_party).ForEach(unitVO =>
            {
                loadAssetBundleNameList.Add(unitVO.chip_path);
                loadAssetBundleNameList.Add(unitVO.face_scene_image_path);
            });

            // The normal login bonus is always listed. The beginner and special ones are listed
            // only when they are to be received, which matches when their windows open.
            App.core.loginBonusVO.bonus_list.Where(a => a.face_icon_path != null).ForEach(a => loadAssetBundleNameList.Add(a.face_icon_path));
            if (App.core.loginBonusVO.job_code != (int)JobCode.NON) loadAssetBundleNameList.Add(App.core.loginBonusVO.char_chip_path);

            if (App.core.beginnerLoginBonusVO.is_receive)
            {
                App.core.beginnerLoginBonusVO.bonus_list.Where(a => a.face_icon_path != null).ForEach(a => loadAssetBundleNameList.Add(a.face_icon_path));
                if (App.core.beginnerLoginBonusVO.job_code != (int)JobCode.NON) loadAssetBundleNameList.Add(App.core.beginnerLoginBonusVO.char_chip_path);
            }

            if (App.core.specialLoginBonusVO.is_receive)
            {
                App.core.specialLoginBonusVO.bonus_list.Where(a => a.face_icon_path != null).ForEach(a => loadAssetBundleNameList.Add(a.face_icon_path));
                if (App.core.specialLoginBonusVO.job_code != (int)JobCode.NON) loadAssetBundleNameList.Add(App.core.specialLoginBonusVO.char_chip_path);
            }
        }

        /// <summary>
        /// オブジェクト終了処理
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            // 顔絵シーンゲームオブジェクトの削除
            for (int i = 0; i < _faceSceneGOs.Length; i++)
            {
                // Destroys the face images SetFaceScenesImage put under each face object so the
                // next enter starts empty.
                for (int j = 0; j < _faceSceneGOs[i].Length; j++)
                {
                    foreach (Transform child in _faceSceneGOs[i][j].transform)
                    {
                        GameObject.Destroy(child.gameObject);
                    }
                }
            }

            // イベントバナーを削除
            ClearEventBanner();

            // Disposes only when _disposeFlg is true, so leaving for the catalog detail from a
            // bonus icon skips it.
            if(_disposeFlg) Dispose();
        }

        /// <summary>
        /// 遠征一覧画面に遷移
        /// </summary>
        public void OnClickExpeditionMenuButton()
        {
            SceneLoader.Instance.LoadSceneAsync("ExpeditionMenu");
        }

        public void OnClickDebugButton()
        {
            // Each press flips the flag and applies it to every hidden button, showing or hiding
            // them all together.
            _buttonsVisible = !_buttonsVisible;
            
            for(int i = 0; i < _hiddenButtons.Length; i++)
            {
                _hiddenButtons[i].SetActive(_buttonsVisible);
            }
        }

        public void DebugOpenURL()
        {
            // Opens a fixed external page with the system's URL handler.
            UnityEngine.Application.OpenURL("http://www.yahoo.co.jp/");
        }
    }
}
