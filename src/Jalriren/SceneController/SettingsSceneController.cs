/*
 * Runs the sound settings screen, tying three volume sliders and three mute toggles to the saved
 * Settings singleton. Initialize runs on scene entry: it copies the stored values into the widgets
 * and subscribes to the toggles. Toggles are inverted, so on means not muted. Every change is
 * written back and saved at once. Awake shows an extra group only in development builds and sends
 * the return button to OtherMenu.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	public class SettingsSceneController : SceneControllerBase
	{
		override public string sceneName
		{
			get
			{
				return "Settings";
			}
		}
		
		[SerializeField] private Slider _masterVolumeSlider;
		[SerializeField] private Slider _bgmVolumeSlider;
		[SerializeField] private Slider _seVolumeSlider;
		[SerializeField] private Toggle _masterMuteToggle;
		[SerializeField] private Toggle _bgmMuteToggle;
		[SerializeField] private Toggle _seMuteToggle;
		[SerializeField] private GameObject _otherGroupGO;

		private Settings _settings;

		protected override void Awake()
		{
			base.Awake();
			if (App.Instance.IsDevelopmentBuild) _otherGroupGO.SetActive(true);
			onBeforeEnter += Initialize;
			onReturnButtonClickDefault = () => SceneLoader.Instance.LoadSceneAsync("OtherMenu");
		}

		private void Initialize()
		{
			// _settings is set here, so the volume handlers below work only after the scene has
			// been entered.
			_settings = SavableSingleton<Settings>.Instance;
			_masterVolumeSlider.value = _settings.volumes.master;
			_bgmVolumeSlider.value = _settings.volumes.bgm;
			_seVolumeSlider.value = _settings.volumes.se;
			// A toggle shows sound as on, so it is the inverse of the stored mute flag; true
			// isMuteMaster gives an off toggle.
			_masterMuteToggle.isOn = !_settings.volumes.isMuteMaster;
			_bgmMuteToggle.isOn = !_settings.volumes.isMuteBGM;
			_seMuteToggle.isOn = !_settings.volumes.isMuteSE;

			_masterMuteToggle
				.OnValueChangedAsObservable()
				.Subscribe(flag =>
				{
					// Inverted back when saving, so turning the toggle off stores isMuteMaster as
					// true.
					_settings.volumes.isMuteMaster = !flag;
					_settings.Save ();
				});
			_bgmMuteToggle
				.OnValueChangedAsObservable()
				.Subscribe(flag =>
				{
					_settings.volumes.isMuteBGM = !flag;
					_settings.Save ();
				});
			_seMuteToggle
				.OnValueChangedAsObservable()
				.Subscribe(flag =>
				{
					_settings.volumes.isMuteSE = !flag;
					_settings.Save ();
				});
		}

		public void OnChangedMasterVolume ()
		{
			// Saves on every slider change, so the stored volume always matches the slider.
			_settings.volumes.master = _masterVolumeSlider.value;
			_settings.Save ();
		}

		public void OnChangedBGMVolume ()
		{
			_settings.volumes.bgm = _bgmVolumeSlider.value;
			_settings.Save ();
		}

		public void OnChangedSEVolume ()
		{
			_settings.volumes.se = _seVolumeSlider.value;
			_settings.Save ();
		}

		public void OnClickSoundTestButton ()
		{
			SceneLoader.Instance.LoadSceneAsync("SoundTest");
		}
	}
}
