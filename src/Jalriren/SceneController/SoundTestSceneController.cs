/*
 * Drives the sound test screen. On each scene entry it clears and rebuilds one list row per BGM,
 * SE and jingle name, binding each row to the matching SoundManager player and to the scroll rect
 * that holds that kind's playing rows. Every frame, UpdateFadeConfig parses the two duration
 * fields and pushes the toggles and durations to every list row and every playing row it finds
 * under the six scroll rects. The three tab buttons show one sound group at a time, and the return
 * button loads the Settings scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalriren.LocalDebug;
using Jalriren.Core;

namespace Jalriren.SceneController
{
    /// <summary>
    /// サウンドテストシーンコントローラ
    /// </summary>
    public class SoundTestSceneController : SceneControllerBase
    {
        /// <summary>
        /// FadeInOn/Offトグル
        /// </summary>
        [SerializeField]
        private Toggle _fadeInToggle = default;

        /// <summary>
        /// FadeInDuration入力フィールド
        /// </summary>
        [SerializeField]
        private InputField _fadeInDurationInput = default;

        /// <summary>
        /// FadeOutOn/Offトグル
        /// </summary>
        [SerializeField]
        private Toggle _fadeOutToggle = default;

        /// <summary>
        /// FadeOutDuration入力フィールド
        /// </summary>
        [SerializeField]
        private InputField _fadeOutDurationInput = default;

        /// <summary>
        /// BGMリストスクロールレクト
        /// </summary>
        [SerializeField]
        private ScrollRect _bgmListScrollRect = default;

        /// <summary>
        /// BGMリストアイテムプレハブ
        /// </summary>
        [SerializeField]
        private GameObject _bgmListItemPrefab = default;

        /// <summary>
        /// 再生中BGMリストスクロールレクト
        /// </summary>
        [SerializeField]
        private ScrollRect _testPlayingBGMRect = default;

        /// <summary>
        /// SEリストスクロールレクト
        /// </summary>
        [SerializeField]
        private ScrollRect _seListScrollRect = default;

        /// <summary>
        /// SEリストアイテムプレハブ
        /// </summary>
        [SerializeField]
        private GameObject _seListItemPrefab = default;

        /// <summary>
        /// 再生中SEリストスクロールレクト
        /// </summary>
        [SerializeField]
        private ScrollRect _testPlayingSERect = default;

        /// <summary>
        /// ジングルリストスクロールレクト
        /// </summary>
        [SerializeField]
        private ScrollRect _jingleListScrollRect = default;

        /// <summary>
        /// ジングルリストアイテムプレハブ
        /// </summary>
        [SerializeField]
        private GameObject _jingleListItemPrefab = default;

        /// <summary>
        /// 再生中ジングルリストスクロールレクト
        /// </summary>
        [SerializeField]
        private ScrollRect _testPlayingJingleRect = default;

        /// <summary>
        /// BGMグループゲームオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject _bgmGroupGO = default;

        /// <summary>
        /// SEグループゲームオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject _seGroupGO = default;

        /// <summary>
        /// Jingleグループゲームオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject _jingleGroupGO = default;

        /// <summary>
        /// シーン名
        /// </summary>
        public override string sceneName
        {
            get
            {
                return "SoundTest";
            }
        }

        /// <summary>
        /// BGM名
        /// </summary>
        public override string bgmName
        {
            get
            {
                return bgmNone;
            }
        }

        /// <summary>
        /// 起床処理
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Dispose runs before CreateButtons so that entering the scene again does not stack a
            // second set of rows on the first. Because Destroy is deferred, the old rows stay
            // children until the end of that frame.
            onBeforeEnter += delegate
            {
                Dispose();
                CreateButtons();
            };

            onReturnButtonClickDefault += delegate
            {
                // Return always leads to the Settings scene, whatever scene came before.
                SceneLoader.Instance.LoadSceneAsync("Settings");
            };
        }

        /// <summary>
        /// ボタン作成
        /// </summary>
        private void CreateButtons()
        {
            //BGM
            foreach (var bgm in BGMName.names)
            {
                // Each row gets the BGM player, its own copy of the name, and the playing-BGM rect
                // it is tied to.
                var item = Instantiate(_bgmListItemPrefab).GetComponent<SoundListItem>();
                item.Initialize(SoundManager.Instance.bgmPlayer, string.Copy(bgm), _testPlayingBGMRect);
                // With worldPositionStays set to false, the row keeps its prefab-local layout
                // under the content, not the world position it was instantiated at.
                item.transform.SetParent(_bgmListScrollRect.content.transform, false);
            }

            //SE
            foreach (var se in SEName.names)
            {
                // The same pattern as BGM, bound to the SE player and the playing-SE rect.
                var item = Instantiate(_seListItemPrefab).GetComponent<SoundListItem>();
                item.Initialize(SoundManager.Instance.sePlayer, string.Copy(se), _testPlayingSERect);
                item.transform.SetParent(_seListScrollRect.content.transform, false);
            }

            //Jingle
            foreach (var jingle in JingleName.names)
            {
                // The same pattern, bound to the jingle player and the playing-jingle rect.
                var item = Instantiate(_jingleListItemPrefab).GetComponent<SoundListItem>();
                item.Initialize(SoundManager.Instance.jinglePlayer, string.Copy(jingle), _testPlayingJingleRect);
                item.transform.SetParent(_jingleListScrollRect.content.transform, false);
            }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void Update()
        {
            // Running every frame means rows created or removed since the last frame, and edits to
            // the inputs, take effect within one frame.
            UpdateFadeConfig();
        }

        /// <summary>
        /// フェードコンフィグ更新
        /// </summary>
        private void UpdateFadeConfig()
        {
            var fadeInDuration = 0f;
            var fadeOutDuration = 0f;

            try
            {
                // float.Parse throws on empty or non-numeric text, and the catch handles it. So ""
                // or "abc" gives 2, "0" or "-5" gives 2 through the check below, and a positive
                // number such as 3 is used as is.
                fadeInDuration = float.Parse(_fadeInDurationInput.text);

                if (fadeInDuration <= 0)
                {
                    fadeInDuration = 2;
                }
            }
            catch
            {
                fadeInDuration = 2;
            }

            try
            {
                // Same rules as fade in: any unparsable, zero or negative text becomes 2.
                fadeOutDuration = float.Parse(_fadeOutDurationInput.text);

                if (fadeOutDuration <= 0)
                {
                    fadeOutDuration = 2;
                }
            }
            catch
            {
                fadeOutDuration = 2;
            }

            // Rows are collected fresh each frame from the list contents, so no stored list has to
            // be kept in step with creation and destruction. Called with no includeInactive
            // argument, GetComponentsInChildren skips rows on inactive objects.
            var soundListItems = new List<SoundListItem>();
            soundListItems.AddRange(_bgmListScrollRect.content.GetComponentsInChildren<SoundListItem>());
            soundListItems.AddRange(_seListScrollRect.content.GetComponentsInChildren<SoundListItem>());
            soundListItems.AddRange(_jingleListScrollRect.content.GetComponentsInChildren<SoundListItem>());

            foreach (var soundListItem in soundListItems)
            {
                // List rows receive only the fade-in setting; the fade-out setting goes only to
                // playing rows.
                soundListItem.UpdateFadeInfo(_fadeInToggle.isOn, fadeInDuration);
            }

            var testPlayingSoundListItems = new List<TestPlayingSoundListItem>();
            testPlayingSoundListItems.AddRange(_testPlayingBGMRect.content.GetComponentsInChildren<TestPlayingSoundListItem>());
            testPlayingSoundListItems.AddRange(_testPlayingSERect.content.GetComponentsInChildren<TestPlayingSoundListItem>());
            testPlayingSoundListItems.AddRange(_testPlayingJingleRect.content.GetComponentsInChildren<TestPlayingSoundListItem>());

            foreach (var testPlayingSoundListItem in testPlayingSoundListItems)
            {
                // Playing rows get both settings, which TestPlayingSoundListItem reads when its
                // Play or Stop button is pressed.
                testPlayingSoundListItem.UpdateFadeInfo(_fadeInToggle.isOn, fadeInDuration, _fadeOutToggle.isOn, fadeOutDuration);
            }
        }

        /// <summary>
        /// 終了完了した時のローカル処理
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            base.OnQuitCompleteLocal();
            // Rows are cleared once quitting completes, after the base handling has run.
            Dispose();
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public override void Dispose()
        {
            // Destroy is deferred to the end of the frame, so enumerating the content's children
            // while destroying them does not skip any child.
            foreach (RectTransform rectTransform in _bgmListScrollRect.content)
            {
                Destroy(rectTransform.gameObject);
            }

            foreach (RectTransform rectTransform in _bgmListScrollRect.content)
            {
                Destroy(rectTransform.gameObject);
            }

            foreach (RectTransform rectTransform in _seListScrollRect.content)
            {
                Destroy(rectTransform.gameObject);
            }

            foreach (RectTransform rectTransform in _seListScrollRect.content)
            {
                Destroy(rectTransform.gameObject);
            }

            foreach (RectTransform rectTransform in _jingleListScrollRect.content)
            {
                Destroy(rectTransform.gameObject);
            }

            foreach (RectTransform rectTransform in _jingleListScrollRect.content)
            {
                Destroy(rectTransform.gameObject);
            }

            // Base cleanup runs after this class has queued its rows for destruction.
            base.Dispose();
        }

        /// <summary>
        /// Stopボタン押下時
        /// </summary>
        public void OnClickStopButton()
        {
            // Calls the manager-level Stop, with no player or sound name, instead of stopping a
            // single row.
            SoundManager.Instance.Stop();
        }

        /// <summary>
        /// BGMボタン押下時
        /// </summary>
        public void OnClickBGMButton()
        {
            // Each of the three tab handlers activates one group and deactivates the other two, so
            // exactly one group is shown after any of them runs.
            _bgmGroupGO.gameObject.SetActive(true);
            _seGroupGO.gameObject.SetActive(false);
            _jingleGroupGO.gameObject.SetActive(false);
        }

        /// <summary>
        /// SEボタン押下時
        /// </summary>
        public void OnClickSEButton()
        {
            _bgmGroupGO.gameObject.SetActive(false);
            _seGroupGO.gameObject.SetActive(true);
            _jingleGroupGO.gameObject.SetActive(false);
        }

        /// <summary>
        /// Jingleボタン押下時
        /// </summary>
        public void OnClickJingleButton()
        {
            _bgmGroupGO.gameObject.SetActive(false);
            _seGroupGO.gameObject.SetActive(false);
            _jingleGroupGO.gameObject.SetActive(true);
        }
    }
}
