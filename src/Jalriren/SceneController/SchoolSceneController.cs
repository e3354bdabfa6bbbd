/*
 * Builds and runs the School hub scene: NPC chips, background, raid billboard, new-content badges,
 * scroll arrows and the world chat feed. The static Load fetches item quests, the player's units
 * and new-arrival flags before loading the scene. It then calls BuildLoadAsseBundleNameList first
 * and Init second. Init uses the same asset names to set up each NPC and opens the chat channel.
 * _isConnected is shared by the channel-open callbacks, ConnectionErrorCallback and a 3-second
 * reconnect timer. Incoming chat messages go to the small chat area and, after their face icon
 * loads, to the overlay window or to a buffer kept while chat history loads.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Core.AssetBundle;
using Jalriren.Proxy;
using UnityEngine;
using Jalriren.SwfMovieClip;
using Scenes.School.CribNotes;
using UnityEngine.UI;
using UniLinq;
using UniRx;
using UniRx.Triggers;

namespace Jalriren.SceneController
{
	public class SchoolSceneController : SceneControllerBase
	{
		override public string sceneName
		{
			get
			{
				return "School";
			}
		}

		override public string explainText
		{
			get
			{
				return string.Empty;
			}
		}

		override public bool isTransitionCache
		{
			get
			{
				return false;
			}
		}
		
		[SerializeField] private EventBubblingScrollRect _scrollRect;
		[SerializeField] private UpperSmallChatArea _upperSmallChatArea;
		[SerializeField] private NPCMovieClip zeppin;
		[SerializeField] private NPCMovieClip weaponShop;
		[SerializeField] private NPCMovieClip itemShopByMoney;
		[SerializeField] private NPCMovieClip itemShopByPower;
		[SerializeField] private NPCMovieClip tradeShop;
		[SerializeField] private NPCMovieClip billBoard;
		[SerializeField] private NPCMovieClip quest1;
		[SerializeField] private NPCMovieClip releaseLevelCapQuest;
		[SerializeField] private NPCMovieClip eventQuest;
		[SerializeField] private NPCMovieClip eventQuestWarp;
		[SerializeField] private NPCMovieClip exchangeSoul;
		[SerializeField] private NPCMovieClip cribNotes;
		[SerializeField] private NPCMovieClip exchangeDivineSpirit;
		[SerializeField] private NPCMovieClip eventRanking;
		[SerializeField] private GameObject _nonEquipWarningWoindowPrefab;
        [SerializeField] private GameObject billboardLayer;
		[SerializeField] private Image raidBoardImage;
		[SerializeField] private Sprite raidBoardSprite;
		[SerializeField] private Sprite raidBoardDisableSprite;
		[SerializeField] private GameObject _leftArrow;
		[SerializeField] private GameObject _rightArrow;
		[SerializeField] private GameObject _cribNotesPrefab;
		[SerializeField] private GameObject _questExclamationIcon;
		[SerializeField] private GameObject _eventQuestExclamationIcon;
		[SerializeField] private GameObject _enemyCatalogExclamationIcon;
		[SerializeField] private GameObject _releaseLevelCapQuestExclamationIcon;
		/// <summary>背景画像</summary>
		[SerializeField] private GameObject _backGroundGO;
		/// <summary>変更前画像アセット</summary>
		[SerializeField] private Texture2D _beforeBackGround;
		/// <summary>変更後画像アセット</summary>
		[SerializeField] private Texture2D _afterBackGround;
		
		private bool _isConnected = false;
		private ReactiveProperty<NetworkReachability> _isNetWorkReach = new ReactiveProperty<NetworkReachability>();
		private SchoolNewArrivalVO _schoolNewArrivalVO;

		private ChatWindow _overlayChatWindow;
		/// <summary>
		/// Fetched lazily from SceneLoader. Code that should act only on a window already fetched
		/// checks _overlayChatWindow directly, so it never pulls the window in just to test it.
		/// </summary>
		private ChatWindow overlayChatWindow
		{
			get
			{
				if(_overlayChatWindow == null)
				{
					_overlayChatWindow = SceneLoader.Instance.chatWindow;
				}

				return _overlayChatWindow;
			}
		}
		
		/// <summary>
		/// Matched by index to the npcs array built in Init: the asset loaded for npcNames[i]
		/// initialises npcs[i], so both lists must stay the same length and in step.
		/// </summary>
		public readonly string[] npcNames =
		{
			"n_0401_cooking",
			"n_0701_shop_weapon",
			"n_0901_shop_item",
			"n_1002_shop_peddling",
			"n_0801_shop_armor",
			"n_1901_market",
			"n_1101_priest",
			"n_0101_quest",
			"n_0501_enchant",
			"n_1301_guard",
			"n_1501_girl",
			"n_2001_warp",
			"n_0501_enchant",
			"n_0601_group"
		};
		
		/// <summary>
		/// True while OnClickWorldChatButton waits for chat history. During that time, live
		/// messages are collected in _receiveMessageVOsWhileStandby so Open can merge them into the
		/// history.
		/// </summary>
		private bool isStandbyChatLoad = false;
		private List<MessageVO> _receiveMessageVOsWhileStandby = new List<MessageVO>();
		private IDisposable _recconectSubscription;
		
		protected override void Start()
		{
			base.Start();
			// Stays hidden until the scroll handler sees a position above 0.01.
			_leftArrow.SetActive(false);
			_scrollRect.onValueChanged.AddListener((val) =>
			{
				OnValueChangedScrollRect();
			});
			//ネットワーク接続してない場合の対応
			this.UpdateAsObservable()
				.Subscribe(_ =>
				{
					_isNetWorkReach.Value = Application.internetReachability;
				});
			_isNetWorkReach.ObserveEveryValueChanged(a => a.Value)
				.Subscribe(a =>
				{
					if (a == NetworkReachability.NotReachable)
					{
						ConnectionErrorCallback();
					}
				})
				.AddTo(this);
			onBeforeEnter += () =>
			{
				// The timer keeps retrying the chat channel every 3 seconds while _isConnected is
				// false. The immediate check covers entering the scene while already offline.
				SetReconnectTimer();
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					ConnectionErrorCallback();
				}
			};

			onBeforeQuit += () =>
			{
				// Unhooks this scene from the shared faye proxy so callbacks stop reaching a
				// controller that is leaving.
				App.proxy.fayeProxy.SetConnectionErrorCallback(null, FayeProxy.ErrorID.chat);
				App.proxy.fayeProxy.onReceiveWorldChatMessage = null;
				App.proxy.fayeProxy.CloseChatCh();
				overlayChatWindow.OnClickCloseButton();
				
			};
		}

		public void OnValueChangedScrollRect()
		{
			// Hides an arrow only near its own edge. For example, 0.005 hides the left arrow and
			// shows the right one, and 0.5 shows both.
			if (_scrollRect.horizontalNormalizedPosition < 0.01)
			{
				_leftArrow.SetActive(false);
			}
			else
			{
				_leftArrow.SetActive(true);
			}
			
			if (_scrollRect.horizontalNormalizedPosition > 0.99)
			{
				_rightArrow.SetActive(false);
			}
			else
			{
				_rightArrow.SetActive(true);
			}
		}
		
		// for external API
		public static void Load()
		{
			// Each step starts inside the previous step's callback. The scene loads only after
			// quests, units and new-arrival flags are all fetched.
			App.proxy.questProxy.UpdateItemQuests (() =>
			{
				App.proxy.unitProxy.LoadSelfUnits(() =>
				{
					// Keeps party members that are not the player's own unit; NVObjectManager uses
					// this list to pick its assets and set itself up.
					List<UnitVO> unitVOs = App.core.unitVOs
						.Where(unitVO => unitVO.in_party)
						.Where(unitVO => !unitVO.player_unit_flg)
						.ToList();

					App.proxy.playerProxy.SchoolNewArrival (newArrivalVO =>
					{
						SceneLoader.Instance.LoadSceneAsync(
							"School",
							(SceneControllerBase c) =>
							{
								var controller = c as SchoolSceneController;
								// Runs in the first callback so the NPC bundle names are listed
								// before Init reads them back from assetBundleNameToAssetMap.
								controller.BuildLoadAsseBundleNameList();
								controller.GetComponent<NVObjectManager>().BuildLoadAsseBundleNameList(controller, unitVOs);
                            },
							(SceneControllerBase c) =>
							{
								var controller = c as SchoolSceneController;
								controller.Init(newArrivalVO);
								controller.GetComponent<NVObjectManager>().Initialize(controller, unitVOs);
							},
							true);
					});
				});
			});
		}

		/// <summary>
		/// Offline path: sets up the NPC assets with no new-arrival data, skips NVObjectManager,
		/// and shows a communication error dialog.
		/// </summary>
		public static void LoadOffLine()
		{
			SceneLoader.Instance.LoadSceneAsync(
				"School",
				(SceneControllerBase c) =>
				{
					var controller = c as SchoolSceneController;
					controller.BuildLoadAsseBundleNameList ();
				},
				(SceneControllerBase c) =>
				{
					var controller = c as SchoolSceneController;
					controller.Init(null);
					WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "通信エラーが発生しました。", null, "閉じる"), animation: true);
				},
				true);
		}

		public void BuildLoadAsseBundleNameList()
		{
			foreach (string name in npcNames) {
				// The key built here must match the one Init builds, because Init looks up each
				// NPC asset under it.
				string assetBundleName = AssetBundlePaths.char_chip_path + name;
				loadAssetBundleNameList.Add (assetBundleName);
			}
		}

		public void Init(SchoolNewArrivalVO schoolNewArrivalVO)
		{
			var npcs = new NPCMovieClip[]
			{
				zeppin,
				weaponShop,
				itemShopByMoney,
				itemShopByPower,
				tradeShop,
				billBoard,
				quest1,
				releaseLevelCapQuest,
				exchangeSoul,
				cribNotes,
				eventQuest,
				eventQuestWarp,
				exchangeDivineSpirit,
				eventRanking
			};

			//日付が変わった時間から設定
			if (DateTime.Now > App.core.changeBackGroundTime)
			{
				_backGroundGO.GetComponent<RawImage>().texture = _afterBackGround;
			}
			else
			{
				_backGroundGO.GetComponent<RawImage>().texture = _beforeBackGround;
			}
			
			
			for (int i = 0; i < npcNames.Length; i++) {
				var npc = npcs [i];
				var name = npcNames [i];

				// セットアップ
				var assetBundleName = AssetBundlePaths.char_chip_path + name;
				var asset = assetBundleNameToAssetMap [assetBundleName] as GameObject;

				npc.Initialize (asset.GetComponent<MovieClipAsset> ());
            }

			if (App.core.playerVO.IsEnableRaid())
			{
				raidBoardImage.sprite = raidBoardSprite;
                billboardLayer.SetActive(true);
            }
			else
			{
				raidBoardImage.sprite = raidBoardDisableSprite;
                billboardLayer.SetActive(false);
			}

			// Registers the handlers before reopening the channel, so any error or message from
			// the new connection reaches this scene.
			App.proxy.fayeProxy.SetConnectionErrorCallback(ConnectionErrorCallback, FayeProxy.ErrorID.chat);
			App.proxy.fayeProxy.onReceiveWorldChatMessage = OnReceiveWorldChatCallBack;
			App.proxy.fayeProxy.CloseChatCh();
			// _isConnected becomes true only in this callback. Until then the reconnect timer
			// keeps trying.
			App.proxy.fayeProxy.OpenChatCh(() =>
			{
				_isConnected = true;
				_upperSmallChatArea.SetConnectErrorActive(false);
			});
			
			if(schoolNewArrivalVO != null)
			{
				_schoolNewArrivalVO = schoolNewArrivalVO;
				_questExclamationIcon.SetActive(schoolNewArrivalVO.is_quest);
				_eventQuestExclamationIcon.SetActive(schoolNewArrivalVO.is_event_quest);
				_enemyCatalogExclamationIcon.SetActive(schoolNewArrivalVO.is_enemy_catalog);
				_releaseLevelCapQuestExclamationIcon.SetActive(schoolNewArrivalVO.is_release_level_cap_quest);
			}
			else
			{
				// A null argument, as in LoadOffLine, falls back to the flags from an earlier
				// call; with none stored, every badge is hidden.
				if (_schoolNewArrivalVO != null)
				{
					_questExclamationIcon.SetActive(_schoolNewArrivalVO.is_quest);
					_enemyCatalogExclamationIcon.SetActive(_schoolNewArrivalVO.is_enemy_catalog);
					_eventQuestExclamationIcon.SetActive(_schoolNewArrivalVO.is_event_quest);
					_releaseLevelCapQuestExclamationIcon.SetActive(_schoolNewArrivalVO.is_release_level_cap_quest);
				}
				else
				{
					_questExclamationIcon.SetActive(false);
					_enemyCatalogExclamationIcon.SetActive(false);
					_eventQuestExclamationIcon.SetActive(false);
					_releaseLevelCapQuestExclamationIcon.SetActive(false);
				}
			}
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public override void Dispose()
		{
			base.Dispose();
			App.proxy.fayeProxy.CloseChatCh();
			_isConnected = false;
			// Disposing and clearing the reconnect subscription stops its retries, and a second
			// Dispose call does nothing.
			if (_recconectSubscription != null)
			{
				_recconectSubscription.Dispose();
				_recconectSubscription = null;
			}
		}
		
		public void OnClickEquipmentShopChip()
		{
			SceneLoader.Instance.LoadSceneAsync("EquipmentShopMenu");
		}
		
		public void OnClickExchangeQuestChip() //交換所(クエスト報酬品)
		{
			ExchangeItemListSceneController.Load(102);
		}
		
		public void OnClickExchangeItemChip() //交換所(アイテム)
		{
			ExchangeItemListSceneController.Load(104);
		}
		
		public void OnClickSoulChangeItemChip() //なんでも屋
		{
			ExchangeSoulListSceneController.Load();
		}
		
		public void OnClickItemShopByMoney () //道具屋(Money)
		{
			ItemShopSceneController.Load (201);
		}

		public void OnClickItemShopByPower () //道具屋(社の石)
		{
			ItemShopSceneController.Load (202);
		}
		
		public void OnClickQuestNormal()
		{
			Debug.Log("OnClickQuestNormal");
			QuestSceneController.Load(101, null);
		}
		
		public void OnClickQuestReleaseLevelCap()
		{
			Debug.Log("OnClickQuestEvent");
			ReleaseLevelCapQuestSceneController.Load(901, null);
		}
		
		public void OnClickExchangeDivineSpirit() //交換所(精霊石)
		{
			ExchangeItemListSceneController.Load(107);
		}
		
		public void OnClickQuestEvent()
		{
			EventQuestSceneController.Load(true, null);
		}
		
		public void OnClickEventRanking()
		{
			// After the rewards load, the ranking scene gets Load as its return action, which
			// rebuilds the School scene with fresh data.
			App.proxy.rankingEventProxy.LoadRewards(() =>
			{
				RankingEventInfoSceneController.Load(() =>
				{
					Load();
				});
			});
		}
		
		public void OnClickBillBoard()
		{
			// The warning appears only if some raid-party unit has no weapon and raid is enabled;
			// its continue action is LoadRaidMenu.
			var nonEquipUnitVOs = App.core.unitVOs
				.Where(vo => vo.in_raid_party)
				.Where(vo => vo.weapon == null)
				.ToList();

			if (nonEquipUnitVOs.Count > 0 && App.core.playerVO.IsEnableRaid())
			{
				var window = Instantiate(_nonEquipWarningWoindowPrefab).GetComponent<NonEquipWarningWindow>();
				window.Initialize(nonEquipUnitVOs, LoadRaidMenu);
				WindowManager.OpenWithModal(window, animation: true);
			}
			else
			{
				LoadRaidMenu();
			}
		}
		
		private void LoadRaidMenu()
		{
			if (App.core.playerVO.IsEnableRaid())
			{
				JoinBossListSceneController.Load(null, null, null);
			}
			else
			{
				// Shown when raid is locked. The callback passed here sends the player to the
				// expedition region list.
				var window = ConfirmWindow.Build(
					"確認",
					"協力戦は遠征の「武蔵」エリアを\n全てクリアすることで利用することができます。",
					() => SoloBattleRegionListScene.Load(false, null),
					"閉じる"
				);
				WindowManager.OpenWithModal(window, animation: true);
			}
		}

        public void OnClickGoMainButton()
        {
            MainMenuSceneController.Load(null);
        }

		public void OnClickGoExpeditionButton()
		{
			// Checks the normal party, not the raid party, but uses the same raid-enabled
			// condition before warning.
			var nonEquipUnitVOs = App.core.unitVOs
				.Where(vo => vo.in_party)
				.Where(vo => vo.weapon == null)
				.ToList();

			if (nonEquipUnitVOs.Count > 0 && App.core.playerVO.IsEnableRaid())
			{
				var window = Instantiate(_nonEquipWarningWoindowPrefab).GetComponent<NonEquipWarningWindow>();
				window.Initialize(nonEquipUnitVOs, () => { SoloBattleRegionListScene.Load(false, null); });
				WindowManager.OpenWithModal(window, animation: true);
			}
			else
			{
				SoloBattleRegionListScene.Load(false, null);
			}
		}
		
		public void OnClickCribNotes()
		{
			CribNotesWindow window = Instantiate(_cribNotesPrefab).GetComponent<CribNotesWindow>();
			window.Initialize ();
			WindowManager.OpenWithModal(window, animation: true);
		}
		
		public void OnClicEnemyCatalog() //図鑑へ
		{
			// The catalog scene gets Load as its return action, which reloads the School scene and
			// its new-arrival flags.
			EnemyCatalogListSceneController.Load(() =>
			{
				Load();
			});
		}
		
		//ワールドチャンネル受信
		private void OnReceiveWorldChatCallBack(MessageVO messageVO)
		{
			// Every message reaches the small chat area. It reaches the overlay only if the window
			// is open or history is loading; otherwise it is not kept for the overlay.
			_upperSmallChatArea.CreateMessage(messageVO);
			if(overlayChatWindow.opened)
			{
				StartCoroutine(LoadAndSetFaceIconTexture(messageVO, (newMessageVO) =>
				{
					overlayChatWindow.OnReceiveMessage(newMessageVO);
				}));
			}
			else if(isStandbyChatLoad)
			{
				// Buffered only after the face icon is set, so messages given to Open already
				// carry their texture.
				StartCoroutine(LoadAndSetFaceIconTexture(messageVO, (newMessageVO) =>
				{
					// ロード完了しテクスチャを設定した後にデータに追加する
					_receiveMessageVOsWhileStandby.Add(newMessageVO);
				}));
			}
		}
		
		// ワールドチャットが押されたらチャット復元して履歴切る
		public void OnClickWorldChatButton()
		{
			// Standby starts before the history request, so messages that arrive during the
			// request are buffered instead of lost.
			isStandbyChatLoad = true;
			_receiveMessageVOsWhileStandby.Clear();
			App.proxy.messageProxy.Load(messageVOs =>
			{
				overlayChatWindow.SetModalOn();
				StartCoroutine(LoadAndSetFaceIconTextures(messageVOs, (newMessageVOs) =>
				{
					//このタイミングで開くこと
					overlayChatWindow.Open(newMessageVOs, _receiveMessageVOsWhileStandby, _isConnected);
					_receiveMessageVOsWhileStandby.Clear();
					isStandbyChatLoad = false;
				}));
			}, www =>
			{
				// On failure, an open overlay is closed and standby ends, so later messages are no
				// longer buffered.
				if(_overlayChatWindow != null && _overlayChatWindow.opened)
				{
					_overlayChatWindow.OnClickCloseButton();
				}
				isStandbyChatLoad = false;
				WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "通信エラーが発生しました", null, "閉じる"), animation: true);
			});
		}

		public void ConnectionErrorCallback()
		{
			App.proxy.fayeProxy.CloseChatCh();
			App.proxy.fayeProxy.SetStateUnConnected(FayeProxy.ErrorID.chat);
			// Setting _isConnected to false lets the reconnect timer reopen the channel on its
			// next tick.
			_isConnected = false;
			_upperSmallChatArea.SetConnectErrorActive(true);
			if (_overlayChatWindow != null && _overlayChatWindow.opened)
			{
				_overlayChatWindow.OnConnectionError();
			}
		}
		
		private void SetReconnectTimer()
        {
            // Added to this object and also stored, so it ends with the component or earlier
            // through Dispose.
            _recconectSubscription = Observable.Interval(TimeSpan.FromSeconds(3))
                .Subscribe(n =>
				{
					if(!_isConnected)
					{
						App.proxy.fayeProxy.OpenChatCh(() =>
						{
							_isConnected = true;
							_upperSmallChatArea.SetConnectErrorActive(false);
							if (_overlayChatWindow != null && _overlayChatWindow.opened)
							{
								// After a reconnect with the overlay open, its history is reloaded
								// to fill in messages missed while the connection was down.
								_overlayChatWindow.OnReconnect();
								OnClickWorldChatButton();
							}
						});
					}
				})
				.AddTo(this);
		}
		
		protected override void OnApplicationPause(bool pauseStatus)
		{
			// The callback reloads the open overlay's history so it shows messages that came in
			// while the app was paused.
			base.OnApplicationPause(pauseStatus, ()=>{
				if (_overlayChatWindow != null && _overlayChatWindow.opened)
				{
					OnClickWorldChatButton();
				}
			});
		}

		public void OnClickLeftArrow()
		{
			// Stops inertia first so the scroll rect's own movement does not fight the tween.
			_scrollRect.velocity = Vector2.zero;
			GoTweenConfig config = new GoTweenConfig();
			// An absolute target of 0 scrolls to the left edge over 0.5 seconds with quint-out
			// easing.
			config.floatProp("horizontalNormalizedPosition", 0, false);
			config.setEaseType(GoEaseType.QuintOut);
			Go.to(_scrollRect, 0.5f, config);
		}

		public void OnClickRightArrow()
		{
			_scrollRect.velocity = Vector2.zero;
			GoTweenConfig config = new GoTweenConfig();
			// An absolute target of 1 scrolls to the right edge.
			config.floatProp("horizontalNormalizedPosition", 1f, false);
			config.setEaseType(GoEaseType.QuintOut);
			Go.to(_scrollRect, 0.5f, config);
		}
		
		/// <summary>
		/// 受け取ったメッセージに顔アイコンを付与する(バッチ)
		/// 元のメッセージは破壊的に書き換える
		/// メッセージ1件ごとに非同期で処理され、全処理完了後に実行される
		/// </summary>
		private IEnumerator LoadAndSetFaceIconTextures(List<MessageVO> messageVOs, Action<List<MessageVO>> onLoadEndCallback = null)
		{
			var newMessageVOs = new List<MessageVO>();
			// Each message's coroutine runs to completion before the next starts, so newMessageVOs
			// keeps the input order.
			foreach (var messageVO in messageVOs)
			{
				yield return LoadAndSetFaceIconTexture(messageVO, (newMessageVO) =>
				{
					newMessageVOs.Add(newMessageVO);
				});
			}
			onLoadEndCallback?.Invoke(newMessageVOs);
		}

		/// <summary>
		/// 受け取ったメッセージに顔アイコンを付与する
		/// 元のメッセージは破壊的に書き換える
		/// メッセージ取得から対象顔アイコンのロードまでを行う
		/// </summary>
		private IEnumerator LoadAndSetFaceIconTexture(MessageVO messageVO, Action<MessageVO> onLoadEndCallback = null)
		{
			var newMessgeVO = messageVO;
			var imageName = UnitVO.GetFaceIconImagePath(messageVO.support_unit_face_name);
			// An empty face name skips loading. The callback still runs, so the batch continues
			// with that message unchanged.
			if (messageVO.support_unit_face_name != string.Empty)
			{
				yield return LoadAssetBundleAsyncDynamic(imageName, () =>
				{
					UnityEngine.Object loadTexture = null;
					if(assetBundleNameToAssetMap.TryGetValue(imageName, out loadTexture))
					{
						newMessgeVO.support_unit_face_icon_textures = loadTexture as Texture2D;
					}
				});
			}
			// Runs even if the texture was not found, so callers always get the message, with or
			// without an icon.
			onLoadEndCallback?.Invoke(newMessgeVO);
		}
		
		private IEnumerator LoadAssetBundleAsyncDynamic(string path, Action onLoadEndCallback = null)
		{
			if (!assetBundleNameToAssetMap.Keys.Contains(path))
			//systemHeap、sceneHeapにロードされてなければ DynamicHeapにロード
			{
				AssetBundleVO assetBundleVO;
				if (AssetBundleManager.FindVO(path, out assetBundleVO))
				{
					AssetBundleLoadAssetOperation op = AssetBundleManager.LoadAssetAsync(assetBundleVO);
					yield return StartCoroutine(op);
				
					if (op.IsDone())
					{
						UnityEngine.Object asset = op.GetAsset();
						// Checked again after the yield, because another coroutine may have cached
						// the same path while this load was running.
						if (!assetBundleNameToAssetMap.Keys.Contains(path))
						{
							assetBundleNameToAssetMap[path] = asset;
						}
						onLoadEndCallback?.Invoke();
					}
					// The bundle is unloaded once the asset is taken out; the asset itself stays
					// in assetBundleNameToAssetMap.
					AssetBundleManager.UnloadAssetBundle(assetBundleVO.asset_bundle_name);
				}
				else
				{
					// No callback runs here, so the caller's yield finishes without a texture
					// being set.
					Debug.logger.LogError("Error", "not found asset bundle: " + path);
				}
			}
			else
			{
				onLoadEndCallback?.Invoke();
			}
		}
	}
}
