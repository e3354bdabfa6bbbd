/*
 * Drives screen transitions: it quits the current scene controller, parks its GameObject under the
 * CachedScenes holder or destroys it, then loads the next scene from that cache or through
 * SceneManager. It lets the caller and scene-help master data queue asset bundles, waits for them,
 * and finally parents the new controller under the main or fullscreen content area and enters it.
 * currentSceneName is the shared state that decides which controller is quit next and whether a
 * request does nothing. UI parts such as canvases, overlay, modal and blackout layer are found
 * lazily by name beneath this object and kept in fields, and the overlay button setters forward
 * actions to MainOverlayController.
 */
using UnityEngine;
using System.Collections;
using Jalriren.SceneController;
using LitJson;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Util;
using System;
using UnityEngine.SceneManagement;
using System.Linq;

namespace Jalriren.Core
{
	/// <summary>
	/// アプリケーションのシーンを管理する。
	/// 現在のシーン、シーンのキャッシュなどを保持し、シーンのロードや遷移を行う。
	/// </summary>
	public class SceneLoader : MonoBehaviour
	{
		public Font sceneHelpFont;

		// メインカメラ
		private Camera _menuCamera;
		/// <summary>
		/// Found once by name anywhere under this object through FindDeep and stored in
		/// _menuCamera, so later reads reuse that reference; the other lazily found properties
		/// below follow the same pattern.
		/// </summary>
		private Camera menuCamera {
			get {
				return _menuCamera ?? (_menuCamera = gameObject.FindDeep( "MenuCamera" ).GetComponent<Camera>());
			}
		}

		// HTTP通信中のモーダル表示
		private HTTPConnectionModal _httpConnectionModal;
		private HTTPConnectionModal httpConnectionModal {
			get {
				return _httpConnectionModal ?? (_httpConnectionModal = gameObject.FindDeep( "HTTPConnectionModal" ).GetComponent<HTTPConnectionModal>());
			}
		}

		// ロード済みのシーンのゲームオブジェクトを格納しておくゲームオブジェクト
		private GameObject _cachedScenesGO;
		/// <summary>
		/// Holder whose direct children are the parked scene GameObjects; IsCachedScene and
		/// LoadSceneFromCache match those children by GameObject name, so a cached scene's root
		/// object must be named exactly like its scene.
		/// </summary>
		private GameObject cachedScenesGO {
			get {
				return _cachedScenesGO ?? (_cachedScenesGO = gameObject.FindDeep( "CachedScenes" ));
			}
		}
		
		// ロードした順番に格納されたリスト
		private List<SceneControllerBase> _cachedSceneControllerList = new List<SceneControllerBase>();

		// メインコンテンツを表示するキャンバス
		private Canvas _mainCanvas;
		private Canvas mainCanvas {
			get {
				return _mainCanvas ?? (_mainCanvas = gameObject.FindDeep( "MainCanvas" ).GetComponent<Canvas>());
			}
		}

		// メイン背景を表示するゲームオブジェクト
		private GameObject _mainBackgroundImageGO;
		private GameObject mainBackgroundImageGO {
			get {
				// Searched under MainCanvas only, so this is a different object from the
				// BackgroundImage under FullscreenCanvas.
				return _mainBackgroundImageGO ?? (_mainBackgroundImageGO = mainCanvas.FindDeep("BackgroundImage"));
			}
		}		
		
		// メイン背景を表示するゲームオブジェクト
		private UnityEngine.UI.RawImage _mainBackgroundRawImage;
		private UnityEngine.UI.RawImage mainBackgroundRawImage {
			get {
				// Resolves the same BackgroundImage object as mainBackgroundImageGO but keeps its
				// RawImage, so BlackOutMainBackground can change its alpha.
				return _mainBackgroundRawImage ?? (_mainBackgroundRawImage = mainCanvas.FindDeep("BackgroundImage").GetComponent<UnityEngine.UI.RawImage>());
			}
		}

		// メインコンテンツを格納するゲームオブジェクト
		private GameObject _mainContentGO;		
		private GameObject mainContentGO {
			get {
				return _mainContentGO ?? (_mainContentGO = mainCanvas.FindDeep("MainContent"));
			}
		}

		// メインコンテンツの前面に表示されるオーバーレイを格納するゲームオブジェクト
		private GameObject _mainOverlayGO;
		public GameObject mainOverlayGO {
			get {
				return _mainOverlayGO ??(_mainOverlayGO = mainCanvas.FindDeep("MainOverlay"));
			} 
		}

		// フルスクリーンコンテンツを表示するキャンバス
		private Canvas _fullscreenCanvas;
		private Canvas fullscreenCanvas {
			get {
				return _fullscreenCanvas ?? (_fullscreenCanvas = gameObject.FindDeep("FullscreenCanvas").GetComponent<Canvas>());
			}
		}
				
		// フルスクリーン背景を表示するゲームオブジェクト
		private GameObject _fullscreenBackgroundImageGO;
		public GameObject fullscreenBackgroundImageGO {
			get {
				return _fullscreenBackgroundImageGO ?? (_fullscreenBackgroundImageGO = fullscreenCanvas.FindDeep("BackgroundImage"));
			}
		}	

		// フルスクリーンコンテンツを格納するゲームオブジェクト
		private GameObject _fullscreenContentGO;
		private GameObject fullscreenContentGO {
			get {
				return _fullscreenContentGO ?? (_fullscreenContentGO = fullscreenCanvas.FindDeep("FullscreenContent"));
			}
		}
		
		// 説明文のテロップを格納するゲームオブジェクト
		private ExplainText _explainText;
		private ExplainText explainText {
			get {
				return _explainText ?? (_explainText = gameObject.FindDeep("ExplainText").GetComponent<ExplainText>());
			}
		}
		
		// アニメーションしながら暗転するためのゲームオブジェクト
		private BlackOutInLayer _blackOutInLayer;
		public BlackOutInLayer blackOutInLayer {
			get {
				return _blackOutInLayer ?? (_blackOutInLayer = gameObject.FindDeep("BlackOutInLayer").GetComponent<BlackOutInLayer>());
			}
		}

		// オーバーレイ内のチャットウィンドウ
		private ChatWindow _chatWindow;
		public ChatWindow chatWindow {
			get {
				// Looked up beneath the main overlay rather than under this object, so the first
				// read also resolves mainOverlayGO.
				return _chatWindow ?? (_chatWindow = mainOverlayGO.FindDeep("ChatWindow").GetComponent<ChatWindow>());
			}
		}
		
		// プレイヤーが現在プレイしているシーンの名前
		public string currentSceneName { get; private set; }

		// キャッシュ破棄の対象外とするシーンのリスト
		readonly List< string > whiteSceneList = new List<string>() {
			"SoloBattleField",
		};

		static private SceneLoader _instance;
		public static SceneLoader Instance {
			get {
				if( _instance == null ) {
					// Resolved through App.Instance's hierarchy on first use and then cached in
					// _instance.
					_instance = App.Instance.FindDeep("SceneLoader").GetComponent<SceneLoader>();
				}
				return _instance;
			}
		}

		private void Awake() {
			// 'Initialize' is the starting state; LoadSceneAsync ignores requests for this name,
			// so the first real transition quits whatever controller
			// GetCurrentControllerBySceneName finds for it.
			currentSceneName = "Initialize";
		}

		// Use this for initialization
		void Start() {
		}
	
		// Update is called once per frame
		void Update() {
		}

		///////////////////////
		// シーンの動的読み込み


		// 現在開かれているシーンを取得する
		private SceneControllerBase GetCurrentControllerBySceneName( string sceneName ) {
			
			// Search order is fullscreen content, then main content, then a root object named
			// Canvas, and finally any active SceneControllerBase at all; a Battle scene, which
			// SetSceneFront never reparents, is reached only through the later steps.
			var go = fullscreenContentGO.FindDeep(sceneName);
			if(null == go) {
				go = mainContentGO.FindDeep(sceneName);	
			}
			
			if(null == go) {
				var canvasGO = GameObject.Find("/Canvas");
				if (canvasGO != null)
					go = canvasGO.FindDeep(sceneName);
			}
			
			if( null == go ) {
				return FindObjectOfType<SceneControllerBase>();
			}
			
			// The controller may sit on the found object itself or on any descendant of it.
			return go.GetComponentInChildren<SceneControllerBase>();
		}

		// シーンを前面にあるように描画領域設定する
		private void SetSceneFront( SceneControllerBase controller) {
			// Reparents with worldPositionStays false so the scene keeps its local layout inside
			// the new parent; Battle scenes stay where the scene load put them.
			switch( controller.displayType ) {
			case SceneControllerBase.DisplayType.Main:
				controller.gameObject.transform.SetParent( mainContentGO.transform, false );
				break;
			case SceneControllerBase.DisplayType.Fullscreen:
			case SceneControllerBase.DisplayType.Title:
				controller.gameObject.transform.SetParent( fullscreenContentGO.transform, false );
				break;
			case SceneControllerBase.DisplayType.Battle:
				break;
			default:
				Debug.LogError("out of range, unknown SceneControllerBase.DisplayType");
				break;
			}
		}

		// シーンがロードされたときの処理
		private void OnLevelWasLoaded( int levelIndex ) {
			Utils.LogWarning( "Scene '" + SceneManager.GetActiveScene().name+ "' was loaded.");
		}

		/// 指定されたシーンをロードする
		private IEnumerator LoadSceneAsyncInternal( string sceneName, Action<SceneControllerBase> assetBundleLoadCallback, Action<SceneControllerBase> callback) {
			// A cached scene reaching this path is only reported; the load still goes ahead.
			if( IsCachedScene(sceneName) ) {
				Debug.LogError("CACHED SCENE!!");
			}

			// Single-mode load, the default, so the previously active scene is replaced;
			// afterwards the active scene's name becomes currentSceneName.
			AsyncOperation async = SceneManager.LoadSceneAsync( sceneName );
			yield return async;
			
			currentSceneName = SceneManager.GetActiveScene().name;

			SceneControllerBase newController = GetCurrentControllerBySceneName(currentSceneName);
			// Alpha is set before activation so a Main scene is not drawn at full opacity before
			// it is entered.
			InitRootCanvasGroup( newController );
			newController.gameObject.SetActive(true);
			
			// LoadSceneAsync always passes a non-null delegate here, so through that path the
			// bundle wait always runs; the delegate must fill loadAssetBundleNameList before
			// LoadAssetBundlesAsync starts.
			if(null != assetBundleLoadCallback) {				
				assetBundleLoadCallback(newController);
				
				yield return StartCoroutine(newController.LoadAssetBundlesAsync()); // データ読み込みが終わるまで待つ
			}
			
			// Runs only after the bundle coroutine has finished.
			if(null != callback) {
				callback(newController);	
			}			
		}

		// Hierarchy上にキャッシュしてあるシーンを読み込む
		// GameObject.Activeをture にすることで読み込みを完了する
		private IEnumerator LoadSceneFromCache( string sceneName, Action<SceneControllerBase> assetBundleLoadCallback, Action<SceneControllerBase> callback) {
			
			// Nothing is activated and no callback runs when the name is not among the cached
			// children.
			if( !IsCachedScene( sceneName ) ) {
				Debug.LogError("NOT CACHED SCENE!!");
				yield break;
			}
			
			// The requested name is stored directly, unlike the fresh-load path, because no Unity
			// scene is loaded here.
			currentSceneName = sceneName;
						
			SceneControllerBase newController = null;
			// Scans every direct child, so if several share the name the last one wins;
			// GetComponent looks on the child itself, so the controller must be on the cached
			// root.
			foreach( Transform t in cachedScenesGO.transform ) {
				if( t.gameObject.name == sceneName ) {
					newController = t.GetComponent<SceneControllerBase>();
				}
			}
			
			InitRootCanvasGroup( newController );
			newController.gameObject.SetActive(true);
			
			if(null != assetBundleLoadCallback) {				
				assetBundleLoadCallback(newController);
				
				yield return StartCoroutine(newController.LoadAssetBundlesAsync()); // データ読み込みが終わるまで待つ
			}
		
			if(null != callback) {
				callback(newController);	
			}			
		}
		
		/// <summary>
		/// RootCanvasGroupの初期化
		/// </summary>
		/// <param name="newController">The new controller.</param>
		private void InitRootCanvasGroup( SceneControllerBase newController ) {
			// Only Main scenes start fully transparent; the other types, Battle included, keep
			// their current alpha.
			switch( newController.displayType ) {
			case SceneControllerBase.DisplayType.Main:
				newController.rootCanvasGroup.alpha = 0;
				break;
			case SceneControllerBase.DisplayType.Fullscreen:
				break;
			case SceneControllerBase.DisplayType.Title:
				break;
			}
		}
		
		// キャッシュしてあるシーンまたは指定されたシーン名をロードします
		private void LoadSceneFromCacheOrNew( string sceneName, Action<SceneControllerBase> assetBundleLoadCallback, Action<SceneControllerBase> beforeEnterCallback) {
			if( !IsCachedScene( sceneName )) {
				StartCoroutine( LoadSceneAsyncInternal( sceneName, assetBundleLoadCallback, beforeEnterCallback) );
			}
			else {
				StartCoroutine( LoadSceneFromCache( sceneName, assetBundleLoadCallback, beforeEnterCallback) );
			}
		}		
		
		// 現在のシーンをキャッシュする
		private void CacheScene(SceneControllerBase controller) {
			// Deactivates before moving under the cache holder and records the controller in load
			// order.
			var current = controller.gameObject; 
			
			current.SetActive(false);
			current.transform.SetParent(cachedScenesGO.transform);
			
			_cachedSceneControllerList.Add(controller);
		}

		/// <summary>
		/// キャッシュさせてあるシーンすべてを強制的に破棄します
		/// </summary>
		public void ClearCachedScenes() {
			// Rebuilds the controller list from the hierarchy: whitelisted scenes are kept, and
			// every other cached controller gets DisposeTransition, then Dispose, and its
			// GameObject is destroyed. Destroy takes effect at the end of the frame, so the loop
			// still visits every child.
			List< SceneControllerBase > buffer = new List<SceneControllerBase>();

			foreach( Transform t in cachedScenesGO.transform ) { // cachesScenesに格納されているGameObjectを削除する。
				SceneControllerBase controller = t.gameObject.GetComponent<SceneControllerBase>();

				// Matches on the controller's sceneName, not on the GameObject name used by
				// IsCachedScene; for example a cached SoloBattleField survives and becomes the
				// only list entry.
				var isWhite = whiteSceneList.Where( name => name == controller.sceneName ).ToList();
				if( isWhite.Count == 0 ) {
					controller.DisposeTransition();
					controller.Dispose();
					
					Destroy( controller.gameObject );
				}
				else {
					buffer.Add( controller);
				}
			}
			_cachedSceneControllerList = buffer;
		}
		
		/// <summary>
		/// 指定されたシーンがキャッシュ済みかどうかを返します
		/// </summary>
		/// <returns><c>true</c>, if cached scene was ised, <c>false</c> otherwise.</returns>
		/// <param name="sceneName">Scene name.</param>
		private bool IsCachedScene( string sceneName ) {
			// Only direct children are checked, by exact GameObject name.
			foreach( Transform t in cachedScenesGO.transform ) {
				if( t.gameObject.name == sceneName ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 通信中のモーダルを表示する
		/// </summary>
		public void ShowHTTPConnectionModal(string text = " 通信中", bool isImageShow = true)
		{	// 他のシーンから「通信中」モーダルを表示する際に必要
			httpConnectionModal.Show(text, isImageShow);
		}

		/// <summary>
		/// 通信中のモーダルを非表示にする
		/// </summary>
		public void HideHTTPConnectionModal()
		{	// 他のシーンから「通信中」モーダルを非表示にする際に必要
			httpConnectionModal.Hide();
		}

		// メイン背景が暗転するかどうかを判定する
		private void BlackOutMainBackground( string newSceneName, string currentSceneName) {
			// スクール　<-> メインメニュー
			Color col = mainBackgroundRawImage.color;			
			// Example: School to MainMenu or MainMenu to School gives alpha 0, hiding the shared
			// background between those two; any other pair of names restores alpha 1.
			if( newSceneName == "MainMenu" && currentSceneName == "School" ) {
				col.a = 0f;
			}
			else if( currentSceneName == "MainMenu" && newSceneName == "School" ) {
				col.a = 0f;
			}
			else {
				col.a = 1;
			}
			mainBackgroundRawImage.color = col;
		}	
		
		/// <summary>
		/// すべての背景画像、オーバーレイを非表示にします
		/// </summary>
		public void DisableAllBackground() {
			// LoadSceneAsync's quit handler re-enables only the main background afterwards.
			mainBackgroundImageGO.SetActive(false);
			fullscreenBackgroundImageGO.SetActive(false);
			mainOverlayGO.SetActive(false);	
		}	
		
		/// <summary>
		/// メインオーバーレイを非表示にします
		/// </summary>
		public void DisableMainOverlay() {
			mainOverlayGO.SetActive(false);
		}
		
		/// <summary>
		/// 指定されたシーンをロードしてそのシーンに遷移します。<para />
		/// 遷移するシーンはDisplayType属性によって変わります。
		/// </summary>
		public void LoadSceneAsync( string newSceneName, Action<SceneControllerBase> assetBundleLoadCallback, Action<SceneControllerBase> beforeEnterCallback, bool modal = true) {
			// These steps run before the early returns, so even an ignored request re-enables the
			// menu camera and closes the raid watch.
			menuCamera.enabled = true;
			menuCamera.gameObject.SetActive(true);
			var overlayController =  mainOverlayGO.GetComponent<MainOverlayController>();
			overlayController.CloseRaidWatch();

			if( newSceneName == "Initialize") {
				return;
			}
			
			if( newSceneName == currentSceneName ) {
				return;
			}		
			
			explainText.StopTicker();
			
			if( modal ) {
				// The modal stays up until the new scene's enter step hides it.
				ShowHTTPConnectionModal("ロード中");
			}
			
			// Looked up while currentSceneName still holds the old scene; loading the new scene
			// overwrites that name.
			SceneControllerBase currentController = GetCurrentControllerBySceneName( currentSceneName );
			
			BlackOutMainBackground( newSceneName,  currentSceneName);
			
			// The handler is attached before Quit is called at the end of this method; everything
			// inside runs once the current scene reports that its quit is complete.
			currentController.onQuitComplete += delegate() {
				currentController.gameObject.SetActive(false);
				switch( currentController.displayType ) {
				case SceneControllerBase.DisplayType.Main:
				case SceneControllerBase.DisplayType.Fullscreen:
				case SceneControllerBase.DisplayType.Title:
					// Cached scenes are reparented directly rather than through CacheScene; the
					// next request for this name finds them by GameObject name.
					if( currentController.isTransitionCache ) {
						currentController.transform.SetParent( cachedScenesGO.transform, false );
					}
					else {
						Destroy( currentController.gameObject );
					}
					break;
				case SceneControllerBase.DisplayType.Battle:							
					// The screen is blacked out at once before the battle scene is destroyed, then
					// unused assets are unloaded and a full collection runs; the logged figure is
					// only the GC.Collect time, in real-time seconds.
					blackOutInLayer.gameObject.SetActive(true);
					blackOutInLayer.BlackOutNowait();
					Destroy( currentController.gameObject );
					Resources.UnloadUnusedAssets();
					float startTime = Time.realtimeSinceStartup;
					GC.Collect();
					Debug.logger.LogWarning("SceneLoader" , "GC.Collect:" + (Time.realtimeSinceStartup - startTime));
					break;
				default:
					Debug.LogError("out of range, unknown SceneControllerBase.DisplayType");
					break;
				}
				
				// Resets to the main background; non-Main scenes switch to the fullscreen one
				// after the blackout in the enter step.
				mainBackgroundImageGO.SetActive(true);
				fullscreenBackgroundImageGO.SetActive(false);
				
				LoadSceneFromCacheOrNew( newSceneName, delegate( SceneControllerBase newController ) {
					// AssetBundleロード開始
					if(null != assetBundleLoadCallback) {
						assetBundleLoadCallback(newController);				
						
						// フルスクリーンはすぐに隠す
						switch( newController.displayType) {
						case SceneControllerBase.DisplayType.Fullscreen:	
							blackOutInLayer.gameObject.SetActive(true);
							blackOutInLayer.BlackOutNowait();	
							break;
						}
					}
					
					// When master data has an entry for the new scene, its bundle path joins the
					// same bundle pass and the help button opens the scene's help; with no entry
					// the button action is cleared, and with no dictionary the previous action is
					// left as it was.
					if( App.core.sceneHelpMasterDict != null) {
						// マスタデータが存在する場合
						SceneHelpMasterVO sceneHelpMasterVO = null;
						App.core.sceneHelpMasterDict.TryGetValue( newController.sceneName,  out sceneHelpMasterVO);
						
						var overlay =  mainOverlayGO.GetComponent<MainOverlayController>();
						if( sceneHelpMasterVO != null ) {
							overlay.onClickOpenSceneHelpButton = new Action( newController.OpenSceneHelp);
							
							newController.loadAssetBundleNameList.Add( sceneHelpMasterVO.asset_bundle_path);
						}
						else {
							overlay.onClickOpenSceneHelpButton = null;
						}
					}
				}, delegate(SceneControllerBase newController) {
					// The caller's hook runs before the scene is placed and entered.
					if( beforeEnterCallback != null ) {
						beforeEnterCallback( newController  );
					}
					
					switch( newController.displayType ) {
					case SceneControllerBase.DisplayType.Main:
						// Main scenes are placed and entered at once, with no blackout.
						SetSceneFront( newController);
						
						HideHTTPConnectionModal();
					
						newController.Enter();
						break;
					case SceneControllerBase.DisplayType.Fullscreen:
					case SceneControllerBase.DisplayType.Battle:
					case SceneControllerBase.DisplayType.Title:
						// Other types wait for the blackout animation: modal hiding, the
						// background swap, placement and Enter happen in its completion callback,
						// while ClearCallbacks below runs as soon as BlackOut has been started.
						blackOutInLayer.BlackOut( delegate() {
							HideHTTPConnectionModal();
							
							mainBackgroundImageGO.SetActive(false);
							fullscreenBackgroundImageGO.SetActive(true);
							
							SetSceneFront( newController );
							
							newController.Enter();
						});
						break;
					}
					
					currentController.ClearCallbacks();
				});
			
			};
			
			// Starts the old scene's quit; the rest of the transition continues from
			// onQuitComplete.
			currentController.Quit();
		}

		/// <param name="newSceneName">シーン名（拡張子は除く）</param>
		public void LoadSceneAsync( string newSceneName, Action<SceneControllerBase> beforeEnterCallback) {
			// Convenience overloads pass null for the missing callbacks and always show the
			// loading modal.
			LoadSceneAsync( newSceneName, null, beforeEnterCallback, true);
		}	
		
		/// <param name="newSceneName">シーン名（拡張子は除く）</param>
		public void LoadSceneAsync( string newSceneName) {
			LoadSceneAsync( newSceneName, null, null, true);
		}	

		/// <param name="newSceneName">シーン名（拡張子は除く）</param>
		public void LoadBattleSceneAsync( string newSceneName, Action<SceneControllerBase> assetBundleLoadCallback, Action<SceneControllerBase> beforeEnterCallback ) {
			LoadSceneAsync( newSceneName, assetBundleLoadCallback, beforeEnterCallback, true);
			// Disabled right after the transition starts, overriding the enable at the top of
			// LoadSceneAsync; this also happens when the request was ignored.
			menuCamera.enabled = false;
		}
		
		/// <param name="newSceneName">シーン名（拡張子は除く）</param>
		public void LoadBattleSceneAsync( string newSceneName, Action<SceneControllerBase> beforeEnterCallback ) {
			LoadBattleSceneAsync( newSceneName, null, beforeEnterCallback);
		}		
		
		/// <param name="newSceneName">シーン名（拡張子は除く）</param>
		public void LoadBattleSceneAsync( string newSceneName ) {
			LoadBattleSceneAsync( newSceneName, null, null);
		}		

		/// <summary>
		/// 画面最前面のオーバーレイを開く。
		/// </summary>
		public void EnterOverlay() {
			mainOverlayGO.SetActive(true);
			mainOverlayGO.GetComponent<MainOverlayController>().Enter();
		}
		
		/// <summary>
		/// 画面最前面のオーバーレイを閉じる。<para />
		/// Powerの変動などを反映させたいときに使用する。
		/// </summary>
		public void QuitOverlay() {
			// The overlay object is activated first, here as in EnterOverlay, so its controller
			// runs on an active object.
			mainOverlayGO.SetActive(true);
			mainOverlayGO.GetComponent<MainOverlayController>().Quit();
		}

		/// <summary>
		/// オーバーレイにプレイヤーユニットのアイコンを表示させる。<para />
		/// プレイヤーのPartyが変更された時に使用する。
		/// </summary>
		public void SetPlayerUnitImageInOverlayAsync() {
			mainOverlayGO.GetComponent<MainOverlayController>().SetPlayerFaceIconAsync();
		}

		/// <summary>
		/// オーバーレイの「メインメニューボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickMainMenuButtonAction(Action action) {
			// Each setter fetches MainOverlayController with GetComponent on every call and
			// replaces the stored action; passing null clears it.
			mainOverlayGO.GetComponent<MainOverlayController>().onClickMainMenuButtonAction = action;
		}
		
		/// <summary>
		/// オーバーレイの「SCHOOLボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickSchoolMenuButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickSchoolMenuButtonAction = action;
		}

		/// <summary>
		/// オーバーレイの「UNITボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickUnitMenuButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickUnitMenuButtonAction = action;
		}
		
		/// <summary>
		/// オーバーレイの「STOREボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickShopMenuButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickShopMenuButtonAction = action;
		}

		/// <summary>
		/// オーバーレイの「GACHAボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickSummonMenuButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickSummonMenuButtonAction = action;
		}
		
		/// <summary>
		/// オーバーレイの「ITEMボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickItemMenuButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickItemMenuButtonAction = action;
		}
		
		/// <summary>
		/// オーバーレイの「HEROINEボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickHeroineMenuButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickHeroineMenuButtonAction = action;
		}

		/// <summary>
		/// オーバーレイの「SOLOボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickSoloButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickSoloButtonAction = action;
		}
		
		/// <summary>
		/// オーバーレイの「REDACボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickRaidButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickRaidButtonAction = action;
		}
		
		/// <summary>
		/// オーバーレイのPower部分が押されたときの動作を設定する。
		/// 得にダイアログが出ている時に使用
		/// </summary>
		public void SetOnClickPowerConfirmButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickPowerConfirmButtonAction = action;
		}
		
		/// <summary>
		/// オーバーレイのGainが押されたときの動作を設定する。
		/// 得にダイアログが出ている時に使用
		/// </summary>
		public void SetOnClickRaidWatchButtonAction(Action action) {
			// Unlike the other setters, this goes through a controller method rather than
			// assigning a field.
			mainOverlayGO.GetComponent<MainOverlayController>().SetOnClickRaidWatchButtonAction(action);
		}

		/// <summary>
		/// オーバーレイの「OTHERボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickOtherMenuButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickOtherMenuButtonAction = action;
		}		
		
		/// <summary>
		/// オーバーレイの「FORMATIONボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickFormationMenuButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickFormationButtonAction = action;
		}

		/// <summary>
		/// オーバーレイの「EQUIPMENTボタン」が押されたときの動作を設定する。
		/// </summary>
		public void SetOnClickEquipmentMenuButtonAction(Action action) {
			mainOverlayGO.GetComponent<MainOverlayController>().onClickEquipmentButtonAction = action;
		}

		/// <summary>
		/// オーバーレイの「GoingButton」を大きく表示させる。<para />
		/// ConcierngeでGoingButtonを大きくみせるために使用する。
		/// </summary>
		public void SwitchGoingButtonToLarge() {
			mainOverlayGO.GetComponent<MainOverlayController>().SwitchGoingButtonToLarge();
		}

		/// <summary>
		/// オーバーレイの「GoingButton」を の大きさに戻させる。<para />
		/// Conciernge以外のシーンに移るときに使用する。
		/// </summary>
		public void SwitchGoingButtonToNormal() {
			mainOverlayGO.GetComponent<MainOverlayController>().SwitchGoingButtonToNormal();
		}

		/// <summary>
		/// オーバーレイの「GoingButton」を初期化させる。<para />
		/// スワイプで画面を移動したときに使用する。
		/// </summary>
		public void InitGoingButton() {
			mainOverlayGO.GetComponent<MainOverlayController>().InitGoingButton();
		}

		/// <summary>
		/// オーバーレイの「Powerまたはユニット顔画像」を押した際の「PartyPopup」を初期化させる。<para />
		/// Partyの登録が完了直後に使用する。
		/// </summary>
		public void InitPartyButton() {
			mainOverlayGO.GetComponent<MainOverlayController>().InitPartyPopup();
		}


		/// <summary>
		/// Set in the Inspector; when left null, the show and hide calls below do nothing.
		/// </summary>
		[SerializeField]
		private TapEffect tapEffect = null;

		/// <summary>
		/// タップエフェクトを表示する
		/// </summary>
		public void EnableTapEffect()
		{
			if (tapEffect != null){
				tapEffect.Show();
			}
		}

		/// <summary>
		/// タップエフェクトを非表示にする
		/// </summary>
		public void DisableTapEffect()
		{
			if (tapEffect != null){
				tapEffect.Hide();
			}
		}

	}
}
