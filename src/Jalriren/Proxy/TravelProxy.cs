/*
 * Sends travel actions for a unit and copies the server's travel state back onto the caller's
 * `UnitVO`. Each action posts only the unit id, passes the response to `UpdateTravelUnitVO`, then
 * calls back. `Load` fetches every travel at once and looks up each unit through `UnitVO.FindBy`
 * with the entry's "unit_id". `ComeBack` also builds a `TravelRewardVO` from the same response.
 * `Cancel` and `Finish` are the only calls that accept an error callback.
 */
using System;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;

namespace Jalriren.Proxy
{
    public class TravelProxy : BaseProxy
    {
        public TravelProxy()
        {
        }

        public void Load(Action callback)
        {
            loader.GetJSON("/api/travels.json", null, (JsonData json) => {
                for (var i = 0; i < json.Count; i++)
                {
                    // Each array entry must contain "unit_id" as an integer; the found `UnitVO` is
                    // updated in place.
                    var unitVO = UnitVO.FindBy((int)json[i]["unit_id"]);
                    UpdateTravelUnitVO(json[i], unitVO);
                }
                callback();
            });
        }

        public void Leave(UnitVO unitVO, Action callback)
        {
            var dat = new JsonData();
            dat["unit_id"] = unitVO.id;
            loader.PostJSON("/api/travels/leave.json", dat, (JsonData json) => {
                UpdateTravelUnitVO(json, unitVO);
                callback();
            });
        }

        public void Cancel(UnitVO unitVO, Action callback, AppLoader.ErrorCallback error_callback = null)
        {
            var dat = new JsonData();
            dat["unit_id"] = unitVO.id;
            loader.PostJSON("/api/travels/cancel_travel.json", dat, (JsonData json) => {
                UpdateTravelUnitVO(json, unitVO);
                callback();
            }, errorCallback:error_callback);
        }

        public void Finish(UnitVO unitVO, Action callback, AppLoader.ErrorCallback error_callback = null)
        {
            var dat = new JsonData();
            dat["unit_id"] = unitVO.id;
            loader.PostJSON("/api/travels/finish_travel.json", dat, (JsonData json) => {
                UpdateTravelUnitVO(json, unitVO);
                callback();
            }, errorCallback:error_callback);
        }

        public void ComeBack(UnitVO unitVO, Action<TravelRewardVO> callback)
        {
            var dat = new JsonData();
            dat["unit_id"] = unitVO.id;
            loader.PostJSON("/api/travels/come_back.json", dat, (JsonData json) => {
                // The unit's state is updated before the reward is built, so the callback runs
                // with the unit already refreshed.
                UpdateTravelUnitVO(json, unitVO);
                callback(BuildTravelRewardVO(json));
            });
        }

        public void ReturnUnit(UnitVO unitVO, Action callback)
        {
            var dat = new JsonData();
            dat["unit_id"] = unitVO.id;
            loader.PostJSON("/api/travels/return_unit.json", dat, (JsonData json) => {
                UpdateTravelUnitVO(json, unitVO);
                callback();
            });
        }

        /// <summary>
        /// Travel flags and the remaining time are reset to false or zero when their keys are
        /// missing, while exp and level change only when sent. For example, a response with only
        /// "traveling": true leaves `returnable` false and `left_sec` 0, and keeps the old exp and
        /// level.
        /// </summary>
        private void UpdateTravelUnitVO(JsonData json, UnitVO unitVO)
        {
            if (json.Keys.Contains("traveling"))
            {
                unitVO.traveling = (bool)json["traveling"];
            } else {
                unitVO.traveling = false;
            }
            if (json.Keys.Contains("returnable"))
            {
                unitVO.returnable = (bool)json["returnable"];
            } else {
                unitVO.returnable = false;
            }
            if (json.Keys.Contains("left_sec"))
            {
                unitVO.left_sec = (int)json["left_sec"];
            } else {
                unitVO.left_sec = 0;
            }
            if (json.Keys.Contains("current_exp"))
            {
                unitVO.exp = (int)json["current_exp"];
            }
            if (json.Keys.Contains("current_lv"))
            {
                unitVO.job_level = (int)json["current_lv"];
            }
        }

        /// <summary>
        /// "exp" and "items" are required; each item is appended in order to the `itemVOs` list
        /// that the new VO already holds.
        /// </summary>
        private TravelRewardVO BuildTravelRewardVO(JsonData json)
        {
            var vo = new TravelRewardVO();
            vo.exp = (int)json["exp"];
            for (var i = 0; i < json["items"].Count; i++)
            {
                vo.itemVOs.Add(BuildItemVO(json["items"][i]));
            }
            return vo;
        }
    }
}
