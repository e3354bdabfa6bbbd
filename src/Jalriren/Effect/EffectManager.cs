/*
 * Shows front-most effects as children of a single EffectManager found in the scene on first use.
 * PlayEffect clones a prefab and starts its Animator; when the EventRegister callback fires, it
 * runs the finish callback and optionally destroys the clone. ClearAllEffects destroys every
 * current child.
 */
using UnityEngine;
using Jalriren.Util;
using System;

namespace Jalriren.Effect {
	/// <summary>
	/// 画面最前面にでるエフェクトを管理
	/// </summary>
	public class EffectManager : MonoBehaviour {
	
		private static EffectManager _instance;
		public static EffectManager instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = FindObjectOfType<EffectManager>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// 指定したエフェクトを表示する。
		/// </summary>
		public static void PlayEffect(GameObject effectPrefab, Action onEffectFinishCallBack = null, bool destroyOnFinish = true)
		{
			var effect = Instantiate (effectPrefab).transform;
			var animator = effect.GetComponent<Animator> ();
			var register = effect.GetComponent<EventRegister> ();
			// A prefab lacking either component is still instantiated, but it is neither parented
			// nor played, and no callback is wired.
			if (animator == null || register == null)
				return;
			effect.SetParent (instance.transform, false);
			animator.Play (0);
			// Runs on every firing of the register and ignores the message string; the finish
			// callback runs before the destroy.
			register.callback = (string mes) => {
				if( onEffectFinishCallBack != null) {
					onEffectFinishCallBack();
				}
				if(destroyOnFinish) {
					Destroy(effect.gameObject);
				}
			};
		}

		/// <summary>
		/// 表示されているすべてのエフェクトを削除する
		/// </summary>
		public static void ClearAllEffects()
		{
			foreach(Transform child in instance.transform) {
				Destroy(child.gameObject);
			}
		}
	}
}
