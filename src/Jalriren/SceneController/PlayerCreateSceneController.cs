/*
 * Drives the player creation screen, where the user picks a hair style, a hair color, a job and a
 * name while the previews follow each choice. Toggle listeners, registered before the scene is
 * entered, call the change handlers. These build an appearance code such as "203" and refresh the
 * face scene, the standing chip and the job toggle chips. Face scenes load asynchronously through
 * the operations dictionary, which Update polls every frame. The confirm window calls
 * OnClickDecide, which logs in, creates the player, polls until creation is confirmed and then
 * calls UuidLoginStart with the server set by SetAccessServer. Separately, Update starts the
 * opening story once the proxy is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.SwfMovieClip;
using Jalriren.UI;
using Jalriren.VO;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class PlayerCreateSceneController : SceneControllerBase
	{
		/// <summary>
		/// 生成したプレイヤー作成確認ウィンドウのインスタンス
		/// </summary>
		private PlayerCreateConfirmWindow _windowInsctance;

		/// <summary>
		/// プレイヤー作成確認ウィンドウのプレハブ
        /// </summary>
		[SerializeField]
		private GameObject _playerCreateWindowPrefab;

		/// <summary>
		/// カラー選択画面(305)
		/// </summary>
		[SerializeField]
		private GameObject _colorSelectGO;

		/// <summary>
		/// 職業選択画面(315)
		/// </summary>
		[SerializeField]
		private GameObject _jobInfoGO;

		/// <summary>
		/// 職業説明画面(315)
		/// </summary>
		[SerializeField]
		private GameObject[] _jobDescriptionGOs;

		/// <summary>
		/// 職業名テキスト
		/// </summary>
		[SerializeField]
		private Text _jobNameText;

		/// <summary>
		/// 職業アイコン
		/// </summary>
		[SerializeField]
		private JobKindIcon _jobKindIcon;

		/// <summary>
		/// スクロール場所
		/// </summary>
		[SerializeField]
		private RectTransform _scrollRT;

		/// <summary>
		/// 名前入力フィールド
		/// </summary>
		[SerializeField]
		private InputField _inputField;

		/// <summary>
		/// 顔シーンイメージ
		/// </summary>
		[SerializeField]
		private Image _faceSceneImage;

		/// <summary>
		/// 立ち絵(アニメーション)
		/// </summary>
		[SerializeField]
		private HeroineMovieClip _heroineMovieClip;

		/// <summary>
		/// 立ち絵背景イメージ
		/// </summary>
		[SerializeField]
		private Image _chipAreaImage;

		/// <summary>
		/// 職業トグルグループ
		/// </summary>
		[SerializeField]
		private ToggleGroup _jobTogglesGroup;
		/// <summary>
		/// Filled in Awake from the group's child Toggles in hierarchy order; position plus one
		/// becomes the job number passed to OnJobChange.
		/// </summary>
		private Toggle[] _jobToggles;

		/// <summary>
		/// 髪型トグルグループ
		/// </summary>
		[SerializeField]
		private ToggleGroup _hairStyleTogglesGroup;
		/// <summary>
		/// Filled in Awake; position plus one becomes the hair style number passed to
		/// OnHairStyleChange.
		/// </summary>
		private Toggle[] _hairStyleToggles;

		/// <summary>
		/// 髪色トグルグループ
		/// </summary>
		[SerializeField]
		private ToggleGroup _hairColorTogglesGroup;
		/// <summary>
		/// Filled in Awake; position plus one becomes the hair color number passed to
		/// OnHairColorChange.
		/// </summary>
		private Toggle[] _hairColorToggles;

		/// <summary>
		/// Indexed by job number minus one, so job 1 maps to the first name; shown in _jobNameText
		/// and passed to the confirm window.
		/// </summary>
		private static string[] JOB_NAME = new string[] { "武士", "槍術師", "傾奇者", "弓術師", "まじない師", "巫女" };

		/// <summary>
		/// 髪色(1,2,3)
		/// </summary>
		private int _currentHairColorIndex = 1;

		/// <summary>
		/// 髪型(1,2,3)
		/// </summary>
		private int _currentHairStyleIndex = 1;

		/// <summary>
		/// 職業(1,2,...6)
		/// </summary>
		private int _currentJob = 1;

		/// <summary>
		/// オープニングエピソードロード用のAssetBundleDownloadSceneControllerを
		/// 生成するタイミングを計るためのフラグ
		/// </summary>
		private bool _initialized = false;

		/// <summary>
		/// アセットバンドルのロードオペレーション
		/// </summary>
		private Dictionary<string, AssetBundleLoadAssetOperation> operations = new Dictionary<string, AssetBundleLoadAssetOperation>();

		/// <summary>
		/// 読み込んだ顔シーンスプライト
		/// </summary>
		private Dictionary<string, Sprite> faceScenes = new Dictionary<string, Sprite>();

		/// <summary>
		/// 現在読み込まれている顔シーンのパス
		/// </summary>
		private string _currentFaceScenePath;

		/// <summary>
		/// シーン名
		/// </summary>
		override public string sceneName { get { return "PlayerCreate"; } }

		/// <summary>
		/// 画面タイプ
		/// </summary>
		override public DisplayType displayType { get { return DisplayType.Fullscreen; } }

		/// <summary>
		/// BGM名
		/// BGMを途切れさせたくないとき以外はこの領域を使うこと
		/// </summary>
		override public string bgmName { get { return bgmNone; } }

		/// <summary>
		/// ログイン用アクセスサーバーを指定する
		/// </summary>
		public void SetAccessServer(string accessServer)
		{
			// Passed to UuidLoginStart after OnClickDecide confirms creation; it stays null until
			// this is called.
			_accessServer = accessServer;
		}
		private string _accessServer;

		/// <summary>
		/// Awake
		/// </summary>
		override protected void Awake()
		{
			base.Awake();

			// Cached here because RegisterOnToggleChangeEvent, SetFaceIcons and SetJobToggleChips
			// iterate these arrays.
			_jobToggles = _jobTogglesGroup.GetComponentsInChildren<Toggle>();
			_hairStyleToggles = _hairStyleTogglesGroup.GetComponentsInChildren<Toggle>();
			_hairColorToggles = _hairColorTogglesGroup.GetComponentsInChildren<Toggle>();

			// Runs before the scene is shown and sets up the preview for appearance code "101",
			// which is style 1 with color 1 and matches the field defaults.
			onBeforeEnter += () => {
				RegisterOnToggleChangeEvent();
				SetFaceIcons();
				SetFaceScene("101");
				SetCharChip("101");
				SetJobToggleChips("101");
			};
		}

		/// <summary>
		/// Update
		/// </summary>
		override protected void Update()
		{
			// Polling runs every frame, even after initialization, so face scene downloads started
			// by SetFaceScene are finished here.
			UpdateDownloadOperations();

			// _initialized never goes back to false, so the opening story load below is triggered
			// at most once per instance.
			if (_initialized)
			{
				return;
			}

			// マスタをダウンロード、ログインが完了するまではオープニングをロードしない
			// オープニングロードの直後でAssetBundleをDLするとSceneNumberが意図せずConnection = 1になるのを防ぐ
			_initialized = App.Instance.fayeProxyCreated;

			if (_initialized)
			{
				int storyCode = TutorialManager.OPENING_STORY_CODE;
				// Loads the opening tutorial story. Its callback loads the AssetBundleDownload
				// scene with one lambda that builds its bundle name list and one that calls
				// Init(false, false).
				PlayTutorialStorySceneController.Load(
					storyCode,
					() => {
						SceneLoader.Instance.LoadSceneAsync(
							"AssetBundleDownload", 
							c => (c as AssetBundleDownloadSceneController).BuildLoadAssetBundleNameList(), 
							c => (c as AssetBundleDownloadSceneController).Init(false, false), 
							true
						);
					}
				);
			}
		}

		/// <summary>
		/// UpdateDownloadOperations
		/// </summary>
		private void UpdateDownloadOperations()
		{
			// Keys are copied first because entries are removed inside the loop, and removing from
			// a Dictionary while enumerating it throws InvalidOperationException.
			List<string> operationKeys = new List<string>(operations.Keys);

			foreach (var messageKey in operationKeys)
			{
				var key = messageKey;
				AssetBundleLoadAssetOperation operation = operations[messageKey];

				// A failed load is only logged and dropped, so a later SetFaceScene for the same
				// path starts a new load.
				if (operation.IsError())
				{
					Debug.logger.LogError("Error", "Loading error path:" + key);

					operations.Remove(key);
				}
				else if (operation.IsDone())
				{
					GameObject o = operation.GetAsset() as GameObject;
					// The loaded prefab is not instantiated; only the sprite on its child named
					// "Image" is cached before the bundle is unloaded.
					faceScenes[key] = o.FindDeep("Image", false).GetComponent<Image>().sprite;

					operations.Remove(key);

					AssetBundleManager.UnloadAssetBundle(key);

					// The sprite is shown only if this path is still the latest one requested; a
					// download for an earlier choice just fills the cache.
					if (key == _currentFaceScenePath)
					{
						// 現在選択しているキャラだったら
						_faceSceneImage.sprite = faceScenes[key];
						_faceSceneImage.color = Color.white;
					}
				}
			}
		}

		/// <summary>
		/// 決定ボタンを押した時
		/// </summary>
		public void OnClickDecide()
		{
			// Login runs first, and creation is sent from its callback. Hair style is sent scaled
			// by 100 (style 2 becomes 200), hair color is sent unchanged, and the
			// InputTransferCode singleton supplies the code and password.
			App.proxy.gameProxy.Login(() => {
				App.proxy.playerProxy.Create(
					_inputField.text,
					null,
					_currentJob,
					_currentHairStyleIndex * 100,
					_currentHairColorIndex,
					SavableSingleton<InputTransferCode>.Instance.code,
					SavableSingleton<InputTransferCode>.Instance.password,
					(result) => {
						if (_windowInsctance != null) {
							// The confirm window's buttons stay disabled while creation is being
							// confirmed.
							_windowInsctance.DisableButtons();
						}
						// Each subscription waits 2 seconds and then calls CheckPlayerCreated. A
						// false result surfaces as OnError, so Retry(10) resubscribes and waits
						// again, and the Catch below takes over once the retries run out.
						PlayerCreatedObservable().DelaySubscription(TimeSpan.FromSeconds(2)).Retry(10).Catch<bool, Exception>(
							ex => {
								Debug.logger.LogWarning("Warning", "Finally");

								// ログインの再試行回数リミットを超えている場合はタイトル画面にもどす
								// PlayerCreatedObservableのgameProxy.Loginが成功していない場合、PlayerCreatedObservableは終わらない
								SavableSingleton<LoginID>.Instance.uuid = string.Empty;
								// Clearing and saving the UUID drops the stored login before the
								// title screen is loaded.
								SavableSingleton<LoginID>.Instance.Save();

								if (_windowInsctance != null) {
									_windowInsctance.Close();
									_windowInsctance = null;
								}

								// The modal's close action loads the title scene through
								// TapStartSceneController.Load.
								WindowManager.OpenWithModal(
									ConfirmWindow.Build(
										"プレイヤー作成失敗",
										"プレイヤー作成に失敗しました。\nタイトル画面に戻ります。",
										() => {
											TapStartSceneController.Load();
										},
										"閉じる"
									),
									true);

								// Exceptionを握りつぶして終了する
								return Observable.Empty<bool>();
							}
						).Subscribe(isFinished => {

							// Runs only on OnNext, that is, once CheckPlayerCreated has reported
							// true.
							if (_windowInsctance != null) {
								_windowInsctance.AnimationClose();
								_windowInsctance = null;
							}

							App.Instance.UuidLoginStart(_accessServer, null);
						});
					},
					null
				);
			});
		}

		/// <summary>
		/// gameProxy.Loginを行った後のデータを調べるようにする 
		/// </summary>
		/// <returns>The created observable.</returns>
		private IObservable<bool> PlayerCreatedObservable()
		{
			// Cold observable: nothing is checked until subscription, and each subscription, every
			// retry included, issues a new CheckPlayerCreated call. It emits true on success
			// without calling OnCompleted, and a false result becomes an error carrying an empty
			// Exception.
			IObservable<bool> observable = Observable.Create<bool>(
				(IObserver<bool> observer) => {
					// ゲームデータを全部調べる
					App.proxy.playerProxy.CheckPlayerCreated(
						(bool isFinished) => {
							Debug.logger.Log(isFinished);
							if (isFinished)
							{
								observer.OnNext(isFinished);
							}
							else
							{
								observer.OnError(new Exception());
							}
						});
					// An empty disposable is returned, so unsubscribing does not cancel a pending
					// CheckPlayerCreated callback.
					return Disposable.Empty;
				}
			);
			return observable;
		}

		/// <summary>
		/// トグルグループのトグルのisOnの変更を監視してイベント発火するイベントを登録する
		/// </summary>
		private void RegisterOnToggleChangeEvent()
		{
			// Indexes start at 1 to match the _current fields and the digits of the appearance
			// codes.
			int i = 1;
			foreach (Toggle toggle in _hairStyleToggles)
			{
				// The counter is copied so each listener keeps its own index; a lambda capturing i
				// itself would see its final value.
				int tmpI = i;

				toggle.onValueChanged.AddListener(
					(isOn) => {
						// Only the toggle turning on reacts; the one switched off in the same
						// group fires with false and is ignored.
						if (isOn)
						{
							OnHairStyleChange(tmpI);
						}
					}
				);
				i++;
			}

			i = 1;
			foreach (Toggle toggle in _hairColorToggles)
			{
				int tmpI = i;
				toggle.onValueChanged.AddListener(
					(isOn) => {
						if (isOn)
						{
							OnHairColorChange(tmpI);
						}
					}
				);
				i++;
			}

			i = 1;
			foreach (Toggle toggle in _jobToggles)
			{
				int tmpI = i;

				toggle.onValueChanged.AddListener(
					(isOn) => {
						if (isOn)
						{
							OnJobChange(tmpI);
						}
					}
				);
				i++;
			}
		}

		/// <summary>
		/// ヘアスタイル変更時の処理
		/// </summary>
		/// <param name="index"></param>
		private void OnHairStyleChange(int index)
		{
			// Re-selecting the current style returns early, so the previews are not reloaded.
			if (_currentHairStyleIndex == index)
			{
				return;
			}

			_currentHairStyleIndex = index;
			// The code is style, then "0", then color, so style 2 with color 3 gives "203".
			SetFaceScene(index +"0"+ _currentHairColorIndex);
			SetCharChip(index + "0" + _currentHairColorIndex);
			SetJobToggleChips(index + "0" + _currentHairColorIndex);

		}

		/// <summary>
		/// ヘアカラー変更時の処理
		/// </summary>
		/// <param name="index"></param>
		private void OnHairColorChange(int index)
		{
			if (_currentHairColorIndex == index)
			{
				return;
			}

			_currentHairColorIndex = index;
			SetFaceScene(_currentHairStyleIndex +"0"+ index);
			SetCharChip(_currentHairStyleIndex + "0" + index);
			SetJobToggleChips(_currentHairStyleIndex + "0" + index);
			// Face icons show every style in the current color, so only a color change refreshes
			// them.
			SetFaceIcons();
		}

		/// <summary>
		/// 職業変更時の処理
		/// </summary>
		/// <param name="index"></param>
		private void OnJobChange(int index)
		{
			// There is no same-value check, because CharSelectToJobSelect and
			// NameInputToCharSelect call this with the current job to repaint the preview.
			_currentJob = index;

			// Exactly one description stays active, the one at index job minus one; the loop walks
			// six entries of _jobDescriptionGOs.
			for (int i = 0; i < 6; i++)
			{
				if (_currentJob - 1 != i)
				{
					_jobDescriptionGOs[i].SetActive(false);
				}
				else
				{
					_jobDescriptionGOs[i].SetActive(true);
				}
			}

			_jobNameText.text = JOB_NAME[_currentJob - 1];
			// The background color is looked up by the job number itself, and the chip switches to
			// that job's win animation; job 3, for example, plays "win_f_3".
			_chipAreaImage.color = UIConstValues.COLOR_JOB[index];
			_heroineMovieClip.GotoAndPlay("win_f_" + index);
			_jobKindIcon.SetJobKindIconFromJobKind(index);
		}

		/// <summary>
		/// 顔アイコンをロード
		/// </summary>
		private void SetFaceIcons()
		{
			int i = 1;
			foreach (Toggle toggle in _hairStyleToggles)
			{
				// Picks the icon for style i in the current color; style 2 with color 1 gives code
				// "201". Textures come from assetBundleNameToAssetMap, and
				// BuildLoadAsseBundleNameList adds these face icon names to the load list.
				string code = FaceIconPath(i + "0" + _currentHairColorIndex);
				toggle.FindDeep("IconImage", false).GetComponent<RawImage>().texture = assetBundleNameToAssetMap[code] as Texture2D;
				i++;
			}
		}

		/// <summary>
		/// 顔シーンをロード
		/// 1度動的にロードしたらDictionary<string, Sprite> faceScenesにキャッシュする。
		/// </summary>
		/// <param name="code"></param>
		private void SetFaceScene(String code)
		{
			// The path is recorded before any branch so UpdateDownloadOperations knows which
			// finished download to display.
			string path = FaceScenePath(code);
			_currentFaceScenePath = path;

			// 既に持ってるか調べる
			if (faceScenes.Keys.Contains(path))
			{
				_faceSceneImage.sprite = faceScenes[path];
				_faceSceneImage.color = Color.white;
				return;
			}

			// 既にダウンロード操作中なら、なにもしない
			// Updateでダウンロード完了を待機する
			if (operations.Keys.Contains(path))
			{
				// The pending operation is checked at once, so a load that finished since the last
				// Update is shown now.
				AssetBundleLoadAssetOperation operation = operations[path];

				if (operation.IsError())
				{
					Debug.logger.LogError("Error", "Loading Error path:" + path);
					operations.Remove(path);
				}
				else if (operation.IsDone())
				{
					GameObject o = operation.GetAsset() as GameObject;
					faceScenes[path] = o.FindDeep("Image", false).GetComponent<Image>().sprite;

					AssetBundleManager.UnloadAssetBundle(path);
					operations.Remove(path);

					_faceSceneImage.sprite = faceScenes[path];
					_faceSceneImage.color = Color.white;
				}
			}
			else
			{
				// 持ってないパスを表示する場合は
				_faceSceneImage.sprite = null;
				// The image is cleared and made transparent until the download completes here or
				// in UpdateDownloadOperations.
				_faceSceneImage.color = Color.clear;
				VO.AssetBundleVO assetBundleVO = null;
				// Without a matching VO nothing is queued, and the face scene stays blank for this
				// code.
				bool found = AssetBundleManager.FindVO(path, out assetBundleVO);
				if (found)
				{
					operations[path] = AssetBundleManager.LoadAssetAsync(assetBundleVO);
				}
				else
				{
					Debug.logger.LogError("SetFaceScene", "assetBundleVO == null, path:" + path);
				}
			}
		}

		/// <summary>
		/// 立ち絵をロード
		/// </summary>
		/// <param name="code"></param>
		/// <param name="jobKind"></param>
		private void SetCharChip(String code, int jobKind = 0)
		{
			// Char chips are fetched through FindAsset with no async operation, unlike face
			// scenes; their names are on the list built by BuildLoadAsseBundleNameList.
			string path = CharChipPath(code);

			// 立ち絵が使われていたら破棄する
			CanvasSwfMovieClip canvasSwfMovieClip = _heroineMovieClip.GetComponent<CanvasSwfMovieClip>();
			// Any CanvasSwfMovieClip already on the clip is destroyed before Initialize sets up
			// the new asset.
			if (canvasSwfMovieClip != null) {
				UnityEngine.Object.Destroy(canvasSwfMovieClip);
			}

			// jobKind 0, the default, gives a white background. Every call here uses the default,
			// so the job color comes from OnJobChange.
			if (jobKind == 0)
			{
				_chipAreaImage.color = Color.white;
			}
			else
			{
				_chipAreaImage.color = UIConstValues.COLOR_JOB[jobKind];
			}

			var go = FindAsset<GameObject>(path);
			_heroineMovieClip.Initialize(go.GetComponent<MovieClipAsset>());
			// Plays the walking animation; OnJobChange later replaces it with the job's win
			// animation.
			_heroineMovieClip.GotoAndPlay("walk_f", true);
		}

		/// <summary>
		/// 職業トグルのトグルチップをロード
		/// </summary>
		/// <param name="code"></param>
		private void SetJobToggleChips(String code)
		{
			// One chip asset for the current appearance is shared by all job toggles, and each
			// toggle's "MovieClip" child plays the win animation for its own job number.
			string path = CharChipPath(code);
			var go = FindAsset<GameObject>(path);

			int i = 1;
			foreach (Toggle toggle in _jobToggles)
			{
				HeroineMovieClip heroineMovieClip = toggle.FindDeep("MovieClip", false).GetComponent<HeroineMovieClip>();
				CanvasSwfMovieClip canvasSwfMovieClip = heroineMovieClip.GetComponent<CanvasSwfMovieClip>();
				if (canvasSwfMovieClip != null) {
					UnityEngine.Object.Destroy(canvasSwfMovieClip);
				}
				heroineMovieClip.Initialize(go.GetComponent<MovieClipAsset>());
				heroineMovieClip.GotoAndPlay("win_f_" + i);
				i++;
			}
		}

		/// <summary>
		/// ScrollRTのanchoredPositionを指定座標に移動するTweenを返す
		/// </summary>
		/// <param name="toAnchoredPos"></param>
		private GoTween AnchoredPositionTo(Vector2 toAnchoredPos)
		{
			// Tweens _scrollRT.anchoredPosition over 0.25 seconds with cubic ease-out; callers
			// attach completion handlers to switch panels after the slide.
			GoTweenConfig goTweenConfig = new GoTweenConfig();
			goTweenConfig.easeType = GoEaseType.CubicOut;
			goTweenConfig.vector2Prop("anchoredPosition", toAnchoredPos);
			return Go.to(_scrollRT, 0.25f, goTweenConfig);
		}

		/// <summary>
		/// buildLoadAssetBundleNameListをビルドする
		/// </summary>
		public void BuildLoadAsseBundleNameList()
		{
			// Adds char chip and face icon names for codes "101" to "606", with both digits from 1
			// to 6: 36 codes and 72 names. Face scenes are left off and are loaded on demand by
			// SetFaceScene.
			for (int i = 1; i <= 6; i++)
			{
				for (int j = 1; j <= 6; j++)
				{
					string hairCode = i + "0" + j;
					loadAssetBundleNameList.Add(CharChipPath(hairCode));
					loadAssetBundleNameList.Add(FaceIconPath(hairCode));
				}
			}
		}

		override protected void OnQuitCompleteLocal()
		{
			base.Dispose();
		}

		/// <summary>
		/// 髪型styleと髪色colorからcharChipのAssetBundle名を返す
		/// </summary>
		/// <param name="code"></param>
		private string CharChipPath(string code)
		{
			// Builds the name from the prefix and code, so "203" gives char_chip_path +
			// "c_203_0_0001". FaceIconPath and FaceScenePath follow the same pattern with their
			// own prefixes.
			return AssetBundlePaths.char_chip_path + "c_" + code + "_0_0001";
		}

		/// <summary>
		/// 髪型styleと髪色colorから顔アイコンのAssetBundle名を返す
		/// </summary>
		/// <param name="code"></param>
		private string FaceIconPath(string code)
		{
			return AssetBundlePaths.face_icon_path + "c_" + code + "_0_0001";
		}

		/// <summary>
		/// 髪型styleと髪色colorから顔シーンのAssetBundle名を返す
		/// </summary>
		/// <param name="code"></param>
		private string FaceScenePath(string code)
		{
			return AssetBundlePaths.face_scene_path + "c_" + code + "_0_0001";
		}

		/// <summary>
		/// キャラクター選択画面、または容姿名前選択画面(315)から職業選択画面(305)へ移動
		/// </summary>
		public void CharSelectToJobSelect()
		{
			// Slides to x = -640, and once the tween completes shows the job panel and refreshes
			// the name, description and preview for the current job.
			AnchoredPositionTo(new Vector2(-640f, 0)).setOnCompleteHandler((t) => {
				_colorSelectGO.SetActive(false);
				_jobInfoGO.SetActive(true);

				for (int i = 0; i < 6; i++)
				{
					if (_currentJob - 1 != i)
					{
						_jobDescriptionGOs[i].SetActive(false);
					}
					else
					{
						_jobDescriptionGOs[i].SetActive(true);
					}
				}

				_jobNameText.text = JOB_NAME[_currentJob - 1];
				// 立ち絵と、立ち絵背景に色を塗る
				OnJobChange(_currentJob);
			});
		}

		/// <summary>
		/// 職業選択画面(315)から、キャラクター選択画面(305)へ移動
		/// </summary>
		public void JobSelectToCharSelect()
		{
			AnchoredPositionTo(new Vector2(0, 0)).setOnCompleteHandler((t) => {
				_colorSelectGO.SetActive(true);
				_jobInfoGO.SetActive(false);
				// Rebuilds the chip for the current appearance with the default white background
				// and walking animation.
				SetCharChip((_currentHairStyleIndex + "0" + _currentHairColorIndex));
			});
		}

		/// <summary>
		/// キャラクター選択画面(305)から、容姿名前選択画面(315)へ移動
		/// </summary>
		public void CharSelectToNameInput()
		{
			// Slides to x = -1280 with no completion handler, so no panels are toggled.
			AnchoredPositionTo(new Vector2(-1280f, 0f));
		}

		/// <summary>
		/// 容姿名前選択画面(315)から、キャラクター選択画面(305)へ移動
		/// </summary>
		public void NameInputToCharSelect()
		{
			AnchoredPositionTo(new Vector2(-640f, 0)).setOnCompleteHandler((t) => {
				// Repaints the job color and win animation after sliding back to x = -640.
				OnJobChange(_currentJob);
			});
		}

		/// <summary>
		/// プレイヤー作成確認ウィンドウを開く
		/// </summary>
		public void OpenPlayerCreateConfirmWindow()
		{
			// Count() counts the chars of the string, so an empty field or a one-character name is
			// rejected before any window is created.
			if (_inputField.text.Count() < 2)
			{
				// 文字数が少なければ抜ける
				WindowManager.OpenWithModal(
					ConfirmWindow.Build(
						"名前が短すぎます", 
						"名前は2文字以上で入力してください。", 
						null, 
						"閉じる"), 
					true);
				return;
			}

			// Kept so OnClickDecide can disable and later close this window; OnClickDecide is also
			// handed to the window as its decide callback.
			_windowInsctance = GameObject.Instantiate(_playerCreateWindowPrefab).GetComponent<PlayerCreateConfirmWindow>();
			RawImage rawImage = _heroineMovieClip.GetComponent<RawImage>();
			// The preview reuses the heroine clip's RawImage texture, uvRect and size.
			if (rawImage != null)
			{
				// RawImageがあるなら立ち絵プレビューを表示する
				_windowInsctance.Initialize(
					_currentJob,
					JOB_NAME[_currentJob - 1],
					_jobDescriptionGOs[_currentJob - 1].GetComponent<Text>().text,
					_inputField.text,
					_faceSceneImage.sprite,
					rawImage.texture as Texture2D,
					rawImage.uvRect,
					rawImage.GetComponent<RectTransform>().sizeDelta,
					OnClickDecide);
			}
			else
			{
				// RawImageがない場合は立ち絵プレビューを表示しない
				_windowInsctance.Initialize(
					_currentJob,
					JOB_NAME[_currentJob - 1],
					_jobDescriptionGOs[_currentJob - 1].GetComponent<Text>().text,
					_inputField.text,
					_faceSceneImage.sprite,
					null,
					new Rect(),
					Vector2.zero,
					OnClickDecide);
			}

			WindowManager.OpenWithModal(_windowInsctance, true);
		}
	}
}
