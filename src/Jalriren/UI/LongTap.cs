/*
 * Detects a press held for holdOnThreshold seconds. OnPointerDown records the press position,
 * calls onPress, starts a one-shot UniRx timer, and starts a per-frame watcher that cancels the
 * timer. When the timer fires first, the long tap callbacks run with the stored position, and the
 * component then waits for the next left button release to call onRelease. When the watcher fires
 * first, no long tap or release callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;

namespace Jalriren.UI
{
	public class LongTap : MonoBehaviour, IPointerDownHandler, IEventSystemHandler {

		/// <summary>
		/// Initial value for holdOnThreshold; a value serialized on the component replaces it.
		/// </summary>
		public static float DEFAULT_HOLD_ON_THRESHOLD = 0.4f;
		[SerializeField]
		private float holdOnThreshold = DEFAULT_HOLD_ON_THRESHOLD;
	
		/// <summary>
		/// ロングタップを判定するスクリーン距離
		/// </summary>
		public static float distanceThreshold = 30;

		private Vector2 _touchScreenPos = new Vector2(0, 0);

		public Action onLongTap;
		public Action onPress;
		public Action onRelease;
		/// <summary>
		/// ロングタップ成功時に渡されるタップ座標
		/// </summary>
		public Action<float, float> onLongTapScreenPos;
		
		private IDisposable _pointerDownSubscription;
		private IDisposable _pointerUpSubscription;
		private IDisposable _longTapCancelSubscription;

		public void OnPointerDown(PointerEventData eventData) {
			_touchScreenPos = eventData.position;

			if(this.onPress != null) {
				this.onPress();
			}

			// The timer emits once and then completes. On completion, both the timer and the
			// cancel watcher are disposed, so a finished long tap is not cancelled afterwards.
			_pointerDownSubscription = Observable.Timer(TimeSpan.FromSeconds(holdOnThreshold))
				.First()
				.Subscribe(_ => {
				if(onLongTap != null) {
					onLongTap();
				}
				if(onLongTapScreenPos != null) {
					onLongTapScreenPos(_touchScreenPos.x, _touchScreenPos.y);
				}

				// After a long tap, this watches each frame for the left button being released.
				// Take(1) makes onRelease fire once, and the subscription then disposes itself.
				_pointerUpSubscription = this.UpdateAsObservable()
					.Where(n => Input.GetMouseButtonUp(0))
						.Take(1)
					.Subscribe(n => {
						this.OnPointerReleased();	
					}, () => {
						_pointerUpSubscription.Dispose();
					});
			}, () => {
				_pointerDownSubscription.Dispose();
				_longTapCancelSubscription.Dispose();
			});

			// On the first frame the watch condition holds before the timer fires, the timer is
			// disposed, so neither onLongTap nor onRelease runs.
			_longTapCancelSubscription = this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonUp(0) || distanceThreshold <= Vector2.Distance (_touchScreenPos, eventData.position))
					.First()
					.Subscribe(_ => {
					this.OnPointerCanceled ();
				});
			
		}

		private void OnPointerCanceled () {
			if(_pointerDownSubscription != null) {
				_pointerDownSubscription.Dispose ();
			}
			if(_longTapCancelSubscription != null) {
				_longTapCancelSubscription.Dispose ();
			}
		}

		private void OnPointerReleased () {

			if(this.onRelease != null) {
				this.onRelease();
			}
		}
	}
}
