/*
 * Persisted app settings holding one Volumes object of mute flags and levels. The volumes getter
 * creates defaults, all unmuted with each level at 0.7, when none is set, so it never returns
 * null, even after null has been assigned.
 */
namespace Jalriren.Core
{
	/// <summary>
	/// アプリケーションの設定情報を保持する(例:音量)。
	/// </summary>
	public class Settings : SavableSingleton<Settings>
	{
		public class Volumes
		{
			// マスターのミュート
			public bool isMuteMaster = false;
			
			// BGMのミュート
			public bool isMuteBGM = false;
			
			// SEのミュート
			public bool isMuteSE = false;

			// マスター音量(0.0 - 1.0）
			public float master = 0.7f;
			
			// BGM音量(0.0 - 1.0）
			public float bgm = 0.7f;
			
			// SE音量(0.0 - 1.0）
			public float se = 0.7f;

			public override string ToString() {
				return string.Format ("Volumes master: {0}, bmg: {1}, se: {2}, isMuteMaster: {3}, isMuteBGM: {4}, isMuteSE: {5}",master, bgm, se, isMuteMaster, isMuteBGM, isMuteSE);
			}
		}

		private Volumes _volumes;
		public Volumes volumes {
			get {
				if( _volumes == null) {
					_volumes = new Volumes();
				}
				return _volumes;
			}
			set {
				_volumes = value;
			}
		}	
	}
}
