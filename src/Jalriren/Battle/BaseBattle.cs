using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.SceneController;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.Battle.Unit;
using Jalriren.Battle.UI;
using Jalriren.UI.Com;

namespace Jalriren.Battle
{
	/// <summary>
	/// The battle in progress, shared by the raid battle (events from the battle Faye channels) and
	/// the solo battles (events from the in-client SoloBattleServer). It loads the battle scene,
	/// builds the units, drives BattleUnitManager and BattleUIManager with what the server sends and,
	/// frame by frame (OnEnterFrame, called by the battle scene), tells the scene when the battle is
	/// over. Events that come before the units are built only update App.core.currentBattleVO.
	/// </summary>
	public abstract class BaseBattle : MonoBehaviour
	{
		public enum ReturnStatus
		{
			FIELD,
			HOME,
			STAY,
		}

		protected enum BattleMode
		{
			NONE,
			LOAD_SCENE,
			WAIT_CREATE_UNIT,
			WAIT_BATTLE_START,
			WAIT_SYNC_ALL,
			BATTLE_LOOP,
			BATTLE_RESULT,
			LOAD_RESULT,
			FINISH,
			JOIN_FAILD,
			SOLO_CONTINUE_YES,
			SOLO_CONTINUE_NO,
		}

		/// <summary>A raid member waits at most this long (msec) for the owner's start before joining anyway.</summary>
		const int WAIT_BATTLE_START_LIMIT = 10000;

		/// <summary>Swapping units with the carrier during a battle; off by the game's design for now.</summary>
		public static bool isEnableSwapUnit = false;

		public BattleEffects effects;

		protected IRealtimeBattleProxy _realtimeBattleProxy;
		protected BattleMode _mode = BattleMode.NONE;
		protected BattleUnitManager _battleUnitManager;
		protected BattleUIManager _battleUIManager;
		protected Scenes.ExpeditionMenu.Battle.BuffIconAsset _buffIconAsset;

		bool _isBattleFinished;
		bool _exited;
		System.Action _onSortieSuccess;
		System.Action _onSortieFailure;
		System.Action _onWaitSuccess;
		Action<JsonData> _onWaitFailure;

		bool IsRaid { get { return App.core.currentBattleVO != null && App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID; } }

		bool IsWon { get { return App.core.currentBattleVO.battleResultVO != null && App.core.currentBattleVO.battleResultVO.battle_result == BattleResultVO.RESULT_PLAYER_WON; } }

		/// <summary>True once the units of the battle scene are built.</summary>
		bool HasUnits { get { return _battleUnitManager != null && _mode != BattleMode.NONE && _mode != BattleMode.LOAD_SCENE && _mode != BattleMode.WAIT_BATTLE_START; } }

		#region scene
		/// <summary>The subclass has asked for its battle scene: the effects, whose bundles load next, are made.</summary>
		public virtual void LoadScene()
		{
			_mode = BattleMode.LOAD_SCENE;
			_exited = false;
			_isBattleFinished = false;
			effects = new BattleEffects();
		}

		/// <summary>The battle scene is loaded; its UI manager (and the unit manager it holds) are taken from it.</summary>
		protected virtual void OnLoadScene(SceneControllerBase battleScene)
		{
			_battleUIManager = battleScene.GetComponentInChildren<BattleUIManager>();
			_battleUnitManager = _battleUIManager != null ? _battleUIManager.battleUnitManager : null;
		}

		public void StartToPlayBGM()
		{
			string bgm = App.core.currentBattleVO.bgm_path;
			if (string.IsNullOrEmpty(bgm)) return;
			SoundManager.Instance.PlayBGM(bgm);
		}

		/// <summary>Builds every unit of the battle, once the bundles are loaded (with the effects of every unit); the battle goes on once all of them are ready.</summary>
		public void CreateUnits()
		{
			effects.Load(App.core.currentBattleVO);
			effects.LoadOtherEffect();
			if (_buffIconAsset != null) _battleUnitManager.buffIconAsset = _buffIconAsset;
			_battleUnitManager.CreateUnit();
			_mode = BattleMode.WAIT_CREATE_UNIT;
		}

		/// <summary>Asks the server for the whole battle; the fight starts when it answers (SyncAll).</summary>
		protected virtual void StartSyncAll()
		{
			_mode = BattleMode.WAIT_SYNC_ALL;
		}

		/// <summary>True when the server has gone silent for too long (only the raid battle watches this).</summary>
		protected virtual bool NoResponse()
		{
			return false;
		}

		/// <summary>Leaves the battle: the UI and the units are taken down. Runs once.</summary>
		public virtual void ExitPross()
		{
			if (_exited) return;
			_exited = true;
			if (_battleUIManager != null) _battleUIManager.Clear();
			if (_battleUnitManager != null) _battleUnitManager.ClearUnit();
			if (effects != null) effects.Clear();
		}

		/// <summary>
		/// Called every frame by the battle scene. Returns STAY while the battle goes on, then FIELD
		/// (solo) or HOME (raid) once it is over and its result is loaded.
		/// </summary>
		public ReturnStatus OnEnterFrame()
		{
			switch (_mode)
			{
				case BattleMode.WAIT_CREATE_UNIT:
					if (_battleUnitManager.IsCreatedUnit())
					{
						_battleUIManager.Initialize(BattleAssets.Instance.GetBattleFieldName());
						_battleUnitManager.SetPositionUnitPlayer();
						StartSyncAll();
					}
					break;
				case BattleMode.WAIT_BATTLE_START:
					var raidBattle = this as RaidBattle;
					if (raidBattle != null && (raidBattle.isBattleStarted || Utils.GetTimer() - raidBattle.waitingBattleStartCmdTime >= WAIT_BATTLE_START_LIMIT))
					{
						_mode = BattleMode.LOAD_SCENE;
						raidBattle.StartBattleJoin();
					}
					break;
				case BattleMode.WAIT_SYNC_ALL:
				case BattleMode.BATTLE_LOOP:
					UnitsEnterFrame();
					NoResponse();
					break;
				case BattleMode.BATTLE_RESULT:
					UnitsEnterFrame();
					// The result is loaded once the server has finished the battle and every
					// unit has ended its motion.
					if (_isBattleFinished && (_battleUnitManager == null || _battleUnitManager.AllUnitFinish()))
					{
						StartLoadResult();
					}
					break;
				case BattleMode.JOIN_FAILD:
					StartLoadResult();
					break;
				case BattleMode.SOLO_CONTINUE_YES:
					App.core.currentBattleVO.battleResultVO = null;
					_isBattleFinished = false;
					_mode = BattleMode.BATTLE_LOOP;
					break;
				case BattleMode.FINISH:
					// A lost solo battle stays up for a continue; AbortContinue leaves it.
					if (IsRaid || IsWon) ExitPross();
					return IsRaid ? ReturnStatus.HOME : ReturnStatus.FIELD;
				case BattleMode.SOLO_CONTINUE_NO:
					return ReturnStatus.FIELD;
			}
			return ReturnStatus.STAY;
		}

		void UnitsEnterFrame()
		{
			if (_battleUnitManager == null) return;
			_battleUnitManager.playerBattleUnitList.ForEach(u => u.onEnterFrame());
			_battleUnitManager.enemyBattleUnitList.ForEach(u => u.onEnterFrame());
		}

		/// <summary>
		/// Loads what follows the battle: a raid asks the server to finish it (rewards, units), a
		/// solo battle has saved its own result already.
		/// </summary>
		public void StartLoadResult()
		{
			if (_mode == BattleMode.LOAD_RESULT || _mode == BattleMode.FINISH) return;
			_mode = BattleMode.LOAD_RESULT;
			if (IsRaid)
			{
				App.proxy.battleProxy.Finish(() => { _mode = BattleMode.FINISH; });
			}
			else
			{
				_mode = BattleMode.FINISH;
			}
		}
		#endregion

		#region sync
		/// <summary>The whole battle: every party (their units and auto targets) and the enemy side.</summary>
		public void SyncAll(List<BattleInfo.PlayerDetail> a_info)
		{
			App.core.currentBattleVO.FromBattleServerSyncAll(a_info);
			foreach (BattleInfo.PlayerDetail playerDetail in a_info)
			{
				SyncPlayerUnits(playerDetail);
			}
			if (!HasUnits) return;
			_battleUnitManager.SetPositionUnitPlayer();
			_battleUIManager.SyncBoss();
			if (_mode == BattleMode.WAIT_SYNC_ALL)
			{
				_battleUIManager.HideLoading();
				_mode = BattleMode.BATTLE_LOOP;
			}
		}

		public void SyncPlayers(BattleInfo.PlayerDetail a_info)
		{
			App.core.currentBattleVO.FromBattleServerPlayer(a_info);
			SyncPlayerUnits(a_info);
			if (HasUnits) _battleUnitManager.SetPositionUnitPlayer();
		}

		void SyncPlayerUnits(BattleInfo.PlayerDetail a_info)
		{
			if (a_info.units != null)
			{
				a_info.units.ForEach(unit => SyncUnit(unit, true));
			}
			if (a_info.party_type == "player" && a_info.player_id == App.core.playerVO.id)
			{
				if (a_info.items != null) SyncItems(a_info.items);
				var target = new BattleInfo.NextAutoTargetInfo();
				target.player_id = a_info.player_id;
				target.target_index = a_info.target_index;
				NextAutoTarget(target);
			}
		}

		public void SyncUnit(BattleInfo.Unit a_unit)
		{
			SyncUnit(a_unit, true);
		}

		void SyncUnit(BattleInfo.Unit a_unit, bool a_fromSync)
		{
			if (!HasUnits) return;
			BattleUnitBase unit = _battleUnitManager.GetBattleUnit(a_unit.unit_type, a_unit.battle_index);
			if (unit != null) unit.SyncUnit(a_unit, a_fromSync);
		}

		public void SyncItem(BattleInfo.SyncItemInfo a_info)
		{
			if (a_info.player_id != App.core.playerVO.id || a_info.items == null) return;
			SyncItems(a_info.items);
		}

		void SyncItems(List<BattleInfo.Item> items)
		{
			foreach (BattleInfo.Item item in items)
			{
				ItemVO itemVO = App.proxy.battleProxy.GetItemVOfromCode(item.code);
				if (itemVO == null) continue;
				itemVO.num = item.num;
				itemVO.left_msec = item.left_msec;
			}
		}

		/// <summary>Players of the battle: the ones not known yet are fetched and their parties asked for.</summary>
		public void PlayerIds(List<int> a_playerIds)
		{
			var newIds = a_playerIds.Where(id => !App.core.currentBattleVO.HasPlayer(id)).ToList();
			if (newIds.Count == 0) return;
			foreach (int playerId in newIds)
			{
				var detail = new BattleInfo.PlayerDetail();
				detail.player_id = playerId;
				App.proxy.battleProxy.UpdateOtherUnits(AddPlayerUnits, detail);
			}
			_realtimeBattleProxy.BattleSyncPlayerCmd(newIds);
		}

		/// <summary>A player joins the battle; a player not known yet has its units fetched first.</summary>
		public void Join(BattleInfo.PlayerDetail a_info)
		{
			if (App.core.currentBattleVO.HasPlayer(a_info.player_id))
			{
				SyncPlayers(a_info);
				return;
			}
			App.proxy.battleProxy.UpdateOtherUnits(info => {
				AddPlayerUnits(info);
				SyncPlayers(info);
			}, a_info);
		}

		void AddPlayerUnits(BattleInfo.PlayerDetail a_info)
		{
			App.core.currentBattleVO.UpdateBattleUnits();
			if (HasUnits) _battleUnitManager.CreatePlayerUnits();
		}

		/// <summary>Parties have gone in or out of the battle.</summary>
		public void ChangeMode(List<BattleInfo.PlayerDetail> a_info)
		{
			a_info.ForEach(SyncPlayers);
		}

		/// <summary>A party is knocked out of the battle (its units play the knockback).</summary>
		public void KnockBack(BattleInfo.PlayerDetail a_info)
		{
			SyncPlayers(a_info);
		}

		/// <summary>Answer to the mode command: a battle the server has finished goes to its result.</summary>
		public void ModePsoss(int a_mode)
		{
			Utils.Log("BaseBattle.ModePsoss mode:" + a_mode, Utils.LogLevel.INFO);
			if (a_mode == BattleVO.BATTLE_MODE_FINALIZE || a_mode == BattleVO.BATTLE_MODE_FINISHED)
			{
				StartLoadResult();
			}
		}
		#endregion

		#region action
		/// <summary>
		/// A unit acts: the actor and its targets take the server's state and the actor plays the
		/// action (its targets show the effects when the motion hits).
		/// </summary>
		public virtual void Action(BattleInfo.ActionInfo a_info, bool a_after_battle_recover)
		{
			if (!HasUnits) return;
			BattleUnitBase actor = _battleUnitManager.GetBattleUnit(a_info.actor.unit_type, a_info.actor.battle_index);
			if (actor == null) return;
			actor.SyncUnit(a_info.actor, false);
			foreach (BattleInfo.Unit target in a_info.targets)
			{
				SyncUnit(target, false);
			}
			actor.Action(a_info, a_after_battle_recover);
			var playerUnit = actor as PlayerBattleUnit;
			if (playerUnit != null) _battleUIManager.Action(playerUnit.unitVO);
		}

		public void StancePrepare(BattleInfo.StancePrepareInfo a_info)
		{
			if (!HasUnits) return;
			EnemyBattleUnit enemy = _battleUnitManager.GetUnitEnemy(a_info.battle_index);
			if (enemy != null) enemy.StancePrepare(a_info);
		}

		public void HpHot(BattleInfo.HotDotInfo a_info)
		{
			if (HasUnits) _battleUnitManager.HpHot(a_info);
		}

		public void MpHot(BattleInfo.HotDotInfo a_info)
		{
			if (HasUnits) _battleUnitManager.MpHot(a_info);
		}

		public void HpBurst(BattleInfo.HpBurstInfo a_info)
		{
			if (HasUnits) _battleUnitManager.HpBurst(a_info);
		}

		public void Dot(BattleInfo.HotDotInfo a_info)
		{
			if (HasUnits) _battleUnitManager.Dot(a_info);
		}

		public void BuffNotify(BattleInfo.Buff a_info)
		{
			if (!HasUnits) return;
			BattleUnitBase unit = _battleUnitManager.GetBattleUnit(a_info.actor.unit_type, a_info.actor.battle_index);
			if (unit != null) unit.BuffNotify(a_info);
		}

		/// <summary>Enemies change form: the old forms leave the field, the new ones enter at their position.</summary>
		public void MutateEnemy(List<BattleInfo.Unit> a_units)
		{
			if (!HasUnits) return;
			foreach (BattleInfo.Unit unit in a_units)
			{
				EnemyBattleUnit enemy = _battleUnitManager.GetUnitEnemy(unit.battle_index);
				if (enemy == null) continue;
				enemy.SyncUnit(unit, true);
				if (unit.pos < 0 || unit.real_hp <= 0)
				{
					enemy.HideForMutate();
				}
				else
				{
					EnterEnemy(enemy, unit);
				}
			}
			_battleUIManager.SyncBoss();
		}

		/// <summary>An extra enemy enters the field.</summary>
		public void PopEnemy(BattleInfo.Unit a_unit)
		{
			if (!HasUnits) return;
			EnemyBattleUnit enemy = _battleUnitManager.GetUnitEnemy(a_unit.battle_index);
			if (enemy == null) return;
			enemy.SyncUnit(a_unit, true);
			EnterEnemy(enemy, a_unit);
		}

		void EnterEnemy(EnemyBattleUnit enemy, BattleInfo.Unit a_unit)
		{
			enemy.Reraise(a_unit.real_hp);
			enemy.SetInitPosition();
		}

		/// <summary>The server refused a command: the actor is synced and the cast shown on its face is cleared.</summary>
		public void CommandFailed(BattleInfo.FailedInfo a_info)
		{
			Utils.Log("BaseBattle.CommandFailed " + a_info.rejected_cmd + " " + a_info.message, Utils.LogLevel.INFO);
			if (!HasUnits) return;
			SyncUnit(a_info.actor, true);
			PlayerBattleUnit unit = _battleUnitManager.GetUnitPlayer(a_info.actor.battle_index);
			if (unit != null && a_info.actor.unit_type == BattleVO.UNIT_TYPE_PLAYER)
			{
				_battleUIManager.faceManager.CastAction(unit.unitVO, null);
			}
		}

		/// <summary>The auto target of the player's normal attacks; the player's own one is marked.</summary>
		public void NextAutoTarget(BattleInfo.NextAutoTargetInfo a_info)
		{
			if (a_info.player_id != App.core.playerVO.id || !HasUnits) return;
			EnemyBattleUnit enemy = _battleUnitManager.GetUnitEnemy(a_info.target_index);
			if (enemy == null) return;
			_battleUIManager.targetManager.SetTargetMarkOfAllEnemy(false);
			enemy.enemyUnitVO.targeted = true;
		}

		/// <summary>The player picked the auto target.</summary>
		public void SetAutoTarget(EnemyUnitVO a_enemyUnitVO)
		{
			_realtimeBattleProxy.BattleSetAutoTargetCmd(a_enemyUnitVO);
		}

		public void ChangeUnitNotify(int a_slotNo, int a_battle_index, int b_slotNo, int b_battle_index)
		{
			if (HasUnits) _battleUIManager.ChangeUnitNotify(a_slotNo, a_battle_index, b_slotNo, b_battle_index);
		}

		public void FailedChangeUnitNotify()
		{
			ShowSmokeMsg("ユニットを入れ替えできませんでした。");
		}

		public void MessageNotify(BattleInfo.MessageNotify a_info)
		{
			if (_battleUIManager != null) _battleUIManager.MessageNotify(a_info);
		}

		public void ShowSmokeMsg(string a_message)
		{
			if (_battleUIManager == null) return;
			SmokeText smokeText = _battleUIManager.GetComponent<SmokeText>();
			if (smokeText != null) smokeText.Show(a_message, null, true);
		}
		#endregion

		#region sortie / wait (raid)
		/// <summary>Sends the party into the battle; the callback that runs depends on the server's answer.</summary>
		public void SortieCmd(System.Action a_onSuccess, System.Action a_onFailure)
		{
			_onSortieSuccess = a_onSuccess;
			_onSortieFailure = a_onFailure;
			App.proxy.fayeProxy.BattleSortieCmd();
		}

		public void SortieCmdResponse(bool a_accepted)
		{
			var callback = a_accepted ? _onSortieSuccess : _onSortieFailure;
			_onSortieSuccess = null;
			_onSortieFailure = null;
			if (callback != null) callback();
		}

		/// <summary>Takes the party out of the battle; a refusal hands the server's answer to the failure callback.</summary>
		public void WaitCmd(System.Action a_onSuccess, Action<JsonData> a_onFailure)
		{
			_onWaitSuccess = a_onSuccess;
			_onWaitFailure = a_onFailure;
			App.proxy.fayeProxy.BattleWaitCmd();
		}

		public void WaitCmdResponse(bool a_accepted, JsonData a_data = null)
		{
			var onSuccess = _onWaitSuccess;
			var onFailure = _onWaitFailure;
			_onWaitSuccess = null;
			_onWaitFailure = null;
			if (a_accepted)
			{
				if (onSuccess != null) onSuccess();
			}
			else if (onFailure != null)
			{
				onFailure(a_data);
			}
		}

		/// <summary>The after-battle lot; its contents are only logged.</summary>
		public void LotCommand(JsonData a_info)
		{
			Utils.Log("BaseBattle.LotCommand " + (a_info != null ? a_info.ToJson() : "null"), Utils.LogLevel.INFO);
		}
		#endregion

		#region result
		/// <summary>
		/// The battle is decided: the result is kept on the battle VO, the won or lost effect plays
		/// and, on a win, the units play their victory. The battle ends when the server finishes it.
		/// </summary>
		public virtual void BattleResult(BattleResultVO a_info, bool a_fromFaye)
		{
			Utils.Log("BaseBattle.BattleResult result:" + a_info.battle_result + " fromServer:" + a_fromFaye, Utils.LogLevel.INFO);
			App.core.currentBattleVO.battleResultVO = a_info;
			if (_mode != BattleMode.LOAD_RESULT && _mode != BattleMode.FINISH)
			{
				_mode = BattleMode.BATTLE_RESULT;
			}
			if (!HasUnits) return;
			if (IsWon)
			{
				_battleUnitManager.playerBattleUnitList.ForEach(u => u.Won());
				if (_battleUIManager.wonEffectPrefab != null) Jalriren.Effect.EffectManager.PlayEffect(_battleUIManager.wonEffectPrefab, null, true);
			}
			else if (_battleUIManager.lostEffectPrefab != null)
			{
				Jalriren.Effect.EffectManager.PlayEffect(_battleUIManager.lostEffectPrefab, null, true);
			}
		}

		public void BattleFinished()
		{
			_isBattleFinished = true;
			if (_mode != BattleMode.LOAD_RESULT && _mode != BattleMode.FINISH)
			{
				_mode = BattleMode.BATTLE_RESULT;
			}
		}
		#endregion
	}
}
