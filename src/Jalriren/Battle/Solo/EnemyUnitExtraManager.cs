/*
 * Decides when a dormant enemy is popped into an empty enemy slot. Pattern 1 arms when a watched
 * enemy's HP percentage falls below hpRatio; pattern 2 arms once a one-shot timer started by
 * StartAfterSec has run for afterSec. TickAction runs Check and then DoPop, so each tick refreshes
 * the arm flag before any pop through EnemyUnit.ExtraPop.
 */
using Jalriren.Util;

namespace Jalriren.Battle.Solo
{
	public class EnemyUnitExtraManager
	{
		private SoloBattleServer battle;
		
		private EnemyUnit enemyUnit;
		
		private int pattern;
		
		private int hpRatio;
		
		private int afterSec;
		
		private int targetBattleIndex;
		
		private int popLimitter;
		
		private int popCount;
		
		private bool popEnable;
		
		private GameTimer popTimer;
		
		private GameTimer popSecTimer;
		
		private EnemyUnit targetEnemy;
		
		/// <summary>
		/// Under pattern 1, the watched enemy is looked up here; while the battle's enemies are
		/// still being made it is not found yet, and CheckHpRatio looks it up again.
		/// </summary>
		public EnemyUnitExtraManager(SoloBattleServer battle, EnemyUnit enemyUnit, int pattern, int hpRatio, int afterSec, int targetBattleIndex, int popLimitter)
		{
			this.battle = battle;
			this.enemyUnit = enemyUnit;
			this.pattern = pattern;
			this.hpRatio = hpRatio;
			this.afterSec = afterSec;
			this.targetBattleIndex = targetBattleIndex;
			this.popLimitter = popLimitter;
			this.popCount = 0;
			this.popEnable = false;
			this.popTimer = null;
			this.popSecTimer = null;
			if (pattern == 1)
			{
				this.targetEnemy = battle.FindEnemyUnit(targetBattleIndex);
			}
		}
		
		public void StartAfterSec()
		{
			if (pattern == 2)
			{
				this.popSecTimer = Utils.OneShotTimer(afterSec, delegate
				{
					popEnable = true;
					popSecTimer.Cancel();
					popSecTimer = null;
				});
			}
		}
		
		public void TickAction()
		{
			Check();
			DoPop();
		}
		
		private void Check()
		{
			if (pattern == 1)
			{
				CheckHpRatio();
			}
		}
		
		private void DoPop()
		{
			// Does nothing unless popEnable and popTimer are both set, or when FindEmptyEnemyPos
			// returns -1 because no slot is free.
			if (!popEnable || popTimer == null)
			{
				return;
			}
			int num = battle.FindEmptyEnemyPos();
			if (num == -1)
			{
				return;
			}
			enemyUnit.ExtraPop(num);
			popCount++;
			popEnable = false;
			popTimer.Cancel();
			popTimer = null;
		}
		
		private void CheckHpRatio()
		{
			// Stops re-arming once popCount reaches popLimitter.
			if (pattern != 1 || popCount >= popLimitter)
			{
				return;
			}
			if (targetEnemy == null)
			{
				targetEnemy = battle.FindEnemyUnit(targetBattleIndex);
			}
			// Recomputed on each tick, so the flag can fall back to false. At 300/1000 HP the
			// ratio is 30, which arms for an hpRatio of 50.
			double num = (double)targetEnemy.real_hp / (double)targetEnemy.max_hp * 100.0;
			popEnable = (num < (double)hpRatio);
		}
		
		/// <summary>
		/// Values match the pattern numbers compared above.
		/// </summary>
		private enum PATTERN
		{
			hp_ratio = 1,
			after_sec
		}
	}
}
