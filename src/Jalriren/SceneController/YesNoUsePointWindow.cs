/*
 * A yes/no dialog that also shows a point count. Initialize sets the title, the main text and the
 * point value, and appends the Yes and No callbacks. The button listeners attached in Awake ignore
 * clicks unless the window is fully open, run the matching callback, and always start the animated
 * close. Dispose resets both callbacks and the base hooks, then destroys the GameObject. Child
 * objects are found by name (TitleText, MainText, Value, YesButton, NoButton) and cached on first
 * use, so the prefab must contain all of them.
 */
namespace Jalriren.SceneController
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// はい/いいえポイント使用ウインドウ
    /// </summary>
    public class YesNoUsePointWindow : WindowBase
    {
        #region Fields and Properties

        /// <summary>
        /// タイトル文字
        /// </summary>
        private Text _titleLabel;

        /// <summary>
        /// はいボタン
        /// </summary>
        private Button _yesButton;

        /// <summary>
        /// いいえボタン
        /// </summary>
        private Button _noButton;

        /// <summary>
        /// ポイント値
        /// </summary>
        private Text _pointValue;

        /// <summary>
        /// Yesボタン押下時のコールバック
        /// </summary>
        private Action onYesClick = () => { };

        /// <summary>
        /// Noボタン押下時のコールバック
        /// </summary>
        private Action onNoClick = () => { };

        /// <summary>
        /// ウィンドウタイプ
        /// </summary>
        public override WindowType windowType
        {
            get { return WindowType.YesNo; }
        }

        /// <summary>
        /// タイトル文字
        /// </summary>
        private Text titleLabel
        {
            get
            {
                if (_titleLabel == null)
                {
                    // This cache is separate from the base _titleText field, although both look up
                    // the same TitleText child.
                    _titleLabel = transform.FindDeep("TitleText").GetComponent<Text>();
                }
                return _titleLabel;
            }
        }

        /// <summary>
        /// はいボタン
        /// </summary>
        private Button yesButton
        {
            get
            {
                if (_yesButton == null)
                {
                    _yesButton = transform.FindDeep("YesButton").GetComponent<Button>();
                }
                return _yesButton;
            }
        }

        /// <summary>
        /// いいえボタン
        /// </summary>
        private Button noButton
        {
            get
            {
                if (_noButton == null)
                {
                    _noButton = transform.FindDeep("NoButton").GetComponent<Button>();
                }
                return _noButton;
            }
        }

        /// <summary>
        /// ポイント値
        /// </summary>
        private Text pointValue
        {
            get
            {
                if (_pointValue == null)
                {
                    // The point text is found under the child named Value.
                    _pointValue = transform.FindDeep("Value").GetComponent<Text>();
                }
                return _pointValue;
            }
        }


        #endregion

        #region Unity Methods

        /// <summary>
        /// Awakeメソッド
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Reading yesButton here performs its lookup during Awake, so the buttons must exist
            // before Initialize is called.
            yesButton.onClick.AddListener(() =>
            {
                // Clicks during opening or closing are dropped, because the callback should only
                // run from the fully open state.
                if (mode != Mode.Opened)
                {
                    return;
                }

                if (onYesClick != null)
                {
                    this.onYesClick.Invoke();
                }

                // Unlike the exchange window, this one always closes with animation.
                AnimationClose();

            });

            noButton.onClick.AddListener(() =>
            {
                if (mode != Mode.Opened)
                {
                    return;
                }

                if (onNoClick != null)
                {
                    this.onNoClick.Invoke();
                }

                AnimationClose();
            });
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="main">メイン</param>
        /// <param name="point">貯まったポイント数</param>
        /// <param name="onYesClickAction">Yesボタン押下時のコールバック</param>
        /// <param name="onNoClickAction">Noボタン押下時のコールバック</param>
        public void Initialize(string title, string main, int point, Action onYesClickAction, Action onNoClickAction = null)
        {
            titleLabel.text = title;
            // mainText is the base-class setter, which finds and caches the MainText child.
            mainText = main;
            pointValue.text = point.ToString();
            // The callbacks are appended to the no-op defaults, so calling Initialize twice makes
            // both registered callbacks run. A null onNoClickAction adds nothing, and No then only
            // closes the window.
            onYesClick += onYesClickAction;
            onNoClick += onNoClickAction;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        protected override void Dispose()
        {
            // Both callbacks are reset before base.Dispose clears the hooks, and then the window
            // is destroyed.
            onYesClick = () => { };
            onNoClick = () => { };
            base.Dispose();
            Destroy(gameObject);
        }

        #endregion
    }
}
