/*
 * Animates one speech balloon: a speaker-name panel and a line panel (serif) that are moved under
 * left, center or right anchors by position type. Initialize sets the name and placement; FadeIn
 * scales the whole group up from 40% to its own scale, and the new-line tweens grow the line
 * panel. Each play first completes any tween still running, tracked in _currentTween, whose
 * callbacks also set the mode property.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Jalriren.SceneController
{
    public class Speaker : MonoBehaviour
    {
        const float FADE_DURATION = 0.2f;
        const float NEW_LINE_DURATION = 0.5f;
        const float NEW_LINE_HIGH_SPEED_DURATION = 0.1f;
        //行数を保持
        private int _newLineCount;

        public enum Mode
        {
            None,

            FadeInStart,
            FadingIn,
            FadeInFinish,

            NewLineMoveStart,
            NewLineMove,
            NewLineMoveFinish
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
                // Logs only real transitions, so the FadingIn and NewLineMove updates repeated
                // each frame do not flood the log.
                if (_mode != value)
                {
                    Debug.Log(_mode.ToString() + " -> " + value.ToString());
                }
                _mode = value;
            }
        }

        public int newLineCount
        {
            get { return _newLineCount;  }
            private set { _newLineCount = value;  }
        }

        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private GameObject _serifPanelGO;
        [SerializeField] private GameObject _speakerPanelGO;

        private string _speakerName;
        private int _position_type ;
        private GoTween _fadeInTween;
        private GoTween _newLineTween;
        private GoTween _newLineHighSpeedTween;
        private GoTween _currentTween;

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset; it wires the
        /// fields by searching children by name.
        /// </summary>
        private void Reset()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _serifPanelGO = this.FindDeep("SerifPanel");
            _speakerPanelGO = this.FindDeep("SpeakerPanel");
        }
		
        private void Awake()
        {
            // Built once here and reused, parked at its start and paused until FadeIn plays it.
            _fadeInTween = CreateSerifPanelFadeInTween();
        }
        
        public void Initialize(string speakerName, int position_type)
        {
            
            // Makes the group fully visible; the entrance effect comes from the scale tween, not
            // from alpha.
            _canvasGroup.alpha = 1;
            
            _speakerName = speakerName;
            _position_type = position_type;

        
            initSpeakerName();
            initSefitPanel();
        }

        private void initSpeakerName() {
            // A null name hides the speaker panel and skips its placement, but the line panel is
            // still placed afterwards.
            if ((_speakerName) == null)
            {
                _speakerPanelGO.gameObject.SetActive(false);
                return;
            }

            setSpeakerName(_speakerName);
            
            // The panel is reparented under the anchor matching the position type; any other value
            // leaves it where it is.
            switch (_position_type)
            {
                case (int)MSG_TextPayload.CharacterPosition.LEFT:
                    setSpeakerPanelPosition(_canvasGroup.FindDeep("Left").transform);
                    break;
                case (int)MSG_TextPayload.CharacterPosition.CENTER:
                    setSpeakerPanelPosition(_canvasGroup.FindDeep("Center").transform);
                    break;
                case (int)MSG_TextPayload.CharacterPosition.RIGHT:
                    setSpeakerPanelPosition(_canvasGroup.FindDeep("Right").transform);
                    break;
                default:
                    break;
            }
        }

        private void initSefitPanel() {

            switch (_position_type)
            {
                case (int)MSG_TextPayload.CharacterPosition.LEFT:
                    setSefitPanelPosition(_canvasGroup.FindDeep("SerifPanelLeft").transform);
                    break;
                case (int)MSG_TextPayload.CharacterPosition.CENTER:
                    setSefitPanelPosition(_canvasGroup.FindDeep("SerifPanelCenter").transform);
                    break;
                case (int)MSG_TextPayload.CharacterPosition.RIGHT:
                    setSefitPanelPosition(_canvasGroup.FindDeep("SerifPanelRight").transform);
                    break;
                default:
                    break;
            }
        }
        
        private void setSpeakerName(string name)
        {
            // The first Text under SpeakerNameText, inactive ones included, receives the name.
            _canvasGroup.FindDeep("SpeakerNameText").GetComponentsInChildren<Text>(true)[0].text = name;
        }

        public void setSpeakerPanelPosition(Transform transform)
        {
            // With worldPositionStays false the panel keeps its local position and scale, so it
            // lands at the same offset inside the new anchor.
            _speakerPanelGO.transform.SetParent(transform, false);
            _speakerPanelGO.gameObject.SetActive(true);
        }

        public void setSefitPanelPosition(Transform transform)
        {
            _serifPanelGO.transform.SetParent(transform, false);
            _serifPanelGO.gameObject.SetActive(true);
        }

        private GoTween CreateSerifPanelFadeInTween()
        {
            var target = _canvasGroup.transform as RectTransform;
            var config = new GoTweenConfig();
            config.setEaseType(GoEaseType.Linear);
            // Used with Go.from, so the target scales from (0.4, 0.4, 1) back to its current scale
            // over 0.2 s on a linear curve.
            config.addTweenProperty(new Vector3TweenProperty("localScale", new Vector3(0.4f, 0.4f, 1), false));

            config.onBegin((_tween) =>
            {
                _currentTween = _fadeInTween;
                mode = Mode.FadeInStart;
            });

            config.onUpdate((_tween) =>
            {
                mode = Mode.FadingIn;

            });

            config.onComplete((_tween) =>
            {
                _currentTween = null;
                mode = Mode.FadeInFinish;
            });

            var tween = Go.from(target, FADE_DURATION, config);
            tween.autoRemoveOnComplete = true;
            tween.goTo(0, true);
            tween.pause();

            return tween;
        }

        private GoTween CreateNewLineTween(bool isHighSpeed = false)
        {
            var target = _serifPanelGO.GetComponent<RectTransform>();
            var config = new GoTweenConfig();
            config.setEaseType(GoEaseType.CubicOut);

            config.onBegin((_tween) =>
            {
                // Records which tween runs so FinishCurrentAnimation can complete it if another
                // animation starts.
                _currentTween = isHighSpeed ? _newLineHighSpeedTween : _newLineTween;
                mode = Mode.NewLineMoveStart;
            });

            config.onUpdate((_tween) =>
            {
                mode = Mode.NewLineMove;
                newLineCount += 1;
            });

            config.onComplete((_tween) =>
            {
                _currentTween = null;
                mode = Mode.NewLineMoveFinish;
            });

            // End values are read when the tween is built: height grows by 30 and y drops by 15,
            // half of that. With a centered pivot this keeps the top edge fixed, e.g. a 200-high
            // panel at y 0 ends 230 high at y -15.
            var sizeDelta = _serifPanelGO.GetComponent<RectTransform>().sizeDelta;
            config.vector2Prop("sizeDelta", new Vector2(sizeDelta.x, sizeDelta.y + 30));

            var localPosition = _serifPanelGO.GetComponent<RectTransform>();
            config.localPosition(new Vector3(localPosition.localPosition.x, localPosition.localPosition.y - 15, localPosition.localPosition.z));

            // Normal speed takes 0.5 s and high speed 0.1 s, both easing out cubically.
            float duration = NEW_LINE_DURATION;
            if (isHighSpeed)
            {
                duration = NEW_LINE_HIGH_SPEED_DURATION;
            }
            var tween = Go.to(target, duration, config);
            tween.goTo(0, true);
            tween.pause();

            return tween;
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

                case Mode.NewLineMoveStart:
                    break;
                case Mode.NewLineMove:
                    break;
                case Mode.NewLineMoveFinish:
                    break;
            }
        }

        public void Dispose()
        {
            // Rewinds each tween to its start and pauses it, then forgets the current one so
            // FinishCurrentAnimation has nothing to complete.
            _fadeInTween.goTo(0, true);
            _fadeInTween.pause();

            _newLineTween.goTo(0, true);
            _newLineTween.pause();

            _newLineHighSpeedTween.goTo(0, true);
            _newLineHighSpeedTween.pause();

            _currentTween = null;
        }
        
        public Text getSerifText()
        {
            // Searches inactive objects too and returns the first Text found under SerifText.
            return _serifPanelGO.FindDeep("SerifText").GetComponentsInChildren<Text>(true)[0];
        }

        public void FadeIn()
        {
            // Completing the running tween first makes it jump to its end values, so the new
            // animation does not start from a half-finished state.
            FinishCurrentAnimation();

            _fadeInTween.goToAndPlay(0, true);
        }

        public void NewLineTween()
        {
            FinishCurrentAnimation();

            _newLineTween.goToAndPlay(0, true);            
        }

        public void NewLineHighSpeedTween()
        {
            FinishCurrentAnimation();

            _newLineHighSpeedTween.goToAndPlay(0, true);
        }
        
        public void FinishCurrentAnimation()
        {
            // Only the tween recorded by an onBegin callback and not yet cleared by onComplete is
            // completed.
            if (_currentTween != null)
            {
                Debug.Log("FinishCurrentAnimation");
                _currentTween.complete();
            }
        }
		
    }
}
