/*
 * Acts as a player-side fighter in a solo battle: it turns the queued battle command into damage,
 * healing, buffs and hate changes on units, then sends each resulting action to the battle client.
 * Attack is the per-turn entry point; it sends the command to a normal, targeted, AI-chosen,
 * single or dual ability attack, and every path then resets the command to auto. Abilities go
 * through ProcAbility, whose block applies hate and calls CastAbility, after which SP or MP is
 * paid and recast is scheduled. CastAbility picks a per-kind helper that applies the effect to
 * each target. Per-attribute offense and defense experience counters live in two dictionaries and
 * are exposed as lists ordered by ATTRIBUTES.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Util;
using UnityEngine;
using Jalriren.Battle.BattleInfo;
using Jalriren.VO;
using Action = System.Action;

namespace Jalriren.Battle.Solo {
    public class PlayerUnit : Unit {
        public int player_id;
        /// <summary>
        /// Supplies the waiting flag, the party index and the auto-target index this unit reads, so
        /// it must be assigned before IsWaiting, party_index or AutoAttack are used.
        /// </summary>
        public Player player;
        public int order;
        /// <summary>
        /// Holds a WEAPON_TYPE_MASTER value as an int; only the rod value changes behaviour here,
        /// by widening the upper limit of heal, regene, refresh and skin values.
        /// </summary>
        public int weapon_type;
        public string chip_path;
        public string face_image_path;
        /// <summary>
        /// Index into SoloBattleServer.AI_TYPES that AiAttack uses to pick an ability and target.
        /// </summary>
        public int ai_type;
        /// <summary>
        /// Multiplies an ability's value_upper_limiter when the weapon is a rod, e.g. a limiter of
        /// 1000 becomes a cap of 1400.
        /// </summary>
        public const double WEAPON_UPPER_RATIO_WITH_ROD = 1.4;
        /// <summary>
        /// Members without explicit values count up from none = 0, so sword = 1, spear = 2, axe =
        /// 3, bow = 4 and rod = 5, which is what weapon_type is compared against.
        /// </summary>
        public enum WEAPON_TYPE_MASTER {
            none = 0,
            sword,
            spear,
            axe,
            bow,
            rod
        }
        /// <summary>
        /// Maps attribute key to a hit counter; InitExp fixes the key set, and the increment and
        /// getter paths read before they write, so an attribute outside that set throws
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<int, int> offense_exps;
        Dictionary<int, int> defense_exps;

        /// <summary>
        /// Compared in Attack against the literal strings "attack", "item" and "ability"; any other
        /// value, including CMD_AUTO and CMD_WAITING, takes the default auto or AI branch.
        /// </summary>
        public string battle_command;
        public List<ActiveAbility> active_abilities;
        /// <summary>
        /// Must be non-null whenever battle_command is "ability", because Attack reads its
        /// ability_kind without a check; ResetCommand and every ability path set it back to null.
        /// </summary>
        public ActiveAbility use_active_ability;
        /// <summary>
        /// ProcAbility clears this before running an ability's block and afterwards zeroes sp if it
        /// is set or charges MP if not; its value is also copied into the action notification.
        /// </summary>
        public bool used_sp;
        /// <summary>
        /// Ability cast by PassiveSwordCounter; null turns that counter into a no-op.
        /// </summary>
        public ActiveAbility sword_skill;
        /// <summary>
        /// Manually chosen enemy index, used by TargetAttack and by target selection for abilities
        /// when no AI target is forced.
        /// </summary>
        public int target_battle_index;
        public bool in_current_party;

        /// <summary>
        /// Attack matches the same values as literals, so changing these strings alone does not
        /// change command dispatch; CMD_ATTACK and CMD_ABILITY also label outgoing actions.
        /// </summary>
        public static String CMD_ATTACK = "attack";
        public static String CMD_ITEM = "item";
        public static String CMD_ABILITY = "ability";
        public static String CMD_WAITING = "waiting";
        public static String CMD_AUTO = "auto";

        /// <summary>
        /// The experience dictionaries are created here, before any attack can increment them.
        /// </summary>
        public PlayerUnit(SoloBattleServer server) : base(server) {
            InitExp();
            player_unit_flg = true;
        }

        public override int battle_message_id { get; set; }
        public bool IsInParty { get { return in_current_party; } }

        /// <summary>
        /// Starts from 1.0 and shifts by per-mille totals, e.g. inc 200 and dec 50 give 1.0 + 0.2 -
        /// 0.05 = 1.15.
        /// </summary>
        void InitHate() {
            hate_ratio = 1.0;
            hate_ratio += total_hate_inc_ratio / 1000.0;
            hate_ratio -= total_hate_dec_ratio / 1000.0;
            Utils.Log(string.Format("InitHate {0} inc:{1} dec:{2} ratio:{3}", NameId, total_hate_inc_ratio, total_hate_dec_ratio, hate_ratio), Utils.LogLevel.INFO);
        }

        /// <summary>
        /// Eight attribute keys, each starting at zero, shared by both dictionaries; the
        /// OffenseExps/DefenseExps setters overwrite these slots by ATTRIBUTES position.
        /// </summary>
        void InitExp() {
            offense_exps = new Dictionary<int, int>() {
                { 1, 0 }, { 2, 0 }, { 3, 0 },
                { 10, 0 }, { 11, 0 }, { 12, 0 },
                { 20, 0 }, { 21, 0 }
            };

            defense_exps = new Dictionary<int, int>() {
                { 1, 0 }, { 2, 0 }, { 3, 0 },
                { 10, 0 }, { 11, 0 }, { 12, 0 },
                { 20, 0 }, { 21, 0 }
            };
        }

        /// <summary>
        /// Call after the unit's totals are known: it derives hate from the hate totals, initial
        /// speed from total_agility, resets the current speed to that base, and snapshots max_hp as
        /// org_max_hp.
        /// </summary>
        public void Init(SoloBattleServer server) {
            InitHate();
            base_action_per_sec = server.CalcInitSpeed(total_agility);
            action_per_sec = base_action_per_sec;
            org_max_hp = max_hp;
        }

        public bool IsWaiting {
            get {
                return player.waiting_flag;
            }
        }

        /// <summary>
        /// Applies the change through the base class first. When the source is a player unit and
        /// the returned amount is positive, every living enemy gains hate toward that source of
        /// twice the amount (a result of 150 adds 300). If this unit ends up dead, living enemies
        /// drop their hate toward it so they stop choosing it.
        /// </summary>
        public override int HpModify(IEnumerable<int> values, Unit from_unit = null) {
            int rvalue = base.HpModify(values, from_unit);
            if (from_unit != null && from_unit is PlayerUnit && rvalue > 0) {
                foreach (EnemyUnit u in battle.enemy_units)
                    if (u.IsAlive)
                        u.HateModify(from_unit, rvalue * 2);
            }
            if (IsDead)
                battle.enemy_units.Where(u => u.IsAlive).ForEach(u => u.ClearHate(this)); // HateをClear
            return rvalue;
        }

        public override int party_index { get { return player.party_index; } }

        /// <summary>
        /// First throws InvalidOperationException when no equipped (is_set) ability has the code.
        /// </summary>
        public ActiveAbility FindActiveAbility(int ability_code) {
            return active_abilities.First(aa => aa.code == ability_code && aa.is_set);
        }


        /// <summary>
        /// Spends the turn by recording an action at the current battle time and clears any queued
        /// command, without touching any target.
        /// </summary>
        public void Wait() {
            Action(battle.battleTimer);
            ResetCommand();
            Utils.Log(string.Format("Wait in Carrier {0}", NameId), Utils.LogLevel.INFO);
        }

        /// <summary>
        /// Berserk is checked before stun and before the queued command, so a berserk unit always
        /// performs an auto attack, even when stunned or holding an ability command.
        /// </summary>
        public void Attack() {
            if (berserker_flg) {
                AutoAttack();
                ResetCommand();
                return;
            }

            // A stunned unit loses its turn: the command is cleared and no action time is
            // recorded.
            if (stun_flag) {
                ResetCommand();
                return;
            }

            switch (battle_command) {
            case "attack":
                TargetAttack();
                break;
            // An item command does nothing here except fall through to the command reset below.
            case "item":
                break;
            case "ability":
                if ((ActiveAbilityConst.ABILITY_KIND) use_active_ability.ability_kind == ActiveAbilityConst.ABILITY_KIND.dual_ability) {
                    DualAbilityAttack(use_active_ability);
                    break;
                }
                else {
                    AbilityAttack(use_active_ability);
                    break;
                }
            default:
                // With no explicit command the battle setting chooses between the AI ability
                // picker and a plain attack on the auto target.
                if (battle.use_ai)
                    AiAttack();
                else
                    AutoAttack();
                break;
            }
            ResetCommand();
        }

        /// <summary>
        /// Restores the default so the next turn falls into Attack's default branch unless a new
        /// command is queued.
        /// </summary>
        public override void ResetCommand() {
            battle_command = CMD_AUTO;
            use_active_ability = null;
        }

        /// <summary>
        /// Hits the enemy at the player's auto-target index. With no living target it returns
        /// before Action, so no action time is recorded and nothing is sent to the client.
        /// AttackProc puts the struck enemy first in its result, so First() checks whether this hit
        /// killed it and, if so, moves the auto target on.
        /// </summary>
        void AutoAttack() {
            var target = battle.TargetEnemy(player.auto_target_battle_index);
            if (target == null)
                return;
            var ts = AttackProc(target);
            if (ts.First().real_hp <= 0)
                battle.NextAutoTargetChange();

            Action(battle.battleTimer);
            var action = ActionUtil.Generate(
                this,
                ActionUtil.GenerateAction(CMD_ATTACK, "pAutoAtk"),
                Enumerable.Repeat<Unit>(target, 1), "action");
            battle.soloBattleClient.ActionNotify(action);
            Utils.Log(string.Format("AutoAttack {0} -> {1}", NameId, target.NameId), Utils.LogLevel.INFO);
        }

        /// <summary>
        /// The AI returns an ability and possibly a forced target; a null ability falls back to a
        /// plain auto attack. When targetUnit stays null the ability helpers select targets from
        /// the ability's target kind instead.
        /// </summary>
        void AiAttack() {
            var ai = SoloBattleServer.AI_TYPES[ai_type];
            Unit targetUnit;
            var aa = ai.SelectAbility(this, out targetUnit);
            if (aa == null) {
                Utils.Log("AiAttack Found Ability: NormalAttack", Utils.LogLevel.INFO);
                AutoAttack();
            } else {
                Utils.Log(string.Format("AiAttack Found Ability: {0}", aa.NameCode), Utils.LogLevel.INFO);
                if ((ActiveAbilityConst.ABILITY_KIND) aa.ability_kind == ActiveAbilityConst.ABILITY_KIND.dual_ability) {
                    DualAbilityAttack(aa, targetUnit);
                }
                else {
                    AbilityAttack(aa, targetUnit);
                }
            }
        }
        /// <summary>
        /// Same flow as AutoAttack but aimed at target_battle_index; a kill still advances the
        /// shared auto target.
        /// </summary>
        void TargetAttack() {
            var target = battle.TargetEnemy(target_battle_index);
            if (target == null)
                return;
            var ts = AttackProc(target);
            if (ts.First().real_hp <= 0)
                battle.NextAutoTargetChange();

            Action(battle.battleTimer);
            var action = ActionUtil.Generate(
                this,
                ActionUtil.GenerateAction(CMD_ATTACK, "pTargetAtk"),
                Enumerable.Repeat<Unit>(target, 1), "action");
            battle.soloBattleClient.ActionNotify(action);
            Utils.Log(string.Format("TargetAttack {0} -> {1}", NameId, target.NameId), Utils.LogLevel.INFO);
        }

        /// <summary>
        /// Runs one single ability end to end: checks MP, resolves targets, runs ProcAbility with a
        /// block for hate and effects, counts experience, advances the auto target for downed
        /// units, then records and sends the action. Early exits clear use_active_ability but send
        /// no action.
        /// </summary>
        void AbilityAttack(ActiveAbility ability, Unit targetUnit = null) {
            if (ability == null) {
                Utils.Log("ability not use", Utils.LogLevel.INFO);
                return;
            }

            Utils.Log("using ability..." + NameId + " " + ability.NameCode, Utils.LogLevel.INFO);
            // The MP check comes before targeting, so a unit short on MP gives up the ability
            // without recording action time.
            if (real_mp < ability.mp) {
                Utils.LogWarning(string.Format("short mp(mp: {0}, necessary_mp: #{1})!", real_mp, ability.mp));
                use_active_ability = null;
                return;
            }

            // Targets come from the ability's target kind and the manual index unless the AI
            // forced a single unit.
            var targets = (IEnumerable<Unit>) null;
            if (targetUnit == null) {
                targets = battle.SelectTargetsByTargetKind(this, ability.target_kind, target_battle_index);
            }
            else {
                // AI戦闘では対象となるユニットが確定で指定される場合があり、それを実施する。
                targets = new List<Unit>() {targetUnit};
            }

            // No targets means nothing is cast: MP is not charged, recast is not started and no
            // action is sent.
            if (!targets.Any()) {
                Utils.LogWarning(string.Format("targets were empty! unit:#{0}, target_kind:#{1}, target_battle_index:#{2}", NameId, ability.target_kind, target_battle_index));
                use_active_ability = null;
                used_sp = false;
                return;
            }

            // For taunt abilities the bonus hate is the caster's offensive power summed over
            // bonus1_attrs, scaled by damage1_ratio when positive, plus the revision bonus, with
            // its sign following ability.hate. Example: power 400 scaled by 1.5 gives 600, plus 20
            // gives 620; with hate -50 it becomes -620, so each hate target receives -670.
            ProcAbility(ability, targets, (_ability, _targets) => {
                int bonus_hate = 0;
                if ((ActiveAbilityConst.ABILITY_KIND) _ability.ability_kind == ActiveAbilityConst.ABILITY_KIND.taunt) {
                    bonus_hate = _ability.bonus1_attrs.Sum(attr => OffensivePower(attr, _ability.bonus1));
                    if (_ability.damage1_ratio > 0)
                        bonus_hate = (int)(bonus_hate * _ability.damage1_ratio);
                    bonus_hate += _ability.RevisionBonus(this);
                    if (_ability.hate < 0)
                        bonus_hate = -bonus_hate;
                }

                // Ally-targeted abilities put hate on every living enemy, enemy-targeted ones only
                // on the chosen targets, and any other target kind puts hate on no one. Each hate
                // target is cast to EnemyUnit.
                if (_ability.hate != 0 || bonus_hate != 0) {
                    var hate_targets = Enumerable.Empty<Unit>();
                    switch ((TargetConst.TARGET_TYPE) _ability.target_kind) {
                    case TargetConst.TARGET_TYPE.ally_one:
                    case TargetConst.TARGET_TYPE.ally_party:
                    case TargetConst.TARGET_TYPE.ally_all:
                    case TargetConst.TARGET_TYPE.ally_self:
                    case TargetConst.TARGET_TYPE.ally_dead:
                    case TargetConst.TARGET_TYPE.ally_all_dead:
                        // target がPlayerのときは、生きているEnemyをターゲットに
                        hate_targets = battle.enemy_units.Where(u => u.IsAlive).Select(u => (Unit) u);
                        break;
                    case TargetConst.TARGET_TYPE.enemy_one:
                    case TargetConst.TARGET_TYPE.enemy_all:
                        // target がEnemyのときは成功したターゲットをそのままヘイトの対象に
                        hate_targets = _targets;
                        break;
                    }

                    foreach(var t in hate_targets)
                    {
                        ((EnemyUnit) t).HateModify(this, _ability.hate + bonus_hate);
                    }
                }

                // Reassigns the captured local, so the kill check and the notification below see
                // CastAbility's list, which may include this unit when a physical attack drained
                // HP.
                targets = CastAbility(_ability, _targets);
            });
            // Experience is counted after the ability has been paid for, once per attribute listed
            // on the ability.
            CalcOffenseExpAbility(ability);

            // Every downed unit in the list, allies included, advances the auto target once, so
            // two kills advance it twice.
            foreach (var t in targets) {
                if (t.real_hp <= 0)
                    battle.NextAutoTargetChange();
            }

            Action(battle.battleTimer);

            int ability_kind = ability.ability_kind;
            BattleInfo.ActionDetail actionDetail = ActionUtil.GenerateAction(CMD_ABILITY, ability.kind_name, ability.code, 0, ability_kind, ability.magic_flg, ability.target_kind, used_sp);
            BattleInfo.ActionInfo actionInfo;
            actionInfo = ActionUtil.Generate(
                this,
                actionDetail,
                targets, "action");
            battle.soloBattleClient.ActionNotify(actionInfo);

            use_active_ability = null;
            used_sp = false;
        }
        
        /// <summary>
        /// Pays the dual ability's MP and schedules its recast up front, then runs each component
        /// ability in ascending code order through ProcAbility, which also charges the component's
        /// own MP or SP and starts its recast. Hit units are split into players and enemies and
        /// sent as one action under the dual ability's code.
        /// </summary>
        void DualAbilityAttack(ActiveAbility dualAbility, Unit targetUnit = null) {
            if (dualAbility == null) {
                Utils.Log("ability not use", Utils.LogLevel.INFO);
                return;
            }

            Utils.Log("using ability..." + NameId + " " + dualAbility.NameCode, Utils.LogLevel.INFO);
            if (real_mp < dualAbility.mp) {
                Utils.LogWarning(string.Format("short mp(mp: {0}, necessary_mp: #{1})!", real_mp, dualAbility.mp));
                use_active_ability = null;
                return;
            }

            MpModify(Enumerable.Repeat(-dualAbility.mp, 1));

            if (!dualAbility.IsChargeTypeWaiting) {
                dualAbility.NextRecastAt(battle.battleTimer);
            }

            var tempEnemiesList = new List<Unit>();
            var tempPlayersList = new List<Unit>();
            // Each component picks its targets separately, so components with different target
            // kinds can hit different sides.
            foreach (var ability in dualAbility.dual_abilities.OrderBy(abi => abi.code)) {
                var targets = (IEnumerable<Unit>) null;
                if (targetUnit == null) {
                    targets = battle.SelectTargetsByTargetKind(this, ability.target_kind, target_battle_index);
                }
                else {
                    // AI戦闘では対象となるユニットが確定で指定される場合があり、それを実施する。
                    targets = new List<Unit>() {targetUnit};
                }

                // An empty target list stops the remaining components, but the MP already spent is
                // kept and the action is still sent with whatever targets were collected.
                if (!targets.Any()) {
                    Utils.LogWarning(string.Format("targets were empty! unit:#{0}, target_kind:#{1}, target_battle_index:#{2}", NameId, ability.target_kind, target_battle_index));
                    use_active_ability = null;
                    used_sp = false;
                    break;
                }

                // A null first target also stops the loop without clearing the queued ability.
                if (targets.First() == null) {
                    break;
                }

                ProcAbility(ability, targets, (_ability, _targets) => {
                    int bonus_hate = 0;
                    if ((ActiveAbilityConst.ABILITY_KIND) _ability.ability_kind == ActiveAbilityConst.ABILITY_KIND.taunt) {
                        bonus_hate = _ability.bonus1_attrs.Sum(attr => OffensivePower(attr, _ability.bonus1));
                        if (_ability.damage1_ratio > 0)
                            bonus_hate = (int)(bonus_hate * _ability.damage1_ratio);
                        bonus_hate += _ability.RevisionBonus(this);
                        if (_ability.hate < 0)
                            bonus_hate = -bonus_hate;
                    }

                    if (_ability.hate != 0 || bonus_hate != 0) {
                        var hate_targets = Enumerable.Empty<Unit>();
                        switch ((TargetConst.TARGET_TYPE) _ability.target_kind) {
                        case TargetConst.TARGET_TYPE.ally_one:
                        case TargetConst.TARGET_TYPE.ally_party:
                        case TargetConst.TARGET_TYPE.ally_all:
                        case TargetConst.TARGET_TYPE.ally_self:
                        case TargetConst.TARGET_TYPE.ally_dead:
                        case TargetConst.TARGET_TYPE.ally_all_dead:
                            // target がPlayerのときは、生きているEnemyをターゲットに
                            hate_targets = battle.enemy_units.Where(u => u.IsAlive).Select(u => (Unit) u);
                            break;
                        case TargetConst.TARGET_TYPE.enemy_one:
                        case TargetConst.TARGET_TYPE.enemy_all:
                            // target がEnemyのときは成功したターゲットをそのままヘイトの対象に
                            hate_targets = _targets;
                            break;
                        }

                        foreach(var t in hate_targets)
                        {
                            ((EnemyUnit) t).HateModify(this, _ability.hate + bonus_hate);
                        }
                    }

                    targets = CastAbility(_ability, _targets);
                });

                // A unit hit by several components is collected once per hit; the grouping below
                // removes those duplicates.
                foreach (var t in targets) {
                    if (t.real_hp <= 0)
                        battle.NextAutoTargetChange();
                    if (t is PlayerUnit)
                        tempPlayersList.Add(t);
                    else if (t is EnemyUnit)
                        tempEnemiesList.Add(t);
                }
            }

            // Duplicates are removed by battle_index, keeping the first occurrence, and enemies
            // are listed before players in the final target list.
            var targets02 = tempEnemiesList.GroupBy(t => t.battle_index)
                .Select(ids => ids.First()).ToList();
            var targets03 = tempPlayersList.GroupBy(t => t.battle_index)
                .Select(ids => ids.First()).ToList();

            var all_targets = targets02.ToList();
            all_targets.AddRange(targets03);


            Action(battle.battleTimer);
            int ability_kind = dualAbility.ability_kind;
            var actionDetail = ActionUtil.GenerateAction(CMD_ABILITY, dualAbility.kind_name, dualAbility.code, 0, ability_kind, dualAbility.magic_flg, dualAbility.target_kind, used_sp);
            var actionInfo = ActionUtil.Generate(
                this,
                actionDetail,
                all_targets, "action");
            battle.soloBattleClient.ActionNotify(actionInfo);

            use_active_ability = null;
            used_sp = false;
        }

        /// <summary>
        /// A limiter of zero or less switches that bound off. The lower bound is applied before the
        /// upper bound, so an upper limit below the lower one wins. Example: lower 100, upper 1000,
        /// upper_ratio 1.4 give a range of 100 to 1400, so 1500 becomes 1400 and 60 becomes 100.
        /// </summary>
        int AdjustDamageToLimiter(int damage, ActiveAbility ability, double lower_ratio = 1.0, double upper_ratio = 1.0) {
            if (ability.value_lower_limiter > 0) {
                var lower_limit = ability.value_lower_limiter * lower_ratio;
                if (damage < lower_limit) {
                    damage = (int) lower_limit;
                }
            }

            if (ability.value_upper_limiter > 0) {
                var upper_limit = ability.value_upper_limiter * upper_ratio;
                if (damage > upper_limit) {
                    damage = (int) upper_limit;
                }
            }

            return damage;
        }

        /// <summary>
        /// Deals one normal weapon hit, or two equal hits on a double attack, as negative HP
        /// values. It then counts one weapon-attribute experience point, zeroes sp and tries a
        /// physical drain on the summed damage. The returned list starts with the target and adds
        /// this unit when the drain healed it.
        /// </summary>
        List<Unit> AttackProc(EnemyUnit target) {
            if (target == null)
                return new List<Unit>();

            var atkResult = NormalAttack(target);
            var hits = atkResult.is_double ? 2 : 1;
            var vals = Enumerable.Repeat(-atkResult.damage, hits);
            target.ClearHpMpValue();
            target.HpModify(vals, this);

            // The hit animation comes from battle_effects[0]; the critical flag is passed on for
            // display.
            target.SetEffectInfo(battle_effects[0].name, 2, 0, string.Empty, 0, atkResult.critical);
            CalcOffenseExp(WeaponAttrNum);
            sp = 0;

            var obtained_targets = new List<Unit> {target};
            if ((PhysicDrainProc(vals.Sum(), 1)) > 0)
                obtained_targets.Add(this);

            return obtained_targets;
        }

        /// <summary>
        /// Runs only when the physical drain flag is set and the total is zero or negative (damage
        /// arrives as negative HP changes). Example: total -300 with ratio 0.2 drains 60; against
        /// three targets it is cut to 30% and truncated to 18; a positive upper limit caps the
        /// result. Returns the healed amount, 0 when skipped.
        /// </summary>
        int PhysicDrainProc(int damage, int target_size = 1) {
            if (!physic_drain_flag || damage > 0) {
                return 0;
            }

            Utils.Log(string.Format("#physic_drain_proc damage:#{0}, self.physic_drain_flag:#{1}, ratio:#{2}", damage, physic_drain_flag, physic_drain_ratio));
            var drain = (int) (Math.Abs(damage) * physic_drain_ratio);
            drain = (int) (drain * (target_size <= 1 ? 1 : 0.3));
            if (physic_drain_upper_limit > 0 && drain > physic_drain_upper_limit)
                drain = physic_drain_upper_limit;
            HpModify(Enumerable.Repeat(drain, 1));
            SetEffectInfo(string.Empty, 1, 0, string.Empty, 0, false);
            return drain;
        }

        /// <summary>
        /// Dispatches on ability kind and applies the effect to each target. Loops typed as
        /// EnemyUnit or PlayerUnit cast each element and throw InvalidCastException if target
        /// selection returned the other side. dual_ability is a no-op here, and any unlisted kind
        /// throws NotImplementedException. The returned list can gain this unit when an attack
        /// ability drains.
        /// </summary>
        List<Unit> CastAbility(ActiveAbility ability, IEnumerable<Unit> targets) {
            var target_list = targets.ToList();
            switch ((ActiveAbilityConst.ABILITY_KIND) ability.ability_kind) {
            case ActiveAbilityConst.ABILITY_KIND.attack:
                var values = new List<int>();
                foreach (EnemyUnit target in target_list) {
                    values.AddRange(AbilityHpDamage(ability, target));
                }

                // Only physical attack abilities drain, and the target count passed in makes
                // multi-target attacks drain at 30%.
                if (!ability.magic_flg && (PhysicDrainProc(values.Sum(), target_list.Count)) > 0)
                    target_list.Add(this);
                break;
            case ActiveAbilityConst.ABILITY_KIND.resist:
                foreach (var target in target_list) {
                    AbilityResistUp(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.heal:
                foreach (var target in target_list)
                {
                    AbilityHpHeal(ability, (PlayerUnit)target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.drain:
                AbilityDrain(ability, target_list.Select(u => (EnemyUnit) u));
                break;
            case ActiveAbilityConst.ABILITY_KIND.target_ratio:
                foreach (var target in target_list) {
                    AbilityTargetUp(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.regene:
                foreach (PlayerUnit target in target_list) {
                    AbilityRegene(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.speed:
                foreach (var target in target_list) {
                    AbilityHaste(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.counter:
                foreach (PlayerUnit target in target_list) {
                    AbilityCounter(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.offense:
                foreach (Unit target in target_list) {
                    AbilityOffenseup(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.resurrection:
                foreach (PlayerUnit target in target_list) {
                    AbilityResurrection(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.poison:
                foreach (EnemyUnit target in target_list) {
                    AbilityPoison(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.detoxify:
                foreach (PlayerUnit target in target_list) {
                    AbilityDetoxify(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.cure_stink:
                foreach (PlayerUnit target in target_list) {
                    AbilityCureStink(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.stun:
                foreach (EnemyUnit target in target_list) {
                    AbilityStun(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.berserker:
                foreach (PlayerUnit target in target_list) {
                    AbilityBerserker(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.taunt:
                foreach (EnemyUnit target in target_list) {
                    AbilityTaunt(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.skin:
                foreach (PlayerUnit target in target_list) {
                    AbilitySkin(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.revive:
                foreach (PlayerUnit target in target_list) {
                    AbilityRevive(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.refresh:
                foreach (PlayerUnit target in target_list) {
                    AbilityRefresh(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.anti_regene:
                foreach (EnemyUnit target in target_list) {
                    AbilityAntiRegene(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.physic_drain:
                foreach (PlayerUnit target in target_list) {
                    AbilityPhysicDrain(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.protect:
                foreach (PlayerUnit target in target_list) {
                    AbilityProtection(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.critical_up:
                foreach (PlayerUnit target in target_list) {
                    AbilityCriticalUp(ability, target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.hp_burst:
                foreach (PlayerUnit target in target_list) {
                    AbilityHpBurst(ability, target);
                }

                break;
            // The resistance buff goes on the caster, not the taunted enemy, and is applied once
            // per enemy, so taunting three enemies applies it three times.
            case ActiveAbilityConst.ABILITY_KIND.resist_and_taunt:
                foreach (EnemyUnit target in target_list) {
                    // TAUNT効果
                    AbilityTaunt(ability, target);
                    // RESIST効果
                    AbilityResistUp(ability, this);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.resist_and_protect:
                foreach (PlayerUnit target in target_list) {
                    // SHIELD効果
                    AbilityProtection(ability, target);
                    // RESIST効果
                    AbilityResistUp(ability, target);
                }

                break;
            // Speed is derived from the caster's own base speed and dot_per_sec. Both branches
            // evaluate to base * (1 - dot_per_sec / 100), e.g. base 10 and 20 give 8, floored at
            // 1; bonus1 > 0 only sets the flag passed to the haste timer. Damage then comes from
            // AbilityHpDamage, which needs each target to be an EnemyUnit.
            case ActiveAbilityConst.ABILITY_KIND.speed_and_attack:
                foreach (var target in target_list) {
                    // DEBUFF、HASTE効果
                    double enemy_speed = 0;
                    bool speed_change_flg = false;
                    if (ability.bonus1 > 0) {
                        speed_change_flg = true;
                        enemy_speed = base_action_per_sec - base_action_per_sec * (ability.dot_per_sec / 100d);
                    }
                    else {
                        speed_change_flg = false;
                        enemy_speed = base_action_per_sec + base_action_per_sec * -(ability.dot_per_sec / 100d);
                    }
                    if (enemy_speed < 1) {
                        enemy_speed = 1;
                    }
                    target.AddHasteBuffTimer(enemy_speed, ability.duration_sec, speed_change_flg);
                    target.ClearHpMpValue();
                    target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
                    // ダメージ計算
                    AbilityHpDamage(ability, (EnemyUnit) target);
                }

                break;
            case ActiveAbilityConst.ABILITY_KIND.dual_ability:
                break;
            default:
                throw new NotImplementedException();
            }

            return target_list;
        }

        /// <summary>
        /// Runs the ability's block, then pays the cost and starts the recast. used_sp is cleared
        /// before the block, so the SP path only applies if something set it during the block;
        /// otherwise MP drops by ability.mp. Abilities of the waiting charge type skip the recast.
        /// </summary>
        void ProcAbility(ActiveAbility ability, IEnumerable<Unit> targets, Action<ActiveAbility, IEnumerable<Unit>> block) {
            used_sp = false;
            block(ability, targets);
            if (used_sp)
                sp = 0;
            else
                MpModify(Enumerable.Repeat(-ability.mp, 1));
            if (!ability.IsChargeTypeWaiting)
                ability.NextRecastAt(battle.battleTimer);
        }

        /// <summary>
        /// A null attribute counts as zero power. The bonus is a percentage added to the unit's own
        /// offense bonus, e.g. power 200 with 30 total gives 200 + 60 = 260, the added part
        /// truncated separately.
        /// </summary>
        int OffensivePower(string attr, int bonus = 0) {
            if (attr == null) return 0;
            bonus += OffenseBonus(attr);
            var rval = OffensePower(attr);
            rval += (int) (rval * (bonus / 100.0));
            return rval;
        }

        /// <summary>
        /// Uses the first attribute for offense, defense and resistance; the second and third
        /// attributes, when not empty strings, add their offense and defense into a shared second
        /// pair. A negative damage ratio is treated as 0 before everything goes to
        /// AbilityDamageFormula.
        /// </summary>
        int CalcAbilityDamage(ActiveAbility ability, EnemyUnit target) {
            var attr1 = ability.bonus1_attr_str;
            var ao1 = OffensivePower(attr1, ability.bonus1);
            var dp = target.DefensePower(attr1);
            var req = target.Resistance(attr1);

            var ratio = ability.damage1_ratio;
            if (ratio < 0)
                ratio = 0;

            int ao2, dp2;
            var attr2 = ability.bonus2_attr_str;
            if (attr2 == string.Empty) {
                ao2 = dp2 = 0;
            }
            else {
                ao2 = OffensivePower(attr2, ability.bonus2);
                dp2 = target.DefensePower(attr2);
            }

            var attr3 = ability.bonus3_attr_str;
            if (attr3 != string.Empty) {
                ao2 += OffensivePower(attr3, ability.bonus3);
                dp2 += target.DefensePower(attr3);
            }

            var val = AbilityDamageFormula(ao1, dp, req, ratio, ao2, dp2);
            return val;
        }

        /// <summary>
        /// Builds the per-hit HP changes for one target. The first hit gets the revision bonus and
        /// any critical bonus, while extra hits of a multi-hit ability use the limited raw damage
        /// only. The limiter runs before critical bonuses, so a critical first hit can exceed
        /// value_upper_limiter.
        /// </summary>
        List<int> AbilityHpDamage(ActiveAbility ability, EnemyUnit target) {
            var _damage = CalcAbilityDamage(ability, target);
            var _revision = ability.RevisionBonus(this);
            var magic_damage = _damage + _revision;
            magic_damage = AdjustDamageToLimiter(magic_damage, ability);

            bool critical = false;
            bool isReflection = false;

            if (ability.magic_flg) {
                // Random.Range with ints excludes the maximum, so the roll is 0 to 999 and the
                // critical ratio reads as per mille: 50 means a 5% chance.
                if (MagicCriticalRatio > UnityEngine.Random.Range(0, 1000)) {
                    critical = true;
                    magic_damage += total_intellect;
                }

                isReflection = false;
            }
            else {
                if (AbillityCriticalRatio > UnityEngine.Random.Range(0, 1000)) {
                    critical = true;
                    magic_damage += total_dexterity;
                }

                // Spear and axe criticals only apply to attack-kind abilities, and a spear
                // critical is checked first, so a unit with both flags gets only the
                // intellect-based bonus.
                if ((ActiveAbilityConst.ABILITY_KIND) ability.ability_kind == ActiveAbilityConst.ABILITY_KIND.attack) {
                    if (IsSpearCritical) {
                        critical = true;
                        magic_damage += (int) (total_intellect * total_spear_critical_efficiency_ratio / 100d);
                    }
                    else if (IsAxeCritical) {
                        critical = true;
                        magic_damage += (int) (total_strength * total_axe_critical_efficiency_ratio / 100d);
                    }
                }

                // This chance is a percentage (roll 0 to 99), unlike the per-mille critical rolls.
                if (total_double_ratio > UnityEngine.Random.Range(0, 100)) {
                    isReflection = true;
                }
            }

            var vals = new List<int> {-magic_damage};
            // Extra hits only exist when attack_count > 1, so a double roll adds a weapon hit only
            // to multi-hit physical abilities, not to single-hit ones.
            if (ability.attack_count > 1) {
                var add_damage = AdjustDamageToLimiter(_damage, ability);
                for (int i = 0; i < ability.attack_count - 1; i++) {
                    vals.Add(-add_damage);
                }

                if (isReflection && !ability.magic_flg) {
                    var reDamage = CalcDamage(weapon_attr, 0, target);
                    if (critical)
                        reDamage += total_dexterity;
                    vals.Add(-reDamage);
                }
            }

            // The displayed values are cleared first so the effect shows only this ability's hits.
            target.ClearHpMpValue();
            target.HpModify(vals, this);
            target.SetEffectInfo(ability.effect, 2, 0, ability.name, 0, critical);
            return vals;
        }

        /// <summary>
        /// Heals with a positive HP change credited to this unit, so HpModify also gives living
        /// enemies hate toward the healer.
        /// </summary>
        int AbilityHpHeal(ActiveAbility ability, PlayerUnit target) {
            var val = HealCalc(ability);
            target.ClearHpMpValue();
            target.HpModify(Enumerable.Repeat(val, 1), this);
            target.SetEffectInfo(ability.effect, 1, 0, ability.name, 0, false);
            return val;
        }

        /// <summary>
        /// Uses only the first bonus1 attribute, so an empty attribute list throws from First().
        /// Example: power 300 scaled by 1.2 is 360, plus the revision bonus, then bounded with the
        /// cap raised 1.4 times for rod users.
        /// </summary>
        int HealCalc(ActiveAbility ability) {
            var attr1 = ability.bonus1_attrs.First();
            var ao1 = OffensivePower(attr1, ability.bonus1);
            ao1 = (int) (ao1 * ability.damage1_ratio) + ability.RevisionBonus(this);

            var upper_ratio = weapon_type == (int) WEAPON_TYPE_MASTER.rod ? WEAPON_UPPER_RATIO_WITH_ROD : 1.0;
            ao1 = AdjustDamageToLimiter(ao1, ability, 1, upper_ratio);
            
            return ao1;
        }

        /// <summary>
        /// Each hit on each target heals this unit by the hit's size times damage2_ratio,
        /// truncated: hits of -200 and -100 at 0.5 heal 100 and 50. Because the heal is credited to
        /// this unit, living enemies also gain hate for it.
        /// </summary>
        void AbilityDrain(ActiveAbility ability, IEnumerable<EnemyUnit> targets) {
            var drain_ratio = ability.damage2_ratio;
            var lifes = new List<int>();

            targets.ForEach(target => {
                var damages = AbilityHpDamage(ability, target);
                lifes.AddRange(damages.Select(damage => (int) (Math.Abs(damage) * drain_ratio)));
            });

            ClearHpMpValue();
            HpModify(lifes, this);
            SetEffectInfo(ability.effect, 1, 0, ability.name, 0, false, false);
        }

        /// <summary>
        /// Only shows the effect on the target; the display values cleared are the caster's, not
        /// the target's.
        /// </summary>
        void AbilityTargetUp(ActiveAbility ability, Unit target) {
            ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name);
        }

        /// <summary>
        /// Unlike HealCalc, the bonus ignores OffenseBonus: base power 200 with bonus1 50 gives
        /// 300, times damage1_ratio 0.1 gives 30 per tick before the revision bonus and limiter.
        /// The value is then handed to the target's heal-over-time timer.
        /// </summary>
        void AbilityRegene(ActiveAbility ability, PlayerUnit target) {
            var attr1 = ability.bonus1_attrs.First();
            var val = (int) (OffensePower(attr1) * (100 + ability.bonus1) / 100d);
            val = (int)(val * ability.damage1_ratio) + ability.RevisionBonus(this);

            var upper_ratio = weapon_type == (int) WEAPON_TYPE_MASTER.rod ? WEAPON_UPPER_RATIO_WITH_ROD : 1.0;
            val = AdjustDamageToLimiter(val, ability, 1, upper_ratio);

            target.AddHotBuff(val, ability.duration_sec, ability.dot_per_sec);
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name);
        }

        /// <summary>
        /// Same amount formula as regene, but the result restores MP over time instead of HP.
        /// </summary>
        void AbilityRefresh(ActiveAbility ability, PlayerUnit target) {
            var attr1 = ability.bonus1_attrs.First();
            var val = (int) (OffensePower(attr1) * (100 + ability.bonus1) / 100d);
            val = (int)(val * ability.damage1_ratio) + ability.RevisionBonus(this);

            var upper_ratio = weapon_type == (int) WEAPON_TYPE_MASTER.rod ? WEAPON_UPPER_RATIO_WITH_ROD : 1.0;
            val = AdjustDamageToLimiter(val, ability, 1, upper_ratio);

            target.AddMpHotBuff(val, ability.duration_sec, ability.dot_per_sec);
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name);
        }

        /// <summary>
        /// The existing timer is cleared first, so a new regen replaces a running one instead of
        /// stacking. The periodic timer heals every per_sec seconds until the one-shot timer clears
        /// both after duration_sec.
        /// </summary>
        void AddHotBuff(int effect_value, int duration_sec, int per_sec) {
            Utils.Log(string.Format("Add Player HOT name:{0}, value:{1}, sec:{2}/{3}", name, effect_value, per_sec, duration_sec));
            ClearHotTimer();
            battle.soloBattleClient.BuffNotify(ActionUtil.GenerateBuffStartEnd(this, 7, true));
            hot_timer = Utils.PeriodicTimer(per_sec, () => HotProc(effect_value));
            hot_finish_timer = Utils.OneShotTimer(duration_sec, () => { ClearHotTimer(); });
        }

        /// <summary>
        /// MP counterpart of AddHotBuff, with the same replace-not-stack rule.
        /// </summary>
        void AddMpHotBuff(int effect_value, int duration_sec, int per_sec) {
            Utils.Log(string.Format("Add Player MpHOT name:{0}, value:{1}, sec:{2}/{3}", name, effect_value, per_sec,
                duration_sec));
            ClearMpHotTimer();
            battle.soloBattleClient.BuffNotify(ActionUtil.GenerateBuffStartEnd(this, 22, true));
            mp_hot_timer = Utils.PeriodicTimer(per_sec, () => MpHotProc(effect_value));
            mp_hot_finish_timer = Utils.OneShotTimer(duration_sec, () => { ClearMpHotTimer(); });
        }

        /// <summary>
        /// Resisted when the per-mille resistance is at least the roll, so 1000 always resists and
        /// even 0 resists when the roll is 0 (1 in 1000). The display values cleared are the
        /// caster's; the effect is still shown on the target either way.
        /// </summary>
        void AbilityPoison(ActiveAbility ability, EnemyUnit target) {
            //毒耐性の処理
            bool miss = target.poison_resistance_ratio >= UnityEngine.Random.Range(0, 1000);

            if (!miss) {
                var val = CalcAbilityDamage(ability, target);
                val = AdjustDamageToLimiter(val, ability);
                Utils.Log(string.Format("#ability_poison {0}, {1}", val, ability.name));
                target.AddDotTimer(val, ability.duration_sec, ability.dot_per_sec, this);
            }

            ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }
        void AbilityDetoxify(ActiveAbility ability, PlayerUnit target) {
            Utils.Log(string.Format("Detox. name: {0}", name));
            target.ClearDotTimer();
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        void AbilityCureStink(ActiveAbility ability, PlayerUnit target) {
            Utils.Log(string.Format("Cure Stink. name: {0}", name));
            target.ClearStinkTimer();
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        /// <summary>
        /// Works from the target's own base speed. Both branches compute base * (1 - bonus1 / 100):
        /// base 10 becomes 15 with bonus1 -50 and 7 with bonus1 30. The result is floored at 1, and
        /// the flag passed on is true only for positive bonus1.
        /// </summary>
        void AbilityHaste(ActiveAbility ability, Unit target) {
            bool speed_change_flg = false;
            double enemy_speed;
            if (ability.bonus1 > 0) {
                speed_change_flg = true;
                enemy_speed = target.base_action_per_sec - target.base_action_per_sec * (ability.bonus1 / 100d);
            }
            else {
                speed_change_flg = false;
                enemy_speed = target.base_action_per_sec + target.base_action_per_sec * -(ability.bonus1 / 100d);
            }

            if (enemy_speed < 1) {
                enemy_speed = 1;
            }

            target.AddHasteBuffTimer(enemy_speed, ability.duration_sec, speed_change_flg);
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        void AbilityCounter(ActiveAbility ability, PlayerUnit target) {
            target.AddCounterBuffTimer(ability);
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        void AbilityResistUp(ActiveAbility ability, Unit target) {
            target.AddResistanceBuffTimer((ability.bonus1_attrs), (ability.bonus1), ability.duration_sec);
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        /// <summary>
        /// A berserk target gets no offense buff; the effect still plays, marked with the no-change
        /// flag.
        /// </summary>
        void AbilityOffenseup(ActiveAbility ability, Unit target) {
            bool noChg = false;
            if (target.berserker_flg) {
                noChg = true;
            }
            else
                target.AddOffenseBuffTimer((ability.bonus1_attrs), (ability.bonus1), ability.duration_sec);

            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind, false, noChg);
        }

        /// <summary>
        /// Only dead targets are raised, with HP from ResurrectionHpCalc; a living target is
        /// reported as a miss.
        /// </summary>
        void AbilityResurrection(ActiveAbility ability, PlayerUnit target) {
            target.ClearHpMpValue();
            var miss = false;
            if (!target.IsAlive) {
                var vals = ResurrectionHpCalc(ability, target);
                target.HpModify(vals, this);
            }
            else
                miss = true;

            target.SetEffectInfo(ability.effect, 0, 0, ability.name, 0, false, miss);
        }

        /// <summary>
        /// A percentage of the target's max HP, truncated: 2000 max HP at bonus1 25 gives 500.
        /// </summary>
        IEnumerable<int> ResurrectionHpCalc(ActiveAbility ability, PlayerUnit target) {
            return Enumerable.Repeat((int) (target.max_hp * ((double) ability.bonus1 / 100)), 1);
        }

        /// <summary>
        /// Enemies in a stance that is not stunnable always miss; otherwise the per-mille stun
        /// resistance is rolled like poison. A hit ends the stance and clears the enemy's queued
        /// command before the stun timer starts.
        /// </summary>
        void AbilityStun(ActiveAbility ability, EnemyUnit target) {
            bool miss;
            if (target.stance_mode_flg && !target.stance_stunable) {
                miss = true;
            }
            else {
                //スタン耐性
                miss = target.stun_resistance_ratio >= UnityEngine.Random.Range(0, 1000);
            }

            if (!miss) {
                if (target.stance_mode_flg) {
                    target.ClearStanceTimer();
                }

                target.ResetCommand();
                target.AddStunTimer(ability.duration_sec);
                Utils.Log(string.Format("STUN hit. ({0} to {1})", NameId, target.name));
            }
            else {
                Utils.Log(string.Format("STUN missed. ({0} to {1})", NameId, target.name));
            }

            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind, false, miss);
        }

        void AbilityBerserker(ActiveAbility ability, PlayerUnit target) {
            target.AddBerserkerTimer(ability.bonus1_attrs, ability.bonus1, ability.duration_sec);
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        /// <summary>
        /// Sets this unit's hate on the target to the current top value plus ability.hate, e.g. top
        /// 800 and hate 100 give 900, so a positive hate puts the caster on top. The log lines
        /// dereference the top entry's target, so an enemy with no hate entries could fail here.
        /// </summary>
        void AbilityTaunt(ActiveAbility ability, EnemyUnit target) {
            var hate = target.FindHighestHateUnit();
            Utils.Log(string.Format("before t:{0}, high_hate:{1}, val:{2}", target.name, hate.target.name, hate.high_hate_val));
            target.HateFix(this, hate.high_hate_val + ability.hate);
            hate = target.FindHighestHateUnit();
            Utils.Log(string.Format("after t:{0}, high_hate:{1}, val:{2}", target.name, hate.target.name, hate.high_hate_val));
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        /// <summary>
        /// The barrier amount uses the same calculation as a heal, including the rod cap, and the
        /// client is notified that the buff started.
        /// </summary>
        void AbilitySkin(ActiveAbility ability, PlayerUnit target) {
            var val = HealCalc(ability);
            target.SkinFix(val);
            Utils.Log(string.Format("Skin Start value:{0}", val));
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
            battle.soloBattleClient.BuffNotify(ActionUtil.GenerateBuffStartEnd(target, 20, true));
        }

        /// <summary>
        /// Works the opposite way to resurrection: only a living target gets a pending revive buff
        /// holding the HP it will return with, and a dead target is reported as a miss.
        /// ReviveAction later spends the buff.
        /// </summary>
        void AbilityRevive(ActiveAbility ability, PlayerUnit target) {
            target.ClearHpMpValue();
            var miss = false;
            if (target.IsDead) {
                miss = true;
            }
            else {
                var hp = ResurrectionHpCalc(ability, target).First();
                target.AddReviveBuffTimer(ability, hp);
            }

            target.SetEffectInfo(ability.effect, 0, 0, ability.name, 0, false, miss);
        }

        /// <summary>
        /// Does nothing unless a revive buff is pending. revive_hp is read into the repeat sequence
        /// before the buff timer is cleared, so the stored HP is still used; the revive is then
        /// recorded as an action and sent to the client targeting this unit.
        /// </summary>
        public void ReviveAction() {
            if (!revive_flg)
                return;
            var vals = Enumerable.Repeat(revive_hp, 1);
            ClearReviveBuffTimer();
            HpModify(vals, this);
            Action(battle.battleTimer);
            SetEffectInfo(revive_ability.effect, 0, 0, revive_ability.name);
            var action = ActionUtil.Generate(
                this,
                ActionUtil.GenerateAction(CMD_ABILITY, string.Empty),
                Enumerable.Repeat<Unit>(this, 1), "action");
            battle.soloBattleClient.ActionNotify(action);
        }

        /// <summary>
        /// Same per-mille resistance roll as poison; on a hit, bonus1 is passed to the anti-regen
        /// timer along with the duration.
        /// </summary>
        void AbilityAntiRegene(ActiveAbility ability, EnemyUnit target) {
            //anti_regene対策
            bool miss = target.anti_regene_resistance_ratio >= UnityEngine.Random.Range(0, 1000);
            if (!miss) {
                target.AddAntiHotTimer(ability.duration_sec, ability.bonus1);
            }

            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, 0, false, miss);
        }

        /// <summary>
        /// bonus1 becomes the drain ratio and value_upper_limiter the per-drain cap that
        /// PhysicDrainProc later reads.
        /// </summary>
        void AbilityPhysicDrain(ActiveAbility ability, PlayerUnit target) {
            target.AddPhysicDrainBuffTimer(ability.bonus1, ability.duration_sec, ability.value_upper_limiter);
            target.ClearHpMpValue();
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        /// <summary>
        /// Unlike most buff helpers, this one leaves the target's displayed HP/MP values uncleared.
        /// </summary>
        void AbilityProtection(ActiveAbility ability, PlayerUnit target) {
            target.AddProtectionBuffTimer(ability.duration_sec);
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        void AbilityCriticalUp(ActiveAbility ability, PlayerUnit target) {
            target.AddCriticalUpBuffTimer(ability.duration_sec, ability.CriticalUpRatio);
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        void AbilityHpBurst(ActiveAbility ability, PlayerUnit target) {
            var gross_offence = ability.GrossOffence(this);
            target.AddHpBurstBuffTimer(ability.duration_sec, gross_offence, ability);
            target.SetEffectInfo(ability.effect, 0, 0, ability.name, ability.ability_kind);
        }

        /// <summary>
        /// Per-mille chance for normal and counter attacks: dexterity 40, critical ratio 10 and no
        /// buff give 50, a 5% chance.
        /// </summary>
        int CriticalRatio {
            get { return total_dexterity + total_critical_ratio + critical_up_ratio; }
        }

        /// <summary>
        /// Ability criticals use a third of dexterity, with integer division, so dexterity 40
        /// contributes 13.
        /// </summary>
        int AbillityCriticalRatio {
            get { return total_dexterity/3 + total_critical_ratio + critical_up_ratio; }
        }

        /// <summary>
        /// Magic criticals use intellect in place of dexterity, at full weight.
        /// </summary>
        int MagicCriticalRatio {
            get { return total_intellect + total_critical_ratio + critical_up_ratio; }
        }

        /// <summary>
        /// Percentage chance, rolled against 0 to 99.
        /// </summary>
        int DoubleRatio {
            get { return total_double_ratio; }
        }

        /// <summary>
        /// Carries one normal hit: its base damage, whether it was critical, and whether it lands
        /// twice.
        /// </summary>
        class NormalAttackResult
        {
            public int damage { get; set; }
            public bool critical { get; set; }
            public bool is_double { get; set; }
        }

        /// <summary>
        /// Base damage uses the weapon attribute with no extra bonus. A critical adds
        /// total_dexterity, and the double roll is independent of the critical roll, so both can
        /// happen together.
        /// </summary>
        NormalAttackResult NormalAttack(EnemyUnit target) {
            var attr = weapon_attr;
            var rval = new NormalAttackResult();
            rval.damage = CalcDamage(attr, 0, target);
            rval.critical = false;
            rval.is_double = false;

            if (CriticalRatio > UnityEngine.Random.Range(0, 1000)) {
                Utils.Log(string.Format("Critical Attack! {0} -> {1}", NameId, target.NameId), Utils.LogLevel.INFO);
                rval.critical = true;
                rval.damage += total_dexterity;
            }

            //**  二回攻撃の場合  **//
            if (DoubleRatio > UnityEngine.Random.Range(0, 100)) {
                Utils.Log(string.Format("Double Attack! {0} -> {1}", NameId, target.NameId), Utils.LogLevel.INFO);
                rval.is_double = true;
            }

            return rval;
        }


        /// <summary>
        /// With useAbility the counter ability's bonus1 is added to offense; without it
        /// counter_ability is not read, so it may be null. A double roll makes two equal hits. No
        /// action time is recorded and no experience is counted, unlike a normal attack.
        /// </summary>
        void CounterAttackBase(EnemyUnit target, bool useAbility) {
            var ca = counter_ability;
            var attr = weapon_attr;
            var rDamage = CalcDamage(attr, (!useAbility) ? 0 : ca.bonus1, target);
            bool critical = false;
            bool isReflection = false;

            if (CriticalRatio > UnityEngine.Random.Range(0, 1000)) {
                critical = true;
                rDamage += total_dexterity;
            }

            if (DoubleRatio > UnityEngine.Random.Range(0, 100)) {
                isReflection = true;
            }

            var vals = Enumerable.Repeat(-rDamage, (isReflection) ? 2 : 1);
            target.ClearHpMpValue();
            target.HpModify(vals, this);

            target.SetEffectInfo(
                battle_effects[0].name, 2, 0, string.Empty, 0, critical);

            // The drain return value is ignored, so this unit is not added to the notified targets
            // even when it heals.
            PhysicDrainProc(vals.Sum());

            var action = ActionUtil.Generate(
                this,
                ActionUtil.GenerateAction(CMD_ATTACK, "反撃"),
                Enumerable.Repeat<Unit>(target, 1), "action");
            battle.soloBattleClient.ActionNotify(action);
        }

        public void CounterAttack(EnemyUnit target) {
            CounterAttackBase(target, true);
        }

        public void CounterAttackPassive(EnemyUnit target) {
            CounterAttackBase(target, false);
        }
        
        /// <summary>
        /// Casts the sword skill straight through CastAbility, so it skips ProcAbility's hate
        /// block, MP or SP cost and recast, yet still counts experience and is sent with the SP
        /// flag set.
        /// </summary>
        public void PassiveSwordCounter(EnemyUnit target) {
            if (sword_skill == null) {
                return;
            }

            CastAbility(sword_skill, Enumerable.Repeat((Unit) target, 1));
            CalcOffenseExpAbility(sword_skill);

            var action = ActionUtil.Generate(
                this,
                ActionUtil.GenerateAction(CMD_ABILITY, sword_skill.name, sword_skill.code, 0, 0, false, 0, true),
                Enumerable.Repeat<Unit>(target, 1), "action");
            battle.soloBattleClient.ActionNotify(action);
        }

        /// <summary>
        /// Adds each ability's recast state at the current battle time when ability info is
        /// requested.
        /// </summary>
        public override BattleInfo.Unit Info(bool show_ability_info = false, bool show_effect_info = false, bool show_buffs = true) {
            var rval = base.Info(show_ability_info, show_effect_info, show_buffs);
            if (show_ability_info) {
                rval.ability_info = active_abilities.Select(aa => aa.RecastInfo(battle.battleTimer)).ToList();
            }
            return rval;
        }

        /// <summary>
        /// Damage that comes out zero or negative is replaced by a small floor: Random.Range(0, 2)
        /// gives 0 or 1, so 1 or 2 with randomness and exactly 1 without.
        /// </summary>
        public int CalcDamage(string attr, int bonus, EnemyUnit target,bool useRandom = true) {
            var off = OffensivePower(attr,bonus);
            var def = target.DefensePower(attr);
            var res = target.Resistance(attr);
            var val = DamageFormula(off, def, res);

            if (val <= 0) {
                if (useRandom)
                    val = UnityEngine.Random.Range(0, 2) + 1;
                else
                    val = 1;
            }

            return val;
        }

        /// <summary>
        /// Integer-attribute form of OffensivePower; it keeps the value as a double until the final
        /// truncation instead of truncating the bonus part separately.
        /// </summary>
        public int OffensivePower(int attr, int bonus = 0) {
            bonus += OffenseBonus(attr);
            double rval = OffensePower(attr);
            rval += (rval * (bonus / 100d));
            return (int) rval;
        }

        /// <summary>
        /// Throws KeyNotFoundException for attributes outside the InitExp key set.
        /// </summary>
        int OffenseExp(int attr) {
            return offense_exps[attr];
        }

        int DefenseExp(int attr) {
            return defense_exps[attr];
        }

        void CalcOffenseExp(int attr) {
            offense_exps[attr] = offense_exps[attr] + 1;
        }

        /// <summary>
        /// Adds one point per listed attribute across all three bonus lists, so an attribute listed
        /// twice is counted twice.
        /// </summary>
        void CalcOffenseExpAbility(ActiveAbility ability) {
            foreach (var attr in ability.bonus1_attrs) {
                CalcOffenseExp(attr);
            }

            foreach (var attr in ability.bonus2_attrs) {
                CalcOffenseExp(attr);
            }

            foreach (var attr in ability.bonus3_attrs) {
                CalcOffenseExp(attr);
            }
        }

        public void CalcDefenseExp(int attr) {
            defense_exps[attr] = defense_exps[attr] + 1;
        }

        /// <summary>
        /// Reads and writes the counters in ATTRIBUTES order; the setter expects a list at least as
        /// long as ATTRIBUTES and throws ArgumentOutOfRangeException otherwise.
        /// </summary>
        public List<int> OffenseExps {
            get { return ATTRIBUTES.Select(attr => offense_exps[attr]).ToList(); }
            set {
                foreach (var x in ATTRIBUTES.Select((attr, index) => new {attr, index})) {
                    offense_exps[x.attr] = value[x.index];
                }
            }
        }

        /// <summary>
        /// Same layout and length rule as OffenseExps, for defense experience.
        /// </summary>
        public List<int> DefenseExps {
            get { return ATTRIBUTES.Select(attr => defense_exps[attr]).ToList(); }
            set {
                foreach (var x in ATTRIBUTES.Select((attr, index) => new {attr, index})) {
                    defense_exps[x.attr] = value[x.index];
                }
            }
        }
    }
}
