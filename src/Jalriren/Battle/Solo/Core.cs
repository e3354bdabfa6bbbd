/*
 * Swaps an enemy unit into mutant units, either when its HP percentage falls to a threshold or
 * after a set number of battle seconds. AssignUnit files each mutant under its origin unit's
 * manager. Start fixes the time base and arms a one-shot timer for the next time mutant, and the
 * timer only queues that mutant in popMutant. Each TickAction call applies a queued mutant or
 * checks HP, waiting five seconds after stance mode. Player only holds per-player battle data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalriren.Battle;
using Jalriren.VO;
using Jalriren.Util;

namespace Jalriren.Battle.Solo
{
	public class EnemyUnitMutantManager {
		/// <summary>
		/// Each tick spent in stance mode pushes the mutation deadline this many seconds past that
		/// tick.
		/// </summary>
		const int MUTATE_STANCE_DELAY_SECS = 5;

		SoloBattleServer battle;
		EnemyUnit originUnit;
		EnemyUnit currentUnit;

		public List<Mutant> hpMutants;
		public List<Mutant> timeMutants;

		/// <summary>
		/// The HP mutant queued most recently; CheckHpRatio stops its scan on reaching it, so
		/// mutants listed before it are not picked again.
		/// </summary>
		Mutant lastHpMutant;
		Mutant popMutant;
		GameTimer popSecTimer;
		DateTime? tickActionDelayAt;
		/// <summary>
		/// Battle time that afterSec counts from; a looping mutant moves it forward by its afterSec
		/// each time it fires.
		/// </summary>
		double baseTime;
		
		public EnemyUnitMutantManager(SoloBattleServer battle, EnemyUnit originUnit)
		{
			this.battle = battle;
			this.originUnit = originUnit;
			this.hpMutants = new List<Mutant>();
			this.timeMutants = new List<Mutant>();
		}

		~EnemyUnitMutantManager() {
			if(popSecTimer != null) {
				Utils.Log("#finalize: pop_sec_timer.cancel", Utils.LogLevel.INFO);
				popSecTimer.Cancel();
				popSecTimer = null;
			}
		}

		public static void AssignUnit(SoloBattleServer battle, EnemyUnit mutantUnit, MutantInfo mutantInfo)
		{
			// A mutant whose origin is not found by target_battle_index is only logged and
			// dropped.
			EnemyUnit originUnit = battle.FindEnemyUnit(mutantInfo.target_battle_index);
			if(originUnit == null) {
				Utils.LogError("origin_unit not found: mutant_info=" + mutantInfo);
				return;
			}
			
			Mutant mutant = new Mutant(mutantUnit, mutantInfo);

			if(mutant.IsHpMutant) {
				// The origin unit was found above, as a missing one returns early.
				originUnit.enemy_unit_mutant_manager.hpMutants.Add(mutant);
			}
			else if(mutant.IsTimeMutant) {
				originUnit.enemy_unit_mutant_manager.timeMutants.Add(mutant);
			}
			else {
				// Pattern values other than 1 or 2 end up here and the mutant is discarded.
				Utils.LogError("invalid PATTERN: mutant_info=" + mutantInfo);
			}
		}

		/// <summary>
		/// 活性化及びタイマー起動（時間発火のもの）
		/// </summary>
		/// <param name="time">Time.</param>
		public void Start(double time) {
			Utils.Log(string.Format("#start! hp_mutants={0}, time_mutants={1}", hpMutants.Select(m => m.name), timeMutants.Select(m => m.name)));

			baseTime = time;
			SetNextTimeMutant(time);
		}

		void SetNextTimeMutant(double now) {
			double elapsedSec = now - baseTime;
			// List order decides which mutant is next: with base 0, now 12 and afterSec 10 then
			// 20, the 20 one is chosen and the timer waits 8 seconds.
			var nextTimeMutant = timeMutants.FirstOrDefault(m => m.afterSec >= elapsedSec);
			if(nextTimeMutant == null) return;
			
			Utils.Log(string.Format("#set_next_time_mutant!: elapsed=#{0}: {1}/{2}", elapsedSec, nextTimeMutant.name, nextTimeMutant.afterSec));

			popSecTimer = Utils.OneShotTimer((float)(nextTimeMutant.afterSec - elapsedSec), () => {
				popSecTimer.Cancel();
				popSecTimer = null;
				
				// A dead origin gets no mutation and no further timer, ending the chain.
				if(originUnit.IsDead) return;
				popMutant = nextTimeMutant;
				if(nextTimeMutant.IsLoopSec) {
					// Restarts the elapsed count so the schedule can fire again from the new base.
					baseTime += nextTimeMutant.afterSec;
				}
				SetNextTimeMutant(battle.battleTimer);
			});
		}

		public void TickAction() {
			if(originUnit.IsDead) return;
			var now = DateTime.Now;
			
			if(originUnit.stance_mode_flg) {
				tickActionDelayAt = now.AddSeconds(MUTATE_STANCE_DELAY_SECS);
				return;
			}
			
			// Mutation waits until the stance delay has passed.
			if(tickActionDelayAt != null && tickActionDelayAt > now) return;
			
			tickActionDelayAt = null;

			// A queued mutant is applied first; HP is checked only when nothing is waiting.
			if(popMutant == null) {
				CheckHpRatio();
			}
			else {
				DoPop();
			}
		}

		void DoPop() {
			// currentUnit starts null, so the first Mutate call gets null as the unit being
			// replaced.
			originUnit.Mutate(currentUnit, popMutant.unit);
			currentUnit = popMutant.unit;
			popMutant = null;
		}

		private void CheckHpRatio() {
			// Percent of max HP, e.g. 300 of 1000 gives 30.
			var hpRatio = (double)originUnit.real_hp / (double)originUnit.max_hp * 100;
			var mutants = hpMutants.ToList();
			// Scanning from the end, thresholds listed as 70, 50, 30 with HP at 25 pick the 30
			// mutant at once.
			mutants.Reverse();
			
			foreach(var m in mutants) {
				if(m == lastHpMutant) break;
				Utils.Log(string.Format("#check_hp_ratio: {0}: {1} <= {2} :{3}", m.name, hpRatio, m.hpRatio, hpRatio <= m.hpRatio));
				if(hpRatio <= m.hpRatio) {
					lastHpMutant = m;
					popMutant = m;
					break;
				}
			}
		}
	}

	public class Mutant {
		enum PATTERN {
			hp_ratio	= 1, // エネミーのHP割合で変化する
			after_sec	= 2, // 指定秒数経過時に変化する
		}

		public EnemyUnit unit;
		/// <summary>
		/// Holds a PATTERN value: 1 for HP ratio, 2 for elapsed seconds.
		/// </summary>
		public int pattern; // PATTERN
		public int hpRatio;
		public int afterSec;
		public bool loopSec;
		public string preface;

		public Mutant(EnemyUnit unit, MutantInfo info)
		{
			this.unit = unit;
			this.pattern = info.pattern;
			this.hpRatio = info.hpRatio;
			this.afterSec = info.afterSec;
			this.loopSec = info.loopSec;
			this.preface = info.preface;
		}

		public bool IsHpMutant { get { return pattern == (int)PATTERN.hp_ratio; } }
		public bool IsTimeMutant { get { return pattern == (int)PATTERN.after_sec; } }
		public bool IsLoopSec { get { return loopSec; } }

		public string name { get { return unit.name; } }
	}

	public class Player
	{
		public enum IN_OUT_STATUS
		{
			none = 0,
			out_,
			in_
		}

		public int			id;
		public string		name;
		public bool			owner;
		public List<DropItem>	reward_items;
		public bool			waiting_flag;
		public IN_OUT_STATUS	in_out_status;
		public bool			knockback;
		public int			auto_target_battle_index;
		public int			party_index;

		public List<PlayerUnit>	units;


		public Player(int id_, string name_)
		{
			id				= id_;
			name			= name_;
			knockback 		= false;
			waiting_flag 	= false;
			owner			= false;
			in_out_status 	= IN_OUT_STATUS.none;
		}
	}
}
