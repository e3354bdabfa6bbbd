using UnityEngine;

namespace Jalriren.Core
{
	/// <summary>
	/// ユーザが一時的に登録される情報を保存する処理。
	/// バトル時にfaye認証時などに使用する。
	/// </summary>
	public class TemporaryLoginID : SavableSingleton<TemporaryLoginID>
	{
		// ユーザのuuid
		public string uuid = string.Empty;
	}
}
