/*
 * Builds one floating battle number out of per-digit sprite child objects and moves it upward
 * until it destroys its own GameObject. Init must come before any Set*Num call, because it creates
 * the single material that every digit and background renderer shares. Fading that material
 * through Alpha therefore fades the whole popup at once. A caller sets the digits, the start
 * position and scale, and optional background sprites, then calls Anim. Tweens started on the
 * shake path are kept in a list so OnDestroy can remove them from Go.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using System;
using System.Collections;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.VO;

namespace Jalriren.Battle.Unit
{
    /// <summary>
    /// ダメージ数値、回復数値の生成
    /// </summary>
	public class PopNum : MonoBehaviour
	{
        /// <summary>
        /// Selects which sprite set GetNumSprites returns; None falls through to the ally normal
        /// set.
        /// </summary>
        public enum NumType{
            None = 0,
            AllyNormal,
            AllyCritical,
            EnemyNormal,
            EnemyCritical,
            RecoverHP,
            RecoverMP,
            Poison,
        }
        /// <summary>
        /// Only the background scale tween and StartAnimAlphaColor use ANIM_TIME; AnimTranslate
        /// derives its own duration.
        /// </summary>
        private const float ANIM_TIME = 2;
        private const float ANIM_DISTANCE = 2;

        private BattleNumAsset _asset;
		public Material material { private set; get; }
		public int num { private set; get; }
		/// <summary>
		/// Tweened through its Value property; the subscription in Awake copies every change into
		/// the material's alpha.
		/// </summary>
		public ReactiveProperty<float> Alpha;

		private List<AbstractGoTween> _tweens;
		private Coroutine _animCoroutine;

		void Awake()
		{
			_tweens = new List<AbstractGoTween>();
			// Awake runs during AddComponent, so Alpha exists before Init creates the material;
			// the null check below ignores changes made before then.
			Alpha = new ReactiveProperty<float>(1);
			Alpha.Subscribe(alpha =>
			{
				if (material != null)
				{
					var color = material.color;
					color.a = alpha;
					material.color = color;
				}
			});
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		void OnDestroy()
		{
			// Removing the tweens from Go stops them from driving a destroyed transform or
			// property once the popup is gone.
			foreach (AbstractGoTween tween in _tweens)
			{
				Go.removeTween(tween);
			}
			_tweens.Clear();
		}

        private Sprite[] GetNumSprites(NumType a_type)
        {
            switch (a_type)
            {
            case NumType.AllyNormal: return _asset.dm;
            case NumType.AllyCritical: return _asset.cdm;
            case NumType.EnemyNormal: return _asset.o_dm;
            case NumType.EnemyCritical: return _asset.o_cdm;
            case NumType.RecoverHP: return _asset.hl;
            case NumType.RecoverMP: return _asset.hl_mp;
            case NumType.Poison: return _asset.o_po;
            default: return _asset.dm;
            }
        }

		private void ClearGOs()
		{
			// Destroy is deferred to the end of the frame, so the old children still exist while
			// CreateNumGOs runs right after this.
			foreach (Transform child in this.gameObject.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}

        private void CreateNumGOs(int a_num, NumType a_type)
		{
			//中央寄せのために、数字の大きさを取得する
			float offset = 0;
			float scale = 0;
            Sprite[] spriteArray = GetNumSprites(a_type);
			// Each character is parsed back to a digit and used as the sprite array index, so the
			// value must be non-negative; int.Parse throws on a lone minus sign.
			string str = a_num.ToString();
			for (int i = 0; i < str.Length; ++i)
			{
				int num = int.Parse(str.Substring(i, 1));
				var go = new GameObject("num");
				go.transform.SetParent(this.transform, false);
				var sr = go.AddComponent<SpriteRenderer>();
				var sprite = spriteArray[num];
				sr.sprite = sprite;
				sr.sortingLayerName = "UI";
				// Digits sort at value*10+2, above the background (value*10) and the double-attack
				// mark (value*10+1); for 123 those are 1232, 1230 and 1231, and a larger number
				// sorts above a smaller one.
				sr.sortingOrder = a_num * 10 + 2;
				sr.material = material;
				if (i == 0)
				{
					// Half the first digit's width in world units, derived from its texture width
					// and pixels per unit.
					offset = sprite.textureRect.width / sprite.pixelsPerUnit / 2;
				}
				scale += sprite.textureRect.width / sprite.pixelsPerUnit;
				// scale holds the running total width, so each digit is placed one digit-width to
				// the right of the previous one.
				go.transform.localPosition = new Vector3(this.transform.localPosition.x - offset + scale, 0);
			}

			//右に行数分ずれているので、真ん中に合わせる
			foreach (Transform child in this.GetComponentsInChildren<Transform>())
			{
				if (child.gameObject.name != "num") continue;
				// Shifting every digit left by half the total width centres the row. Three digits
				// 0.5 wide start at 0.25, 0.75 and 1.25, with a total of 1.5, and end at -0.5, 0
				// and 0.5. Children not named "num", such as backgrounds, stay where they are.
				child.localPosition = new Vector3(child.localPosition.x - (scale / 2), 0);
			}
		}

		private SpriteRenderer AddSprite(GameObject go, Sprite bgSprite)
		{
			// Backgrounds default to sorting order 1; SetBgSprite and SetBgSpriteMulti overwrite
			// it relative to the digit order.
			SpriteRenderer result = go.AddComponent<SpriteRenderer>();
			result.sprite = bgSprite;
			result.material = material;
			result.sortingLayerName = "UI";
			result.sortingOrder = 1;
			return result;
		}
        
        /// <summary>
        /// PopNum Init
        /// </summary>
        public void Init(BattleNumAsset a_asset)
		{
            _asset = a_asset;
            // One material per popup. Every renderer created later takes this same instance, which
            // is why changing one color fades everything.
            Shader shader = Shader.Find("Sprites/Default");
            material = new Material(shader);
		}

        /// <summary>
        /// PopNum Set
        /// </summary>
        public void SetNum(int a_num, bool a_critical, bool a_self)
        {
            // Replaces any previous digits; the critical and self flags choose one of four sprite
            // sets through GetFontType.
            num = a_num;
            ClearGOs();
            CreateNumGOs(num, GetFontType(a_critical, a_self));
        }

        /// <summary>
        /// PopNum Set Hp
        /// </summary>
		public void SetHpNum(int a_num)
		{
			num = a_num;
			ClearGOs();
			CreateNumGOs(num, NumType.RecoverHP);
		}

        /// <summary>
        /// PopNum Set Mp
        /// </summary>
        public void SetMpNum(int a_num)
        {
            num = a_num;
            ClearGOs();
            CreateNumGOs(num, NumType.RecoverMP);
        }

        public void SetPoisonNum(int a_num)
        {
            num = a_num;
            ClearGOs();
            CreateNumGOs(num, NumType.Poison);
        }

        public void SetInitPos(bool a_player)
		{
			if (a_player == true)
			{
				// The player side sits at the parent's origin at 0.6 scale. The other side uses
				// 0.7 and a random offset, with x in -0.6..0.5 and y in 0.6..2, so repeated hits
				// spread out.
				this.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
				this.transform.localPosition = Vector3.zero;
			}
			else
			{
				this.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

				float randomX = UnityEngine.Random.Range(-0.6f, 0.5f);
				float randomY = UnityEngine.Random.Range(0.6f, 2f);
				this.transform.localPosition = new Vector3(randomX, randomY, 0);
			}
		}

        public void SetInitPosRecovery(bool a_player)
        {
            // Uses the same scales as SetInitPos, but the non-player side gets a fixed spot 1.5
            // units up instead of a random one.
            if (a_player == true)
            {
                this.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                this.transform.localPosition = Vector3.zero;
            }
            else
            {
                this.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

                float randomX = 0;
                float randomY = 1.5f;
                this.transform.localPosition = new Vector3(randomX, randomY, 0);
            }
        }

        public void SetInitScale(bool a_player)
		{
			// Sets only the scale, with z at 1, and leaves the position to the caller.
			if (a_player == false)
			{
				this.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			}
			else
			{
				this.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
			}
		}

		public SpriteRenderer SetBgSprite(int a_num, bool a_critical, bool a_self)
		{
			SpriteRenderer result = null;
			// Non-critical hits get no background, and null is returned, which callers check.
			if (a_critical)
			{
				result = SetCriticalBg(a_self);
				result.sortingOrder = a_num * 10;
			}
			return result;
		}

		public SpriteRenderer SetBgSpriteMulti(int a_num, bool a_critical, bool a_self)
		{
			// The multi-hit total always gets a background, either critical or double-attack,
			// stretched to 3 by 1.75 behind the digits.
			SpriteRenderer result = a_critical ? SetCriticalBg(a_self) : SetDoubleAttackBg(a_self);
			result.sortingOrder = a_num * 10;
			result.gameObject.transform.localScale = new Vector3(3f, 1.75f, 1f);

			SpriteRenderer doubleAttackMark = SetDoubleAttackMark(a_self);
			// These values replace the translate and the scale of 4 applied in
			// SetDoubleAttackMark; the mark sorts between the background and the digits.
			doubleAttackMark.transform.localPosition = new Vector3(-0.55f, -0.5f, 0);
			doubleAttackMark.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			doubleAttackMark.sortingOrder = a_num * 10 + 1;

			return result;
		}

        public void Anim()
        {
            // With both ratios at 1, the number rises 2 units over 3 seconds.
            this.Anim(1, 1);
        }
        public void Anim(float dispRatio, float moveRatio, GoEaseType type = GoEaseType.Linear, bool shake = false)
        {
            AnimTranslate(dispRatio, moveRatio, type, shake);
        }

        public void Dispose()
        {
            if (_animCoroutine != null)
            {
                StopCoroutine(_animCoroutine);
            }
            _animCoroutine = null;

            _asset = null;
            ClearGOs();
            material = null;
        }

		private void AnimTranslate(float dispRatio, float moveRatio, GoEaseType type, bool shake)
		{
			// Duration grows with dispRatio and rise distance shrinks with moveRatio: disp 1.5 and
			// move 2 give 4.5 seconds and a 1-unit rise.
			float animTime = 3f * dispRatio;
			float animDist = ANIM_DISTANCE / moveRatio;

			var config = new GoTweenConfig();
			config.setEaseType(type);
			// true makes the target relative, so the number rises from wherever SetInitPos placed
			// it.
			config.localPosition(new Vector3(0, animDist, 0), true);
			
			if (!shake)
			{
				// This path never fades; the object is destroyed when the rise ends.
				config.onComplete(tween => { GameObject.Destroy(this.gameObject); });
				Go.to(this.transform, animTime, config);
			}
			else
			{
				var moveTween = new GoTween(transform, animTime - 1f, config);
				var shakeTween = new GoTween(transform, 0.25f, new GoTweenConfig().shake(new Vector3(0.5f,0.25f,0), GoShakeType.Position, 1));
                // Shakes for 0.25 s, pauses 0.75 s, then rises for animTime minus 1, so the chain
                // as a whole lasts animTime.
                GoTweenChain flow = new GoTweenChain().append(shakeTween).appendDelay(0.75f).append(moveTween);
                flow.setOnCompleteHandler(tween => { GameObject.Destroy(this.gameObject); });
                flow.play();
                _tweens.Add(flow);

				var alphaTween = new GoTween(Alpha, 0.5f, new GoTweenConfig().floatProp("Value", 0f).setEaseType(GoEaseType.QuadOut));
                // The fade starts 0.5 s before the end, so it finishes with the movement; for
                // animTime 4.5 it runs from 4.0 to 4.5 s.
                var alphaChain = new GoTweenChain().appendDelay(animTime - 0.5f).append(alphaTween);
                alphaChain.play();
                _tweens.Add(alphaChain);
			}
		}

		private void AnimAlphaColor(float a_time)
		{
			var config = new GoTweenConfig();
			config.setEaseType(GoEaseType.QuintIn);
			// Tweens the shared material to fully transparent; QuintIn keeps it nearly opaque
			// until late in the duration.
			config.colorProp("color", Color.clear);
			Go.to(this.material, a_time, config);
		}

		private IEnumerator StartAnimAlphaColor(int a_comboIndex)
		{
            // Index 0 fades over one second at once. Later indices hide, wait index*0.17 s, then
            // fade over the rest of ANIM_TIME; for example, index 3 waits 0.51 s and fades over
            // 1.49 s, so every index ends at the same moment.
            if (a_comboIndex == 0)
            {
                AnimAlphaColor(1);
                yield break;
            }

			var material = this.material;
			material.color = Color.clear;

            float delayTime = a_comboIndex * 0.17f;
			yield return new WaitForSeconds(delayTime);
			material.color = Color.white;

            float remainingTime = ANIM_TIME - delayTime;
			this.AnimAlphaColor(remainingTime);
			yield return null;
		}

		public void StartAnimBgSprite(SpriteRenderer a_sr)
		{
			AnimBgSprite(a_sr, 1);
		}

		/// <summary>
		/// 指定したチャイルドのオブジェクトをアニメさせる
		/// </summary>
		private void AnimBgSprite(SpriteRenderer a_sr, float time)
		{
			var config = new GoTweenConfig();
			config.setEaseType(GoEaseType.ElasticOut);
			// Backgrounds are created at scale 3, so this tween settles them to 2 with an elastic
			// overshoot over ANIM_TIME.
			config.scale(new Vector3(2, 2, 2));
			Go.to(a_sr.transform, ANIM_TIME, config);
		}

		private SpriteRenderer SetCriticalBg(bool a_self)
		{
			var transformCriticalBg = new GameObject("CriticalBg");
			// a_self false picks the "other" sprite variant; the two helpers below follow the same
			// pattern.
			var critcalSr = AddSprite(transformCriticalBg, a_self == false ? _asset.otherCriticalBg : _asset.criticalBg);

			transformCriticalBg.transform.SetParent(this.transform, false);
			// Because the object is parented with worldPositionStays false, this scale of 3 is
			// relative to the popup's own scale.
			transformCriticalBg.transform.localScale = new Vector3(3, 3, 3);
			
			return critcalSr;
		}

		private SpriteRenderer SetDoubleAttackBg(bool a_self)
		{
			var transformDoubleAttackBg = new GameObject("DoubleAttackBg");
			var doubleAttackBgSr = AddSprite(transformDoubleAttackBg, a_self == false ? _asset.otherDoubleAttackBg : _asset.doubleAttackBg);

			transformDoubleAttackBg.transform.SetParent(this.transform, false);
			transformDoubleAttackBg.transform.localScale = new Vector3(3, 3, 3);

            return doubleAttackBgSr;
		}

		private SpriteRenderer SetDoubleAttackMark(bool a_self)
		{
			var transformDoubleMark = new GameObject("DoubleAttackMark");
			var doubleAttackMarkSr = AddSprite(transformDoubleMark, a_self == false ? _asset.otherDoubleAttack : _asset.doubleAttack);

			transformDoubleMark.transform.SetParent(this.transform, false);
			transformDoubleMark.transform.Translate(new Vector3(-0.75f, -0.5f, 0));
			transformDoubleMark.transform.localScale = new Vector3(4, 4, 4);

			return doubleAttackMarkSr;
		}

		private NumType GetFontType(bool a_critical, bool a_self)
		{
			if (a_critical){
				return a_self == true ? NumType.AllyCritical : NumType.EnemyCritical;
			} else {
				return a_self == true ? NumType.AllyNormal : NumType.EnemyNormal;
			}
		}
	}
}
