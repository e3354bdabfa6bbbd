/*
 * Builds the list of choices a unit can pick from when it uses one skill or item in the current
 * battle. Create checks that a user, a skill or item and a running battle exist, then clears the
 * list and picks a builder by target_kind. The skill's kind wins when both a skill and an item are
 * set. Kinds aimed at one unit add a BattleTargetLow per qualifying unit, in the order given by
 * ReAddEnemyUnits or ReAddPartyUnits, while kinds 11, 2, 3 and 7 add a single entry with no unit.
 * IsEnable runs the same guards without building anything, so a caller can ask whether the choice
 * still applies.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.Battle.UI;

namespace Jalriren.Battle.Unit
{
	public class BattleTarget
	{
		/// <summary>
		/// Its target_kind is used only when activeAbilityVO is null; item entries carry it into
		/// BattleTargetLow.
		/// </summary>
		private ItemVO _itemVO;
		private BattleUIManager uiManager;
		/// <summary>
		/// Filled by Create; GetTargetList returns this same instance, so a later Create call
		/// clears and refills what earlier callers hold.
		/// </summary>
		private List<BattleTargetLow> _targetLowList = new List<BattleTargetLow>();
		
		/// <summary>
		/// Only stores its inputs; no targets exist until Create runs.
		/// </summary>
		public BattleTarget(BattleUIManager a_battleUIManager, ActiveAbilityVO a_abilityVO, ItemVO a_itemVO, UnitVO a_startUnitVO){
			uiManager = a_battleUIManager;
			activeAbilityVO = a_abilityVO;
			_itemVO = a_itemVO;
			startUnitVO = a_startUnitVO;
		}
		
		public ActiveAbilityVO activeAbilityVO { get; private set; }
		public UnitVO startUnitVO { get; private set; }
		
		public List<BattleTargetLow> GetTargetList()
		{
			return _targetLowList;
		}
		public int GetTargetKind()
		{
			// With no skill this returns 0 even when an item is set; 0 reaches the default case of
			// both switches below.
			if(activeAbilityVO == null)return 0;
			return activeAbilityVO.target_kind;
		}
		
		//このターゲット情報が有効であるか 戦闘終了したり対象が死亡などしていたら無効 複数が死んでる場合は死亡全体を参照する
		public bool IsEnable()
		{
			if(startUnitVO == null)return false;//攻撃者がいない場合は居ないと判断
			if(activeAbilityVO == null && _itemVO == null)return false;//スキルもアイテムもない場合は居ないと判断
			if(startUnitVO.real_hp == 0)return false;//攻撃者が死んでいたら無効
			if(BattlePartyVO.BattleIn()==false)return false;//戦闘終了した
			bool result = false;
			// The skill's target kind, or the item's when there is no skill. Kinds 10 and 11 only
			// need any enemy to exist. Kinds 6 and 7 need at least one ally at 0 HP or below.
			// Kinds 1 to 4 need any active party unit. Any other kind is invalid.
			switch(activeAbilityVO != null ? activeAbilityVO.target_kind : _itemVO.target_kind){
				case 10:
				case 11:
					if(App.core.currentBattleVO.enemy_unitVOs.Count > 0)result = true;
					break;
				case 6:
				case 7:
					// Builds nothing; it only needs one ally in p_active_unitVOs at HP 0 or below.
					if(IsDeadAllyAnyone(App.core.currentBattleVO.p_active_unitVOs))result = true;
					break;
				case 1:
				case 2:
				case 3:
				case 4:
					if(App.core.currentBattleVO.p_active_unitVOs.Count > 0)result = true;
					break;
				default:
					result = false;
					break;
			}
			return result;
		}
		
		//処理できる場合はtrue
		public bool Create() 
		{
			if(startUnitVO == null)return false;//攻撃者がいない場合は居ないと判断
			if(activeAbilityVO == null && _itemVO == null)return false;//スキルもアイテムもない場合は居ないと判断
			if(startUnitVO.real_hp == 0)return false;//攻撃者が死んでいたら無効
			if(BattlePartyVO.BattleIn()==false)return false;//戦闘終了した
			// Cleared only after the guards pass, so a failed guard keeps the previous list;
			// clearing before building keeps repeated calls from stacking duplicate entries.
			_targetLowList.Clear();
			
			// The item branch runs for a target built for an item with no skill. The guard above
			// returns false when neither is set, so the last fallback is never reached.
			if(activeAbilityVO != null){
				switch(activeAbilityVO.target_kind){
					case 10:
						SkillEnemyOne(ReAddEnemyUnits());
						break;
					case 11:
						SkillEnemyAll();
						break;
					case 1:
						SkillAllyOne(ReAddPartyUnits());
						break;
					case 2:
						SkillAllyParty();
						break;
					case 3:
					case 7:
						SkillAllyAll();
						break;
					case 4:
						SkillAllySelf();
						break;
					case 6:
						SkillAllyDead(ReAddPartyUnits());
						break;
					default:
						// The list was already cleared, so an unknown kind leaves it empty as well
						// as returning false.
						return false;
				}
			}else if(_itemVO != null){
				switch(_itemVO.target_kind){
					case 10:
						ItemEnemyOne(ReAddEnemyUnits());
						break;
					case 11:
						ItemEnemyAll();
						break;
					case 1:
						ItemAllyOne(ReAddPartyUnits());
						break;
					case 2:
						ItemAllyParty();
						break;
					case 3:
					case 7:
						ItemAllyAll();
						break;
					case 4:
						ItemAllySelf();
						break;
					case 6:
						ItemAllyDead(ReAddPartyUnits());
						break;
					default:
						return false;
				}
			}else{
				SkillEnemyOne(ReAddEnemyUnits());
			}
			
			return true;
		}
		
		//ゲスト　手前
		private List<EnemyUnitVO> ReAddEnemyUnits()
		{
			// mn, rn and bn hold the list index of the enemy at pos 1, 2 and 3, or -1 when there
			// is none; a later enemy with the same pos overwrites an earlier one, and enemies with
			// any other pos are not returned.
			int mn = -1;
			int rn = -1;
			int bn = -1;
			List<EnemyUnitVO> reAddedEnemyUnitVOs = new List<EnemyUnitVO>();
			int n = 0;
			foreach(EnemyUnitVO enemyUnitVO in App.core.currentBattleVO.enemy_unitVOs){
				if(enemyUnitVO.pos == 1){
					mn = n;
				}else if(enemyUnitVO.pos == 2){
					rn = n;
				}else if(enemyUnitVO.pos == 3){
					bn = n;
				}
				n++;
			}
			// Output order is pos 1, then pos 3, then pos 2: enemies at pos 2, 1, 3 in list order
			// give rn 0, mn 1, bn 2 and the result [pos 1, pos 3, pos 2].
			if(mn >= 0){
				reAddedEnemyUnitVOs.Add(App.core.currentBattleVO.enemy_unitVOs[mn]);
			}
			if(bn >= 0){
				reAddedEnemyUnitVOs.Add(App.core.currentBattleVO.enemy_unitVOs[bn]);
			}
			if(rn >= 0){
				reAddedEnemyUnitVOs.Add(App.core.currentBattleVO.enemy_unitVOs[rn]);
			}
			
			
			return reAddedEnemyUnitVOs;
		}
		
		//自分　手前
		private List<UnitVO> ReAddPartyUnits()
		{
			// Two buckets keep each side's original order; units whose player_id equals
			// playerVO.id come first and the rest follow, so [other A, own B, own C] becomes [B,
			// C, A].
			List<UnitVO> myUnitVOs = new List<UnitVO>();
			List<UnitVO> partyUnitVOs = new List<UnitVO>();
			foreach(UnitVO unitVO in App.core.currentBattleVO.p_active_unitVOs){
				if(unitVO.player_id == App.core.playerVO.id){
					myUnitVOs.Add(unitVO);
				}else{
					partyUnitVOs.Add(unitVO);
				}
			}
			myUnitVOs.AddRange(partyUnitVOs);
			return myUnitVOs;
		}
		
		//敵単体スキルのターゲット作成
		private void SkillEnemyOne(List<EnemyUnitVO> enemyUnitVOs ){
			foreach(EnemyUnitVO enemyUnitVO in enemyUnitVOs){
				// Enemies at HP 0 or below are skipped; if none are alive the list stays empty
				// while Create still returns true.
				if(enemyUnitVO.real_hp <= 0)continue;
				BattleTargetLow target = new BattleTargetLow(uiManager, activeAbilityVO, null, enemyUnitVO, null);
				_targetLowList.Add(target);
			}
		}
		
		//敵全体スキルのターゲット作成
		private void SkillEnemyAll()
		{
			// One entry with no unit; BattleTargetLow sets its group label and flag from
			// target_kind 11.
			BattleTargetLow target = new BattleTargetLow(uiManager, activeAbilityVO, null, null, null);
			_targetLowList.Add (target);
		}
		
		//単体味方スキルのターゲット作成
		private void SkillAllyOne(List<UnitVO> unitVOs){
			foreach(UnitVO startUnitVO in unitVOs){
				// Only living allies are offered, in ReAddPartyUnits order.
				if(startUnitVO.real_hp <= 0)continue;
				BattleTargetLow target = new BattleTargetLow(uiManager, activeAbilityVO, null, null, startUnitVO);
				_targetLowList.Add(target);
			}
		}
		private void SkillAllyParty()
		{
			// Built the same way as SkillAllyAll; BattleTargetLow tells the two apart by
			// target_kind, 2 versus 3 or 7.
			BattleTargetLow target = new BattleTargetLow(uiManager, activeAbilityVO, null, null, null);
			_targetLowList.Add (target);
		}
		private void SkillAllyAll()
		{
			BattleTargetLow target = new BattleTargetLow(uiManager, activeAbilityVO, null, null, null);
			_targetLowList.Add (target);
		}
		private void SkillAllySelf()
		{
			// The entry's ally is the acting unit itself, so the single-ally command later targets
			// the user.
			BattleTargetLow target = new BattleTargetLow(uiManager, activeAbilityVO, null, null, startUnitVO);
			_targetLowList.Add (target);
		}
		
		
		private void SkillAllyDead(List<UnitVO> unitVOs)
		{
			foreach(UnitVO startUnitVO in unitVOs){
				// The opposite filter to SkillAllyOne: only allies at HP 0 or below are offered.
				if(startUnitVO.real_hp > 0)continue;
				BattleTargetLow target = new BattleTargetLow(uiManager, activeAbilityVO, null, null, startUnitVO);
				_targetLowList.Add(target);
			}
		}
		
		
		//対象が死亡しているかを判定
		private bool IsDeadAllyAnyone(List<UnitVO> unitVOs)
		{
			foreach(UnitVO startUnitVO in unitVOs){
				// Returns at the first ally at HP 0 or below; an empty list gives false.
				if(startUnitVO.real_hp <= 0)return true;
			}
			return false;
		}
		
		// アイテム
		private void ItemEnemyOne(List<EnemyUnitVO> enemyUnitVOs ){
			foreach(EnemyUnitVO enemyUnitVO in enemyUnitVOs){
				// Entries carry the item and a null skill, so BattleTargetLow takes its label and
				// status check from the item.
				BattleTargetLow target = new BattleTargetLow(uiManager, null, _itemVO, enemyUnitVO, null);
				_targetLowList.Add(target);
			}
		}
		
		//敵全体
		private void ItemEnemyAll()
		{
			BattleTargetLow target = new BattleTargetLow(uiManager, null, _itemVO, null, null);
			_targetLowList.Add (target);
		}
		
		//単体味方
		private void ItemAllyOne(List<UnitVO> unitVOs){
			foreach(UnitVO startUnitVO in unitVOs){
				if(startUnitVO.real_hp <= 0)continue;
				// Same living-only filter and order as SkillAllyOne.
				BattleTargetLow target = new BattleTargetLow(uiManager, null, _itemVO, null, startUnitVO);
				_targetLowList.Add(target);
			}
		}
		private void ItemAllyParty()
		{
			BattleTargetLow target = new BattleTargetLow(uiManager, null, _itemVO, null, null);
			_targetLowList.Add (target);
		}
		private void ItemAllyAll()
		{
			BattleTargetLow target = new BattleTargetLow(uiManager, null, _itemVO, null, null);
			_targetLowList.Add (target);
		}
		private void ItemAllySelf()
		{
			BattleTargetLow target = new BattleTargetLow(uiManager, null, _itemVO, null, startUnitVO);
			_targetLowList.Add (target);
		}
		
		
		private void ItemAllyDead(List<UnitVO> unitVOs)
		{
			foreach(UnitVO startUnitVO in unitVOs){
				// Only allies at HP 0 or below, as in SkillAllyDead.
				if(startUnitVO.real_hp > 0)continue;
				BattleTargetLow target = new BattleTargetLow(uiManager, null, _itemVO, null, startUnitVO);
				_targetLowList.Add(target);
			}
		}
	}
}
