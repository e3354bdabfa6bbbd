/*
 * Plays the reveal for a single summoned unit. Initialize takes the first unit and its story from
 * the gacha result, derives a rarity index and starts the lottery prefab for that rarity. Tapping
 * the summon area fades the BGM out and sets the animator's "is_start" flag. A UniRx subscription
 * waits until the animator's "Flashing" state passes 30% of its normalized time, waits one more
 * second, and then shows the result; the skip button jumps to the result at once. The result step
 * swaps in the rarity background, the unit image and the info panel, tweens the image in and plays
 * a rarity sound; tapping it plays the unit's story if the unit is new, or else calls the
 * callback.
 */
using UnityEngine;
using Jalriren.VO;
using UniRx;
using Jalriren.Core;
using Jalriren.UI;
using UnityEngine.UI;
using Jalriren.Sound;

namespace Jalriren.SceneController
{
	public class SingleSummonAnimation : MonoBehaviour
	{
		/// <summary>
		/// Only Flashing is used, and only by name, to match the animator state.
		/// </summary>
		public enum State
		{
			Idle,
			Playing,
			Flashing
		}

		[SerializeField]
		private GameObject[] _lotteryAnimationPrefab;
		[SerializeField]
		private GameObject[] _resultBackGroundAnimationPrefab;
		[SerializeField]
		private GameObject _summonUnitInfoPrefab;


		private GameObject _summonAnimation;
		private GameObject _summonUnitInfoGO;
		private GameObject _resultUnitGO;
		private GameObject _backGroundAnimationGO;
		private GameObject _lotteryAnimationGO;
		private GameObject _skipButtonGO;
		private Animator _animator;
		private UnitVO _unitVO;
		private StoryVO _storyVO;
		/// <summary>
		/// The unit's rarity minus 1, used as an index into both prefab arrays, so rarity 1 selects
		/// element 0.
		/// </summary>
		private int _rarityIndex;
		private SceneControllerBase _controller;
		private System.Action _callback;
		private GoTweenChain _goTweenChain;
		/// <summary>
		/// Kept so that skipping can cancel the pending delayed call to PlayUnitEnterAnimation.
		/// </summary>
		private System.IDisposable _flashSubscription;


		void Awake ()
		{
			_summonAnimation = transform.FindDeep ("SummonAnimation");
			_resultUnitGO = transform.FindDeep ("ResultUnit");
			_skipButtonGO = transform.FindDeep ("SkipButton");
			_summonAnimation.GetComponent<Button> ().onClick.AddListener (OnClickStart);
			_skipButtonGO.GetComponent<Button> ().onClick.AddListener (OnClickSkipButton);
		}

		public void Initialize (GachaResultVO gachaResultVO, SceneControllerBase controller, System.Action callback = null)
		{
			_controller = controller;
			_callback = callback;

			_skipButtonGO.SetActive (true);
			// Only the first received unit is shown, and its id is used to look up the matching
			// story.
			_unitVO = gachaResultVO.receiveUnitVOList [0];
			_storyVO = gachaResultVO.unitStories [_unitVO.id];

			_rarityIndex = _unitVO.rarity - 1;
			_resultUnitGO.SetActive (false);
			PlayAnimation ();
		}

		public void StopAllSE ()
		{
			SoundManager.Instance.sePlayer.StopAll ();
		}

		public void OnClickSkipButton ()
		{
			// Skipping jumps straight to the result; the delayed flash subscription is cancelled
			// so it does not fire later.
			if (null != _flashSubscription) {
				_flashSubscription.Dispose ();
				_flashSubscription = null;
			}
			// PlayUnitEnterAnimation hides the skip button, so skip cannot be pressed again once
			// the result is showing.
			PlayUnitEnterAnimation ();
		}
		
		/// <summary>
		/// 召喚時の演出を再生
		/// </summary>
		public void PlayAnimation ()
		{
			// The rarity must map to an element of _lotteryAnimationPrefab, and later of
			// _resultBackGroundAnimationPrefab.
			_lotteryAnimationGO = Instantiate (_lotteryAnimationPrefab [_rarityIndex]);
			_lotteryAnimationGO.transform.SetParent (_summonAnimation.transform, false);
			_animator = _lotteryAnimationGO.GetComponent<Animator> ();
		
			//ユニットがフラッシュしだす瞬間をトリガーに
			_flashSubscription = _animator
				.GetBehaviour <UniRx.Triggers.ObservableStateMachineTrigger>()
				.OnStateUpdateAsObservable ()
				.Where (info => info.StateInfo.IsName (State.Flashing.ToString ()))
				.Where (info => info.StateInfo.normalizedTime >= 0.3f)
				.First ()
				.Delay (System.TimeSpan.FromSeconds (1f))
				.Subscribe (info => {
					PlayUnitEnterAnimation ();
				});
		}

		/// <summary>
		/// ガチャ結果を表示するアニメーションを再生
		/// </summary>
		public void PlayUnitEnterAnimation ()
		{
			_skipButtonGO.SetActive (false);
			_lotteryAnimationGO.SetActive (false);

			//結果演出背景アニメーション
			_backGroundAnimationGO = Instantiate (_resultBackGroundAnimationPrefab [_rarityIndex]);
			_backGroundAnimationGO.transform.SetParent (_summonAnimation.transform, false);
	
			//ユニットの立ち絵
			var unitGO = Instantiate (_controller.assetBundleNameToAssetMap [_unitVO.face_scene_image_path]) as GameObject;
			var unitImageGO = unitGO.FindDeep ("Image");
			unitGO.transform.SetParent (_resultUnitGO.transform, false);

			PlayUnitEnter (unitImageGO);

			//ユニット情報
			_summonUnitInfoGO = Instantiate (_summonUnitInfoPrefab);
			_summonUnitInfoGO.transform.SetParent (_resultUnitGO.transform, false);
			// The panel gets is_summon_new before LoadStoryOrIntroduction clears it.
			_summonUnitInfoGO.GetComponent<SummonUnitInfo> ().SetData (_unitVO, _unitVO.is_summon_new);

			_resultUnitGO.SetActive (true);
			_resultUnitGO.GetComponent<Button> ().onClick.AddListener (LoadStoryOrIntroduction);

			//レアリティの音声
			string seName = "summon_bg_";
			// Index 0 maps to "c", 1–2 to "uc", 3 to "r", 4 to "sr", and anything higher to "ur".
			// For example, rarity 4 gives index 3 and the sound "summon_bg_r".
			switch (_rarityIndex) {
			case 0:
				seName += "c";	//ノーマル
				break;
			case 1:
			case 2:
				seName += "uc";	//アンコモン
				break;
			case 3:
				seName += "r";	//レア
				break;
			case 4:
				seName += "sr";	//スーパーレア
				break;
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
			case 11:
				seName += "ur";	//ウルトラレア
				break;
			default:
				seName += "ur";
				break;
			}
			transform.GetComponent<SEContainer> ().PlaySEByName (seName);
		}


		/// <summary>
		/// 確認ボタン押下にて呼び出し
		/// </summary>
		public void StopTweenChain ()
		{
			if (null != _goTweenChain) {
				// complete() brings the chain to its end state at once, so the image is left at
				// full scale and its original position.
				_goTweenChain.complete ();
				_goTweenChain = null;
			}
		}
	  
		private void PlayUnitEnter (GameObject imageGO)
		{
			var rect = imageGO.GetComponent<RectTransform> ();

			Vector2 initAnchoredPosition = rect.anchoredPosition;
			// The image starts at 20% scale. tween0 grows it to full size and raises it 40 units
			// over 0.3 s; tween1 springs it back to the starting position over 1 s with elastic
			// easing.
			rect.localScale = new Vector3 (0.2f, 0.2f, 1);

			GoTweenConfig showTweenConfig = new GoTweenConfig ();
			Vector2 tmpInitAnchoredPosition = initAnchoredPosition;
			tmpInitAnchoredPosition.y += 40;
			showTweenConfig.easeType = GoEaseType.QuadOut;
			showTweenConfig.anchoredPosition (tmpInitAnchoredPosition);
			showTweenConfig.scale (new Vector3 (1, 1, 1));
			GoTween tween0 = Go.to (rect, 0.3f, showTweenConfig);

			GoTweenConfig shakeTweenConfig = new GoTweenConfig ();
			shakeTweenConfig.easeType = GoEaseType.ElasticOut;
			shakeTweenConfig.anchoredPosition (initAnchoredPosition);
			GoTween tween1 = Go.to (rect, 1, shakeTweenConfig);

			GoTweenCollectionConfig config = new GoTweenCollectionConfig ();
			_goTweenChain = new GoTweenChain (config);
			_goTweenChain.append (tween0);
			_goTweenChain.append (tween1);
			_goTweenChain.goToAndPlay (0.01f, true);
		}

		private void OnClickStart ()
		{
			SoundManager.Instance.bgmPlayer.FadeOutAll (2.0f);
			// _animator is assigned in PlayAnimation, so this tap handler works only after
			// Initialize has started the animation.
			_animator.SetBool ("is_start", true);
		}

		#region レスポンス

		/// <summary>
		/// 紹介＆インストラクション
		/// </summary>
		void LoadStoryOrIntroduction ()
		{
			// The first tap on a new unit plays its story with no callback and clears the flag;
			// any later tap calls _callback, if one was given.
			if (_unitVO.is_summon_new) {
				StoryManager.Instance.storyPlay (_storyVO, null);
				_unitVO.is_summon_new = false;
			} else {
				if (null != _callback) {
					_callback ();
				}
			}
		}

		#endregion
	}
}
