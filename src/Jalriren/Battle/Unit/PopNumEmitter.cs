/*
 * Creates PopNum children of this object for single damage, multi-hit damage, HP and MP recovery,
 * and poison, each with its own placement, scale and animation. Init must run first, because each
 * Pop method throws while the asset is missing. For the non-player side, GetScaleRatio and
 * GetAnimationRatio enlarge the number and lengthen its display as the value grows. Multi-hit
 * damage gets a container whose PopNumMulti drives both the per-hit and total popups, using the
 * PopNumPositionizer found on this object at Init.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.VO;

namespace Jalriren.Battle.Unit
{
	/// <summary>
	/// ダメージ、回復を表示する数値オブジェクトを生成する
	/// </summary>
	public class PopNumEmitter : MonoBehaviour
    {
        private BattleNumAsset _asset;
		private PopNumPositionizer _positionizer;

        /// <summary>
        /// PopNumEmitter Init
        /// </summary>
        public void Init(BattleNumAsset a_asset)
		{
			this._asset = a_asset;
			// Null if no PopNumPositionizer sits on this GameObject; it is handed on unchanged to
			// PopNumMulti.
			this._positionizer = GetComponent<PopNumPositionizer>();
		}

		/// <summary>
		/// ダメージ表示
		/// </summary>
		public void PopDamage(int damage, bool a_critical, bool a_player, bool a_self)
		{
            if (_asset == null)
            {
                throw new Exception("[PopNumEmitter.PopDamage] _asset == null");
            }

            var numObj = new GameObject("Damage");
            PopNum popNum = numObj.AddComponent<PopNum>();

            // Taking the absolute value keeps a minus sign away from int.Parse in
            // PopNum.CreateNumGOs.
            damage = System.Math.Abs(damage);   //念のため絶対値する

			popNum.Init(_asset);
			popNum.SetNum(damage, a_critical, a_self);
			popNum.transform.SetParent(this.transform, false);
			// SetInitPos assigns localScale outright, so the value-based ratio must be applied
			// after it; non-player damage of 1200 ends at 0.7 × 1.3 = 0.91.
			popNum.SetInitPos(a_player);
			popNum.transform.localScale *= GetScaleRatio(damage, a_player);
			
			SpriteRenderer sr = popNum.SetBgSprite(damage, a_critical, a_self);
			if (sr != null)
			{
				popNum.StartAnimBgSprite(sr);
			}

            if (a_player == true)
            {
                // Player side: 1.8 s and a rise of about 1.21 units, easing out toward the end.
                popNum.Anim(0.6f, 1.65f, GoEaseType.QuartOut);
            }
            else
            {
                float disp, move;
                GetAnimationRatio(damage, a_player, out disp, out move);
                // Non-player side: damage of 1200 clamps to t = 1, giving 4.5 s, a 1-unit rise,
                // and the shake chain because the value is at least 1000.
                popNum.Anim(disp, move, GoEaseType.Linear, damage >= 1000);
            }
		}

		public void PopDamageMulti(EffectInfos info, bool a_player, bool a_self)
		{
            if (_asset == null)
            {
                throw new Exception("[PopNumEmitter.PopDamageMulti] _asset == null");
            }

            var gameObject = new GameObject("DamageMulti");

			gameObject.transform.SetParent(this.transform, false);
			gameObject.transform.localPosition = new Vector3(0, 0, -10);

			bool critical = info.critical;
			int count = info.hp_value.Count;
			int sum = 0;

			var popNums = new List<PopNum>();
			for (int i = 0; i < count; ++i)
			{
				// Each hit is made positive before summing, so the total is the sum of magnitudes;
				// the single critical flag from info applies to every hit.
				var damage = System.Math.Abs(info.hp_value[i]);
				popNums.Add(CreatePopNum(gameObject.transform, damage, false, critical, a_player, a_self));
				sum += damage;
			}
			// The total is created last and is the only popup given a background.
			var sumPopNum = CreatePopNum(gameObject.transform, sum, true, critical, a_player, a_self);

			PopNumMulti popNumMulti = gameObject.AddComponent<PopNumMulti>();
			popNumMulti.Initialize(a_player, popNums, sumPopNum, this._positionizer);
		}

        private PopNum CreatePopNum(Transform parent, int damage, bool sum, bool critical, bool a_player, bool a_self)
        {
            var numObj = new GameObject("Damage");
            numObj.transform.SetParent(parent, false);

            PopNum popNum = numObj.AddComponent<PopNum>();
            popNum.Init(_asset);
            popNum.SetNum(damage, critical, a_self);
            // SetInitScale sets the base scale, and the ratio multiplies it afterward; a
            // background added in between is a child, so it scales along.
            popNum.SetInitScale(a_player);

			if (sum)
			{
				popNum.SetBgSpriteMulti(damage, critical, a_self);
			}

			popNum.transform.localScale *= GetScaleRatio(damage, a_player);
			return popNum;
        }

        /// <summary>
        /// 回復(HP)
        /// </summary>
        public void PopRecoveryHP(int a_value, bool a_player)
        {
            if (_asset == null)
            {
                throw new Exception("[PopNumEmitter.PopRecoveryHP] _asset == null");
            }

            var numObj = new GameObject("RecoverHP");
            PopNum popNum = numObj.AddComponent<PopNum>();

            popNum.Init(_asset);
            popNum.SetHpNum(a_value);
            popNum.transform.SetParent(this.transform, false);
            // HP numbers use the fixed recovery spot on the non-player side, then show for 1.8 s
            // while rising about 1.33 units.
            popNum.SetInitPosRecovery(a_player);
            popNum.transform.localScale *= GetScaleRatio(a_value, a_player);
            popNum.Anim(0.6f, 1.5f, GoEaseType.QuartOut);
        }

        /// <summary>
        /// 回復(MP)
        /// </summary>
        public void PopRecoveryMP(int a_value, bool a_player)
        {
            if (_asset == null)
            {
                throw new Exception("[PopNumEmitter.PopRecoveryMP] _asset == null");
            }

            var numObj = new GameObject("RecoverMP");
            PopNum popNum = numObj.AddComponent<PopNum>();

            popNum.Init(_asset);
            popNum.SetMpNum(a_value);
            popNum.transform.SetParent(this.transform, false);
            // MP numbers use the random damage placement, no value-based scale, and the default
            // 3-second, 2-unit rise.
            popNum.SetInitPos(a_player);
            popNum.Anim();
        }

        /// <summary>
        /// 毒ダメージ表示
        /// </summary>
        public void PopPoison(int a_value, bool a_player)
        {
            if (_asset == null)
            {
                throw new Exception("[PopNumEmitter.PopPoison] _asset == null");
            }

            var numObj = new GameObject("Poison");
            PopNum popNum = numObj.AddComponent<PopNum>();
            a_value = System.Math.Abs(a_value);
            popNum.Init(_asset);
            popNum.SetPoisonNum(a_value);
            popNum.transform.SetParent(this.transform, false);
            popNum.SetInitPosRecovery(a_player);
            popNum.transform.localScale *= GetScaleRatio(a_value, a_player);
            if (a_player == true)
            {
                popNum.Anim(0.6f, 1.65f, GoEaseType.QuartOut);
            }
            else
            {
                float disp, move;
                GetAnimationRatio(a_value, a_player, out disp, out move);
                // On the non-player side, poison scales its duration and rise like damage but
                // never shakes, since Anim's shake flag keeps its default of false.
                popNum.Anim(disp, move);
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
		{
            // Only direct children are visited; for each PopNum found, its digits are cleared and
            // the component itself, not its GameObject, is destroyed.
            foreach (Transform t in this.transform)
            {
                PopNum num = t.GetComponent<PopNum>();
                if (num != null)
                {
                    num.Dispose();
                    Destroy(num);
                }
            }
        }

        /// <summary>
        /// ダメージ値によって数字の大きさを変える
        /// </summary>
        /// <returns>The scale ratio.</returns>
        /// <param name="damage">Damage.</param>
        /// <param name="a_player">If set to <c>true</c> a player.</param>
        private float GetScaleRatio(int damage, bool a_player)
        {
            float result = 1;
            if (a_player == true) return result;

            // Non-player thresholds: 5 gives 0.8, 50 gives 0.9, 250 gives 1, 750 gives 1.15, and
            // 1200 gives 1.3.
            if (damage <= 9) result = 0.8f;
            else if(damage <= 99) result = 0.9f;
            else if(damage <= 499) result = 1f;
            else if(damage <= 999) result = 1.15f;
            else result = 1.3f;

            return result;
        }

        private void GetAnimationRatio(int damage, bool a_player, out float dispRatio, out float moveRatio)
        {
            if(a_player == false)
            {
                // Damage is clamped to 0..1000 and mapped linearly. 500 gives t = 0.5, a display
                // ratio of 1.075 (3.225 s in AnimTranslate) and a move ratio of 1.5 (about a
                // 1.33-unit rise); 1000 and above give 1.5 and 2.
                float t = Mathf.Clamp(damage, 0, 1000) / 1000.0f;
                dispRatio = Mathf.Lerp(0.65f, 1.50f, t);
                moveRatio = Mathf.Lerp(1f, 2f, t);
            }
            else
            {
                dispRatio = moveRatio = 1f;
            }
        }
	}
}
