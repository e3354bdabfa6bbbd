/*
 * Holds one area's settings and derived display text: time limit, legion unit cap, weekly name
 * suffix and time-attack status. The derived properties read plain fields and change nothing, so
 * they can be called at any time.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class AreaVO
    {
        public const int KIND_NORMAL = 1;
        public const int KIND_BOSS = 2;

        public const int VIEW_TYPE_STORY = 0;
        public const int VIEW_TYPE_EVENT = 1;

        public int id;

        // ストーリー用
        public int code;
        public int region_code;
        public int field_map_bg_code;
        public string name;
        public int required_ap;
        public int timelimit_min;
        public bool catalog_reward;
        public bool solo_battle_flg;
        public int start_story_code;
        public bool open_region_flg;
        public int unit_num;
        public string description;
        public int instance_num;
        public bool enable;
        public bool weekly_flg;

        public bool legion_match;
        public int lm_min_level;
        public int lm_min_member_num;
        public int lm_minutes;

        public string image_path;
        public List<QuestVO> quests;
        public int required_item_code;
        public string required_item_name;
        public int required_item_num;

        public int exp;
        public double rank_exp_rate;
        public double area_exp_rate;
        public double enemy_exp_rate;

        public int has_required_item_num;

        public int achieved_times;
        public int kind;

        public bool skip_enable;
        public bool reach_required_point_flg;

        //敵名リスト
        public List<string> enemy_names = new List<string>();

        // タイムアタック
        public TimeAttackVO time_attack;

        /// <summary>
        /// Treats zero or a negative limit as unlimited ("無限"); otherwise appends "分", so 30 gives
        /// "30分".
        /// </summary>
        public string timelimit_min_str
        {
            get {
                if (timelimit_min <= 0) {
                    return "無限";
                }
                return timelimit_min + "分";
            }
        }

        /// <summary>
        /// Caps the unit count at 3: a unit_num of 5 gives 3 and 2 stays 2. Values of 3 or less,
        /// including 0 and negatives, pass through unchanged.
        /// </summary>
        public int legion_unit_num
        {
            get { return unit_num <= 3 ? unit_num : 3; }
        }

        // 週間対象エリアは表示名を変更する
        public string name_with_weekday
        {
            // Appends the shrine suffix only when weekly_flg is set, so "Area" becomes "Area
            // ★封印の祠"; a null name turns into just the suffix.
            get
            {
                if (weekly_flg)
                {
                    return name + " ★封印の祠";
                }
                else
                {
                    return name;
                }
            }
        }

        /// <summary>
        /// True exactly when time_attack has been assigned; the TimeAttackVO's contents are not
        /// checked.
        /// </summary>
        public bool is_time_attack
        {
            // time_attack要素が付いていたらTA
            get { return !(time_attack == null); }
        }
    }
}
