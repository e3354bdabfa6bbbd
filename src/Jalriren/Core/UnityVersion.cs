using UnityEngine;

namespace Jalriren.Core
{
	/// <summary>
	/// アプリケーションのUnityのバージョン情報
	/// </summary>
	public class UnityVersion : SavableSingleton<UnityVersion> {
	
		// アプリケーションのUnityのバージョンをアプリケーション起動時に格納する
		public string unityVersion = string.Empty;
	}
}
