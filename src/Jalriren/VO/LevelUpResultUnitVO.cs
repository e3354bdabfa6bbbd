/*
 * Carries a unit's level-up result after battle: the number of level-ups, experience before and
 * added, merit points gained, per-status differences, and the active and passive abilities learned
 * naturally or through merits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.VO
{
    public class LevelUpResultUnitVO
    {
        public UnitVO unitVO; // 対象ユニット
        public int levelup_times; // レベルUP回数
        public int exp_old; // 増加前経験値
        public int exp_next_old; // レベルアップ停止間近だった場合の、レベルアップで増加する値
        public int merit_exp_old; // 増加前メリット経験値
        public int add_exp; // 増加経験値
        public int add_merit_point; // 増加メリットポイント
        public DetailStatusesVO diffDetailsStatusesVO; // 個別ステータスのdiff(in battle)
        public List<ActiveAbilityVO> learnedActiveAbilityVOs; // 習得したアクティブアビリティリスト
        public List<PassiveAbilityVO> learnedPassiveAbilityVOs; // 自然習得したパッシブアビリティリスト
        public List<PassiveAbilityVO> learnedHeroinePassiveAbilityVOs; // メリットで習得したパッシブアビリティリスト
    }
}
