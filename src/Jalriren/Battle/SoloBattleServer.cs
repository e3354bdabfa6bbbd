/*
 * Runs a single-player battle inside a Unity component. Init builds the enemy units from the
 * current enemy group and the player's party from field party data and saved unit data, then seeds
 * hate and auto targets. StartBattle spaces out the first action times and switches mode to
 * in_battle. After that, each frame Update advances _battleTimer and BattleTick lets enemies, then
 * player units, act when their time comes, until IsConclude fixes battle_result; the result goes
 * to soloBattleClient, a win is written to SaveData, and the following frame stops the loop.
 * Client commands only set fields on units that BattleTick reads later, and the sync methods build
 * snapshots of both sides.
 */
using System;
using System.Linq;
using System.Collections.Generic; 
using UnityEngine;
using Jalriren.Util;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Battle;
using Jalriren.Battle.Solo;

namespace Jalriren.Battle
{
        public class SoloBattleServer : MonoBehaviour
        {
                /// <summary>
                /// Stored as an int in battle_result; PublishBattleResult switches on the raw
                /// values 1 and 2 and treats any other value as an unknown result.
                /// </summary>
                public enum RESULT : int
                {
                        player_won = 1,
                        player_lost = 2,
                        error = -1
                }

                /// <summary>
                /// Init and StartBattle set prepare, StartBattle then sets active once action times
                /// are ready, and FinalizeBattle sets finish.
                /// </summary>
                public enum STATUS : int
                {
                        prepare = 1,
                        active = 2,
                        finish = 3,
                        error = -1,
                        not_found = -2
                }

                public enum KIND : int
                {
                        normal = 1,
                        boss = 2
                }

                public enum GROUP : int
                {
                        player = 1,
                        enemy = 2,
                        wait = 3
                }

                /// <summary>
                /// BattleLoop dispatches on this each frame: before_start idles, in_battle ticks,
                /// finalizing finalizes, and the remaining values only log an error.
                /// </summary>
                public enum MODE : int
                {
                        error = -1,
                        before_start = 0,
                        in_battle = 1,
                        in_lot = 2,
                        finalizing = 3,
                        finished = 10
                }

		/// <summary>
		/// Receives every notification and response sent from this class, so it must be assigned
		/// before commands, syncs or ticks run.
		/// </summary>
		public SoloBattleClient soloBattleClient { get; set; }

		private int id;
		private int owner_id;
		private string owner_name;

		private int enemy_group_code;
		private EnemyGroupVO enemy_group_vo;
		private int enemy_pop_code;
		private bool named_encount_flg;
		/// <summary>
		/// The speed fields are copied from the enemy group by InitBattleSpeed; CalcInitSpeed reads
		/// the first four, and StartBattle adds init_delay_msec to every enemy that is not an
		/// extra.
		/// </summary>
		private int base_speed_msec;
		private int base_agility;
		private int diff_agility_msec;
		private int cap_speed_msec;
		private int init_delay_msec;

		private STATUS status;
		private SoloBattleServer.KIND kind;

		private bool error;
		/// <summary>
		/// IsConclude reads these two flags and reports a loss when either is set.
		/// </summary>
		private bool surrender_flg;
		private bool timeup_flg;
		private bool matching_battle;
		private double battle_started_at;
		private double battle_created_at;

		public List<Player> players;
		public List<EnemyUnit> enemy_units;
		public List<PlayerUnit> player_units;
		private List<int> joining_player_ids;
		private List<int> waiting_queue_player_ids;

		public bool use_ai;
		/// <summary>
		/// Battle clock in seconds, advanced by Time.deltaTime only while run_battle_loop is true;
		/// every action time and recast check is compared against it.
		/// </summary>
		private double _battleTimer = 0;
		public double battleTimer { get { return _battleTimer; } }

		private MODE mode;
		private int battle_timer;
		/// <summary>
		/// Written as a side effect of reading IsConclude and read by PublishBattleResult and
		/// PublishBattleFinish in the same tick.
		/// </summary>
		private int battle_result;

		private int top_total_agility;
		private int player_top_total_agility;
		private int enemy_top_total_agility;
		/// <summary>
		/// SelectAutoTarget checks enemy positions in this order, so an alive enemy at position 1
		/// is chosen first, then 3, then 2.
		/// </summary>
		readonly int[] AUTO_TARGET_POS_ORDER = { 1, 3, 2 }; // スケールアップ時の配慮でのハードコーディング

		private Dictionary<string, int> position;
		private int drop_money;

		private List<int> change_requests_to_battle;
		private List<int> change_requests_to_wait;

		/// <summary>
		/// Gates both the timer and BattleLoop, so clearing it freezes the battle clock as well as
		/// the turns.
		/// </summary>
		private bool run_battle_loop;


                /// <summary>
                /// Field names handed to Utils.CopyField when a PlayerUnit is filled from its unit
                /// VO; a stat missing from this list stays at its default on the unit.
                /// </summary>
                public static readonly string[] PLAYER_UNIT_ATTRS = {"id", "player_id", "name", "battle_index", "battle_effects", "real_hp", "max_hp", "real_mp", "max_mp", "sp", "sp_limit", "weapon_attr", "weapon_type", "total_strength", "total_dexterity", "total_intellect", "total_agility", "total_mind", "ai_type", "in_current_party", "total_hp_recovery", "total_mp_recovery", "total_atb_adjust_ratio", "total_hate_inc_ratio", "total_hate_dec_ratio", "total_critical_ratio", "total_double_ratio", "total_counter_ratio", "total_sword_counter_ratio", "total_spear_critical_ratio", "total_spear_critical_efficiency_ratio", "total_axe_critical_ratio", "total_axe_critical_efficiency_ratio", "total_offense_attr1", "total_offense_attr2", "total_offense_attr3", "total_offense_attr10", "total_offense_attr11", "total_offense_attr12", "total_offense_attr20", "total_offense_attr21", "total_defense_attr1", "total_defense_attr2", "total_defense_attr3", "total_defense_attr10", "total_defense_attr11", "total_defense_attr12", "total_defense_attr20", "total_defense_attr21", "total_resistance_attr1", "total_resistance_attr2", "total_resistance_attr3", "total_resistance_attr10", "total_resistance_attr11", "total_resistance_attr12", "total_resistance_attr20", "total_resistance_attr21", "total_mp_reduction_attr1", "total_mp_reduction_attr2", "total_mp_reduction_attr3", "total_mp_reduction_attr10", "total_mp_reduction_attr11", "total_mp_reduction_attr12", "total_mp_reduction_attr20", "total_mp_reduction_attr21"};

                public static readonly string[] ENEMY_UNIT_ATTRS = {"id", "code", "pos", "name", "battle_index", "max_hp", "poison_resistance_ratio", "stun_resistance_ratio", "anti_regene_resistance_ratio", "per_msec", "attacks", "ais", "ai_u50s", "ai_u25s", "size", "chip_path", "extra", "mutant_origin", "mutant", "regene_value", "regene_u50_value", "regene_u25_value", "regene_per_sec", "total_defense_attr1", "total_defense_attr2", "total_defense_attr3", "total_defense_attr10", "total_defense_attr11", "total_defense_attr12", "total_defense_attr20", "total_defense_attr21", "total_resistance_attr1", "total_resistance_attr2", "total_resistance_attr3", "total_resistance_attr10", "total_resistance_attr11", "total_resistance_attr12", "total_resistance_attr20", "total_resistance_attr21"};
		/// <summary>
		/// BuildActiveAbilities copies the master list first and this list second, so a name in
		/// both lists, such as mp, ends up with the value from the ability VO.
		/// </summary>
		static readonly string[] ACTIVE_ABILITY_FROM_DB_ATTRS = {"id", "code", "is_set", "mp"};
		static readonly string[] ACTIVE_ABILITY_FROM_MASTER_ATTRS = {"magic_flg", "name", "kind_name", "effect", "mp", "attack_count", "ability_kind", "bonus1", "bonus1_attrs", "bonus2", "bonus2_attrs", "bonus3", "bonus3_attrs", "damage1_ratio", "damage2_ratio", "equipment_type", "front_only_flg", "hate", "kind", "level", "revision_ratio", "revision_status", "sp_enable", "target_kind", "charge_type", "recast_sec", "duration_sec", "dot_per_sec", "value_lower_limiter", "value_upper_limiter"};
		static readonly string[] DUAL_ABILITY_FROM_DB_ATTRS = {"id", "code", "mp"};
		static readonly string[] DUAL_ABILITY_FROM_MASTER_ATTRS = {"magic_flg", "kind_name", "effect", "mp", "attack_count", "ability_kind", "bonus1", "bonus1_attrs", "bonus2", "bonus2_attrs", "bonus3", "bonus3_attrs", "damage1_ratio", "damage2_ratio", "equipment_type", "front_only_flg", "hate", "kind", "level", "revision_ratio", "revision_status", "sp_enable", "target_kind", "duration_sec", "dot_per_sec", "value_lower_limiter", "value_upper_limiter"};

                // use_ai
                public static List<AiCommon> AI_TYPES = new List<AiCommon>{ new AiCommon(), new AiFullAttacker(), new AiSafeAttacker(), new AiTanker(), new AiHealer(), new AiTricker() };

                #region utils
                /// <summary>
                /// Enemy units are included only while IsActive, so inactive extras drop out, but
                /// every player unit is included, dead and waiting ones too; enemies come first in
                /// the result.
                /// </summary>
                List<Jalriren.Battle.Solo.Unit> AllActiveUnits()
                {
                        return enemy_units.Where(eu => eu.IsActive).Select(eu => eu as Solo.Unit).Concat(player_units.Select(pu => pu as Solo.Unit)).ToList();
                }

		/// <summary>
		/// The order of steps matters: InitBattleSpeed must precede InitEnemyUnits because enemy
		/// speed reads base_agility, and enemies must exist before SelectAutoTarget is used for the
		/// players.
		/// </summary>
		public void Init()
		{
			players = new List<Player>();
			enemy_units = new List<EnemyUnit>();
			player_units = new List<PlayerUnit>();
			matching_battle = false;
			named_encount_flg = false;

			if (App.core.playerVO.is_tutorial) {
				enemy_group_code = App.core.currentTutorialSoloBattle.enemy_group_code;
			} else {
				enemy_group_code = App.core.currentSoloBattle.enemy_group_code;
			}
			// The group is looked up by code, so the code picked from the tutorial or regular
			// battle data must exist in EnemyGroupVOs.
			enemy_group_vo = App.core.EnemyGroupVOs [enemy_group_code];

			// init params
			InitBattleSpeed(enemy_group_vo);
			enemy_units = InitEnemyUnits(enemy_group_vo);
			Player player = InitPlayerAndUnits();
			// player_units is the same list object as player.units, so both names see the same
			// units.
			player_units = player.units;
			player.owner = true;
			player.party_index = 1;
			players.Add(player);

			owner_id = player.id;
			owner_name = player.name;

			status = STATUS.prepare;
			battle_created_at = 0;
			surrender_flg = false;
			timeup_flg = false;
			_battleTimer = 0;

            // Every enemy gets a hate entry for every player unit, reserves included, before any
            // action happens.
            foreach (EnemyUnit eu in enemy_units)
            {
    			foreach (PlayerUnit pu in player_units) eu.InitHate(pu);
            }

            foreach (Player p in players)
            {
                // Each player's auto target starts on the first alive, active enemy in
                // AUTO_TARGET_POS_ORDER.
                p.auto_target_battle_index = SelectAutoTarget().battle_index;
            }

			joining_player_ids = new List<int>();

			change_requests_to_battle = new List<int>();
			change_requests_to_wait = new List<int>();

			// The battle stays idle in before_start until StartBattle is called.
			mode = MODE.before_start;
			run_battle_loop = true;

			use_ai = true;
		}

		/// <summary>
		/// Stopping run_battle_loop here freezes both the timer and BattleLoop; mode stays
		/// finalizing, so nothing further runs until RestartBattleTickForContinue.
		/// </summary>
		void FinalizeBattle()
		{
			Utils.Log("battle #finalize", Utils.LogLevel.INFO);
			status = STATUS.finish;
			run_battle_loop = false;
		}

	/// <summary>
	/// Resumes a stopped battle: recasts are re-based on the current timer, StartBattle recomputes
	/// every first action time and sets mode back to in_battle, and a full sync then updates the
	/// client.
	/// </summary>
	public void RestartBattleTickForContinue()
	{
		run_battle_loop = true;
		player_units.ForEach(ResetPlayerUnitActiveAbilities);
		StartBattle();
		BattleSyncAllCmd();
	}

	public void StartBattle()
	{
		status = STATUS.prepare;
		var start_sec = battleTimer;
		battle_started_at = start_sec;
		Utils.Log("battle_started_at: " + battle_started_at, Utils.LogLevel.INFO);

                foreach(Solo.Unit u in AllActiveUnits())
                {
                    u.StartBattle(start_sec);
                }

                // The fastest unit keeps its time and becomes the anchor for the spacing pass
                // below.
                var first = AllActiveUnits().OrderBy(u => u.next_action_at).First();
                var last_sec = first.next_action_at;
                var prev_sec = first.next_action_at;

		// OrderBy sorts once before the loop changes times. A unit within one second of the
		// previous unit's adjusted time is pushed so the gap becomes one second plus its original
		// gap to its predecessor. Example 10.0, 10.5, 12.0: 10.5 gets 1-0.5+0.5 and moves to 11.5;
		// 12.0 gets 1-0.5+1.5 and moves to 14.0.
		foreach (var unit in AllActiveUnits().OrderBy(u => u.next_action_at).Skip(1))
		{ // 最速以外
			var his_prev_diff_sec = unit.next_action_at - prev_sec;
			prev_sec = unit.next_action_at;
			var my_diff = unit.next_action_at - last_sec;
			if (my_diff <= 1) {
				unit.next_action_at += 1 - my_diff + his_prev_diff_sec;
			}
			last_sec = unit.next_action_at;
		}
		// The extra wait beyond a full ATB gauge is added to init_delay_msec, so the delay created
		// by the spacing pass is reflected in each unit's gauge.
		foreach (Solo.Unit unit in AllActiveUnits().OrderBy(u => u.next_action_at))
		{
			var diff = unit.UntilNextTurnMsec(start_sec) - unit.AtbTotalMsec();
			unit.init_delay_msec += diff;
			Utils.Log("until_next_turn: " + unit.UntilNextTurnMsec(start_sec) + " diff: " + diff + " init_delay: " + unit.init_delay_msec + " name: " + unit.name, Utils.LogLevel.INFO);
		}

                foreach(Solo.Unit u in AllActiveUnits())
                {
                    // Runs after the delays above are final, since the adjustment works from the
                    // spaced action times.
                    u.ApplyAtbAdjust(start_sec);
                }

            // Every enemy gets its hot/dot buff and extra manager set up, but only non-extra
            // enemies receive the group's opening delay.
            foreach (EnemyUnit eu in enemy_units)
            {
                eu.AddHotOrDotBuff();
                eu.InitExtraManager();
                if (!eu.IsExtra)
                {
                    eu.init_delay_msec += init_delay_msec;
                    // Integer division: an init_delay_msec of 1500 adds 1500 to init_delay_msec
                    // but only 1 to next_action_at.
                    eu.next_action_at += init_delay_msec / 1000;
                }
            }

                // From the next Update, BattleLoop starts calling BattleTick.
                status = STATUS.active;
                mode = MODE.in_battle;
	}

		void InitBattleSpeed(EnemyGroupVO enemyGroupVO)
		{
			base_speed_msec = enemyGroupVO.base_speed_msec;
			base_agility = enemyGroupVO.base_agility;
			diff_agility_msec = enemyGroupVO.diff_agility_msec;
			cap_speed_msec = enemyGroupVO.cap_speed_msec;
			init_delay_msec = enemyGroupVO.init_delay_msec;
		}

	List<EnemyUnit> InitEnemyUnits(EnemyGroupVO enemyGroupVO)
		{

			// Each enemy entry in the group becomes one EnemyUnit bound to this server, in group
			// order.
			return enemyGroupVO.enemy_units.Select(enemy => 
				{

                    EnemyUnit enemy_unit = new EnemyUnit(this);

                    Utils.CopyField(enemy_unit, enemy, ENEMY_UNIT_ATTRS);
                    // Enemies always start at full HP.
                    enemy_unit.real_hp = enemy_unit.max_hp;
                    // Uses base_agility, which InitBattleSpeed must already have set.
                    enemy_unit.InitSpeed(base_agility);

                    // Extras receive a manager built from extra_info; while inactive, BattleTick
                    // runs that manager instead of a turn.
                    if (enemy_unit.IsExtra)
                    {
                        enemy_unit.enemy_unit_extra_manager = new EnemyUnitExtraManager(this, enemy_unit,
                            enemy.extra_info.pattern,
                            enemy.extra_info.hp_ratio,
                            enemy.extra_info.after_sec,
                            enemy.extra_info.target_battle_index,
                            enemy.extra_info.pop_limitter
                            );
                    }
                    // A mutant origin owns its own manager, while a mutant is attached through
                    // mutant_info; in BattleTick a mutant never takes its own turn.
                    if (enemy_unit.mutant_origin)
                    {
                        enemy_unit.enemy_unit_mutant_manager = new EnemyUnitMutantManager(this, enemy_unit);
                    }
                    else if (enemy_unit.mutant)
                    {
                        EnemyUnitMutantManager.AssignUnit(this, enemy_unit, enemy.mutant_info);
                    }

                    return enemy_unit;
				}
			).ToList();
		}

		///
		/// player / player_unit
		///

		Player InitPlayerAndUnits()
		{
			// player
			Player player = new Player(App.core.playerVO.id, App.core.playerVO.name);
			// player units
			var currentUnitVOs = BaseBattle.isEnableSwapUnit ? App.core.fieldPartyUnitVOs : App.core.fieldPartyUnitVOs.Where((u) => u.in_current_party);
			// The source list holds the whole field party when unit swapping is enabled, otherwise
			// only units in the current party.
			player.units = currentUnitVOs.Select(
				unitVO => 
				{
					PlayerUnit pl_unit = new PlayerUnit(this);
					Utils.CopyField(pl_unit, unitVO, PLAYER_UNIT_ATTRS);
					// A mismatch is only logged and the unit is still built.
					if (pl_unit.id != pl_unit.battle_index)
					{	// Resultに使うidとbattle_indexが異なるのは意図しない処理を生むため
						UnityEngine.Debug.logger.LogError("SoloBattleServer.InitPlayersAndUnits", "player_unit.id:" + pl_unit.id + "!= player_unit.battle_index:" + pl_unit.battle_index);
					}
					pl_unit.Init(this);

					pl_unit.active_abilities = BuildActiveAbilities(unitVO.active_abilities);
					// The first ability matching both codes becomes the sword skill, or null when
					// none matches.
					pl_unit.sword_skill = pl_unit.active_abilities.FirstOrDefault(aa => aa.ability_kind == 1 && aa.equipment_type == 1);
					pl_unit.player = player;

					// When SaveData holds this unit's id, the saved HP, MP and exps replace the
					// copied values; PublishBattleFinish writes these records after a win.
					UnitData data = SaveData.Instance.unitDatas.FirstOrDefault(ud => ud.id == unitVO.id);
					if (data != null) {
						pl_unit.real_hp = data.hp;
						pl_unit.real_mp = data.mp;
						pl_unit.OffenseExps = data.offense_exps;
						pl_unit.DefenseExps = data.defense_exps;
					}

					return pl_unit;
				}
				).ToList();

			return player;
		}

		List<ActiveAbility> BuildActiveAbilities(List<ActiveAbilityVO> active_ability_vos)
		{ // PlayerUnit.active_abilities : List<Jalriren.Battle.Solo.ActiveAbility>
			// Only abilities that are both set and usable with the equipment become ActiveAbility
			// objects.
			return active_ability_vos.Where(vo => vo.is_set && vo.equip_useable).Select(
				vo =>
				{
					ActiveAbility main_ability = new ActiveAbility();
					ActiveAbilityMasterVO master = App.core.gameInfoVO.active_abilities[vo.code];
					Utils.CopyField(main_ability, master, ACTIVE_ABILITY_FROM_MASTER_ATTRS);
					Utils.CopyField(main_ability, vo, ACTIVE_ABILITY_FROM_DB_ATTRS);
					// Each sub ability is filled from its dual-ability master, then from its own
					// VO, in that order.
					if (vo.ability_kind == 30) { // dual_abilities
						main_ability.dual_abilities = new List<ActiveAbility>();
						foreach (var da_vo in vo.dual_abilities)
						{
							DualAbilityMasterVO da_master_vo = App.core.gameInfoVO.dual_abilities[da_vo.code];
							ActiveAbility sub_ability = new ActiveAbility();
							Utils.CopyField(sub_ability, da_master_vo, DUAL_ABILITY_FROM_MASTER_ATTRS);
							Utils.CopyField(sub_ability, da_vo, DUAL_ABILITY_FROM_DB_ATTRS);
							main_ability.dual_abilities.Add(sub_ability);
						}
					}
					// Recast starts at timer zero here; ResetPlayerUnitActiveAbilities re-bases it
					// on the current timer when the battle continues.
					main_ability.Init(0);
					return main_ability;
				}
				).ToList();
		}

		/// <summary>
		/// Re-bases every ability's recast on the current timer so that a continued battle does not
		/// carry old recast times.
		/// </summary>
		void ResetPlayerUnitActiveAbilities(PlayerUnit unit)
		{
			foreach (ActiveAbility aa in unit.active_abilities)
			{
				aa.Init(battleTimer);
			}
			if (unit.sword_skill != null) unit.sword_skill.Init(battleTimer);
		}

		//コマンド
		public void SetAutoTargetCommand(int battle_index)
		{
			// Every player gets the same target, and each change sends a notification.
			foreach(Player p in players)
                        {
                            SetPlayerAutoTarget(p, battle_index);
                        }
		}

        /// <summary>
        /// Returns null when no alive, active enemy stands at positions 1, 3 or 2.
        /// </summary>
        EnemyUnit SelectAutoTarget()
        {
            foreach (var i in AUTO_TARGET_POS_ORDER)
            {
                var t_pos = i;
                EnemyUnit eu = AliveEnemyUnits.FirstOrDefault(u => u.pos == t_pos);
                if (eu != null) return eu;
            }
            return null;
        }

        public void NextAutoTargetChange()
        {
            // The battle end check comes first, so no notification is sent once all enemies are
            // dead.
            if (IsEnemyDefeated) return;
            var t = SelectAutoTarget();
            // Enemies that are alive but not yet active give no target.
            if (t == null) return;
            foreach(Player p in players)
            {
                SetPlayerAutoTarget(p, t.battle_index);
            }
        }

		/// <summary>
		/// unit_type 1 looks up a player unit and 2 an enemy unit; any other type, or a missing
		/// unit, returns null after at most a log line.
		/// </summary>
		public BattleInfo.Unit UnitInfo(int battle_index, int unit_type)
		{
			BattleInfo.Unit unit = null;
			switch (unit_type)
			{
				case 1: // player_unit
					PlayerUnit pl_unit = FindPlayerUnit(battle_index);
					if (pl_unit == null)
					{
						Utils.LogError("PlayerUnit not found. battle_index: " + battle_index);
						break;
					}
					unit = pl_unit.Info(true, false, true);
					break;
				case 2: // enemy_unit
					EnemyUnit en_unit = FindEnemyUnit(battle_index);
					if (en_unit == null)
					{
						Utils.LogError("PlayerUnit not found. battle_index: " + battle_index);
						break;
					}
					unit = en_unit.Info(true, false, true);
					break;
			}
			return unit;
		}

		/// <summary>
		/// An unknown battle_index is ignored without notice; the target index is resolved only
		/// when the unit acts.
		/// </summary>
		public void SetBattleCommand(int battle_index, int target_index)
		{
			PlayerUnit pl_unit = FindPlayerUnit(battle_index);
			if (pl_unit == null) return;
			pl_unit.battle_command = "attack";
			pl_unit.target_battle_index = target_index;
		}

		/// <summary>
		/// The unit's next turn is an item turn on target_index (0 for the party); PlayerUnit.Attack
		/// spends no action on it, so the unit acts again on the next tick.
		/// </summary>
		public void SetItemCommand(int battle_index, int target_index, int item_code)
		{
			PlayerUnit pl_unit = FindPlayerUnit(battle_index);
			if (pl_unit == null) return;
			Utils.Log("SetItemCommand unit:" + pl_unit.NameId + " item_code:" + item_code, Utils.LogLevel.INFO);
			pl_unit.battle_command = PlayerUnit.CMD_ITEM;
			pl_unit.target_battle_index = target_index;
		}

		/// <summary>
		/// The next BattleTick sees the flag through IsConclude and ends the battle as a loss.
		/// </summary>
		public void SetSurrenderCommand()
		{
			Utils.Log("SetSurrenderCommand()", Utils.LogLevel.INFO);
			surrender_flg = true;
		}

		/// <summary>
		/// Checks run in order: berserker, ability found, silence on a magic ability, recast,
		/// front-only from the back row, then target. Each failure notifies the client with its
		/// reason and leaves the unit's earlier command in place.
		/// </summary>
		public void SetAbilityCommand(int battle_index, int target_index, int enemy_index, int ability_code, int message_id, string target_kind)
		{
			PlayerUnit pl_unit = FindPlayerUnit(battle_index);
			if (pl_unit == null) return;
			if (pl_unit.berserker_flg)
                        {
                            soloBattleClient.BattleCommandFailedNotify(ActionUtil.GenerateFailed(pl_unit, $"{battle_index} -> {target_kind}: {target_index}({enemy_index}) [{ability_code}]", "BerserkerStatus"));
    			return;
		    }
			ActiveAbility aa = pl_unit.FindActiveAbility(ability_code);
			if (aa == null)
			{
				Utils.Log("Not found ability from unit. (unit:" + pl_unit.name + "ability_code: " + ability_code, Utils.LogLevel.INFO);
				soloBattleClient.BattleCommandFailedNotify(ActionUtil.GenerateFailed(pl_unit, $"{battle_index} -> {target_kind}: {target_index}({enemy_index}) [{ability_code}]", "AbilityNotFound"));
				return;
			}
			if (pl_unit.silence_flg && aa.magic_flg)
			{
                            soloBattleClient.BattleCommandFailedNotify(ActionUtil.GenerateFailed(pl_unit, $"{battle_index} -> {target_kind}: {target_index}({enemy_index}) [{ability_code}]", "SilenceStatus"));
                            return;
			}
			// Recast is measured against the server battle clock, not client time.
			if (!aa.IsEnableCast(battleTimer))
			{
				Utils.Log("Unit still in recast. (unit:" + pl_unit.name + "ability_code: " + ability_code, Utils.LogLevel.INFO);
                soloBattleClient.BattleCommandFailedNotify(ActionUtil.GenerateFailed(pl_unit, $"{battle_index} -> {target_kind}: {target_index}({enemy_index}) [{ability_code}]", "AbilityInRecast"));
				return;
			}
			if (aa.front_only_flg && pl_unit.IsBack)
			{
				Utils.Log("Unit cannot not use the front only ability. (unit:" + pl_unit.name + "ability_code: " + ability_code, Utils.LogLevel.INFO);
                            soloBattleClient.BattleCommandFailedNotify(ActionUtil.GenerateFailed(pl_unit, $"{battle_index} -> {target_kind}: {target_index}({enemy_index}) [{ability_code}]", "AbilityForFrontOnly"));
				return;
			}
                	// A target index of -1 means none was given. The target kind must match both
                	// the request and the ability, or the command is refused as an invalid target
                	// and the unit keeps its earlier command.
                	if (target_kind == "player" && aa.IsTargetPlayer && target_index != -1)
			{
				pl_unit.target_battle_index = target_index;
			}
                	else if (target_kind == "enemy" && aa.IsTargetEnemy && enemy_index != -1)
			{
                                pl_unit.target_battle_index = enemy_index;
			}
			else
			{
				Utils.Log("Invalid target. (unit:" + pl_unit.name + "ability_code: " + ability_code, Utils.LogLevel.INFO);
                            soloBattleClient.BattleCommandFailedNotify(ActionUtil.GenerateFailed(pl_unit, $"{battle_index} -> {target_kind}: {target_index}({enemy_index}) [{ability_code}]", "InvalidTarget"));
				return;
			}
			// All three fields are set only after every check has passed, so a refused command
			// never leaves a half-set ability.
			pl_unit.use_active_ability = aa;
			pl_unit.battle_command = PlayerUnit.CMD_ABILITY;
			pl_unit.battle_message_id = message_id;
		}

		/// <summary>
		/// Stores the target on the player and tells the client the new target index.
		/// </summary>
		public void SetPlayerAutoTarget(Player player, int battle_index)
		{
			player.auto_target_battle_index = battle_index;
            BattleInfo.NextAutoTargetInfo n = new Jalriren.Battle.BattleInfo.NextAutoTargetInfo();
            n.player_id = player.id;
            n.target_index = battle_index;
            soloBattleClient.NextAutoTargetNotify(n);
		}

		/// <summary>
		/// A getter with a side effect: it writes battle_result. Loss conditions are checked first,
		/// so if both sides are wiped out in the same tick, the result is player_lost.
		/// </summary>
		bool IsConclude
		{
			get
			{
				if (timeup_flg || surrender_flg || IsPlayerDefeated)
				{ // player-lost
					battle_result = (int)RESULT.player_lost;
					return true;
				}
				else if (IsEnemyDefeated)
				{ // player-won
					battle_result = (int)RESULT.player_won;
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// All returns true on an empty list, so an empty enemy_units counts as defeated at once;
		/// IsPlayerDefeated counts every player unit, reserves included.
		/// </summary>
		bool IsEnemyDefeated { get { return enemy_units.All(u => u.IsDead); } }
		bool IsPlayerDefeated { get { return player_units.All(u => u.IsDead); } }
		/// <summary>
		/// Unlike IsPlayerDefeated, this counts only units that are in the party and not waiting.
		/// </summary>
		bool IsOnBattleUnitsDefeated { get { return FindPlayerUnitsOnBattle.All(u => u.IsDead); } }
		bool IsAllDead(IEnumerable<Solo.Unit> units) { return units.All(u => u.IsDead); }

		public IEnumerable<Player> FindPlayersOnBattle { get { return players.Where(u => !u.waiting_flag); } }
		public IEnumerable<Player> FindPlayersOnWaiting { get { return players.Where(u => u.waiting_flag); } }

		/// <summary>
		/// Both pick properties need at least one matching player, since First throws on an empty
		/// sequence.
		/// </summary>
		public Player PickRandomPlayerOnBattle { get { return Utils.Shuffle(FindPlayersOnBattle).First(); } }
		public Player PickRandomPlayerOnWaiting { get { return Utils.Shuffle(FindPlayersOnWaiting).First(); } }

		public int FindEmptyEnemyPos()
		{
			// Positions 1 to 3 not held by an alive, active enemy are candidates; with enemies
			// alive at 1 and 3, the result is 2, and -1 means all three are taken.
			IEnumerable<int> empty_pos = Enumerable.Range(1, 3).Where (n => !AliveEnemyUnits.Select(eu => eu.pos).Contains (n));
			if (empty_pos.Count () == 0) return -1;
			return Utils.Shuffle (empty_pos).First ();
		}

		/// <summary>
		/// Excludes waiting units and units outside the current party.
		/// </summary>
		public IEnumerable<PlayerUnit> FindPlayerUnitsOnBattle { get { return player_units.Where(u => !u.IsWaiting && u.IsInParty); } }

		public IEnumerable<PlayerUnit> PlayerUnitsByPlayerId(int player_id) { return player_units.Where(u => u.player_id == player_id); }

		public PlayerUnit FindPlayerUnit(int battle_index) { return player_units.FirstOrDefault(u => u.battle_index == battle_index); }

		/// <summary>
		/// An enemy must be both alive and active to count, so inactive extras are never targeted.
		/// </summary>
		public IEnumerable<EnemyUnit> AliveEnemyUnits { get { return enemy_units.Where(u => u.IsAlive && u.IsActive); } }
		public EnemyUnit FindEnemyUnit(int battle_index) { return enemy_units.FirstOrDefault(u => u.battle_index == battle_index); }

		public EnemyUnit TargetEnemy(int battle_index)
		{
			// If the requested enemy is dead, inactive or unknown, the auto-target order picks one
			// instead, which may still be null.
			EnemyUnit target_enemy = AliveEnemyUnits.FirstOrDefault(u => u.battle_index == battle_index);
			if (target_enemy == null) target_enemy = SelectAutoTarget();
			return target_enemy;
		}

		/// <summary>
		/// An unknown kind logs a warning and returns an empty list; ally_one is empty when its
		/// target is missing or dead, while ally_dead and enemy_one always hold one entry, which
		/// can be null.
		/// </summary>
		public List<Solo.Unit> SelectTargetsByTargetKind(PlayerUnit player_unit, int target_kind, int target_index)
		{
			var targets = new List<Solo.Unit>();
			switch ((TargetConst.TARGET_TYPE)target_kind)
			{
				case TargetConst.TARGET_TYPE.ally_one: // 味方単体
					PlayerUnit pu = FindPlayerUnit(target_index);
					if (pu != null && pu.IsAlive) targets = new List<Solo.Unit>() { pu };
					break;
				case TargetConst.TARGET_TYPE.ally_party: // 味方全体
					// ally_party includes reserve and waiting units, unlike ally_all below.
					targets = player_units.Where(u => u.IsAlive).Select(u => u as Solo.Unit).ToList();
					break;
				case TargetConst.TARGET_TYPE.ally_all: // 味方全体(リザーブ以外)
					targets = player_units.Where(u => u.IsAlive && !u.IsWaiting && u.in_current_party).Select(u => u as Solo.Unit).ToList();
					break;
				case TargetConst.TARGET_TYPE.ally_self: // 自身
					targets = new List<Solo.Unit>() { player_unit };
					break;
				case TargetConst.TARGET_TYPE.ally_dead: // 復活対象
					targets = new List<Solo.Unit>() { FindPlayerUnit(target_index) };
					break;
				case TargetConst.TARGET_TYPE.ally_all_dead: // 戦闘不能状態の味方全体(リザーブ以外)
					targets = player_units.Where(u => u.IsDead && !u.IsWaiting && u.in_current_party).Select(u => u as Solo.Unit).ToList();
					break;
				case TargetConst.TARGET_TYPE.enemy_one: // 敵一体
					targets = new List<Solo.Unit>() { TargetEnemy(target_index) };
					break;
				case TargetConst.TARGET_TYPE.enemy_all: // 敵全体
					targets = enemy_units.Where(u => u.IsAlive).Select(u => u as Solo.Unit).ToList();
					break;
				default:
					Utils.LogWarning(string.Format("target invalid.(player_unit: {0}, target_kind: {1}, target_index: {2})", player_unit.NameId, target_kind, target_index));
					break;
			}
			return targets;
		}

		//Change_unit
		public void SetChangeUnitCommand(int a_slotNo, int a_battle_index, int b_slotNo, int b_battle_index)
		{
			// -1 marks an empty slot; with both slots empty there is nothing to change.
			if (a_battle_index == -1 && b_battle_index == -1)
			{
				FailedChangeUnit();
				return;
			}

                        PlayerUnit a = player_units.FirstOrDefault(u => u.battle_index == a_battle_index);
                        PlayerUnit b = player_units.FirstOrDefault(u => u.battle_index == b_battle_index);

			//a == null -> b -->rserve
			//b == null -> a -->rserve
			if (a_battle_index == -1)
			{
				if (b == null)
				{
					FailedChangeUnit();
					return;
				}
				// With only one unit given, its party membership is toggled, moving it between
				// party and reserve.
				b.in_current_party = !b.in_current_party;
				SuccessChangeUnit(a_slotNo, a_battle_index, b_slotNo, b_battle_index);
				return;
			}
			if (b_battle_index == -1)
			{
				if (a == null)
				{
					FailedChangeUnit();
					return;
				}
				a.in_current_party = !a.in_current_party;
				SuccessChangeUnit(a_slotNo, a_battle_index, b_slotNo, b_battle_index);
				return;
			}

			//スワップ
			//a == nullはありえないはず
			if (a == null)
			{
				FailedChangeUnit();
				return;
			}
			//b == nullはありえないはず
			if (b == null)
			{
				FailedChangeUnit();
				return;
			}
			// A swap exchanges the flags, so a unit in the party and one in reserve trade places;
			// two units on the same side stay as they are. The client is always notified with the
			// original arguments.
			bool is_in_current_party = a.in_current_party;
			a.in_current_party = b.in_current_party;
			b.in_current_party = is_in_current_party;
			SuccessChangeUnit(a_slotNo, a_battle_index, b_slotNo, b_battle_index);
		}

		void SuccessChangeUnit(int a_slotNo, int a_battle_index, int b_slotNo, int b_battle_index)
		{
			soloBattleClient.ChangeUnitNotify(a_slotNo, a_battle_index, b_slotNo, b_battle_index);
		}

		void FailedChangeUnit()
		{
			soloBattleClient.FailedChangeUnitNotify();
		}

                #endregion

                #region BattleLoop
		void Start()
		{
		}

		/// <summary>
		/// The timer advances before the loop runs, so each tick sees this frame's time.
		/// </summary>
		void Update()
		{
			TimerUpdate();
			BattleLoop();
		}

		void TimerUpdate()
		{
			if (run_battle_loop)
			{
				// Time.deltaTime is scaled by Unity's Time.timeScale, so the battle clock follows
				// the game's time scale.
				_battleTimer += Time.deltaTime;
			}
		}

		void BattleLoop()
		{
			if (!run_battle_loop) return;

			switch (mode)
			{
				case MODE.before_start:
					break;
				case MODE.in_battle:
					BattleTick(battleTimer);
					break;
				// Reached one frame after PublishBattleResult sets the mode; FinalizeBattle then
				// stops the loop, so this runs once.
				case MODE.finalizing:
					DebugUnitsPrint();
					FinalizeBattle();
					break;
				case MODE.error:
				case MODE.in_lot:
				case MODE.finished:
					UnityEngine.Debug.logger.LogError("Error", "not implemented: " + (int)mode);
					break;
			}
		}

		void BattleTick(double time)
		{
			// Checked at the start of the tick so that a battle ended outside a unit action still
			// stops every timer before the result is sent.
			if (IsConclude)
			{   // thinking_abilityを他がstopしてbattle-finishした場合用
				foreach (EnemyUnit eu in enemy_units) eu.ClearAllTimers();

                            foreach (PlayerUnit pu in player_units)
                            {
                                pu.ClearAllTimers();
                                pu.ClearReviveBuffTimer();
                            }
                            // PublishBattleResult switches mode to finalizing, so BattleTick is
                            // not called again after this frame.
                            PublishBattleResult();
                            PublishBattleFinish();
                            return;
			}

                        // Enemies act before player units within one tick, in list order.
                        foreach (EnemyUnit unit in enemy_units)
                        {
                            if (unit.IsExtra && !unit.IsActive)
                                unit.ExtraManagerAction();
                            else
                            {
				// An earlier action in this tick may have ended the battle, so the check is
				// repeated before each enemy acts.
				if (IsConclude) break;

				// MUTANT
				if (unit.mutant_origin) unit.MutantManagerAction();
				else if (unit.mutant) continue;

				// An enemy in stance mode skips its turn even when its action time has come.
				if (!unit.IsActionEnable(time) || unit.stance_mode_flg) continue;

				if (!unit.stun_flag)
				{
					unit.AiAttack();
				}
				else
				{
					Utils.Log(string.Format("stun proc ({0})", unit.NameId), Utils.LogLevel.INFO);
				}
				Utils.Log("EnemyAction last_action_at: " + unit.last_action_at + " next_action_at: " + unit.next_action_at + " until_next_turn: " + unit.UntilNextTurnMsec(time) + " init_delay: " + unit.init_delay_msec + " name: " + unit.name, Utils.LogLevel.INFO);
                            }
			}
			foreach (PlayerUnit unit in player_units)
			{
				// A dead unit with revive_flg revives before the conclusion check, so the revival
				// is counted before IsPlayerDefeated is read.
				if (unit.IsDead && unit.revive_flg) unit.ReviveAction();
				if (IsConclude) break;
				if (!unit.IsActionEnable(time)) continue;

				if (!unit.stun_flag)
				{
					// Party members act; reserve units only wait when their time comes.
					if (unit.in_current_party)
					{
						unit.Attack();
					}
					else
					{
						unit.Wait();
					}
				}
				else
				{
					Utils.Log(string.Format("stun proc ({0})", unit.NameId), Utils.LogLevel.INFO);
				}

				Utils.Log("PlayerAction last_action_at: " + unit.last_action_at + " next_action_at: " + unit.next_action_at + " until_next_turn: " + unit.UntilNextTurnMsec(time) + " init_delay: " + unit.init_delay_msec + " name: " + unit.name, Utils.LogLevel.INFO);
			}
		}

		void PublishBattleResult()
		{
			// Every case, the unknown one included, moves to finalizing, and the client receives
			// the result either way.
			switch (battle_result)
			{
				case 1:
					Utils.Log("Battle Result Player Won", Utils.LogLevel.INFO);
					mode = MODE.finalizing;
					break;
				case 2:
					Utils.Log("Battle Result Player Lost", Utils.LogLevel.INFO);
					mode = MODE.finalizing;
					break;
				default:
					Utils.Log("Battle Result Error(Unkown Result)", Utils.LogLevel.INFO);
					mode = MODE.finalizing;
					break;
			}
        BattleResultVO brVo = new BattleResultVO();
        brVo.battle_result = battle_result;
        soloBattleClient.ResultNotify(brVo);
		}

		void PublishBattleFinish()
		{
			// Only a win writes to SaveData; a loss sends the finish notice without saving.
			if (battle_result == 1) {
				SaveData saveData = SaveData.Instance;
				int pointCode = App.core.currentSoloBattlePointCode;
				saveData.fieldCode = App.core.currentSoloBattleFieldVO.code;
				saveData.currentPointCode = pointCode;
				saveData.unitDatas = player_units.Select((pu) => {
					// Any unit with HP left is saved at full HP, so 35 of 120 is saved as 120,
					// while a unit at 0 stays at 0.
					int hitpoint = pu.real_hp != 0 ? pu.max_hp : 0; // 戦闘不能なら0
					return new UnitData(pu.id, hitpoint, pu.real_mp, pu.OffenseExps, pu.DefenseExps);
				}).ToList();
				saveData.clearedPointCodes.Add (pointCode);
				saveData.enemyCodes.AddRange (enemy_units.Select(eu => eu.code));
				saveData.rewardMon += enemy_group_vo.money;
				// First needs a reward entry for this point code and throws if none exists.
				SoloBattleRewardVO.RewardData rewardData = App.core.currentSoloBattleRewardVO.rewards.First((reward) => reward.pointCode == pointCode);
				foreach (SoloBattleRewardVO.Item item in rewardData.items) {
					int itemCode = item.code;
					Item savedItem = saveData.rewardItems.FirstOrDefault ((saveItem) => saveItem.code == itemCode);
					// Soul items add their listed count, while any other item adds 1; a non-soul
					// item listed with num 5 still adds 1.
					int addNum = App.core.gameInfoVO.soulItemMasters.Keys.Contains(item.code) ? item.num : 1;
					if (savedItem != null) {
						savedItem.num += addNum;
					} else {
						savedItem = new Item ();
						savedItem.code = itemCode;
						savedItem.num = addNum;
						saveData.rewardItems.Add (savedItem);
					}
				}
				saveData.rewardExp += enemy_group_vo.exp;
				// Everything above is written to disk in one Save after all fields are updated.
				saveData.Save();
				Utils.Log("saved!: " + enemy_group_code, Utils.LogLevel.INFO);
			}
			soloBattleClient.FinishNotify();
		}

		/* BATTLE SYNC API */

		public void BattleSyncAllCmd()
		{
			// build
			var player_details = new List<BattleInfo.PlayerDetail>();
			// Only the first player is sent, followed by a single entry for the whole enemy side.
			player_details.Add(BuildPlayerDetail(players.First()));
			player_details.Add(BuildEnemyDetail());

			// send data
			soloBattleClient.SyncAllResp(player_details);
		}

		public void BattlePlayerIdsCmd()
		{
			var player_ids = players.Select(p => p.id).ToList();
			soloBattleClient.PlayerIdsResp(player_ids);
		}

		public void BattleSyncPlayerCmd()
		{
			soloBattleClient.SyncPlayerResp(BuildPlayerDetail(players.First()));
		}

		/// <summary>
		/// Fills a snapshot of one player's party with its targeting and waiting state, plus one
		/// unit entry per unit.
		/// </summary>
		BattleInfo.PlayerDetail BuildPlayerDetail(Player player)
		{
			// build
			var player_detail = new BattleInfo.PlayerDetail();
			player_detail.player_id = player.id;
			player_detail.party_index = player.party_index;
			player_detail.target_index = player.auto_target_battle_index;
			player_detail.party_type = "player";
			player_detail.name = player.name;
			player_detail.waiting = player.waiting_flag;
			player_detail.knockback = player.knockback;
			player_detail.in_out_status = (int)player.in_out_status;

			player_detail.units = player.units.Select(unit => BuildBattleInfoUnit(unit)).ToList();
			return player_detail;
		}

		BattleInfo.PlayerDetail BuildEnemyDetail()
		{
			// build
			var enemy_detail = new BattleInfo.PlayerDetail();
			// player_id 0 and party_index -1 mark this detail as the enemy side.
			enemy_detail.player_id = 0;
			enemy_detail.party_index = -1;
			enemy_detail.target_index = 0;
			enemy_detail.party_type = "enemy";

			enemy_detail.units = enemy_units.Select(unit => BuildBattleInfoUnit(unit)).ToList();
			return enemy_detail;
		}

		BattleInfo.Unit BuildBattleInfoUnit(PlayerUnit unit)
		{
			// One read of the timer keeps until_next_turn and the recast info on the same instant.
			var time = battleTimer;
			var unit_d = new BattleInfo.Unit();
			unit_d.unit_type = (int)GROUP.player;
			unit_d.id = unit.id;
			unit_d.battle_index = unit.battle_index;
			unit_d.party_index = unit.party_index;
			unit_d.until_next_turn = unit.UntilNextTurnMsec(time);
			unit_d.atb_total_msec = unit.AtbTotalMsec();
			unit_d.real_hp = unit.real_hp;
			unit_d.real_mp = unit.real_mp;
			unit_d.max_hp = unit.max_hp;
			unit_d.max_mp = unit.max_mp;
			unit_d.sp = unit.sp;
			unit_d.ability_info = unit.active_abilities.Select(aa => aa.RecastInfo(time)).ToList();
			return unit_d;
		}

		/// <summary>
		/// Unlike the player version, this one sends pos but no max_mp or ability info, and
		/// hate_unit_id is always 0.
		/// </summary>
		BattleInfo.Unit BuildBattleInfoUnit(EnemyUnit unit)
		{
			var time = battleTimer;

			var unit_d = new BattleInfo.Unit();
			unit_d.unit_type = (int)GROUP.enemy;
			unit_d.id = unit.id;
			unit_d.battle_index = unit.battle_index;
			unit_d.party_index = unit.party_index;
			unit_d.until_next_turn = unit.UntilNextTurnMsec(time);
			unit_d.atb_total_msec = unit.AtbTotalMsec();
			unit_d.real_hp = unit.real_hp;
			unit_d.real_mp = unit.real_mp;
			unit_d.max_hp = unit.max_hp;
			unit_d.sp = unit.sp;
			unit_d.pos = unit.pos;
			unit_d.hate_unit_id = 0;
			return unit_d;
		}
		#endregion

                #region use_ai
		public void SetAICmd(bool is_set)
		{
			use_ai = is_set;
		}
                #endregion

                #region computation
		/// <summary>
		/// Clamps base_speed_msec + (base_agility - his_agility) * diff_agility_msec into base ±
		/// cap and returns seconds. Example: base 3000, cap 1000, base_agility 50, step 20: agility
		/// 80 gives 2400, so 2.4; agility 150 gives 1000, clamped up to 2000, so 2.0.
		/// </summary>
		public double CalcInitSpeed(int his_agility)
		{ // ユーザ間の素早さの差による初期遅延時間(sec)を計算
			int sec_upper = base_speed_msec + cap_speed_msec;
			int sec_lower = base_speed_msec - cap_speed_msec;

			int my_agility = base_agility; //味方全体の素早さ基準
			int diff = my_agility - his_agility;
			int sec = base_speed_msec + diff * diff_agility_msec;
			if      (sec > sec_upper) sec = sec_upper;
			else if (sec < sec_lower) sec = sec_lower;
			// back_step_msecはここでは足さない
			return sec / 1000.0;
		}

		/// <summary>
		/// Logs every player unit's debug string once during finalizing, just before the loop
		/// stops.
		/// </summary>
		void DebugUnitsPrint()
		{
			foreach(PlayerUnit pu in player_units)
			{
				Utils.Log(pu.DebugStr, Utils.LogLevel.INFO);
			}
		}
                #endregion
        }
}
