/*
 * Wraps the field server endpoints and turns their JSON into region, area, time-attack, mining and
 * fishing objects. LoadWorld and GetRegions post a request and pass the built lists to the
 * caller's callback. EnableAreas stores its result in App.core.enableAreaVOs, and BuildRegionVO
 * later reads that list to set the weekly and solo-battle flags, so those flags depend on the last
 * EnableAreas response. UpdateMiningInfo and UpdateFishingInfo replace the lists on a FieldVO,
 * which is the current field unless one is passed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy
{
    public class FieldProxy : BaseProxy
    {
        //ワールド情報
        public void LoadWorld(bool is_event, Action<List<RegionVO>, string, bool> callback)
        {
            var param = new JsonData();
            param["is_event"] = is_event;

            loader.PostJSON("/api/fields/area.json", param, (json) =>
            {
                List<RegionVO> vos = BuildRegionVOs(json["regions"]);

                // Optional keys fall back to defaults: an empty banner path and no timely dungeon
                // when the response omits them.
                string banner_path = string.Empty;
                if (json.Keys.Contains("banner_path")) banner_path = (string)json["banner_path"];

                bool exist_timely_dungeon = false;
                if (json.Keys.Contains("exist_timely_dungeon")) exist_timely_dungeon = (bool)json["exist_timely_dungeon"];


                callback(vos, banner_path, exist_timely_dungeon);
            });
        }

        //現在実装されているエリア情報
        public void EnableAreas(Action callback)
        {
            loader.GetJSON("/api/fields/enable_areas.json", null, (json) =>
            {
                // Replaces the whole shared list, so BuildRegionVO calls made after this see only
                // the latest set of enabled areas.
                App.core.enableAreaVOs = BuildAreaVOs(json);
                callback();
            });
        }

        //リージョンに出現するエリア取得
        public void GetRegions(int id, bool is_event, Action<List<AreaVO>> callback)
        {
            JsonData param= new JsonData();
            param["id"] = id.ToString();
            param["is_event"] = is_event;

            loader.PostJSON("/api/fields/region.json", param , (json) =>
            {
                List<AreaVO> vos = new List<AreaVO>();
                for (int i = 0; i < json["regions"].Count; ++i)
                {
                    // Each entry of the "regions" array is parsed as an area, not a region,
                    // through the same builder that EnableAreas uses.
                    vos.Add(BuildAreaVO(json["regions"][i]));
                }

                // Besides the areas, this response also refreshes the player's skip ticket count
                // as a side effect.
                App.core.playerVO.skip_ticket_num = (int)json["skip_ticket_num"];

                callback(vos);
            });
        }


        //リージョン情報作成
        private List<RegionVO> BuildRegionVOs(JsonData json)
        {
            var vos = new List<RegionVO>();

            for (int i = 0; i < json.Count; ++i)
            {
                var vo = new RegionVO();
                BuildRegionVO(vo, json[i]);

                vos.Add(vo);
            }

            return vos;
        }

        //リージョン情報作成
        private RegionVO BuildRegionVO(RegionVO vo, JsonData json)
        {
            json2vo(vo, json["region"]);

            vo.is_complete = (bool)json["is_complete"];
            vo.is_new = (bool)json["is_new"];

            // end_at is only assigned when the key exists and is non-null, so otherwise it keeps
            // the value json2vo left.
            if (json.Keys.Contains("end_at") && json["end_at"] != null) vo.end_at = (string)json["end_at"];

            // The weekly flag is reset first and then raised if any enabled area with this region
            // code has weekly_flg. For example, if two enabled areas match and only one is weekly,
            // the flag ends true. solo_battle_flg is only ever raised here, never cleared.
            vo.weeky_area_enable = false;
            //現在有効なサーバーから見てウィークリーに下降時間が入っているかどうか
            for (int i = 0; i < App.core.enableAreaVOs.Count; ++i)
            {
                var e_vo = App.core.enableAreaVOs[i];
                if (vo.code == e_vo.region_code && e_vo.enable)
                {
                    if (e_vo.weekly_flg) vo.weeky_area_enable = true;
                    if (e_vo.solo_battle_flg) vo.solo_battle_flg = true;
                }
            }

            return vo;
        }

        //リージョン情報作成
        public List<AreaVO> BuildAreaVOs(JsonData json)
        {
            var vos = new List<AreaVO>();

            for (int i = 0; i < json.Count; ++i)
            {
                var vo = BuildAreaVO(json[i]);

                vos.Add(vo);
            }

            return vos;
        }

        //採掘情報を最新に
        public void UpdateMiningInfo(JsonData mining_jsons, FieldVO vo = null)
        {
            if (vo == null)
                vo = App.core.currentFieldVO;

            // A new list is assigned, so the FieldVO drops earlier entries rather than merging
            // with them.
            vo.minings = new List<MiningVO>();
            for (int i = 0; i < mining_jsons.Count; ++i)
            {
                vo.minings.Add(BuildMiningVO(mining_jsons[i]));
            }
        }

        //釣り情報を最新に
        public void UpdateFishingInfo(JsonData fishing_jsons, FieldVO vo = null)
        {
            if (vo == null)
                vo = App.core.currentFieldVO;

            vo.fishings = new List<FishingVO>();
            for (int i = 0; i < fishing_jsons.Count; ++i)
            {
                vo.fishings.Add(BuildFishingVO(fishing_jsons[i]));
            }
        }

        private MiningVO BuildMiningVO(JsonData json)
        {
            var vo = new MiningVO();
            json2vo(vo, json);
            // Coordinates are read as integer JSON values and converted to float for the Vector2.
            vo.position = new Vector2((float)(long)json["position"]["x"], (float)(long)json["position"]["y"]);
            return vo;
        }

        private FishingVO BuildFishingVO(JsonData json)
        {
            var vo = new FishingVO();
            json2vo(vo, json);
            vo.start_position = new Vector2((float)(long)json["start_position"]["x"], (float)(long)json["start_position"]["y"]);
            // end_position is built from its own end_position entry.
            vo.end_position = new Vector2((float)(long)json["end_position"]["x"], (float)(long)json["end_position"]["y"]);
            return vo;
        }

        //拠点に戻る
        public void GoHome(Action callback)
        {
            loader.PostJSON("/api/fields/go_home.json", null, (json) =>
            {
                // The matching reload is started with an empty callback, and the caller's callback
                // runs right after without waiting for it to finish.
                App.proxy.matchingProxy.load(() =>
                {
                });

                callback();
            });
        }

        //エリア情報
        public AreaVO BuildAreaVO(JsonData json)
        {
            var vo = new AreaVO();
            json2vo(vo, json);

            if (json.Keys.Contains("enemy_names"))
            {
                for (int i = 0; i < json["enemy_names"].Count; ++i)
                {
                    // Names are appended to the list the AreaVO already holds.
                    vo.enemy_names.Add((string)json["enemy_names"][i]);
                }
            }

            if (json.Keys.Contains("available_quests") && json["available_quests"] != null)
            {
                var quest_json = json["available_quests"];
                vo.quests = App.proxy.questProxy.BuildQuestVOs(quest_json);
            }

            // Null when the area JSON has no time attack master.
            vo.time_attack = BuildTimeAttackVO(json);

            return vo;
        }

        //タイムアタック
        public TimeAttackVO BuildTimeAttackVO(JsonData area_json)
        {
            if (!area_json.Keys.Contains("time_attack_master") ||
                area_json["time_attack_master"] == null) return null;

            var json = area_json["time_attack_master"];
            var vo = new TimeAttackVO();
            vo.graphic = (string)json["graphic"];

            if (area_json.Keys.Contains("best_time_record") && area_json["best_time_record"] != null)
            {
                // A best time of -1 marks "no record yet".
                vo.best_time = (double)area_json["best_time_record"];
            }
            else
            {
                vo.best_time = -1;
            }

            if(area_json.Keys.Contains("best_rank_record") && area_json["best_rank_record"] != null)
            {
                // When no rank record exists, best_rank keeps the value it had when constructed.
                // That value then decides which reward rows count as cleared.
                vo.best_rank = (int)area_json["best_rank_record"];
            }

            if (json.Keys.Contains("reward_items"))
            {
                vo.records = BuildTimeAttackRecordVOs(json["reward_items"], vo.best_rank);
            }

            return vo;
        }

        //タイムアタック 報酬
        public List<TimeAttackRecordVO> BuildTimeAttackRecordVOs(JsonData json,int rank)
        {
            var vos = new List<TimeAttackRecordVO>();

            for (int i= 0;i < json.Count;++i)
            {
                JsonData record_json = json[i];

                TimeAttackRecordVO vo = new TimeAttackRecordVO();
                if (record_json.Keys.Contains("record_time")
                    && record_json["record_time"] != null)
                {
                    // The time arrives as a double and is narrowed to float.
                    vo.record_time = (float)((double)record_json["record_time"]);
                }
                vo.reward_type = (int)record_json["reward_type"];
                vo.reward_count = (int)record_json["reward_count"];

                // Reward type 3 never gets an item, even if a master is present. The icon path is
                // built from the master's graphic_id.
                if(vo.reward_type != 3 && record_json.Keys.Contains("reward_master")
                    && record_json["reward_master"] != null)
                {
                    vo.reward_item = BuildItemVO(record_json["reward_master"]);
                    vo.reward_item.icon_path = "/assets/belongings/" + (string)json[i]["reward_master"]["graphic_id"] + ".png";
                }

                //ランクは１始まり
                vo.rank = i + 1;

                //クリア済みか
                vo.is_cleared = vo.rank <= rank;

                vos.Add(vo);
            }

            return vos;
        }


    }
}
