/*
 * Handles produceable garden facilities: producing from one, reinforcing one with items, and
 * switching a group's active state. Each action POSTs ids and merges the reply into the shared
 * App.core.gardenObjectVOs list. UpdateGardenObjectVO is the merge point: it finds a garden object
 * by id through FindGardenObject, then either refreshes that instance in place or builds and
 * appends a new one. RemoveGardenObjectVO takes an object out of the list and keeps the garden's
 * produceable and non-produceable counters in step with it.
 */
using System.Collections.Generic;
using LitJson;
using System.Linq;
using System;

using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
    public class ProduceableFacilityProxy : BaseProxy
    {
        public ProduceableFacilityProxy() { }

        public void Produce(GardenObjectVO goVO, Action<GardenObjectVO, List<GardenProductionResultVO>, bool> callback, AppLoader.ErrorCallback error_callback = null)
        {
            JsonData param = new JsonData();
            param["garden_object_id"] = goVO.id;

            loader.PostJSON("/api/produceable_facilities/produce.json", param, (json) =>
            {
                List<GardenProductionResultVO> gardenProductionResultVOList = new List<GardenProductionResultVO>();
                // Every entry of "productions" becomes one result, in reply order.
                for (int i = 0; i < json["productions"].Count; ++i)
                {
                    GardenProductionResultVO vo = BuildGardenProductionResultVO(json["productions"][i]);
                    gardenProductionResultVOList.Add(vo);
                }

                // "broken" is a required boolean in the reply, and it is read before the garden
                // object is merged.
                bool broken = (bool)json["broken"];
                GardenObjectVO garden_object_vo = UpdateGardenObjectVO(json["garden_object"]);

                //品切れの場合に庭の生産物を消す
                if (broken)
                {
                    // When broken, the object is dropped from the shared list, but the callback
                    // still receives its VO along with broken = true.
                    RemoveGardenObjectVO(garden_object_vo.id);
                }
                callback(garden_object_vo, gardenProductionResultVOList, broken);
            }, error_callback, false, null, true, true);
        }

        public void Reinforce(GardenObjectVO gardenObjectVO, int itemCode, int num, Action<GardenObjectVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            JsonData param = new JsonData();
            param["garden_object_id"] = gardenObjectVO.id;
            param["item_code"] = itemCode;
            param["num"] = num;

            loader.PostJSON("/api/produceable_facilities/reinforce.json", param, (json) =>
            {
                // The reply is one garden object; the callback gets the VO that was passed in, not
                // the one UpdateGardenObjectVO returns.
                UpdateGardenObjectVO(json);
                callback(gardenObjectVO);
            }, error_callback, false, null, true, true);
        }

        public void SwitchActive(List<GardenObjectVO> gardenObjectVOList, Action<List<GardenObjectVO>> callback, AppLoader.ErrorCallback error_callback = null)
        {
            JsonData param = new JsonData();
            JsonData gardenObjectIDJson = new JsonData();

            // The ids are sent as a JSON array in list order.
            var ids = gardenObjectVOList.Select(vo => vo.id).ToArray();
            foreach (int id in ids)
            {
                gardenObjectIDJson.Add(id);
            }
            param["garden_object_ids"] = gardenObjectIDJson;

            loader.PostJSON("/api/produceable_facilities/switch_active.json", param, (json) =>
            {
                // The reply is read as an array of garden objects, and each one is merged by id.
                UpdateGardenObjectVOs(json);
                callback(gardenObjectVOList);
            }, error_callback, false, null, true, true);
        }

        private GardenProductionResultVO BuildGardenProductionResultVO(JsonData json)
        {
            GardenProductionResultVO vo = new GardenProductionResultVO();
            vo.kind = (int)json["kind"];
            // itemVO is filled only for KIND_ITEM and is left at its default for other kinds,
            // while num is read for every kind.
            if (vo.kind == GardenProductionResultVO.KIND_ITEM)
            {
                vo.itemVO = BuildItemVO(json["master"]);
            }
            vo.num = (int)json["num"];
            return vo;
        }

        private void UpdateGardenObjectVOs(JsonData json)
        {
            for (int i = 0; i < json.Count; ++i)
            {
                UpdateGardenObjectVO(json[i]);
            }
        }

        private GardenObjectVO UpdateGardenObjectVO(JsonData json)
        {
            GardenObjectVO gardenObjectVO = null;
            // A known id is refreshed in place, so references held elsewhere see the new fields.
            // An unknown id is built fresh and appended to the shared list.
            gardenObjectVO = FindGardenObject((int)json["id"]);
            if (gardenObjectVO == null)
            {
                gardenObjectVO = BuildGardenObjectVO(json);
                App.core.gardenObjectVOs.Add(gardenObjectVO);
            }
            else
            {
                gardenObjectVO = BuildGardenObjectVO(json, gardenObjectVO);
            }
            return gardenObjectVO;
        }

        /// <summary>
        /// 庭生産物リストから消す
        /// </summary>
        /// <param name="id">ガーデンオブジェクトのid</param>
        public static void RemoveGardenObjectVO(int id)
        {
            for (var i = 0; i < App.core.gardenObjectVOs.Count; ++i)
            {
                if (App.core.gardenObjectVOs[i].id == id)
                {
                    // The object's produceable flag decides which garden counter drops by one.
                    if (App.core.gardenObjectVOs[i].produceable)
                    {
                        App.core.gardenVO.produceable_object_count--;
                    }
                    else
                    {
                        App.core.gardenVO.non_produceable_object_count--;
                    }
                    App.core.gardenObjectVOs.Remove(App.core.gardenObjectVOs[i]);
                    // Only the first match is removed, and breaking right after Remove keeps the
                    // loop from running on shifted indexes; an unknown id changes nothing.
                    break;
                }
            }
        }

        /// <summary>
        /// 庭生産物リストからガーデンオブジェクトょそれぞれを返す
        /// </summary>
        /// <param name="id">ガーデンオブジェクトのid</param>
        public static GardenObjectVO FindGardenObject(int id)
        {
            // This is a linear scan that returns the first object with the id, or null if none
            // matches.
            for (var i = 0; i < App.core.gardenObjectVOs.Count; ++i)
            {
                if (App.core.gardenObjectVOs[i].id == id)
                {
                    return App.core.gardenObjectVOs[i];
                }
            }
            return null;
        }

        private GardenObjectVO BuildGardenObjectVO(JsonData json, GardenObjectVO vo = null)
        {
            // When vo is given, json2vo writes into that existing object and returns the same
            // instance.
            if (vo == null) vo = new GardenObjectVO();
            json2vo(vo, json);
            return vo;
        }
    }
}
