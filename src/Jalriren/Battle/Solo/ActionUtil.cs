/*
 * Static builders that turn Solo battle units and values into BattleInfo records. Each method
 * fills a fresh object from its arguments and snapshots units through Unit.Info, using a flag
 * combination fixed per record type. Actors of actions, HotDot, HpBurst and failure records use
 * (true, false, true); targets use (false, true, true); buff owners use (false, false, false).
 * Nothing is cached or shared between calls.
 */
using Jalriren.Battle.BattleInfo;
using System.Collections.Generic;
using LitJson;
using System.Linq;

namespace Jalriren.Battle.Solo
{
    public class ActionUtil
    {
        /// <summary>
        /// BattleInfo.ActionInfo オブジェクトを作成する
        /// </summary>
        /// <param name="actor">行動を行うユニット</param>
        /// <param name="detail">行動詳細情報</param>
        /// <param name="targets">行動対象ユニットのコレクション</param>
        public static BattleInfo.ActionInfo Generate(Unit actor, ActionDetail detail, IEnumerable<Unit> targets, string info_type = "action")
        {
            var action = new BattleInfo.ActionInfo();
            action.battle_message_id = actor.battle_message_id;
            action.action = detail;
            // Targets are snapshotted with a different Info flag set from the actor below.
            action.targets = GenerateTargets(targets);
            action.actor = actor.Info(true, false, true);
            return action;
        }

        /// <summary>
        /// BattleInfo.ActionDetail オブジェクトを作成する
        /// </summary>
        public static BattleInfo.ActionDetail GenerateAction(string action, string name = "", int code = 0, int kind = 0, int ability_kind = 0, bool magic_flg = false, int target_kind = 0, bool use_sp = false, bool stance = false)
        {
            var action_info = new BattleInfo.ActionDetail();
            action_info.action = action;
            action_info.name = name;
            action_info.code = code;
            action_info.kind = kind;
            action_info.ability_kind = ability_kind;
            action_info.magic_flg = magic_flg;
            action_info.target_kind = target_kind;
            action_info.use_sp = use_sp;
            action_info.stance = stance;
            return action_info;
        }

        /// <summary>
        /// BattleInfo.Buff オブジェクトを作成する
        /// </summary>
        public static BattleInfo.Buff GenerateBuffStartEnd(Unit target, int ability_kind, bool is_start, bool is_buff = true, int attr = 1, int level = -1)
        {
            var buff = new BattleInfo.Buff();
            buff.ability_kind = ability_kind;
            buff.start = is_start;
            buff.buff = is_buff;
            buff.attr = attr;
            buff.actor = target.Info(false, false, false);
            buff.level = level;
            return buff;
        }

        /// <summary>
        /// BattleInfo.HotDotInfo オブジェクトを作成する
        /// </summary>
        public static BattleInfo.HotDotInfo GenerateHotDot(Unit unit, int effect_value)
        {
            var hot_dot = new BattleInfo.HotDotInfo();
            hot_dot.actor = unit.Info(true, false, true);
            hot_dot.value = effect_value;
            return hot_dot;
        }

        /// <summary>
        /// BattleInfo.HpBurstInfo オブジェクトを作成する
        /// </summary>
        public static BattleInfo.HpBurstInfo GenerateHpBurst(Unit unit, int effect_value, string ability_name)
        {
            var hp_brust = new BattleInfo.HpBurstInfo();
            hp_brust.actor = unit.Info(true, false, true);
            hp_brust.value = effect_value;
            hp_brust.ability_name = ability_name;
            return hp_brust;
        }

        private static List<BattleInfo.Unit> GenerateTargets(IEnumerable<Unit> targets)
        {
            // ToList evaluates the Select once, here, so later changes to the source sequence do
            // not alter the built action; an empty sequence gives an empty list.
            return targets.Select(target => target.Info(false, true, true)).ToList();
        }

        /// <summary>
        /// BattleInfo.FailedInfo オブジェクトを作成する
        /// </summary>
        public static BattleInfo.FailedInfo GenerateFailed(Unit unit, string rejected_cmd, string message = "")
        {
            // message defaults to an empty string when the caller supplies only the rejected
            // command.
            var failed = new BattleInfo.FailedInfo();
            failed.actor = unit.Info(true, false, true);
            failed.rejected_cmd = rejected_cmd;
            failed.message = message;
            return failed;
        }

        /// <summary>
        /// BattleInfo.StancePrepareInfo オブジェクトを作成する
        /// </summary>
        /// <param name="unit">行動を行うユニット</param>
        /// <param name="name">行動名称</param>
        /// <param name="target_player_unit_indexes">対象プレイヤーユニットのインデックスコレクション</param>
        public static BattleInfo.StancePrepareInfo GenerateStancePrepare(Unit unit, string name, IEnumerable<int> target_player_unit_indexes)
        {
            var stance = new BattleInfo.StancePrepareInfo();
            // Only the unit's battle_index is stored, not a full Info snapshot.
            stance.battle_index = unit.battle_index;
            stance.name = name;
            // ToList copies the indexes into a new list at build time.
            stance.share_targets = target_player_unit_indexes.ToList();
            return stance;
        }
    }
}
