/*
 * One row of the fellow list, holding a player's battle party, whose player_id the list uses to
 * find the row; Update and destructer are called by the list.
 */
using Jalriren.Battle;
using BattleInfo = Jalriren.Battle.BattleInfo;
using Jalriren.VO;

namespace Jalriren.UI.Battle
{

	public class UiBattleFellowListLow
	{
		public BattlePartyVO battlePartyVO;

		public UiBattleFellowListLow( BattlePartyVO a_battlePartyVO )
		{
			this.battlePartyVO = a_battlePartyVO;
		}

		public void Update( BattleInfo.PlayerDetail a_player )
		{
		}

		public void destructer()
		{
		}

	}
}
