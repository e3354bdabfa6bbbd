using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
    /// <summary>
    /// An ally unit (the player's character or a shikihime): what the server sends about it, the
    /// stats as parts (base, bonus, merit, active-ability level bonus, equipment) and totals, and
    /// the state a battle keeps on it. The stat parts are properties because UnitProxy fills them
    /// by name from positional arrays laid out as STATUS_LIST.
    /// </summary>
    public class UnitVO : UnitVOBase
    {
        // Codes of the stat a doping item raises (ItemVO.doping_type).
        public const int ATTRIBUTE_TYPE_MAX_HP    = 1;
        public const int ATTRIBUTE_TYPE_MAX_MP    = 2;
        public const int ATTRIBUTE_TYPE_STRENGTH  = 3;
        public const int ATTRIBUTE_TYPE_DEXTERITY = 4;
        public const int ATTRIBUTE_TYPE_INTELLECT = 5;
        public const int ATTRIBUTE_TYPE_AGILITY   = 6;
        public const int ATTRIBUTE_TYPE_MIND      = 7;

        // Offense by attribute number: 1 strike, 2 slash, 3 pierce, 10 fire, 11 water, 12 wind,
        // 20 holy, 21 curse.
        public const int ATTRIBUTE_type1  = 11;
        public const int ATTRIBUTE_type2  = 12;
        public const int ATTRIBUTE_type3  = 13;
        public const int ATTRIBUTE_type10 = 14;
        public const int ATTRIBUTE_type11 = 15;
        public const int ATTRIBUTE_type12 = 16;
        public const int ATTRIBUTE_type20 = 17;
        public const int ATTRIBUTE_type21 = 18;

        // Defense by attribute number, same order.
        public const int DEFENSE_ATTR_type1  = 21;
        public const int DEFENSE_ATTR_type2  = 22;
        public const int DEFENSE_ATTR_type3  = 23;
        public const int DEFENSE_ATTR_type10 = 24;
        public const int DEFENSE_ATTR_type11 = 25;
        public const int DEFENSE_ATTR_type12 = 26;
        public const int DEFENSE_ATTR_type20 = 27;
        public const int DEFENSE_ATTR_type21 = 28;

        /// <summary>
        /// Order of the server's positional stat arrays (total_attrs, bonus_attrs, merit_attrs…);
        /// attrs_exp and attrs_level start at index 7.
        /// </summary>
        public static readonly string[] STATUS_LIST = {
            "hp", "mp", "strength", "intellect", "agility", "dexterity", "mind",
            "offense_attr1", "offense_attr2", "offense_attr3", "offense_attr10", "offense_attr11", "offense_attr12", "offense_attr20", "offense_attr21",
            "defense_attr1", "defense_attr2", "defense_attr3", "defense_attr10", "defense_attr11", "defense_attr12", "defense_attr20", "defense_attr21"
        };

        public int    player_id;
        public int    job_code;
        public int    job_kind;
        public int    job_level;
        public string job_name_avatar;
        public string face_name;
        public string face_name_avatar;
        public string kind_name;
        public string player_name;
        public int    rarity;
        public string description;
        public string flavor_text;
        public string guide_serif;
        public int    guide_status;
        public int    story_master_code;
        public int    release_level_cap_story_master_code;

        // Growth. exp counts within the current job level; next_exp is what that level needs.
        public int exp;
        public int next_exp;
        public int level_cap;
        public int merit_exp;
        public int merit_exp_max;
        public int bonus_total;
        public int bonus_total_cap;

        // State on the home screens.
        public bool in_party;
        public bool in_current_party;
        public int  current_party_index;
        public bool in_raid_party;
        public bool in_mikoshi;
        public bool player_unit_flg;
        public bool is_friend_unit;
        public bool deletion_lock;
        public bool is_summon_new;
        public bool traveling;
        public bool returnable;
        public int  left_sec;

        // Ability slots.
        public int passive_space;
        public int skill_space;
        public int magic_space;
        public int passive_limit_count;
        public int skill_limit_count;
        public int magic_limit_count;

        // Battle.
        public int    order;
        public int    real_hp;
        public int    real_mp;
        public int    sp;
        public int    sp_limit;
        public int    ai_type;
        public int    until_next_turn;
        public int    atb_total_msec;
        public bool   hate;
        public bool   action_inquiry;
        /// <summary>
        /// Units take part unless a raid owner says otherwise.
        /// </summary>
        public bool   bBattleJoin = true;
        public string weapon_attr;
        public int    weapon_type;
        public int    total_hp_recovery;
        public int    total_mp_recovery;
        public int    total_atb_adjust_ratio;
        public int    total_hate_inc_ratio;
        public int    total_hate_dec_ratio;
        public int    total_critical_ratio;
        public int    total_double_ratio;
        public int    total_counter_ratio;
        public int    total_sword_counter_ratio;
        public int    total_spear_critical_ratio;
        public int    total_spear_critical_efficiency_ratio;
        public int    total_axe_critical_ratio;
        public int    total_axe_critical_efficiency_ratio;
        public int total_mp_reduction_attr1;
        public int total_mp_reduction_attr2;
        public int total_mp_reduction_attr3;
        public int total_mp_reduction_attr10;
        public int total_mp_reduction_attr11;
        public int total_mp_reduction_attr12;
        public int total_mp_reduction_attr20;
        public int total_mp_reduction_attr21;

        public EquipmentVO weapon;
        public EquipmentVO shield;
        public EquipmentVO armor;
        public EquipmentVO arm;
        public EquipmentVO lower_part;
        public EquipmentVO accessory;

        /// <summary>
        /// Weapon, shield and armor sub-types (equipment_type) the job may wear; the armor list
        /// also covers arm and lower-part pieces, which share the armor sub-types.
        /// </summary>
        public List<int> equipable_weapon_types = new List<int>();
        public List<int> equipable_shield_types = new List<int>();
        public List<int> equipable_armor_types = new List<int>();

        // Null until the server sends them.
        public List<ActiveAbilityVO> active_abilities;
        public List<PassiveAbilityVO> passive_abilities;
        public List<ActiveAbilityVO> active_ability_compose_estimate;
        public List<PassiveAbilityVO> passive_ability_compose_estimate;

        // Bonus part of each stat (raised by composing).
        public int hp { get; set; }
        public int mp { get; set; }
        public int strength { get; set; }
        public int intellect { get; set; }
        public int agility { get; set; }
        public int dexterity { get; set; }
        public int mind { get; set; }
        public int offense_attr1 { get; set; }
        public int offense_attr2 { get; set; }
        public int offense_attr3 { get; set; }
        public int offense_attr10 { get; set; }
        public int offense_attr11 { get; set; }
        public int offense_attr12 { get; set; }
        public int offense_attr20 { get; set; }
        public int offense_attr21 { get; set; }
        public int defense_attr1 { get; set; }
        public int defense_attr2 { get; set; }
        public int defense_attr3 { get; set; }
        public int defense_attr10 { get; set; }
        public int defense_attr11 { get; set; }
        public int defense_attr12 { get; set; }
        public int defense_attr20 { get; set; }
        public int defense_attr21 { get; set; }

        // Job base part; resistance has only this part and equipment.
        public int base_hp { get; set; }
        public int base_mp { get; set; }
        public int base_strength { get; set; }
        public int base_intellect { get; set; }
        public int base_agility { get; set; }
        public int base_dexterity { get; set; }
        public int base_mind { get; set; }
        public int base_offense_attr1 { get; set; }
        public int base_offense_attr2 { get; set; }
        public int base_offense_attr3 { get; set; }
        public int base_offense_attr10 { get; set; }
        public int base_offense_attr11 { get; set; }
        public int base_offense_attr12 { get; set; }
        public int base_offense_attr20 { get; set; }
        public int base_offense_attr21 { get; set; }
        public int base_defense_attr1 { get; set; }
        public int base_defense_attr2 { get; set; }
        public int base_defense_attr3 { get; set; }
        public int base_defense_attr10 { get; set; }
        public int base_defense_attr11 { get; set; }
        public int base_defense_attr12 { get; set; }
        public int base_defense_attr20 { get; set; }
        public int base_defense_attr21 { get; set; }
        public int base_resistance_attr1 { get; set; }
        public int base_resistance_attr2 { get; set; }
        public int base_resistance_attr3 { get; set; }
        public int base_resistance_attr10 { get; set; }
        public int base_resistance_attr11 { get; set; }
        public int base_resistance_attr12 { get; set; }
        public int base_resistance_attr20 { get; set; }
        public int base_resistance_attr21 { get; set; }

        // Part from active ability levels.
        public int active_ability_lv_bonus_hp { get; set; }
        public int active_ability_lv_bonus_mp { get; set; }
        public int active_ability_lv_bonus_strength { get; set; }
        public int active_ability_lv_bonus_intellect { get; set; }
        public int active_ability_lv_bonus_agility { get; set; }
        public int active_ability_lv_bonus_dexterity { get; set; }
        public int active_ability_lv_bonus_mind { get; set; }
        public int active_ability_lv_bonus_offense_attr1 { get; set; }
        public int active_ability_lv_bonus_offense_attr2 { get; set; }
        public int active_ability_lv_bonus_offense_attr3 { get; set; }
        public int active_ability_lv_bonus_offense_attr10 { get; set; }
        public int active_ability_lv_bonus_offense_attr11 { get; set; }
        public int active_ability_lv_bonus_offense_attr12 { get; set; }
        public int active_ability_lv_bonus_offense_attr20 { get; set; }
        public int active_ability_lv_bonus_offense_attr21 { get; set; }
        public int active_ability_lv_bonus_defense_attr1 { get; set; }
        public int active_ability_lv_bonus_defense_attr2 { get; set; }
        public int active_ability_lv_bonus_defense_attr3 { get; set; }
        public int active_ability_lv_bonus_defense_attr10 { get; set; }
        public int active_ability_lv_bonus_defense_attr11 { get; set; }
        public int active_ability_lv_bonus_defense_attr12 { get; set; }
        public int active_ability_lv_bonus_defense_attr20 { get; set; }
        public int active_ability_lv_bonus_defense_attr21 { get; set; }

        // Merit part and its caps.
        public int merit_hp { get; set; }
        public int merit_mp { get; set; }
        public int merit_strength { get; set; }
        public int merit_intellect { get; set; }
        public int merit_agility { get; set; }
        public int merit_dexterity { get; set; }
        public int merit_mind { get; set; }
        public int merit_offense_attr1 { get; set; }
        public int merit_offense_attr2 { get; set; }
        public int merit_offense_attr3 { get; set; }
        public int merit_offense_attr10 { get; set; }
        public int merit_offense_attr11 { get; set; }
        public int merit_offense_attr12 { get; set; }
        public int merit_offense_attr20 { get; set; }
        public int merit_offense_attr21 { get; set; }
        public int merit_defense_attr1 { get; set; }
        public int merit_defense_attr2 { get; set; }
        public int merit_defense_attr3 { get; set; }
        public int merit_defense_attr10 { get; set; }
        public int merit_defense_attr11 { get; set; }
        public int merit_defense_attr12 { get; set; }
        public int merit_defense_attr20 { get; set; }
        public int merit_defense_attr21 { get; set; }
        public int merit_hp_cap { get; set; }
        public int merit_mp_cap { get; set; }
        public int merit_strength_cap { get; set; }
        public int merit_intellect_cap { get; set; }
        public int merit_agility_cap { get; set; }
        public int merit_dexterity_cap { get; set; }
        public int merit_mind_cap { get; set; }
        public int merit_offense_attr1_cap { get; set; }
        public int merit_offense_attr2_cap { get; set; }
        public int merit_offense_attr3_cap { get; set; }
        public int merit_offense_attr10_cap { get; set; }
        public int merit_offense_attr11_cap { get; set; }
        public int merit_offense_attr12_cap { get; set; }
        public int merit_offense_attr20_cap { get; set; }
        public int merit_offense_attr21_cap { get; set; }
        public int merit_defense_attr1_cap { get; set; }
        public int merit_defense_attr2_cap { get; set; }
        public int merit_defense_attr3_cap { get; set; }
        public int merit_defense_attr10_cap { get; set; }
        public int merit_defense_attr11_cap { get; set; }
        public int merit_defense_attr12_cap { get; set; }
        public int merit_defense_attr20_cap { get; set; }
        public int merit_defense_attr21_cap { get; set; }

        // Attribute proficiency, cumulative exp and level.
        public int offense_attr1_exp { get; set; }
        public int offense_attr2_exp { get; set; }
        public int offense_attr3_exp { get; set; }
        public int offense_attr10_exp { get; set; }
        public int offense_attr11_exp { get; set; }
        public int offense_attr12_exp { get; set; }
        public int offense_attr20_exp { get; set; }
        public int offense_attr21_exp { get; set; }
        public int defense_attr1_exp { get; set; }
        public int defense_attr2_exp { get; set; }
        public int defense_attr3_exp { get; set; }
        public int defense_attr10_exp { get; set; }
        public int defense_attr11_exp { get; set; }
        public int defense_attr12_exp { get; set; }
        public int defense_attr20_exp { get; set; }
        public int defense_attr21_exp { get; set; }

        public int offense_attr1_level { get; set; }
        public int offense_attr2_level { get; set; }
        public int offense_attr3_level { get; set; }
        public int offense_attr10_level { get; set; }
        public int offense_attr11_level { get; set; }
        public int offense_attr12_level { get; set; }
        public int offense_attr20_level { get; set; }
        public int offense_attr21_level { get; set; }
        public int defense_attr1_level { get; set; }
        public int defense_attr2_level { get; set; }
        public int defense_attr3_level { get; set; }
        public int defense_attr10_level { get; set; }
        public int defense_attr11_level { get; set; }
        public int defense_attr12_level { get; set; }
        public int defense_attr20_level { get; set; }
        public int defense_attr21_level { get; set; }

        // Totals. Setting one also records how far it moved, in the matching change_ member.
        private readonly int[] _totals = new int[23];
        private readonly int[] _changes = new int[23];

        public int max_hp { get { return _totals[0]; } set { SetTotal(0, value); } }
        public int max_mp { get { return _totals[1]; } set { SetTotal(1, value); } }
        public int total_strength { get { return _totals[2]; } set { SetTotal(2, value); } }
        public int total_intellect { get { return _totals[3]; } set { SetTotal(3, value); } }
        public int total_agility { get { return _totals[4]; } set { SetTotal(4, value); } }
        public int total_dexterity { get { return _totals[5]; } set { SetTotal(5, value); } }
        public int total_mind { get { return _totals[6]; } set { SetTotal(6, value); } }
        public int total_offense_attr1 { get { return _totals[7]; } set { SetTotal(7, value); } }
        public int total_offense_attr2 { get { return _totals[8]; } set { SetTotal(8, value); } }
        public int total_offense_attr3 { get { return _totals[9]; } set { SetTotal(9, value); } }
        public int total_offense_attr10 { get { return _totals[10]; } set { SetTotal(10, value); } }
        public int total_offense_attr11 { get { return _totals[11]; } set { SetTotal(11, value); } }
        public int total_offense_attr12 { get { return _totals[12]; } set { SetTotal(12, value); } }
        public int total_offense_attr20 { get { return _totals[13]; } set { SetTotal(13, value); } }
        public int total_offense_attr21 { get { return _totals[14]; } set { SetTotal(14, value); } }
        public int total_defense_attr1 { get { return _totals[15]; } set { SetTotal(15, value); } }
        public int total_defense_attr2 { get { return _totals[16]; } set { SetTotal(16, value); } }
        public int total_defense_attr3 { get { return _totals[17]; } set { SetTotal(17, value); } }
        public int total_defense_attr10 { get { return _totals[18]; } set { SetTotal(18, value); } }
        public int total_defense_attr11 { get { return _totals[19]; } set { SetTotal(19, value); } }
        public int total_defense_attr12 { get { return _totals[20]; } set { SetTotal(20, value); } }
        public int total_defense_attr20 { get { return _totals[21]; } set { SetTotal(21, value); } }
        public int total_defense_attr21 { get { return _totals[22]; } set { SetTotal(22, value); } }

        public int change_max_hp { get { return _changes[0]; } }
        public int change_max_mp { get { return _changes[1]; } }
        public int change_total_strength { get { return _changes[2]; } }
        public int change_total_intellect { get { return _changes[3]; } }
        public int change_total_agility { get { return _changes[4]; } }
        public int change_total_dexterity { get { return _changes[5]; } }
        public int change_total_mind { get { return _changes[6]; } }
        public int change_total_offense_attr1 { get { return _changes[7]; } }
        public int change_total_offense_attr2 { get { return _changes[8]; } }
        public int change_total_offense_attr3 { get { return _changes[9]; } }
        public int change_total_offense_attr10 { get { return _changes[10]; } }
        public int change_total_offense_attr11 { get { return _changes[11]; } }
        public int change_total_offense_attr12 { get { return _changes[12]; } }
        public int change_total_offense_attr20 { get { return _changes[13]; } }
        public int change_total_offense_attr21 { get { return _changes[14]; } }
        public int change_total_defense_attr1 { get { return _changes[15]; } }
        public int change_total_defense_attr2 { get { return _changes[16]; } }
        public int change_total_defense_attr3 { get { return _changes[17]; } }
        public int change_total_defense_attr10 { get { return _changes[18]; } }
        public int change_total_defense_attr11 { get { return _changes[19]; } }
        public int change_total_defense_attr12 { get { return _changes[20]; } }
        public int change_total_defense_attr20 { get { return _changes[21]; } }
        public int change_total_defense_attr21 { get { return _changes[22]; } }

        public int total_resistance_attr1 { get; set; }
        public int total_resistance_attr2 { get; set; }
        public int total_resistance_attr3 { get; set; }
        public int total_resistance_attr10 { get; set; }
        public int total_resistance_attr11 { get; set; }
        public int total_resistance_attr12 { get; set; }
        public int total_resistance_attr20 { get; set; }
        public int total_resistance_attr21 { get; set; }

        private void SetTotal(int index, int value)
        {
            _changes[index] = value - _totals[index];
            _totals[index] = value;
        }

        private string _job_name;

        /// <summary>
        /// The job name shown, which is the avatar's while one is worn.
        /// </summary>
        public string job_name
        {
            get { return string.IsNullOrEmpty(job_name_avatar) ? _job_name : job_name_avatar; }
            set { _job_name = value; }
        }

        public string job_name_origin
        {
            get { return _job_name; }
        }

        public bool IsAvatar()
        {
            return !string.IsNullOrEmpty(face_name_avatar) && face_name_avatar != face_name;
        }

        /// <summary>
        /// Face drawn now: the avatar's when one is set, else the unit's own.
        /// </summary>
        private string current_face_name
        {
            get { return string.IsNullOrEmpty(face_name_avatar) ? face_name : face_name_avatar; }
        }

        /// <summary>
        /// Asset name of the face, for example "c_0_12_0001" for face name "0_12".
        /// </summary>
        public string image_name
        {
            get { return "c_" + current_face_name + "_0001"; }
        }

        public string face_icon_image_path
        {
            get { return GetFaceIconImagePath(current_face_name); }
        }

        public string face_icon_image_path_origin
        {
            get { return GetFaceIconImagePath(face_name); }
        }

        public string chip_path
        {
            get { return AssetBundlePaths.char_chip_path + image_name; }
        }

        public string chip_path_origin
        {
            get { return AssetBundlePaths.char_chip_path + "c_" + face_name + "_0001"; }
        }

        public string face_scene_image_path
        {
            get { return AssetBundlePaths.face_scene_path + image_name; }
        }

        public string face_paper_image_path
        {
            get { return AssetBundlePaths.face_paper_path + image_name; }
        }

        public static string GetFaceIconImagePath(string faceName)
        {
            return AssetBundlePaths.face_icon_path + "c_" + faceName + "_0001";
        }

        /// <summary>
        /// Units are the player's own when they carry the player's id; a rented unit is not.
        /// </summary>
        public bool isOwn
        {
            get { return player_id == App.core.playerVO.id; }
        }

        public bool isOwnWithFriend
        {
            get { return isOwn || is_friend_unit; }
        }

        public string messageTravelLeave
        {
            get { return GetJobMessage(JobMessageMaster.MESSAGE_TYPE_TRAVEL_LEAVE); }
        }

        public string messageTravelBack
        {
            get { return GetJobMessage(JobMessageMaster.MESSAGE_TYPE_TRAVEL_BACK); }
        }

        /// <summary>
        /// One of the job's lines of that type, picked at random; empty when the job has none.
        /// </summary>
        private string GetJobMessage(int messageType)
        {
            var masters = App.core.jobMessageMasters;
            if (masters == null || !masters.ContainsKey(job_code) || !masters[job_code].ContainsKey(messageType))
            {
                return string.Empty;
            }
            List<JobMessageMaster> list = masters[job_code][messageType];
            return list.Count == 0 ? string.Empty : list[UnityEngine.Random.Range(0, list.Count)].body;
        }

        /// <summary>
        /// Recomputes every total except max_hp and max_mp (which the server gives) from its
        /// parts: base + active-ability level bonus + bonus + merit + equipment. Resistance totals
        /// are base + equipment.
        /// </summary>
        public void UpdateTotalStatus()
        {
            for (int i = 2; i < STATUS_LIST.Length; i++)
            {
                string status = STATUS_LIST[i];
                SetStatus("total_" + status, GetStatus("base_" + status)
                    + GetStatus("active_ability_lv_bonus_" + status)
                    + GetStatus(status)
                    + GetStatus("merit_" + status)
                    + GetEquipmentsStatus(status));
            }
            for (int i = 7; i < 15; i++)
            {
                string status = STATUS_LIST[i].Replace("offense_", "resistance_");
                SetStatus("total_" + status, GetStatus("base_" + status) + GetEquipmentsStatus(status));
            }
        }

        /// <summary>
        /// Stat member by name; 0 for a name the unit does not have.
        /// </summary>
        private int GetStatus(string name)
        {
            var propertyInfo = typeof(UnitVO).GetProperty(name);
            return propertyInfo == null ? 0 : (int)propertyInfo.GetValue(this, null);
        }

        private void SetStatus(string name, int value)
        {
            typeof(UnitVO).GetProperty(name).SetValue(this, value, null);
        }

        /// <summary>
        /// Sum of one stat over the six equipment slots; empty slots add nothing.
        /// </summary>
        private int GetEquipmentsStatus(string name)
        {
            int amount = 0;
            foreach (EquipmentVO equipmentVO in new EquipmentVO[] { weapon, shield, armor, arm, lower_part, accessory })
            {
                if (equipmentVO != null)
                {
                    amount += equipmentVO.GetEquipmentStatus(name);
                }
            }
            return amount;
        }

        /// <summary>
        /// Whether the job may wear the piece: weapons and shields by their own lists, armor, arm
        /// and lower parts (types 3 to 5) by the armor list; accessories fit every job.
        /// </summary>
        public bool EquipmentCheck(EquipmentVO equipmentVO)
        {
            switch (equipmentVO.type)
            {
                case 1:
                    return equipable_weapon_types.Contains(equipmentVO.equipment_type);
                case 2:
                    return equipable_shield_types.Contains(equipmentVO.equipment_type);
                case 3:
                case 4:
                case 5:
                    return equipable_armor_types.Contains(equipmentVO.equipment_type);
            }
            return true;
        }

        /// <summary>
        /// An ability tied to a weapon (equipment_type 1 to 5) can be set only by a job that may
        /// wear that weapon; others can always be set.
        /// </summary>
        public bool AbleToSetActiveAbilityCheck(ActiveAbilityVO activeAbilityVO)
        {
            if (activeAbilityVO.equipment_type < EquipmentVO.WEAPON_EQUIPMENT_TYPE_SORD || activeAbilityVO.equipment_type > EquipmentVO.WEAPON_EQUIPMENT_TYPE_MAGIC)
            {
                return true;
            }
            return equipable_weapon_types.Contains(activeAbilityVO.equipment_type);
        }

        public ActiveAbilityVO GetActiveAbilityVO(int code)
        {
            return active_abilities == null ? null : active_abilities.Find(vo => vo.code == code);
        }

        /// <summary>
        /// Number of learned skills and magics.
        /// </summary>
        public int GetActiveAbilityNum()
        {
            return active_abilities == null ? 0 : active_abilities.Count;
        }

        /// <summary>
        /// Sum of the learned abilities' levels, shown as "SLv".
        /// </summary>
        public int GetActiveAbilityLevelSum()
        {
            return active_abilities == null ? 0 : active_abilities.Sum(vo => vo.level);
        }

        public int GetActiveAbilityComposeEstimateNum()
        {
            return active_ability_compose_estimate == null ? 0 : active_ability_compose_estimate.Count;
        }

        public int GetActiveAbilityComposeEstimateLevelSum()
        {
            return active_ability_compose_estimate == null ? 0 : active_ability_compose_estimate.Sum(vo => vo.level);
        }

        /// <summary>
        /// At the game's highest job level.
        /// </summary>
        public bool IsJobLevelMax(int level)
        {
            return level >= App.core.gameInfoVO.level_cap;
        }

        /// <summary>
        /// At this unit's current level cap, past which exp turns into merit.
        /// </summary>
        public bool IsJobLevelLimit(int level)
        {
            return level >= level_cap;
        }

        /// <summary>
        /// Level, exp within the level and that level's requirement ("level", "exp", "max_exp")
        /// after gaining addExp, from the job level master of the unit's exp group. Levels stop at
        /// the unit's level cap, where exp is kept within the level's requirement.
        /// </summary>
        public Dictionary<string, int> EstimateJobValues(int addExp)
        {
            int level = job_level;
            int exp = this.exp + addExp;
            int maxExp = GetJobNextExp(level);
            while (!IsJobLevelLimit(level) && maxExp > 0 && exp >= maxExp)
            {
                exp -= maxExp;
                level++;
                maxExp = GetJobNextExp(level);
            }
            if (IsJobLevelLimit(level) && exp > maxExp)
            {
                exp = maxExp;
            }
            var values = new Dictionary<string, int>();
            values["level"] = level;
            values["exp"] = exp;
            values["max_exp"] = maxExp;
            return values;
        }

        /// <summary>
        /// Exp the job level needs for the next one; 0 when the master has no row.
        /// </summary>
        private int GetJobNextExp(int level)
        {
            var expGroups = App.core.jobExpGroupMasters;
            if (expGroups == null || !expGroups.ContainsKey(job_code) || !App.core.nextJobExpMasters.ContainsKey(expGroups[job_code]))
            {
                return 0;
            }
            Dictionary<int, int> nextExps = App.core.nextJobExpMasters[expGroups[job_code]];
            return nextExps.ContainsKey(level) ? nextExps[level] : 0;
        }

        /// <summary>
        /// Proficiency of an attribute: kind 1 is offense, any other kind defense; attr is the
        /// attribute number (1, 2, 3, 10, 11, 12, 20, 21).
        /// </summary>
        public int attr_level(int kind, int attr)
        {
            return GetStatus(AttrName(kind, attr) + "_level");
        }

        /// <summary>
        /// Cumulative proficiency exp.
        /// </summary>
        public int attr_exp(int kind, int attr)
        {
            return GetStatus(AttrName(kind, attr) + "_exp");
        }

        /// <summary>
        /// Cumulative exp the next proficiency level needs; at the highest level, the exp of that
        /// level.
        /// </summary>
        public int attr_req_exp(int kind, int attr)
        {
            return GetAttrTotalExp(kind, attr_level(kind, attr) + 1);
        }

        public bool IsAttrLevelMax(int kind, int level)
        {
            return level >= (kind == ProficientLevelMaster.KIND_OFFENSE ? App.core.proficientLevelMaxLevelOffense : App.core.proficientLevelMaxLevelDefense);
        }

        /// <summary>
        /// Proficiency level, cumulative exp and the next level's cumulative requirement ("level",
        /// "exp", "max_exp") after gaining addExp; exp stops at the highest level's.
        /// </summary>
        public Dictionary<string, int> EstimateAttrValues(int kind, int attr, int addExp)
        {
            int level = attr_level(kind, attr);
            int exp = attr_exp(kind, attr) + addExp;
            while (!IsAttrLevelMax(kind, level) && exp >= GetAttrTotalExp(kind, level + 1))
            {
                level++;
            }
            int maxExp = GetAttrTotalExp(kind, level + 1);
            if (IsAttrLevelMax(kind, level) && exp > maxExp)
            {
                exp = maxExp;
            }
            var values = new Dictionary<string, int>();
            values["level"] = level;
            values["exp"] = exp;
            values["max_exp"] = maxExp;
            return values;
        }

        private static string AttrName(int kind, int attr)
        {
            return (kind == ProficientLevelMaster.KIND_OFFENSE ? "offense_attr" : "defense_attr") + attr;
        }

        /// <summary>
        /// Exp needed from level 0 to reach the level: the proficiency master's require_exp of
        /// levels 1 up to it, stopping at the first level the master lacks.
        /// </summary>
        private static int GetAttrTotalExp(int kind, int level)
        {
            int sum = 0;
            int masterKind = kind == ProficientLevelMaster.KIND_OFFENSE ? kind : ProficientLevelMaster.KIND_DEFENSE;
            if (App.core.proficientLevelMaster == null || !App.core.proficientLevelMaster.ContainsKey(masterKind))
            {
                return sum;
            }
            Dictionary<int, ProficientLevelMaster> masters = App.core.proficientLevelMaster[masterKind];
            for (int lv = 1; lv <= level && masters.ContainsKey(lv); lv++)
            {
                sum += masters[lv].require_exp;
            }
            return sum;
        }

        /// <summary>
        /// Clears the status ailments left from an earlier battle.
        /// </summary>
        public void ClearBuff()
        {
            hasStink = false;
            hasStun = false;
            hasBerserker = false;
            hasPoison = false;
            hasSilence = false;
        }

        /// <summary>
        /// The player's own character among the loaded units, or null.
        /// </summary>
        public static UnitVO GetMyUnit()
        {
            foreach (UnitVO unitVO in App.core.unitVOs)
            {
                if (unitVO.player_unit_flg)
                    return unitVO;
            }
            return null;
        }

        /// <summary>
        /// The loaded unit with that id, or null.
        /// </summary>
        public static UnitVO FindBy(int id)
        {
            foreach (UnitVO unitVO in App.core.unitVOs)
            {
                if (unitVO.id == id)
                    return unitVO;
            }
            return null;
        }

        /// <summary>
        /// Party order, for List.Sort.
        /// </summary>
        public static int OrderAscending(UnitVO x, UnitVO y)
        {
            return x.order - y.order;
        }
    }
}
