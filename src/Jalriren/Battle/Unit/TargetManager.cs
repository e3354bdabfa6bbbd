/*
 * Turns mouse input over battle units into tap and long-tap actions and tracks a single selected
 * target unit. Each frame, Update first classifies a press: holding past a threshold makes it a
 * long tap, and releasing sooner makes it a click. It then replaces a dead enemy target with the
 * living enemy that has the lowest HP. Both gestures raycast from the main camera and pass the
 * first battle unit component found either to the toggle-select path or to the long-tap event.
 * Assigning currentTarget updates state, whose setter clears the target flag on every ally and
 * enemy VO, so only the new target's flag is set afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalriren.VO;
using System.Linq;
using Jalriren.Util;
using Jalriren.Core;

namespace Jalriren.Battle.Unit
{
	public class TargetManager : MonoBehaviour {
		public enum State {
			NotTargeted = 1,
			TargetedEnemyUnit,
			TargetedPlayerUnit,
		}

		public event System.Action<BattleUnitBase> OnClickBattleUnit;
		public event System.Action<BattleUnitBase> OnLongTapBattleUnit;

		
		
		/// <summary>
		/// Every assignment, whatever its value, clears the target flag on all ally and enemy VOs,
		/// and the currentTarget setter relies on this so that only the new target stays flagged.
		/// </summary>
		public State state 
		{
			get {
				return _state;
			}
			private set
			{
				_state = value;
				switch(_state)
				{
				case State.NotTargeted:
				case State.TargetedEnemyUnit:
				case State.TargetedPlayerUnit:
					// SetTarget時にターゲットマークをつけていたが、同フレームでスキル発動した際に、
					// 遅延して、スキルが発動ユニットではなく、ターゲットマークのついたヤツに射出されるた
					SetAllOfTargetMark (false);
					break;
				}
			}
		}
		

		/// <summary>
		/// Assigning null resets state and, through it, every target flag. Assigning an enemy or
		/// player unit selects the matching state and then flags that unit's VO. OwnBattleUnit
		/// lands in the player branch, since it is collected into a List&lt;PlayerBattleUnit&gt;
		/// below.
		/// </summary>
		public BattleUnitBase currentTarget
		{
			get
			{
				return _currentTarget;
			}
			private set 
			{
				_currentTarget
					= value;
				
				
				if(_currentTarget == null)
				{
					state = State.NotTargeted;
					return;
				}
				
				
				if(_currentTarget is EnemyBattleUnit)
				{
					state = State.TargetedEnemyUnit;
				}
				else if(_currentTarget is PlayerBattleUnit)
				{
					state = State.TargetedPlayerUnit;
				}
				else
				{
					throw new System.Exception("unknown BattleUnit.");
				}


				// This is set last, after the state setter has cleared all marks, so the new
				// target keeps its flag.
				currentTarget.unitVOBase.targeted = true;
			}
		}

		/// <summary>
		/// This drops every subscriber at once, not just one handler.
		/// </summary>
		public void ClearOnClickBattleUnit()
		{
			this.OnClickBattleUnit = null;
		}
		public void ClearOnLongTapBattleUnit()
		{
			this.OnLongTapBattleUnit = null;
		}

		
		/// <summary>
		/// The BattleUnitManager must sit on the same GameObject, because GetBattleUnit and both
		/// automatic targeting methods read unit lookups and parent objects from it.
		/// </summary>
		void Awake()
		{
			_battleUnitManager = GetComponent<BattleUnitManager>();
		}
		
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			// Input runs before the dead-target check, so a unit picked this frame is still
			// replaced if it is an enemy with no HP left.
			UpdateMouseEvent();
			
			UpdateTarget();
		}
		
		
		private void UpdateMouseEvent() {
			if (suspend) {
				return;
			}
			
			// A press records the timer value, and pressed marks a gesture that is not yet
			// decided.
			if (Input.GetMouseButtonDown (0)) {
				startTime = Utils.GetTimer ();
				pressed = true;
			}
			
			if (pressed) {
				// It's LongTap judgement.
				int currentInterval = Utils.GetTimer () - startTime;
				// Example: with a press at 1000 and the timer at 1401, the interval of 401 exceeds
				// 400, so the long tap fires once. Clearing pressed then stops the later release
				// from also counting as a click.
				if (currentInterval > LONGTAP_INTERVAL) {
					this.OnLongTap ();
					pressed = false;
					startTime = 0;
				}
			}
			
			// A release counts as a click only while pressed is still set, that is, before the
			// long-tap threshold was crossed.
			if (Input.GetMouseButtonUp (0)) {
				if (pressed) {
					OnClick();
				}
				pressed = false;
				startTime = 0;
			}
		}
		
		private void UpdateTarget() {
			// If current target is dead, go back to enemy automatic targeting.
			EnemyBattleUnit enemy = currentTarget as EnemyBattleUnit;
			// Only enemy targets are checked, so a player target stays selected even when that
			// unit is down.
			if (enemy != null && enemy.enemyUnitVO.real_hp <= 0) {
				TargetEnemyUnitAutomatically();
			}
		}
		
		/// <summary>
		/// Clearing pressed discards a gesture in progress, so a release after Resume is not taken
		/// as a click.
		/// </summary>
		public void Suspend()
		{
			this.pressed = false;
			this.suspend = true;
		}
		public void Resume()
		{
			this.suspend = false;
		}

		private void OnClick () {
			Raycast (
				(BattleUnitBase battleUnit) => {
					this.SetTargetToggle(battleUnit);
				});
		}
		private void OnLongTap () {
			Raycast (
				(BattleUnitBase battleUnit) => {
					this.LongTap(battleUnit);
				});
		}

		/// <summary>
		/// Click and long tap share this method. The callback runs only when the hit object carries
		/// a battle unit component, and other colliders just log a warning.
		/// </summary>
		private void Raycast (System.Action<BattleUnitBase> hitAction) {
			if (suspend) {
				return;
			}
			
			var ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			// MAX_DISTANCE limits the ray length, and only the nearest hit is considered.
			var hited = Physics.Raycast (ray, out hit, MAX_DISTANCE);
			
			if (hited == false) {
				return;
			}
			var hitObject = hit.transform.gameObject;
			

			// ターゲットの更新
			BattleUnitBase field = hitObject.GetComponent<EnemyBattleUnit>();
			// Components are tried in the order enemy, player, own, and the first one found wins.
			field = field ?? hitObject.GetComponent<PlayerBattleUnit>();
			field = field ?? hitObject.GetComponent<OwnBattleUnit>();
			
			
			if (field != null) {
				hitAction.Invoke (field);
			} 
			else {
				Utils.LogWarning("no hit:" + hitObject.name, false);
				return;
			}
		}
		
		private void LongTap(BattleUnitBase battleUnit)
		{
			if(OnLongTapBattleUnit != null)
			{
				OnLongTapBattleUnit(battleUnit);
			}
		}
		
		// タップしているキャラクターをターゲットにしたり、解除したりする
		private void SetTargetToggle(BattleUnitBase battleUnit)
		{
			// Tapping the current target again deselects it, while any other unit is selected and
			// announced.
			if(currentTarget == battleUnit)
			{
				// 解除
				currentTarget = null;
			}
			else
			{
				// 選択
				SetTarget(battleUnit);
			}
		}
		
		/// <summary>
		/// This goes through the currentTarget setter, so state and marks update before
		/// OnClickBattleUnit is raised. Calls from code raise the event as well as taps do.
		/// </summary>
		public void SetTarget(BattleUnitBase battleUnit)
		{
			// Debug
			Debug.logger.LogWarning("Warning", "TargetManager.SetTarget" + battleUnit.unitVOBase.name);
			
			currentTarget = battleUnit;
			
			if(OnClickBattleUnit != null)
			{
				OnClickBattleUnit(battleUnit);
			}
		}

		/// <summary>
		/// Nothing happens when the description cannot be resolved to a unit.
		/// </summary>
		public void SetTarget(BattleTargetLow a_targetLow)
		{
			BattleUnitBase battleUnit = this.GetBattleUnit (a_targetLow);
			if (battleUnit == null) {
				return;
			}
			this.SetTarget (battleUnit);
		}

		/// <summary>
		/// Returns null when the description, its unit VO or its ability VO is missing. Otherwise,
		/// the ability's ally-target kind decides whether battle_index is looked up among player
		/// units or enemy units.
		/// </summary>
		private BattleUnitBase GetBattleUnit(BattleTargetLow targetLow) {
			if (targetLow == null) {
				return null;
			}
			
			if (targetLow.unitVOBase == null) {
				return null;
			}
			
			if (targetLow.activeAbilityVO == null) {
				return null;
			}

			if (targetLow.activeAbilityVO.IsAllyTargetKind () ) {
				return _battleUnitManager.GetUnitPlayer (targetLow.unitVOBase.battle_index) ;
			}
			else {
				return _battleUnitManager.GetUnitEnemy (targetLow.unitVOBase.battle_index) ;
			}
		}

		/// <summary>
		/// This walks every unit of every battle party, not only the active ones.
		/// </summary>
		public void SetTargetMarkOfAllAlly(bool a_targeted)
		{
			foreach(BattlePartyVO v in App.core.currentBattleVO.battle_partyVOs)
			{
				foreach(UnitVO w in v.unitVOs)
				{
					w.targeted = a_targeted;
				}
			}
		}

		private void SetAllOfTargetMark(bool a_targeted)
		{
			this.SetTargetMarkOfAllAlly (a_targeted);
			this.SetTargetMarkOfAllEnemy (a_targeted);
		}
		
		
		/// <summary>
		/// Only the party returned by FindMyParty is touched.
		/// </summary>
		public void SetTargetMarkOfMyParty(bool a_targeted)
		{
			BattlePartyVO v = BattlePartyVO.FindMyParty ();
			foreach(UnitVO w in v.unitVOs)
			{
				w.targeted = a_targeted;
			}
		}
		
		public void SetTargetMarkOfAllEnemy(bool a_targeted)
		{
			foreach(EnemyUnitVO v in App.core.currentBattleVO.enemy_unitVOs)
			{
				v.targeted = a_targeted;
			}
		}
		
		/// <summary>
		/// Only units whose alive flag is false change, and living allies keep their current mark.
		/// </summary>
		public void SetTargetMarkOfAllyDead(bool a_targeted)
		{
			foreach(BattlePartyVO v in App.core.currentBattleVO.battle_partyVOs)
			{
				foreach(UnitVO w in v.unitVOs)
				{
					if(!w.alive)
					{
						w.targeted = a_targeted;
					}
				}
			}
		}
		
		/// <summary>
		/// 敵の一番HPの低いユニットをターゲットに設定
		/// </summary>
		public BattleUnitBase TargetEnemyUnitAutomatically() 
		{
			var enemyUnitVOs = App.core.currentBattleVO.enemy_unitVOs;
			if (enemyUnitVOs == null) {
				return null;
			}
			
			// 生きている対象に絞る
			// 対象がゼロならアウトー、処理を抜ける
			var alive_enemy_unitVOs = enemyUnitVOs.Where(vo => vo.alive).OrderBy(vo => vo.battle_real_hp);
			// With no enemy alive the target is cleared, which resets state and every mark.
			if (alive_enemy_unitVOs.Count() == 0) {
				currentTarget = null;
				return null;
			}
			
			
			// The first entry has the lowest HP. OrderBy is stable, so for HPs 30, 12, 12 the
			// earlier of the two 12s is chosen.
			EnemyUnitVO hpLowestEnemyUnitVO = alive_enemy_unitVOs.First();
			GameObject enemyUnitsGO = _battleUnitManager.enemyUnitsGO;

			var enemyBattleUnits = new List<EnemyBattleUnit>(enemyUnitsGO.GetComponentsInChildren<EnemyBattleUnit>());

			// The VO is matched to its scene unit by battle_index, and going through SetTarget
			// also raises OnClickBattleUnit.
			SetTarget(enemyBattleUnits.FirstOrDefault( unit => unit.unitVOBase.battle_index == hpLowestEnemyUnitVO.battle_index));

			return currentTarget;
		}
		
		/// <summary>
		/// 味方の一番HPが減っているユニットを回復対象に設定
		/// </summary>
		public BattleUnitBase TargetPlayerUnitAutomatically() 
		{
			var enemyUnitVOs = App.core.currentBattleVO.enemy_unitVOs;
			if (enemyUnitVOs == null) {
				return null;
			}
			
			// Allies are ordered by missing HP (max_hp minus battle_real_hp), largest first. For
			// example, 80/100 and 50/60 give 20 and 10, so the first unit is picked.
			var activeUnitVOs = App.core.currentBattleVO.p_active_unitVOs.Where(vo => vo.alive).OrderByDescending(vo => vo.max_hp - vo.battle_real_hp);

			if (activeUnitVOs.Count() == 0) {
				return null;
			}

			UnitVO hpLowestPlayerUnitVO = activeUnitVOs.First();
			GameObject playerUnitsGO = _battleUnitManager.playerUnitsGO;

			var enemyBattleUnits = new List<PlayerBattleUnit>();
			enemyBattleUnits.AddRange(playerUnitsGO.GetComponentsInChildren<PlayerBattleUnit>());
			// OwnBattleUnit components are added so the player's own unit can be chosen, and
			// matching here uses the VO id rather than battle_index.
			enemyBattleUnits.AddRange(playerUnitsGO.GetComponentsInChildren<OwnBattleUnit>());

			// This is assigned directly instead of through SetTarget, so OnClickBattleUnit is not
			// raised here.
			currentTarget = enemyBattleUnits.FirstOrDefault (unit => unit.unitVOBase.id == hpLowestPlayerUnitVO.id);

			return currentTarget;
		}


		BattleUnitManager _battleUnitManager;
		BattleUnitBase _currentTarget;
		public Vector3 currentTargetPosition = new Vector3();
		private State _state;
		/// <summary>
		/// Holds the Utils.GetTimer value at the last press, compared against LONGTAP_INTERVAL.
		/// </summary>
		private int startTime;
		private bool pressed;
		/// <summary>
		/// Set by Suspend, this blocks both gesture tracking and raycasts.
		/// </summary>
		private bool suspend;
		
		

		private const int MAX_DISTANCE = 100;
		/// <summary>
		/// The threshold for the held interval, in the units returned by Utils.GetTimer.
		/// </summary>
		private const int LONGTAP_INTERVAL = 400;
	}
}
