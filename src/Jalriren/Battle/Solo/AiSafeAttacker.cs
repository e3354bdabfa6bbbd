/*
 * Chooses a cautious action for a party unit, returning null when nothing applies. After the
 * shared early stop it checks party-wide heals, then a drain and a self-heal at or below 50% HP,
 * then a single heal for the weakest ally. Attacks come only after all of these.
 */
using System.Linq;
using Jalriren.Util;

namespace Jalriren.Battle.Solo
{ 
	// AI(安全)
	// 敵の数や味方のHPを見て
	// 安全そうなら攻撃、不安なら回復を使う
	public class AiSafeAttacker : AiCommon
	{
		public AiSafeAttacker() { }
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
			// HP35％以下が２人以上なら全体回復
			var heal_all_party = availables(usableAbilities, kind_heal, new int[] { ally_all, ally_party }, order_recast_sec, false);
			// The count covers every unit in player_units, including the caster, with no IsAlive
			// filter.
			if ((heal_all_party != null) && (battle.player_units.Count(x => CompareUnitHP(x, 35.0f)) >= 2))
			{
				return heal_all_party;
			}

			// HP50％以下なら吸収
			var drain = availables(usableAbilities, kind_drain, new int[] { enemy_all, enemy_one }, order_recast_sec, false);
			if (drain != null && (CompareUnitHP(playerUnit, 50.0f)))
			{
				if (drain.target_kind == enemy_one)
				{
					targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
				}
				return drain;
			}

			// HP50％以下なら回復
			var self_heal = availables(usableAbilities, kind_heal, new int[] { ally_one, ally_self }, order_recast_sec, false);
			if (self_heal != null && CompareUnitHP(playerUnit, 50.0f))
			{
				targetUnit = playerUnit;
				return self_heal;
			}

			// HP50％以下の味方がいるなら回復
			var safeUnits = battle.player_units.Where(x => x.battle_index != playerUnit.battle_index).Where(x => x.IsAlive).Where(x => CompareUnitHP(x, 50.0f)).ToList();
			if (safeUnits.Any())
			{
				var heal = availables(usableAbilities, kind_heal, ally_one, order_recast_sec, false);
				if (heal != null)
				{
					// real_hp / max_hp is taken as a float ratio, so the ally with the lowest HP
					// fraction comes first.
					targetUnit = safeUnits.OrderBy(x => (float)x.real_hp / x.max_hp).FirstOrDefault();
					return heal;
				}
			}

			// 敵が２体以上の場合、通常攻撃で倒せるなら通常攻撃
			if (enemyNum >= 2)
			{
				if (IsNormalAttack(playerUnit))
				{
					return null;
				}
				var atk_all = availables(usableAbilities, kind_attack, enemy_one, order_mp, false);
				if (atk_all != null)
				{
					targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
					return atk_all;
				}
			}
			else
			{ // 敵が１体の場合は単体攻撃
				var atk_one = availables(usableAbilities, kind_attack, enemy_one, order_recast_sec, false);
				if (atk_one != null)
				{
					targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
					return atk_one;
				}
			}

			Utils.Log($"AiSafeAttacker.SelectAbility {playerUnit.NameId} -> {playerUnit.ai_type}");

			return null;
		}
	}
}
