/*
 * Forwards solo battle commands from the shared realtime battle interface to a SoloBattleClient.
 * CreateClient must run before any command method, because the client field starts null and each
 * method calls it directly. Every int-returning command returns 0 whatever the client does, and
 * HandleMessage and BattleSyncPlayerCmd do nothing.
 */
using System.Collections.Generic;
using Jalriren.Battle;
using Jalriren.Util;
using Jalriren.VO;

namespace Jalriren.Proxy
{
	public class SoloRealtimeBattleProxy : BaseProxy, IRealtimeBattleProxy
	{
		/// <summary>
		/// Stays null until CreateClient is called, and is replaced on each call.
		/// </summary>
		private SoloBattleClient _battleClient = null;

		public SoloRealtimeBattleProxy ()
		{
		}

		public SoloBattleClient battleClient {
			get {
				return _battleClient;
			}
		}

		/// <summary>
		/// Each call builds a new client bound to the given server, and the previous client is
		/// dropped.
		/// </summary>
		public void CreateClient (SoloBattleServer soloBattleServer)
		{
			_battleClient = new SoloBattleClient (soloBattleServer);
		}

		/// <summary>
		/// Has an empty body, so there is no message processing in this proxy.
		/// </summary>
		public void HandleMessage ()
		{
		}

		/// <summary>
		///  戦闘開始報告
		/// </summary>
		public int BattleStartCmd ()
		{
			_battleClient.BattleStart ();
			return 0;
		}

		public void BattleSurrenderCmd ()
		{
			_battleClient.BattleSurrender ();
		}

		/// <summary>
		///  バトルログ要求
		/// </summary>
		public void BattleSyncAllCmd ()
		{
			_battleClient.SyncAllCmd ();
		}

		/// <summary>
		/// The target ids are ignored, and no sync request is sent.
		/// </summary>
		public void BattleSyncPlayerCmd (List<int> target_player_ids)
		{
		}

		public void BattlePlayerIdsCmd ()
		{
			_battleClient.PlayerIdsCmd ();
		}

		/// <summary>
		/// スキルコマンドの送信
		/// </summary>
		public int BattleAttackSelectedTargetCmd (UnitVO a_unitVO, UnitVO a_target_unitVO)
		{
			_battleClient.BattleAttackSelectedTargetCmd (a_unitVO, a_target_unitVO);
			return 0;
		}

		/// <summary>
		/// アイテムコマンドの送信
		/// </summary>
		public int BattleItemOneCommandCmd (UnitVO a_unitVO, UnitVO a_target_unitVO, ItemVO a_itemVO)
		{
			_battleClient.BattleItemOneCommandCmd (a_unitVO, a_target_unitVO, a_itemVO);
			return 0;
		}

		public int BattleItemPartyCommandCmd (UnitVO a_unitVO, ItemVO a_itemVO)
		{
			_battleClient.BattleItemPartyCommandCmd (a_unitVO, a_itemVO);
			return 0;
		}

		public int BattleItemAllCommandCmd (UnitVO a_unitVO, ItemVO a_itemVO)
		{
			_battleClient.BattleItemAllCommandCmd (a_unitVO, a_itemVO);
			return 0;
		}

		/// <summary>
		/// スキルコマンドの送信
		/// </summary>
		public int BattleAbilityEnemyOneCommandCmd (UnitVO a_unitVO, EnemyUnitVO a_enemyUnitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			_battleClient.BattleAbilityEnemyOneCommandCmd (a_unitVO, a_enemyUnitVO, a_activeAbilityVO);
			return 0;
		}

		/// <summary>
		/// スキルコマンドの送信
		/// </summary>
		public int BattleAbilityEnemyAllCommandCmd (UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			_battleClient.BattleAbilityEnemyAllCommandCmd (a_unitVO, a_activeAbilityVO);
			return 0;
		}

		/// <summary>
		/// スキルコマンドの送信
		/// </summary>
		public int BattleAbilityOneCommandCmd (UnitVO a_unitVO, UnitVO a_target_unitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			_battleClient.BattleAbilityOneCommandCmd (a_unitVO, a_target_unitVO, a_activeAbilityVO);
			return 0;
		}

		/// <summary>
		/// スキルコマンドの送信
		/// </summary>
		public int BattleAbilityPartyAllCommandCmd (UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			_battleClient.BattleAbilityPartyAllCommandCmd (a_unitVO, a_activeAbilityVO);
			return 0;
		}

		/// <summary>
		/// スキルコマンドの送信
		/// </summary>
		public int BattleAbilityPlayerAllCommandCmd (UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			_battleClient.BattleAbilityPlayerAllCommandCmd (a_unitVO, a_activeAbilityVO);
			return 0;
		}

		public int BattleSetAutoTargetCmd (EnemyUnitVO a_enemyUnitVO)
		{
			// Forwards to the client's BattleSetAutoTargetCommand, whose name differs from this
			// method's.
			_battleClient.BattleSetAutoTargetCommand (a_enemyUnitVO);
			return 0;
		}

		public int SetAICmd (bool is_set)
		{
			_battleClient.SetAICmd (is_set);
			return 0;
		}

		/// <summary>
		/// ユニット位置の変更コマンドの送信
		/// </summary>
		public int BattleChangeUnitCmd (int a_slotNo, int a_battle_index, int b_slotNo, int b_battle_index)
		{
			// Both slot and battle index pairs are passed in the same a-then-b order.
			_battleClient.BattleChangeUnitCmd (a_slotNo, a_battle_index, b_slotNo, b_battle_index);
			return 0;
		}

	}
}
