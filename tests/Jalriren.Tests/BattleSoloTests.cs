using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Battle;
using Jalriren.Battle.Solo;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using UnityEngine;
using Xunit;

// The engine stand-in (frames, objects, coroutines) and App are one per process, so tests that use
// them must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalriren.Tests
{
	// Solo battles run inside the client: SoloBattleServer (ticked by the engine's frames) plays a
	// party against an enemy group, SoloBattleClient hands the events to the running SoloBattle.
	// The battle is set up as SoloBattleScene.Load does (SoloBattleStart, CreateClient) and started
	// as SoloBattle.StartSyncAll does (start, then sync_all), without the battle scene.
	[Collection("Engine")]
	public class BattleSoloTests
	{
		const int GROUP = 501;
		const int POINT = 11;

		// Party of one: offense 300 and defense 40 on attr1, 1000 HP, one action a second.
		static UnitVO PartyUnit()
		{
			var unit = new UnitVO();
			unit.id = 7;
			unit.battle_index = 7;
			unit.player_id = 1;
			unit.name = "ally";
			unit.max_hp = 1000;
			unit.real_hp = 1000;
			unit.max_mp = 50;
			unit.real_mp = 50;
			unit.weapon_attr = "attr1";
			unit.total_agility = 50;
			unit.total_offense_attr1 = 300;
			unit.total_defense_attr1 = 40;
			unit.in_current_party = true;
			unit.current_party_index = 1;
			unit.active_abilities = new List<ActiveAbilityVO>();
			unit.battle_effects = new List<BattleEffectVO> { new BattleEffectVO { name = "slash" } };
			return unit;
		}

		// One enemy: 500 HP, defense 100 and resistance 20 on attr1, a 120 power attr1 attack every 1.5 sec.
		static Enemy EnemyMaster(Jalriren.VO.Attack attack)
		{
			var enemy = new Enemy();
			enemy.id = 31;
			enemy.code = 31;
			enemy.battle_index = 31;
			enemy.pos = 1;
			enemy.name = "slime";
			enemy.max_hp = 500;
			enemy.per_msec = 1500;
			enemy.total_defense_attr1 = 100;
			enemy.total_resistance_attr1 = 20;
			enemy.attacks[1] = attack;
			enemy.ais["1"] = 100;
			return enemy;
		}

		static Jalriren.VO.Attack Bite()
		{
			return new Jalriren.VO.Attack { name = "bite", kind = "attr1", kind_i = 1, power = 120, range = 1, effect_name = "slash" };
		}

		static SoloBattleServer StartBattle(UnitVO unit, Enemy enemy, params ActiveAbilityMasterVO[] abilities)
		{
			Engine.Reset();
			SaveData.Instance.Reset();
			App.core.playerVO.id = 1;
			App.core.playerVO.name = "player";
			App.core.playerVO.client_tutorial_step = TutorialManager.END_STEP;
			App.core.gameInfoVO.battle_effect_vos = new Dictionary<string, BattleEffectVO> { { "slash", new BattleEffectVO { name = "slash" } } };
			App.core.gameInfoVO.soulItemMasters = new Dictionary<int, ItemVO>();
			App.core.gameInfoVO.active_abilities = abilities.ToDictionary(a => a.code);
			var group = new EnemyGroupVO();
			group.code = GROUP;
			group.money = 30;
			group.exp = 40;
			group.base_speed_msec = 1000;
			group.base_agility = 50;
			group.cap_speed_msec = 500;
			group.enemy_units = new List<Enemy> { enemy };
			App.core.EnemyGroupVOs = new Dictionary<int, EnemyGroupVO> { { GROUP, group } };
			App.core.fieldPartyUnitVOs = new List<UnitVO> { unit };
			App.core.currentSoloBattleFieldVO.code = 3;
			App.core.currentSoloBattleRewardVO = new SoloBattleRewardVO(JsonMapper.ToObject(
				"{\"field\":{\"code\":3},\"field_exp\":0,\"rewards\":[{\"code\":" + POINT + ",\"money\":0,\"exp\":0,\"item\":[]}]}"));

			var serverGO = new GameObject("SoloBattleServer");
			serverGO.transform.SetParent(App.Instance.transform, false);
			serverGO.AddComponent<SoloBattleServer>();
			App.proxy.soloBattleProxy.SoloBattleStart(POINT, GROUP, battle => App.proxy.soloRealtimeBattleProxy.CreateClient(App.Instance.soloBattleServer));
			App.proxy.realtimeBattleProxy.BattleStartCmd();
			App.proxy.realtimeBattleProxy.BattleSyncAllCmd();
			return App.Instance.soloBattleServer;
		}

		static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / Engine.FrameStep);
			for (int i = 0; i < frames; i++) Engine.Frame();
		}

		static BaseBattle.ReturnStatus RunUntilOver(float maxSeconds)
		{
			for (float t = 0; t < maxSeconds; t += Engine.FrameStep)
			{
				Engine.Frame();
				var status = App.core.currentSoloBattle.OnEnterFrame();
				if (status != BaseBattle.ReturnStatus.STAY) return status;
			}
			return BaseBattle.ReturnStatus.STAY;
		}

		[Fact]
		public void SoloBattleIsWonAndSaved()
		{
			var attack = Bite();
			attack.stun_ratio = 1000;
			attack.stun_duration_sec = 1;
			var server = StartBattle(PartyUnit(), EnemyMaster(attack));
			PlayerUnit ally = server.player_units.Single();
			EnemyUnit slime = server.enemy_units.Single();

			// The ally hits at 1 s and 2 s for (300 - 100/2) * 80% = 200; the slime, pushed back to
			// 2.5 s, bites for 120 - 40/2 = 100 and stuns for 1 s.
			RunSeconds(2.6f);
			Assert.Equal(100, slime.real_hp);
			Assert.Equal(900, ally.real_hp);
			Assert.True(ally.stun_flag);

			// The stunned ally skips its turn at 3 s; once the stun timer has ended it acts again.
			RunSeconds(0.6f);
			Assert.Equal(100, slime.real_hp);
			Assert.Equal(BaseBattle.ReturnStatus.FIELD, RunUntilOver(1f));
			Assert.False(ally.stun_flag);
			Assert.Equal(0, slime.real_hp);
			Assert.Equal(900, ally.real_hp);
			Assert.Equal(BattleResultVO.RESULT_PLAYER_WON, App.core.currentBattleVO.battleResultVO.battle_result);

			// A win is saved: the point, the enemies, the money, and the surviving unit at full HP.
			SaveData save = SaveData.Instance;
			Assert.Contains(POINT, save.clearedPointCodes);
			Assert.Equal(new List<int> { 31 }, save.enemyCodes);
			Assert.Equal(30, save.rewardMon);
			Assert.Equal(1000, save.unitDatas.Single().hp);
			Assert.Equal(3, ally.OffenseExps[0]);
			Assert.Empty(Engine.Errors);
			SaveData.Instance.Reset();
		}

		[Fact]
		public void SoloBattleIsLostWhenThePartyFalls()
		{
			var attack = Bite();
			attack.power = 2040; // 2040 - 20 = 2020 kills the ally in one bite
			var server = StartBattle(PartyUnit(), EnemyMaster(attack));

			Assert.Equal(BaseBattle.ReturnStatus.FIELD, RunUntilOver(4f));
			Assert.Equal(0, server.player_units.Single().real_hp);
			Assert.Equal(100, server.enemy_units.Single().real_hp);
			Assert.Equal(BattleResultVO.RESULT_PLAYER_LOST, App.core.currentBattleVO.battleResultVO.battle_result);
			Assert.Empty(SaveData.Instance.clearedPointCodes);
		}

		[Fact]
		public void CommandedAbilityCostsMpAndStartsItsRecast()
		{
			var unit = PartyUnit();
			var ability = new ActiveAbilityVO { id = 1, code = 900, name = "blade", mp = 10, ability_kind = ActiveAbilityDef.ABILITY_KIND_ATTACK, target_kind = 10, is_set = true, equip_useable = true };
			unit.active_abilities.Add(ability);
			var master = new ActiveAbilityMasterVO { code = 900, name = "blade", kind_name = "blade", effect = "slash", mp = 10, attack_count = 1, ability_kind = ActiveAbilityDef.ABILITY_KIND_ATTACK, damage1_ratio = 1.5, target_kind = 10, recast_sec = 5 };
			master.bonus1_attrs.Add(1);
			var enemy = EnemyMaster(Bite());
			enemy.max_hp = 1000;
			var server = StartBattle(unit, enemy, master);
			PlayerUnit ally = server.player_units.Single();
			EnemyUnit slime = server.enemy_units.Single();

			// Aimed at an ally, the enemy ability is refused, and the ally's first turn (1 s) is a
			// plain attack: (300 - 100/2) * 80% = 200.
			RunSeconds(0.1f);
			App.proxy.realtimeBattleProxy.BattleAbilityOneCommandCmd(unit, unit, ability);
			RunSeconds(1f);
			Assert.Equal(800, slime.real_hp);
			Assert.Equal(50, ally.real_mp);

			// Aimed at the enemy, the next turn (2 s) casts it: offense 300 * 1.5 = 450,
			// (450 - 100/2) * 80% = 320.
			App.proxy.realtimeBattleProxy.BattleAbilityEnemyOneCommandCmd(unit, App.core.currentBattleVO.enemy_unitVOs.Single(), ability);
			RunSeconds(1f);
			Assert.Equal(480, slime.real_hp);
			Assert.Equal(40, ally.real_mp);
			Assert.InRange(ally.Info(true).ability_info.Single().left_msec, 4800, 5000);

			// In its recast the ability is refused, and the next turn is a plain attack.
			App.proxy.realtimeBattleProxy.BattleAbilityEnemyOneCommandCmd(unit, App.core.currentBattleVO.enemy_unitVOs.Single(), ability);
			RunSeconds(1f);
			Assert.Equal(280, slime.real_hp);
			Assert.Equal(40, ally.real_mp);
		}

		[Fact]
		public void AtbStartsStaggeredAndFollowsTheSpeed()
		{
			var server = StartBattle(PartyUnit(), EnemyMaster(Bite()));
			PlayerUnit ally = server.player_units.Single();
			EnemyUnit slime = server.enemy_units.Single();

			// The ally waits 1 s; the slime's 1.5 s start is pushed to 1 s after the ally's,
			// and the extra second becomes its initial delay, part of its ATB bar.
			Assert.Equal(1.0, ally.next_action_at, 3);
			Assert.Equal(2.5, slime.next_action_at, 3);
			Assert.Equal(1000, slime.init_delay_msec);
			Assert.Equal(2500, slime.AtbTotalMsec());
			Assert.Equal(2500, slime.UntilNextTurnMsec(0));
			Assert.False(ally.IsActionEnable(0.99));
			Assert.True(ally.IsActionEnable(1.0));

			// After an action the bar is the plain wait again.
			slime.Action(3.0);
			Assert.Equal(4.5, slime.next_action_at, 3);
			Assert.Equal(1500, slime.AtbTotalMsec());
			Assert.Equal(500, slime.UntilNextTurnMsec(4.0));

			// A haste halves the wait of the running bar until its timer ends.
			ally.AddHasteBuffTimer(0.5, 1, true);
			Assert.Equal(0.5, ally.next_action_at, 3);
			Assert.False(ally.SpeedDownBuff());
			RunSeconds(1.1f);
			Assert.Equal(1.0, ally.action_per_sec, 3);

			// A slow lengthens it and counts as a speed down.
			slime.AddHasteBuffTimer(3.0, 5, false);
			Assert.True(slime.SpeedDownBuff());
			Assert.Equal(3000, slime.AtbTotalMsec());
		}

		[Fact]
		public void DamageFollowsOffenseDefenseAndResistance()
		{
			var server = StartBattle(PartyUnit(), EnemyMaster(Bite()));
			PlayerUnit ally = server.player_units.Single();
			EnemyUnit slime = server.enemy_units.Single();

			// (300 - 100/2) * (100 - 20)% = 200; a 50% bonus makes the offense 450.
			Assert.Equal(200, ally.CalcDamage("attr1", 0, slime, false));
			Assert.Equal(320, ally.CalcDamage("attr1", 50, slime, false));

			// Resistance buffs add to the attribute's resistance; at 100 or more nothing gets
			// through, and a hit never does less than 1.
			slime.AddResistanceBuffTimer(new List<int> { 1 }, 30, 10);
			Assert.Equal(50, slime.Resistance("attr1"));
			Assert.Equal(125, ally.CalcDamage("attr1", 0, slime, false));
			slime.AddResistanceBuffTimer(new List<int> { 1 }, 90, 10);
			Assert.Equal(1, ally.CalcDamage("attr1", 0, slime, false));

			// An offense buff is a percentage on the attribute's offense; it ends with its timer.
			ally.AddOffenseBuffTimer(new List<int> { 1 }, 20, 1);
			Assert.Equal(360, ally.OffensivePower(1));
			RunSeconds(1.1f);
			Assert.Equal(300, ally.OffensivePower(1));

			// Other attributes have their own stats: nothing here.
			Assert.Equal(0, ally.OffensePower("attr2"));
			Assert.Equal(0, slime.DefensePower("head"));

			// A skin takes damage first; HP never goes below 0.
			ally.SkinFix(150);
			ally.HpModify(new[] { -100 });
			Assert.Equal(1000, ally.real_hp);
			ally.HpModify(new[] { -100, -2000 });
			Assert.Equal(0, ally.skin_hp);
			Assert.Equal(0, ally.real_hp);
			Assert.True(ally.IsDead);
		}
	}
}
