/*
 * Picks the textures for a skill's frame, target badge, rarity badge and esoterica badge from
 * assigned fields. GetFrame chooses the frame from the ability kind, using the target kind only to
 * tell enemy-aimed from ally-aimed versions of some kinds. The int overload wraps its arguments in
 * a temporary ActiveAbilityVO and takes the same path. The target, rarity and esoterica lookups
 * are independent and return null or a fallback when nothing matches.
 */
using UnityEngine;
using Jalriren.VO;

namespace Scenes.ExpeditionMenu.Battle
{
    /// <summary>
    /// スキル画面で使われるアイコンのAsset
    /// </summary>
    public class SkillIconAsset : MonoBehaviour
    {
        // フレーム
        public Texture2D frame_all;
        public Texture2D frame_attack;
        public Texture2D frame_buff;
        public Texture2D frame_debuff;
        public Texture2D frame_provocation;
        public Texture2D frame_heal;

        // 対象種類アイコン
        public Texture2D enemy_all;
        public Texture2D enemy_one;
        public Texture2D ally_all;
        public Texture2D ally_party;
        public Texture2D ally_one;
        public Texture2D ally_self;

        // レアリティアイコン
        public Texture2D[] rarity_icons;

        /// 究極アイコン
        public Texture2D esoterica_active;
        public Texture2D esoterica_under;

        /// <summary>
        /// 属性によって変わるスキルフレームを取る
        /// </summary>
        public Texture2D GetFrame(ActiveAbilityVO vo)
        {
            Texture2D texture = null;

            // Every branch of this switch calls GetFrameTargetOne, so the result depends only on
            // what that method does with the ability and target kinds.
            switch (vo.target_kind)
            {
                case Skill.TargetKind.ALLY_PARTY:
                case Skill.TargetKind.ALLY_ALL:
                case Skill.TargetKind.ENEMY_ALL:
                    texture = GetFrameTargetOne(vo);
                    break;
                default:
                    texture = GetFrameTargetOne(vo);
                    break;
            }

            return texture;
        }

        /// <summary>
        /// 属性によって変わるスキルフレームを取る
        /// </summary>
        public Texture2D GetFrame(int ability_kind, int target_kind)
        {
            // Only ability_kind and target_kind are set, and these are the only fields the frame
            // lookup reads.
            var vo = new ActiveAbilityVO();
            vo.ability_kind = ability_kind;
            vo.target_kind = target_kind;
            return GetFrame(vo);
        }

        /// <summary>
        /// Maps an ability kind to a frame texture, reading the target kind only for BUFF,
        /// PROVOCATION, QUICK and OFFENCE.
        /// </summary>
        private Texture2D GetFrameTargetOne(ActiveAbilityVO vo)
        {
            Texture2D texture = null;

            // Any kind not listed below, including a new ability kind, gets frame_attack through
            // the default case.
            switch (vo.ability_kind)
            {
                // DAMAGE_ENEMY lands here, while DAMAGE_DIRECT further down takes frame_debuff.
                case Skill.AbilityKind.DAMAGE_ENEMY:
                    texture = frame_attack;
                    break;
                // BUFF, QUICK and OFFENCE depend on direction: ENEMY_ALL or ENEMY_ONE targets get
                // frame_debuff and any other target gets frame_buff. For example, BUFF on
                // ALLY_PARTY gives frame_buff.
                case Skill.AbilityKind.BUFF:
                    if (vo.target_kind == Skill.TargetKind.ENEMY_ALL
                        || vo.target_kind == Skill.TargetKind.ENEMY_ONE)
                    {
                        texture = frame_debuff;
                    }
                    else
                    {
                        texture = frame_buff;
                    }
                    break;
                case Skill.AbilityKind.HEAL:
                    texture = frame_heal;
                    break;
                // DEBUFF always uses frame_debuff, even when aimed at allies, unlike BUFF above.
                case Skill.AbilityKind.DEBUFF:
                    texture = frame_debuff;
                    break;
                case Skill.AbilityKind.REGEN:
                    texture = frame_buff;
                    break;
                case Skill.AbilityKind.PROVOCATION:
                    if (vo.target_kind == Skill.TargetKind.ENEMY_ALL
                        || vo.target_kind == Skill.TargetKind.ENEMY_ONE)
                    {
                        texture = frame_provocation;
                    }
                    else
                    {
                        texture = frame_provocation;
                    }
                    break;
                case Skill.AbilityKind.COUNTER:
                    texture = frame_buff;
                    break;
                case Skill.AbilityKind.QUICK:
                    if (vo.target_kind == Skill.TargetKind.ENEMY_ALL
                        || vo.target_kind == Skill.TargetKind.ENEMY_ONE)
                    {
                        texture = frame_debuff;
                    }
                    else
                    {
                        texture = frame_buff;
                    }
                    break;
                case Skill.AbilityKind.CRITICAL:
                    texture = frame_buff;
                    break;

                // Same enemy-versus-ally rule as BUFF: OFFENCE on ENEMY_ALL yields frame_debuff,
                // and on ALLY_ONE frame_buff.
                case Skill.AbilityKind.OFFENCE:
                    if (vo.target_kind == Skill.TargetKind.ENEMY_ALL
                        || vo.target_kind == Skill.TargetKind.ENEMY_ONE)
                    {
                        texture = frame_debuff;
                    }
                    else
                    {
                        texture = frame_buff;
                    }
                    break;
                case Skill.AbilityKind.POISON:
                    texture = frame_heal;
                    break;
                case Skill.AbilityKind.RECAST:
                    texture = frame_debuff;
                    break;
                case Skill.AbilityKind.STUN:
                    texture = frame_heal;
                    break;
                case Skill.AbilityKind.STINK:
                    texture = frame_debuff;
                    break;
                case Skill.AbilityKind.DAMAGE_DIRECT:
                    texture = frame_debuff;
                    break;
                case Skill.AbilityKind.BERSERKER:
                    texture = frame_heal;
                    break;
                case Skill.AbilityKind.SILENCE:
                    texture = frame_buff;
                    break;
                case Skill.AbilityKind.DEBUFF_DEFENSE:
                    texture = frame_debuff;
                    break;
                case Skill.AbilityKind.BARRIER:
                    texture = frame_debuff;
                    break;
                case Skill.AbilityKind.PROTECT:
                    texture = frame_buff;
                    break;
                case Skill.AbilityKind.REBIRTH:
                    texture = frame_heal;
                    break;
                case Skill.AbilityKind.MP_RECOVER:
                    texture = frame_heal;
                    break;
                case Skill.AbilityKind.DEBUFF_REGION:
                    texture = frame_debuff;
                    break;
                case Skill.AbilityKind.REGEN_CONTROL:
                    texture = frame_debuff;
                    break;
                case Skill.AbilityKind.ABSORPTION:
                    texture = frame_debuff;
                    break;
                case Skill.AbilityKind.RECIPROCATE:
                    texture = frame_buff;
                    break;
                case Skill.AbilityKind.BUFF_CANCEL:
                    texture = frame_buff;
                    break;
                default:
                    texture = frame_attack;
                    break;
            }
            // Not null as long as the frame fields this method uses are assigned, since every
            // case, default included, sets one of them.
            return texture;
        }

        /// <summary>
        /// 属性によって変わるスキルアイコンを取る
        /// </summary>
        public Texture2D GetTargetKind(ActiveAbilityVO vo)
        {
            // Returns the badge for the skill's target kind, or null when the kind has no badge.
            Texture2D texture = null;

            // ALLY_ALL and OWN_ALL share ally_all, and ALLY_ONE and OWN_ONE share ally_one. A
            // target kind not listed, such as RECAST, leaves the result null.
            switch (vo.target_kind)
            {
                case Skill.TargetKind.ENEMY_ALL:
                    texture = enemy_all;
                    break;
                case Skill.TargetKind.ENEMY_ONE:
                    texture = enemy_one;
                    break;
                case Skill.TargetKind.ALLY_ALL:
                case Skill.TargetKind.OWN_ALL:
                    texture = ally_all;
                    break;
                case Skill.TargetKind.ALLY_ONE:
                case Skill.TargetKind.OWN_ONE:
                    texture = ally_one;
                    break;
                case Skill.TargetKind.ALLY_PARTY:
                    texture = ally_party;
                    break;
                case Skill.TargetKind.ALLY_SELF:
                    texture = ally_self;
                    break;
            }

            return texture;
        }

        /// <summary>
        /// Same mapping as the ActiveAbilityVO overload, applied to master data; a change to one
        /// needs the same change in the other.
        /// </summary>
        public Texture2D GetTargetKind(ActiveAbilityMasterVO vo)
        {
            Texture2D texture = null;

            // Reads target_kind from the master record, so runtime and master data show the same
            // badge.
            switch (vo.target_kind)
            {
                case Skill.TargetKind.ENEMY_ALL:
                    texture = enemy_all;
                    break;
                case Skill.TargetKind.ENEMY_ONE:
                    texture = enemy_one;
                    break;
                case Skill.TargetKind.ALLY_ALL:
                case Skill.TargetKind.OWN_ALL:
                    texture = ally_all;
                    break;
                case Skill.TargetKind.ALLY_ONE:
                case Skill.TargetKind.OWN_ONE:
                    texture = ally_one;
                    break;
                case Skill.TargetKind.ALLY_PARTY:
                    texture = ally_party;
                    break;
                case Skill.TargetKind.ALLY_SELF:
                    texture = ally_self;
                    break;
            }

            return texture;
        }

        /// <summary> レアリティアイコンを取る </summary>
        public Texture2D GetRarityIcon(ActiveAbilityVO vo)
        {
            // rarity is 1-based. With five icons, rarity 3 reads element 2, while rarity 0 or 6
            // falls back to element 0; rarity_icons needs at least one element.
            if (vo.rarity - 1 >= rarity_icons.Length || vo.rarity - 1 < 0)
            {
                return rarity_icons[0];
            }

            // Reached only when rarity minus 1 lies within the array bounds.
            return rarity_icons[vo.rarity - 1];
        }

        /// <summary>
        /// 究極覚醒のアイコンを取る
        /// </summary>
        public Texture2D GetEsotericaIcon(ActiveAbilityVO vo)
        {
            if (!vo.esoterica)
            {
                return null;
            }
            // Any charge_type other than 1 or 2 returns null, the same as a skill without the
            // esoterica flag, so callers must handle a missing badge.
            switch (vo.charge_type)
            {
                case 1: //アクティブ
                    return esoterica_active;
                case 2: //パッシブ
                    return esoterica_under;
            }

            return null;
        }

    }
}
