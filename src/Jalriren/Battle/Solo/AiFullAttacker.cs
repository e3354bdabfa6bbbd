/*
 * Picks an attack-first action for a party unit, with null meaning no ability. It stops early when
 * no enemy is alive, and prefers a drain when the unit is at or below half HP. After that it uses
 * single-target attacks against one enemy and area attacks against several. Against several
 * enemies it falls back to a single attack only when a normal hit would not finish the target.
 */
using Jalriren.Util;

namespace Jalriren.Battle.Solo
{
	// AI(全力攻撃)
	// 敵１体時は単体攻撃、敵２体以上時は全体攻撃
	public class AiFullAttacker : AiCommon
	{
		public AiFullAttacker() { }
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
			// The drain is looked up before the HP test; targetUnit is set only for single-target
			// drains, so enemy_all drains leave it null.
			var drain = availables(usableAbilities, kind_drain, new int[] { enemy_one, enemy_all }, order_recast_sec, false);
			if (CompareUnitHP(playerUnit, 50) && drain != null)
			{
				if (drain.target_kind == enemy_one)
				{
					targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
				}
				return drain;
			}

			var atk_1 = availables(usableAbilities, kind_attack, enemy_one, order_recast_sec, false);
			if (enemyNum == 1 && atk_1 != null)
			{
				targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
				return atk_1;
			}

			// Reached with one enemy when no single-target attack is usable; area attacks are not
			// tried on this path.
			if (enemyNum == 1)
			{
				return null; // 通常攻撃
			}

			var atk_all = availables(usableAbilities, kind_attack, enemy_all, order_recast_sec, false);
			if (atk_all != null)
			{
				return atk_all;
			}

			// 敵２体以上時、通常攻撃で倒せるなら通常攻撃
			if (IsNormalAttack(playerUnit))
			{
				return null;
			}

			if (atk_1 != null)
			{
				targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
				return atk_1;
			}

			Utils.Log($"AiAttacker.SelectAbility {playerUnit.NameId} -> {playerUnit.ai_type}");

			return null;
		}
	}
}
