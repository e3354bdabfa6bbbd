/*
 * Keeps one row object per player in a battle, keyed by player id. SyncAll rebuilds the list from
 * scratch. It joins the local player in a first pass and everyone else in a second, so the local
 * player's row always comes first. Join updates a row that already exists, creates one when the
 * current battle has a party for that player, and skips the player otherwise.
 */
using System.Collections.Generic;
using Jalriren.Battle;
using BattleInfo = Jalriren.Battle.BattleInfo;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.UI.Battle
{
	public class UiBattleFellowList
	{
		private List<UiBattleFellowListLow> _uiBattleFellowListLow;

		public UiBattleFellowList()
		{
			_uiBattleFellowListLow = new List<UiBattleFellowListLow>();
		}

		public void Clear()
		{
			for( var i = 0; i < _uiBattleFellowListLow.Count; i++ )
			{
				// Each row gets its destructer call before the list drops it.
				_uiBattleFellowListLow[i].destructer();
				_uiBattleFellowListLow[i] = null;
			}
			_uiBattleFellowListLow.Clear();
		}

		public void SyncAll( List< BattleInfo.PlayerDetail > a_info )
		{
			this.Clear();
			foreach ( var player in a_info )
			{
				this.Join( player, true );
			}
			foreach ( var player in a_info )
			{
				this.Join( player, false );
			}
		}

		public void Join( BattleInfo.PlayerDetail a_player, bool a_self )
		{
			var playerId = a_player.player_id;
			// a_self selects which pass this is: true admits only the local player, false only the
			// others.
			if ( a_self && playerId != App.core.playerVO.id )
				return;
			if ( a_self == false && playerId == App.core.playerVO.id )
				return;

			var fellow = SearchUiBattleFellowListLow( playerId );
			if ( fellow != null )
			{
				fellow.Update( a_player );
				return;
			}

			var battleParty = App.core.currentBattleVO.GetBattlePartyVO( playerId );
			// Players with no party in the current battle get no row.
			if ( battleParty == null )
				return;
			fellow = new UiBattleFellowListLow( battleParty );
			_uiBattleFellowListLow.Add( fellow );
			fellow.Update( a_player );
			for ( var k = 0; k < _uiBattleFellowListLow.Count; k++ )
			{
				var fellowListLow = _uiBattleFellowListLow[ k ];
				if ( fellowListLow.battlePartyVO.player_id != App.core.playerVO.id )
					break;
			}
		}

		/// <summary>
		/// Linear search by player id; returns the first match, or null when none exists.
		/// </summary>
		public UiBattleFellowListLow SearchUiBattleFellowListLow( int a_player_id )
		{
			for ( var i = 0; i < _uiBattleFellowListLow.Count; i++ )
			{
				var fellow = _uiBattleFellowListLow[ i ];
				if ( fellow.battlePartyVO.player_id == a_player_id )
					return fellow;
			}
			return null;
		}
	}
}
