    /*
     * Holds one ability's data and tracks when it may be used again. Init sets the starting recast
     * state and IsEnableCast checks it against the current time. After use, NextRecastAt or
     * EnableRecast push recast_at forward, and RecastInfo reports the remaining wait through
     * Leftmsec. now and recast_at share one clock, which Leftmsec converts to milliseconds by
     * multiplying by 1000. GrossOffence and RevisionBonus compute offence from a PlayerUnit's
     * stats and the bonus and ratio fields.
     */
    using System.Collections.Generic;
using System.Linq;
using Jalriren.Battle.BattleInfo;
using System;


namespace Jalriren.Battle.Solo
{
    public class ActiveAbility
    {
        public bool is_set;
        public int code;
        public int id;
        public int attack_count;
        /// <summary>
        /// Ability種別
        /// ソロバトルのactive_abilityのActionとして渡されるkind
        /// </summary>
        public int ability_kind;
        public int bonus1;
        public List<int> bonus1_attrs;
        public int bonus2;
        public List<int> bonus2_attrs;
        public int bonus3;
        public List<int> bonus3_attrs;
        public double damage1_ratio;
        public double damage2_ratio;
        public string description;
        public string effect;
        public int equipment_type;
        public bool front_only_flg;
        public int hate;
        public string name;
        public string kind_name;
        public int kind;
        public int level; //  現在Enemyの時のみ有効
        public bool magic_flg;
        public int mp;
        public double revision_ratio;
        public int revision_status;
        public bool sp_enable;
        public int target_kind;
        /// <summary>
        /// recast(clock-down)タイプ
        /// 0: 常時チャージ
        /// 1: 戦闘回数単位
        /// 2: 分単位
        /// </summary>
        public int charge_type;
        public int recast_sec;
        public int duration_sec;
        public int dot_per_sec;
        /// <summary>
        /// 次にスキル発動できる時刻
        /// </summary>
        public double recast_at;
        /// <summary>
        /// 次にスキル発動できる状態かどうか
        /// </summary>
        public bool in_charging;
        public int value_lower_limiter;
        public int value_upper_limiter;

        public enum TARGET_TYPE {
            ally_one = 1,
            ally_party = 2,
            ally_all = 3,
            ally_self = 4,
            ally_dead = 6,
            ally_all_dead = 7,
            enemy_one = 10,
            enemy_all = 11,
        }
        //PlayerUnitに装備される二心同体スキルに含まれた場合に設定される
        public List<ActiveAbility> dual_abilities;

        //アビリティ毎の状態を初期化する
        public void Init(double now)
        {
            // With charge_type 2 the ability starts not charging, so IsEnableCast stays false
            // until EnableRecast. With charge_type 1, recast_sec itself is stored in recast_at
            // instead of now.
            this.recast_at = now;
            this.in_charging = !IsChargeTypeWaiting;
            if (IsChargeTypeInBattle)
                this.recast_at = recast_sec;
        }

        //次にスキルが使用できる時刻をセットする
        public void NextRecastAt(double now)
        {
            // A recast_sec of 0 or less leaves recast_at unchanged.
            if (recast_sec > 0)
                recast_at = (now + recast_sec);
        }

        //スキルが使用出来るかを返す
        public bool IsEnableCast(double now)
        {
            // The comparison is strictly greater, so when now equals recast_at the ability is not
            // yet usable.
            return (now > recast_at && in_charging);
        }

        //次にスキルが使用できるまでのリキャスト待ち時間を返す(msec)
        private int Leftmsec(double now)
        {
            // While not charging, the full recast length is reported; for example, recast_sec 5
            // gives 5000.
            if (!in_charging)
                return (1000 * recast_sec);

            double tmp = (recast_at - now);
            // Example: recast_at 105.25 and now 100 give 5250; now 106 gives -750, which is
            // clamped to 0.
            int msec = (int)Math.Floor(tmp * 1000);
            return Math.Max(0, msec);
        }


        /// <summary>
        /// Passing enable false still moves recast_at forward but leaves the ability not charging.
        /// </summary>
        public void EnableRecast(double now, bool enable = true)
        {
            NextRecastAt(now);
            this.in_charging = enable;
        }

        public void DisableRecast(bool disable = false)
        {
            // in_charging takes the argument as given, so the default call sets it to false and
            // DisableRecast(true) sets it to true.
            this.in_charging = disable;
        }

        public int RevisionBonus(PlayerUnit player_unit)
        {
            int base_var = 0;

            // Values 1 to 5 pick a stat; any other revision_status leaves the base at 0, so the
            // bonus is 0.
            switch (revision_status)
            {

                case 1: //力修正
                    base_var = player_unit.total_strength;
                    break;

                case 2:
                    base_var = player_unit.total_intellect;
                    break;

                case 3:
                    base_var = player_unit.total_dexterity;
                    break;

                case 4: //すばやさ修正
                    base_var = player_unit.total_agility;
                    break;

                case 5:
                    base_var = player_unit.total_mind;
                    break;
            }
            // The cast truncates toward zero: total_agility 45 with ratio 0.5 gives 22.
            return (int)(base_var * revision_ratio);

        }

        private string AttrToString(int attr_i)
        {
            // An int with no matching BONUS_ATTRIBUTE name prints as its number.
            return ((ActiveAbilityConst.BONUS_ATTRIBUTE)attr_i).ToString();
        }

        public string bonus1_attr_str
        {
            get
            {
                // As with bonus2 and bonus3, an empty bonus1_attrs list gives an empty string.
                if (bonus1_attrs.Count() == 0)
                    return string.Empty;
                // Only the first attribute is named, even when the list holds several.
                return AttrToString(bonus1_attrs.First());
            }
        }

        public string bonus2_attr_str
        {
            get
            {
                if (bonus2_attrs.Count() == 0)
                    return string.Empty;
                return AttrToString(bonus2_attrs.First());
            }
        }

        public string bonus3_attr_str
        {
            get
            {
                if (bonus3_attrs.Count() == 0)
                    return string.Empty;
                return AttrToString(bonus3_attrs.First());
            }
        }

        public int GrossOffence(PlayerUnit player_unit)
        {
            int value = 0;
            // Example: two attributes whose OffensivePower is 100 each give 200; damage1_ratio 1.5
            // makes 300; a revision bonus of 20 makes 320; an upper limiter of 300 then caps it at
            // 300.
            foreach (var attr in bonus1_attrs)
            {
                value += player_unit.OffensivePower(attr, bonus1);
            }

            // A ratio of 0 or below is skipped rather than zeroing the sum.
            if (damage1_ratio > 0)
            {
                value = (int)(value * damage1_ratio);
            }
            value += RevisionBonus(player_unit);
            // Limiters of 0 or less are treated as unset.
            if (value_lower_limiter > 0  && value < value_lower_limiter)
            {
                value = value_lower_limiter;
            }
            if (value_upper_limiter > 0  && value > value_upper_limiter)
            {
                value = value_upper_limiter;
            }
            return  value;
        }

        public int CriticalUpRatio
        {
            get
            {
                // Example: bonus1 3 gives 30; any other ability_kind gives 0.
                return ability_kind == (int)ActiveAbilityConst.ABILITY_KIND.CRITICAL_UP_RATIO ?
                         10 * bonus1 : 0;
            }
        }

        public bool IsTargetEnemy
        {
            get
            {
                return ((int)TARGET_TYPE.enemy_one == this.target_kind ||
                    (int)TARGET_TYPE.enemy_all == this.target_kind);
            }
        }

        public bool IsTargetPlayer
        {
            get
            {
                // Any target_kind other than enemy_one or enemy_all counts as player-side,
                // including values outside TARGET_TYPE.
                return !IsTargetEnemy;
            }
        }

        public bool IsChargeTypeInBattle
        {
            get
            {
                return (charge_type == 1);
            }
        }

        public bool IsChargeTypeWaiting
        {
            get
            {
                return (charge_type == 2);
            }
        }

        public bool IsChargeTypeAny
        {
            get
            {
                // True for types 1 and 2 and for any other non-zero value.
                return !(charge_type == 0);
            }
        }


        public string NameCode
        {
            get
            {
                string t_id = string.Format("{0}", code);
                char t_f = this.magic_flg ? 't' : 'f';
                // Example: code 12, magic_flg true and name Fire give "Code:12 magic:#t #Fire".
                return string.Format("Code:{0} magic:#{1} #{2}", t_id, t_f, name);
            }
        }

        //アビリティのリキャスト状態を返す
        public Ability RecastInfo(double now)
        {
            return new Ability(code, Leftmsec(now));
        }
    }
}
