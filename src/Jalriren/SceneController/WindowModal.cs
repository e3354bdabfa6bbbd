/*
 * Full-screen backdrop placed behind a window. Build instantiates it from WindowManager's prefab.
 * AnimationShow fades its Image from clear to half-transparent black, and AnimationHide fades it
 * back before destroying it. Show and Hide do the same without a tween. modaling reports whether
 * it is currently shown. Pointer clicks are forwarded to the onClick event, and a caller's click
 * callback is attached once the backdrop is shown.
 */
namespace Jalriren.SceneController
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// ウィンドウモデル用のクラス
    /// </summary>
    public class WindowModal : MonoBehaviour, IPointerClickHandler
    {
        #region Events and Delegates

        /// <summary>
        /// クリック時ののイベント
        /// </summary>
        public event Action onClick = () => { };

        #endregion

        #region Fields and Properties

        /// <summary> 表示中か </summary>
        public bool modaling { get; private set; }

        /// <summary> GoTweenConfig </summary>
        private GoTweenConfig _config;

        #endregion

        #region Unity Methods

        /// <summary>
        /// ウインドウモデルを生成します
        /// </summary>
        /// <returns>ウインドウモデル</returns>
        public static WindowModal Build()
        {
            var windowModalGO = WindowManager.fullscreenModalPrefab;
            // The prefab comes from WindowManager's static field, so WindowManager.Awake must have
            // run, and the prefab must carry a WindowModal component.
            var p = Instantiate(windowModalGO).GetComponent<WindowModal>();
            return p;
        }

        /// <summary>
        /// Awakeメソッド
        /// </summary>
        private void Awake()
        {
            _config = new GoTweenConfig();
            _config.setEaseType(GoEaseType.QuintOut);
            // Both fades share this target of black at alpha 0.5.
            _config.colorProp("color", new Color(0, 0, 0, 0.5f));
        }

        /// <summary>
        /// ポインタークリック時
        /// </summary>
        /// <param name="eventData">イベントデータ</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
            {
                // onClick starts as a no-op, and AnimationHide and Hide reset it to a no-op, so it
                // is normally non-null here.
                this.onClick.Invoke();
            }
        }

        /// <summary>
        /// ウインドウモデルの表示アニメーションを行います
        /// </summary>
        /// <param name="animationSec">秒数</param>
        /// <param name="onClickCallback">クリックコールバック</param>
        public void AnimationShow(float animationSec, Action onClickCallback = null)
        {
            var image = this.GetComponent<Image>();
            var tween = Go.to(image, animationSec, _config);
            // On init, the object is activated and the color set to clear, so the to-tween fades
            // from alpha 0 up to 0.5.
            tween.setOnInitHandler(new Action<AbstractGoTween>(
                delegate (AbstractGoTween t)
                {
                    gameObject.SetActive(true);
                    image.color = Color.clear;

                    modaling = true;
                }));

            tween.setOnCompleteHandler(new Action<AbstractGoTween>(
                delegate (AbstractGoTween t)
                {
                    // The click callback is added only after the fade-in completes, so clicks
                    // during the fade do not reach it. Adding a null callback leaves the event
                    // unchanged.
                    this.onClick += onClickCallback;
                }));
        }

        /// <summary>
        /// ウインドウモデルの非表示アニメーションを行います
        /// </summary>
        /// <param name="animationSec">秒数</param>
        public void AnimationHide(float animationSec)
        {
            var image = this.GetComponent<Image>();
            // The color is set to clear so that Go.from runs from the 0.5 black of the config back
            // down to clear.
            image.color = Color.clear;

            var tween = Go.from(image, animationSec, _config);
            tween.setOnCompleteHandler(new Action<AbstractGoTween>(
                delegate (AbstractGoTween t)
                {
                    modaling = false;
                    Destroy(gameObject);
                }));

            // Click handlers are cleared at once rather than on completion, so clicks during the
            // fade-out do nothing.
            this.onClick = () => { };
        }

        /// <summary>
        /// ウインドウモデルを表示します
        /// </summary>
        /// <param name="onClickCallback">クリックコールバック</param>
        public void Show(Action onClickCallback = null)
        {
            // The instant variant only sets the flag and the callback. It does not change the
            // image color or the active state.
            modaling = true;
            this.onClick += onClickCallback;
        }

        /// <summary>
        /// ウインドウモデルを非表示にします
        /// </summary>
        public void Hide()
        {
            this.onClick = () => { };
            modaling = false;
            // Hide destroys the backdrop immediately, with no fade.
            Destroy(gameObject);
        }

        #endregion
    }
}
