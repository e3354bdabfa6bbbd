/*
 * Clears Unity's asset cache once the window has finished opening, then reports the result. The
 * first time mode becomes Opened, it waits 250 ms, calls Caching.CleanCache, starts closing
 * itself, and opens a modal confirm window. onCacheCleared is passed only to the success dialog,
 * so a failed clear never triggers it.
 */
namespace Jalriren.SceneController
{
    using Jalriren.Core;
    using Jalriren.Util;
    using System;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// キャッシュクリア中ウィンドウ
    /// </summary>
    public class NowCacheClearingWindow : WindowBase
    {
        #region Fields and Properties
        
        /// <summary>
        /// コールバック
        /// </summary>
        public Action onCacheCleared;

        #endregion

        #region Unity Methods

        /// <summary>
        /// Awakeメソッド
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // ObserveEveryValueChanged polls mode each frame. Where plus First makes the clear run
            // only once, on the first transition to Opened.
            transform
                .ObserveEveryValueChanged(_ => mode)
                .Where(a => a == Mode.Opened)
                .First()
                .Subscribe(mode =>
                {
                    Observable.Timer(TimeSpan.FromMilliseconds(250f))
                        .Subscribe(_ =>
                        {
                            // The bool returned by CleanCache chooses which message and callback
                            // the confirm window gets.
                            var isCacheCleared = Caching.CleanCache();

                            AnimationClose();

                            if (isCacheCleared)
                            {
                                // onCacheCleared is read here, when the timer fires, so a caller
                                // can still assign it after the window is built.
                                var confirmWindow =
                                    ConfirmWindow.Build("確認", "キャッシュクリアしました。", onCacheCleared, "閉じる");
                                WindowManager.OpenWithModal(confirmWindow);
                            }
                            else
                            {
                                var confirmWindow =
                                    ConfirmWindow.Build("確認", "キャッシュクリアできませんでした。", null, "閉じる");
                                WindowManager.OpenWithModal(confirmWindow);
                            }

                            Utils.Log("Cache Cleared!" + isCacheCleared);
                        });
                });
        }

        /// <summary>
        /// 破棄
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }

        #endregion
    }
}
