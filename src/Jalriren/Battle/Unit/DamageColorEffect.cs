/*
 * Tints a character's material each frame to show hit, poison and near-death states, or a gray
 * mask. Update advances one effect, in the priority hit, then poison, then near death, and each
 * effect writes the shared _offsetColor. It then sends either that offset or a fixed gray mask to
 * the MeshRenderer's material, or to the EnemyMovieClip's material when no MeshRenderer is
 * present. The public Start methods only set flags. StopPoison and StopNearDeath also zero the
 * offset and write it at once.
 */
using System.Runtime.CompilerServices;
using Jalriren.SwfMovieClip;
using UnityEngine;

namespace Jalriren.Battle.Unit
{
	/// <summary>
	/// エフェクトコンポーネント。
	/// キャラクターのマテリアルのシェーダの値を書き換えて表現を行う。
	/// </summary>
	public class DamageColorEffect : MonoBehaviour
	{
		/// <summary>
		/// Hit fade speed per second. At 1, a red channel starting at 1.0 reaches 0 in about one
		/// second.
		/// </summary>
		const float recoverColorElement = 1f;
		const float poisonUpDownElement = 0.3f;
		/// <summary>
		/// The near-death red channel moves 120/255 per second, so one sweep between 64/255 and
		/// 128/255 takes about 0.53 s.
		/// </summary>
		const float deadRedElement = 120f / 255.0f;

		private static Color _maskColor = new Color(0.5f, 0.5f, 0.5f, 1f);

		//有毒
		private bool _isPoison = false;
		private bool _poisonUp = true; //trueで上りfalseで下がる
		/// <summary>
		/// Scales the poison color and bounces between 0.4 and 0.9 in UpdatePoison.
		/// </summary>
		private float _poisonRate = 0.0f;

		//危ない
		private bool _isNearDeath = false;
		private bool _deadRedUp = false;

		//ダメージ
		private bool _isHit = false;

		private bool _maskEnable = false;
		/// <summary>
		/// Shared by all three update methods. Its alpha is never changed and stays 0.
		/// </summary>
		private Color _offsetColor = new Color(0, 0, 0, 0);

		private static Color _AllOneColor = new Color(1, 1, 1, 1);
		private static Color _AllZeroColor = new Color(0, 0, 0, 0);
		/// <summary>
		/// Only one effect advances per frame, so a hit pauses the poison or near-death pulse until
		/// the hit fade ends. While the mask is on, the effects still advance but their color is
		/// not written.
		/// </summary>
		private void Update()
		{
			if (_isHit){
				UpdateHit();
			} else if(_isPoison){
				UpdatePoison();
			} else if(_isNearDeath){
				UpdateNearDeath();
			}

			if (!_maskEnable){
				SetOffsetColor();
			}else{
				SetMaskColor();
			}
		}

		/// <summary>
		/// 毎フレーム走らせる必要があるのでここに
		/// </summary>
		private void UpdateHit()
		{
			// All three channels drop by the same amount and clamp at 0. From StartHit's (1,
			// 5/255, 48/255), green and blue reach 0 within a few frames and red after about one
			// second. _isHit clears only once all three are 0.
			float rate = recoverColorElement * Time.deltaTime;

			_offsetColor.r -= rate;

			if (_offsetColor.r <= 0.0f){
				_offsetColor.r = 0.0f;
			}

			_offsetColor.g -= rate;

			if (_offsetColor.g <= 0.0f){
				_offsetColor.g = 0.0f;
			}

			_offsetColor.b -= rate;

			if (_offsetColor.b <= 0.0f){
				_offsetColor.b = 0.0f;
			}


			if (_offsetColor.r <= 0.0f && _offsetColor.g <= 0.0f && _offsetColor.b <= 0.0f){
				_isHit = false;
				Debug.Log("[DamageColorEffect] hit = false");
			}
		}

		private void SetMaskColor()
		{
			MeshRenderer renderer = this.GetComponent<MeshRenderer>();
			if (renderer != null){
				//ジャマカラーをゼロにしないと、マスクかけてもジャマカラーで上塗りされて、
				//完全に白くなる。ジャマカラーはダメージとかくらったときの色なので、
				//ダメージ色＋マスクだと混ぜ合わさった色になっちゃうので、
				//ダメージかけたときはマスクをしない。ってことで。
				renderer.material.SetColor("_OffsetColor", _AllZeroColor);

				renderer.material.SetColor("_Color", _maskColor);
				return;
			}

			// Fallback when there is no MeshRenderer. If the clip or its material is null, nothing
			// is written.
			EnemyMovieClip scaleCircleMovie 
				= this.gameObject.GetComponent<EnemyMovieClip>();

			if (scaleCircleMovie != null && scaleCircleMovie.material != null){
				scaleCircleMovie.material.SetColor("_OffsetColor", _AllZeroColor);

				scaleCircleMovie.material.SetColor("_Color", _maskColor);
			}
		}

		private void SetOffsetColor(){
			MeshRenderer renderer =  this.gameObject.GetComponent<MeshRenderer>();
			if (renderer!= null){
				// Writes a per-renderer copy of the material, as SetMaskColor does.
				renderer.material.SetColor("_OffsetColor", _offsetColor);
				renderer.material.SetColor("_Color", _AllOneColor);
				return;
			}

			EnemyMovieClip scaleCircleMovie = 
				this.gameObject.GetComponent<EnemyMovieClip>();

			if (scaleCircleMovie != null && scaleCircleMovie.material != null){
				scaleCircleMovie.material.SetColor("_OffsetColor", _offsetColor);

				scaleCircleMovie.material.SetColor("_Color", _AllOneColor);
			}
		}

		/// <summary>
		/// Writes immediately instead of waiting for Update, so the cleared tint shows even if the
		/// component is disabled right after. DeadFadeOut calls StopNearDeath and then disables
		/// this component.
		/// </summary>
		private void ResetColor()
		{
			_offsetColor.r = 0;
			_offsetColor.g = 0;
			_offsetColor.b = 0;

			SetOffsetColor();
		}

		/// <summary>
		/// 毎フレーム走らせる必要があるのでここに。
		/// </summary>
		private void UpdatePoison()
		{
			// At 0.3 per second, a sweep between 0.4 and 0.9 takes about 1.67 s. At rate 0.9 the
			// red channel is (193/255)*0.9 ≈ 0.68.
			float element = poisonUpDownElement * Time.deltaTime;

			if (_poisonUp){
				_poisonRate += element;

				if (_poisonRate >= 0.9f){
					_poisonRate = 0.9f;
					_poisonUp = false;
				}
			}else{
				_poisonRate -= element;

				if (_poisonRate <= 0.4f){
					_poisonRate = 0.4f;
					_poisonUp = true;
				}
			}

			_offsetColor.r = (193.0f / 255.0f) * _poisonRate;
			_offsetColor.g = (38.0f / 255.0f) * _poisonRate;
			_offsetColor.b = (251.0f / 255.0f) * _poisonRate;
		}

		/// <summary>
		/// 毎フレーム走らせる必要があるのでここに。
		/// </summary>
		private void UpdateNearDeath()
		{
			// Only the red channel pulses. Green and blue keep whatever values they already had.
			float element = deadRedElement * Time.deltaTime;

			if (_deadRedUp){
				_offsetColor.r += element;

				if (_offsetColor.r >= 128.0f / 255.0f){
					_offsetColor.r = 128.0f / 255.0f;
					_deadRedUp = false;
				}
			}else{
				_offsetColor.r -= element;

				if (_offsetColor.r <= 64.0f / 255.0f){
					_offsetColor.r = 64.0f / 255.0f;
					_deadRedUp = true;
				}
			}
		}

		/// <summary>
		/// Calling again during a fade restarts it from full strength.
		/// </summary>
		public void StartHit()
		{
			_isHit = true;

			_offsetColor.r = 255.0f / 255.0f;
			_offsetColor.g = 5.0f / 255.0f;
			_offsetColor.b = 48 / 255.0f;
		}

		/// <summary>
		/// Rate and direction are not reset, so the pulse resumes from the previous run's values.
		/// </summary>
		public void StartPoison()
		{
			_isPoison = true;
		}

		public void StopPoison()
		{
			// The guard keeps a stop without a matching start from wiping the tint of another
			// effect.
			if (_isPoison == false){
				return;
			}
			_isPoison = false;
			ResetColor();
		}

		public void StartNearDeath()
		{
			_isNearDeath = true;
		}

		public void StopNearDeath()
		{
			if (_isNearDeath == false){
				return;
			}
			_isNearDeath = false;
			ResetColor();
		}

		public void StartMask()
		{
			_maskEnable = true;
		}

		public void StopMask()
		{
			_maskEnable = false;
		}
	}
}
