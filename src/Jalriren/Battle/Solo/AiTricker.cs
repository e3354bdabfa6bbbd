/*
 * Picks an ability for a unit run by this AI by trying debuffs in a fixed order: stun,
 * anti-regene, slow and offence down, then plain attacks. For each debuff it gathers the enemies
 * that do not already carry that effect. The kind 11 version is tried only when there are two or
 * more enemies and at least two of them are unaffected. Otherwise the kind 10 version is aimed at
 * the unaffected enemy with the highest real_hp. Every debuff lookup orders its candidates by
 * recast seconds.
 */
namespace Jalriren.Battle.Solo
{
    using Jalriren.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AiTricker : AiCommon
    {
        public override ActiveAbility SelectAbility(PlayerUnit playerUnit, out Unit targetUnit)
        {
            // The target starts as null, so kind 11 picks return without a target.
            targetUnit = null;
            SoloBattleServer battle = playerUnit.battle;
            int enemyNum = base.GetEnemyNum(battle);
            // With no enemies the method returns before any lookup.
            if (enemyNum <= 0)
            {
                return null;
            }
            // One enemy plus a true IsNormalAttack returns null before any ability is examined.
            if ((enemyNum == 1) && base.IsNormalAttack(playerUnit))
            {
                return null;
            }
            List<ActiveAbility> usableActiveAbility = base.GetUsableActiveAbility(playerUnit);
            // Enemies without stun_flag both gate the group stun and supply the single-stun
            // target.
            List<EnemyUnit> list2 = battle.enemy_units.Where<EnemyUnit>(x => !x.stun_flag).ToList<EnemyUnit>();
            ActiveAbility item = null;
            // Three enemies with one stunned leave two unstunned, so the kind 11 stun is tried.
            if ((enemyNum >= 2) && (list2.Count >= 2))
            {
                item = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_stun), 11, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (item != null)
                {
                    return item;
                }
            }
            // enemyNum is at least 1 by this point, so this block always runs.
            if (enemyNum >= 1)
            {
                item = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_stun), 10, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (item != null)
                {
                    // The unstunned enemy with the most real_hp is chosen, so 300 wins over 120.
                    // If every enemy is stunned, FirstOrDefault gives null and the stun is still
                    // returned without a target.
                    targetUnit = list2.OrderByDescending<EnemyUnit, int>(x => x.real_hp).FirstOrDefault<EnemyUnit>();
                    return item;
                }
            }
            // Same pattern as the stun, keyed on enemies whose anti_hot_flag is not set.
            List<EnemyUnit> list3 = battle.enemy_units.Where<EnemyUnit>(x => !x.anti_hot_flag).ToList<EnemyUnit>();
            item = null;
            if ((enemyNum >= 2) && (list3.Count >= 2))
            {
                item = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_anti_regene), 11, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (item != null)
                {
                    return item;
                }
            }
            if (enemyNum >= 1)
            {
                item = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_anti_regene), 10, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (item != null)
                {
                    targetUnit = list3.OrderByDescending<EnemyUnit, int>(x => x.real_hp).FirstOrDefault<EnemyUnit>();
                    return item;
                }
            }
            // Same pattern again, keeping the enemies for which SpeedDownBuff is false.
            List<EnemyUnit> list4 = battle.enemy_units.Where<EnemyUnit>(x => !x.SpeedDownBuff()).ToList<EnemyUnit>();
            item = null;
            if ((enemyNum >= 2) && (list4.Count >= 2))
            {
                item = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_slow), 11, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (item != null)
                {
                    return item;
                }
            }
            if (enemyNum >= 1)
            {
                item = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_slow), 10, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (item != null)
                {
                    targetUnit = list4.OrderByDescending<EnemyUnit, int>(x => x.real_hp).FirstOrDefault<EnemyUnit>();
                    return item;
                }
            }
            // Last debuff pass, keeping the enemies for which OffenseDownBuff is false.
            List<EnemyUnit> list5 = battle.enemy_units.Where<EnemyUnit>(x => !x.OffenseDownBuff()).ToList<EnemyUnit>();
            item = null;
            if ((enemyNum >= 2) && (list5.Count >= 2))
            {
                item = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_offence_down), 11, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (item != null)
                {
                    return item;
                }
            }
            if (enemyNum >= 1)
            {
                item = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_offence_down), 10, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (item != null)
                {
                    targetUnit = list5.OrderByDescending<EnemyUnit, int>(x => x.real_hp).FirstOrDefault<EnemyUnit>();
                    return item;
                }
            }
            // The kind 10 attack is looked up once and serves two paths: the only pick against a
            // single enemy, or the fallback after kind 11 when there are two or more enemies.
            ActiveAbility ability5 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_attack), 10, new Func<ActiveAbility, int>(this.order_recast_sec), false);
            if ((enemyNum == 1) && (ability5 != null))
            {
                targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
                return ability5;
            }
            if (enemyNum >= 2)
            {
                ActiveAbility ability6 = base.availables(usableActiveAbility, new Func<ActiveAbility, bool>(this.kind_attack), 11, new Func<ActiveAbility, int>(this.order_recast_sec), false);
                if (ability6 != null)
                {
                    return ability6;
                }
                if (ability5 != null)
                {
                    targetUnit = battle.TargetEnemy(playerUnit.player.auto_target_battle_index);
                    return ability5;
                }
            }
            // Reached when no ability matched. It logs the unit's name id and AI type at INFO
            // level before returning null.
            Utils.Log(string.Format("AiTricker.SelectAbility {0} -> {1}", playerUnit.NameId, playerUnit.ai_type), Utils.LogLevel.INFO, false);
            return null;
        }
    }
}
