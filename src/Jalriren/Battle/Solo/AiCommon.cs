/*
 * Shared helpers for the solo-battle party AI: subclasses override SelectAbility and build their
 * choice from these checks. GetUsableActiveAbility first narrows a unit's abilities to those it
 * can cast right now. availables then filters that list with one kind predicate and a set of
 * target codes, sorts it with an order_ function and returns the first match. The kind_ predicates
 * read ability_kind and, for paired effects, the sign of bonus1, while the constants below are
 * compared with ability.target_kind. Every check reads live state through playerUnit.battle, and
 * nothing is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Util;

namespace Jalriren.Battle.Solo
{
	// AI共通
	public class AiCommon
	{
		/// <summary>
		/// Target codes compared with ActiveAbility.target_kind by IsTarget; the ally codes select
		/// heal, skin, detoxify and resurrection abilities in the subclasses.
		/// </summary>
		protected const int ally_one = 1;
		protected const int ally_party = 2;
		protected const int ally_all = 3;
		protected const int ally_self = 4;
		protected const int ally_dead = 6;

		/// <summary>
		/// Enemy target codes; enemy_one is also compared with ability_kind by kind_offence_up and
		/// kind_offence_down.
		/// </summary>
		protected const int enemy_one = 10;
		protected const int enemy_all = 11;

		public AiCommon() { }
		// AIの行動を選択
		public virtual ActiveAbility SelectAbility(PlayerUnit playerUnit, out Unit targetUnit)
		{
			// The base version only logs the unit's name and AI type, and returns null with a null
			// target; subclasses replace it.
			targetUnit = null;

			Utils.Log($"AiCommon.SelectAbility {playerUnit.NameId} -> {playerUnit.ai_type}");

			return null;
		}

		// 対象の敵を通常攻撃で倒せるならtrue
		protected bool IsNormalAttack(PlayerUnit playerUnit)
		{
			EnemyUnit targetEnemy = playerUnit.battle.TargetEnemy(playerUnit.target_battle_index);
			// True only when this unit's target enemy has strictly less HP than one normal hit:
			// with real_hp 50, a damage of 50 gives false and 51 gives true.
			if (targetEnemy.real_hp < GetNormalAttackDamage(playerUnit, targetEnemy))
			{
				return true;
			}
			return false;
		}

		// 敵の数
		protected int GetEnemyNum(SoloBattleServer battle)
		{
			return battle.AliveEnemyUnits.Count();
		}

		protected List<ActiveAbility> GetUsableActiveAbility(PlayerUnit playerUnit)
		{
			// Keeps, in their stored order, the unit's active abilities that pass IsUsableAbility;
			// an empty result makes every later availables call return null.
			return playerUnit.active_abilities.Where(x => IsUsableAbility(playerUnit, x)).ToList();
		}

		protected bool IsUsableAbility(PlayerUnit playerUnit, ActiveAbility ability)
		{
			// The checks run in order and the first failure rejects the ability: magic while
			// silenced, then an MP cost above current MP (equal MP is enough), then the
			// weapon-attribute rule for offence-up, then the recast timer.
			if (playerUnit.silence_flg && ability.magic_flg)
			{
				return false;
			}
			if (playerUnit.real_mp < ability.mp)
			{
				return false;
			}
			if (kind_offence_up(ability))
			{
				// An offence-up ability counts only when one of its bonus1_attrs, prefixed with
				// "attr", equals the weapon_attr string; for example, an attr of 2 must meet a
				// weapon_attr of "attr2".
				var has_attr = ability.bonus1_attrs.Any(attr => ("attr" + attr) == playerUnit.weapon_attr);
				if (!has_attr)
				{
					return false;
				}
			}
			// Cast readiness is decided by IsEnableCast against the battle's current timer value.
			var now = playerUnit.battle.battleTimer;
			return ability.IsEnableCast(now);
		}

		protected bool CompareUnitHP(Unit unit, float ratio)
		{
			// True when HP as a percentage of max_hp is at or below ratio; real_hp is scaled by
			// 100f first, so the division is done in float. For example, 40 of 120 HP gives 33.3,
			// which passes a ratio of 35 but not 30.
			return (unit.real_hp * 100f / unit.max_hp) <= ratio;
		}

		// 通常攻撃ダメージを取得
		protected int GetNormalAttackDamage(PlayerUnit playerUnit, EnemyUnit enemyUnit)
		{
			string atkAttr = playerUnit.weapon_attr;
			// Estimates one plain hit by calling CalcDamage with the weapon's attribute string and
			// fixed 0 and false arguments; IsNormalAttack compares the result with the enemy's HP.
			int damage = playerUnit.CalcDamage(atkAttr, 0, enemyUnit, false);
			return damage;
		}

		protected bool PickAbilityKind(ActiveAbility ability, ActiveAbilityConst.ABILITY_KIND ability_kind)
		{
			// ability_kind is stored as an int, so the enum is cast before comparing; the kind_
			// helpers without a bonus1 test delegate here.
			return ability.ability_kind == (int)ability_kind;
		}

		protected bool kind_attack(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.attack);
		}

		protected bool kind_resist_up(ActiveAbility ability)
		{
			// The sign of bonus1 tells up from down; a bonus1 of zero matches neither.
			return ability.ability_kind == (int)ActiveAbilityConst.ABILITY_KIND.resist && ability.bonus1 > 0;
		}

		protected bool kind_resist_down(ActiveAbility ability)
		{
			return ability.ability_kind == (int)ActiveAbilityConst.ABILITY_KIND.resist && ability.bonus1 < 0;
		}

		protected bool kind_heal(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.heal);
		}

		protected bool kind_drain(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.drain);
		}

		protected bool kind_hate(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.target_ratio);
		}

		protected bool kind_haste(ActiveAbility ability)
		{
			// The same sign rule as resist applies: a speed ability with a positive bonus1 is
			// haste, a negative one is slow, and zero is neither.
			return ability.ability_kind == (int)ActiveAbilityConst.ABILITY_KIND.speed && ability.bonus1 > 0;
		}

		protected bool kind_slow(ActiveAbility ability)
		{
			return ability.ability_kind == (int)ActiveAbilityConst.ABILITY_KIND.speed && ability.bonus1 < 0;
		}

		protected bool kind_offence_up(ActiveAbility ability)
		{
			// Compares ability_kind with the enemy_one constant (10); bonus1 above zero marks up,
			// below zero down.
			return ability.ability_kind == enemy_one && ability.bonus1 > 0;
		}

		protected bool kind_offence_down(ActiveAbility ability)
		{
			return ability.ability_kind == enemy_one && ability.bonus1 < 0;
		}

		protected bool kind_resurrection(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.resurrection);
		}

		protected bool kind_poison(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.poison);
		}

		protected bool kind_detoxify(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.detoxify);
		}

		protected bool kind_stun(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.stun);
		}

		protected bool kind_taunt(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.taunt);
		}

		protected bool kind_skin(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.skin);
		}

		protected bool kind_anti_regene(ActiveAbility ability)
		{
			return PickAbilityKind(ability, ActiveAbilityConst.ABILITY_KIND.anti_regene);
		}

		protected ActiveAbility availables(List<ActiveAbility> usableAbilities, System.Func<ActiveAbility, bool> abilityKindFunc, int target_kind, System.Func<ActiveAbility, int> orderByFunc, bool order = true)
		{
			// Overload for a single target code; it wraps the code in a one-element array.
			return availables(usableAbilities, abilityKindFunc, new int[] { target_kind }, orderByFunc, order);
		}

		protected ActiveAbility availables(List<ActiveAbility> usableAbilities, System.Func<ActiveAbility, bool> abilityKindFunc, int[] target_kinds, System.Func<ActiveAbility, int> orderByFunc, bool order = true)
		{
			// Filters by kind and target code, then sorts by orderByFunc ascending when order is
			// true and descending otherwise, and returns the first match or null. The subclasses
			// pass order false with order_recast_sec, so between usable heals with 10 and 30
			// second recasts the 30-second one wins. Equal keys keep list order because LINQ
			// ordering is stable.
			var query = usableAbilities.Where(abilityKindFunc).Where(x => IsTarget(x, target_kinds));
			var orderedQuery = order ? query.OrderBy(orderByFunc) : query.OrderByDescending(orderByFunc);
			return orderedQuery.FirstOrDefault();
		}

		protected bool IsTarget(ActiveAbility ability, int target_kind)
		{
			return IsTarget(ability, new int[] { target_kind });
		}

		protected bool IsTarget(ActiveAbility ability, int[] target_kinds)
		{
			// True if the ability's target_kind equals any of the given codes; an empty array
			// gives false.
			return target_kinds.Any(a => a == ability.target_kind);
		}

		/// <summary>
		/// Sort keys for availables; each returns one int field of the ability.
		/// </summary>
		protected int order_mp(ActiveAbility ability)
		{
			return ability.mp;
		}

		protected int order_recast_sec(ActiveAbility ability)
		{
			return ability.recast_sec;
		}

		protected int order_hate(ActiveAbility ability)
		{
			return ability.hate;
		}

		protected int order_bonus1(ActiveAbility ability)
		{
			return ability.bonus1;
		}
	}
}
