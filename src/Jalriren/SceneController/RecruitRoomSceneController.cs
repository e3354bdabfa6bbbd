/*
 * Runs the screen where a player waits in a raid recruit room for others to join, from entry until
 * the battle starts, a quit or a disconnect. Initialize stores the matching and the player's own
 * units, and subscribes to the matching's status and member count. The onBeforeEnter handler set
 * in Awake then fills the boss and player panels, starts server polling and records the entry time
 * that Update uses for the countdown. Each member change redraws the lamps and the member list,
 * loading any missing face icons first through the shared static loader. Leaving goes through
 * QuitRoom, which returns to the join list, or ReturnToSchool; OnQuitCompleteLocal disposes the
 * subscriptions in the end.
 */
using System;
using Jalriren.Battle.UI;
using Jalriren.Battle;
using Jalriren.Sound;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Proxy;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Scenes.School.Raidmatching;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.SceneController
{
    public class RecruitRoomSceneController : SceneControllerBase
    {
        MatchingVO _matchingVO;
        List<UnitVO> _myUnitVOs;
        /// <summary>
        /// Holds the seconds left as read at entry. Update does not count it down; each frame it
        /// subtracts the elapsed time from this value, and it writes 0 here only when time runs
        /// out, which also stops further countdown work.
        /// </summary>
        ReactiveProperty<float> _restTime = new ReactiveProperty<float>(0);
        /// <summary>
        /// Interval subscription that polls the matching server; disposed by DisposeSubscriptions
        /// and when the battle scene is about to load.
        /// </summary>
        IDisposable _pollSubscription;
        /// <summary>
        /// Initialize disposes these two before subscribing again, so repeated Initialize calls
        /// leave one status and one member-count subscription.
        /// </summary>
        IDisposable _stateSubscription;
        IDisposable _joinSubscription;

        /// <summary>
        /// NORMAL while the room is live, UNCONNECTED after a connection error and SLEEP after the
        /// app was paused. Either of the last two stops the countdown and makes later errors and
        /// pauses do nothing.
        /// </summary>
        State _state = State.NORMAL;
        private enum State
        {
            NORMAL = 1,
            UNCONNECTED = 2,
            SLEEP = 3
        }

        //// Inspactorにて設定が必要です
        [SerializeField]
        private GameObject _raidBossDetailWindow;
        [SerializeField]
        private GameObject _callFriendWindowPrefab;
        [SerializeField]
        private GameObject _kickWindowPrefab;
        [SerializeField]
        private Texture2D[] _LampTextures;
        [SerializeField]
        private RequirePlayerLamps _playerLamps;
        [SerializeField]
        private RawImage _bossImage;
        [SerializeField]
        private Text _bossNameText;
        [SerializeField]
        private Text _restTimeText;
        [SerializeField]
        private RaidPlayerInfo _myPlayerInfo;
        [SerializeField]
        private RoomMembersScrollView _scrollView;
        [SerializeField]
        private ColorOutlinedTextButton _leaveButton;
        [SerializeField]
        private GameObject _recruitingGO;
        [SerializeField]
        private GameObject _readyGO;
        [SerializeField]
        private RoomPassword _roomPassword;
        SEContainer _seContainer;

        // 他Sceneから参照してくる人がいるかもしれなので、sceneNameは変えないでください
        public override string sceneName { get { return "RecruitRoom"; } }

        public override DisplayType displayType
        {
            get { return DisplayType.Fullscreen; }
        }

        protected override void Awake()
        {
            base.Awake();
            this._seContainer              = GetComponent<SEContainer>();
            // Reads _matchingVO and _myUnitVOs, so Initialize must have run before the scene is
            // entered. The boss icon and the player's own face icons are cast straight out of
            // assetBundleNameToAssetMap, and those are the paths BuildLoadAsseBundleNameList
            // queues.
            onBeforeEnter                  += () =>
            {
                _state = State.NORMAL;

                App.proxy.fayeProxy.SetConnectionErrorCallback(OnConnectionErrorCallback);
                _myPlayerInfo.gameObject.GetComponent<RoomStamp>().Initialize();
                SetBossInfo();
                SetMyPlayerInfo();
                SetPollTimer();
                // Called directly once so the lamps, list and ready state show the members already
                // present, because the count subscription reacts only to later changes.
                OnOtherPlayerJoin();
                App.core.currentSpeakManager = transform.FindDeep("SpeakManager").GetComponent<RoomSpeakManager>();
                transform.FindDeep("StampListPanel").GetComponent<SpeakPanel>().Initialize();
                _restTime.Value = _matchingVO.left_sec;

                // Milliseconds since the start of the current hour; for example 12:34:56.789 gives
                // 34*60000 + 56*1000 + 789 = 2,096,789. Update measures elapsed time against this
                // value.
                fStartTime                  = DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond;
            };
            onQuitComplete                 += () =>
            {
                App.proxy.fayeProxy.SetConnectionErrorCallback(null);
            };
            // The return button asks for confirmation, then disbands the room through QuitRoom.
            onReturnButtonClickDefault     = () =>
            {
                WindowManager.OpenWithModal(YesNoWindow.Build("確認", "募集を中断して解散します。よろしいですか？", () =>
                {
                    this.QuitRoom("パーティを解散しました。");
                }), true);
            };
        }

        /// <summary>
        /// Entry time in the same milliseconds-within-the-hour form that Update computes for
        /// fEndTime.
        /// </summary>
        float fStartTime;
        protected override void Update()
        {
            base.Update();

            // Once disconnected or paused, the room is being left, so the countdown stops.
            if (_state == State.SLEEP || _state == State.UNCONNECTED)
            {
                return;
            }

            // Also covers a left_sec of 0 or less at entry, in which case nothing is counted or
            // shown.
            if (_restTime.Value <= 0)
            {
                return;
            }

            float fEndTime;
            fEndTime         = DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond;

            // When the hour rolls over, the current value restarts near 0, so the start is moved
            // back one hour. For example, a start of 59:50.000 = 3,590,000 and a current time of
            // 00:05.000 = 5,000 make the start -10,000, giving 15,000 ms elapsed. The shifted
            // start stays in place for later frames.
            if (fEndTime      < fStartTime)
            {
                fStartTime  -= 60.0f * 60 * 1000;
            }

            // For example, left_sec 300 with 15,000 ms elapsed gives 285 seconds. The value is
            // clamped to 0 below, so the text never shows a negative time.
            float restSecond = _restTime.Value - (fEndTime - fStartTime) / 1000f;
            if (restSecond < 0)
            {
                restSecond = 0;
            }

            // The first frame that reaches 0 zeroes _restTime, so the guard above keeps later
            // frames from calling QuitRoom again.
            if (_restTime.Value > 0 && restSecond == 0)
            {
                _restTime.Value = 0;
                this.QuitRoom("時間切れのため、パーティを解散しました。");
            }
            _restTimeText.text  = Utils.ConvertSecToTimeString(restSecond);
        }

        private void OnConnectionErrorCallback()
        {
            // This guard makes repeated connection errors, or an error after a pause, lead to at
            // most one ReturnToSchool.
            if (_state == State.SLEEP || _state == State.UNCONNECTED)
            {
                return;
            }
            _state     = State.UNCONNECTED;
            ReturnToSchool();
        }

        /// <summary>
        /// Sets the data the entry handler needs and sets _forceQuited again. While that flag is
        /// set, a status of 5 sends the player back to the join list; a room left through QuitRoom
        /// has cleared the flag.
        /// </summary>
        public void Initialize(MatchingVO matchingVO, List<UnitVO> myUnitVOs)
        {
            _matchingVO         = matchingVO;
            _myUnitVOs          = myUnitVOs;
            _forceQuited        = true;

            if (_stateSubscription != null)
            {
                _stateSubscription.Dispose();
                _stateSubscription = null;
            }
            _stateSubscription = _matchingVO.status.Subscribe(status =>
            {
                // When this happens, open windows close and the enemy's room list is reloaded. The
                // current matching channel is then closed and cleared before JoinRoomList loads
                // with a notice that recruiting was interrupted. If the list fails to load, the
                // channel is still closed and the player goes back to school.
                if (status == 5 && _forceQuited)
                {
                    WindowManager.CloseAllWindow();
                    App.proxy.matchingProxy.LoadEnemyPopList(_matchingVO.enemyPopVO, (matchingVOs) =>
                    {
                        if (App.core.currentMatchingVO != null)
                        {
                            App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
                            App.core.currentMatchingVO = null;
                        }
                        // The first callback hands the new list and the boss icon path to
                        // BuildLoadAsseBundleNameList. The second initializes the scene with the
                        // boss data from this matching.
                        SceneLoader.Instance.LoadSceneAsync("JoinRoomList",
                            (controller) =>
                            {
                                var sceneController = controller as JoinRoomListSceneController;
                                sceneController.BuildLoadAsseBundleNameList(matchingVOs, _matchingVO.enemyUnitVO.icon_path);
                            },
                            (controller) =>
                            {
                                var sceneController = controller as JoinRoomListSceneController;
                                sceneController.Initialize(matchingVOs, _matchingVO.enemyPopVO, _matchingVO.enemyUnitVO.name, _matchingVO.have_require_item_num, _matchingVO.have_require_upper_item_num, _matchingVO.enemyUnitVO.icon_path);
                                WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "募集が中断されました"), true);
                            });
                    }, delegate(WWW www)
                    {
                        if (App.core.currentMatchingVO != null)
                        {
                            App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
                            App.core.currentMatchingVO = null;
                        }
                        ReturnToSchool();
                    });
                }
            });
            if (_joinSubscription != null)
            {
                _joinSubscription.Dispose();
                _joinSubscription = null;
            }
            // Every change in member count, whether a join or a leave, redraws through
            // OnOtherPlayerJoin.
            _joinSubscription       = _matchingVO.raidPlayers.ObserveCountChanged().Subscribe(count => { OnOtherPlayerJoin(); });

            // An empty or null password hides the password control.
            _roomPassword.password  = matchingVO.password;

            // Only the stamp list is refreshed here; the speak manager is registered with App.core
            // on entry.
            RoomSpeakManager speakManager = transform.FindDeep("SpeakManager").GetComponent<RoomSpeakManager>();
            if (speakManager != null)
            {
                speakManager.SetStampList();
            }
        }

        protected override void OnApplicationPause(bool pauseStatus)
        {
            base.OnApplicationPause(pauseStatus);

            // After a disconnect, an earlier pause or a quit already under way, the room is being
            // left, so pausing does nothing more.
            if (_state == State.UNCONNECTED || _state == State.SLEEP || !_forceQuited)
            {
                return;
            }

            // Going to the background disbands the room: QuitRoom runs the server quit and heads
            // back to the join list. Returning to the foreground does nothing here.
            if (pauseStatus)
            {
                _state = State.SLEEP;
                // The matching may already have been cleared, so the channel is closed only if set.
                if (App.core.currentMatchingVO != null)
                {
                    App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
                }
                this.QuitRoom("パーティが解散されました。");
            }
        }

        void SetBossInfo()
        {
            // The cast needs the enemy icon already present in assetBundleNameToAssetMap under
            // icon_path.
            _bossImage.texture  = (Texture2D)(assetBundleNameToAssetMap[_matchingVO.enemyUnitVO.icon_path]);
            _bossNameText.text  = _matchingVO.enemyUnitVO.name;
        }

        void SetMyPlayerInfo()
        {
            // Keyed by icon path, so units that share a face icon give one entry.
            Dictionary<string, Texture2D> textureDic = new Dictionary<string, Texture2D>();
            _myUnitVOs.ForEach(unitVO =>
            {
                if (!textureDic.Keys.Contains(unitVO.face_icon_image_path))
                {
                    textureDic[unitVO.face_icon_image_path] = (Texture2D)(assetBundleNameToAssetMap[unitVO.face_icon_image_path]);
                }
            });
            _myPlayerInfo.SetData(_myUnitVOs, textureDic, App.core.playerVO.name, App.core.playerVO.rank);
        }

        void SetPollTimer()
        {
            // AddTo(this) also ends the interval with this component's GameObject, and the stored
            // handle lets it be stopped sooner. Poll errors are ignored, and the next tick polls
            // again.
            this._pollSubscription = Observable.Interval(TimeSpan.FromSeconds(App.core.gameInfoVO.matching_poll_interval)).Subscribe(n => { App.proxy.matchingProxy.poll(null, www => { }); }).AddTo(this);
        }

        void OnOtherPlayerJoin()
        {
            _playerLamps.InstantiatePlayerLamps(_matchingVO, _matchingVO.raidPlayers.Count(), _LampTextures);
            StartCoroutine(this.UpdateScrollView());
            // For example, with matching_player_min 2, a count of 2 or 3 shows the ready state and
            // plays the sound effect. The sound therefore plays again on each change that stays at
            // or above the minimum. Below the minimum, _leaveButton is disabled and the recruiting
            // marker is shown.
            if (_matchingVO.raidPlayers.Count() >= _matchingVO.matching_player_min)
            {
                _leaveButton.interactable = true;
                _readyGO.SetActive(true);
                _recruitingGO.SetActive(false);
                _seContainer.PlaySE();
            }
            else {
                _leaveButton.interactable = false;
                _readyGO.SetActive(false);
                _recruitingGO.SetActive(true);
            }
        }

        IEnumerator UpdateScrollView()
        {
            ReactiveCollection<RaidPlayerVO> raidPlayerVOs = _matchingVO.raidPlayers;
            List<string> image_path_list                   = new List<string>();
            // Collects face icons not yet in the map. A path shared by several units can be listed
            // more than once, but its second load ends at once because the map already holds it.
            foreach (RaidPlayerVO raidPlayerVO in raidPlayerVOs)
            {
                foreach (UnitVO unitVO in raidPlayerVO.partyUnitVOs)
                {
                    if (!assetBundleNameToAssetMap.Keys.Contains(unitVO.face_icon_image_path))
                    {
                        image_path_list.Add(unitVO.face_icon_image_path);
                    }
                }
            }

            foreach (string image_path in image_path_list)
            {
                // Icons load one after another, so the list below is built only after every icon
                // has been tried.
                yield return LoadAssetBundleAsyncDynamic(image_path, assetBundleNameToAssetMap);
            }

            _scrollView.Init(BuildRoomMembersListItemVOs(raidPlayerVOs));
        }

        /// <summary>
        /// Adds the boss icon and the player's own face icons to the base class load list. These
        /// are the paths that SetBossInfo and SetMyPlayerInfo later cast out of the map.
        /// </summary>
        public void BuildLoadAsseBundleNameList(MatchingVO matchingVO, List<UnitVO> myUnitVOs)
        {
            loadAssetBundleNameList.Add(matchingVO.enemyUnitVO.icon_path);
            myUnitVOs.ForEach(vo => {
                loadAssetBundleNameList.Add(vo.face_icon_image_path);
            });
        }

        #region AssetBundle読み込み用
        /// <summary>
        /// Paths being loaded right now and their operations, shared across all instances. A second
        /// request for the same path waits until the first one's operation ends rather than loading
        /// the bundle twice.
        /// </summary>
        static Dictionary<string, AssetBundleLoadAssetOperation> isLoadingAssetBundle = new Dictionary<string, AssetBundleLoadAssetOperation>();
        /// <summary>
        /// Loads one asset by path into assetMap. It waits out any load of the same path already in
        /// progress and skips paths the map already holds. If no bundle entry is found for the
        /// path, it logs an error and adds nothing.
        /// </summary>
        public static IEnumerator LoadAssetBundleAsyncDynamic(string path, Dictionary<string, UnityEngine.Object> assetMap)
        {
            Debug.logger.LogWarning("LoadAssetBundleAsyncDynamic", "path:" + path);

            AssetBundleLoadAssetOperation op = null;
            // The wait is on the operation, which the bundle manager runs to its end even when the
            // coroutine that started it stopped with its scene and left its path here.
            while (isLoadingAssetBundle.TryGetValue(path, out op) && !op.IsDone()){
                yield return null;
            }

            if (assetMap.ContainsKey(path))
            {
                yield break;
            }
            AssetBundleVO assetBundleVO;
            if (AssetBundleManager.FindVO(path, out assetBundleVO))
            {
                op = AssetBundleManager.LoadAssetAsync(assetBundleVO);
                isLoadingAssetBundle[path] = op;

                yield return op;
            }
            else
            {
                Debug.logger.LogError("LoadAssetBundleAsyncDynamic", "loadAssetBundleVO == null, path:" + path);
                yield break;
            }

            var asset = op.GetAsset();
            // Checked again because another caller may have stored the same path while this one
            // waited on op.
            if (!assetMap.ContainsKey(path))
            {
                assetMap.Add(path, asset);
            }
            // The asset now lives in the map, so its bundle is unloaded right after being read.
            AssetBundleManager.UnloadAssetBundle(path);

            // If the path was not found in the branch above, it was never added here, so there is
            // nothing to remove.
            isLoadingAssetBundle.Remove(path);
        }
        #endregion

        /// <summary>
        /// Builds one list item per member other than the room owner, numbered from 1 in list
        /// order. For example, members [owner, A, B] give A order 1 and B order 2. Icons that
        /// FindAsset returns as null are left out of the item's dictionary. Each item gets isJoin
        /// false, which shows its kick button, and OnClickKickButtonCallBack as its kick handler.
        /// </summary>
        List<RoomMembersListItemVO> BuildRoomMembersListItemVOs(ReactiveCollection<RaidPlayerVO> raidPlayerVOs)
        {
            List<RoomMembersListItemVO> roomMembersListItemVOs = new List<RoomMembersListItemVO>();
            int i = 1;
            foreach (RaidPlayerVO raidPlayerVO in raidPlayerVOs)
            {
                if (raidPlayerVO.playerVO.id == _matchingVO.owner_id)
                {
                    continue;
                }
                RoomMembersListItemVO vo = new RoomMembersListItemVO();
                vo.raidPlayerVO = raidPlayerVO;
                Dictionary<string, Texture2D> textureDic = new Dictionary<string, Texture2D>();
                raidPlayerVO.partyUnitVOs.ForEach(unitVO => {
                    string path = unitVO.face_icon_image_path;
                    if (textureDic.Keys.Contains(path))
                    {
                        return;
                    }
                    Texture2D texture2D = FindAsset<Texture2D>(path);
                    if(texture2D != null){
                        textureDic[path] = texture2D;
                    }
                });
                vo.unitIconTextureDic = textureDic;
                vo.order              = i;
                vo.isJoin             = false;
                vo.onClickKickButton  = OnClickKickButtonCallBack;
                roomMembersListItemVOs.Add(vo);
                i++;
            }

            return roomMembersListItemVOs;
        }

        /// <summary>
        /// Opens the kick window for the member and the order number from the clicked row. The
        /// member's face icons are read from the map, where UpdateScrollView loaded them.
        /// </summary>
        void OnClickKickButtonCallBack(RaidPlayerVO vo,int order)
        {
            Dictionary<string, Texture2D> textureDic = new Dictionary<string, Texture2D>();
            vo.partyUnitVOs.ForEach(unitVO =>
            {
                if (!textureDic.Keys.Contains(unitVO.face_icon_image_path))
                {
                    textureDic[unitVO.face_icon_image_path] = (Texture2D)(assetBundleNameToAssetMap[unitVO.face_icon_image_path]);
                }
            });

            var window = UnityEngine.Object.Instantiate(_kickWindowPrefab).GetComponent<KickWindow>();
            window.Initialize(vo, textureDic,order);
            WindowManager.OpenWithModal(window, true);
        }

        public void OnClickCallFriendButton()
        {
            App.proxy.friendProxy.FriendList((friendVOs) =>
            {
                StartCoroutine(LoadTextureAndOpenCallFriendWindow(friendVOs));
            });
        }

        /// <summary>
        /// Loads each friend's face icon that is not yet in the map, one at a time. It stores the
        /// icon on the friend before opening the call window, so the window gets every icon filled
        /// in.
        /// </summary>
        IEnumerator LoadTextureAndOpenCallFriendWindow(List<FriendVO> friendVOs)
        {
            foreach (FriendVO friendVO in friendVOs)
            {
                if (!assetBundleNameToAssetMap.Keys.Contains(friendVO.friend_unit_vo.face_icon_image_path))
                {
                    yield return LoadAssetBundleAsyncDynamic(friendVO.friend_unit_vo.face_icon_image_path, assetBundleNameToAssetMap);
                }

                friendVO.friend_face_icon = (Texture2D)(assetBundleNameToAssetMap[friendVO.friend_unit_vo.face_icon_image_path]);
            }

            var window = UnityEngine.Object.Instantiate(_callFriendWindowPrefab).GetComponent<CallFriendWindow>();
            window.Initialize(friendVOs);
            WindowManager.OpenWithModal(window, true);
        }

        public void OnClickRaidBossDetailWindow()
        {
            var window = UnityEngine.Object.Instantiate(_raidBossDetailWindow).GetComponent<RaidBossDetailWindow>();
            window.Initialize(_matchingVO, (Texture2D)(assetBundleNameToAssetMap[_matchingVO.enemyUnitVO.icon_path]), _LampTextures, 0);
            WindowManager.OpenWithModal(window, true);
        }

        /// <summary>
        /// Asks the server to pop the enemy for the current member count. If a raid battle is then
        /// set, polling stops, the battle channel opens and the battle scene loads. No battle or a
        /// failed request leads to QuitRoom with an error title.
        /// </summary>
        public void OnClickBattleStartButton()
        {
            App.proxy.battleProxy.EnemyPop(_matchingVO.enemyPopVO.code, _matchingVO.raidPlayers.Count, (int mode_num) =>
            {
                if (App.core.currentRaidBattle != null)
                {
                    if (_pollSubscription != null)
                    {
                        _pollSubscription.Dispose();
                        _pollSubscription = null;
                    }
                    App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);
                    App.core.currentRaidBattle.LoadScene();
                }
                else
                {
                    QuitRoom("戦闘開始に失敗しました。", "エラー");
                }
            }, _www => {
                QuitRoom("戦闘開始に失敗しました。", "エラー");
            });
        }

        /// <summary>
        /// Quit completion releases the subscriptions and closes windows through Dispose.
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        /// <summary>
        /// True while the room is live. QuitRoom clears it so the status subscription and
        /// OnApplicationPause leave a quit in progress alone; Initialize sets it again.
        /// </summary>
        bool _forceQuited = true;
        /// <summary>
        /// Subscriptions are dropped first, so no poll, status or member change reacts in the
        /// middle of the quit. Then the server quit runs and the enemy's room list is reloaded for
        /// JoinRoomList, which shows mes under titleMes. If either request fails, the player
        /// returns to school.
        /// </summary>
        private void QuitRoom(string mes, string titleMes = "確認")
        {
            DisposeSubscriptions();
            _forceQuited = false;
            WindowManager.CloseAllWindow();
            App.proxy.matchingProxy.quit(() =>
            {
                App.proxy.matchingProxy.LoadEnemyPopList(_matchingVO.enemyPopVO, (matchingVOs) => {
                    SceneLoader.Instance.LoadSceneAsync("JoinRoomList", 
                        (controller) =>
                        {
                            var sceneController = controller as JoinRoomListSceneController;
                            sceneController.BuildLoadAsseBundleNameList(matchingVOs, _matchingVO.enemyUnitVO.icon_path);
                        }, 
                        (controller) =>
                        {
                            var sceneController = controller as JoinRoomListSceneController;
                            sceneController.Initialize(matchingVOs, _matchingVO.enemyPopVO, _matchingVO.enemyUnitVO.name, _matchingVO.have_require_item_num, _matchingVO.have_require_upper_item_num, _matchingVO.enemyUnitVO.icon_path);
                            WindowManager.OpenWithModal(ConfirmWindow.Build(titleMes, mes), true);
                        });
                }, delegate(WWW www)
                {
                    ReturnToSchool();
                });
            }, delegate(WWW www)
            {
                ReturnToSchool();
            });
        }

        /// <summary>
        /// Closes both matching channels and clears the current matching, then loads the school
        /// scene offline. This is used when the room cannot go back to the join list.
        /// </summary>
        private void ReturnToSchool()
        {
            App.proxy.fayeProxy.CloseMatchingListCh();
            if (App.core.currentMatchingVO != null)
            {
                App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
                App.core.currentMatchingVO = null;
            }
            SchoolSceneController.LoadOffLine();
        }

        public override void Dispose()
        {
            DisposeSubscriptions();
            WindowManager.CloseAllWindow();
            base.Dispose();
        }

        /// <summary>
        /// Each handle is set to null after disposal, so calling this again from Dispose after
        /// QuitRoom has no further effect.
        /// </summary>
        private void DisposeSubscriptions()
        {
            if (_stateSubscription != null)
            {
                _stateSubscription.Dispose();
                _stateSubscription = null;
            }
            if (_joinSubscription != null)
            {
                _joinSubscription.Dispose();
                _joinSubscription = null;
            }
            if (_pollSubscription != null)
            {
                _pollSubscription.Dispose();
                _pollSubscription = null;
            }
        }

    }
}
