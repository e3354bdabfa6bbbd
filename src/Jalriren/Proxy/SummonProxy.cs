/*
 * Wraps the summon and gacha endpoints and turns their JSON into view objects. Calls that change
 * what the player owns (`Summon`, `ReceiveGachaResult`, `Lot`) build the result first. They then
 * reload player, unit or inventory data before invoking the callback, so the callback sees
 * refreshed state. The lot list loaders store their lists on `App.core` under fixed kinds 2, 3 and
 * 101, while `LotList` only returns its list. The `Build*` methods map responses field by field
 * through `json2vo` and attach nested units, items, stories and present rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Jalriren.Core;
using Jalriren.VO;

using LitJson;
using UniRx;
using UniLinq;

namespace Jalriren.Proxy
{
	public class SummonProxy : BaseProxy
	{
		public SummonProxy ()
		{
		}

		/// <summary>
		/// Reports a result only when "result_type" is present and equals
		/// `GachaResultType.Success`; any other response yields false with a null VO.
		/// </summary>
		public void NotReceived(Action<bool, GachaResultVO> callback)
		{
			loader.GetJSON("/api/summons/not_received.json" , null, (JsonData json)=> {
				var is_result = false;
				GachaResultVO gachaResultVO = null;
				if (json.Keys.Contains("result_type") && (int)json["result_type"] == (int)GachaResultType.Success)
				{
					is_result = true;
					gachaResultVO = BuildGachaResultVO(json);
				}
				callback(is_result, gachaResultVO);
			});
		}

		/// <summary>
		/// The result is parsed before the reloads, then the player and units are reloaded in that
		/// order before the callback receives it; `error_callback` is handed only to the POST.
		/// </summary>
		public void ReceiveGachaResult(int result_type, Action<GachaResultVO> callback, AppLoader.ErrorCallback error_callback = null)
		{
			var dat = new JsonData();
			dat["result_type"] = result_type;
			loader.PostJSON("/api/summons/receive_gacha_result.json" , dat, (JsonData json)=> {
				var result = BuildGachaResultVO(json);
				App.proxy.playerProxy.LoadSelf(()=>{
					App.proxy.unitProxy.LoadSelfUnits(()=>{
						callback(result);
					});
				});
			}, errorCallback:error_callback);
		}

		/// <summary>
		/// Player data and inventory are loaded before the list request because `BuildSummonVOs`
		/// reads owned item counts through `inventoryProxy.GetItemTotalNum`.
		/// </summary>
		public void SummonList(Action<List<SummonVO>> callback)
		{
			App.proxy.playerProxy.LoadSelf(()=>{
				App.proxy.inventoryProxy.LoadInventory(()=>{
					loader.GetJSON("/api/summons/summon_list.json" , null, (JsonData json)=> {
						var summonVOs = BuildSummonVOs(json);
						callback(summonVOs);
					});
				});
			});
		}

		public void Summon(int code, int use_soul_code, int count, Action<GachaResultVO> callback, AppLoader.ErrorCallback error_callback = null)
		{
			var dat = new JsonData();
			dat["code"] = code;
			dat["use_soul_code"] = use_soul_code;
			dat["count"] = count;
			loader.PostJSON("/api/summons.json" , dat, (JsonData json)=> {
				var gachaResultVO = BuildGachaResultVO(json);
				App.proxy.playerProxy.LoadSelf(()=>{
					App.proxy.unitProxy.LoadSelfUnits(()=>{
						callback(gachaResultVO);
					});
				});
			}, errorCallback:error_callback);
		}

		/// <summary>
		/// Unlike the `LoadLot*` methods below, this keeps nothing on `App.core`; the built list
		/// goes only to the callback.
		/// </summary>
		public void LotList(int kind, Action<List<GachaVO>> callback)
		{
			var options = new Dictionary<string, string>() {
				{"kind", kind.ToString()},
			};
			loader.GetJSON("/api/summons/lot_list.json" , options, (JsonData json)=> {
				var retval = BuildGachaVOs(json);
				callback(retval);
			});
		}

		public void LoadLotShikihimeList(Action callback)
		{
			var options = new Dictionary<string, string>() {
				{"kind", "2"},
			};
			loader.GetJSON("/api/summons/lot_list.json" , options, (JsonData json)=> {
				App.core.gachaVOs = BuildGachaVOs(json);
				callback();
			});
		}

		public void LoadLotSkillBookList(Action callback)
		{
			var options = new Dictionary<string, string>() {
				{"kind", "3"},
			};
			loader.GetJSON("/api/summons/lot_list.json" , options, (JsonData json)=> {
				App.core.skillBookGachaVOs= BuildGachaVOs(json);
				callback();
			});
		}

		public void LoadLotItemList(Action callback)
		{
			var options = new Dictionary<string, string>() {
				{"kind", "101"},
			};
			loader.GetJSON("/api/summons/lot_list.json" , options, (JsonData json)=> {
				App.core.itemGachaVOs = BuildGachaVOs(json);
				callback();
			});
		}

		public void IntroductionInfo(Action<SummonIntroductionVO> callback)
		{
			loader.GetJSON("/api/summons/introduction_info.json", null, (JsonData json)=> {
				var vo = BuildSummonIntroductionVO(json);
				callback(vo);
			});
		}

		public void Lot(int kind, int chain, Action<GachaResultVO> callback, AppLoader.ErrorCallback error_callback = null)
		{
			var dat = new JsonData();
			dat["kind"] = kind;
			dat["chain"] = chain;
			loader.PostJSON("/api/summons/lot.json" , dat, (JsonData json)=> {
				var gachaResultVO = BuildGachaResultVO(json);

				// Skill book and item lots refresh the inventory; every other kind refreshes the
				// unit list before the callback runs.
				if (kind == (int)SummonType.SkillBook || kind == (int)SummonType.Item)
				{
					App.proxy.inventoryProxy.LoadInventory(()=>{
						callback(gachaResultVO);
					});
				} else {
					App.proxy.unitProxy.LoadSelfUnits(()=>{
						callback(gachaResultVO);
					});
				}
			}, errorCallback:error_callback);
		}

		/// <summary>
		/// The response body is ignored; the callback only signals that the request completed.
		/// </summary>
		public void Fin(Action callback)
		{
			loader.GetJSON("/api/summons/notify.json" , null, (JsonData json)=> {
				callback();
			});
		}

		public void IsDailyGacha(int kind, Action<bool> callback)
		{
			var dat = new JsonData();
			dat["kind"] = kind;
			loader.PostJSON("/api/summons/is_daily_gacha.json" , dat, (JsonData json)=> {
				callback((bool)json["is_daily_gacha"]);
			});
		}

		/// <summary>
		/// Every `SummonVO` gets a non-null `summon_itemVO` and `summonUnitVO`, even when the
		/// matching keys are missing, in which case they stay freshly constructed. `has_item_num`
		/// is set only when "summon_item" exists.
		/// </summary>
		public List<SummonVO> BuildSummonVOs(JsonData json)
		{
			var retval = new List<SummonVO>();
			SummonVO summonVO = null; SummonItemVO summonItemVO = null; UnitVO summonUnitVO = null;
			for (int i=0; i<json.Count; i++) {
				summonVO = new SummonVO();
				summonItemVO = new SummonItemVO();
				summonUnitVO = new UnitVO();
				json2vo (summonVO, json[i]);
				if (json[i].Keys.Contains("summon_item"))
				{
					json2vo (summonItemVO, json[i]["summon_item"]);
					summonVO.has_item_num = App.proxy.inventoryProxy.GetItemTotalNum(summonItemVO.code);
				}
				summonVO.summon_itemVO = summonItemVO;

				//SummonUnitVOを作成
				if (json[i].Keys.Contains("job_kind"))
				{
					summonUnitVO.job_kind = (int)json[i]["job_kind"];
				}
				if (json[i].Keys.Contains("job_rarity"))
				{
					summonUnitVO.rarity = (int)json[i]["job_rarity"];
				}
				if (json[i].Keys.Contains("job_face_name"))
				{
					summonUnitVO.face_name = (string)json[i]["job_face_name"];
					// The avatar face uses the same name as the face, since the summon entry
					// supplies only one face name.
					summonUnitVO.face_name_avatar = summonUnitVO.face_name; 
				}
				if (json[i].Keys.Contains("job_code"))
				{
					summonUnitVO.job_code = (int)json[i]["job_code"];
				}
				summonVO.summonUnitVO = summonUnitVO;
				retval.Add(summonVO);
			}
			return retval;
		}

		/// <summary>
		/// Each entry gets at most one of `unitVO` or `itemVO`; when both "unit" and "item" are
		/// non-null, the unit wins.
		/// </summary>
		public List<GachaVO> BuildGachaVOs(JsonData json)
		{
			var retval = new List<GachaVO> ();
			GachaVO gachaVO = null;

			for (int i=0; i<json.Count; i++) {
				gachaVO = new GachaVO ();
				json2vo (gachaVO, json [i]);

				if (json[i].Keys.Contains("unit") && json[i]["unit"] != null) 
				{
					var unitVO = new UnitVO();
					json2vo(unitVO, json [i] ["unit"]);
					if (json[i]["unit"].Keys.Contains("code")) {
						// The unit's "code" is copied into `job_code`, so the code of a unit entry
						// ends up as a job code on the `UnitVO`.
						unitVO.job_code = (int)json[i]["unit"]["code"];
					}
					gachaVO.unitVO = unitVO;
				} else if (json[i].Keys.Contains("item") && json[i]["item"] != null) {
					var itemVO = new ItemVO();
					json2vo(itemVO, json [i] ["item"]);
					gachaVO.itemVO = itemVO;
				}
				retval.Add (gachaVO);
			}

			// Probability is each weight as a percentage of the total: weights 1 and 3 sum to 4,
			// giving 25.0 and 75.0. An empty list skips the loop, while a total of zero makes the
			// float division produce NaN or infinity.
			var weightSum = retval.Select(a => a.weight).Sum();
			foreach (var gchaVO in retval) 
			{
				gchaVO.probability = gchaVO.weight * 100.0f / weightSum;
			}

			return retval;
		}

		public SummonIntroductionVO BuildSummonIntroductionVO(JsonData json)
		{
			var summonIntroductionVO = new SummonIntroductionVO();
			json2vo(summonIntroductionVO, json);

			if (json.Keys.Contains("image_list"))
			{
				var introductionImageVOs = BuildIntroduceImageVOs(json["image_list"]);
				summonIntroductionVO.introductionImageVOs = introductionImageVOs;
			}

			if (json.Keys.Contains("gacha_present"))
			{
				summonIntroductionVO.gachaPresentVO = BuildGachaPresentVO(json["gacha_present"]);
			}
			return summonIntroductionVO;
		}

		public List<IntroduceImageVO> BuildIntroduceImageVOs(JsonData json)
		{
			var retval = new List<IntroduceImageVO>();
			IntroduceImageVO introductionImageVO = null;
			for (var i = 0; i<json.Count; i++)
			{
				introductionImageVO = new IntroduceImageVO();
				json2vo(introductionImageVO, json[i]);
				retval.Add(introductionImageVO);
			}
			return retval;
		}

		public GachaPresentVO BuildGachaPresentVO(JsonData json)
		{
			// A null present block yields a null VO rather than an empty one.
			if (json == null) return null;
			var retval = new GachaPresentVO();
			json2vo(retval, json);

			if (json.Keys.Contains("reward_items"))
			{
				var rewardItemVOs = BuildGachaPresentItemVOs(json["reward_items"]);
				retval.rewardItemVOs = rewardItemVOs;
			}
			return retval;
		}

		public List<GachaPresentItemVO> BuildGachaPresentItemVOs(JsonData json)
		{
			var retval = new List<GachaPresentItemVO>();
			for (var i = 0; i < json.Count; i++)
			{
				var gachaPresentItemVO = new GachaPresentItemVO();
				var j = json[i];
				json2vo(gachaPresentItemVO, j);
				if (j.Keys.Contains("reward_item_master"))
				{
					gachaPresentItemVO.itemVO = BuildItemVO(j["reward_item_master"]);
				}
				// "reward_job_master" is checked for null, but "reward_item_master" is passed to
				// `BuildItemVO` whenever the key exists.
				if (j.Keys.Contains("reward_job_master") && j["reward_job_master"] != null)
				{
					gachaPresentItemVO.unitVO = App.proxy.unitProxy.BuildOrUpdateUnitVO(j["reward_job_master"]);
				}
				retval.Add(gachaPresentItemVO);
			}
			return retval;
		}


		/// <summary>
		/// Combines three parts of one response: units via `unitProxy.BuildOrUpdateUnitVO`, stories
		/// keyed by unit id, and hand-mapped item results. `receiveUnitVOList` and `unitStories`
		/// are always assigned, empty when their keys are absent or null.
		/// </summary>
		public GachaResultVO BuildGachaResultVO(JsonData json)
		{
			var retval = new GachaResultVO();
			json2vo(retval, json);

			//UnitVO
			var retvalunits = new List<UnitVO>();
			if (json.Keys.Contains("units") && json["units"] != null)
			{
				for (int i = 0; i < json["units"].Count; i++)
				{
					var unitVO = App.proxy.unitProxy.BuildOrUpdateUnitVO(json["units"][i]);
					retvalunits.Add(unitVO);
				}
			}
			retval.receiveUnitVOList = retvalunits;

			//StoryVO
			var unitStories = new Dictionary<int, StoryVO>();
			if (json.Keys.Contains("stories") && json["stories"] != null)
			{
				for (int i = 0; i < json["stories"].Count; i++)
				{
					var unit_id = 0;
					// Story entries whose "unit_id" is null are skipped. Because `Dictionary.Add`
					// is used, two stories with the same unit id throw an `ArgumentException`.
					if (json["stories"][i]["unit_id"] != null)
					{
						unit_id = (int)json["stories"][i]["unit_id"];
						unitStories.Add(unit_id, BuildStoryVO(json["stories"][i]["story"]));
					}
				}
			}
			retval.unitStories = unitStories;

			//GachaResultItemVO
			if (json.Keys.Contains("item") && json["item"] != null)
			{
				// Each item field is read with an explicit cast, so every listed key must be
				// present; the result is appended to the `gachaResultItemVOList` that the VO
				// already holds.
				for (int i = 0; i < json["item"].Count; i++)
				{
					var gachaResultItemVO = new GachaResultItemVO();
					var itemVO = new ItemVO();
					var itemJson = json["item"][i];
					itemVO.code = (int)itemJson["code"];
					itemVO.name = (string)itemJson["name"];
					itemVO.rarity = (int)itemJson["rarity"];
					itemVO.icon_path = (string)itemJson["icon_path"];
					itemVO.item_type = (int)itemJson["item_type"];
					itemVO.limit_quantity = (int)itemJson["limit_quantity"];
					itemVO.exp_value = (int)itemJson["exp_value"];
					itemVO.buy_price = (int)itemJson["buy_price"];
					itemVO.sell_price = (int)itemJson["sell_price"];
					itemVO.description = (string)itemJson["description"];
					// The ability code is copied only when present and non-zero, so zero and a
					// missing key both leave the `ItemVO` default.
					if (itemJson.Keys.Contains("active_ability_code") && (int)itemJson["active_ability_code"] != 0)
					{
						itemVO.active_ability_code = (int)itemJson["active_ability_code"];
					}
					gachaResultItemVO.itemVO = itemVO;
					gachaResultItemVO.is_new = (bool)itemJson["is_new"];
					retval.gachaResultItemVOList.Add(gachaResultItemVO);
				}
			}
			return retval;
		}



	}
}
