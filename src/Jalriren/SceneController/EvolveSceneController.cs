/*
 * Plays two effect prefabs one after the other under _effectParent and then loads the EvolveResult
 * scene with the same unit and story. The skip button stops the effect coroutine, silences sound
 * effects and loads the result scene right away. The loader's first callback queues the result
 * scene's asset bundles and its second callback passes the unit and story to it. On quit, any
 * effect still alive is destroyed.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Jalriren.Core;
using Jalriren.VO;


namespace Jalriren.SceneController
{
	public class EvolveSceneController : SceneControllerBase
	{
		UnitVO _unitVO;
		public GameObject _evolvePrefab;
		public GameObject _evolveSuccessPrefab;

		StoryVO _storyVO;

		/// <summary>
		/// Kept so that OnClickSkipButton can stop the sequence.
		/// </summary>
		Coroutine _effectCoroutine;

		[SerializeField]
		Transform _effectParent;

		public override string sceneName {
			get {
				return "Evolve";
			}
		}

		public override string bgmName {
			get {
				return bgmNone;
			}
		}

		public override SceneControllerBase.DisplayType displayType {
			get {
				return SceneControllerBase.DisplayType.Fullscreen;
			}
		}

		protected override void Awake () {
			base.Awake();

			this.onBeforeEnter += () => {
				// The sequence starts as the scene is entered, so Initialize must already have
				// supplied _unitVO.
				_effectCoroutine = StartCoroutine(AllEffectAnimationsCoroutine());
			};
		}

		public void Initialize (UnitVO unitVO, StoryVO storyVO)
		{
			_unitVO = unitVO;
			_storyVO = storyVO;
		}

		IEnumerator AllEffectAnimationsCoroutine ()
		{
			yield return EffectAnimationCoroutine(_evolvePrefab, _effectParent);
			yield return EffectAnimationCoroutine(_evolveSuccessPrefab, _effectParent);
			// Reached only after both effects have finished. The skip button stops this coroutine,
			// so the result scene is not loaded a second time.
			SequenceEvolveResultScene();
		}

		/// <summary>
		/// Spawns the prefab, waits for its state to finish once, then destroys it. TakeWhile ends
		/// the stream at the first state update whose normalizedTime reaches 1, and
		/// StartAsCoroutine yields until that end. The prefab's animator needs an
		/// ObservableStateMachineTrigger behaviour.
		/// </summary>
		IEnumerator EffectAnimationCoroutine (GameObject prefab, Transform parent)
		{
			Transform effect = Instantiate(prefab).transform;
			
			effect.SetParent(parent, false);
			Animator animation = effect.GetComponent<Animator>();

			yield return animation.GetBehaviour<ObservableStateMachineTrigger>()
				.OnStateUpdateAsObservable()
				.TakeWhile(info => {
					return info.StateInfo.normalizedTime < 1;
				})
				.StartAsCoroutine();

			Destroy(animation.gameObject);
		}

		void ClearAllEffectAnimations ()
		{
			// Removes an effect cut off by skip or quit before it could destroy itself.
			foreach (Transform child in _effectParent)
			{
				Destroy(child.gameObject);
			}
		}

		// エフェクトスキップ
		public void OnClickSkipButton ()
		{
			// Stops sound effects the animation started, since skipping ends it early.
			SoundManager.Instance.sePlayer.StopAll();

			if (_effectCoroutine != null)
			{
				StopCoroutine(_effectCoroutine);
				_effectCoroutine = null;
			}

			SequenceEvolveResultScene();
		}

		public void SequenceEvolveResultScene ()
		{
			SceneLoader.Instance.LoadSceneAsync("EvolveResult", controller => {
				var advanceScene = controller as EvolveResultSceneController;
				advanceScene.BuildLoadAsseBundleNameList(_unitVO);
			}, controller => {
				var advanceScene = controller as EvolveResultSceneController;
				advanceScene.Initialize(_unitVO, _storyVO);
			}, true);
		}

		protected override void OnQuitCompleteLocal ()
		{
			Dispose();
		}

		public override void Dispose ()
		{
			ClearAllEffectAnimations();
		}

		public void BuildLoadAsseBundleNameList ()
		{
		}
	}
}
