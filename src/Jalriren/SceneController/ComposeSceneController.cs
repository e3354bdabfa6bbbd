using System.Collections;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.SceneController
{
	/// <summary>
	/// Plays the compose effect once, then moves to the result screen with the composed unit and
	/// the copy of the base unit taken before composing. The skip button goes there at once.
	/// </summary>
	public class ComposeSceneController : SceneControllerBase
	{
		UnitVO _unitVO;
		UnitVO _preUnitVO;
		bool _resultLoading;

		public GameObject _composePrefab;

		[SerializeField]
		Transform _effectParent;

		public override string sceneName {
			get {
				return "Compose";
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

		protected override void Awake ()
		{
			base.Awake();

			this.onBeforeEnter += () => {
				_resultLoading = false;
				StartCoroutine(EffectAnimationCoroutine());
			};
		}

		public void Initialize (UnitVO unitVO, UnitVO preUnitVO)
		{
			_unitVO = unitVO;
			_preUnitVO = preUnitVO;
		}

		IEnumerator EffectAnimationCoroutine ()
		{
			Transform effect = Instantiate(_composePrefab).transform;
			effect.SetParent(_effectParent, false);
			Animator animation = effect.GetComponent<Animator>();

			// One full play of the current state, then the effect is removed.
			yield return animation.GetBehaviour<ObservableStateMachineTrigger>()
				.OnStateUpdateAsObservable()
				.TakeWhile(info => info.StateInfo.normalizedTime < 1)
				.StartAsCoroutine();

			Destroy(animation.gameObject);
			SequenceComposeResultScene();
		}

		// エフェクトスキップ
		public void OnClickSkipButton ()
		{
			SoundManager.Instance.sePlayer.StopAll();
			SequenceComposeResultScene();
		}

		/// <summary>
		/// Loads the result once, whether the effect ended or was skipped first.
		/// </summary>
		public void SequenceComposeResultScene ()
		{
			if (_resultLoading) {
				return;
			}
			_resultLoading = true;

			SceneLoader.Instance.LoadSceneAsync("ComposeResult", controller => {
				var resultScene = controller as ComposeResultSceneController;
				resultScene.BuildLoadAsseBundleNameList(_unitVO);
			}, controller => {
				var resultScene = controller as ComposeResultSceneController;
				resultScene.Initialize(_unitVO, _preUnitVO);
			}, true);
		}

		protected override void OnQuitCompleteLocal ()
		{
			Dispose();
		}

		public override void Dispose ()
		{
			foreach (Transform child in _effectParent) {
				Destroy(child.gameObject);
			}
			base.Dispose();
		}

		/// <summary>
		/// The effect comes with the scene, so no bundle is needed before entering.
		/// </summary>
		public void BuildLoadAsseBundleNameList ()
		{
		}
	}
}
