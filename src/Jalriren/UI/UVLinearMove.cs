/*
 * Scrolls a RawImage texture between StartMove and EndMove by shifting its uvRect offset every
 * frame at a fixed rate per second, keeping the rect size at 1 by 1.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;

namespace Jalriren.UI
{
	[RequireComponent(typeof(UnityEngine.UI.RawImage))]
	public class UVLinearMove : MonoBehaviour
	{
		[SerializeField]
		private float _moveUPerSec;

		[SerializeField]
		private float _moveVPerSec;

		private UnityEngine.UI.RawImage _rawImage;

		private UnityEngine.UI.RawImage rawImage {
			get {
				if(_rawImage == null) {
					_rawImage = GetComponent<UnityEngine.UI.RawImage>();
				}
				return _rawImage;
			}
		}

		private IDisposable _moveSubscription;

		public void StartMove() {
			rawImage.uvRect = new Rect(0f, 0f, 1f, 1f);
			// The offset grows by rate times frame time, e.g. a rate of 0.5 per second adds 0.5 to
			// x over each second.
			_moveSubscription = this.transform.UpdateAsObservable().Subscribe(_ => {
				rawImage.uvRect = new Rect(rawImage.uvRect.x + _moveUPerSec * Time.deltaTime, rawImage.uvRect.y + _moveVPerSec * Time.deltaTime, 1f, 1f);
			});
		}

		public void EndMove() {
			// Resets the offset, then disposes the per-frame subscription so the scrolling stops.
			rawImage.uvRect = new Rect(0f, 0f, 1f, 1f);
			if(_moveSubscription != null) {
				_moveSubscription.Dispose();
				_moveSubscription = null;
			}
		}

	}
}
