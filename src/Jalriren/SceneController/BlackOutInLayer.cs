/*
 * Fades a full-screen CanvasGroup to opaque and back over 0.3 seconds using Go tweens. The tween
 * configs are built once on first use and then reused, so each BlackOut or BlackIn call registers
 * its completion callback on the shared config before starting the tween. IsBlackOut reports the
 * last direction that was requested: it is set when a fade starts, not when it finishes.
 */
using UnityEngine;

namespace Jalriren.SceneController
{
	public class BlackOutInLayer : MonoBehaviour
	{
		private const float DURATION = 0.3f;

		private CanvasGroup _canvasGroup;
		private GoTweenConfig _outConfig;
		private GoTweenConfig _inConfig;

        private bool _blackOut;

		CanvasGroup canvasGroup {
			get { 
				if (_canvasGroup == null) {
					_canvasGroup = GetComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}

		GoTweenConfig outConfig {
			get {
				if (_outConfig == null) {
					_outConfig = new GoTweenConfig();
					// Reset alpha to 0 and activate the object at tween start, so the fade-out is
					// visible even after BlackIn has deactivated the layer.
					_outConfig.onBegin((tween) => {
						canvasGroup.alpha = 0f;
						canvasGroup.gameObject.SetActive(true);
					});
					_outConfig.floatProp("alpha", 1f, false);
				}
				return _outConfig;
			}
		}

		GoTweenConfig inConfig {
			get {
				if (_inConfig == null) {
					_inConfig = new GoTweenConfig();
					_inConfig.floatProp("alpha", 0f, false);
                    _inConfig.onBegin((tween) => {
                        canvasGroup.gameObject.SetActive(true);
                    });
				}
				return _inConfig;
			}
		}

        public bool IsBlackOut
        {
            get { return _blackOut; }
        }

        public void BlackOut(System.Action onComplete = null) {
            _blackOut = true;
			outConfig.onComplete((tween) => {
				if (onComplete != null) {
					onComplete();
				}
			});
			Go.to(canvasGroup, DURATION, outConfig);
		}
        
        /// <summary>
        /// Jumps straight to opaque without a tween, and leaves both the flag and the active state
        /// as they are.
        /// </summary>
        public void BlackOutNowait() {
            canvasGroup.alpha = 1f;
        }

		public void BlackIn(System.Action onComplete = null) {
            _blackOut = false;
			inConfig.onComplete((tween) => {
				if (onComplete != null) {
					onComplete();
				}
                // This runs after the caller's callback, so the fully transparent layer stays out
                // of the scene until the next fade.
                canvasGroup.gameObject.SetActive(false);
			});
			Go.to(canvasGroup, DURATION, inConfig);
		}
	}
}
