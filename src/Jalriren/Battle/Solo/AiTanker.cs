/*
 * Picks the ability, and sometimes the target, for a unit run by this AI by walking a fixed
 * priority list and returning the first match. Taunts come first, then a group heal, then self
 * drain or heal, then healing the weakest ally, and last hate and attack abilities chosen by enemy
 * count. Each step filters the usable abilities through the base availables helper with a kind
 * predicate, a target kind value and an ordering, and treats a null result as no match. A null
 * return means no ability was chosen.
 */
namespace Jalriren.Battle.Solo
{
    using Jalriren.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AiTanker : AiCommon
    {
        public override ActiveAbility SelectAbility(PlayerUnit playerUnit, out Unit targetUnit)
        {
            // The out parameter must be set on every path, so it starts as null and stays null for
            // any pick that never assigns a target.
            targetUnit = null;
            SoloBattleServer battle = playerUnit.battle;
            int enemyNum = base.GetEnemyNum(battle);
            // With no enemies there is nothing to act on, so the method returns before building
            // any lists.
            if (enemyNum <= 0)
            {
                return null;
            }
            // One enemy plus a true IsNormalAttack ends the method at once, skipping every ability
            // check below.
            if ((enemyNum == 1) && base.IsNormalAttack(playerUnit))
            {
                return null;
            }
            List<ActiveAbility> usableActiveAbility = base.GetUsableActiveAbility(playerUnit);
            List<PlayerUnit> list2 = new List<PlayerUnit>();
            // Each enemy reports its highest-hate unit; null entries are skipped in the loop
            // below.
            IEnumerable<EnemyUnit.HighestHateUnit> enumerable = from e in battle.enemy_units select e.FindHighestHateUnit();
            foreach (EnemyUnit.HighestHateUnit highestHateUnit in enumerable)
            {
                if (highestHateUnit != null)
                {
                    PlayerUnit target = highestHateUnit.target;
                    // Collects allies other than this unit that hold some enemy's top hate.
                    // Nothing removes duplicates, so two enemies focused on the same ally add that
                    // ally twice.
                    if (target.battle_index != playerUnit.battle_index)
                    {
                        list2.Add(target);
                    }
                }
            }
            ActiveAbility item = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_taunt), 10, new Func<ActiveAbility, int>(this.order_hate), true);
            // The taunt is aimed at an ally only when there is exactly one enemy and exactly one
            // collected entry; one enemy whose top hate is ally X gives the list [X], and X
            // becomes the target.
            if (((enemyNum == 1) && (list2.Count<PlayerUnit>() == 1)) && (item != null))
            {
                targetUnit = list2.First<PlayerUnit>();
                return item;
            }
            // When the single-target taunt did not fire, the kind 11 taunt is tried and returned
            // with no target set.
            ActiveAbility ability2 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_taunt), 11, new Func<ActiveAbility, int>(this.order_hate), true);
            if (ability2 != null)
            {
                return ability2;
            }
            // Counts every player unit, this one included and with no alive check, that passes
            // CompareUnitHP with 35; a count of two or more opens the search for a heal with
            // target kind 3 or 2.
            int num3 = battle.player_units.Count<PlayerUnit>(x => base.CompareUnitHP(x, 35f));
            if (num3 >= 2)
            {
                ActiveAbility ability3 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_heal), new int[] { 3, 2 }, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (ability3 != null)
                {
                    return ability3;
                }
            }
            // When this unit passes the check with 50, a drain is tried before a heal of target
            // kind 1 or 4, which is aimed at the unit itself.
            if (base.CompareUnitHP(playerUnit, 50f))
            {
                ActiveAbility ability4 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_drain), new int[] { 10, 11 }, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (ability4 != null)
                {
                    // Only a kind 10 drain gets an enemy target, from the player's auto-target
                    // index; a kind 11 drain is returned with a null target.
                    if (ability4.target_kind == 10)
                    {
                        targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
                    }
                    return ability4;
                }
                ActiveAbility ability5 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_heal), new int[] { 1, 4 }, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (ability5 != null)
                {
                    targetUnit = playerUnit;
                    return ability5;
                }
            }
            // Keeps the other allies that are alive and pass the check with 50; any match allows a
            // kind 1 heal.
            List<PlayerUnit> list3 = battle.player_units.Where<PlayerUnit>(x => x.battle_index != playerUnit.battle_index).Where<PlayerUnit>(x => x.IsAlive).Where<PlayerUnit>(x => base.CompareUnitHP(x, 50f)).ToList<PlayerUnit>();
            if (list3.Any<PlayerUnit>())
            {
                ActiveAbility ability6 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_heal), 1, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (ability6 != null)
                {
                    // real_hp / max_hp is taken as a float ratio, so the ally with the lowest
                    // HP fraction comes first; 40/100 is chosen before 90/100.
                    targetUnit = list3.OrderBy<PlayerUnit, float>(x => (float)x.real_hp / x.max_hp).FirstOrDefault<PlayerUnit>();
                    return ability6;
                }
            }
            // Both hate variants are looked up first. With one enemy the kind 10 one goes to the
            // auto target; otherwise kind 11 wins, and kind 10 is the fallback when there are two
            // or more enemies.
            ActiveAbility ability7 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_hate), 10, new Func<ActiveAbility, int>(this.order_hate), false);
            ActiveAbility ability8 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_hate), 11, new Func<ActiveAbility, int>(this.order_hate), false);
            if ((enemyNum == 1) && (ability7 != null))
            {
                targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
                return ability7;
            }
            if (ability8 != null)
            {
                return ability8;
            }
            if ((ability7 != null) && (enemyNum >= 2))
            {
                targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
                return ability7;
            }
            // Attacks repeat the hate pattern, except the kind 10 fallback applies only with
            // exactly two enemies. With three enemies and only a kind 10 attack available, control
            // falls through to the log and returns null.
            ActiveAbility ability9 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_attack), 10, new Func<ActiveAbility, int>(this.order_hate), false);
            ActiveAbility ability10 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_attack), 11, new Func<ActiveAbility, int>(this.order_hate), false);
            if ((enemyNum == 1) && (ability9 != null))
            {
                targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
                return ability9;
            }
            if (ability10 != null)
            {
                return ability10;
            }
            if ((enemyNum == 2) && (ability9 != null))
            {
                targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
                return ability9;
            }
            // Two enemies and a true IsNormalAttack return null without writing the log line.
            if ((enemyNum == 2) && base.IsNormalAttack(playerUnit))
            {
                return null;
            }
            // Reached when no rule matched. It logs the unit's name id and AI type at INFO level
            // before returning null.
            Utils.Log(string.Format("AiTanker.SelectAbility {0} -> {1}", playerUnit.NameId, playerUnit.ai_type), Utils.LogLevel.INFO, false);
            return null;
        }
    }
}
