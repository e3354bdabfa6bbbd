using Jalriren.SwfMovieClip;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.Unit
{
	/// <summary>
	/// Holds a large enemy's cursor, gauge, name and shaking object. The mask methods gray out or
	/// restore only the HP gauge and its frame.
	/// </summary>
	public class LargeEnemyBattleUnit : MonoBehaviour
	{
		public GameObject targetCursorGO;

		public Image hpGauge;
		public Image gaugeFrame;
		public Text enemyName;
		public GameObject shaked;

		public void StartMask()
		{
			// グレーアウト
			hpGauge.color = Color.gray;
			gaugeFrame.color = Color.gray;
		}

		public void StopMask()
		{
			// ステータスフレーム
			hpGauge.color = Color.white;
			gaugeFrame.color = Color.white;
		}
	}
}
