/*
 * Keeps a single App component alive across scene loads and uses it as the hub that holds the
 * client's shared AppCore, AppMain and FieldMain state and exposes the other singletons through
 * static accessors. Login runs as a chain of promises: log in, initialise the game, load player,
 * unit, inventory, summon and party data, fetch masters, then create the Faye client. After that,
 * Update pumps Faye messages every frame. If initialisation reports that no player exists, OnError
 * offers a jump to the player-creation scene. Scene changes first download the asset bundle
 * manifest in a coroutine and then load the target scene.
 */
using UnityEngine;
using System.Collections;
using System;
using Jalriren.Field;
using RSG.Utils;
using Jalriren.SceneController;
using Jalriren.Core.AssetBundle;
using Jalriren.Battle;
using Jalriren.UI;
using Jalriren.Util;

namespace Jalriren.Core
{
    /// <summary>
    /// Reached through the static Instance accessor, which finds or creates the GameObject named
    /// "App"; the static core, main and field accessors read state held on that one instance.
    /// </summary>
    public class App : MonoBehaviour
    {
		/// <summary>
		/// GameInit rejects its promise with this when the server says no player exists; OnError
		/// recognises it by type.
		/// </summary>
		public class PlayerNotFoundException : Exception {
			public PlayerNotFoundException()
			{
			}
		}

		// 画面の長さ
		public const int BASE_WIDTH  = 640;  // px
		/// <summary>
		/// Half of BASE_WIDTH (640 / 2 = 320), kept as a constant.
		/// </summary>
		public const int BASE_HALF_WIDTH = 320;
		public const int BASE_HEIGHT = 1136; // px
		/// <summary>
		/// Half of BASE_HEIGHT (1136 / 2 = 568).
		/// </summary>
		public const int BASE_HALF_HEIGHT = 568;

        // RGB hex color
        public const int COLOR_WHITE        = 0xFFFFFF; // 白色
        public const int COLOR_BLACK        = 0x000000; // 黒色
        /// <summary>
        /// WARNNING, POW and RED share the same value, so changing one does not change the others.
        /// </summary>
        public const int COLOR_WARNNING     = 0xD50000; // 注意色
        public const int COLOR_POW          = 0xD50000; // 打撃色
        public const int COLOR_RED          = 0xD50000; // 赤色
        public const int COLOR_GREEN        = 0xB7FE02; // 緑色
        public const int COLOR_DARK_GREEN   = 0x168813; // 暗緑色
        public const int COLOR_BLUE         = 0x94D6EF; // 青色
        public const int COLOR_GRAY         = 0x888888; // 灰色
        public const int COLOR_ORANGE       = 0xFDCF65; // 橙色
        public const int COLOR_YELLOW       = 0xF1CA00; // 黄色
        public const int COLOR_PURPLE       = 0xC126FB; // 紫色
        public const int COLOR_NPC_NAME     = 0x3E496A; // NPC名色
        public const int COLOR_OTHER_PLAYER_NAME   = 0x3E6A43; // 他プレイヤー名色
        public const int COLOR_SELF_PLAYER_NAME    = 0x304260; // 自プレイヤー名色
        public const int COLOR_DAMAGE       = 0xEF7195; // ダメージ色
        public const int COLOR_DEAD         = 0xFD2140; // 死亡カラー

        // staticシングルトンのインスタンス
        private static App _instance;

        /// <summary>
        /// Both buttons are assigned in the Inspector and may be left empty, which is why
        /// DisableCacheClearButton and DisableLoggerButton check for null.
        /// </summary>
        [SerializeField]
        private GameObject cacheClearButton;
        [SerializeField]
        private GameObject loggerButton;

        // いろんなCore
        private AppCore _core;

        // いろんなMain
        private AppMain _main;
        private FieldMain _field;

        /// <summary>
        /// バトルサーバ
        /// </summary>
        private SoloBattleServer _soloBattleServer;

        /// <summary>
        /// アイコンの管理
        /// </summary>
        private ItemIconManager _itemIconManager;

        // コンストラクタはprivateに
        private App() {
            // Each App instance builds its own AppCore, AppMain and FieldMain, and the static
            // core, main and field accessors reach them through Instance.
            _core = new AppCore();
            _main = new AppMain();
            _field = new FieldMain();
        }

        /// <summary>
        /// FayeProxyが作成されたか否か
        /// </summary>
        public bool fayeProxyCreated { get; private set; }

        /// <summary>
        /// staticシングルトンのインスタンス
        /// </summary>
        public static App Instance {
            get {
                // On first access, a scene object named "App" is reused if one exists; otherwise a
                // new one is created with an App component added, which runs Awake.
                if (_instance == null) {
                    var obj = GameObject.Find("App");
                    if (obj != null) {
                        _instance = obj.GetComponent<App>();
                    } else {
                        obj = new GameObject("App");
                        _instance = obj.AddComponent<App>();
                    }
                    // Keeps the found or created object across scene loads so the shared state
                    // survives scene changes.
                    DontDestroyOnLoad(obj);
                }
                return _instance;
            }
        }

        /// <summary>
        /// AppProxyの取得
        /// </summary>
        /// <value>The proxy.</value>
        public static AppProxy proxy {
            // Hands back AppProxy's own singleton, which App does not store.
            get { return AppProxy.Instance;}
        }

        /// <summary>
        /// Coreの取得。
        /// </summary>
        /// <value>The core.</value>
        public static AppCore core {
            // Goes through Instance, so the first read can create the App GameObject as a side
            // effect.
            get { return Instance._core; }
        }

        /// <summary>
        /// Mainの取得
        /// </summary>
        /// <value>The main.</value>
        public static AppMain main {
            get { return Instance._main; }
        }

        /// <summary>
        /// シーン・フィールド管理へのアクセス
        /// </summary>
        /// <value>The main.</value>
        public static FieldMain field {
            get { return Instance._field; }
        }

        /// <summary>
        /// Loaderの取得。
        /// </summary>
        /// <value>The loader.</value>
        public static AppLoader loader {
            get { return AppLoader.Instance; }
        }

        /// <summary>
        /// サーバー設定を取得。
        /// </summary>
        /// <value>The server.</value>
        public static ServerConfig serverConfig {
            get {
                return ServerConfig.Instance;
            }
        }

        /// <summary>
        /// SceneLoadManagerの取得。
        /// </summary>
        /// <value>The SceneLoadManager.</value>
        public static SceneLoader sceneLoader {
            get {
                return SceneLoader.Instance;
            }
        }

        public static Shared.WebViewManager webView {
            get {
                // Searched again on every access and not cached, unlike soloBattleServer and
                // itemIconManager.
                return Instance.FindDeep("WebViewManager", false).GetComponent<Shared.WebViewManager>();
            }
        }

        /// <summary>
        /// ソロバトルのサーバーへの参照を返します。
        /// </summary>
        /// <value>The solo battle server.</value>
        public SoloBattleServer soloBattleServer
        {
            get
            {
                // Looked up once and cached; a destroyed Unity object compares equal to null, so
                // the lookup runs again in that case.
                if (this._soloBattleServer == null) {
                    this._soloBattleServer = this.FindDeep("SoloBattleServer", true)
                        .GetComponent<SoloBattleServer>();
                }
                return this._soloBattleServer;
            }
        }

        /// <summary>
        /// アイテムアイコン管理への参照を返します。
        /// </summary>
        /// <value>The item icon manager.</value>
        public ItemIconManager itemIconManager
        {
            get
            {
                if (this._itemIconManager == null) {
                    this._itemIconManager = this.FindDeep("ItemIconManager", true)
                        .GetComponent<ItemIconManager>();
                }
                return this._itemIconManager;
            }
        }

        void Awake()
        {
		    // ログレベルをProduction環境では0に。
		    if (Debug.isDebugBuild) {
				// Debug builds let every log type through.
				Debug.logger.filterLogType = LogType.Log;
		    } else {
				// Release builds filter logging to the Error level, so ordinary Log output is
				// dropped.
				Debug.logger.filterLogType = LogType.Error;
		    }
            // Also covers an App placed in a scene rather than created by Instance.
            DontDestroyOnLoad(gameObject);
        }

		void Start() {
		    if (!this.IsDevelopmentBuild) {
			    // Crash reporting starts only outside development builds and is tagged with
			    // Application.version.
			    UnityEngine.CrashLog.CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", this.Version.ToString(), string.Empty);
		    }
		}

        void Update()
        {
			// fayeProxyCreated is set only by FayeStartUp at the end of a login chain, so no
			// messages are handled before the client exists; after that they are handled once per
			// frame on the main thread.
			if (fayeProxyCreated) {
                proxy.fayeProxy.HandleMessage ();
			}
			// refreshGoKit is a static flag any code can set; the next frame removes tweens
			// through Go.removeTweenWithTag(null) and clears it, so the removal runs at most once
			// per frame.
			if (refreshGoKit) {
				Go.removeTweenWithTag(null);
				refreshGoKit = false;
			}
        }

		void OnApplicationQuit()
		{
			Debug.logger.Log ("App.OnApplicationQuit");
			// Unbinds the Google in-app billing service when the application quits.
			Prime31.GoogleIAB.unbindService();
		}

		#region バトルデバッグ用

		/// <summary>
		/// バトルデバッグ用のログインスタート関数。
		/// </summary>
		/// <param name="user_id">User identifier.</param>
		/// <param name="host">Host.</param>
		public void BattleDebugLoginStart(int user_id, string host) {
			// Debug logins first point ServerConfig at the given host.
			ServerConfig.Instance.SetConfigFromDebugInput (host);
			// Each step returns a promise that resolves in its proxy callback, so the steps run
			// strictly one after another; this chain loads detailed units and skips inventory and
			// summon lists.
			this.DebugLogin(user_id)
				.Then((i) => this.GameInit(i))
				.Then((i) => this.LoadSelfPlayer(i))
				.Then((i) => this.LoadSelfUnitsDetail(i))
				.Then((i) => LoadSelfPartyUnits (i))
				.Then((i) => this.GameMasters(i))
				.Then((i) => this.FayeStartUp(i));
		}

		public void DebugLoginStart(int user_id,
                                    string host,
                                    Action onFinish = null) {
			ServerConfig.Instance.SetConfigFromDebugInput(host);
			// onFinish runs only after FayeStartUp, when the Faye client exists and Update has
			// started handling messages.
			DebugLogin(user_id)
				.Then(i => GameInit(i))
				.Then(i => LoadSelfPlayer(i))
				.Then(i => LoadSelfUnits(i))
				.Then(i => LoadInventory(i))
				.Then(i => LoadSummonList(i))
				.Then(i => LoadSelfPartyUnits(i))
				.Then(i => GameMasters(i))
                .Then(i => FayeStartUp(i))
                .Done(i => {
                        if (onFinish != null) {
                            onFinish();
                        }
                    });
		}

		public void UuidLoginStart(string host, Action onFinish = null) {
			// Logs in with gameProxy.Login instead of a forced user id; a rejection such as the
			// PlayerNotFoundException from GameInit goes to OnError through Catch.
			UuidLogin()
				.Then(i => GameInit(i))
				.Then(i => LoadSelfPlayer(i))
				.Then(i => LoadSelfUnits(i))
				.Then(i => LoadInventory(i))
				.Then(i => LoadSummonList(i))
				.Then(i => LoadSelfPartyUnits(i))
				.Then(i => GameMasters(i))
				.Then(i => FayeStartUp(i))
				.Done(i => {
						if (onFinish != null) {
							onFinish();
						}
					})
                .Catch(OnError);
		}

        /// <summary>
        /// Resolves right away; the flag is set after CreateClient so Update never handles messages
        /// before a client exists.
        /// </summary>
        Promise<int> FayeStartUp(int i) {
            var p = new Promise<int>();
            proxy.fayeProxy.CreateClient();
            fayeProxyCreated = true;
            p.Resolve(i);
            return p;
        }
        
        void GameInitStart() {
			GameInit(1)
				.Then(i => GameMasters(i));
		}

		/// <summary>
		/// The int carried through a chain is passed along or replaced: DebugLogin(42) resolves 42,
		/// GameInit and LoadSelfPlayer pass 42 on, LoadSelfUnits resolves 1, and later steps
		/// receive 1.
		/// </summary>
		Promise<int> DebugLogin(int user_id) {
			Promise<int> promise = new Promise<int>();
			proxy.gameProxy.mobile_force_login(
				user_id,
				() => {
					Util.Utils.Log("ログイン 成功\n", Jalriren.Util.Utils.LogLevel.INFO);
					promise.Resolve (user_id);
				});
			return promise;
		}

		/// <summary>
		/// Always resolves with 1, since no user id is involved.
		/// </summary>
		Promise<int> UuidLogin() {
			Promise<int> promise = new Promise<int>();
			proxy.gameProxy.Login(
				() => {
				Util.Utils.Log("ログイン 成功\n", Jalriren.Util.Utils.LogLevel.INFO);
				promise.Resolve (1);
				});
			return promise;
		}

		Promise<int> GameInit(int i) {
			Promise<int> promise = new Promise<int>();
			proxy.gameProxy.Init(
					(isPlayerCreated) => {
							// A false result rejects the promise, which skips the remaining Then
							// steps.
							if (isPlayerCreated) {
								Util.Utils.Log("ゲーム初期化 成功\n", Jalriren.Util.Utils.LogLevel.INFO);
								promise.Resolve (i);
							} else {
								Util.Utils.Log("ゲーム初期化 失敗、プレイヤー未作成。\n", Jalriren.Util.Utils.LogLevel.INFO);
								promise.Reject(new PlayerNotFoundException());
							}
						});
			return promise;
		}

		Promise<int> LoadSelfPlayer(int i) {
			Promise<int> promise = new Promise<int>();
			proxy.playerProxy.LoadSelf(() => {
					Util.Utils.Log("プレイヤー情報読み込み\n", Jalriren.Util.Utils.LogLevel.INFO);
					promise.Resolve(i);
				});
			return promise;
		}

		Promise<int> LoadSelfUnits(int i) {
			Promise<int> p = new Promise<int>();
			proxy.unitProxy.LoadSelfUnits(() => {
                    Util.Utils.Log("自ユニット情報読み込み\n", Jalriren.Util.Utils.LogLevel.INFO);
                    // Starts UpdateSelfUnits with an empty callback and resolves without waiting
                    // for it to finish.
                    proxy.unitProxy.UpdateSelfUnits(()=>{});
                    p.Resolve(1);
				});
			return p;
		}

		Promise<int> LoadSelfUnitsDetail(int i) {
			Promise<int> p = new Promise<int>();
			proxy.unitProxy.LoadSelfUnitsDetail(() => {
					Util.Utils.Log("自ユニット情報詳細読み込み\n", Jalriren.Util.Utils.LogLevel.INFO);
					p.Resolve(1);
				});
			return p;
		}

		Promise<int> LoadSelfPartyUnits(int i) {
			Promise<int> p = new Promise<int>();
			proxy.unitProxy.LoadSelfPartyUnits(() => {
					Util.Utils.Log("自ユニット詳細情報読み込み\n", Jalriren.Util.Utils.LogLevel.INFO);
					p.Resolve(1);
				});
			return p;
		}

		Promise<int> LoadInventory(int i) {
			Promise<int> p = new Promise<int>();
			proxy.inventoryProxy.LoadInventory(() => {
					Util.Utils.Log("所持アイテム情報読み込み\n", Jalriren.Util.Utils.LogLevel.INFO);
					p.Resolve(1);
				});
			return p;
		}


		Promise<int> LoadSummonList(int i) {
			Promise<int> p = new Promise<int>();
			// Loads the three summon lists one after another through nested callbacks and resolves
			// only after the item list finishes.
			proxy.summonProxy.LoadLotShikihimeList(() => {
				proxy.summonProxy.LoadLotSkillBookList(() => {
				proxy.summonProxy.LoadLotItemList(() => {
					Util.Utils.Log("各種召喚リスト情報読み込み\n", Jalriren.Util.Utils.LogLevel.INFO);
					p.Resolve(1);
					});
				});
			});
			return p;
		}

		Promise<int> GameMasters(int i) {
			Promise<int> p = new Promise<int>();
			// Passes the carried value through unchanged.
			proxy.gameProxy.Masters(() => {
				p.Resolve(i);
			});
			return p;
		}

		void OnError(Exception ex) {
			// Only PlayerNotFoundException gets a response here; it opens a modal confirm window
			// whose action loads the player-creation scene against serverConfig.authServer.
			if (ex is PlayerNotFoundException) {
			    Jalriren.SceneController.WindowManager.OpenWithModal(
			                                                         Jalriren.SceneController.ConfirmWindow.Build(
			                                                                                                      "プレイヤーが未作成です",
			                                                                                                      "プレイヤー作成画面へ遷移します",
			                                                                                                      (() => {
			        StartCoroutine(GoCreatePlayerScene(serverConfig.authServer));
			    }),
			                                                                                                      "閉じる"
			                                                                                                      ),
			                                                         true);
			}
		}
        #endregion

		public void CreatePlayer(string host) {
			// Fetches the asset bundle masters from the host before moving to the player-creation
			// scene.
			proxy.gameProxy.GetAssetBundleMasters(host,
					() => StartCoroutine(GoCreatePlayerScene(host)));
		}

        // プレイヤーの生成画面へといく。
        private IEnumerator GoCreatePlayerScene(string host) {
            // アセットバンドルのマニフェストのダウンロード
            var manifestOperation = AssetBundleManager.DownloadManifest();
            // The manifest download must finish before the scene loads, because the scene
            // controller builds its asset bundle name list from it.
            yield return StartCoroutine(manifestOperation);

            sceneLoader.LoadSceneAsync(
                    "PlayerCreate",
                    c => {
				        // Casts the loaded controller, builds its bundle list, and tells it which
				        // server to use.
				        PlayerCreateSceneController sc = (PlayerCreateSceneController) c;
                        sc.BuildLoadAsseBundleNameList();
					    sc.SetAccessServer (host);
                    }, null,
                    true);
        }    

        /// <summary>
        /// カメラを止める
        /// </summary>
        public void DisableMenuCamera() {
            // Deactivates the whole MenuCamera object, not just its camera component.
            var obj = this.FindDeep("MenuCamera", false);
            obj.SetActive(false);
        }

        /// <summary>
        /// ログイン完了後にアセットバンドルのマスターを取得。
        /// </summary>
        public void OnInitializeComplete(string url = null, bool enableCheckAssetBundle = true) {
            // The download scene is opened only after the asset bundle masters arrive from the
            // given url.
            proxy.gameProxy.GetAssetBundleMasters(url, () => StartCoroutine(GoAssetBundleDownloadScene()));
        }

        /// <summary>
        /// アセットバンドルダウンロードのシーンへいく。
        /// </summary>
        private IEnumerator GoAssetBundleDownloadScene() {
            // アセットバンドルのマニフェストのダウンロード
            var manifestOperation = AssetBundleManager.DownloadManifest();
            yield return StartCoroutine(manifestOperation);

            // The first callback builds the bundle name list and the second calls Init(false,
            // false) on the same controller.
            sceneLoader.LoadSceneAsync(
                    "AssetBundleDownload",
		            c => {((AssetBundleDownloadSceneController)c).BuildLoadAssetBundleNameList();},
					c => {((AssetBundleDownloadSceneController)c).Init (false, false);},
                    true);
        }

		// アセットバンドルのダウンロードをスキップ（ただしアセットは展開する）。
		private IEnumerator SkipAssetBundleDownload() {
            // アセットバンドルのマニフェストのダウンロード
            var manifestOperation = AssetBundleManager.DownloadManifest();
            // Downloads the manifest, then sends tutorial players to their current tutorial step
            // and everyone else to the main menu.
            yield return StartCoroutine(manifestOperation);

			// チュートリアル中ならばチュートリアルをスタートしてメインメニューへ。
			if (core.playerVO.is_tutorial) {
				TutorialManager.Instance.LoadSceneByStep();
			} else {
				// 通常時はメインメニューへ。
				Jalriren.SceneController.MainMenuSceneController.OnLoginLoad(() => 
					Jalriren.SceneController.MainMenuSceneController.Load());			
			}
		}

		/// <summary>
		/// iPhone/iPad
		/// </summary>
		public static string deviceModel {
			// Returns Unity's SystemInfo.deviceModel string as is.
			get { return SystemInfo.deviceModel; }
		}

		/// <summary>
		/// Passed as the version to crash reporting in Start.
		/// </summary>
		private string Version   { get { return Application.version; } }

		public void DisableCacheClearButton() {
			// Does nothing when the Inspector field was left unassigned.
			if (this.cacheClearButton != null) {
				this.cacheClearButton.SetActive (false);
			}
		}

		public void DisableLoggerButton() {
			if (this.loggerButton != null) {
				this.loggerButton.SetActive (false);
			}
		}

		/// <summary>
		/// 開発環境か否か
		/// </summary>
		/// <value><c>true</c> if this instance is development build; otherwise, <c>false</c>.</value>
		public bool IsDevelopmentBuild { get { return Debug.isDebugBuild; } }

		/// <summary>
		/// Static so any code can request a tween cleanup without an App reference; Update resets
		/// it to false.
		/// </summary>
		public static bool refreshGoKit = false;
   }
}
