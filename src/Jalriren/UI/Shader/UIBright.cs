/*
 * Animates a float named _brightestU on an assigned material. Awake links the material to a
 * reactive property, and GetBrightTween tweens that property.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
namespace Jalriren.UI.Shader{
    public class  UIBright : MonoBehaviour {

		[SerializeField]
		private MaskableGraphic _graphic;

		[SerializeField]
		private Material _mat;

		private ReactiveProperty<float> _brightestU = new ReactiveProperty<float>(-1f);

		void Awake() {
			_graphic.material = _mat;

			_brightestU.Subscribe( a => {
				_mat.SetFloat( "_brightestU", a );
			} );
        }

		public GoTween GetBrightTween( float sec = 0.5f ) {
			// Resetting to -1 first makes each tween run the full range from -1 to 2.
			_brightestU.Value = -1;

			var config = new GoTweenConfig();
			config.floatProp( "Value", 2 );

			var goTween = Go.to( _brightestU, sec, config  );

			return goTween;
		}

    }
}
