/*
 * Plays a fullscreen summon animation, then hands the stored gacha result to the ItemSummonResult
 * scene. Initialize must run before the scene enters, because it stores the result and picks the
 * effect prefab that the onBeforeEnter handler instantiates. Either an animation event on the
 * spawned effect or the skip button calls LoadSummonItemScene, which passes the result to the
 * result controller. Dispose destroys the spawned effect and shows the start object again.
 */
using UnityEngine;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.SceneController {
	public class ChainItemSummonSceneController : SceneControllerBase {

		private GachaResultVO _gachaResultVO;

		private Animator _summonEffectAnim;
		private GameObject _summonEffectPrefab;
		[SerializeField]
		private GameObject _itemSummonEffectPrefab;
		[SerializeField]
		private GameObject _skillBookSummonEffectPrefab;
		[SerializeField]
		private Transform _effectParent;

		[SerializeField]
		private GameObject _effectStartGO;

		public override string sceneName
		{
			get { return "ChainItemSummon"; }
		}

		public override string bgmName {
			get { return "summon"; }
		}

		public override SceneControllerBase.DisplayType displayType
		{
			get { return SceneControllerBase.DisplayType.Fullscreen; }
		}

		protected override void Awake()
		{
			base.Awake();

			// Runs on each entry and relies on Initialize having set _summonEffectPrefab; passing
			// false to SetParent makes the new effect take the parent's local layout.
			onBeforeEnter += () => {
                var obj=Instantiate(_summonEffectPrefab).transform;
				obj.SetParent (_effectParent, false);
				_summonEffectAnim = obj.GetComponent<Animator> ();
			    // Any animation event routed through EventRegister, whatever its message, moves on
			    // to the result scene.
			    _summonEffectAnim.GetComponent<EventRegister>().callback = (mes) => {
					LoadSummonItemScene();
				};
            };
		}

		public void Initialize(GachaResultVO gachaResultVO, int kind = 101) {
			_gachaResultVO = gachaResultVO;
			// kind 101 selects the item effect, while 3 and every other value use the skill book
			// effect; for example, Initialize(vo, 7) shows the skill book animation.
			switch (kind) {
			case 3:
				_summonEffectPrefab = _skillBookSummonEffectPrefab;
				break;
			case 101:
				_summonEffectPrefab = _itemSummonEffectPrefab;
				break;
			default:
                _summonEffectPrefab = _skillBookSummonEffectPrefab;
				break;
			}
		}

		private void LoadSummonItemScene() {
			// The cast result is used directly, so the loaded scene must provide an
			// ItemSummonResultSceneController.
			SceneLoader.Instance.LoadSceneAsync("ItemSummonResult", controller => {
				var sceneController = controller as ItemSummonResultSceneController;
				sceneController.Initialize(_gachaResultVO);
			});
				
		}

		public void OnClick() {
			_effectStartGO.SetActive(false);
			// The effect only exists after onBeforeEnter has run; the start object is hidden
			// either way.
			if (_summonEffectAnim != null) {
				_summonEffectAnim.SetBool("is_start", true);
			}
		}

		public void OnClickSkipButton() {
			// Sound effects are stopped before leaving so the animation's effects do not carry
			// into the result scene.
			SoundManager.Instance.sePlayer.StopAll ();
			LoadSummonItemScene();
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public override void Dispose()
		{
			base.Dispose ();

			if (_summonEffectAnim != null) {
				GameObject.Destroy (_summonEffectAnim.gameObject);
				_summonEffectAnim = null;
			}
			_effectStartGO.SetActive (true);
		}
		 
	}
}
