/*
 * Singleton host that carries windows and their modal backdrops across scenes. Awake copies the
 * inspector prefab references into static fields, so static getters such as fullscreenModalPrefab
 * work only after this component has awoken. OpenWithModal builds a new backdrop and links its
 * show and hide to the window's onBeforeOpen/onBeforeClose hooks. It then parents both under the
 * singleton and opens the window, with or without animation. CloseAllWindow starts the animated
 * close on each child window.
 */
namespace Jalriren.SceneController
{
    using UnityEngine;

    /// <summary>
    /// サブ画面のウインドウ表示を管理する
    /// </summary>
    public class WindowManager : MonoBehaviour
    {
        #region Fields and Properties

        /// <summary> シングルトンインスタンス </summary>
        private static WindowManager _instance = null;

        /// <summary> シングルトン </summary>
        public static WindowManager instance
        {
            get
            {
                if (_instance == null)
                {
                    // The instance is found lazily in the loaded scene and marked to survive scene
                    // loads, so a WindowManager must exist in the scene on first access.
                    _instance = FindObjectOfType<WindowManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        /// <summary> ウインドウの親Prefab </summary>
        private static GameObject _windowsParentGO = null;

        /// <summary> 汎用はい表示用Prefab </summary>
        [SerializeField]
        private GameObject __confirmWindowPrefab = null;

        /// <summary> 汎用はい表示用Prefab </summary>
        private static GameObject _confirmWindowPrefab = null;

        /// <summary> 汎用はい/はいいえ表示用Prefab </summary>
        [SerializeField]
        private GameObject __yesNoWindowPrefab = null;

        /// <summary> 汎用はい/はいいえ表示用Prefab </summary>
        private static GameObject _yesNoWindowPrefab = null;

        /// <summary> 全画面灰色モダル用Prefab </summary>
        [SerializeField]
        private GameObject __fullscreenModalPrefab = null;

        /// <summary> 全画面灰色モダル用Prefab </summary>
        private static GameObject _fullscreenModalPrefab = null;

        /// <summary> ユニットソートウィンドウ用Prefab </summary>
        [SerializeField]
        private GameObject __unitSortWindowPrefab = null;

        /// <summary> ユニットソートウィンドウ用Prefab </summary>
        private static GameObject _unitSortWindowPrefab = null;

        /// <summary> 汎用はい表示用プレハブ </summary>
        public static GameObject confirmWindowPrefab
        {
            get { return _confirmWindowPrefab; }
        }

        /// <summary> 汎用はい/はいいえ表示用Prefab </summary>
        public static GameObject yesNoWindowPrefab
        {
            get { return _yesNoWindowPrefab; }
        }

        /// <summary> 全画面灰色モダル用Prefab </summary>
        public static GameObject fullscreenModalPrefab
        {
            get { return _fullscreenModalPrefab; }
        }

        /// <summary> ユニットソートウィンドウ用Prefab </summary>
        public static GameObject unitSortWindowPrefab
        {
            get { return _unitSortWindowPrefab; }
        }

        #endregion

        #region Unity Methods

        /// <summary>
        /// Unityデフォルトメソッド
        /// </summary>
        private void Awake()
        {
            // WindowModal.Build and other callers read these statics, so they are unset until this
            // Awake has run.
            _confirmWindowPrefab = __confirmWindowPrefab;
            _yesNoWindowPrefab = __yesNoWindowPrefab;
            _fullscreenModalPrefab = __fullscreenModalPrefab;
            _unitSortWindowPrefab = __unitSortWindowPrefab;
        }

        #endregion

        #region Type Definitions and Constants

        /// <summary> ウィンドウ表示アニメーションの時間 </summary>
        private const float DEFAULT_ANIMATION_SEC = 0.15f;

        #endregion

        #region Public Methods

        /// <summary>
        /// モーダル付きウインドウを表示します
        /// </summary>
        /// <param name="window">ウインドウ</param>
        /// <param name="animation">アニメーションを行うか</param>
        public static void OpenWithModal(WindowBase window, bool animation = true)
        {
            // Each call creates its own backdrop. WindowModal hides destroy it, so backdrops are
            // never reused.
            var windowModal = WindowModal.Build();

            if (animation)
            {
                // The handlers are appended, not assigned, so the window's own hook handlers still
                // run. WindowBase.Dispose later clears them.
                window.onBeforeOpen += () =>
                {
                    windowModal.AnimationShow(DEFAULT_ANIMATION_SEC);
                };
                window.onBeforeClose += () =>
                {
                    windowModal.AnimationHide(DEFAULT_ANIMATION_SEC);
                };
            }
            else
            {
                window.onBeforeOpen += () =>
                {
                    windowModal.Show();
                };
                window.onBeforeClose += () =>
                {
                    windowModal.Hide();
                };
            }

            // The backdrop is parented before the window, so the window becomes the later sibling
            // and the UI draws it above the backdrop.
            windowModal.transform.SetParent(instance.transform, false);
            window.transform.SetParent(instance.transform, false);

            if (animation)
            {
                // Opening fires onBeforeOpen, which shows the backdrop attached above with the
                // same 0.15-second duration.
                window.AnimationOpen(DEFAULT_ANIMATION_SEC);
            }
            else
            {
                window.Open();
            }
        }

        /// <summary>
        /// ウインドウを表示します
        /// </summary>
        /// <param name="window">ウインドウ</param>
        public static void Open(WindowBase window)
        {
            // This path adds no backdrop and always uses the animated open.
            window.transform.SetParent(instance.transform, false);
            window.AnimationOpen(DEFAULT_ANIMATION_SEC);
        }

        /// <summary>
        /// 全ウィンドウを閉じます
        /// </summary>
        public static void CloseAllWindow()
        {
            // Only direct children are visited. Backdrops have no WindowBase and are skipped; each
            // one is hidden through its window's close hook. Windows that are not Opened just log
            // a warning.
            foreach (Transform windowTrans in instance.transform)
            {
                var window = windowTrans.GetComponent<WindowBase>();
                if (window != null)
                {
                    window.AnimationClose();
                }
            }
        }

        #endregion
    }
}
