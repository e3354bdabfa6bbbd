/*
 * Fades every active CanvasGroup under this object through one Update-stream subscription, giving
 * each a cosine phase offset spread evenly around the circle so they pulse in turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Jalriren.UI
{
	/// <summary>
	/// ・親オブジェクトに対してセットすれば適用される
	/// </summary>
	public class ChildBlinker : MonoBehaviour
	{
		private List<IDisposable> _subscriptions = new List<IDisposable>();

		public void CreateBlinkSubscription() {
			// Disposing first keeps repeated calls from stacking subscriptions.
			Dispose ();

			var canvasGroups = transform.GetComponentsInChildren<CanvasGroup> (false);

			// カウント用
			float sec = 0.0f;

			int blinkObjNum = canvasGroups.Length;

			// The groups are captured once, so children added later join only after another call.
			if (blinkObjNum < 2) {
				return;
			}

			_subscriptions.Add (transform.UpdateAsObservable ().Subscribe (_ => {
				sec += Time.deltaTime;

				for (int i = 0; i < blinkObjNum; i++) {
					// For 3 groups the phases are 0, 2π/3 and 4π/3.
					canvasGroups [i].alpha = 2.0f * (float)blinkObjNum *  Mathf.Cos( sec + (2 * Mathf.PI) / (float)(blinkObjNum ) * (float)i ) ;
				}
				
				return;
			}));
		}

		private void Dispose() {
			foreach (var s in _subscriptions) 
			{
				s.Dispose ();
			}
			_subscriptions.Clear ();
		}
	}
}
