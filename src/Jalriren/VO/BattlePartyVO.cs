/*
 * Represents one party in a battle and answers questions about it: whether it is in battle, wiped
 * out or targeted, and which of its units has a given battle index. The static finders search the
 * parties of Core.App.core.currentBattleVO, so they need a current battle to exist.
 * FromBattleServerJoin copies HP, MP, SP and turn timing from server Unit objects onto the
 * matching UnitVOs by battle index. BattleIn and DisableActionInquiry both start from FindMyParty,
 * which matches on the logged-in player's id. The static battle_in flag is shared by every
 * instance and changes only when BattleIn runs.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Battle;
using Jalriren.Battle.BattleInfo;
using Jalriren.Util;

namespace Jalriren.VO
{
    public class BattlePartyVO
    {
        /// <summary>
        /// Starts at -1; InBattle treats only values of 1 or more as being in battle, so both -1
        /// and 0 count as out.
        /// </summary>
        public int party_index = -1;
        public int old_party_index = -1;
        public List<UnitVO> unitVOs = new List<UnitVO>();
        public bool bBattleJoinParty = true;

		public const int CHANGE_PARTY_NONE = 0;
		public const int CHANGE_PARTY_OUT = 1;
		public const int CHANGE_PARTY_IN = 2;

		public const int IN_OUT_STATUS_NONE = 0;
		public const int IN_OUT_STATUS_OUT = 1;
		public const int IN_OUT_STATUS_IN = 2;

		public int changeParty;
		public int player_id;
		public string player_name;
		public bool knockback;
		public int in_out_status;


		/// <summary>
		/// Static, so one value is shared by all parties; it holds whatever the last BattleIn call
		/// computed.
		/// </summary>
		static public bool battle_in;

        public void init()
        {
            this.unitVOs.Clear();
        }

        public void UnitSortOrderAscending()
        {
            // Sorts in place by order, ascending. List.Sort is not stable, so units with equal
            // order may swap places.
            this.unitVOs.Sort((a, b) => a.order - b.order);
        }

        /// <summary>
        /// Linear search that returns the first unit with the given battle index, or null.
        /// </summary>
        public UnitVO SearchUnitFromBattleIndex(int a_battle_index)
        {
            for (int i = 0; i < this.unitVOs.Count; i++)
            {
                if (this.unitVOs[i].battle_index == a_battle_index)
                {
                    return this.unitVOs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// For each server unit, updates the UnitVO with the same battle index; both battle_real_hp
        /// and real_hp take unit.real_hp. Units with no match are logged and skipped, and the other
        /// fields of the UnitVOs are left alone.
        /// </summary>
        public void FromBattleServerJoin(List<Unit> a_units)
        {
            foreach (var unit in a_units)
            {
                var b_index = unit.battle_index;
                var unitVO = SearchUnitFromBattleIndex(b_index);
                if (unitVO == null)
                {
                    Utils.LogWarning("fromBattleServerJoin: unit not found " + b_index);
                    continue;
                }
                unitVO.battle_real_hp = unit.real_hp;
                unitVO.real_hp = unit.real_hp;
                unitVO.real_mp = unit.real_mp;
                unitVO.sp = unit.sp;
                unitVO.until_next_turn = unit.until_next_turn;
            }
        }

        public bool InBattle()
        {
            return (this.party_index >= 1);
        }

        /// <summary>
        /// True when no unit is alive; an empty party also counts as destroyed.
        /// </summary>
        public bool IsDestruction()
        {
            foreach (UnitVO unitVO in this.unitVOs)
            {
                if (unitVO.alive)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when at least one living unit has hate set; dead units are ignored.
        /// </summary>
        public bool IsTargeted()
        {
            foreach (UnitVO unitVO in this.unitVOs)
            {
                if (unitVO.hate && unitVO.alive)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first party in the current battle whose player_id matches, or null.
        /// </summary>
        public static BattlePartyVO FindByPlayerId(int player_id)
        {
            foreach (BattlePartyVO battlePartyVO in Core.App.core.currentBattleVO.battle_partyVOs)
            {
                if (battlePartyVO.player_id == player_id)
                {
                    return battlePartyVO;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the party holding the first unit with this battle index, searching the parties
        /// in list order; returns null if there is none.
        /// </summary>
        public static BattlePartyVO FindByBattleIndex(int battle_index)
        {
            foreach (BattlePartyVO battlePartyVO in Core.App.core.currentBattleVO.battle_partyVOs)
            {
                foreach (UnitVO unitVO in battlePartyVO.unitVOs)
                {
                    if (unitVO.battle_index == battle_index)
                    {
                        return battlePartyVO;
                    }
                }
            }
            return null;
        }

		/// <summary>
		/// Matches against Core.App.core.playerVO.id, so both the current battle and the player
		/// must already be loaded.
		/// </summary>
		public static BattlePartyVO FindMyParty()
		{
			foreach (BattlePartyVO battlePartyVO in Core.App.core.currentBattleVO.battle_partyVOs)
			{
				if (battlePartyVO.player_id == Core.App.core.playerVO.id)
				{
					return battlePartyVO;
				}
			}
			return null;
		}

		/// <summary>
		/// Sets the shared battle_in flag and returns it: false if the player has no party,
		/// otherwise the party's InBattle result.
		/// </summary>
		public static bool BattleIn()
		{
			BattlePartyVO myParty = BattlePartyVO.FindMyParty();
			if (myParty == null) {
				battle_in = false;
				return battle_in;
			}

			if (myParty.InBattle()) {
				battle_in = true;
			}
			else {
				battle_in = false;
			}
			return battle_in;
		}

		/// <summary>
		/// Clears action_inquiry on every unit of the player's party; does nothing if that party is
		/// not found.
		/// </summary>
		public static void DisableActionInquiry()
		{
			BattlePartyVO myParty = BattlePartyVO.FindMyParty();
			if( myParty == null){
				return;
			}

			foreach( UnitVO unit in myParty.unitVOs ){
				unit.action_inquiry = false;
			}

		}

	}
}
