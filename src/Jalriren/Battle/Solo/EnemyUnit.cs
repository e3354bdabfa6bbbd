/*
 * Models an enemy in a solo battle: it keeps a hate table per player unit, picks an attack from
 * weight tables chosen by its HP band, chooses targets by the attack's range code, and applies
 * damage, status timers and counters to player units. AiAttack drives a turn: PickAttack chooses
 * the attack, then AddStanceTimer either delays it behind a one-shot timer, or PickTargets and
 * NormalAttack resolve it at once, followed by Action and an ActionNotify. Damage taken from
 * player units feeds HateModify, and FindHighestHateUnit reads that table back for single-target
 * attacks and for the hate_unit_id in Info. Mutate swaps battle indexes with a replacement unit
 * and copies its MUTANT_ATTRS fields onto this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.VO;
using UnityEngine;
using Jalriren.Battle;
using Jalriren.Util;

namespace Jalriren.Battle.Solo
{
	public class EnemyUnit : Unit
	{
		public EnemyUnitExtraManager enemy_unit_extra_manager;
		public EnemyUnitMutantManager enemy_unit_mutant_manager;
		public int code;
		/// <summary>
		/// InitSpeed divides this by 1000 to get base_action_per_sec, so 1500 gives 1.5.
		/// </summary>
		public int per_msec;
		/// <summary>
		/// A value of -1 marks the unit as inactive for IsActive. HpModify sets it on death, and
		/// ExtraPop sets a real slot.
		/// </summary>
		public int pos;
		public string size;
		public string chip_path;
		public Dictionary<int,Attack> attacks;
		/// <summary>
		/// Each of these three tables maps an attack number, stored as a string key, to a value
		/// handed to Utils.RandomPick. PickAttackNumber parses the chosen key to index attacks.
		/// </summary>
		public Dictionary<string,int> ais;
		public Dictionary<string,int> ai_u50s;
		public Dictionary<string,int> ai_u25s;
		/// <summary>
		/// Keyed by the player unit's battle_index.
		/// </summary>
		public Dictionary<int,double> hate;
		public int poison_resistance_ratio;
		public int stun_resistance_ratio;
		public int anti_regene_resistance_ratio;
		/// <summary>
		/// These three values are picked by CurrentRegeneValue according to HP band. A negative
		/// value damages the unit through DotProc instead of healing it.
		/// </summary>
		public int regene_value;
		public int regene_u50_value;
		public int regene_u25_value;
		/// <summary>
		/// Period passed to Utils.PeriodicTimer. At zero or below, AddHotOrDotBuff starts no timer.
		/// </summary>
		public int regene_per_sec;
		
		/// <summary>
		/// Holds the pending delayed attack between AddStanceTimer and its firing, or until
		/// ClearStanceTimer.
		/// </summary>
		public GameTimer stance_timer;
		
		public bool stance_mode_flg;
		public bool stance_stunable;
		
		public EnemyUnit(SoloBattleServer server) : base(server)
		{
			// Hate starts empty. InitHate adds an entry for each player unit.
			hate = new Dictionary<int, double>();
			player_unit_flg = false;
		}
		
		/// <summary>
		/// Fields copied from the replacement unit during Mutate. battle_index, pos, hate and
		/// real_hp are absent, so this instance keeps its own values for them.
		/// </summary>
		private readonly string[] MUTANT_ATTRS = new string[] { "base_action_per_sec", "action_per_sec", "code", "name", "poison_resistance_ratio", "stun_resistance_ratio", "anti_regene_resistance_ratio", "per_msec", "battle_effects", "attacks", "ais", "ai_u50s", "ai_u25s", "size", "chip_path", "regene_value", "regene_u50_value", "regene_u25_value", "regene_per_sec", "total_defense_attr1", "total_defense_attr2", "total_defense_attr3", "total_defense_attr10", "total_defense_attr11", "total_defense_attr12", "total_defense_attr20", "total_defense_attr21", "total_resistance_attr1", "total_resistance_attr2", "total_resistance_attr3", "total_resistance_attr10", "total_resistance_attr11", "total_resistance_attr12", "total_resistance_attr20", "total_resistance_attr21" };
		
		/// <summary>
		/// Front-row units start at 1.0 and back-row units at 0.0, the same floors that HateModify
		/// enforces.
		/// </summary>
		public void InitHate(PlayerUnit player_unit)
		{
			double num = (!player_unit.IsBack) ? 1.0 : 0.0;
			hate[player_unit.battle_index] = num;
		}
		
		public void InitExtraManager()
		{
			if (enemy_unit_extra_manager != null)
			{
				enemy_unit_extra_manager.StartAfterSec();
			}
		}
		
		public void InitSpeed(int base_agility)
		{
			total_agility = base_agility;
			base_action_per_sec = (double)per_msec / 1000.0;
			action_per_sec = base_action_per_sec;
		}
		
		/// <summary>
		/// The mutant manager is started only on units flagged mutant_origin.
		/// </summary>
		public override void StartBattle(double time)
		{
			base.StartBattle(time);
			if (mutant_origin)
			{
				enemy_unit_mutant_manager.Start(time);
			}
		}
		
		public bool IsActive
		{
			get
			{
				return pos != -1;
			}
		}
		
		public override int party_index
		{
			get
			{
				// Enemies belong to no party.
				return -1;
			}
		}
		
		public override void ClearAllTimers()
		{
			base.ClearAllTimers();
			ClearStanceTimer();
		}
		
		/// <summary>
		/// Sums the values. A negative total from a player unit becomes hate of that magnitude, so
		/// values {-30, -20} add 50 before HateModify scales it. Returns the sum rather than the
		/// base result.
		/// </summary>
		public override int HpModify(IEnumerable<int> values, Unit from_unit = null)
		{
			base.HpModify(values, from_unit);
			int num = Enumerable.Sum(values);
			if (from_unit != null && from_unit is PlayerUnit && num < 0)
			{
				HateModify(from_unit, Math.Abs(num));
			}
			if (IsDead)
			{
				// Death frees the slot, so IsActive turns false and the regen timer stops acting.
				pos = -1;
			}
			return num;
		}
		
		/// <summary>
		/// Sets the entry straight to zero with no floor, so even a front-row unit can sit below
		/// 1.0 until its next HateModify.
		/// </summary>
		public void ClearHate(Unit player_unit)
		{
			if (hate.ContainsKey(player_unit.battle_index))
			{
				hate[player_unit.battle_index] = 0.0;
			}
		}
		
		/// <summary>
		/// Scales value by 0.8 for back-row units, then by hate_ratio, adds it, and clamps the
		/// result to a floor of 0 for back row or 1 for front row. A back-row unit with value 100
		/// and hate_ratio 1.5 gains 120. NormalAttack passes negative damage, so a front-row unit
		/// at 5.0 hit for 10 drops to the 1.0 floor.
		/// </summary>
		public double HateModify(Unit player_unit, int value)
		{
			double old_hate = hate[player_unit.battle_index];
			// The unscaled value is kept only for the log line.
			int num = value;
			double num2 = (double)value;

			if (!hate.ContainsKey(player_unit.battle_index))
			{
				hate[player_unit.battle_index] = 0.0;
			}
			if (player_unit.IsBack)
			{
				num2 *= 0.8;
			}
			num2 *= player_unit.hate_ratio;

			hate[player_unit.battle_index] += num2;
			if (player_unit.IsBack)
			{
				if (hate[player_unit.battle_index] < 0.0)
				{
					hate[player_unit.battle_index] = 0.0;
				}
			}
			else if (hate[player_unit.battle_index] < 1.0)
			{
				hate[player_unit.battle_index] = 1.0;
			}
			Utils.Log(string.Format("HateModify {0} hate: {1} -> {2}, org_value: {3}, mod_value: {4}", new object[]
			{
				player_unit.NameId,
				old_hate,
				hate[player_unit.battle_index],
				num,
				num2
			}), Utils.LogLevel.INFO, false);

			return hate[player_unit.battle_index];
		}
		
		/// <summary>
		/// Sets an exact value with no scaling and no floor.
		/// </summary>
		public void HateFix(PlayerUnit player_unit, double value)
		{
			if (!hate.ContainsKey(player_unit.battle_index))
			{
				hate[player_unit.battle_index] = 0.0;
			}
			hate[player_unit.battle_index] = value;
		}
		
		/// <summary>
		/// Sorts hate in descending order and keeps only the entries tied at the top value,
		/// shuffling them when there is more than one tie. It then returns the first one whose
		/// player is not knocked back, is alive, is not waiting and is in the party. If none of the
		/// tied entries qualify it returns null; lower-hate units are never considered. The hate
		/// table must hold at least one entry, because First throws on an empty sequence.
		/// </summary>
		public HighestHateUnit FindHighestHateUnit()
		{
			Func<KeyValuePair<int, double>, double> keySelector = (KeyValuePair<int, double> h) => h.Value;
			IOrderedEnumerable<KeyValuePair<int, double>> sorted = Enumerable.OrderByDescending<KeyValuePair<int, double>, double>(hate, keySelector);
			double high_hate_val = Enumerable.First<KeyValuePair<int, double>>(sorted).Value;
			List<KeyValuePair<int, double>> list = Enumerable.ToList<KeyValuePair<int, double>>(Enumerable.Where<KeyValuePair<int, double>>(sorted, (KeyValuePair<int, double> a) => a.Value == high_hate_val));
			IEnumerable<KeyValuePair<int, double>> candidates;
			if (Enumerable.Count<KeyValuePair<int, double>>(list) > 1)
			{
				candidates = Utils.Shuffle<KeyValuePair<int, double>>(list);
			}
			else
			{
				candidates = list;
			}
			Func<EnemyUnit.HighestHateUnit, bool> predicate = (EnemyUnit.HighestHateUnit unit) => !unit.target.player.knockback && unit.target.IsAlive && !unit.target.IsWaiting && unit.target.IsInParty;
			return Enumerable.FirstOrDefault<EnemyUnit.HighestHateUnit>(Enumerable.Where<EnemyUnit.HighestHateUnit>(Enumerable.Select<KeyValuePair<int, double>, EnemyUnit.HighestHateUnit>(candidates, (KeyValuePair<int, double> h) => new EnemyUnit.HighestHateUnit
			{
				target = battle.FindPlayerUnit(h.Key),
				high_hate_val = h.Value
			}), predicate));
		}
		
		public void AddHotOrDotBuff()
		{
			if (regene_per_sec > 0)
			{
				battle.soloBattleClient.BuffNotify(ActionUtil.GenerateBuffStartEnd(this, 7, true, true, 1, -1));
				// The periodic timer keeps running while the unit is inactive. The IsActive check
				// below skips those ticks.
				hot_timer = Utils.PeriodicTimer(regene_per_sec, delegate
				{
					if (IsActive)
					{
						int currentRegeneValue = CurrentRegeneValue;
						Utils.Log(string.Format("Add enemy hot v:{0} / real_hp:{1}, 50%: {2}, u50%:{3}, u25%:{4}", new object[]
						{
							currentRegeneValue,
							real_hp,
							regene_value,
							regene_u50_value,
							regene_u25_value
						}), Utils.LogLevel.INFO, false);
						if (currentRegeneValue > 0)
						{
							HotProc(currentRegeneValue);
						}
						if (currentRegeneValue < 0)
						{
							DotProc(-currentRegeneValue, null);
						}
					}
				});
			}
		}
		
		/// <summary>
		/// The 50% boundary belongs to the top band. With max_hp 1000: HP 500 gives regene_value,
		/// HP 400 gives regene_u50_value, and HP 200 gives regene_u25_value.
		/// </summary>
		private int CurrentRegeneValue
		{
			get
			{
				if (real_hp >= max_hp * 0.5)
				{
					return regene_value;
				}
				if (real_hp < max_hp * 0.25)
				{
					return regene_u25_value;
				}
				return regene_u50_value;
			}
		}
		
		/// <summary>
		/// Range codes: 1 is the highest-hate unit, 2 and 3 are every living unit, 4 is living
		/// units that are not IsBack, 5 is living IsBack units, and 6 is one random living unit.
		/// Any other code yields an empty list.
		/// </summary>
		private List<PlayerUnit> PickTargets(Attack attack_ai)
		{
			List<PlayerUnit> list = new List<PlayerUnit>();
			switch (attack_ai.range)
			{
			case 1:
			{
				HighestHateUnit highestHateUnit = FindHighestHateUnit();
				PlayerUnit item;
				// When no tied top-hate unit qualifies, a random living unit on the battlefield is
				// taken instead.
				if (highestHateUnit == null)
				{
					Func<PlayerUnit, bool> predicate = (PlayerUnit u) => u.IsAlive;
					item = Enumerable.First<PlayerUnit>(Utils.Shuffle<PlayerUnit>(Enumerable.Where<PlayerUnit>(battle.FindPlayerUnitsOnBattle, predicate)));
				}
				else
				{
					item = highestHateUnit.target;
				}
				list.Add(item);
				break;
			}
			case 2:
			{
				Func<PlayerUnit, bool> predicate2 = (PlayerUnit u) => u.IsAlive;
				list = Enumerable.ToList<PlayerUnit>(Enumerable.Where<PlayerUnit>(battle.FindPlayerUnitsOnBattle, predicate2));
				break;
			}
			case 3:
			{
				Func<PlayerUnit, bool> predicate3 = (PlayerUnit u) => u.IsAlive;
				list = Enumerable.ToList<PlayerUnit>(Enumerable.Where<PlayerUnit>(battle.FindPlayerUnitsOnBattle, predicate3));
				break;
			}
			case 4:
			{
				Func<PlayerUnit, bool> predicate4 = (PlayerUnit u) => u.IsAlive && !u.IsBack;
				list = Enumerable.ToList<PlayerUnit>(Enumerable.Where<PlayerUnit>(battle.FindPlayerUnitsOnBattle, predicate4));
				break;
			}
			case 5:
			{
				Func<PlayerUnit, bool> predicate5 = (PlayerUnit u) => u.IsAlive && u.IsBack;
				list = Enumerable.ToList<PlayerUnit>(Enumerable.Where<PlayerUnit>(battle.FindPlayerUnitsOnBattle, predicate5));
				break;
			}
			case 6:
			{
				// A fresh System.Random is made on each call, separate from the UnityEngine.Random
				// used for status rolls.
				System.Random random = new System.Random();
				Func<PlayerUnit, bool> predicate6 = (PlayerUnit u) => u.IsAlive;
				List<PlayerUnit> list2 = Enumerable.ToList<PlayerUnit>(Enumerable.Where<PlayerUnit>(battle.FindPlayerUnitsOnBattle, predicate6));
				int index = random.Next(list2.Count);
				list.Add(list2[index]);
				break;
			}
			}
			return list;
		}
		
		public void ExtraManagerAction()
		{
			enemy_unit_extra_manager.TickAction();
		}
		
		public void MutantManagerAction()
		{
			enemy_unit_mutant_manager.TickAction();
		}
		
		/// <summary>
		/// pos is set before StartBattle so the unit counts as active once its timers start. HP is
		/// refilled to max_hp, and the client is told about the pop last.
		/// </summary>
		public void ExtraPop(int pos)
		{
			this.pos = pos;
			real_hp = max_hp;
			StartBattle(battle.soloBattleClient.soloBattleServer.battleTimer);
			ApplyAtbAdjust(battle.soloBattleClient.soloBattleServer.battleTimer);
			BattleInfo.Unit info = battle.UnitInfo(battle_index, 2);
			battle.soloBattleClient.PopEnemyNotify(info);
		}
		
		/// <summary>
		/// Zeroes the info fetched for this unit's current index and stops the regen timer. It then
		/// swaps indexes so this instance takes new_unit's index, copies new_unit's MUTANT_ATTRS,
		/// and restarts regen with the copied values. If old_unit is given, old_unit then swaps
		/// indexes with new_unit as well.
		/// </summary>
		public void Mutate(EnemyUnit old_unit, EnemyUnit new_unit)
		{
			Utils.Log(string.Format("#mutate: from:{0}@{1} to:{2}@{3}", new object[]
			{
				name,
				battle_index,
				new_unit.name,
				new_unit.battle_index
			}), Utils.LogLevel.INFO, false);
			BattleInfo.Unit euInfo = battle.UnitInfo(battle_index, 2);
			euInfo.real_hp = 0;
			euInfo.until_next_turn = 0;
			euInfo.hate_unit_id = 0;
			euInfo.pos = -1;
			ClearHotTimer();
			SwapBattleIndex(new_unit);
			OverwriteMutantAttrsFrom(new_unit);
			AddHotOrDotBuff();
			ApplyAtbAdjust(battle.soloBattleClient.soloBattleServer.battleTimer);
			BattleInfo.Unit euInfoAfter = battle.UnitInfo(battle_index, 2);
			// After the swap, new_unit.battle_index holds this unit's previous index, so these
			// loops move every player auto target and unit target from the old index to this
			// unit's new one.
			foreach (Player current in battle.players)
			{
				if (current.auto_target_battle_index == new_unit.battle_index)
				{
					battle.SetPlayerAutoTarget(current, battle_index);
				}
			}
			foreach (PlayerUnit current2 in battle.player_units)
			{
				if (current2.target_battle_index == new_unit.battle_index)
				{
					current2.target_battle_index = battle_index;
				}
			}
			if (old_unit != null)
			{
				old_unit.SwapBattleIndex(new_unit);
			}
		}
		
		/// <summary>
		/// Exchanges battle_index values with other.
		/// </summary>
		private void SwapBattleIndex(EnemyUnit other)
		{
			int other_index = other.battle_index;
			other.battle_index = battle_index;
			battle_index = other_index;
		}
		
		private void OverwriteMutantAttrsFrom(EnemyUnit other)
		{
			Utils.CopyField(this, other, MUTANT_ATTRS);
		}
		
		public void AiAttack()
		{
			Attack attack = PickAttack();
			// A stance attack does not act this turn; it resolves later inside the stance timer.
			if (attack.stance_ai)
			{
				AddStanceTimer(attack);
			}
			else
			{
				List<PlayerUnit> list = PickTargets(attack);
				NormalAttack(list, attack);
				Action(battle.battleTimer);
				Func<PlayerUnit, Unit> toUnit = (PlayerUnit t) => t;
				BattleInfo.ActionInfo actionInfo = ActionUtil.Generate(this, ActionUtil.GenerateAction("attack", attack.name, 0, attack.kind_i, 0, false, 0, false, false), Enumerable.Select<PlayerUnit, Unit>(list, toUnit), "action");
				battle.soloBattleClient.ActionNotify(actionInfo, false);
			}
		}
		
		/// <summary>
		/// Returns true only when a sword counter deflects the whole attack. In that case only the
		/// action notify and the counter run, and no damage is dealt. Otherwise damage and effects
		/// are applied to each target, and false is returned.
		/// </summary>
		private bool NormalAttack(IEnumerable<PlayerUnit> targets, Attack attack)
		{
			// Ranges 1 and 6 are the single-target codes, so only the first target is checked.
			if (Enumerable.Contains<int>(new int[]
			{
				1,
				6
			}, attack.range))
			{
				PlayerUnit playerUnit = Enumerable.First<PlayerUnit>(targets);
				if (playerUnit.IsAlive && !playerUnit.stun_flag && playerUnit.sword_skill != null && playerUnit.IsSwordCounter)
				{
					Utils.Log(string.Format("SwordCounter {0} -> {1}", playerUnit.NameId, NameId), Utils.LogLevel.INFO, false);
					playerUnit.SetEffectInfo(attack.effect_name, 0, 0, attack.name, 0, false, true);
					BattleInfo.ActionInfo actionInfo = ActionUtil.Generate(this, ActionUtil.GenerateAction("attack", attack.name, 0, attack.kind_i, 0, false, 0, false, false), Enumerable.Repeat<Unit>(playerUnit, 1), "action");
					battle.soloBattleClient.ActionNotify(actionInfo, false);
					playerUnit.PassiveSwordCounter(this);
					return true;
				}
			}
			using (IEnumerator<PlayerUnit> enumerator = targets.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PlayerUnit current = enumerator.Current;
					int num;
					// "head" attacks split power evenly with integer division and skip DamageCalc,
					// so power 100 over 3 targets deals 33 each.
					if (attack.kind == "head")
					{
						num = attack.power / Enumerable.Count<PlayerUnit>(targets);
					}
					else
					{
						num = DamageCalc(attack, current);
					}
					// Adds 80% per weaken level: 50 damage at level 2 adds 50*80*2/100 = 80, for
					// 130 in total.
					if (current.weaken_flg)
					{
						Utils.Log(string.Format("衰弱加算ダメージ lv:{0}, ダメージ:{1}", current.weaken_level, num * 80 * current.weaken_level / 100), Utils.LogLevel.INFO, false);
						num += num * 80 * current.weaken_level / 100;
					}
					if (num <= 0)
					{
						num = 1;
					}
					current.ClearHpMpValue();
					current.HpModify(Enumerable.Repeat<int>(-num, 1), this);
					// The negative damage lowers this target's hate toward its floor.
					HateModify(current, -num);
					current.SetEffectInfo(attack.effect_name, 2, 0, attack.name, 0, false, false);
					// Status rolls apply only to living targets that are not IsProtect. Each ratio
					// is per mille against an integer Range(0, 1000), which yields 0 to 999, so a
					// ratio of 250 hits 25% of the time and 1000 always hits.
					if (current.IsAlive && !current.IsProtect)
					{
						if (attack.poison_ratio > 0 && attack.poison_damage > 0 && attack.poison_ratio > UnityEngine.Random.Range(0, 1000))
						{
							current.AddDotTimer(attack.poison_damage, attack.poison_duration_sec, attack.poison_dot_per_sec, null);
							Utils.Log(string.Format("  毒(s:{0}) -> #{1}", attack.poison_duration_sec, current.NameId), Utils.LogLevel.INFO, false);
						}
						if (attack.stun_ratio > 0 && attack.stun_duration_sec > 0 && attack.stun_ratio > UnityEngine.Random.Range(0, 1000))
						{
							current.AddStunTimer(attack.stun_duration_sec);
							Utils.Log(string.Format("  スタン(s:{0}) -> #{1}", attack.stun_duration_sec, current.NameId), Utils.LogLevel.INFO, false);
						}
						if (attack.stink_ratio > 0 && attack.stink_duration_sec > 0 && attack.stink_ratio > UnityEngine.Random.Range(0, 1000))
						{
							current.AddStinkTimer(attack.stink_duration_sec);
							Utils.Log(string.Format("  悪臭(s:{0}) -> #{1}", attack.stink_duration_sec, current.NameId), Utils.LogLevel.INFO, false);
						}
						if (attack.silence_ratio > 0 && attack.silence_duration_sec > 0 && attack.silence_ratio > UnityEngine.Random.Range(0, 1000))
						{
							current.AddSilenceTimer(attack.silence_duration_sec);
							Utils.Log(string.Format("  沈黙(s:{0}) -> #{1}", attack.silence_duration_sec, current.NameId), Utils.LogLevel.INFO, false);
						}
						if (attack.weaken_ratio > 0 && attack.weaken_duration_sec > 0 && attack.weaken_ratio > UnityEngine.Random.Range(0, 1000))
						{
							current.AddWeakenTimer(attack.weaken_duration_sec);
							Utils.Log(string.Format("  衰退(s:{0}) -> #{1}", attack.weaken_duration_sec, current.NameId), Utils.LogLevel.INFO, false);
						}
					}
					// Bind has no roll and applies whatever the target's alive or protect state,
					// whenever both values are positive.
					if (attack.bind_ratio > 0 && attack.bind_duration_sec > 0)
					{
						current.AddBindBuffTimer(attack.bind_duration_sec);
						Utils.Log(string.Format("  バインド(s:{0}) -> #{1}", attack.bind_duration_sec, current.NameId), Utils.LogLevel.INFO, false);
					}
					if (attack.kind_i != 0)
					{
						current.CalcDefenseExp(attack.kind_i);
					}
				}
			}
			// Counters come after damage and only for single-target ranges. An active counter_flg
			// takes precedence over the passive IsCounter roll.
			if (Enumerable.Contains<int>(new int[]
			{
				1,
				6
			}, attack.range))
			{
                Utils.Log("COUNETR Chance!", Utils.LogLevel.INFO, false);
				PlayerUnit playerUnit2 = Enumerable.First<PlayerUnit>(targets);
				if (playerUnit2.IsAlive && !playerUnit2.stun_flag)
				{
                    Utils.Log("COUNETR Chance2!", Utils.LogLevel.INFO, false);
					if (playerUnit2.counter_flg)
					{
						Utils.Log(string.Format("COUNETR(Active) {0} -> {1}", playerUnit2.NameId, NameId), Utils.LogLevel.INFO, false);
						playerUnit2.CounterAttack(this);
					}
					else if (playerUnit2.IsCounter)
					{
						Utils.Log(string.Format("COUNETR(Ratio) {0} -> {1}", playerUnit2.NameId, NameId), Utils.LogLevel.INFO, false);
						playerUnit2.CounterAttackPassive(this);
					}
				}
			}
			return false;
		}
		
		public override BattleInfo.Unit Info(bool show_ability_info = false, bool show_effect_info = false, bool show_buffs = true)
		{
			BattleInfo.Unit unit = base.Info(show_ability_info, show_effect_info, show_buffs);
			unit.pos = pos;
			HighestHateUnit highestHateUnit = FindHighestHateUnit();
			// Hate at or below 1.0 is the front-row baseline, so no hate target is reported for
			// it.
			if (highestHateUnit == null || highestHateUnit.target == null || highestHateUnit.high_hate_val <= 1.0)
			{
				unit.hate_unit_id = 0;
			}
			else
			{
				unit.hate_unit_id = highestHateUnit.target.id;
			}
			return unit;
		}
		
		/// <summary>
		/// For "head" attacks the targets are locked at prepare time and sent in the prepare
		/// notify. Other attacks send an empty target list and pick their targets when the timer
		/// fires.
		/// </summary>
		private void AddStanceTimer(Attack attack)
		{
			Utils.Log("構え技: 構え・・・" + attack.stance_prepare_name, Utils.LogLevel.INFO, false);
			// Clearing first keeps at most one pending stance attack.
			ClearStanceTimer();
			stance_mode_flg = true;
			stance_stunable = attack.stance_stunable;
			List<PlayerUnit> tmp_targets = (!(attack.kind == "head")) ? new List<PlayerUnit>() : PickTargets(attack);
			stance_timer = Utils.OneShotTimer(attack.stance_sec, delegate
			{
				Utils.Log("構え技: 発動・・・" + attack.name, Utils.LogLevel.INFO, false);
				ClearStanceTimer();

				List<PlayerUnit> list;
				// Locked targets that are now waiting are dropped. Action and the notify still run
				// even when no target remains.
				if (!Enumerable.Any<PlayerUnit>(tmp_targets))
				{
					list = PickTargets(attack);
				}
				else
				{
					Func<PlayerUnit, bool> predicate = (PlayerUnit pu) => !pu.IsWaiting;
					list = Enumerable.ToList<PlayerUnit>(Enumerable.Where<PlayerUnit>(tmp_targets, predicate));
				}
				if (Enumerable.Any<PlayerUnit>(list))
				{
					NormalAttack(list, attack);
				}
				Action(battle.battleTimer);
				Func<PlayerUnit, Unit> toUnit = (PlayerUnit t) => t;
				BattleInfo.ActionInfo actionInfo = ActionUtil.Generate(this, ActionUtil.GenerateAction("attack", attack.name, 0, attack.kind_i, 0, false, 0, false, true), Enumerable.Select<PlayerUnit, Unit>(list, toUnit), "action");
				battle.soloBattleClient.ActionNotify(actionInfo, false);
			});
			BattleInfo.StancePrepareInfo prepareInfo = ActionUtil.GenerateStancePrepare(this, attack.stance_prepare_name, Enumerable.Select<PlayerUnit, int>(tmp_targets, (PlayerUnit t) => t.battle_index));
			battle.soloBattleClient.StancePrepareNotify(prepareInfo);
		}
		
		/// <summary>
		/// Cancels a pending stance attack so it never fires. ClearAllTimers also calls this.
		/// </summary>
		public void ClearStanceTimer()
		{
			if (stance_timer != null)
			{
				stance_timer.Cancel();
				stance_timer = null;
				Utils.Log("ClearStanceTimer", Utils.LogLevel.INFO, false);
			}
			stance_mode_flg = false;
		}
		
		private int DamageCalc(Attack attack, PlayerUnit target)
		{
			string kind = attack.kind;
			double num = (double)attack.power;
			num += (double)attack.power * (OffenseBonus(kind) / 100.0);
			int num2 = target.DefensePower(kind);
			int num3 = target.Resistance(kind);
			int num4 = DamageFormula(num, num2, num3);
			if (target.line == 1)
			{
				num4 = (int)((double)num4 * 0.8);
			}
			return num4;
		}
		
		private bool IsHpUnder50
		{
			get
			{
				return (double)real_hp < (double)max_hp * 0.5;
			}
		}
		
		private bool IsHpUnder25
		{
			get
			{
				return (double)real_hp < (double)max_hp * 0.25;
			}
		}
		
		/// <summary>
		/// Uses the under-25% table when HP is below 25% and that table is non-empty. Otherwise it
		/// uses the under-50% table when HP is below 50% and that table is non-empty. Otherwise it
		/// uses ais. At 20% HP with an empty ai_u25s, ai_u50s is used.
		/// </summary>
		private Attack PickAttack()
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			if (IsHpUnder25)
			{
				dictionary = ai_u25s;
			}
			if (IsHpUnder50 && Enumerable.Count<KeyValuePair<string, int>>(dictionary) == 0)
			{
				dictionary = ai_u50s;
			}
			if (Enumerable.Count<KeyValuePair<string, int>>(dictionary) == 0)
			{
				dictionary = ais;
			}
			int num = PickAttackNumber(dictionary);
			Utils.Log(string.Format("name:{0} num:{1}", name, num), Utils.LogLevel.INFO, false);
			return attacks[num];
		}
		
		private int PickAttackNumber(Dictionary<string, int> candidates_ai)
		{
			// A single candidate is parsed directly, with no random pick.
			if (Enumerable.Count<KeyValuePair<string, int>>(candidates_ai) == 1)
			{
				return int.Parse(Enumerable.First<KeyValuePair<string, int>>(candidates_ai).Key);
			}
			return Utils.RandomPick(candidates_ai);
		}
		
		/// <summary>
		/// Pairs a player unit with the hate value that selected it.
		/// </summary>
		public class HighestHateUnit
		{
			public PlayerUnit target
			{
				get;
				set;
			}
			
			public double high_hate_val
			{
				get;
				set;
			}
		}
	}
}
