/*
 * Talks to the mining endpoints and keeps the field's mining data in step with the server. Info
 * and Mine both push the returned "mining_info" into fieldProxy. Mine then reloads the inventory
 * and, inside that callback, the player. Only after both reloads finish does it build the
 * MiningResultVO from "result" and hand it on.
 */
using UnityEngine;
using System;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy {
	public class MiningProxy : BaseProxy {
		public MiningProxy() : base() {

		}

		public void Info(Action callback) {
			loader.GetJSON("/api/minings/info.json", null, json => {
				App.proxy.fieldProxy.UpdateMiningInfo(json["mining_info"]);
				callback();
			});
		}

		public void Mine(MiningVO miningVO, Action<MiningResultVO> callback, AppLoader.ErrorCallback error_callback) {
			loader.PostJSON("/api/minings/" + miningVO.id + "/mine.json", null, json => {
				App.proxy.fieldProxy.UpdateMiningInfo(json["mining_info"]);
				App.proxy.inventoryProxy.LoadInventory(() => {
					App.proxy.playerProxy.LoadSelf(() => {
						callback(BuildMiningResult(json["result"]));
					});
				});
			}, error_callback);
		}

		public MiningResultVO BuildMiningResult(JsonData json) {
			var vo = new MiningResultVO();
			json2vo(vo, json);
			// A null "item" leaves itemVO null, so callers check it before use.
			if (json["item"] != null) {
				vo.itemVO = BuildItemVO(json["item"]);
			} else {
				vo.itemVO = null;
			}
			return vo;
		}
	}
}
