using System.Collections.Generic;
using Jalriren.VO;

namespace Jalriren.Proxy
{
	/// <summary>
	/// Commands of the battle in progress: FayeProxy publishes them to the raid battle's Faye
	/// channel, SoloRealtimeBattleProxy hands them to the in-client SoloBattleServer.
	/// AppProxy.realtimeBattleProxy gives the one for the current battle.
	/// </summary>
	public interface IRealtimeBattleProxy
	{
		int BattleStartCmd();
		void BattleSyncAllCmd();
		void BattleSyncPlayerCmd(List<int> target_player_ids);
		int BattleSetAutoTargetCmd(EnemyUnitVO a_enemyUnitVO);
		int SetAICmd(bool is_set);
		int BattleItemOneCommandCmd(UnitVO a_unitVO, UnitVO a_target_unitVO, ItemVO a_itemVO);
		int BattleItemPartyCommandCmd(UnitVO a_unitVO, ItemVO a_itemVO);
		int BattleItemAllCommandCmd(UnitVO a_unitVO, ItemVO a_itemVO);
		int BattleAbilityEnemyOneCommandCmd(UnitVO a_unitVO, EnemyUnitVO a_enemyUnitVO, ActiveAbilityVO a_activeAbilityVO);
		int BattleAbilityEnemyAllCommandCmd(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO);
		int BattleAbilityOneCommandCmd(UnitVO a_unitVO, UnitVO a_target_unitVO, ActiveAbilityVO a_activeAbilityVO);
		int BattleAbilityPartyAllCommandCmd(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO);
		int BattleAbilityPlayerAllCommandCmd(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO);
		int BattleChangeUnitCmd(int a_slotNo, int a_battle_index, int b_slotNo, int b_battle_index);
	}
}
