/*
 * Displays one standing character portrait with a name, a mirrored or plain pose and an expression
 * overlay, and animates it with fades and a shake. Initialize hides it at alpha 0 and swaps the
 * expression; FadeIn and FadeOut rebuild their alpha tweens on each call and play them over one
 * second. Each animation first completes the one tracked in _currentTween, whose begin and
 * complete callbacks keep it and the mode property in step. Brighten and Darken tint the
 * expression white or gray.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Jalriren.SceneController
{
    [RequireComponent(typeof(CanvasGroup))]
    public class StandingCharacter : MonoBehaviour
    {
        const float FADE_DURATION = 1f;
        const float SHAKE_DURATION = 0.5f;

        public enum Mode
        {
            None,

            FadeInStart,
            FadingIn,
            FadeInFinish,

            FadeOutStart,
            FadingOut,
            FadeOutFinish,

            ShakeStart,
            Shaking,
            ShakeFinish
        }

        private Mode _mode;

        public Mode mode
        {
            get
            {
                return _mode;
            }
            private set
            {
                if (_mode != value)
                {
                    Debug.Log(_mode.ToString() + " -> " + value.ToString());
                }
                // Logs only when the mode actually changes.
                _mode = value;
            }
        }

        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Image _characterImage;
        [SerializeField] private Text _nameText;

        /// <summary>
        /// The expression instance created under the character image; Brighten and Darken tint its
        /// children.
        /// </summary>
        private GameObject _faceScene;
        private GoTween _fadeInTween;
        private GoTween _fadeOutTween;
        private GoTween _shakeTween;
        private Shaker _shaker;
        private GoTween _currentTween;
        
        /// <summary>
        /// Holds an angle in degrees for a tween to drive; shakedSin flips its sign on every read,
        /// so successive reads alternate sides.
        /// </summary>
        private class Shaker
        {
            public Shaker(float angle = 0)
            {
                this.angle = angle;
            }
            
            public float angle { get; set; }
            
            public float sin
            {
                // Converts degrees to radians: angle 90 gives 1, while angles 0 and 180 give 0.
                get { return (float) Math.Sin(Math.PI * angle / 180.0); }
            }
            
            private int sign = 1;
            
            public float shakedSin
            {
                get
                {
                    sign *= -1;
                    return sin * sign;
                }
            }
        }

        private void Reset()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _characterImage = this.FindDeep("CharacterImage").GetComponent<Image>();
        }

        private void Awake()
        {
            // The shaker must exist before CreateShakeTween, which animates it.
            _shaker = new Shaker();

            _fadeInTween = CreateFadeInTween();
            _fadeOutTween = CreateFadeOutTween();
            _shakeTween = CreateShakeTween(_shaker);
        }

        public void Initialize(string name, GameObject faceSceneGO, bool reverse)
        {

            // Starts invisible, so nothing shows until a fade raises alpha.
            _canvasGroup.alpha = 0;
            
            UpdateNameAndGameObject(name, faceSceneGO, reverse);
        }

        public void UpdateNameAndGameObject(string name, GameObject faceSceneGO, bool reverse)
        {
            _nameText.text = name;

		   	var rectTransform = _characterImage.GetComponent<RectTransform>();
            var scale = rectTransform.localScale;
            // A negative x scale mirrors the portrait horizontally, and 1 restores it.
            scale.x = reverse ? -1 : 1;
            rectTransform.localScale = scale;
            
            // A null face object leaves the current expression untouched.
            if (faceSceneGO != null)
            {
                var faceSceneIsNotFound = true;
                // Every child of the image whose name differs from the requested face is
                // destroyed; a child with the same name is kept and no new copy is made.
                foreach (Transform child in _characterImage.transform)
                {
                    if (child.name != faceSceneGO.name)
                    {
                        Destroy(child.gameObject);
                    }
                    else
                    {
                        faceSceneIsNotFound = false;
                    }
                    
                }
                
                if (faceSceneIsNotFound)
                {
                    _faceScene = Instantiate(faceSceneGO);
                    // Instantiate adds "(Clone)" to the name, so the prefab name is restored to
                    // let the next call recognise the same face.
                    _faceScene.name = faceSceneGO.name;
                    _faceScene.transform.SetParent(_characterImage.transform, false);
                    
                    // 表情差分に色をつける
                    foreach(Transform child in _faceScene.transform)
                    {                
                        // Each child of the face is expected to carry an Image; new faces start in
                        // the bright tint.
                        child.GetComponent<Image>().color = Color.white;
                    }
                }
            }
        }

        private void Update()
        {
            switch (mode)
            {
                case Mode.FadeInStart:
                    break;
                case Mode.FadingIn:
                    break;
                case Mode.FadeInFinish:
                    break;

                case Mode.FadeOutStart:
                    break;
                case Mode.FadingOut:
                    break;
                case Mode.FadeOutFinish:
                    break;

                case Mode.ShakeStart:
                    break;
                case Mode.Shaking:
                    break;
                case Mode.ShakeFinish:
                    break;

            }
        }

        public void Dispose()
        {
            // Clears the name and sprite, rewinds and pauses every tween, and drops the running
            // one.
            _nameText.text = string.Empty;
            _characterImage.sprite = null;

            _fadeInTween.goTo(0, true);
            _fadeInTween.pause();

            _fadeOutTween.goTo(0, true);
            _fadeOutTween.pause();

            _shakeTween.goTo(0, true);
            _shakeTween.pause();

            _currentTween = null;
        }

        private GoTween CreateFadeInTween()
        {
            var config = new GoTweenConfig();
            // Drives CanvasGroup.alpha to 1; onBegin forces it to 0 first, so a replay starts
            // fully transparent.
            config.floatProp("alpha", 1);

            config.onBegin((_tween) => {
                _canvasGroup.alpha = 0;
                _currentTween = _fadeInTween;
                mode = Mode.FadeInStart;
            });

            config.onUpdate((_tween) => {
                mode = Mode.FadingIn;
            });

            config.onComplete((_tween) => {
                // Sets the exact end value once the tween finishes or is completed.
                _canvasGroup.alpha = 1;
                _currentTween = null;
                mode = Mode.FadeInFinish;
            });

            var tween = Go.to(_canvasGroup, FADE_DURATION, config);
            // Kept after completion so the tween object stays available for Dispose to rewind.
            tween.autoRemoveOnComplete = false;
            tween.goTo(0, true);
            tween.pause();
            return tween;
        }

        private GoTween CreateFadeOutTween()
        {
            var config = new GoTweenConfig();
            config.floatProp("alpha", 0);

            config.onBegin((_tween) =>
            {
                _canvasGroup.alpha = 1;
                _currentTween = _fadeOutTween;
                mode = Mode.FadeOutStart;
            });

            config.onUpdate((_tween) =>
            {
                mode = Mode.FadingOut;
            });

            config.onComplete((_tween) =>
            {
                _canvasGroup.alpha = 0;
                _currentTween = null;
                mode = Mode.FadeOutFinish;
            });

            var tween = Go.to(_canvasGroup, FADE_DURATION, config);
            tween.autoRemoveOnComplete = false;
            tween.goTo(0, true);
            tween.pause();
            return tween;
        }

        private GoTween CreateShakeTween(Shaker shaker)
        {
            var config = new GoTweenConfig();
            // Drives the shaker angle from 0 to 180 degrees over 0.5 s.
            config.floatProp("angle", 180.0f * 1.0f);

            config.onBegin((_tween) =>
            {
                shaker.angle = 0;
                _currentTween = _shakeTween;
                mode = Mode.ShakeStart;
            });

            config.onUpdate((_tween) =>
            {
                var v = _characterImage.rectTransform.localPosition;
                // Each update offsets x by ±25 times sin(angle), alternating sides; at 90 degrees
                // the swing is ±25, shrinking to 0 at 0 and 180.
                v.x = shaker.shakedSin * 25;
                _characterImage.rectTransform.localPosition = v;
                mode = Mode.Shaking;
            });

            config.onComplete((_tween) =>
            {                
                _currentTween = null;
                mode = Mode.ShakeFinish;
            });

            var tween = Go.to(shaker, SHAKE_DURATION, config);
            tween.autoRemoveOnComplete = false;
            tween.goTo(0, true);
            tween.pause();
            return tween;
        }

        public void FadeIn()
        {
            FinishCurrentAnimation();

            // The old tween is destroyed and a fresh one built on each call, so every replay
            // starts from a newly configured tween.
            _fadeInTween.destroy();
            _fadeInTween = CreateFadeInTween();
            _fadeInTween.goToAndPlay(0, true);
        }

        public void FadeOut()
        {
            FinishCurrentAnimation();

            _fadeOutTween.destroy();
            _fadeOutTween = CreateFadeOutTween();
            _fadeOutTween.goToAndPlay(0, true);
        }

        public void Shake()
        {
            FinishCurrentAnimation();
			
            // Shakes the group's position for 0.4 s with an x amplitude of 0.15 through Go's shake
            // extension.
            _canvasGroup.transform.shake(0.4f, new Vector3(0.15f, 0, 0), GoShakeType.Position);
        }

        public void FinishCurrentAnimation()
        {
            if (_currentTween != null)
            {
                Debug.Log("FinishCurrentAnimation");
                // Jumps the running tween to its end values, then clears the field.
                _currentTween.complete();
                _currentTween = null;
            }
        }

        public void Brighten()
        {
            // Does nothing until an expression has been instantiated.
            if (_faceScene != null)
            {
                foreach(Transform child in _faceScene.transform)
                {                
                    child.GetComponent<Image>().color = Color.white;
                }
            }
        }

        public void Darken()
        {
            if (_faceScene != null)
            {
                foreach(Transform child in _faceScene.transform)
                {                
                    // The gray tint dims the expression; Brighten restores white.
                    child.GetComponent<Image>().color = Color.gray;
                }
            }
        }
    }

}
