/*
 * Fades a UI graphic out after a delay. The alpha lives in a ReactiveProperty that a GoKit tween
 * animates through its "Value" property, and Update copies that value into the graphic's color
 * whenever it differs. The property starts at 0, so the graphic is transparent until PlayFadeOut
 * sets it to 1, waits _showSec, and tweens it to 0 over _fadeOutSec.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Jalriren.UI
{
	public class AlphaFadeOut : MonoBehaviour
	{
		private MaskableGraphic _graphic;
		private GoTweenChain _tweenChain;
		public float _showSec = 2.0f;
		public float _fadeOutSec = 2.0f;
		private ReactiveProperty<float> _graphicAlpha = new ReactiveProperty<float>( 0 );

		void Awake ()
		{
			_graphic = transform.GetComponent<MaskableGraphic>();
		}

		public void PlayFadeOut()
		{
			if(_tweenChain != null)
			{
				// Destroys any fade still running so only one chain ever drives the alpha.
				_tweenChain.destroy();
			}

			_tweenChain = new GoTweenChain();

			// Sets the alpha directly as well as through the property, so the graphic is fully
			// visible at once rather than on the next Update.
			_graphicAlpha.Value = 1.0f;
			_graphic.color = new Color(
				_graphic.color.r,
				_graphic.color.g,
				_graphic.color.b,
				_graphicAlpha.Value
				);

			_tweenChain.appendDelay(_showSec);
			_tweenChain.append( CreateAlphaFadeOutTween( 0.0f ));
			_tweenChain.play();
		}

		void Update()
		{
			if(_graphic.color.a != _graphicAlpha.Value)
			{
				_graphic.color = new Color(
					_graphic.color.r,
					_graphic.color.g,
					_graphic.color.b,
					_graphicAlpha.Value
				);
			}
		}

		public void ForceCompleteAlphaFadeOutTween()
		{
			if(_tweenChain != null && _tweenChain.state != GoTweenState.Complete)
			{
				// Jumps the running chain to its end state, skipping the remaining delay and fade.
				_tweenChain.complete();
			}
		}

		private GoTween CreateAlphaFadeOutTween( float alpha )
		{
			var gotweenConfig = new GoTweenConfig();
			// GoKit animates the named property on the ReactiveProperty by reflection, so the
			// string has to match that property name.
			gotweenConfig.floatProp( "Value", alpha );
			GoTween goTween = Go.to( _graphicAlpha, _fadeOutSec, gotweenConfig );
			return goTween;
		}
	}
}
