/*
 * Pops a UI element in: SetLocalScaleZero hides it, and StartAnimation scales it to 1.25 over 0.25
 * s and then back to 1.0 over 0.1 s through a GoKit chain.
 */
using UnityEngine;

namespace Jalriren.UI
{
	public class BalloonMove : MonoBehaviour
	{
		private RectTransform rectTransform
		{
			get
			{
				return transform as RectTransform;
			}
		}
	
		public void SetLocalScaleZero()
		{
			rectTransform.localScale = Vector3.zero;
		}
	
		public void StartAnimation()
		{
			GoTweenChain tweenChain = new GoTweenChain();
			tweenChain.append(rectTransform.scaleTo(0.25f, 1.25f) );
			tweenChain.append(rectTransform.scaleTo(0.1f, 1.0f) );
			tweenChain.play();
		}
	}
}
