/*
 * Abstract base for every popup window. It tracks a Mode lifecycle and offers two ways to show and
 * hide a window: instant Open/Close, or AnimationOpen/AnimationClose, which scale between 0.8 and
 * 1 and fade the CanvasGroup alpha. Awake builds the tween configs and sets mode to Closed, so
 * subclasses that override Awake must call base.Awake first. The onBeforeOpen and onBeforeClose
 * hooks run just before showing and hiding; WindowManager uses them to drive the modal backdrop.
 * Every close path calls the virtual Dispose, which subclasses extend to release state and destroy
 * the GameObject.
 */
namespace Jalriren.SceneController
{
    using Jalriren.Util;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class WindowBase : MonoBehaviour
    {
        #region Type Definitions and Constants

        /// <summary>
        /// This is the small end of the scale tween: opening grows from 0.8 to full size, and
        /// closing shrinks back to 0.8.
        /// </summary>
        private readonly Vector3 initVec3 = new Vector3(0.8f, 0.8f, 1);

        #endregion

        #region Type Definitions and Constants

        /// <summary>
        /// ウィンドウ表示アニメーションの秒数
        /// </summary>
        protected float animationSec = 0;

        #endregion

        #region Fields and Properties

        /// <summary>
        /// ウインドウモード
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// None is the value before Awake runs, and Awake moves it to Closed.
            /// </summary>
            None,
            Closed,
            Opening,
            Opened,
            Closing
        }

        /// <summary>
        /// ウインドウタイプ
        /// </summary>
        public enum WindowType
        {
            Default,
            Close,
            Confirm,
            YesNo
        }

        /// <summary>
        /// タイトル（置き換え対象）
        /// </summary>
        protected Text _titleText = null;

        /// <summary>
        /// メイン文章（置き換え対象）
        /// </summary>
        protected Text _mainText = null;

        /// <summary>
        /// CanvasGroup
        /// </summary>
        protected CanvasGroup _canvasGroup = null;

        /// <summary>
        /// スケールアニメーション
        /// </summary>
        protected GoTweenConfig _scaleConfig;

        /// <summary>
        /// アルファアニメーション
        /// </summary>
        protected GoTweenConfig _alphaConfig;

        /// <summary>
        /// ウインドウモード
        /// </summary>
        public Mode mode { get; protected set; }

        /// <summary>
        /// ウィンドウタイプ
        /// </summary>
        public virtual WindowType windowType
        {
            get { return WindowType.Default; }
        }

        /// <summary>
        /// オープン直前コールバック
        /// </summary>
        public Action onBeforeOpen = () => { };

        /// <summary>
        /// クローズ直前のコールバック
        /// </summary>
        public Action onBeforeClose = () => { };

        /// <summary>
        /// タイトル文字
        /// </summary>
        protected string titleText
        {
            set
            {
                if (_titleText == null)
                {
                    // The text components are looked up by child name on first assignment and
                    // cached. Only setters exist.
                    _titleText = transform.FindDeep("TitleText").GetComponent<Text>();
                }
                _titleText.text = value;
            }
        }

        /// <summary>
        /// メイン文字
        /// </summary>
        protected string mainText
        {
            set
            {
                if (_mainText == null)
                {
                    _mainText = transform.FindDeep("MainText").GetComponent<Text>();
                }
                _mainText.text = value;
            }
        }

        /// <summary>
        /// CanvasGroup
        /// </summary>
        protected CanvasGroup canvasGroup
        {
            get
            {
                if (_canvasGroup == null)
                {
                    // A CanvasGroup must sit on the window's own GameObject, because Close and
                    // both animated paths write its alpha.
                    _canvasGroup = this.GetComponent<CanvasGroup>();
                }
                return _canvasGroup;
            }
        }

        #endregion

        #region Unity Methods

        /// <summary>
        /// Awakeメソッド
        /// </summary>
        protected virtual void Awake()
        {
            // GoTweenの利用
            _scaleConfig = new GoTweenConfig();
            _scaleConfig.setEaseType(GoEaseType.Linear);
            // Used with Go.from when opening and Go.to when closing, so the same config serves as
            // both the start and the end of the scale tween.
            _scaleConfig.addTweenProperty(new Vector3TweenProperty("localScale", initVec3));

            // GoTweenを利用したアルファの調整
            _alphaConfig = new GoTweenConfig();
            _alphaConfig.setEaseType(GoEaseType.QuintIn);
            // Alpha target 0 serves as the fade-in start and the fade-out end.
            _alphaConfig.addTweenProperty(new FloatTweenProperty("alpha", 0));

            // AnimationOpen accepts only the Closed mode, so this assignment is what allows the
            // first animated open.
            mode = Mode.Closed;
        }

        /// <summary>
        /// Updateメソッド
        /// </summary>
        private void Update()
        {

        }

        /// <summary>
        /// オープン
        /// </summary>
        public void Open()
        {
            // Open does not check the current mode and marks the window Opened at once.
            if (onBeforeOpen != null)
            {
                this.onBeforeOpen.Invoke();
            }

            gameObject.SetActive(true);


            mode = Mode.Opened;
        }

        /// <summary>
        /// クローズ
        /// </summary>
        public void Close()
        {
            // Close and AnimationClose both require Opened. Calls made during an opening animation
            // are logged and ignored.
            if (mode != Mode.Opened)
            {
                Debug.logger.LogWarning("Warning", "should wait open window!");
                return;
            }

            if (onBeforeClose != null)
            {
                this.onBeforeClose.Invoke();
            }

            // Dispose runs while the object is still active. Subclasses that call Destroy here are
            // not affected by the lines below, because Unity destroys the object only at the end
            // of the frame.
            Dispose();
            gameObject.SetActive(false);

            canvasGroup.alpha = 0;

            mode = Mode.Closed;
        }

        /// <summary>
        /// アニメーションつき表示
        /// </summary>
        /// <param name="animationSec">アニメーションの秒数</param>
        public virtual void AnimationOpen(float animationSec)
        {
            // The object is activated before the mode check, so a call on a window that is not
            // Closed still activates it before returning.
            gameObject.SetActive(true);

            if (mode != Mode.Closed)
            {
                Debug.logger.LogWarning("Warning", "should wait close window!");
                return;
            }

            if (onBeforeOpen != null)
            {
                this.onBeforeOpen.Invoke();
            }

            var rectTransform = transform as RectTransform;

            // 色と大きさをリセットしアニメーションに備える
            rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // The duration is also stored in the field, and AnimationClose reuses it. Go.from
            // tweens from the 0.8 scale up to the 1.0 scale set just above.
            GoTween tween = Go.from(rectTransform, this.animationSec = animationSec, _scaleConfig);

            // Alpha is set to 1 first, so the from-tween fades from 0 up to 1.
            canvasGroup.alpha = 1.0f;
            Go.from(canvasGroup, this.animationSec, _alphaConfig);

            tween.setOnUpdateHandler(new Action<AbstractGoTween>(
                delegate (AbstractGoTween t)
                {
                    // Mode stays Opening on every tween update and becomes Opened only on
                    // completion, which keeps button guards and Close blocked during the
                    // animation.
                    mode = Mode.Opening;
                }));

            tween.setOnCompleteHandler(new Action<AbstractGoTween>(
                delegate (AbstractGoTween t)
                {
                    mode = Mode.Opened;
                }));
        }

        /// <summary>
        /// アニメーションつき非表示
        /// </summary>
        public virtual void AnimationClose()
        {
            if (mode != Mode.Opened)
            {
                Debug.logger.LogWarning("Warning", "should wait open window!");
                return;
            }

            if (onBeforeClose != null)
            {
                this.onBeforeClose.Invoke();
            }

            var rectTransform = transform as RectTransform;

            // The duration comes from the last AnimationOpen. A window shown only with Open still
            // has the initial 0.
            GoTween tween = Go.to(rectTransform, this.animationSec, _scaleConfig);

            Go.to(canvasGroup, this.animationSec, _alphaConfig);

            tween.setOnUpdateHandler(new Action<AbstractGoTween>(
                delegate (AbstractGoTween t)
                {
                    mode = Mode.Closing;
                }));

            tween.setOnCompleteHandler(new Action<AbstractGoTween>(
                delegate (AbstractGoTween t)
                {
                    // After the fade and shrink complete, the window disposes and deactivates, and
                    // mode returns to Closed.
                    Dispose();
                    gameObject.SetActive(false);

                    mode = Mode.Closed;
                }));
        }

        /// <summary>
        /// 破棄
        /// </summary>
        protected virtual void Dispose()
        {
            // Resetting the hooks to no-ops drops the modal handlers that WindowManager appended
            // with +=.
            onBeforeOpen = () => { };
            onBeforeClose = () => { };
        }

        #endregion
    }
}
