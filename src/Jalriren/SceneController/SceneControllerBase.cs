/*
 * Runs the life cycle of one screen: asset-bundle loading, an enter and quit transition, BGM
 * choice, app pause handling and the help window. The transition object is built on first use from
 * displayType. Enter and Quit hand off to it, and it calls back into the controller's
 * CallOnBefore*, *Local and CallOn*Complete methods in a fixed order around its animation. Child
 * objects such as the header and main panels are found by name on first access and cached. Bundles
 * named in loadAssetBundleNameList are loaded by LoadAssetBundlesAsync into
 * assetBundleNameToAssetMap, read through FindAsset and released by Dispose.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.VO;
using Jalriren.Sound;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalriren.UI;

namespace Jalriren.SceneController
{

	/// <summary>
	/// シーンコントローラーのベース
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class SceneControllerBase : MonoBehaviour
	{

		#region Public variables

		#region Enum

		/// <summary>
		/// 表示の種類
		/// </summary>
		public enum DisplayType
		{
			/// <summary>
			/// メイン画面
			/// </summary>
			Main,
			/// <summary>
			/// 全画面
			/// </summary>
			Fullscreen,
			/// <summary>
			/// 全画面(特別な背景を付ける必要があるシーンで使用する)
			/// </summary>
			Battle,
			/// <summary>
			/// 全画面で背景の処理とフェードを付ける。Title用
			/// </summary>
			Title,
		}

		#endregion

		#region Class

		/// <summary>
		/// デフォルトのシーン遷移処理クラス
		/// </summary>
		public class DefaultSceneTransition : SceneTransitionBase
		{
			/// <summary>
			/// Resting and off-screen positions. The header starts one header-width to the left and
			/// the main panel one panel-width to the right; for example, a header at x=0 that is
			/// 640 wide starts at x=-640.
			/// </summary>
			private Vector3 _headerInitialPosition;
			private Vector3 _headerQuitPosition;
			private Vector3 _mainInitialPosition;
			private Vector3 _mainQuitPosition;

			/// <summary>
			/// All three tweens are inserted at time 0 of one flow, so they run together. Playing
			/// that flow backwards reverses all of them for Quit.
			/// </summary>
			private GoTween _alphaEnterTween;
			private GoTween _headerEnterTween;
			private GoTween _mainEnterTween;

			/// <summary>
			/// Positions are read once, here, so the panels must be in their resting layout when
			/// the transition is first built; later layout changes are not picked up.
			/// </summary>
			public DefaultSceneTransition (SceneControllerBase controller) : base(controller)
			{
				var headerRectTransform = controller.headerGO.GetComponent<RectTransform>();
				var mainRectTransform = controller.mainGO.GetComponent<RectTransform>();

				_headerInitialPosition = headerRectTransform.localPosition;
				var width = headerRectTransform.rect.width;
				_headerQuitPosition = new Vector3(_headerInitialPosition.x - width, _headerInitialPosition.y, 0f);

				_mainInitialPosition = mainRectTransform.localPosition;
				var mainWidth = mainRectTransform.rect.width;
				_mainQuitPosition = new Vector3(_mainInitialPosition.x + mainWidth, _mainInitialPosition.y, 0f);

				// Alpha rises to 1 over duration (0.2 s by default). The init handler sets alpha
				// to 0 first, so the fade starts from transparent.
				_alphaEnterTween = Go.to(controller.rootCanvasGroup, duration, new GoTweenConfig().floatProp("alpha", 1f, false));
				_alphaEnterTween.setOnInitHandler(tween => {
					controller.rootCanvasGroup.alpha = 0f;
				});

				// Each position tween ends at the resting position, and its init handler moves the
				// panel off-screen before the first step.
				_headerEnterTween = headerRectTransform.localPositionTo(duration, _headerInitialPosition, false);
				_headerEnterTween.setOnInitHandler(tween => {
					headerRectTransform.localPosition = _headerQuitPosition;
				});

				_mainEnterTween = mainRectTransform.localPositionTo(duration, _mainInitialPosition, false);
				_mainEnterTween.setOnInitHandler(tween => {
					mainRectTransform.localPosition = _mainQuitPosition;
				});

				goTweenFlow.insert(0f, _alphaEnterTween);
				goTweenFlow.insert(0f, _headerEnterTween);
				goTweenFlow.insert(0f, _mainEnterTween);
			}

			/// <summary>
			/// With callbacks, OnComplete is attached so the enter-complete hooks fire. Without
			/// them, the handler is swapped for a no-op, so a handler left from an earlier call
			/// cannot run.
			/// </summary>
			public override void Enter (bool invokeCallbacks = true)
			{
				if (invokeCallbacks) {
					controller.CallOnBeforeEnter();
					SetOnCompleteHandler();
				} else {
					DisposeOnCompleteHandler();
				}

				// The flow is rewound to time 0 and the panels are put off-screen by hand before
				// playing, so a flow that already ran or was reversed still slides in from
				// outside.
				goTweenFlow.goTo(0f, true);

				RectTransform headerRectTransform = controller.headerGO.GetComponent<RectTransform>();
				headerRectTransform.localPosition = _headerQuitPosition;

				RectTransform mainRectTransform = controller.mainGO.GetComponent<RectTransform>();
				mainRectTransform.localPosition = _mainQuitPosition;

				goTweenFlow.playForward();
			}

			/// <summary>
			/// Plays the same flow in reverse: the panels slide back out and alpha falls to 0.
			/// OnComplete tells this apart from Enter through isReversed.
			/// </summary>
			public override void Quit (bool invokeCallbacks = true)
			{
				if (invokeCallbacks) {
					controller.CallOnBeforeQuit();
					SetOnCompleteHandler();
				} else {
					DisposeOnCompleteHandler();
				}

				goTweenFlow.playBackwards();
			}
		}

		/// <summary>
		/// BlackOutIn用のシーン遷移処理クラス
		/// </summary>
		public class BlackOutInTransition : SceneTransitionBase
		{
			/// <summary>
			/// Shared black fade layer from SceneLoader; this transition fades the whole screen
			/// instead of moving panels.
			/// </summary>
			private BlackOutInLayer _fadeLayer;

			public BlackOutInTransition (SceneControllerBase controller) : base(controller)
			{
				_fadeLayer = SceneLoader.Instance.blackOutInLayer;
			}

			/// <summary>
			/// The object is activated before the fade-in, so the screen is visible as the black
			/// lifts. The complete hooks run from the callback passed to BlackIn, and only when
			/// invokeCallbacks is true.
			/// </summary>
			public override void Enter (bool invokeCallbacks = true)
			{
				controller.gameObject.SetActive(true);

				if (invokeCallbacks) {
					controller.CallOnBeforeEnter();
				}

				_fadeLayer.BlackIn(() => {
					if (invokeCallbacks) {
						controller.OnEnterCompleteLocal();
						controller.CallOnEnterComplete();
					}
				});
			}

			/// <summary>
			/// The object is deactivated inside the BlackOut callback, while the screen is black,
			/// whether or not callbacks run. Here the local hook runs before the event, the reverse
			/// of the order in SceneTransitionBase.OnComplete.
			/// </summary>
			public override void Quit (bool invokeCallbacks = true)
			{
				if (invokeCallbacks) {
					controller.CallOnBeforeQuit();
				}

				_fadeLayer.BlackOut(() => {
					if (invokeCallbacks) {
						controller.OnQuitCompleteLocal();
						controller.CallOnQuitComplete();
					}

					controller.gameObject.SetActive(false);
				});
			}
		}

		/// <summary>
		/// シーン遷移処理のベースクラス
		/// </summary>
		public abstract class SceneTransitionBase
		{
			/// <summary>
			/// Each transition owns one flow tagged "System". Dispose destroys the flow and sets
			/// this field to null.
			/// </summary>
			private SceneControllerBase _controller;
			private GoTweenFlow _goTweenFlow;

			public SceneTransitionBase (SceneControllerBase controller)
			{
				_controller = controller;
				_goTweenFlow = new GoTweenFlow();
				_goTweenFlow.tag = "System";
			}

			/// <summary>
			/// トランジション時間
			/// </summary>
			/// <value>The duration.</value>
			public virtual float duration {
				// Subclasses may override this. DefaultSceneTransition reads it in its constructor
				// to build its tweens, so changing it later has no effect on an existing instance.
				get {
					return 0.2f;
				}
			}

			protected SceneControllerBase controller {
				get {
					return _controller;
				}
			}

			protected GoTweenFlow goTweenFlow {
				get {
					return _goTweenFlow;
				}
			}

			protected virtual void SetOnCompleteHandler ()
			{
				// Attached on each Enter or Quit that invokes callbacks, and detached again after
				// it fires once.
				goTweenFlow.setOnCompleteHandler(OnComplete);
			}

			protected virtual void OnComplete (AbstractGoTween tween)
			{
				// Forward means Enter just finished and reversed means Quit did. On enter the
				// local hook runs before the event; on quit the event is raised before the local
				// hook.
				if (!goTweenFlow.isReversed) {
					controller.OnEnterCompleteLocal();
					controller.CallOnEnterComplete();
				} else {
					controller.CallOnQuitComplete();
					controller.OnQuitCompleteLocal();
				}

				// Replaces itself with a no-op, so a later play, for example one with
				// invokeCallbacks false, does not fire these hooks again.
				DisposeOnCompleteHandler();
			}

			protected virtual void DisposeOnCompleteHandler ()
			{
				// Returns early once Dispose has cleared the flow.
				if (goTweenFlow == null) {
					return;
				}

				// The handler is cleared by setting an empty lambda rather than null.
				goTweenFlow.setOnCompleteHandler((tween) => { });
			}

			public abstract void Enter(bool invokeCallbacks = true);
			public abstract void Quit(bool invokeCallbacks = true);

			/// <summary>
			/// Dispose this instance.
			/// </summary>
			public void Dispose ()
			{
				// A second call does nothing, because the flow is set to null after it is
				// destroyed.
				if (_goTweenFlow != null) {
					_goTweenFlow.destroy();
					_goTweenFlow = null;
				}
			}
		}

		#endregion

		/// <summary>
		/// BGM名称：NONE
		/// </summary>
		public const string bgmNone = "bgm_none";
		
		/// <summary>
		/// BGM名称：継続
		/// </summary>
		public const string bgmContinued = "bgm_continued";

		#endregion

		#region Private variables

		/// <summary>
		/// Caches for the child objects that the getters below look up by name on first access.
		/// </summary>
		private GameObject _rootGO;
		private CanvasGroup _rootCanvasGroup;
		private GameObject _headerGO;
		private GameObject _returnButtonGO;
		private GameObject _mainGO;
		private GameObject _mainHeaderGO;
		private GameObject _mainContentGO;
		private Text _headerText;

		/// <summary>
		/// 戻るボタンのデフォルトコールバック
		/// </summary>
		protected Action onReturnButtonClickDefault;

		/// <summary>
		/// 戻るボタンのコールバック
		/// </summary>
		public Action onReturnButtonClick;

		/// <summary>
		/// Inspector toggle. When it is set, the next Update calls Quit once and then clears it.
		/// </summary>
		[SerializeField] protected bool quit;
		/// <summary>
		/// Built on the first read of transition and kept until DisposeTransition.
		/// </summary>
		private SceneTransitionBase _transition;

		#endregion

		/// <summary>
		/// AssetBundle名のリスト
		/// </summary>
		/// <remarks>
		/// ここに指定したAssetBundleがEnter前にロードされます。
		/// この変数はSceneControllerBase内で設定するようにしてください。
		/// インスペクターから設定するとバグの原因になります。
		/// </remarks>
		[HideInInspector]
		public List<string> loadAssetBundleNameList = new List<string>();

		/// <summary>
		/// AssetBundleに含まれるこのシーンで使用するアセット
		/// </summary>
		public Dictionary<string, UnityEngine.Object> assetBundleNameToAssetMap =
			new Dictionary<string, UnityEngine.Object>();

		/// <summary>
		/// Static, so it is shared by every controller. It holds the BGM whose load is pending, so
		/// that PlayBGM lets only the latest request start playing.
		/// </summary>
		private static string _loadingBGM;

		/// <summary>
		/// Optional hook that runs just before a newly loaded BGM starts.
		/// </summary>
		protected Action _onLoadBGM;

		/// <summary>
		/// The Clear* methods below set these to null, which drops every subscriber at once.
		/// </summary>
		public virtual event Action onBeforeEnter;
		public virtual event Action onBeforeQuit;
		public virtual event Action onEnterComplete;
		public virtual event Action onQuitComplete;

		/// <summary>
		/// onBeforeEnter
		/// </summary>
		public void ClearEventOnBeforeEnter ()
		{
			onBeforeEnter = null;
		}

		/// <summary>
		/// onBeforeQuit
		/// </summary>
		public void ClearEventOnBeforeQuit ()
		{
			onBeforeQuit = null;
		}

		/// <summary>
		/// onEnterComplete
		/// </summary>
		public void ClearEventOnEnterComplete ()
		{
			onEnterComplete = null;
		}

		/// <summary>
		/// onQuitComplete
		/// </summary>
		public void ClearEventOnQuitComplete ()
		{
			onQuitComplete = null;
		}

		/// <summary>
		/// onBeforeEnter処理
		/// </summary>
		protected void CallOnBeforeEnter ()
		{
			// In tutorial mode, touch is blocked from the start of entry; CallOnEnterComplete
			// lifts the block again.
			if (App.core.playerVO.is_tutorial) {
				TutorialManager.Instance.setNotTouchModal(true);
			}

			if (onBeforeEnter != null) {
				onBeforeEnter();
			}

			// Runs after the event handlers, so a black-out left on the shared layer is lifted on
			// every entry.
			if (SceneLoader.Instance.blackOutInLayer.IsBlackOut) {
				// ブラックアウト時はここで常にブラックインする。
				// ブラックアウトしたまま遷移する処理を付けた場合は要修正。
				SceneLoader.Instance.blackOutInLayer.BlackIn(null);
			}
		}

		/// <summary>
		/// onBeforeQuit処理
		/// </summary>
		protected void CallOnBeforeQuit ()
		{
			// In tutorial mode, the tutorial manager is disposed before the quit handlers run.
			if (App.core.playerVO.is_tutorial) {
				TutorialManager.Instance.Dispose();
			}

			if (onBeforeQuit != null) {
				onBeforeQuit();
			}

			// After the handlers run, the shared SceneLoader buttons are reset and every open
			// tooltip is closed.
			SceneLoader.Instance.InitGoingButton();
			SceneLoader.Instance.InitPartyButton();
			ToolTipManager.CloseAll();
		}

		/// <summary>
		/// OnEnterComplete処理のSubクラスオーバーライド
		/// </summary>
		protected virtual void OnEnterCompleteLocal ()
		{
		}

		/// <summary>
		/// onEnterComplete処理
		/// </summary>
		protected void CallOnEnterComplete ()
		{
			// Moves the tutorial on one step and re-enables touch, pairing with
			// setNotTouchModal(true) in CallOnBeforeEnter.
			if (App.core.playerVO.is_tutorial) {
				TutorialManager.Instance.execStep();
				TutorialManager.Instance.setNotTouchModal(false);
			}

			if (onEnterComplete != null) {
				onEnterComplete();
			}
		}

		/// <summary>
		/// OnQuitComplete処理のSubクラスオーバーライド
		/// </summary>
		protected virtual void OnQuitCompleteLocal ()
		{
		}

		/// <summary>
		/// onQuitComplete処理
		/// </summary>
		protected void CallOnQuitComplete ()
		{
			if (onQuitComplete != null) {
				onQuitComplete();
			}
		}

		/// <summary>
		/// 表示位置
		/// </summary>
		public virtual DisplayType displayType {
			get {
				// Subclasses override this. It is read once, when transition is first built.
				return DisplayType.Main;
			}
		}

		/// <summary>
		/// ROOT(自身).
		/// </summary>
		/// <value>The root GO.</value>
		protected GameObject rootGO {
			get {
				if (_rootGO == null) {
					// The root is this component's own GameObject.
					_rootGO = gameObject;
				}

				return _rootGO;
			}
		}

		/// <summary>
		/// 自身のCanvasGroup
		/// </summary>
		/// <value>The root canvas group.</value>
		/// <remarks>
		///   アニメーションさせたい場合にaddComponent<CanvasGroup>()だと効率が悪いので、このように変数化してください。
		/// </remarks>
		public CanvasGroup rootCanvasGroup {
			get {
				if (_rootCanvasGroup == null) {
					_rootCanvasGroup = rootGO.GetComponent<CanvasGroup>();
				}

				return _rootCanvasGroup;
			}
		}

		/// <summary>
		/// ヘッダーGameObject
		/// </summary>
		/// <value>The header GO.</value>
		protected GameObject headerGO {
			get {
				if (_headerGO == null) {
					// FindDeep searches by name. If no child is named "Header", the field stays
					// null and the search runs again on every access.
					_headerGO = rootGO.FindDeep("Header");
				}

				return _headerGO;
			}
		}

		/// <summary>
		/// ヘッダーの戻るボタンGameObject
		/// </summary>
		/// <value>The return button GO.</value>
		protected GameObject returnButtonGO {
			get {
				if (_returnButtonGO == null) {
					_returnButtonGO = rootGO.FindDeep("ReturnButton");
				}

				return _returnButtonGO;
			}
		}

		/// <summary>
		/// メインGameObject
		/// </summary>
		protected GameObject mainGO {
			get {
				if (_mainGO == null) {
					_mainGO = rootGO.FindDeep("Main");
				}

				return _mainGO;
			}
		}

		/// <summary>
		/// メインのヘッダーGameObject
		/// </summary>
		/// <value>The main header GO.</value>
		protected GameObject mainHeaderGO {
			get {
				if (_mainHeaderGO == null) {
					_mainHeaderGO = rootGO.FindDeep("MainHeader");
				}

				return _mainHeaderGO;
			}
		}

		/// <summary>
		/// メインコンテンツGameObject
		/// </summary>
		/// <value>The content GO.</value>
		protected GameObject mainContentGO {
			get {
				if (_mainContentGO == null) {
					_mainContentGO = rootGO.FindDeep("MainContent");
				}

				return _mainContentGO;
			}
		}

		/// <summary>
		/// ヘッダーテキスト
		/// </summary>
		/// <value>The header text.</value>
		protected Text headerText {
			get {
				if (_headerText == null) {
					// Expects a child named "HeaderText" that has a Text component, because
					// GetComponent is called directly on the search result.
					_headerText = rootGO.FindDeep("HeaderText").GetComponent<Text>();
				}

				return _headerText;
			}
		}

		/// <summary>
		/// The name of the scene.
		/// </summary>
		/// <value>The name of the scene.</value>
		public virtual string sceneName {
			get {
				// Subclasses override this. Awake renames the GameObject to it, OpenSceneHelp uses
				// it as the lookup key, and Update hides the return button for "UnitList".
				return "SceneName";
			}
		}

		/// <summary>
		/// Bgm名
		/// </summary>
		public virtual string bgmName {
			get {
				// Enter passes this to PlayBGM. Returning bgmNone fades out the current music, and
				// bgmContinued leaves it playing.
				return "home";
			}
			protected set { bgmName = value; }
		}

		/// <summary>
		/// 遷移の種類
		/// TransitionBaseのサブクラスを返してください。
		/// </summary>
		/// <value>The transition.</value>
		protected virtual SceneTransitionBase transition {
			get {
				if (_transition == null) {
					// Fullscreen and Title use the black fade, and Main uses the sliding tweens.
					switch (displayType) {
						case DisplayType.Fullscreen:
						case DisplayType.Title:
							_transition = new BlackOutInTransition(this);
							break;
						case DisplayType.Main:
							_transition = new DefaultSceneTransition(this);
							break;
					}
				}

				return _transition;
			}
		}

		/// <summary>
		/// ヘルプの説明テキスト
		/// </summary>
		/// <remarks>
		/// 空だと無視されます。
		/// </remarks>
		/// <value>The explain text.</value>
		public virtual string explainText {
			get {
				return string.Empty;
			}
		}

		/// <summary>
		/// トランジション普通前に消すのかどうか
		/// </summary>
		/// <value><c>true</c> if is transition cache; otherwise, <c>false</c>.</value>
		public virtual bool isTransitionCache {
			get {
				return true;
			}
		}

		/// <summary>
		/// 読み込んでいるAセットの中からassetBundleNameをキーにT型のアセットを取得して返す
		/// </summary>
		/// <returns>The asset.</returns>
		/// <param name="a_name">アセット名</param>
		public T FindAsset<T> (string a_name) where T : UnityEngine.Object
		{
			UnityEngine.Object ret;
			// TryGetValue leaves ret null for a missing key, and the as cast also gives null for
			// an asset of another type. For example, a Texture2D stored under "x" makes
			// FindAsset<GameObject>("x") return null.
			this.assetBundleNameToAssetMap.TryGetValue(a_name, out ret);
			return ret != null ? ret as T : null;
		}

		/// <summary>
		/// 必要なAssetBundleを非同期で読み込む
		/// </summary>
		/// <returns>The asset bundles async.</returns>
		public IEnumerator LoadAssetBundlesAsync ()
		{
			// The loading modal stays up for the whole load and is hidden only after the last
			// group finishes.
			SceneLoader.Instance.ShowHTTPConnectionModal("ロード中", true);

			// Duplicates are removed first, so a bundle named twice is loaded once; for example,
			// ["a","b","a"] becomes ["a","b"]. The list is replaced, so Dispose later unloads each
			// name once.
			loadAssetBundleNameList = loadAssetBundleNameList.Distinct().ToList();

			// AssetDownloader splits the names into groups, and each group is awaited in turn, so
			// the groups load one after another into the shared map.
			var assetNames = AssetDownloader.DivideAssetNameList(loadAssetBundleNameList);
			foreach (var list in assetNames)
			{
				yield return AssetDownloader.LoadAssetBundlesAsyncInternal(list, assetBundleNameToAssetMap);
			}
			SceneLoader.Instance.HideHTTPConnectionModal();
		}

		/**
         * Unityビルトインメソッド
         */

		protected virtual void Awake ()
		{
			EventSystem eventSystem = FindObjectOfType<EventSystem>();
			Canvas canvas = FindObjectOfType<Canvas>();
			// The drag threshold scales with the canvas: at scaleFactor 1.5 it is (int)(10 × 1.5)
			// = 15 pixels. It uses the EventSystem and the Canvas returned by FindObjectOfType.
			eventSystem.pixelDragThreshold = (int)(10f * canvas.scaleFactor);

			// Renames the GameObject to sceneName.
			gameObject.name = sceneName;
		}

		protected virtual void OnEnable ()
		{
		}

		protected virtual void Start ()
		{
			// One listener is added, and it reads the callbacks at click time. So assigning
			// onReturnButtonClick later still takes effect, and it wins over the default.
			if (returnButtonGO != null) {
				returnButtonGO.GetComponent<Button>().onClick.AddListener(() => {
					if (onReturnButtonClick != null) {
						onReturnButtonClick();
					} else if (onReturnButtonClickDefault != null) {
						onReturnButtonClickDefault();	
					}
				});
			}
		}

		protected virtual void Update ()
		{
			// The flag is cleared after the call, so setting it once produces a single Quit.
			if (quit) {
				this.Quit();
				this.quit = false;
			}

			if (returnButtonGO != null) {
				// Checked every frame: the button shows only while at least one callback is set,
				// and it is always hidden on the "UnitList" scene.
				returnButtonGO.SetActive((onReturnButtonClick != null || onReturnButtonClickDefault != null) && sceneName != "UnitList");
			}
		}

		protected virtual void OnDisable ()
		{
		}

		/// <summary>
		/// シーンに入る。
		/// </summary>
		public virtual void Enter ()
		{
			// The transition starts before the BGM. PlayBGM may wait on an async load, so the
			// music can begin after the animation.
			transition.Enter();
			PlayBGM(bgmName);
		}

		/// <summary>
		/// シーンを抜ける。
		/// </summary>
		public virtual void Quit ()
		{
			transition.Quit();
		}

		/// <summary>
		/// アプリケーションがバックグラウンド、フォアグラウンドになったときに呼ばれる
		/// </summary>
		/// <param name="pauseStatus">バックグラウンドに移るときにtrue、戻るときにfalse</param>
		protected virtual void OnApplicationPause (bool pauseStatus)
		{
			_OnApplicationPause(pauseStatus);
		}

		/// <summary>
		/// This overload lets a caller pass a callback; the callback is handed to
		/// fayeProxy.ResumeState when the app resumes.
		/// </summary>
		protected virtual void OnApplicationPause (bool pauseStatus, Action ResumeCallback)
		{
			_OnApplicationPause(pauseStatus, ResumeCallback);
		}

		private void _OnApplicationPause (bool pauseStatus, Action ResumeCallback = null)
		{
			UnityEngine.Debug.logger.Log("[SceneControllerBase.OnApplicationPause] called");

			// On pause, time is frozen and sound and the faye subscription are paused. On resume,
			// each is restored in the same order, and then player data is polled when a player is
			// logged in.
			if (pauseStatus)
			{ // 終了時
				UnityEngine.Debug.logger.Log("applicationWillResignActive or onPause");

				// Timeのスケールを0にして一時停止
				Time.timeScale = 0f;

				// BGM、SEの再生を一時停止
				SoundManager.Instance.bgmPlayer.PauseAll();
				SoundManager.Instance.sePlayer.PauseAll();

				// fayeの購読を一時停止する
				App.proxy.fayeProxy.SuspendState();
			}
			else
			{ // 再開時
				UnityEngine.Debug.logger.Log("applicationDidBecomeActive or onResume");

				// Timeのスケールを1に戻してゲームを動かす
				Time.timeScale = 1f;

				// BGM、SEの再生を再開する
				SoundManager.Instance.bgmPlayer.UnPauseAll();
				SoundManager.Instance.sePlayer.UnPauseAll();

				// fayeの購読再開時のコールバックで復帰時に必要な処理を行う
				App.proxy.fayeProxy.ResumeState(ResumeCallback);

				if( App.core.playerVO.id != 0 ) {
					// ログインが完了してプレイヤーデータがある時だけ処理する
					App.proxy.playerProxy.Polling(()=>{
					}, false);
				}
			}
		}

		private void PlayBGM (string bgm)
		{
			// A null or empty name is logged and ignored, and the current music keeps playing.
			if (string.IsNullOrEmpty(bgm)) {
				Debug.logger.LogError ("Error", "[SceneControllerBase.PlayBGM] bgmName == null");
				return;
			}

			// bgmNone fades all music out over 0.2 s. bgmContinued, or a name that is already
			// playing, leaves the music unchanged.
			if (bgm == bgmNone) {
				SoundManager.Instance.bgmPlayer.FadeOutAll (0.2f);
				return;
			}

			if (bgm == bgmContinued) {
				return;
			}

			BGMPlayer player = SoundManager.Instance.bgmPlayer;
			if (player.IsPlaying (bgm)) {
				return;
			}

			// Only names listed in BGMName.names are loaded; any other name is logged and stops
			// the music.
			if (BGMName.names.Contains (bgm)) {
				// A new request made while a load is pending overwrites _loadingBGM. The warning
				// logs the name being replaced.
				if (!string.IsNullOrEmpty (_loadingBGM)) {
					Debug.logger.LogWarning ("Warning", "conflict SoundManager.LoadBGM bgmName:" + _loadingBGM);
				}
				_loadingBGM = bgm;

				SoundManager.Instance.LoadBGM (bgm, (soundPlayer) => {
					// Only the latest request plays. If A is requested and then B before A
					// finishes loading, A's callback sees _loadingBGM == B and skips playing.
					if(_loadingBGM != null && bgm == _loadingBGM){
						if (_onLoadBGM != null) {
							_onLoadBGM();
						}
						//前の曲をstopさせる
						SoundManager.Instance.StopBGM ();
						//今までのplayer.Stopだけだとループしてた曲がとまらなかった
						soundPlayer.Play (bgm);
					}
					// Cleared in every callback, whether or not it played, so the next PlayBGM
					// call logs no conflict.
					_loadingBGM = null;
				});
			} else {
				Debug.logger.LogError ("Error", "[SceneControllerBase.PlayBGM] not found bgmName:" + bgmName);
				SoundManager.Instance.StopBGM ();
			}
		}

		/// <summary>
		/// シーンヘルプを開く
		/// </summary>
		/// 
		/// <description>
		/// 既にAssetBundleにシーンヘルプがロードされていることを前提としているため、<see cref="LoadAssetBundlesAsync"/>に
		/// 予めシーンヘルプのAssetBundleが登録されている状態で呼ぶ必要があります。
		/// </description>
		public virtual void OpenSceneHelp()
		{		
			SceneHelpMasterVO sceneHelpVO;
			// The help entry is looked up by sceneName, and its prefab is taken from this scene's
			// loaded assets by asset_bundle_path. A miss at either step only logs an error.
			if (App.core.sceneHelpMasterDict.TryGetValue (this.sceneName, out sceneHelpVO)) {
				UnityEngine.GameObject helpPrefab = this.FindAsset<UnityEngine.GameObject> (sceneHelpVO.asset_bundle_path);
				if (helpPrefab != null) {
					SceneHelpWindow sceneHelpWindow = 
						UnityEngine.GameObject.Instantiate (helpPrefab).GetComponent <SceneHelpWindow> ();

					// Text under the window gets the shared help font from SceneLoader before the
					// window opens.
					sceneHelpWindow.gameObject.GetComponentsInChildren<Text>().ForEach(text => 
					{
						text.font = SceneLoader.Instance.sceneHelpFont;
					});

					WindowManager.OpenWithModal (sceneHelpWindow, true);
				} else {
					UnityEngine.Debug.LogError (sceneHelpVO.asset_bundle_path + " is not loaded.");
				}
			} else {
				UnityEngine.Debug.LogError ("SceneHelpMasterVO is not found. key:" + this.sceneName);
			}
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public virtual void Dispose ()
		{
			// Unloads each listed bundle, then empties both the list and the asset map, so
			// FindAsset returns null afterwards.
			foreach (string assetBundleName in loadAssetBundleNameList) {
				AssetBundleManager.UnloadAssetBundle(assetBundleName);
			}

			loadAssetBundleNameList.Clear();
			assetBundleNameToAssetMap.Clear();
		}

		/// <summary>
		/// シーントランジションを破棄する
		/// </summary>
		public void DisposeTransition ()
		{
			if (_transition != null) {
				// Destroys the transition's flow; the next read of transition builds a fresh one
				// from displayType.
				_transition.Dispose();
				_transition = null;
			}
		}

		//ゲーム内戦闘のため、これだけは細かくイベント分岐可能なようにします。
		public void ClearCallbacks ()
		{
			// onQuitComplete is replaced by an empty action, which drops every subscriber.
			// Clearing onReturnButtonClick lets the default return action apply again.
			onReturnButtonClick = null;
			onQuitComplete = () => {
			};
		}
	}
}
