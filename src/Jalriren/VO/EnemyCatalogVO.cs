/*
 * Holds one enemy catalog entry with its reward data, and derives asset paths and flags from its
 * own fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.VO
{
    using Core.AssetBundle;

    public class EnemyCatalogVO
    {

        /// <summary>
        /// Fixed strings for the reward kinds. reward_type is a plain string field, so nothing here
        /// rejects a value outside this set.
        /// </summary>
        public const string REWARD_TYPE_ITEM = "ItemMaster";
        public const string REWARD_TYPE_WEAPON = "WeaponMaster";
        public const string REWARD_TYPE_SHIELD = "ShieldMaster";
        public const string REWARD_TYPE_ARM = "ArmMaster";
        public const string REWARD_TYPE_ARMOR = "ArmorMaster";
        public const string REWARD_TYPE_LOWER_PART = "LowerPartMaster";
        public const string REWARD_TYPE_ACCESSORY = "AccessoryMaster";
        public const string REWARD_TYPE_MONEY = "Money";
        public const string REWARD_TYPE_POWER = "Power";

        public int id;
        public int group_code;
        public string name;
        public string graphic;
        public int term;
        public int total;
        public string require_count;
        public string reward_type;
        public string reward_id;
        public string reward_name;

        public string monster_small_icon_path
        {
            // graphic is appended directly to the small icon folder path.
            get { return AssetBundlePaths.monster_small_icon_path + graphic;}
        }

        public string monster_chip_path
        {
            get
            {
                // Only a size of exactly "l" uses the boss chip folder. Any other size, including
                // null or "L", uses the enemy chip folder.
                if (size == "l")
                {
                    return AssetBundlePaths.boss_chip_path + graphic;
                }
                else
                {
                    return AssetBundlePaths.enemy_chip_path + graphic;
                }
            }
        }

        public string reward_icon_path;
        public int reward_equipment_type;
        public int reward_equipment_equipment_type;
        public int reward_rarity;
        public string reward_num;
        public List<string> region_names = new List<string>();
        public bool is_raid {
            // True when region_names holds the one fixed region name compared here. The list
            // starts empty, so a new entry reads false until names are added.
            get { return region_names.Contains("協力戦"); }
        }
        public bool unknown {
            get {
                // require_count is a string, and only the literal "?" marks the entry as unknown.
                // An empty or null count gives false.
                if (require_count == "?") {
                    return true;
                }
                return false;
            }
        }
        public bool rewardable;
        public bool completed;
        public int sort_order;
        public string description;
        public string size;
    }
}
