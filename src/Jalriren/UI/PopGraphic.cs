/*
 * Plays a size pulse on a UI element: it grows to 110% of its current width and height over 0.5 s,
 * pauses 0.1 s, then shrinks back over 0.1 s. Awake must cache the RectTransform before PopUp
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Jalriren.UI {
	public class PopGraphic : MonoBehaviour {

		const float UP_SPEED = 0.5f;
		const float DOWN_SPEED = 0.1f;
		const float POP_UP_RATE = 1.1f;

		RectTransform _rectTransform;

		void Awake(){
			_rectTransform = this.transform.GetComponent<RectTransform>();
		}

		public void PopUp() {
			var config1 = new GoTweenConfig();
			// Both target sizes are read before the chain plays, so a 100x40 element grows to
			// 110x44 and then returns to 100x40.
			config1.sizeDelta( new Vector2(_rectTransform.rect.width*POP_UP_RATE, _rectTransform.rect.height*POP_UP_RATE), false );
			var tween1 = Go.to(this.transform, UP_SPEED, config1);

			var config2 = new GoTweenConfig();
			config2.sizeDelta( new Vector2(_rectTransform.rect.width, _rectTransform.rect.height), false );
			var tween2 = Go.to(this.transform, DOWN_SPEED, config2);

			var tweenConfig = new GoTweenCollectionConfig();
			var tweenChain = new GoTweenChain(tweenConfig);

			tweenChain.append( tween1 );
			tweenChain.appendDelay(DOWN_SPEED);
			tweenChain.append( tween2 );

			tweenChain.goToAndPlay(0.2f,true);
		}

	}

}
