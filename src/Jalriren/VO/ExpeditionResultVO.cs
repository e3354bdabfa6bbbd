/*
 * Gathers what an expedition result reports: region, map, rank and money gains, experience and
 * bonuses, opened areas, per-unit XP maps keyed by unit id, time attack data, rental owner
 * details, level-ups, items, event enemy points and event rewards. The lists from
 * levelUpResultUnitVOs down start empty. open_areas, the three dictionaries and time_attack start
 * null.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class ExpeditionResultVO
    {
        public string region_name;
        public int region_id;
        public bool is_event;
        public string map_name;
        public int rank_exp;
        public int up_rank_num;
        public int up_max_ap;
        public int money;
        public int exp;
        public int bonus_exp;
        public bool is_achieve_reward;
        public bool is_great_success;
        public int first_achievement_point_bonus;
        public List<System.Collections.Generic.Dictionary<string, string>> open_areas;
        public Dictionary<int, int> take; // [Unit.id, 所持しているXP]
        public Dictionary<int, int> give; // [Unit.id, 報酬として受け取ったXP]
        public Dictionary<int, int> heal; // [Unit.id, 陣形効果によって得たExp]
        public TimeAttackVO time_attack;
        public bool rental_owner_is_friend;
        public string rental_owner_name;
        public int rental_owner_rank;
        public List<LevelUpResultUnitVO> levelUpResultUnitVOs = new List<LevelUpResultUnitVO>();
        public List<ItemVO> itemVOs = new List<ItemVO>();
        public List<ItemVO> bonusItemVOs = new List<ItemVO>();
        public List<EventEnemyPointResultVO> eventEnemyPointResultVOs = new List<EventEnemyPointResultVO>();
        public List<EventRewardVO> eventRewardVOs = new List<EventRewardVO>();
        public bool is_last_story;
    }
}
