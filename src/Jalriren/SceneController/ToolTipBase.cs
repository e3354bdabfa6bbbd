/*
 * Runs the shared open and close animation for the tooltip popups and tracks their state in mode.
 * AnimationOpen grows the popup from the reduced scale held in initVec3 and fades it in, while
 * AnimationClose runs the same two tween configs in the opposite direction. Only the scale tween's
 * update and complete handlers move mode through Opening, Opened, Closing and Closed. When the
 * close finishes, DisposeToolTip runs, the object is deactivated and mode returns to Closed.
 */
using UnityEngine;
using System;


namespace Jalriren.SceneController
{
	public abstract class ToolTipBase : MonoBehaviour
	{
		/// <summary>
		/// The scale the popup grows from when opening and shrinks back to when closing.
		/// </summary>
		readonly Vector3 initVec3 = new Vector3 (0.8f, 0.8f, 1f);
		
		/// <summary>
		/// Saved by AnimationOpen so that AnimationClose can reuse the same duration.
		/// </summary>
		protected float animationSec;
		
		protected GoTweenConfig _scaleConfig;
		protected GoTweenConfig _alphaConfig;
		
		protected CanvasGroup _canvasGroup;
		
		protected ToolTipBase() {}

		public System.Action onBeforeOpen = () => {};
		public System.Action onBeforeClose = () => {};
		
		
		public Mode mode {
			get;
			protected set;
		}
		
		protected CanvasGroup canvasGroup { get {
				if(_canvasGroup == null) {
					_canvasGroup = GetComponent<CanvasGroup>();
				}
				return _canvasGroup;
		}}
		
		/// <summary>
		/// Awake must run before any open or close, because both build their tweens from these
		/// configs and the initial Closed mode is set here.
		/// </summary>
		protected virtual void Awake ()
		{
			_scaleConfig = new GoTweenConfig();
			_scaleConfig.setEaseType(GoEaseType.Linear);
			_scaleConfig.addTweenProperty(new Vector3TweenProperty("localScale", initVec3));
			
			_alphaConfig = new GoTweenConfig();
			_alphaConfig.setEaseType(GoEaseType.QuintIn);
			_alphaConfig.addTweenProperty(new FloatTweenProperty("alpha",0f));
			
			mode = Mode.Closed;
		}
		
		public virtual void AnimationOpen(float animationSec)
		{
			// The object is activated before the mode check, so a call that arrives while the
			// popup is not Closed still leaves it active without restarting the animation.
			gameObject.SetActive(true);
			
			if (mode != Mode.Closed) {
				return;
			}
			
			if(onBeforeOpen != null) {
				onBeforeOpen();
			}
			
			
			RectTransform transform = this.transform as RectTransform;
			// Go.from tweens from the config values to the current values, so scale 1 and alpha 1
			// are set first as the end points.
			transform.localScale = new Vector3(1,1,1);
			var tween = Go.from(transform, this.animationSec = animationSec, _scaleConfig);
			
			canvasGroup.alpha = 1f;
			Go.from(canvasGroup, this.animationSec, _alphaConfig);
			tween.setOnUpdateHandler(delegate(AbstractGoTween goTween) {
				mode = Mode.Opening;
			});
			tween.setOnCompleteHandler(delegate(AbstractGoTween goTween) {
				mode = Mode.Opened;
			});
		}
		
		public virtual void AnimationClose()
		{
			if(mode != Mode.Opened) {
				return;
			}
			
			if(onBeforeClose != null) {
				onBeforeClose();
			}
			
			RectTransform transform = this.transform as RectTransform;
			
			// Go.to goes from the current values to the config values, which are a scale of 0.8
			// and an alpha of 0.
			var tween = Go.to(transform, animationSec, _scaleConfig);
			Go.to(canvasGroup, animationSec, _alphaConfig);
			tween.setOnUpdateHandler(delegate(AbstractGoTween goTween) {
				mode = Mode.Closing;
			});
			
			tween.setOnCompleteHandler(delegate(AbstractGoTween goTween) {
				// In the shown subclasses this call destroys the gameObject.
				DisposeToolTip();		
				gameObject.SetActive(false);	
				mode = Mode.Closed;
			});
		}
		
		public virtual void DisposeToolTip()
		{
			// The callbacks are reset to no-ops so handlers from a past use do not fire on the
			// next open.
			onBeforeOpen = () => {};
			onBeforeClose = () => {};
		}
		
		public enum Mode
		{
			None,
			Closed,
			Opening,
			Opened,
			Closing
		}
	}
}
