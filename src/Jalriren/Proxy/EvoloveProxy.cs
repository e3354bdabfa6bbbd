/*
 * Handles job changes for units: Show fetches what a change needs, and Evolve performs it. Show
 * reloads the inventory before calling back, so owned counts match the required items. Evolve
 * swaps the old unit for the returned one, records any new story once by code, then reloads the
 * player and then the unit list before handing back the new unit, the story (or null) and the
 * party_alert flag.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using Jalriren.Proxy;
using UnityEngine.UI;
using System.Linq;

namespace Jalriren.Proxy
{
	// 転職用構成
	public class EvoloveProxy : BaseProxy
	{
		// ジョブチェンジ情報取得
	    public void Show(UnitVO unitVO, Action<EvolveVO> callback, AppLoader.ErrorCallback error_callback, bool hyper = false )
		{
			var para = new Dictionary<string, string>();
			// The hyper parameter is sent only when true, as the string "True"; otherwise it is
			// left out of the request.
			if (hyper == true) para.Add("hyper", true.ToString());
			loader.GetJSON ("/api/evolves/" + unitVO.id + ".json", para, (JsonData json) => {
				App.proxy.inventoryProxy.LoadInventory(() => {
		    		callback(BuildJobEvolveVO(json));
				});
			}, error_callback);
		}

		// ジョブチェンジ実行
		public void Evolve( UnitVO unitVO, bool dontAccident, int useSoulCode, Action<UnitVO,StoryVO,bool> callback, bool hyper = false)
		{
			var p = new JsonData ();
			p ["id"] = unitVO.id;
			p ["dont_accident"] = dontAccident;
			p ["hyper"] = hyper;
			p ["use_soul_code"] = useSoulCode;
			loader.PostJSON ("/api/evolves.json", p, (JsonData json) => {
				// The old unit is removed before the returned unit is built, so the store never
				// holds both.
				App.proxy.unitProxy.RemoveUnitVO(unitVO); // 存在しなくなるのでそのまま消す
				var newUnitVO = App.proxy.unitProxy.BuildOrUpdateUnitVO(json["unit"]); // アップデート
				StoryVO storyVO = null;
				var party_alert = (bool)json["party_alert"];
				if (json.Keys.Contains ("story")) { // ストーリー情報があれば追加
					storyVO = BuildStoryVO (json [ "story" ]);	
					// A story whose code is already in App.core.storyVOs is still returned, but is
					// not added again.
					if (App.core.storyVOs.Where(a => a.code == storyVO.code).FirstOrDefault() == null)
						App.core.storyVOs.Add (storyVO);
				}

				App.proxy.playerProxy.LoadSelf(()=>{ // 必要素材の総数が変わっているのでプレイヤーを更新
					App.proxy.unitProxy.LoadSelfUnits(()=>{ // 必要素材の総数が変わっているのでユニット一覧を更新
						callback(newUnitVO, storyVO, party_alert);
					});
				});
			}, null, false, null, true, true);
		}

		// JOB情報作成
		EvolveVO BuildJobEvolveVO( JsonData json )
		{
			var vo = new EvolveVO();
			vo.itemVOs = new List<ItemVO> ();
			json2vo (vo, json);
			var arr = json ["require_items"];
			for (int i=0; i<arr.Count; i++) {
				var needNum = (int)arr[i]["num"];
				var itemJson = arr [i] ["item"];
				var itemVO = new ItemVO ();
				json2vo (itemVO, itemJson);
				// num is set to the required amount from the wrapper entry and overwrites any num
				// read from the item JSON.
				itemVO.num = needNum;
				vo.itemVOs.Add (itemVO);
			}

			return vo;
		}
	}

}
