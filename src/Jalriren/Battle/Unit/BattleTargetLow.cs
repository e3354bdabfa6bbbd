/*
 * Holds one selectable target for a skill or item and turns the player's pick into a battle
 * command. The constructor stores the chosen enemy or ally, or, for target_kind 11, 2, 3 or 7,
 * sets a group label and one of three group flags. SendSkillCommand and SendItemCommand first run
 * CheckStatus on the target's alive state and the battle flag. They then check the user's status,
 * pay the cost through SubMp or SubItem, send the matching realtimeBattleProxy command and set the
 * user's action_inquiry.
 */
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Battle.UI;
using UnityEngine;

namespace Jalriren.Battle.Unit
{
	public class BattleTargetLow
	{
		/// <summary>
		/// CheckStatus looks at the item only when activeAbilityVO is null.
		/// </summary>
		private ItemVO _itemVO;
		private BattleUIManager uiManager;
		
		//ターゲット情報
		public string targetName { get; private set; }
		/// <summary>
		/// Whichever unit was passed, the enemy first; it stays null, as does targetName until a
		/// label is set, for entries built without a unit.
		/// </summary>
		public UnitVOBase unitVOBase { get; private set; }
		public ActiveAbilityVO activeAbilityVO { get; private set; }
		public UnitVO allyUnitVO{ get; private set; }//味方
		public EnemyUnitVO enemyUnitVO{ get; private set; }//敵
		
		/// <summary>
		/// Set by the constructor from target_kind; the group commands are sent only when the
		/// matching flag is true.
		/// </summary>
		private bool _enemyAll;
		private bool _partyAll;
		private bool _playerAll;
		
		public BattleTargetLow(BattleUIManager a_uiManager, ActiveAbilityVO a_activeAbilityVO, ItemVO a_itemVO, EnemyUnitVO a_enemyUnitVO, UnitVO a_unitVO){
			uiManager = a_uiManager;
			activeAbilityVO = a_activeAbilityVO;
			_itemVO = a_itemVO;
			enemyUnitVO = a_enemyUnitVO;
			allyUnitVO = a_unitVO;
			
			// If both units were passed, the enemy wins.
			if(enemyUnitVO != null){
				targetName = enemyUnitVO.name;
				unitVOBase = enemyUnitVO;
			}else if(allyUnitVO != null){
				targetName = allyUnitVO.name;
				unitVOBase = allyUnitVO;
			}
			_enemyAll = false;
			_partyAll = false;
			_playerAll = false;
			
			if(activeAbilityVO != null){
				if(activeAbilityVO.target_kind == 11){
					targetName = "敵全体";
					_enemyAll = true;
				}
				if(activeAbilityVO.target_kind == 2){
					targetName = "パーティー全体";
					_partyAll = true;
				}
				if(activeAbilityVO.target_kind == 3 || activeAbilityVO.target_kind == 7){
					targetName = "味方全体";
					_playerAll = true;
				}
			}
				
			// Runs after the skill block, so an item's label replaces the skill's while flags set
			// by both stay true.
			if(_itemVO != null){
				if(_itemVO.target_kind == 11){
					targetName = "敵全体";
					_enemyAll = true;
				}
				if(_itemVO.target_kind == 2){
					targetName = "パーティー全体";
					_partyAll = true;
				}
				if(_itemVO.target_kind == 3 || _itemVO.target_kind == 7){
					targetName = "味方全体";
					_playerAll = true;
				}
			}
		}
		
		//スキルコマンド
		public void SendSkillCommand(UnitVO startUnitVO)
		{
			Util.Utils.Log ("BattleTargetLow.SendSkillCommand called");
			// When CheckStatus fails nothing happens: no sound, no cost, no command.
			if (CheckStatus () == true) {
				SkillCommand (startUnitVO, activeAbilityVO, enemyUnitVO, allyUnitVO, _enemyAll, _partyAll, _playerAll);
			}
		}
		
		//アイテムコマンド
		public void SendItemCommand(UnitVO startUnitVO)
		{
			Util.Utils.Log ("BattleTargetLow.SendItemCommand called");
			if (CheckStatus () == true) {
				ItemCommand (startUnitVO, _itemVO, enemyUnitVO, allyUnitVO, _enemyAll, _partyAll, _playerAll);
			}
		}
		
		private bool CheckStatus()
		{
			// For ability_kind 11 the rule flips: a living enemy or ally target blocks the use,
			// while for other kinds a dead one blocks it. Entries with no unit pass this part and
			// rest on the battle flag alone.
			if (activeAbilityVO != null) {
				if (activeAbilityVO.ability_kind == 11) {
					if        (enemyUnitVO != null && enemyUnitVO.alive) {
						return false;
					} else if (allyUnitVO != null && allyUnitVO.alive) {
						return false;
					}
				} else {
					if        (enemyUnitVO != null && !enemyUnitVO.alive) {
						return false;
					} else if (allyUnitVO != null && !allyUnitVO.alive) {
						return false;
					}
				}
			} else if (_itemVO != null) {
				// Same rule as the skill branch, keyed on item_type 11.
				if (_itemVO.item_type == 11) {
					if        (enemyUnitVO != null && enemyUnitVO.alive) {
						return false;
					} else if (allyUnitVO != null && allyUnitVO.alive) {
						return false;
					}
				} else {
					if        (enemyUnitVO != null && !enemyUnitVO.alive) {
						return false;
					} else if (allyUnitVO != null && !allyUnitVO.alive) {
						return false;
					}
				}
			} else {
				if        (enemyUnitVO != null && !enemyUnitVO.alive) {
					return false;
				} else if (allyUnitVO != null && !allyUnitVO.alive) {
					return false;
				}
			}

			// Checked after the target, so a finished battle blocks every command.
			if (BattlePartyVO.battle_in == false)
				return false;
			return true;
		}

		private void SkillCommand(UnitVO startUnitVO, ActiveAbilityVO a_activeAbilityVO, EnemyUnitVO a_enemyUnitVO, UnitVO a_unitVO, bool a_enemyAll, bool a_partyAll, bool a_playerAll){
			Utils.Log ("BattleTargetLow.SkillCommand called");
			// Item entries hold a null skill, so a skill command on one stops here.
			if(a_activeAbilityVO == null)return;
			
			//状態異常　スキルを使う前に使えなくなった
			if(startUnitVO.hasStun == true)return;//混乱 敵と味方の区別がない
			if(startUnitVO.hasBerserker == true)return;//狂化 敵と味方の区別がない
			if(startUnitVO.hasSilence == true && a_activeAbilityVO.magic_flg == true)return;//沈黙
			if(startUnitVO.battle_real_hp == 0)return;//攻撃する前に死んでいたら攻撃できない
			if(startUnitVO.real_mp == 0)return;//攻撃する前にMPが０になった時も攻撃できない
			
			// The sound plays once the user's status checks pass, even if no branch below sends a
			// command.
			uiManager.PlaySkillSelectSE();
			
			//単体
			if(a_activeAbilityVO.target_kind == 10 && a_enemyUnitVO != null && SubMp(a_activeAbilityVO, startUnitVO) == true){
				App.proxy.realtimeBattleProxy.BattleAbilityEnemyOneCommandCmd(startUnitVO, a_enemyUnitVO, a_activeAbilityVO);
				startUnitVO.action_inquiry = true;
			}
			//敵全体
			if(a_activeAbilityVO.target_kind == 11 ){
				if(a_enemyAll == true && SubMp(a_activeAbilityVO, startUnitVO) == true){
					App.proxy.realtimeBattleProxy.BattleAbilityEnemyAllCommandCmd(startUnitVO, a_activeAbilityVO);
					startUnitVO.action_inquiry = true;
				}
			}
			//味方単体
			if(a_activeAbilityVO.target_kind == 1 || a_activeAbilityVO.target_kind == 6 || a_activeAbilityVO.target_kind == 4){
				if(a_unitVO != null && SubMp(a_activeAbilityVO, startUnitVO) == true){
					App.proxy.realtimeBattleProxy.BattleAbilityOneCommandCmd(startUnitVO, a_unitVO, a_activeAbilityVO);
					startUnitVO.action_inquiry = true;
				}
			}
			// パーティー
			if (a_activeAbilityVO.target_kind == 2) {
				if (a_partyAll == true && SubMp(a_activeAbilityVO, startUnitVO) == true) {
					App.proxy.realtimeBattleProxy.BattleAbilityPartyAllCommandCmd(startUnitVO, a_activeAbilityVO);
					startUnitVO.action_inquiry = true;
				}
			}
			//味方全体
			if(a_activeAbilityVO.target_kind == 3 || a_activeAbilityVO.target_kind == 7){
				if(a_playerAll == true && SubMp(a_activeAbilityVO, startUnitVO) == true){
					App.proxy.realtimeBattleProxy.BattleAbilityPlayerAllCommandCmd(startUnitVO, a_activeAbilityVO);
					startUnitVO.action_inquiry = true;
				}
			}
		}
		
		//スキル消費MP計算
		public bool SubMp(ActiveAbilityVO a_activeAbilityVO,UnitVO startUnitVO){
			
			// Full SP, sp equal to sp_limit, pays the whole cost when sp_enable is set: sp drops
			// to 0 and MP is untouched. Otherwise MP pays: real_mp 30 with cost 12 leaves 18 and
			// returns true, while cost 40 returns false and changes nothing.
			if(a_activeAbilityVO.sp_enable && startUnitVO.sp == startUnitVO.sp_limit){
				startUnitVO.sp = 0;
				return true;
			}else{
				if(startUnitVO.real_mp >= a_activeAbilityVO.mp)
				{
					startUnitVO.real_mp -= a_activeAbilityVO.mp;
					return true;
				}
			}
			
			return false;
		}
		
		private void ItemCommand(UnitVO startUnitVO, ItemVO a_itemVO, EnemyUnitVO a_enemyUnitVO, UnitVO a_unitVO, bool a_enemyAll, bool a_partyAll, bool a_playerAll){
			// Skill entries pass a null item here and stop.
			if(a_itemVO == null)return;
			
			//状態異常　使う前に使えなくなった
			if(startUnitVO.hasStun == true)return;//混乱 敵と味方の区別がない
			if(startUnitVO.hasStink == true)return;//腐臭 敵と味方の区別がない
			if(startUnitVO.battle_real_hp == 0)return;//攻撃する前に死んでいたら攻撃できない
			
			//単体
			if(a_itemVO.target_kind == 1 && a_unitVO != null && SubItem(a_itemVO, startUnitVO) == true){
				App.proxy.realtimeBattleProxy.BattleItemOneCommandCmd(startUnitVO, a_unitVO, a_itemVO);
				startUnitVO.action_inquiry = true;
			}
			// パーティー
			if (a_itemVO.target_kind == 2) {
				if (a_partyAll == true && SubItem(a_itemVO, startUnitVO) == true) {
					App.proxy.realtimeBattleProxy.BattleItemPartyCommandCmd(startUnitVO, a_itemVO);
					startUnitVO.action_inquiry = true;
				}
			}
			//味方全体
			if(a_itemVO.target_kind == 3){
				if(a_playerAll == true && SubItem(a_itemVO, startUnitVO) == true){
					App.proxy.realtimeBattleProxy.BattleItemAllCommandCmd(startUnitVO, a_itemVO);
					startUnitVO.action_inquiry = true;
				}
			}
			//味方単体 味方全体
			if(a_itemVO.target_kind == 6 || a_itemVO.target_kind == 7){
				if(a_unitVO != null && SubItem(a_itemVO, startUnitVO) == true){
					App.proxy.realtimeBattleProxy.BattleItemOneCommandCmd(startUnitVO, a_unitVO, a_itemVO);
					startUnitVO.action_inquiry = true;
				}
			}
		}
		
		//アイテム消費計算
		public bool SubItem(ItemVO a_itemVO,UnitVO startUnitVO){
			
			// Finds the first battle item with the same id; stock above 0 drops by one and unit_id
			// records the user, so num 2 becomes 1. Stock 0 or no matching id returns false and
			// changes nothing.
			foreach(ItemVO itemVO in App.core.battleItemVOs){
				if(itemVO.id == a_itemVO.id){
					if(itemVO.num > 0){
						itemVO.num--;
						itemVO.unit_id = startUnitVO.id;
						return true;
					}else return false;
				}
			}
			return false;
		}
	}
}
