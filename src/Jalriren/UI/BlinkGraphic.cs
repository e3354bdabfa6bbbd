/*
 * Pulses a UI graphic's alpha, its RGB, or both, with a cosine wave. Each channel moves between
 * its original value and goalRatio times that value. Initialize records the current color as the
 * original and resets the timer. Update advances the timer only while the graphic exists and is
 * enabled, then applies whichever pulses are switched on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI
{
	public class BlinkGraphic : MonoBehaviour
	{
        [SerializeField()]
		private float _vibrationSec = 0.5f;
        public bool _alphaVibration = true;
        public bool _colorVinration = false;
        /// <summary>
        /// Fraction of the original value at the low point; 0.5 with alpha 1 swings between 1 and
        /// 0.5.
        /// </summary>
        public float goalRatio = 0.5f;
        private Color _originalColor = new Color( 0.0f, 0.0f, 0.0f );

        private MaskableGraphic _graphic;

        /// <summary>
        /// 経過時間
        /// </summary>
        private float _sec;
        /// <summary>
        /// Lets callers read or set the phase of the pulse, for example to put several blinking
        /// graphics in step.
        /// </summary>
        public float sec{
            get{ return _sec;}
            set{ _sec = value;}
        }


        /// <summary>
        /// Awake this instance.
        /// </summary>
        void Awake()
        {
			_graphic = transform.GetComponent<MaskableGraphic>();
            if( _graphic == null ) return;
            Initialize();
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public void Initialize()
        {
            if( _graphic == null ) _graphic = transform.GetComponent<MaskableGraphic>();
            // Whatever color is current becomes the reference, so calling this mid-pulse records a
            // partly faded color.
            _originalColor = _graphic.color;
            _sec = 0f;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        void Update()
        {
            if( _graphic == null ) return;
            if( !_graphic.enabled ) return;

            // Time is not added while the graphic is disabled, so the pulse resumes from where it
            // stopped.
            _sec += Time.deltaTime;

            // α値ビブレーション
            if( _alphaVibration )
            {
                AlphaVibration();
            }

            // カラービブレーション
            if( _colorVinration )
            {
                ColorVibration();
            }
        }

        /// <summary>
        /// Colors the vibration.
        /// </summary>
        private void ColorVibration()
        {
            // RGB値の算出
            float color_r = ( 1f + goalRatio ) * 0.5f * _originalColor.r + ( 1f - goalRatio ) * 0.5f * _originalColor.r * Mathf.Cos( ( Mathf.PI / _vibrationSec ) * _sec );
            // Same formula per channel: at _sec 0 the cosine is 1 and the value equals the
            // original; at _sec = _vibrationSec it is -1 and the value is goalRatio times the
            // original.
            float color_g = ( 1f + goalRatio ) * 0.5f * _originalColor.g + ( 1f - goalRatio ) * 0.5f * _originalColor.g * Mathf.Cos( ( Mathf.PI / _vibrationSec ) * _sec );
			float color_b = ( 1f + goalRatio ) * 0.5f * _originalColor.b + ( 1f - goalRatio ) * 0.5f * _originalColor.b * Mathf.Cos( ( Mathf.PI / _vibrationSec ) * _sec );

			// Keeps the current alpha so this can run alongside AlphaVibration.
			_graphic.color = new Color( color_r, color_g, color_b, _graphic.color.a );
        }

        /// <summary>
        /// Alphas the vibration.
        /// </summary>
        private void AlphaVibration()
        {
            // 透過値の算出
            float alpha = ( 1f + goalRatio ) * 0.5f * _originalColor.a  + ( 1f - goalRatio ) * 0.5f * _originalColor.a * Mathf.Cos( ( Mathf.PI / _vibrationSec ) * _sec );

            _graphic.color = new Color( _graphic.color.r, _graphic.color.g, _graphic.color.b, alpha );
        }
	}
}
