/*
 * Keeps the player's garden objects in App.core.gardenObjectVOs in step with the server. Loading
 * merges each returned object into that shared list by id, updating known ones in place and
 * appending new ones. Producing posts to one object, builds the production results, merges the
 * object's new state, and, when the server reports it broken, removes it and lowers the matching
 * produceable or non-produceable count on App.core.gardenVO. The static find and remove helpers do
 * linear searches by id and can be called from outside the proxy.
 */
using LitJson;
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;


namespace Jalriren.Proxy
{
	public class HousingProxy : BaseProxy
	{
		public HousingProxy()
		{
		}
		
		// GET /api/housings.json
		// 所持家具の情報を取得する
		public void LoadGardenObjects(Action callback)
		{
			this.loader.GetJSON ("/api/housings.json", null, (json) => {
				// Objects missing from the response are not removed here; the list only gains or
				// updates entries.
				this.UpdateGardenObjectVOs(json["garden_objects"]);
				callback();
            });
		}

		// POST /api/housings/%ID%produce.json
		// 所持家具から生産物を得る
		// ID 生産を行ったハウジングオブジェクトのID
		public void Produce(GardenObjectVO goVO, Action<GardenObjectVO, List<GardenProductionResultVO>, bool> callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["id"] = goVO.id;
			// The id is sent both in the path and in the body.
			this.loader.PostJSON ("/api/housings/" + goVO.id.ToString() + "produce.json", param, (json) => {
				var vos = new List<GardenProductionResultVO>();
				for(int i=0; i<json["productions"].Count; i++)
				{
					vos.Add(this.BuildGardenProductionResultVO(json["productions"][i]));
				}
				bool broken = (bool)json["broken"];
				GardenObjectVO newGoVO = this.UpdateGardenObjectVO(json["garden_object"]);
				// Removal happens after the merge, so the counter chosen depends on the object's
				// updated produceable flag; the callback still gets newGoVO even though it is no
				// longer in the shared list.
				if (broken)
				{
					RemoveGardenObjectVO(newGoVO.id);
				}
				callback(newGoVO, vos, broken);
			}, error_callback);
		}

		private GardenProductionResultVO BuildGardenProductionResultVO(JsonData json)
		{
			GardenProductionResultVO vo = new GardenProductionResultVO();
			vo.kind = (int)json["kind"];
			// master is read only for item results; other kinds leave itemVO unset, while num is
			// read for every kind.
			if (vo.kind == GardenProductionResultVO.KIND_ITEM)
			{
				vo.itemVO = this.BuildItemVO(json["master"]);
			}
			vo.num = (int)json["num"];
			return vo;
		}

		private void UpdateGardenObjectVOs(JsonData json)
		{
			int i;
			for(i=0; i<json.Count; i++)
			{
				this.UpdateGardenObjectVO(json[i]);
			}
		}

        private GardenObjectVO UpdateGardenObjectVO(JsonData json)
        {
            GardenObjectVO vo = null;

            // A known id has its existing VO overwritten in place, so every holder of that object
            // sees the new values; an unknown id is built fresh and appended.
            vo = HousingProxy.FindGardenObject((int)json["id"]);
            if (vo == null)
            {
                vo = BuildGardenObjectVO(json);
                App.core.gardenObjectVOs.Add(vo);
            }
            else
            {
                vo = BuildGardenObjectVO(json, vo);
            }

            return vo;
        }

        public static void RemoveGardenObjectVO(int id)
        {
            int i;
            for (i = 0; i < App.core.gardenObjectVOs.Count; i++)
            {
                if (App.core.gardenObjectVOs[i].id == id)
                {
                    // The count follows the object's flag, e.g. removing a produceable object
                    // takes produceable_object_count from 5 to 4.
                    if (App.core.gardenObjectVOs[i].produceable)
                    {
                        App.core.gardenVO.produceable_object_count--;
                    }
                    else
                    {
                        App.core.gardenVO.non_produceable_object_count--;
                    }
                    App.core.gardenObjectVOs.Remove(App.core.gardenObjectVOs[i]);
                    // Stops after the first match, so removing inside the loop never skips an
                    // element; an unknown id changes neither the list nor the counts.
                    break;
                }
            }
        }

        public static GardenObjectVO FindGardenObject(int id)
        {
            int i;
            for (i = 0; i < App.core.gardenObjectVOs.Count; i++)
            {
                if (App.core.gardenObjectVOs[i].id == id)
                {
                    return App.core.gardenObjectVOs[i];
                }
            }

            return null;
        }

        /// <summary>
        /// When vo is given, json2vo fills that same object, which is how UpdateGardenObjectVO
        /// keeps existing references valid.
        /// </summary>
        private GardenObjectVO BuildGardenObjectVO(JsonData json, GardenObjectVO vo = null)
        {
            if (vo == null)
            {
                vo = new GardenObjectVO();
            }

            json2vo(vo, json);
            return vo;
        }

	}
}
