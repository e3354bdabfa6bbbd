/*
 * Gives other battle code a read-only view of one PlayerBattleUnit: its VO stats, ATB progress and
 * buff frame. Every property reads through the stored unit at call time, so values follow later
 * SyncUnit updates. After Dispose clears the reference, any property access throws
 * NullReferenceException.
 */
using Jalriren.VO;
using System.Collections.Generic;
using Jalriren.Battle.BattleInfo;

namespace Jalriren.Battle.Unit
{
	public class PlayerBattleUnitInfo : BattleUnitInfo {
		private PlayerBattleUnit _playerBattleUnit;

		public PlayerBattleUnitInfo(PlayerBattleUnit playerBattleUnit) : base(playerBattleUnit) {
			this._playerBattleUnit = playerBattleUnit;
		}
		
		public int max_hp {
			get {
				return this._playerBattleUnit.unitVO.max_hp;
			}
		}
		
		public int max_mp {
			get {
				return this._playerBattleUnit.unitVO.max_mp;
			}
		}
		
		public int real_hp {
			get {
				return this._playerBattleUnit.unitVO.real_hp;
			}
		}
		
		public int real_mp {
			get {
				return this._playerBattleUnit.unitVO.real_mp;
			}
		}
		
		public List<ActiveAbilityVO> activeAbilityVOList {
			get {
				return this._playerBattleUnit.unitVO.active_abilities;
			}
		}
		
		/// <summary>
		/// Complement of nowPer; reading it needs battleATB to be set on the unit.
		/// </summary>
		public float leftATBPercent {
			get {
				return 1f - this._playerBattleUnit.battleATB.nowPer;
			}
		}
		
		public float nowATBPercent{
			get{
				return this._playerBattleUnit.battleATB.nowPer;
			}
		}
		
		/// <summary>
		/// Total ATB time converted from milliseconds to seconds, minus elapsed seconds. For
		/// example, 5000 ms with nowSec 1.5 gives 3.5.
		/// </summary>
		public float leftATBSec {
			get{
				return this._playerBattleUnit.unitVO.atb_total_msec/1000 - this._playerBattleUnit.battleATB.nowSec;
			}
		}
		
		public float nowATBSec {
			get{
				return this._playerBattleUnit.battleATB.nowSec;
			}
		}
		
		public string face_name {
			get {
				return this._playerBattleUnit.unitVO.face_icon_image_path;
			}
		}
		
		public string name {
			get {
				return this._playerBattleUnit.unitVO.name;
			}
		}
		
		public int current_party_index {
			get {
				return this._playerBattleUnit.unitVO.current_party_index;
			}
		}
		
		public int job_kind {
			get {
				return this._playerBattleUnit.unitVO.job_kind;
			}
		}
		
		public BattleBuffFrame buffFrame {
			get {
				return this._playerBattleUnit.buffFrame;
			}
		}

		public override void Dispose() {
			base.Dispose();
			this._playerBattleUnit = null;
		}
	}
}
