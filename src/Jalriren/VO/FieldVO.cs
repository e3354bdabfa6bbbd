/*
 * Holds a field map's settings: ids, enemies, mining, fishing and enemy spawn points, display
 * text, fog colour and distance, flags, asset paths, exits, NPCs, town and boss data. Assigning
 * field_string also derives the info and command channel paths, which have no setters of their
 * own. map_name_with_ch reads the current area from the app core to decide on a channel suffix.
 * BuildHome overwrites a few fields with fixed home settings.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.VO
{
    public class FieldVO
    {
        public int id;
        public int area_id;
        private string _infoCh;
        private string _cmdCh;
        private string _field_string;
        public int instance_id;
        public int code;
        public List<string> enemy_names = new List<string>();
        public List<MiningVO> minings = new List<MiningVO>();
        public List<FishingVO> fishings = new List<FishingVO>();
        public List<EnemyPopVO> enemy_pops = new List<EnemyPopVO>();
        public string map_name;
        public int map_effect;
        public string battle_bg_config;
        public int camping_difficulty;
        public int encount_ratio;
        public string info;
        public int fog_r;
        public int fog_g;
        public int fog_b;
        public int fog_a;
        public int fog_distance;
        public bool mini_map_flg;
        public bool town_field;
        public bool boss_field;
        public bool solo_field;
        public string dir_path;
        public string battle_json_path;
        public string bgm_path;
        public string env_path;
        /// <summary>
        /// Unlike the lists above, migration_points and npcs are not created here and start null.
        /// </summary>
        public List<FieldMigrationPointVO> migration_points;
        public List<NpcVO> npcs;
        public TownVO town;
        public LitJson.JsonData bosses;

        public string cmdCh
        {
            get
            {
                return this._cmdCh;
            }
        }
        
        public string infoCh
        {
            get
            {
                return this._infoCh;
            }
        }
        
        public string field_string
        {
            get {
                return this._field_string;
            }
            set {
                this._field_string = value;
                // For field_string "abc" the channels become "/field/abc/info" and
                // "/field/abc/command". Assigning null throws at ToString after _field_string is
                // already stored, leaving the channels unchanged.
                this._infoCh = "/field/" + this._field_string.ToString() + "/info";
                this._cmdCh = "/field/" + this._field_string.ToString() + "/command";
            }
        }
        
        public string map_name_with_ch
        {
            get
            {
                string text = this.map_name;
                // The suffix is added only when the current area's instance_num is not 1, so
                // instance 2 gives map_name + " Ch:2".
                if (Jalriren.Core.App.core.currentAreaVO.instance_num != 1) {
                    text = this.map_name + " Ch:" + this.instance_id.ToString();
                }
                return text;
            }
        }
        
        public string ch_str
        {
            get
            {
                return "Ch:" + this.instance_id.ToString();
            }
        }
        
        /// <summary>
        /// instance_id 0 or below counts as invalid, which covers a new object before instance_id
        /// is assigned.
        /// </summary>
        public bool invalid
        {
            get
            {
                return instance_id <= 0;
            }
        }
        
        /// <summary>
        /// Sets only code, bgm, env and directory; every other field, including map_name and
        /// instance_id, keeps its value.
        /// </summary>
        public void BuildHome()
        {
            this.code = 90;
            this.bgm_path = "/assets/sound/bgm/kagura_home.swf";
            this.env_path = string.Empty;
            this.dir_path = "/assets/field/90";
        }
    }
}
