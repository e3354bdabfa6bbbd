/*
 * Wraps the appraisement endpoints: each method sends a GET or POST through the inherited loader
 * and hands the caller view objects built from the JSON reply. BuildAppraisementVO and
 * BuildAppraisementResultVO turn replies into those objects and attach nested item or equipment
 * data. Appraise and Retry reload the player through playerProxy, and Receive reloads the
 * inventory, before the caller's callback runs.
 */
using System;
using System.Collections.Generic;
using Jalriren.VO;
using LitJson;
using Jalriren.Core;

namespace Jalriren.Proxy
{
	public class AppraiseProxy : BaseProxy
	{
		public void HasNotReceiveAppraise(Action<Boolean> callback, AppLoader.ErrorCallback error_callback = null)
		{
			loader.GetJSON("/api/appraisements/has_not_receive_appraise.json", null, callback: (JsonData json) => {
				// A boolean or numeric body is read by its value; any other non-empty body counts as
				// true, and an empty string reports nothing pending.
				bool count;
				if( json.IsBoolean ) {
					count = (bool)json;
				} else if( json.IsInt ) {
					count = (int)json != 0;
				} else if( json.IsLong ) {
					count = (long)json != 0;
				} else {
					count = !string.IsNullOrEmpty(json.ToString());
				}
				callback(count);
			}, errorCallback: error_callback);			
		}
		
		public void AppraiseItemList(Int32 item_code, Action<AppraisementVO> callback)
		{
			// The item code is sent as the "code" query parameter. Unlike the other calls, no
			// error callback is passed to the loader here.
			Dictionary<String, String> query = new Dictionary<String, String>() { {"code", item_code.ToString()} };
			loader.GetJSON("/api/appraisements/appraise_item_list.json", query, callback: (JsonData json) => {
				callback(BuildAppraisementVO(json));
			});
		}		
		
		public void Appraise(Int32 item_code, Boolean in_bag, Action<AppraisementResultVO> callback, AppLoader.ErrorCallback error_callback = null)
		{
			// The posted body carries the item code and whether the item is in the bag, for
			// example {"code": 12, "in_bag": true}.
			JsonData json = new JsonData();
			json["code"] = item_code;
			json["in_bag"] = in_bag;
			loader.PostJSON("/api/appraisements/appraise.json", json, callback: (JsonData resultJson) => {
				// The result is built from this reply before the player reload. The caller
				// therefore receives it only after LoadSelf has finished.
				AppraisementResultVO vo = BuildAppraisementResultVO(resultJson);
				App.proxy.playerProxy.LoadSelf(() => {
					callback(vo);
				});
			}, errorCallback: error_callback);
		}
		
		public void Retry(Int32 result_id, Action<AppraisementResultVO> callback, AppLoader.ErrorCallback error_callback = null)
		{
			// The result id goes into the path, so 7 gives /api/appraisements/7/retry.json, and no
			// body is posted.
			loader.PostJSON("/api/appraisements/" + result_id.ToString() + "/retry.json", callback: (JsonData json) => {
				App.proxy.playerProxy.LoadSelf(() => {
					callback(BuildAppraisementResultVO(json));
				});
			}, errorCallback: error_callback);
		}
		
		public void Receive(Int32 result_id, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			// The reply body is not read. The caller's callback is handed to LoadInventory, so it
			// runs once the inventory has been reloaded.
			loader.GetJSON("/api/appraisements/receive.json", null, callback: (JsonData json) => {
				App.proxy.inventoryProxy.LoadInventory(callback);
			}, errorCallback: error_callback);
		}
		
		public void ReloadAppraise(Action<AppraisementVO, AppraisementResultVO> callback)
		{
			loader.GetJSON("/api/appraisements/reload_appraise.json", null, callback: (JsonData json) => {
				AppraisementVO appraisementVO = null;
				AppraisementResultVO resultVO = null;
				// Either key may be absent, and then that argument to the callback stays null.
				if( json.Keys.Contains("appraisement") ) {
					appraisementVO = BuildAppraisementVO(json["appraisement"]);
				}
				if( json.Keys.Contains("result") ) {
					resultVO = BuildAppraisementResultVO(json["result"]);
				}
				
				callback(appraisementVO, resultVO);
			});
		}
		
		public AppraisementVO BuildAppraisementVO(JsonData json)
		{
			AppraisementVO appaisementVO = new AppraisementVO();
			json2vo(appaisementVO, json);
			
			// Without a result_items key, no result items are added. Each entry takes its nested
			// item or equipment. When both keys exist only item is used, and with neither both
			// stay unset.
			if( json.Keys.Contains("result_items") ) {
				JsonData resultItemsJson = json["result_items"];
				for( int i = 0; i < resultItemsJson.Count; ++i ) {
					AppraisementResultItemVO itemVO = new AppraisementResultItemVO();
					JsonData itemJson = resultItemsJson[i];
					json2vo(itemVO, itemJson);
					if( itemJson.Keys.Contains("item") ) {
						itemVO.itemVO = BuildItemVO(itemJson["item"]);
					} else if( itemJson.Keys.Contains("equipment") ) {
						itemVO.equipmentVO = BuildEquipmentVO(itemJson["equipment"]);
					}
					appaisementVO.resultItemVOs.Add(itemVO);
				}
			}	
			return appaisementVO;
		}
		
		public AppraisementResultVO BuildAppraisementResultVO(JsonData json)
		{
			AppraisementResultVO resultVO = new AppraisementResultVO();
			// json2vo runs on the result first, so max_enchant_count is already filled when the
			// equipment is built below.
			json2vo(resultVO, json);
			
			if( json.Keys.Contains("base_item") ) {
				resultVO.baseItemVO = BuildItemVO(json["base_item"]);
			}
			if( json.Keys.Contains("result_item") ) {
				AppraisementResultItemVO itemVO = new AppraisementResultItemVO();
				json2vo(itemVO, json["result_item"]);
				JsonData itemJson = json["result_item"];
				if( itemJson.Keys.Contains("item") ) {
					itemVO.itemVO = BuildItemVO(itemJson["item"]);
				} else if( itemJson.Keys.Contains("equipment") ) {
					itemVO.equipmentVO = BuildEquipmentVO(itemJson["equipment"]);
					// The equipment's own max_enchant_count is overwritten with the result's
					// value.
					itemVO.equipmentVO.max_enchant_count = resultVO.max_enchant_count;
				}
				resultVO.resultItemVO = itemVO;
			}		
			return resultVO;
		}
	}
}
