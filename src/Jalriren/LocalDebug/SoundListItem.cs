/*
 * List row for one sound in the sound debug screen. Initialize must run first, because Update and
 * the click handlers all read the player and scroll view it stores. Update keeps the Load and Play
 * buttons mutually exclusive from the player's loaded state. Load asks SoundManager to load
 * through the method that matches the player type. Play starts the sound, with or without a fade
 * in as set by UpdateFadeInfo, and shows it as a fresh row in the playing-sounds list.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Sound;
using Jalriren.Core;

namespace Jalriren.LocalDebug
{
	/// <summary>
	/// サウンドリストのアイテム
	/// </summary>
	public class SoundListItem : MonoBehaviour
	{
		#region instances
		private SoundPlayer _soundPlayer;

		[SerializeField]
		private Text _nameText;

		[SerializeField]
		private Button _loadButton;

		[SerializeField]
		private Button _playButton;

		private ScrollRect _testPlayingSoundScrollRect;

		[SerializeField]
		private GameObject _testPlayingSoundListItemPrefab;
		#endregion instances

		#region variables
		private bool _fadeIn;
		private float _fadeInDuration;
		#endregion variables

		#region properties
		public string soundName { get { return _nameText.text; } }
		#endregion properties

		#region public functions
		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(SoundPlayer soundPlayer, string soundName, ScrollRect testPlayingSoundScrollRect)
		{
			_soundPlayer = soundPlayer;
			_nameText.text = soundName;
			_testPlayingSoundScrollRect = testPlayingSoundScrollRect;
		}

		protected void Update()
		{
			// Load is clickable only while the sound is not loaded, and Play only once it is.
			_loadButton.interactable = !_soundPlayer.IsLoaded(soundName);
			_playButton.interactable = !_loadButton.interactable;
		}

		/// <summary>
		/// Stores the fade mode used by the next OnClickPlay. It has no effect on a sound that is
		/// already playing.
		/// </summary>
		public void UpdateFadeInfo(bool fadeIn, float fadeInDuration)
		{
			_fadeIn = fadeIn;
			_fadeInDuration = fadeInDuration;
		}
		#endregion public functions

		#region call by editor
		/// <summary>
		/// 読み込みボタンが押された時の処理
		/// </summary>
		public void OnClickLoad()
		{
			// A player of any other type matches none of these branches, so nothing is loaded.
			if (_soundPlayer is BGMPlayer)
			{
				SoundManager.Instance.LoadBGM(soundName);
			}
			else if (_soundPlayer is SEPlayer)
			{
				SoundManager.Instance.LoadSE(soundName);
			}
			else if (_soundPlayer is JinglePlayer)
			{
				SoundManager.Instance.LoadJingle(soundName);
			}
		}

		/// <summary>
		/// 再生ボタンが押された時の処理
		/// </summary>
		public void OnClickPlay()
		{

			Jalriren.Sound.Sound sound = null;
			if (!_fadeIn)
			{
				// フェードしないように再生
				sound = _soundPlayer.Play(soundName);
			}
			else
			{
				// フェードしながら再生
				sound = _soundPlayer.FadeIn(soundName, _fadeInDuration);
			}

			// Passing true also finds inactive rows. A row already tracking the same Sound object
			// is destroyed, so the list keeps one row per sound.
			foreach (TestPlayingSoundListItem item in _testPlayingSoundScrollRect.content.GetComponentsInChildren<TestPlayingSoundListItem>(true))
			{
				if (sound == item.sound)
				{
					Object.Destroy(item.gameObject);
				}
			}

			// サウンドリストアイテム生成
			GameObject go = Object.Instantiate<GameObject>(_testPlayingSoundListItemPrefab);
			TestPlayingSoundListItem testPlayingSoundListItem = go.GetComponent<TestPlayingSoundListItem>();
			testPlayingSoundListItem.Initialize(sound);
			// With false the row keeps its local layout values instead of its world position when
			// moved under the content object.
			testPlayingSoundListItem.transform.SetParent(_testPlayingSoundScrollRect.content.transform, false);
		}
		#endregion call by editor
	}
}
