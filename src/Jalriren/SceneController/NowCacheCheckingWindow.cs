/*
 * A progress window shown while the cache is checked. It adds nothing to WindowBase except a
 * Default window type and a Dispose that destroys the GameObject.
 */
namespace Jalriren.SceneController
{
    using Jalriren.Util;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// キャッシュ確認中ウィンドウ
    /// </summary>
    public class NowCacheCheckingWindow : WindowBase
    {
        #region Unity Methods

        /// <summary>
        /// ウィンドウタイプ
        /// </summary>
        public override WindowType windowType
        {
            get { return WindowType.Default; }
        }

        /// <summary>
        /// Awakeメソッド
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            // The GameObject is destroyed after closing, so each showing needs a fresh instance.
            Destroy(gameObject);
        }

        #endregion
    }
}
