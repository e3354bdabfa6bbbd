/*
 * Sets up the player's own unit. It marks itself as self before base initialization, creates a
 * BattleATB for its unit VO if none exists, and disposes it in Destructor. BuffNotify clears
 * action_inquiry when a taunt starts. SetPartyInfo records the unit's 1-based slot in the current
 * party.
 */
using Jalriren.Util;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Jalriren.Battle.Unit
{
	public class OwnBattleUnit : PlayerBattleUnit
	{
		public override void Initialize(BattleUnitManager a_battleUnitManager,GameObject a_parentGO,VO.UnitVO a_unitVO)
		{
			// Set before base.Initialize, so it is already true while the base initializer runs.
			_self = true;

			base.Initialize (a_battleUnitManager, a_parentGO, a_unitVO);

			if (battleATB == null){
				battleATB = new BattleATB (this._unitVO);
			}
		}

		public override void Destructor()
		{
			base.Destructor ();
			if (battleATB != null){
				battleATB.Dispose ();
				battleATB = null;
			}
		}

		protected override void Awake(){
			base.Awake();
		}

		protected override void Start(){
			base.Start();
		}

		protected override void Update(){
			base.Update();
		}

		public override void SyncUnit(BattleInfo.Unit a_unit,bool a_fromSync)
		{
			base.SyncUnit (a_unit,a_fromSync);
		}

		public override void AbilityInfo(List<BattleInfo.Ability> a_ability_infos)
		{
			base.AbilityInfo (a_ability_infos);
		}

		public override void BuffNotify(BattleInfo.Buff a_info)
		{
			base.BuffNotify(a_info);

			//挑発
			if(a_info.start && a_info.ability_kind == BATTLE_ASBILITY_KIND.TAUNT){
				_unitVO.action_inquiry = false;
			}
		}

		public void SetPartyInfo(int partyIndex,int unitIndex)
		{
			// Party 0 is the current party. Slot index 0 is stored as 1, and 0 means not in the
			// current party.
			if(partyIndex == 0){
				unitVO.current_party_index = unitIndex + 1;
				unitVO.in_current_party = true;
			}else{
				unitVO.current_party_index = 0;
				unitVO.in_current_party = false;
			}
		}
	}
}
