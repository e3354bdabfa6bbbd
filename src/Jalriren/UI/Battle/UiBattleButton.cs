/*
 * Holds the reason codes a server can give for refusing a retreat and turns them into Japanese
 * messages. Update looks up the player's own battle party and passes it to UpdateInOutButtons,
 * which returns early in a multi-party-less battle, a strong-enemy battle, or when the party index
 * is above 0.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.UI.Battle
{
	public class UiBattleButton
	{

		//退避不可
		public const int   WAIT_REJECT_REASON_PT_SIZE      = 1;
		public const int   WAIT_REJECT_REASON_HIGH_HATE    = 2;
		public const int   WAIT_REJECT_REASON_BIND         = 3;
		public const int   WAIT_REJECT_REASON_NAMED        = 4;
		public const int   WAIT_REJECT_REASON_ALREADY_WAITING = 5;

		private Text       inOutLabel     = null;

		private BattlePartyVO l_battlePartyVO = null;

		public void Update()
		{
			this.l_battlePartyVO = BattlePartyVO.FindMyParty();
			this.UpdateInOutButtons( this.l_battlePartyVO );
		}

		/// <summary>
		/// Reads the "reason" field of a LitJson body. Returns an empty string when the key is
		/// missing or the code is not one of the five constants; for example, reason 3 gives the
		/// bind message.
		/// </summary>
		public static string WaitRejectReasonLabel( JsonData a_body )
		{
			if ( a_body.Keys.Contains( "reason" ) == false )
				return string.Empty;

			switch ( (int)a_body[ "reason" ] )
			{
			case WAIT_REJECT_REASON_PT_SIZE:   return "残り１パーティーは退避できません。";
			case WAIT_REJECT_REASON_HIGH_HATE: return "敵視トップのユニットがいる場合は退避できません。";
			case WAIT_REJECT_REASON_BIND:      return "呪縛されている場合は退避できません。";
			case WAIT_REJECT_REASON_NAMED:     return "強敵は退避できません。";
			case WAIT_REJECT_REASON_ALREADY_WAITING: return "既に待機中です。";
			}

			return string.Empty;
		}

		private void UpdateInOutButtons( BattlePartyVO myParty )
		{
			//合戦時でないならば
			if ( App.core.currentBattleVO.battle_partyVOs.Count <= 1 )
				return;

			//強敵出現合戦ならば
			if ( App.core.currentBattleVO.named_encount_flg )
				return;

			//自分が訓練場にいるなら
			if(myParty.party_index > 0)
				return;
		}
	}
}
