using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalriren.Util;
using Jalriren.VO;

namespace Jalriren.Battle.Solo
{
	/// <summary>
	/// A fighter of the in-client solo battle (PlayerUnit or EnemyUnit). It holds the stats copied
	/// from the unit masters, the ATB clock (times are seconds of SoloBattleServer.battleTimer),
	/// the damage rules and every buff and debuff timer. Buff kinds are the ability kinds of
	/// ActiveAbilityDef, as the client's buff icons and status checks read them.
	/// </summary>
	public abstract class Unit
	{
		/// <summary>The eight attributes, in the order of the saved experience lists.</summary>
		public static readonly int[] ATTRIBUTES = { 1, 2, 3, 10, 11, 12, 20, 21 };

		public SoloBattleServer battle;

		// Fields filled by Utils.CopyField from UnitVO / Enemy (names must stay as they are).
		public int id;
		public string name;
		public int battle_index;
		public List<BattleEffectVO> battle_effects;
		public int real_hp;
		public int max_hp;
		public int real_mp;
		public int max_mp;
		public int sp;
		public int sp_limit;
		public string weapon_attr;
		public int total_strength;
		public int total_dexterity;
		public int total_intellect;
		public int total_agility;
		public int total_mind;
		public int total_hp_recovery;
		public int total_mp_recovery;
		public int total_atb_adjust_ratio;
		public int total_hate_inc_ratio;
		public int total_hate_dec_ratio;
		public int total_critical_ratio;
		public int total_double_ratio;
		public int total_counter_ratio;
		public int total_sword_counter_ratio;
		public int total_spear_critical_ratio;
		public int total_spear_critical_efficiency_ratio;
		public int total_axe_critical_ratio;
		public int total_axe_critical_efficiency_ratio;
		public int total_offense_attr1, total_offense_attr2, total_offense_attr3, total_offense_attr10, total_offense_attr11, total_offense_attr12, total_offense_attr20, total_offense_attr21;
		public int total_defense_attr1, total_defense_attr2, total_defense_attr3, total_defense_attr10, total_defense_attr11, total_defense_attr12, total_defense_attr20, total_defense_attr21;
		public int total_resistance_attr1, total_resistance_attr2, total_resistance_attr3, total_resistance_attr10, total_resistance_attr11, total_resistance_attr12, total_resistance_attr20, total_resistance_attr21;
		public int total_mp_reduction_attr1, total_mp_reduction_attr2, total_mp_reduction_attr3, total_mp_reduction_attr10, total_mp_reduction_attr11, total_mp_reduction_attr12, total_mp_reduction_attr20, total_mp_reduction_attr21;
		public bool extra;
		public bool mutant_origin;
		public bool mutant;

		public bool player_unit_flg;
		/// <summary>Row: 0 front, 1 back. Nothing in the solo party sets it, so every unit stands in front.</summary>
		public int line;
		public int org_max_hp;
		public double hate_ratio = 1.0;

		// ATB: action_per_sec is the wait between two actions in seconds (shorter is faster).
		public double base_action_per_sec;
		public double action_per_sec;
		public double last_action_at;
		public double next_action_at;
		/// <summary>Extra wait before the first action, in msec; it is part of the ATB total until then.</summary>
		public int init_delay_msec;

		// States set by the buff timers.
		public bool stun_flag;
		public bool silence_flg;
		public bool berserker_flg;
		public bool counter_flg;
		public ActiveAbility counter_ability;
		public bool revive_flg;
		public int revive_hp;
		public ActiveAbility revive_ability;
		public bool anti_hot_flag;
		public int anti_hot_ratio;
		public bool physic_drain_flag;
		public double physic_drain_ratio;
		public int physic_drain_upper_limit;
		public bool weaken_flg;
		public int weaken_level;
		public int critical_up_ratio;
		public int skin_hp;

		public GameTimer hot_timer;
		public GameTimer hot_finish_timer;
		public GameTimer mp_hot_timer;
		public GameTimer mp_hot_finish_timer;
		public GameTimer dot_timer;
		GameTimer dot_finish_timer;

		/// <summary>Running buff timers, keyed by ability kind and attribute (one icon each).</summary>
		readonly Dictionary<KeyValuePair<int, int>, BuffState> buffs = new Dictionary<KeyValuePair<int, int>, BuffState>();
		readonly Dictionary<int, int> offense_bonus = new Dictionary<int, int>();
		readonly Dictionary<int, int> resistance_bonus = new Dictionary<int, int>();
		bool speed_down;

		// Values of the current hit (ClearHpMpValue) and the effects shown with the next report.
		readonly List<int> hp_values = new List<int>();
		readonly List<int> mp_values = new List<int>();
		readonly List<BattleInfo.Effect> effect_infos = new List<BattleInfo.Effect>();
		double effect_infos_at = -1;

		class BuffState
		{
			public int kind;
			public int attr;
			public bool buff;
			public int level;
			public GameTimer timer;
		}

		protected Unit(SoloBattleServer server)
		{
			battle = server;
			battle_effects = new List<BattleEffectVO>();
		}

		public abstract int party_index { get; }

		/// <summary>Enemies act with message id 0; a player unit carries the id of its command.</summary>
		public virtual int battle_message_id { get { return 0; } set { } }

		public string NameId { get { return string.Format("{0}({1})", name, battle_index); } }

		public bool IsAlive { get { return real_hp > 0; } }
		public bool IsDead { get { return !IsAlive; } }
		public bool IsBack { get { return line == 1; } }
		public bool IsExtra { get { return extra; } }
		public bool IsProtect { get { return buffs.ContainsKey(Key(ActiveAbilityDef.ABILITY_KIND_PROTECT, 1)); } }

		/// <summary>Weapon attribute as a number: "attr10" gives 10.</summary>
		public int WeaponAttrNum { get { return AttrNum(weapon_attr); } }

		// Passive rolls, per mille (0 never, 1000 always).
		public bool IsCounter { get { return total_counter_ratio > UnityEngine.Random.Range(0, 1000); } }
		public bool IsSwordCounter { get { return total_sword_counter_ratio > UnityEngine.Random.Range(0, 1000); } }
		public bool IsSpearCritical { get { return total_spear_critical_ratio > UnityEngine.Random.Range(0, 1000); } }
		public bool IsAxeCritical { get { return total_axe_critical_ratio > UnityEngine.Random.Range(0, 1000); } }

		public bool SpeedDownBuff() { return speed_down; }
		public bool OffenseDownBuff() { return offense_bonus.Values.Any(v => v < 0); }

		#region ATB
		/// <summary>
		/// The clock starts at time: the first action comes one wait later, with no initial delay
		/// yet (SoloBattleServer adds the staggering and the group delay).
		/// </summary>
		public virtual void StartBattle(double time)
		{
			last_action_at = time;
			init_delay_msec = 0;
			next_action_at = time + action_per_sec;
		}

		/// <summary>The unit has acted at time: the next action comes one wait later.</summary>
		public void Action(double time)
		{
			last_action_at = time;
			init_delay_msec = 0;
			next_action_at = time + action_per_sec;
		}

		public bool IsActionEnable(double time)
		{
			return IsAlive && time >= next_action_at;
		}

		public int UntilNextTurnMsec(double time)
		{
			return Math.Max(0, (int)((next_action_at - time) * 1000));
		}

		/// <summary>Length of the whole ATB bar: the wait plus the initial delay, in msec.</summary>
		public int AtbTotalMsec()
		{
			return (int)(action_per_sec * 1000) + init_delay_msec;
		}

		/// <summary>
		/// Re-times the current wait from the last action with the present speed, shortened by the
		/// ATB adjust ratio (per mille). For example, a 6 sec bar with ratio 100 fills in 5.4 sec.
		/// </summary>
		public void ApplyAtbAdjust(double time)
		{
			var total_sec = AtbTotalMsec() / 1000.0;
			next_action_at = last_action_at + total_sec * (1 - total_atb_adjust_ratio / 1000.0);
			Utils.Log(string.Format("ApplyAtbAdjust {0} time:{1} next:{2} ratio:{3}", NameId, time, next_action_at, total_atb_adjust_ratio), Utils.LogLevel.INFO);
		}
		#endregion

		#region HP / MP
		/// <summary>
		/// Applies each value in turn: damage is first taken by the skin, HP stays within 0 and
		/// max_hp. The values are kept for the effect of this hit. Returns the HP actually changed.
		/// </summary>
		public virtual int HpModify(IEnumerable<int> values, Unit from_unit = null)
		{
			int before = real_hp;
			foreach (int value in values)
			{
				hp_values.Add(value);
				int v = value;
				if (v < 0 && skin_hp > 0)
				{
					int absorbed = Math.Min(skin_hp, -v);
					skin_hp -= absorbed;
					v += absorbed;
					if (skin_hp == 0) NotifyBuff(ActiveAbilityDef.ABILITY_KIND_SKIN, false, true);
				}
				real_hp = Math.Max(0, Math.Min(max_hp, real_hp + v));
			}
			return real_hp - before;
		}

		public void MpModify(IEnumerable<int> values)
		{
			foreach (int value in values)
			{
				mp_values.Add(value);
				real_mp = Math.Max(0, Math.Min(max_mp, real_mp + value));
			}
		}

		public void ClearHpMpValue()
		{
			hp_values.Clear();
			mp_values.Clear();
		}

		/// <summary>
		/// Records what this unit shows for the action being built: the effect, the HP and MP
		/// values since ClearHpMpValue and their types (1 gain, 2 loss). Effects left from an
		/// earlier tick of the battle clock are dropped first.
		/// </summary>
		public void SetEffectInfo(string effect_name, int hp_type, int mp_type, string ability_name, int ability_kind = 0, bool critical = false, bool miss = false)
		{
			if (effect_infos_at != battle.battleTimer) effect_infos.Clear();
			effect_infos_at = battle.battleTimer;
			var effect = new BattleInfo.Effect();
			effect.effect_name = effect_name;
			effect.hp_value = hp_values.ToList();
			effect.mp_value = mp_values.ToList();
			effect.hp_type = hp_type;
			effect.mp_type = mp_type;
			effect.name = ability_name;
			effect.ability_kind = ability_kind;
			effect.critical = critical;
			effect.miss = miss;
			effect_infos.Add(effect);
		}
		#endregion

		#region damage
		/// <summary>
		/// Defense takes off half its value and the resistance (percent, at most 100) cuts the rest;
		/// never negative. For example, offense 300, defense 100 and resistance 20 give
		/// (300 - 50) * 0.8 = 200.
		/// </summary>
		public int DamageFormula(double offense, int defense, int resistance)
		{
			double damage = (offense - defense / 2.0) * (100 - Math.Min(resistance, 100)) / 100.0;
			return Math.Max(0, (int)damage);
		}

		/// <summary>
		/// The first attribute's offense is scaled by ratio; the second pair (bonus2 and bonus3
		/// attributes) adds its own part with the same resistance. For example, 200 at ratio 1.5
		/// against defense 100 and resistance 0 gives 250, and a second pair 100/40 adds 80.
		/// </summary>
		public int AbilityDamageFormula(int offense1, int defense1, int resistance, double ratio, int offense2, int defense2)
		{
			int damage = DamageFormula(offense1 * ratio, defense1, resistance);
			if (offense2 > 0) damage += DamageFormula(offense2, defense2, resistance);
			return damage;
		}

		public int OffensePower(int attr) { return AttrField("total_offense_attr", attr); }
		public int OffensePower(string attr) { return OffensePower(AttrNum(attr)); }

		public int DefensePower(string attr) { return AttrField("total_defense_attr", AttrNum(attr)); }

		/// <summary>Resistance of the unit plus the running resistance buffs for the attribute.</summary>
		public int Resistance(string attr)
		{
			int num = AttrNum(attr);
			return AttrField("total_resistance_attr", num) + Bonus(resistance_bonus, num);
		}

		/// <summary>Percent added to the offense of the attribute by offense buffs and berserk.</summary>
		public int OffenseBonus(int attr) { return Bonus(offense_bonus, attr); }
		public int OffenseBonus(string attr) { return OffenseBonus(AttrNum(attr)); }

		static int Bonus(Dictionary<int, int> bonus, int attr)
		{
			int v;
			return bonus.TryGetValue(attr, out v) ? v : 0;
		}

		/// <summary>"attr3" gives 3; anything else (such as the enemy attack kind "head") gives -1.</summary>
		static int AttrNum(string attr)
		{
			int num;
			if (attr != null && attr.StartsWith("attr") && int.TryParse(attr.Substring(4), out num)) return num;
			return -1;
		}

		int AttrField(string prefix, int attr)
		{
			FieldInfo field = typeof(Unit).GetField(prefix + attr);
			return field == null ? 0 : (int)field.GetValue(this);
		}
		#endregion

		#region hot / dot
		/// <summary>A regeneration tick heals a living unit, reduced by an anti-regeneration debuff.</summary>
		public void HotProc(int effect_value)
		{
			if (IsDead) return;
			int value = effect_value;
			if (anti_hot_flag) value = value * Math.Max(0, 100 - anti_hot_ratio) / 100;
			ClearHpMpValue();
			HpModify(Enumerable.Repeat(value, 1), this);
			battle.soloBattleClient.HotNotify(ActionUtil.GenerateHotDot(this, value));
		}

		public void MpHotProc(int effect_value)
		{
			if (IsDead) return;
			ClearHpMpValue();
			MpModify(Enumerable.Repeat(effect_value, 1));
			battle.soloBattleClient.MpHotNotify(ActionUtil.GenerateHotDot(this, effect_value));
		}

		/// <summary>A poison tick; damage from a player unit counts as that unit's damage (hate).</summary>
		public void DotProc(int effect_value, PlayerUnit from_unit)
		{
			if (IsDead) return;
			ClearHpMpValue();
			HpModify(Enumerable.Repeat(-effect_value, 1), from_unit);
			battle.soloBattleClient.DotNotify(ActionUtil.GenerateHotDot(this, effect_value));
		}

		public void ClearHotTimer()
		{
			if (hot_timer == null) return;
			Cancel(ref hot_timer);
			Cancel(ref hot_finish_timer);
			NotifyBuff(ActiveAbilityDef.ABILITY_KIND_REGEN, false, true);
		}

		public void ClearMpHotTimer()
		{
			if (mp_hot_timer == null) return;
			Cancel(ref mp_hot_timer);
			Cancel(ref mp_hot_finish_timer);
			NotifyBuff(ActiveAbilityDef.ABILITY_KIND_REFRESH, false, true);
		}

		/// <summary>Poison: value damage every per_sec seconds for duration_sec; a new poison replaces the old one.</summary>
		public void AddDotTimer(int effect_value, int duration_sec, int per_sec, PlayerUnit from_unit)
		{
			ClearDotTimer();
			NotifyBuff(ActiveAbilityDef.ABILITY_KIND_POISON, true, false);
			dot_timer = Utils.PeriodicTimer(per_sec, () => DotProc(effect_value, from_unit));
			dot_finish_timer = Utils.OneShotTimer(duration_sec, ClearDotTimer);
		}

		public void ClearDotTimer()
		{
			if (dot_timer == null) return;
			Cancel(ref dot_timer);
			Cancel(ref dot_finish_timer);
			NotifyBuff(ActiveAbilityDef.ABILITY_KIND_POISON, false, false);
		}
		#endregion

		#region buff timers
		/// <summary>
		/// Sets the wait to speed for duration_sec, then back to the base speed; the running wait is
		/// re-timed both times. speed_change_flg is true for a haste (buff), false for a slow.
		/// </summary>
		public void AddHasteBuffTimer(double speed, int duration_sec, bool speed_change_flg)
		{
			SetSpeed(speed, !speed_change_flg);
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_HASTE, 1, speed_change_flg, duration_sec, () => SetSpeed(base_action_per_sec, false));
		}

		void SetSpeed(double speed, bool down)
		{
			action_per_sec = speed;
			speed_down = down;
			next_action_at = last_action_at + AtbTotalMsec() / 1000.0;
		}

		public void AddCounterBuffTimer(ActiveAbility ability)
		{
			counter_flg = true;
			counter_ability = ability;
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_COUNTER, 1, true, ability.duration_sec, () => { counter_flg = false; counter_ability = null; });
		}

		/// <summary>Adds bonus (percent, negative lowers) to the resistance of each attribute.</summary>
		public void AddResistanceBuffTimer(List<int> attrs, int bonus, int duration_sec)
		{
			foreach (int attr in attrs)
			{
				int a = attr;
				resistance_bonus[a] = bonus;
				AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_TOLERANCE, a, bonus > 0, duration_sec, () => resistance_bonus.Remove(a));
			}
		}

		/// <summary>Adds bonus (percent, negative lowers) to the offense of each attribute.</summary>
		public void AddOffenseBuffTimer(List<int> attrs, int bonus, int duration_sec)
		{
			foreach (int attr in attrs)
			{
				int a = attr;
				offense_bonus[a] = bonus;
				AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_OFFENSE, a, bonus > 0, duration_sec, () => offense_bonus.Remove(a));
			}
		}

		/// <summary>Berserk: the unit only attacks automatically, with bonus percent offense on the attributes.</summary>
		public void AddBerserkerTimer(List<int> attrs, int bonus, int duration_sec)
		{
			berserker_flg = true;
			foreach (int attr in attrs) offense_bonus[attr] = bonus;
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_BERSERKER, 1, true, duration_sec, () => {
				berserker_flg = false;
				foreach (int attr in attrs) offense_bonus.Remove(attr);
			});
		}

		public void AddStunTimer(int duration_sec)
		{
			stun_flag = true;
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_STUN, 1, false, duration_sec, () => stun_flag = false);
		}

		public void AddStinkTimer(int duration_sec)
		{
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_STINK, 1, false, duration_sec, null);
		}

		public void ClearStinkTimer()
		{
			ClearBuffTimer(ActiveAbilityDef.ABILITY_KIND_STINK, 1);
		}

		public void AddSilenceTimer(int duration_sec)
		{
			silence_flg = true;
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_SILENCE, 1, false, duration_sec, () => silence_flg = false);
		}

		/// <summary>Each weaken raises the level by one (+80% damage taken per level) and restarts the timer.</summary>
		public void AddWeakenTimer(int duration_sec)
		{
			weaken_flg = true;
			weaken_level++;
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_WEAKEN, 1, false, duration_sec, () => { weaken_flg = false; weaken_level = 0; }, weaken_level);
		}

		public void AddBindBuffTimer(int duration_sec)
		{
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_BIND, 1, false, duration_sec, null);
		}

		/// <summary>The skin takes damage until value is used up; a new skin replaces the old one.</summary>
		public void SkinFix(int value)
		{
			skin_hp = value;
		}

		/// <summary>While the buff runs, the unit comes back with hp once it falls (PlayerUnit.ReviveAction).</summary>
		public void AddReviveBuffTimer(ActiveAbility ability, int hp)
		{
			revive_flg = true;
			revive_hp = hp;
			revive_ability = ability;
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_REVIVE, 1, true, ability.duration_sec, () => revive_flg = false);
		}

		public void ClearReviveBuffTimer()
		{
			revive_flg = false;
			ClearBuffTimer(ActiveAbilityDef.ABILITY_KIND_REVIVE, 1);
		}

		/// <summary>Regeneration of the unit is cut by ratio percent while the debuff runs.</summary>
		public void AddAntiHotTimer(int duration_sec, int ratio)
		{
			anti_hot_flag = true;
			anti_hot_ratio = ratio;
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_ANTI_REGENE, 1, false, duration_sec, () => anti_hot_flag = false);
		}

		/// <summary>Physical damage dealt heals ratio percent of it, at most upper_limit when that is positive.</summary>
		public void AddPhysicDrainBuffTimer(int ratio, int duration_sec, int upper_limit)
		{
			physic_drain_flag = true;
			physic_drain_ratio = ratio / 100.0;
			physic_drain_upper_limit = upper_limit;
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_BLOODBUS, 1, true, duration_sec, () => physic_drain_flag = false);
		}

		/// <summary>A protected unit gets none of the status effects of enemy attacks.</summary>
		public void AddProtectionBuffTimer(int duration_sec)
		{
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_PROTECT, 1, true, duration_sec, null);
		}

		public void AddCriticalUpBuffTimer(int duration_sec, int ratio)
		{
			critical_up_ratio = ratio;
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_CRITICAL_UP, 1, true, duration_sec, () => critical_up_ratio = 0);
		}

		/// <summary>
		/// Raises max HP (and HP) by value for duration_sec; afterwards max HP is back to the start
		/// value and HP is kept within it.
		/// </summary>
		public void AddHpBurstBuffTimer(int duration_sec, int value, ActiveAbility ability)
		{
			max_hp = org_max_hp + value;
			if (IsAlive) real_hp = Math.Min(max_hp, real_hp + value);
			battle.soloBattleClient.HpBurstNotify(ActionUtil.GenerateHpBurst(this, value, ability.name));
			AddBuffTimer(ActiveAbilityDef.ABILITY_KIND_HP_BURST, 1, true, duration_sec, () => {
				max_hp = org_max_hp;
				real_hp = Math.Min(real_hp, max_hp);
			});
		}

		/// <summary>Stops every timer of the unit without notices (end of the battle).</summary>
		public virtual void ClearAllTimers()
		{
			Cancel(ref hot_timer);
			Cancel(ref hot_finish_timer);
			Cancel(ref mp_hot_timer);
			Cancel(ref mp_hot_finish_timer);
			Cancel(ref dot_timer);
			Cancel(ref dot_finish_timer);
			foreach (var state in buffs.Values.ToList())
			{
				if (state.kind == ActiveAbilityDef.ABILITY_KIND_REVIVE) continue;
				state.timer.Cancel();
				buffs.Remove(Key(state.kind, state.attr));
			}
		}

		/// <summary>
		/// Starts (or restarts) the timer of one buff icon and notifies its start; when it runs out,
		/// onEnd runs and the end is notified.
		/// </summary>
		void AddBuffTimer(int kind, int attr, bool is_buff, int duration_sec, System.Action onEnd, int level = -1)
		{
			var key = Key(kind, attr);
			BuffState old;
			if (buffs.TryGetValue(key, out old)) old.timer.Cancel();
			var state = new BuffState { kind = kind, attr = attr, buff = is_buff, level = level };
			buffs[key] = state;
			state.timer = Utils.OneShotTimer(duration_sec, () => {
				buffs.Remove(key);
				if (onEnd != null) onEnd();
				NotifyBuff(kind, false, is_buff, attr, level);
			});
			NotifyBuff(kind, true, is_buff, attr, level);
		}

		void ClearBuffTimer(int kind, int attr)
		{
			BuffState state;
			if (!buffs.TryGetValue(Key(kind, attr), out state)) return;
			state.timer.Cancel();
			buffs.Remove(Key(kind, attr));
			NotifyBuff(kind, false, state.buff, attr, state.level);
		}

		void NotifyBuff(int kind, bool start, bool is_buff, int attr = 1, int level = -1)
		{
			battle.soloBattleClient.BuffNotify(ActionUtil.GenerateBuffStartEnd(this, kind, start, is_buff, attr, level));
		}

		static KeyValuePair<int, int> Key(int kind, int attr) { return new KeyValuePair<int, int>(kind, attr); }

		static void Cancel(ref GameTimer timer)
		{
			if (timer == null) return;
			timer.Cancel();
			timer = null;
		}
		#endregion

		public virtual void ResetCommand() { }

		/// <summary>
		/// The unit as the client sees it. With show_effect_info the effects recorded in this tick
		/// are handed over (once); with show_buffs the running buffs are listed.
		/// </summary>
		public virtual BattleInfo.Unit Info(bool show_ability_info = false, bool show_effect_info = false, bool show_buffs = true)
		{
			var time = battle.battleTimer;
			var info = new BattleInfo.Unit();
			info.unit_type = player_unit_flg ? (int)SoloBattleServer.GROUP.player : (int)SoloBattleServer.GROUP.enemy;
			info.id = id;
			info.battle_index = battle_index;
			info.party_index = party_index;
			info.until_next_turn = UntilNextTurnMsec(time);
			info.atb_total_msec = AtbTotalMsec();
			info.real_hp = real_hp;
			info.real_mp = real_mp;
			info.max_hp = max_hp;
			info.max_mp = max_mp;
			info.sp = sp;
			if (show_effect_info)
			{
				info.effect_infos = effect_infos_at == time ? effect_infos.ToList() : new List<BattleInfo.Effect>();
				effect_infos.Clear();
			}
			if (show_buffs)
			{
				info.buffs = buffs.Values.Select(b => ActiveBuff(b.kind, b.attr, b.buff, b.level)).ToList();
				if (hot_timer != null) info.buffs.Add(ActiveBuff(ActiveAbilityDef.ABILITY_KIND_REGEN, 1, true, -1));
				if (mp_hot_timer != null) info.buffs.Add(ActiveBuff(ActiveAbilityDef.ABILITY_KIND_REFRESH, 1, true, -1));
				if (dot_timer != null) info.buffs.Add(ActiveBuff(ActiveAbilityDef.ABILITY_KIND_POISON, 1, false, -1));
				if (skin_hp > 0) info.buffs.Add(ActiveBuff(ActiveAbilityDef.ABILITY_KIND_SKIN, 1, true, -1));
			}
			return info;
		}

		static BattleInfo.Buff ActiveBuff(int kind, int attr, bool is_buff, int level)
		{
			var buff = new BattleInfo.Buff();
			buff.ability_kind = kind;
			buff.start = true;
			buff.buff = is_buff;
			buff.attr = attr;
			buff.level = level;
			return buff;
		}

		public string DebugStr
		{
			get
			{
				return string.Format("{0} hp:{1}/{2} mp:{3}/{4} sp:{5} last:{6} next:{7} wait:{8} buffs:[{9}]", NameId, real_hp, max_hp, real_mp, max_mp, sp,
					last_action_at, next_action_at, action_per_sec, string.Join(",", buffs.Keys.Select(k => k.Key + ":" + k.Value).ToArray()));
			}
		}
	}
}
