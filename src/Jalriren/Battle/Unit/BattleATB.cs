/*
 * Tracks one unit's ATB gauge for display. UpdateATBTimer anchors a start time from Utils.GetTimer
 * and the unit's remaining until_next_turn. Each UpdateATB call then derives the remaining
 * milliseconds and turns them into a 0–1 fraction (nowPer) and elapsed seconds (nowSec).
 */
using Jalriren.VO;
using Jalriren.Util;

namespace Jalriren.Battle.Unit
{
	/// <summary>
	/// 戦闘に必要なデータを保持する.
	/// </summary>
	public class BattleATB
	{
		private UnitVO _unitVO;

		// 開始時間(ATB解析時に利用する).
		private int _waitTimeTimer;

		/// <summary>
		/// 経過時間(秒単位の表示用).
		/// </summary>
		private float _nowSec;

		/// <summary>
		/// 割合(%表示用).
		/// </summary>
		private float _nowPer;

		public BattleATB(UnitVO a_unitVO)
		{
			this._unitVO = a_unitVO;
		}

		public float nowPer
		{
			get
			{
				return this._nowPer;
			}
		}

		public float nowSec
		{
			get
			{
				return this._nowSec;
			}
		}

		public void Dispose()
		{
			this._unitVO = null;
		}

		/// <summary>
		/// ATBの開始時間を更新.
		/// 
		/// ダメージ演出前に動かす.
		/// </summary>
		public void UpdateATBTimer()
		{
			// Start = now − elapsed. Example: atb_total_msec 5000 and until_next_turn 2000 at
			// timer 10000 give a start of 7000.
			this._waitTimeTimer = Utils.GetTimer() - (this._unitVO.atb_total_msec - this._unitVO.until_next_turn);
		}

		/// <summary>
		/// ATB更新.
		/// </summary>
		public void UpdateATB()
		{
			// ゼロまで単純に減らす.
			int until_next_turn = this._unitVO.atb_total_msec - (Utils.GetTimer() - this._waitTimeTimer);

			if (until_next_turn < 0)
			{
				until_next_turn = 0;
			}

			// 次のターンまでの残りがゼロなら満タンにする.
			if (this._unitVO.until_next_turn == 0)
			{
				until_next_turn = 0;
			}

			// Checked after the zeroing steps, so a stunned unit always shows the full wait and a
			// gauge of 0.
			if (_unitVO.hasStun)
			{
				// スタン/眠り状態時は、常に待機時間表記
				until_next_turn = _unitVO.atb_total_msec;
			}

			// 残りチャージ時間ステータスが「-1」(未行動)の場合.
			if (this._unitVO.until_next_turn < 0)
			{
				// nowSec keeps its previous value here.
				this._nowPer = 0f;
			}
			else
			{
				if (until_next_turn == 0)
				{
					// Integer division truncates: 5500 ms gives 5.
					this._nowSec = this._unitVO.atb_total_msec / 1000;
					this._nowPer = 1.0f;
				}
				else
				{
					// Continuing the example at timer 11000: remaining 5000 − 4000 = 1000, nowPer
					// 0.8, nowSec 4.0.
					this._nowPer = (float)(this._unitVO.atb_total_msec - until_next_turn) / (float)this._unitVO.atb_total_msec;
					this._nowSec = this._unitVO.atb_total_msec * this._nowPer / 1000;
				}
			}
		}
	}
}
