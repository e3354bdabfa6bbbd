/*
 * Chooses a support-first action for a party unit, returning null when nothing applies. The checks
 * run as a fixed priority list: the early stop for no enemies or a killable lone enemy, then a
 * group heal when two other living allies are at or below 50% HP. After that come a single heal at
 * 65%, self-sustain, resurrection, skin, detoxify and finally attacks. Each step returns only if
 * availables finds a usable ability of that kind; otherwise control falls through to the next
 * step.
 */
using System.Linq;
using Jalriren.Util;

namespace Jalriren.Battle.Solo
{
	// AI(回復)
	public class AiHealer : AiCommon
	{
		public AiHealer() { }
		// AIの行動を選択
		public override ActiveAbility SelectAbility(PlayerUnit playerUnit, out Unit targetUnit)
		{
			targetUnit = null;

			var battle = playerUnit.battle;
			var enemyNum = GetEnemyNum(battle);
			if (enemyNum <= 0)
			{
				return null;  // 戦闘終了している場合はnullを返して戻る
			}
			if (enemyNum == 1)
			{
				// 敵１体のとき、通常攻撃で倒せるなら通常攻撃
				if (IsNormalAttack(playerUnit))
				{
					return null;
				}
			}

			var usableAbilities = GetUsableActiveAbility(playerUnit);

			// HP50％以下の者が自分以外に２人以上いる場合、回復(パーティ)か回復(味方全体)を使う
			var safeUnits = battle.player_units
				.Where(x => x.battle_index != playerUnit.battle_index).Where(x => x.IsAlive).Where(x => CompareUnitHP(x, 50.0f)).ToList();
			if (safeUnits.Count() >= 2)
			{
				var heal_party = availables(usableAbilities, kind_heal, ally_party, order_recast_sec, false);
				if (heal_party != null) return heal_party;
				var heal_all = availables(usableAbilities, kind_heal, ally_all, order_recast_sec, false);
				if (heal_all != null) return heal_all;
			}

			// HP65％以下の者が自分以外にいる場合、回復(単体)を使う
			var safeUnits2 = battle.player_units
				.Where(x => x.battle_index != playerUnit.battle_index).Where(x => x.IsAlive).Where(x => CompareUnitHP(x, 65.0f)).ToList();
			if (safeUnits2.Any()) 
			{
				var heal_one = availables(usableAbilities, kind_heal, ally_one, order_recast_sec, false);
				if (heal_one != null)
				{
					// Aims at the ally with the lowest absolute real_hp, not the lowest
					// percentage, so an ally at 200 of 250 HP is chosen over one at 300 of 1000.
					targetUnit = safeUnits2.OrderBy(x => x.real_hp).FirstOrDefault();
					return heal_one;
				}
			}

			// 自分のHPが65％以下なら吸収か自己回復を使う
			if (CompareUnitHP(playerUnit, 65.0f))
			{
				var drain = availables(usableAbilities, kind_drain, new int[] { enemy_one, enemy_all }, order_recast_sec, false);
				if (drain != null)
				{
					if (drain.target_kind == enemy_one)
					{
						targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
					}
					return drain;
				}

				// Heals tagged ally_one or ally_self both qualify here, and either kind is aimed
				// at the caster.
				var heal_other_all = availables(usableAbilities, kind_heal, new int[] { ally_one, ally_self }, order_recast_sec, false);
				if (heal_other_all != null)
				{
					targetUnit = playerUnit;
					return heal_other_all;
				}
			}

			// 死者がいる場合、蘇生を使う
			if (battle.player_units.Count(x => x.IsDead) > 0)
			{
				// Among dead allies, the one with the highest max_hp is revived first; the
				// resurrection must carry the ally_dead target code.
				var deadTarget = battle.player_units.Where(x => x.IsDead).OrderByDescending(x => x.max_hp).FirstOrDefault();
				if (deadTarget != null)
				{
					var resurrection = availables(usableAbilities, kind_resurrection, ally_dead, order_recast_sec, false);
					if (resurrection != null)
					{
						targetUnit = deadTarget;
						return resurrection;
					}
				}
			}

			// スキンのない者がいればスキン魔法を使う
			var skinUnits = battle.player_units.Where(x => x.skin_hp <= 0).ToList();
			var skinUnit = availables(usableAbilities, kind_skin, new int[] { ally_all, ally_party }, order_recast_sec, false);
			var skinUnitOther = availables(usableAbilities, kind_skin, ally_one, order_recast_sec, false);

			// With two or more units lacking skin the group version is preferred, and with one
			// unit the single version; each falls back to the other, and a single cast goes to the
			// unit with the highest max_mp.
			if (skinUnits.Count() >= 2)
			{
				if (skinUnit != null) return skinUnit;
				if (skinUnitOther != null)
				{
					targetUnit = skinUnits.OrderByDescending(x => x.max_mp).FirstOrDefault();
					return skinUnitOther;
				}
			}
			if (skinUnits.Count() == 1)
			{
				if (skinUnitOther != null)
				{
					targetUnit = skinUnits.OrderByDescending(x => x.max_mp).FirstOrDefault();
					return skinUnitOther;
				}
				if (skinUnit != null) return skinUnit;
			}

			// 毒状態の者がいれば解毒魔法を使う
			var detoxifyUnits = battle.player_units.Where(x => x.dot_timer != null).ToList();
			var detoxifyUnit = availables(usableAbilities, kind_detoxify, new int[] { ally_all, ally_party }, order_recast_sec, false);
			var detoxifyUnitOther = availables(usableAbilities, kind_detoxify, ally_one, order_recast_sec, false);

			if (detoxifyUnits.Count() >= 2)
			{
				if (detoxifyUnit != null) return detoxifyUnit;
				if (detoxifyUnitOther != null)
				{
					targetUnit = detoxifyUnits.OrderByDescending(x => x.max_mp).FirstOrDefault();
					return detoxifyUnitOther;
				}
			}
			if (detoxifyUnits.Count() == 1)
			{
				if (detoxifyUnitOther != null)
				{
					targetUnit = detoxifyUnits.OrderByDescending(x => x.max_mp).FirstOrDefault();
					return detoxifyUnitOther;
				}
				if (detoxifyUnit != null) return detoxifyUnit;
			}

			// 敵が一体の場合は単体攻撃で攻める
			var atk_1 = availables(usableAbilities, kind_attack, enemy_one, order_recast_sec, false);
			if (enemyNum == 1 && atk_1 != null)
			{
				targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
				return atk_1;
			}

			// With several enemies an area attack is tried first, and no IsNormalAttack check is
			// made on this path.
			if (enemyNum >= 2)
			{
				// 敵が二体以上いる場合は全体攻撃、なければ単体攻撃
				var atkAll = availables(usableAbilities, kind_attack, enemy_all, order_recast_sec, false);
				if (atkAll != null) return atkAll;
				if (atk_1 != null)
				{
					targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
					return atk_1;
				}
			}

			Utils.Log($"AiHealer.SelectAbility {playerUnit.NameId} -> {playerUnit.ai_type}");

			return null;
		}
	}
}
