/*
 * Runs a raid recruitment waiting room: it shows the boss, the owner's party and the other
 * members, counts down the remaining time, and polls the server at a fixed interval. Initialize
 * stores the MatchingVO and subscribes to its status and player count, and the onBeforeEnter
 * handler set in Awake then fills the screen from that same MatchingVO and starts polling. Status
 * changes, a pause, a connection error or the return button lead through Cancel,
 * LeaveRoomAndOpenCancelWindow or ReturnToSchool to another scene. Cancel disposes the
 * subscriptions and polling first, and leaving closes the room channel and clears
 * App.core.currentMatchingVO.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using UniRx;

using Jalriren.Core;
using Jalriren.Battle.UI;
using Scenes.School.Raidmatching;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.Sound;

namespace Jalriren.SceneController
{
	public class JoinRoomSceneController : SceneControllerBase
	{

		/// <summary>
		/// _state gates the timed parts: once it is SLEEP or UNCONNECTED, Update stops counting
		/// down and later pauses and connection errors are ignored, so only the first such event
		/// acts.
		/// </summary>
		enum State
		{
			NORMAL = 1,
			UNCONNECTED = 2,
			SLEEP = 3,
		}

		List<UnitVO> _myUnitVO = new List<UnitVO>();

		MatchingVO _matchingVO;
		
		IDisposable _pollSubscription;

		IDisposable _stateSubscription;
		
		IDisposable _joinSubscription;
		
		/// <summary>
		/// Holds the seconds received in left_sec; Update does not lower it but counts down from
		/// it, and sets it to 0 once, when the computed time runs out, which stops further updates.
		/// </summary>
		ReactiveProperty<float> _restTime = new ReactiveProperty<float>(0);

		[SerializeField]
		GameObject _readyGO1;
		
		[SerializeField]
		GameObject _readyGO2;
		
		[SerializeField]
		GameObject _recruitingGO1;
		
		[SerializeField]
		GameObject _recruitingGO2;

		[SerializeField]
		GameObject _raidBossDetailWindowPrefab;
		
		[SerializeField]
		Texture2D[] _LampTextures;
		
		[SerializeField]
		RequirePlayerLamps _playerLamps;
		
		[SerializeField] 
		RawImage _bossImage;

		[SerializeField] 
		Text _bossNameText;
		
		[SerializeField] 
		Text _restTimeText;
		
		[SerializeField] 
		RaidPlayerInfo _ownerPlayerInfo;
		
		[SerializeField]
		RoomMembersScrollView _scrollView;

		SEContainer		_seContainer;

		State			_state = State.NORMAL;
		/// <summary>
		/// Milliseconds past the start of the current hour at the moment onBeforeEnter ran; only
		/// minutes, seconds and milliseconds are used, so the value stays below 3,600,000.
		/// </summary>
		float			fStartTime = 0;
		DateTime		_suspendStartTime;

		// プロパティ
		public override string sceneName
		{
			get { return "JoinRoom"; }
		}

		public override SceneControllerBase.DisplayType displayType {
			get{ return SceneControllerBase.DisplayType.Fullscreen; }
		}

		protected override void Awake()
		{
			_seContainer = GetComponent<SEContainer>();

			// This handler reads _matchingVO, so Initialize has to have run before the scene is
			// entered.
			onBeforeEnter += () => 
			{
				_state = State.NORMAL;
				App.proxy.fayeProxy.SetConnectionErrorCallback(OnConnectionErrorCallback, 1);

				// スタンプ最大摘出数
				_ownerPlayerInfo.transform.gameObject.GetComponent<RoomStamp>().Initialize();
				
				// ボス情報をセット
				SetBossInfo();

				// オーナー情報をセット
				SetOwnerPlayerInfo();
					
				// 一定間隔でマッチング状況を確認する
				SetPollTimer();

				// スタンプ管理クラス
				App.core.currentSpeakManager = this.transform.FindDeep("SpeakManager").GetComponent<RoomSpeakManager>();
				this.transform.FindDeep("StampListPanel").GetComponent<SpeakPanel>().Initialize();
							
				// Lamps are first drawn from member_count; the OnOtherPlayerJoin call just below
				// redraws them from the raidPlayers count.
				_playerLamps.InstantiatePlayerLamps( _matchingVO, CurrentPlayersNum(), _LampTextures );
				
				//残り時間を設定
				_restTime.Value = _matchingVO.left_sec;

				// Example: at 10:12:05.250 this gives 12*60000 + 5*1000 + 250 = 725250.
				fStartTime = ((System.DateTime.Now.Minute * 60 * 1000) + (System.DateTime.Now.Second * 1000) + (System.DateTime.Now.Millisecond));
				OnOtherPlayerJoin();
				
				// メンバー一覧を取得する
				App.proxy.matchingProxy.member_list();
			};

			onQuitComplete += () => 
			{ 
				App.proxy.fayeProxy.SetConnectionErrorCallback( null, 1);
			};

			// Confirming runs Cancel with both flags false, so the server is asked to cancel and a
			// failed request keeps the player in the room.
			onReturnButtonClickDefault = () =>
			{
				WindowManager.OpenWithModal(YesNoWindow.Build("確認", "募集から抜けます。よろしいですか？", () => 
				{
					Cancel("パーティを抜けました。", false,false);
				}),true);
			}; 
		}
		
		/// <summary>
		/// The flag on App.core.currentMatchingVO is set only when both it and its
		/// isJoinRoomSceneLoaded exist.
		/// </summary>
		public void Initialize(MatchingVO matchingVO, List<UnitVO> myUnitVOs)
		{
			_matchingVO = matchingVO;
			_myUnitVO = myUnitVOs;
			
			CreateSubscription();
			
			if (App.core.currentMatchingVO != null)
			{
				if(App.core.currentMatchingVO.isJoinRoomSceneLoaded != null)
					App.core.currentMatchingVO.isJoinRoomSceneLoaded.Value = true;
			}
			
			// ボス情報とプレイヤー情報が取れてからスタンプ読み込みをする
			RoomSpeakManager speakManager = this.transform.FindDeep("SpeakManager").GetComponent<RoomSpeakManager>();
			if(speakManager != null)
			{
				speakManager.SetStampList();
			}
		}
		
		void CreateSubscription()
		{
			// Old handles are disposed first so that a second call, as in Cancel's failure path,
			// leaves no earlier subscription active.
			if(_stateSubscription != null)
			{
				_stateSubscription.Dispose();
				_stateSubscription = null;
			}
			_stateSubscription = _matchingVO.status.Subscribe(state =>
			{
				// Status 5 or 6 stops polling, closes every window and leaves through Cancel with
				// kick_or_quit true, which skips the server cancel request; status 3 only calls
				// MatchBattleJoinStart.
				if(state == 5 || state == 6)
				{
					// ポーリングを停止
					if (_pollSubscription != null)
					{
						_pollSubscription.Dispose();
						_pollSubscription = null;
					}
				    WindowManager.CloseAllWindow();
				    Cancel("パーティが解散されました。", true,false);
				}
				if(state == 3)
				{
					MatchBattleJoinStart();
				}
			});
			
			if(_joinSubscription != null)
			{
				_joinSubscription.Dispose();
				_joinSubscription = null;
			}
			// Any change in the number of raid players, up or down, redraws the lamps, the member
			// icons and the ready state.
			_joinSubscription = _matchingVO.raidPlayers.ObserveCountChanged().Subscribe(_ =>
			{
				OnOtherPlayerJoin();
			});
		}
		

		protected override void Update()
		{
			base.Update();
			if(_state == State.SLEEP || _state == State.UNCONNECTED)
			{
				return;
			}

			// Once _restTime is 0 the text is no longer refreshed, so it keeps the last value
			// written.
			if(_restTime.Value <= 0)
				return;
			
			float fTime;
			{
				fTime = ((System.DateTime.Now.Minute * 60 * 1000) + (System.DateTime.Now.Second * 1000) + (System.DateTime.Now.Millisecond));

				// Handles the hour boundary: a start at 59:50.000 gives 3590000, and at 00:05.000
				// fTime is 5000, so the start becomes -10000 and the elapsed time is
				// (5000+10000)/1000 = 15 s.
				if( fTime < fStartTime ) fStartTime -= (60 * 60 * 1000); // 時報対策

				// Example: left_sec 120 and 30.5 s since the start gives 89.5 s shown.
				var newRestTime = _restTime.Value - ((fTime - fStartTime) / 1000);
				if (newRestTime < 0) {
					newRestTime = 0;
				}
				
				// The clamp above makes this comparison exact, so _restTime drops to 0 on the
				// first frame the time runs out.
				if( _restTime.Value > 0 && newRestTime == 0)
				{
					_restTime.Value = 0;
				}
				_restTimeText.text = Utils.ConvertSecToTimeString(newRestTime);
			}
		}

		void OnConnectionErrorCallback ()
		{
			if(_state == State.SLEEP || _state == State.UNCONNECTED)
			{
				return;				
			}
			// Setting UNCONNECTED before leaving makes later error callbacks, pauses and Update
			// calls return early.
			_state = State.UNCONNECTED;
			ReturnToSchool();
		}
		
		protected override void OnApplicationPause (bool pauseStatus)
		{
			base.OnApplicationPause(pauseStatus);
			
			if(_state == State.UNCONNECTED || _state == State.SLEEP)
			{
				return;
			}
			
			// Only going into pause acts, and resuming does nothing here. Cancel runs with
			// over_suspend true, so the player leaves the room even if the cancel request reports
			// failure.
			if (pauseStatus) 
			{
				_state = State.SLEEP;
				if (App.core.currentMatchingVO != null)
				{
					App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
				}
				Cancel("パーティを抜けました。", false, true);
			} 
		}

		/// <summary>
		/// The ready objects and the sound depend on whether the count has reached
		/// matching_player_min, so with a minimum of 2 the sound plays on every count change that
		/// leaves 2 or more players.
		/// </summary>
		void OnOtherPlayerJoin()
		{
			// ランプ点灯
			_playerLamps.InstantiatePlayerLamps(_matchingVO, _matchingVO.raidPlayers.Count(), _LampTextures );
			
			// フェイスアイコン読み込みとスクロールビュー更新
			CheckFaceIconImage();
			
			// ぎりぎりの人数に達したら表示変更
			if (_matchingVO.raidPlayers.Count() >= _matchingVO.matching_player_min) 
			{
				_readyGO1.SetActive(true);
				_readyGO2.SetActive(true);
				_recruitingGO1.SetActive(false);
				_recruitingGO2.SetActive(false);
				
				_seContainer.PlaySE();
			}
			else
			{
				_readyGO1.SetActive(false);
				_readyGO2.SetActive(false);
				_recruitingGO1.SetActive(true);
				_recruitingGO2.SetActive(true);
			}
		}
		
		void SetBossInfo()
		{
			Profiler.BeginSample("JoinRoomSceneController : SetBossInfo");
			// The cast reads straight from assetBundleNameToAssetMap, so the boss icon must
			// already be in it; BuildLoadAsseBundleNameList adds this path.
			_bossImage.texture = (Texture2D)assetBundleNameToAssetMap[_matchingVO.enemyUnitVO.icon_path];
			_bossNameText.text = _matchingVO.enemyUnitVO.name;
			Profiler.EndSample();
		}
		
		void SetOwnerPlayerInfo()
		{
			Profiler.BeginSample("JoinRoomSceneController : SetOwnerPlayerInfo");
			var textureDic = new Dictionary<string, Texture2D>();

			// テクスチャを辞書に入れていく
			_matchingVO.ownerUnitLists.ForEach(unitVO =>
			{
				// Units that share a face icon get one dictionary entry per path, filled by the
				// first unit with that path.
				if(textureDic.Keys.Contains(unitVO.face_icon_image_path))
					return;
				
				textureDic[unitVO.face_icon_image_path] = (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path];
			});

			// 部隊情報をセット
			_ownerPlayerInfo.SetData(_matchingVO.ownerUnitLists, textureDic, _matchingVO.owner_name, _matchingVO.owner_rank);
			Profiler.EndSample();
		}

		void SetPollTimer()
		{
			Profiler.BeginSample("JoinRoomSceneController : SetPollTimer");
		    // AddTo ties the subscription to this component's GameObject, so it also ends when the
		    // object is destroyed; the handle is kept so that DisposeSubscriptions and status
		    // changes can stop it earlier.
		    _pollSubscription = Observable.Interval(TimeSpan.FromSeconds(App.core.gameInfoVO.matching_poll_interval)).Subscribe(n =>
			{
				App.proxy.matchingProxy.poll(null,(www)=>
				{
					// 通信失敗でもポーリングしたままにする。 
				});
			}).AddTo(this);
			Profiler.EndSample();
		}

		public void CheckFaceIconImage()
		{
			Profiler.BeginSample("JoinRoomSceneController : CheckFaceIconImage");
			// ロードすべきアイコンリストを作成
			List<string> list = new List<string>();
			foreach (var player in _matchingVO.raidPlayers)
			{
				foreach (var unitVO in player.partyUnitVOs)
				{
					// Paths are added once per unit, so the list keeps duplicates when several
					// units share an icon.
					list.Add(unitVO.face_icon_image_path);
				}
			}
			
			// Each call starts a new coroutine, and the scroll view is rebuilt when that
			// coroutine's loads finish.
			StartCoroutine(UpdateScrollView(list));
			Profiler.EndSample();
		}

		IEnumerator UpdateScrollView(List<string> list)
		{
			Profiler.BeginSample("JoinRoomSceneController : UpdateScrollView");
			// 読み込んでなければ画像読み込む
			foreach (var path in list)
			{
				// The map is checked before each load, so icons already present are skipped and
				// the loads run one after another.
				if (!assetBundleNameToAssetMap.Keys.Contains(path))
				{
					yield return RecruitRoomSceneController.LoadAssetBundleAsyncDynamic(path, assetBundleNameToAssetMap);
				}
			}
			
			_scrollView.Init(BuildRoomMembersListItemVOs(_matchingVO.raidPlayers));
			Profiler.EndSample();
		}

		public void BuildLoadAsseBundleNameList(MatchingVO matchingVO)
		{
			// These paths are the assets that SetBossInfo, SetOwnerPlayerInfo and
			// OnClickRaidBossDetailsWindow cast directly from assetBundleNameToAssetMap.
			Profiler.BeginSample("JoinRoomSceneController : BuildLoadAsseBundleNameList");
			// ボスアイコン
			loadAssetBundleNameList.Add(matchingVO.enemyUnitVO.icon_path);
			
			// オーナーキャラの顔アイコン
			matchingVO.ownerUnitLists.ForEach(vo =>{ loadAssetBundleNameList.Add(vo.face_icon_image_path); });
			Profiler.EndSample();
		}

		List<RoomMembersListItemVO> BuildRoomMembersListItemVOs(ReactiveCollection<RaidPlayerVO> raidPlayerVOs)
		{
			Profiler.BeginSample("JoinRoomSceneController : BuildRoomMembersListItemVOs");
			var items = new List<RoomMembersListItemVO>();
			// order numbers the non-owner players from 1 in raidPlayers order, and is set before
			// the self item is moved.
			var playerCount = 1;
			foreach (var raidPlayerVO in raidPlayerVOs)
			{
				// オーナーは除外
				if (raidPlayerVO.playerVO.id == _matchingVO.owner_id) continue;
				
				var item = new RoomMembersListItemVO();
				item.raidPlayerVO = raidPlayerVO;
				
				var textureDic = new Dictionary<string, Texture2D>();
				raidPlayerVO.partyUnitVOs.ForEach(unitVO =>
				{
		            string path = unitVO.face_icon_image_path;

		            // 取得したプレイヤーの顔アイコンが読み込み済みでないか確認
		            if (textureDic.Keys.Contains(path)) return;

		            // リストからロード済みのテクスチャを取得
		            Texture2D tex = FindAsset<Texture2D>(path);
		            // ロード済みのテクスチャがあれば辞書に追加
		            if (tex != null)
		            {
		                // Only textures that FindAsset returns are added; a unit whose icon is not
		                // loaded yet gets no entry, and the item is still built.
		                textureDic[path] = tex;
		            }
		            // ここでロードしない理由は、Nullリファレンスを起こさないため
				});
				
				item.unitIconTextureDic = textureDic;
				item.order = playerCount;
				item.isJoin = true;

				// Example: raidPlayers [owner, A, self, B] gives items [self with order 2, A with
				// order 1, B with order 3].
				if (raidPlayerVO.playerVO.id == App.core.playerVO.id)
				{
					// 自分のデータは先頭に持たせる
					item.isSelf = true;
					items.Insert(0, item);
				}
				else
				{
					items.Add(item);
				}
				
				playerCount++;
			}
			Profiler.EndSample();
			return items;
		}
		
		int CurrentPlayersNum()
		{
			return _matchingVO.member_count;
		}

		public void OnClickRaidBossDetailsWindow()
		{
			Profiler.BeginSample("JoinRoomSceneController : OnClickRaidBossDetailsWindow");
			var window = Instantiate(_raidBossDetailWindowPrefab).GetComponent<RaidBossDetailWindow>();
			// This also reads the boss icon directly from the map.
			window.Initialize(_matchingVO, (Texture2D)assetBundleNameToAssetMap[_matchingVO.enemyUnitVO.icon_path],_LampTextures,1);
			WindowManager.OpenWithModal(window, true);
			Profiler.EndSample();
		}
		
		/// <summary>
		/// Subscriptions and polling are disposed first, so no status or count change can start a
		/// second leave while the cancel request is pending.
		/// </summary>
		void Cancel(string mes = "", bool kick_or_quit = false, bool over_suspend = false)
		{
			DisposeSubscriptions();
			if (kick_or_quit) //強制退室か
			{
				// kick_or_quit true skips the cancel request and leaves the room at once.
				LeaveRoomAndOpenCancelWindow(mes);
			}
			else
			{
				App.proxy.matchingProxy.cancel(
					(isSuccess) => 
					{
						if (isSuccess)
						{
							// 成功の場合
							LeaveRoomAndOpenCancelWindow(mes);
						}
						else
						{
							//cancelにおいて一度通信が失敗しても強制退室させられた場合
							if(over_suspend)
							{
								LeaveRoomAndOpenCancelWindow(mes);
							}
							else
							{
								// 退室できなかったので購読とポーリングを再開
								CreateSubscription();
								// Cancel disposed everything at the start, so this path has to
								// restore both the subscriptions and the poll timer to keep the
								// room updating.
								SetPollTimer();
								//エラー通知ウィンドウ表示
								WindowManager.OpenWithModal(
								ConfirmWindow.Build(
								"通知",
								"まもなく戦闘が開始されます",
								null,
								"閉じる"
								),true);
							}
						}
					},
				    (www) =>
				    {
				        // An error on the cancel request goes back to the school scene instead of
				        // the room list.
				        ReturnToSchool();
				    });
			}
		}
		
		void LeaveRoomAndOpenCancelWindow(string mes)
		{
			// The channel id is read from App.core.currentMatchingVO before the next line clears
			// it, so it must be non-null here.
			App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
			App.core.currentMatchingVO = null;
			// The local copy is what the callbacks read when they run after the enemy list and
			// scene load.
			MatchingVO tmpMatchingVO = _matchingVO;
			
			App.proxy.matchingProxy.LoadEnemyPopList(_matchingVO.enemyPopVO,
	             (matchingVOs) =>
	             {
	                 // The first callback gives the room list controller the asset names to load;
	                 // the second initializes it, passes the units and opens the notice with mes.
	                 SceneLoader.Instance.LoadSceneAsync("JoinRoomList",
	                     (SceneControllerBase c) =>
	                     {
	                         JoinRoomListSceneController controller = c as JoinRoomListSceneController;
	                         controller.BuildLoadAsseBundleNameList(matchingVOs, tmpMatchingVO.enemyUnitVO.icon_path, _myUnitVO);
	                     },
	                    (SceneControllerBase c) =>
	                    {
	                        JoinRoomListSceneController controller = c as JoinRoomListSceneController;
							controller.Initialize(matchingVOs,
								tmpMatchingVO.enemyPopVO,
								tmpMatchingVO.enemyUnitVO.name, 
								tmpMatchingVO.have_require_item_num,
								tmpMatchingVO.have_require_upper_item_num,
								tmpMatchingVO.enemyUnitVO.icon_path);
							controller.SetUnitVOs(_myUnitVO);
							WindowManager.OpenWithModal(
							 ConfirmWindow.Build(
							    "確認",
							     mes,
							    null,
							    "閉じる"
							),true);
				    	}
					);
	        	},
				(www)=>
				{
					// 通信失敗時はロビーに戻る 
					ReturnToSchool();
				}
			);
		}

		void ReturnToSchool()
		{
			App.proxy.fayeProxy.CloseMatchingListCh();
			// The room channel is closed only when a current room exists, and then the current
			// room is cleared either way.
			if (App.core.currentMatchingVO != null)
			{
				App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
			}
			App.core.currentMatchingVO = null;
			SchoolSceneController.LoadOffLine();
		}

		void MatchBattleJoinStart()
		{
			Utils.Log("JoinRoomSceneController.MatchBattleJoinStart()",Utils.LogLevel.INFO);
		}
		
		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}
		
		/// <summary>
		/// Calling DisposeSubscriptions again here after Cancel skips handles that were already set
		/// to null.
		/// </summary>
		public override void Dispose()
		{
			Utils.Log("JoinRoomSceneController.Dispose",Utils.LogLevel.INFO);
			DisposeSubscriptions();	
			WindowManager.CloseAllWindow();
			base.Dispose();	
		}

		void DisposeSubscriptions()
		{
			if(_stateSubscription != null)
			{
				_stateSubscription.Dispose();
				_stateSubscription = null;
			}
			if(_joinSubscription != null)
			{
				_joinSubscription.Dispose();
				_joinSubscription = null;
			}
			if(_pollSubscription != null)
			{
				_pollSubscription.Dispose();
				_pollSubscription = null;
			}
		}
	}
}
