/*
 * Describes one enemy group: its level, rewards, timing values, drop items and the enemy units in
 * it. Each unit carries an attack table, string-to-int AI maps, defense and resistance values, and
 * optional extra or mutant info.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.VO
{
    public class EnemyGroupVO
    {
        public int id;
        public int code;
        public int level;
        public int exp;
        public int money;
        public string bgm_path;
        /// <summary>
        /// Has no initializer, so it is null until assigned and must be checked before iterating.
        /// </summary>
        public List<DropItem> drop_item_array;
        public int base_speed_msec;
        public int base_agility;
        public int diff_agility_msec;
        public int cap_speed_msec;
        public int init_delay_msec;
        /// <summary>
        /// Also null until assigned, unlike Enemy's dictionaries, which start empty.
        /// </summary>
        public List<Enemy> enemy_units;
    }

    public class DropItem
    {
        public int item_index;
        public int code;
        public string name;
        public int drop_ratio;
        public string description;
        public bool first_drop;
    }

    public class Enemy
    {
        public int enemy_unit_code;
        public int id;
        public int code;
        public string size;
        public string name;
        public int max_hp;
        public int poison_resistance_ratio;
        public int stun_resistance_ratio;
        public int anti_regene_resistance_ratio;
        public string chip_path;
        public string thumb_small_path;
        public string thumb_large_path;
        public int per_msec;
        public int regene_value;
        public int regene_u50_value;
        public int regene_u25_value;
        public int regene_per_sec;
        /// <summary>
        /// Attacks keyed by an int, starting empty.
        /// </summary>
        public Dictionary<int, Attack> attacks = new Dictionary<int, Attack>();
        /// <summary>
        /// ais, ai_u50s and ai_u25s are separate string-to-int maps that each start empty. Reading
        /// a missing key with the indexer throws KeyNotFoundException, while TryGetValue returns
        /// false.
        /// </summary>
        public Dictionary<string, int> ais = new Dictionary<string, int>();
        public Dictionary<string, int> ai_u50s = new Dictionary<string, int>();
        public Dictionary<string, int> ai_u25s = new Dictionary<string, int>();
        /// <summary>
        /// Defense and resistance use the same eight attribute numbers as DetailStatusesVO.
        /// </summary>
        public int total_defense_attr1;
        public int total_defense_attr2;
        public int total_defense_attr3;
        public int total_defense_attr10;
        public int total_defense_attr11;
        public int total_defense_attr12;
        public int total_defense_attr20;
        public int total_defense_attr21;
        public int total_resistance_attr1;
        public int total_resistance_attr2;
        public int total_resistance_attr3;
        public int total_resistance_attr10;
        public int total_resistance_attr11;
        public int total_resistance_attr12;
        public int total_resistance_attr20;
        public int total_resistance_attr21;
        public int battle_index;
        public int pos;
        /// <summary>
        /// extra_info and mutant_info have no initializer, so they stay null unless set, whatever
        /// extra or mutant hold.
        /// </summary>
        public bool extra;
        public ExtraInfo extra_info;
        public bool mutant_origin;
        public bool mutant;
        public MutantInfo mutant_info;
    }

    /// <summary>
    /// Holds one attack's numbers. Each status effect has its own ratio and duration fields, except
    /// knockback, which has only a ratio.
    /// </summary>
    public class Attack
    {
        public string name;
        public string kind;
        /// <summary>
        /// kind as a string and kind_i as an int are separate fields, and nothing here keeps them
        /// in step.
        /// </summary>
        public int kind_i;
        public int power;
        public int range;
        public string effect_name;
        
        public int poison_ratio;
        public int poison_damage;
        public int poison_duration_sec;
        public int poison_dot_per_sec;
        public int stun_ratio;
        public int stun_duration_sec;
        public int stink_ratio;
        public int stink_duration_sec;
        public int silence_ratio;
        public int silence_duration_sec;
        public int knockback_ratio;
        public int bind_ratio;
        public int bind_duration_sec;
        public int weaken_ratio;
        public int weaken_duration_sec;
        public bool stance_ai;
        public int stance_sec;
        public bool stance_stunable;
        public string stance_prepare_name;
    }

    public class ExtraInfo
    {
        public int pattern;
        public int hp_ratio;
        public int after_sec;
        public int target_battle_index;
        public int pop_limitter;
    }

    public class MutantInfo
    {
        /// <summary>
        /// Uses the camelCase names hpRatio and afterSec where ExtraInfo uses hp_ratio and
        /// after_sec, so code moving values between the two must map the names by hand. loopSec is
        /// a bool here, not a number.
        /// </summary>
        public int pattern;
        public int hpRatio;
        public int afterSec;
        public int target_battle_index;
        public bool loopSec;
        public string preface;
    }
}
