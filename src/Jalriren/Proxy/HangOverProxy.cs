/*
 * Handles account transfer: fetching the current account's transfer code and password, sending a
 * code and password with the device's details to the authentication server to take over an
 * account, and fetching a transfer code that the server may replace with a scenario name.
 */
using LitJson;
using System;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.Proxy
{
    public class HangOverProxy : BaseProxy
    {
        public HangOverProxy()
        {
        }

		// GET /api/users/hang_over_code.json
		// 引き継ぐためのコード、パスワードを取得する
		public void GetHangOverCode(Action<string, string> callback)
        {
            this.loader.GetJSON("/api/users/hang_over_code.json", null, (json) => {
				// The response calls the password "pass", while HangOver sends it as "password".
				var codeStr = (string)json["code"];
				var passwordStr = (string)json["pass"];
				callback(codeStr, passwordStr);
            });
        }

		// POST /api/users/hang_over.json
		// 指定した引き継ぎコードで引き継ぎを行う
		public void HangOver(string code, string pass, string uuid, int osType, bool retryFlag, Action<JsonData> callback)
        {
            JsonData param = new JsonData();
            param["code"] = code;
            param["password"] = pass;
            param["uuid"] = uuid;
            param["os_type"] = osType;
            param["retry_flag"] = retryFlag;
            // This request goes to ServerConfig.Instance.authServer instead of the loader's
            // default host, with no error callback, and the caller gets the raw JSON to read
            // itself.
            this.loader.PostJSON("/api/users/hang_over.json", param, (json) => {
                callback(json);
            }, null, false, ServerConfig.Instance.authServer);
        }

		// GET /api/users/hinemosu_take_over_code.json
		// 引き継ぎコードを取得する
		public void HinemosuTakeOverCode(Action<string> displayCodeCallback, Action<string> limitedCallback)
		{
			// Only one callback fires: code wins if both keys exist, and if neither is present,
			// neither callback runs.
			this.loader.GetJSON("/api/users/hinemosu_take_over_code.json", null, (json) => {
				//json[code]があれば引き継ぎコード画面に、scenario_nameがあれば制限付きの引き継ぎコードシナリオ
				if (json.Keys.Contains("code"))
				{
					displayCodeCallback((string)json["code"]);
				}
				else if (json.Keys.Contains("scenario_name"))
				{
					limitedCallback((string)json["scenario_name"]);
				}
			});
		}
    }
}
