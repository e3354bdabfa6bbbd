/*
 * Plays the item summon animation, then loads the ItemSummonResult scene with the stored gacha
 * result. Initialize records the result and chooses the effect prefab. onBeforeEnter instantiates
 * that prefab under _effectParent and hooks it so that any animation event advances to the
 * results; the skip button does the same. Tapping the start object fades the background music out
 * over 2 seconds and starts the animator through its is_start flag.
 */
using UnityEngine;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.SceneController {
	public class ItemSummonSceneController : SceneControllerBase {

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
			get { return "ItemSummon"; }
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

			onBeforeEnter += () => {
                var obj=Instantiate(_summonEffectPrefab).transform;
				obj.SetParent (_effectParent, false);
				_summonEffectAnim = obj.GetComponent<Animator> ();
			    _summonEffectAnim.GetComponent<EventRegister>().callback = (mes) => {
					LoadSummonItemScene();
				};
            };
		}

		public void Initialize(GachaResultVO gachaResultVO, int kind = 101) {
			_gachaResultVO = gachaResultVO;
			// 101 maps to the item effect, while 3 and any unlisted kind use the skill book
			// effect; Initialize(vo) with the default 101 shows the item animation.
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
			SceneLoader.Instance.LoadSceneAsync("ItemSummonResult", controller => {
				var sceneController = controller as ItemSummonResultSceneController;
				sceneController.Initialize(_gachaResultVO);
			});
				
		}

		public void OnClick() {
			_effectStartGO.SetActive(false);
			if (_summonEffectAnim != null) {
				// Music fades only when the effect exists, so a tap before onBeforeEnter only
				// hides the start object.
				SoundManager.Instance.bgmPlayer.FadeOutAll(2);
				_summonEffectAnim.SetBool("is_start", true);
			}
		}

		public void OnClickSkipButton() {
			// Stopping all sound effects first keeps the animation's effects from playing under
			// the result screen.
			SoundManager.Instance.sePlayer.StopAll ();
			LoadSummonItemScene();
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public override void Dispose()
		{
			// The effect is destroyed and the reference cleared so that a later entry's
			// onBeforeEnter assigns a fresh instance.
			if (_summonEffectAnim != null) {
				GameObject.Destroy (_summonEffectAnim.gameObject);
				_summonEffectAnim = null;
			}
			_effectStartGO.SetActive (true);
		}
		 
	}
}
