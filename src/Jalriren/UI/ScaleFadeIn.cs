/*
 * On Awake, tweens the object's localScale from _fadeInSize up to the scale it already has, over
 * _fadeInSec.
 */
using UnityEngine;

namespace Jalriren.UI {
    public class ScaleFadeIn : MonoBehaviour {

        public float _fadeInSec = 0.2f;

        // アニメーション開始時の画像のサイズ
        public Vector3 _fadeInSize = new Vector3( 0.6f, 0.6f, 1f );

        void Awake() {
            ScaleFadeInTween();
        }

        private GoTween ScaleFadeInTween() {

            var config = new GoTweenConfig();
            config.vector3Prop( "localScale", _fadeInSize, false );

            RectTransform rect = this.transform as RectTransform;
            // Go.from begins at the configured value and ends at the current one.
            return Go.from( rect, _fadeInSec, config );
        }
    }

}
