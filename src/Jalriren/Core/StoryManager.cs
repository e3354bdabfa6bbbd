/*
 * Plays a story over a black overlay. At the start it raises the overlay's alpha from 0 to 1,
 * caches the current BGM name and collects asset bundle paths from the story's scenes and
 * background. It loads those bundles in two nested asynchronous passes and hands the resulting
 * texture and GameObject dictionaries to the StoryPlayer. The story ends either when the player
 * finishes or through the skip button. Both routes lower the overlay, call Dispose (which clears
 * the path lists, player and button listeners and restores the cached BGM), then run the caller's
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using Jalriren.VO;
using Jalriren.Core.AssetBundle;
using Jalriren.SceneController;

namespace Jalriren.Core
{
	public class StoryManager : MonoBehaviour{
		[SerializeField]
		private GameObject _backgroundPanelGO;//ストーリー画面の黒いUI背景
		[SerializeField]
		private GameObject _skipButtonGO;//ストーリー画面のスキップボタン
		[SerializeField]
		private StoryPlayer _storyPlayer;//ストーリーの内容
		/// <summary>
		/// Filled on first access to Instance and reused afterwards.
		/// </summary>
		private static StoryManager _instance;
		/// <summary>
		/// Deduplicated before loading and cleared in Dispose, so each story starts from an empty
		/// list.
		/// </summary>
		private List<string> _loadAssetBundleNameListTexture2D = new List<string>();//テクスチャーを含むアセットバンドル
		private List<string> _loadAssetBundleNameListFaceScene = new List<string>();//シーンを含むアセットバンドル
		private List<string> _loadAssetBundleNameListBackGroundGO = new List<string>();//ゲームライクの背景を含むアセットバンドル
		private GameObject _storySceneContentGO;//ストーリーの親
		/// <summary>
		/// Read by RestoreBGM during Dispose, so it must be set by storyPlay before either end path
		/// runs.
		/// </summary>
		private string _cachedBGMName;//bgm再生中の状態を切るのでキャッシュします
		
		/// <summary>
		/// スキップボタン終了後に走らせる
		/// </summary>
		private event Action onSkipButtonClick;
		/// <summary>
		/// シングルトン化されたメソッド
		/// </summary>
		/// <value>The instance.</value>
		public static StoryManager Instance
		{
			get
			{
				if(_instance == null)
				{
					// Looked up by the GameObject name "StoryManager" under App.Instance; Unity's
					// null check makes a destroyed instance trigger a fresh lookup.
					_instance = App.Instance.FindDeep("StoryManager").GetComponent<StoryManager>();
				}
				return _instance;
			}
		}

		private GameObject StorySceneContentGO{
			get
			{
				if(_storySceneContentGO == null)
				{
					// Same object as the singleton; the fades switch it on before showing and off
					// after hiding.
					_storySceneContentGO = App.Instance.FindDeep("StoryManager");
				}
				return _storySceneContentGO;
			}
		}

		/// <summary>
		/// ストーリーの読み込み　ストーリーの再生
		/// </summary>
		/// <param name="storyVO">Story V.</param>
		/// <param name="callback">Callback.</param>
		public void storyPlay(StoryVO storyVO, Action callback = null){
			//フェードアウトをかける
			FadeOut();
			//再生中のBGM名をキャッシュする
			_cachedBGMName = SoundManager.Instance.bgmPlayer.playingBGMName;

			//シーンの各所々に必要なアセットバンドルを取る
			foreach (var sceneVO in storyVO.sceneVOs)
			{
				// Scenes with an empty or null path add nothing, so a story without face scenes
				// loads an empty array here.
				if (!string.IsNullOrEmpty(sceneVO.face_scene_asset_bundle_path))
				{
					_loadAssetBundleNameListFaceScene.Add(sceneVO.face_scene_asset_bundle_path);
				}
			}

			//切り替え時刻を過ぎていたら背景コードを更新
			if (storyVO.bg_code == 3 && DateTime.Now > App.core.changeBackGroundTime)
			{
				// Changes the passed storyVO itself, so the StoryPlayer receives the updated code.
				storyVO.bg_code = 4;
			}
			
			//背景のFaceシーンがあったら取ってくる
			if (!string.IsNullOrEmpty(storyVO.story_bg_asset_bundle_path) && storyVO.story_type != 4)
			{
				
				// When story_type is 4 the background bundle is not loaded, even if a path is set.
				_loadAssetBundleNameListFaceScene.Add(storyVO.story_bg_asset_bundle_path);
			}

			// Distinct keeps first-occurrence order. For example, two scenes and the background
			// all naming bundle "a" leave one "a", so the bundle is requested once.
			_loadAssetBundleNameListTexture2D = _loadAssetBundleNameListTexture2D.Distinct().ToList();
			_loadAssetBundleNameListFaceScene = _loadAssetBundleNameListFaceScene.Distinct().ToList();

			// The face-scene load starts only inside the texture load's callback. The `as` casts
			// give null for values of another type instead of throwing.
			AssetBundleManager.Instance.LoadAssetsAsync(_loadAssetBundleNameListTexture2D.ToArray(), faceIconDictionary => {
				AssetBundleManager.Instance.LoadAssetsAsync(_loadAssetBundleNameListFaceScene.ToArray(), faceSceneDictionary => {
					var faceIconTextureDictionary = faceIconDictionary.ToDictionary(keyValue => keyValue.Key, keyValue => keyValue.Value as Texture2D);
					var faceSceneDictionaryRoadedFromAssetBundle = faceSceneDictionary.ToDictionary(keyValue => keyValue.Key, keyValue => keyValue.Value as GameObject );
                   

                // This callback runs when the player reaches the end normally.
                _storyPlayer.Initialize(storyVO, faceIconTextureDictionary, faceSceneDictionaryRoadedFromAssetBundle, () => {
						storyVO = null;
						
						//フェードインをかける
						FadeIn();

						// Dispose runs before the caller's callback, so the caller sees the
						// cleared lists and the restored BGM.
						Dispose();

						if (callback != null)
						{
							callback();
						}
						
					});
				
				}, true);
				
			}, true);
			
			//スキップ処理
			OnClickSkipButton(callback, storyVO.skip_dialog_flg);

		}
		/// <summary>
		/// ストーリーのディエイブルを呼ぶ
		/// </summary>
		protected virtual void Dispose() {
			_loadAssetBundleNameListTexture2D.Clear();
			_loadAssetBundleNameListFaceScene.Clear();
			_storyPlayer.Dispose();
			_skipButtonGO.GetComponent<Button>().onClick.RemoveAllListeners();
			// An empty action instead of the old callback, so a later invocation cannot reach the
			// finished story's callback.
			onSkipButtonClick = () => {
				//なんもない処理です
				return;
			};

			//キャッシュのBGMを戻す
			RestoreBGM();
			// Reset only after RestoreBGM has used it.
			_cachedBGMName = string.Empty;
		}

		/// <summary>
		/// スキップボタンをおした時の挙動
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="skip_dialog_fig">If set to <c>true</c> skip dialog fig.</param>
		private void OnClickSkipButton(Action callback, bool skip_dialog_fig) {
			
			// Both the skip path and the normal end path call the story callback after Dispose.
			onSkipButtonClick = callback;
			
			var button = _skipButtonGO.GetComponent<Button>();
			
			// Clearing first keeps repeated storyPlay calls from stacking several skip handlers on
			// the button.
			button.onClick.RemoveAllListeners();
			
			button.onClick.AddListener(() => {
				//skip_dialog_fig→確認ダイアログが出るので、ここの処理はアクションを起こさない。
				if (skip_dialog_fig)
				{
					// Only the "はい" choice skips; the null no-action leaves the story playing.
					WindowManager.OpenWithModal(YesNoWindow.Build("確認", "新しい機能の説明です。\n説明をスキップしますか？", () => {
						SkipAction();
					}, null, "はい", "いいえ"), true);
					
				} else {

					SkipAction();
				}
				
			});
			
		}
		
		private void SkipAction()
		{
			//フェードインをかける
			FadeIn();
			
			// Captured before Dispose, which swaps onSkipButtonClick for an empty action; reading
			// it afterwards would lose the caller's callback.
			var skipCallback = onSkipButtonClick;
			
			Dispose();
			
			if (skipCallback != null)
			{
				skipCallback();
			}
		}
		
		private void FadeIn()
		{
			GoTweenConfig config = new GoTweenConfig();
			// The overlay CanvasGroup sits on the singleton's own GameObject.
			CanvasGroup background = _instance.GetComponent<CanvasGroup>();
			
			// Tweens alpha to 0 over 0.5 seconds. On completion it forces exactly 0 and
			// deactivates the story content.
			config.floatProp("alpha",0f,false);
			config.onComplete((tween) => {
				background.alpha = 0f;
				StorySceneContentGO.SetActive(false);
			});
			
			Go.to(background,0.5f,config);
		}
		
		private void FadeOut()
		{
			GoTweenConfig config = new GoTweenConfig();
			CanvasGroup background = _instance.GetComponent<CanvasGroup>();
			// Activated before the tween starts, so the rising alpha is visible.
			StorySceneContentGO.SetActive(true);
			
			// Starting from 0 on init makes the fade begin transparent whatever alpha was left
			// before.
			config.onInit((tween) => {
				background.alpha = 0f;
			});
			
			config.floatProp("alpha",1f,false);
			config.onComplete((tween) => {
				background.alpha = 1f;
			});
			
			Go.to(background,0.5f,config);
		}
		
		private void RestoreBGM()
		{
			// An empty cached name stops all BGM. Otherwise the cached track is started again only
			// when it is not already playing.
			if (_cachedBGMName == string.Empty)
			{
				// キャッシュしているBGM名が空であれば、BGMを止めておく
				SoundManager.Instance.bgmPlayer.StopAll();
				
			}else if (!SoundManager.Instance.bgmPlayer.IsPlaying(_cachedBGMName))
			{
				// 確実にボリュームを元に戻すため、明示的に再生を開始させる
				SoundManager.Instance.PlayBGM(_cachedBGMName);
			}
		}
	}
}
