/*
 * Debug-only calls to the server: moving the player's field position to the StartUp values,
 * toggling home status, and posting a log line with the scene name and memory use. Each takes an
 * optional callback that runs after the server replies, with nothing else done to local state.
 */
using System;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Core;
using LitJson;
using UnityEngine;
using UnityEngine.Profiling;

namespace Jalriren.Proxy
{
	// デバッグ機能
	public class DebugProxy : BaseProxy
	{
		// プレイヤーのフィールド位置をデータベース上で移動(複数村対応
		public void Migrate(Action callback = null)
		{
			var parameters = new JsonData();
			parameters ["player_id"] = App.core.playerVO.id;
			parameters ["field_id"] = StartUp.field_id;
			parameters ["x"] = StartUp.field_x;
			parameters ["y"] = StartUp.field_y;
			parameters ["no_redirect"] = true;

			loader.PostJSON ("/debug/fields/migrate.json", parameters, (JsonData res) => {
				if(callback != null) callback();
			}, null, false, null, true, true);
		}

		// 現村のエリアクリアした状態と、次の村への移動許可をトグル
		public void SwitchHomeStatus( Action<JsonData> callback = null )
		{
			var parameters = new Dictionary<string, string>();
			// Sent as the string "true" because GET parameters are a string dictionary.
			parameters ["no_redirect"] = "true";
			loader.GetJSON("/debug/players/switch_home_status", parameters, (JsonData res) => {
				if(callback!=null) callback(res);
			});
		}

		// 端末スペックサーバ送信のテスト簡易コンソール

		public void CreateDebugLog(string message, string sceneName, Action callback = null){
			var parameters = new JsonData ();
			parameters ["player_id"] = App.core.playerVO.id;
			parameters ["message"] = message;
			parameters ["scene_name"] = sceneName;
			// Integer division of the used heap bytes by 1024*1024 truncates to whole megabytes,
			// giving a text like "120 / 3072 MB".
			parameters ["memory"] = (Profiler.usedHeapSize / (1024U * 1024U)) + " / " + SystemInfo.systemMemorySize + " MB";

			loader.PostJSON ("/api/debug_logs/create_log.json", parameters, (JsonData res) => {
				if(callback!=null) callback();
			}, null, false, null, false, false);
		}
	}
}
