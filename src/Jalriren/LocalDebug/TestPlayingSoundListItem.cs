/*
 * Shows one playing Sound as a row in the playing list. Initialize binds the sound and writes its
 * name, then Update polls it every frame to swap the pause and unpause buttons, refresh the volume
 * and sample text, and destroy the row once the sound reports stopped.
 * SoundTestSceneController.UpdateFadeConfig pushes the fade settings through UpdateFadeInfo every
 * frame, and the Play and Stop click handlers read them to choose between an immediate call and a
 * fade.
 */
using UnityEngine;
using Jalriren.Sound;
using UnityEngine.UI;

namespace Jalriren.LocalDebug
{
    /// <summary>
    /// 再生中のサウンドリストアイテム
    /// </summary>
    public class TestPlayingSoundListItem : MonoBehaviour
    {
        /// <summary>
        /// サウンド
        /// </summary>
        private Sound.Sound _sound = null;

        /// <summary>
        /// ネームテキスト
        /// </summary>
        [SerializeField]
        private Text _nameText = default;

        /// <summary>
        /// ボリュームテキスト
        /// </summary>
        [SerializeField]
        private Text _volumeText = default;

        /// <summary>
        /// タイムサンプルテキスト
        /// </summary>
        [SerializeField]
        private Text _timeSamplesText = default;

        /// <summary>
        /// 一時停止ボタン
        /// </summary>
        [SerializeField]
        private Button _pauseButton = default;

        /// <summary>
        /// 一時停止解除ボタン
        /// </summary>
        [SerializeField]
        private Button _unPauseButton = default;

        /// <summary>
        /// フェードインオン／オフ
        /// </summary>
        private bool _fadeIn = false;

        /// <summary>
        /// フェードイン時間
        /// </summary>
        private float _fadeInDuration = 0f;

        /// <summary>
        /// フェードアウトオン／オフ
        /// </summary>
        private bool _fadeOut = false;

        /// <summary>
        /// フェードアウト時間
        /// </summary>
        private float _fadeOutDuration = 0f;

        /// <summary>
        /// サウンド
        /// </summary>
        public Sound.Sound sound
        {
            get
            {
                return _sound;
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize(Sound.Sound sound)
        {
            // Update reads _sound every frame, so this must be called before the row's first
            // Update.
            _sound = sound;
            _nameText.text = _sound.name;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        private void Update()
        {
            //サウンド再生中なら
            if(_sound.isPlaying && !_pauseButton.gameObject.activeSelf)
            {
                // The activeSelf check in the condition makes this swap run only when the shown
                // button does not already match the state, not on every frame.
                _unPauseButton.gameObject.SetActive(false);
                _pauseButton.gameObject.SetActive(true);
            }

            //サウンド一時停止中なら
            if(_sound.isPause && !_unPauseButton.gameObject.activeSelf)
            {
                // While paused, only the unpause button is shown; in a frame where both flags are
                // true, this block runs later and so decides which button stays visible.
                _pauseButton.gameObject.SetActive(false);
                _unPauseButton.gameObject.SetActive(true);
            }

            //サウンド停止中なら
            if(_sound.isStop)
            {
                // Destroy only takes effect at the end of the frame, so the return is what keeps
                // the text refresh below from running for a stopped sound.
                Destroy(gameObject);
                return;
            }

			// Refreshed every frame, so the texts follow fades and the playback position live.
			_volumeText.text = _sound.volume.ToString();
			_timeSamplesText.text = _sound.samplePoint.ToString();
        }

        /// <summary>
        /// フェードインフォ更新
        /// </summary>
        public void UpdateFadeInfo(bool fadeIn, float fadeInDuration, bool fadeOut, float fadeOutDuration)
        {
            // The scene controller calls this every frame, so these fields track the current
            // toggles and the parsed duration fields.
            _fadeIn = fadeIn;
            _fadeInDuration = fadeInDuration;
            _fadeOut = fadeOut;
            _fadeOutDuration = fadeOutDuration;
        }

        /// <summary>
        /// 停止ボタン押下
        /// </summary>
        public void OnClickStop()
        {
            if(!_fadeOut)
            {
                // With fade out off, the sound stops at once; otherwise it fades over
                // _fadeOutDuration, which the controller has already turned into a positive value,
                // 2 when the input is unusable.
                _sound.Stop();
            }
            else
            {
                _sound.FadeOut(_fadeOutDuration);
            }
        }

        /// <summary>
        /// 再生ボタン押下時
        /// </summary>
        public void OnClickPlay()
        {
            if(!_fadeIn)
            {
                // With fade in off, play starts at once; otherwise FadeIn runs over the stored
                // _fadeInDuration.
                _sound.Play(0f);
            }
            else
            {
                _sound.FadeIn(_fadeInDuration, 0);
            }
        }

        /// <summary>
        /// ポーズボタン押下時
        /// </summary>
        public void OnClickPause()
        {
            _sound.Pause();
        }

        /// <summary>
        /// ポーズ解除ボタン押下時
        /// </summary>
        public void OnClickUnPause()
        {
            _sound.UnPause();
        }
    }
}
