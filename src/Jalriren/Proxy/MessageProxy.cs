/*
 * Fetches chat messages from the server and posts new ones. Load sends a GET, turns the array
 * under "all" into MessageVO objects with json2vo, and passes the list to the caller. Create wraps
 * the text and kind in a "message" object and POSTs it to the same path, reporting only that it
 * finished. Both methods skip the callback when it is null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy {
	public class MessageProxy : BaseProxy {
		//チャットの全世界メッセージ以外が順次追加されていくので、ソースコード変更する場合は注意。
		//FieldChatComponent.cs | CreateTag
		//ワールドチャット
		public static int TYPE_WORLD = 1;
		//Fieldチャット
		public static int TYPE_FIELD = 2;
		//ギルドチャット
		public static int TYPE_GUILD = 3;
		//採用チャット
		public static int TYPE_RECRUIT = 5;
		//行パーティーチャット
		public static int TYPE_LEGION = 7;
		//グループチャット
		public static int TYPE_GROUP_CHAT = 8;
		//Systemチャット
		public static int TYPE_SYSTEM = 10;
		//Private
		public static int TYPE_PRIVATE = 11;
		//運営
		public static int TYPE_ADMIN = 12;

		public MessageProxy() : base() {

		}

		public void Load(Action<List<MessageVO>> callback, AppLoader.ErrorCallback errorCallback) {
			loader.GetJSON("/api/messages.json", null, json => {
				var messageVOList = BuildMessageVOList(json["all"]);
                if (callback != null) callback(messageVOList);
            }, errorCallback);
		}

        /// <summary>
        /// messageKind goes out unchanged as message.kind, so callers pass one of the TYPE_ values
        /// above. No error callback is given to the loader here.
        /// </summary>
        public void Create(string content, int messageKind, Action callback) {
			var json = new JsonData();
			json["message"] = new JsonData();
			json["message"]["content"] = content;
			json["message"]["kind"] = messageKind;

            loader.PostJSON("/api/messages.json", json, json2 => {
                if (callback != null) callback();
            }, null, false);
        }

		private List<MessageVO> BuildMessageVOList(JsonData json) {
			var list = new List<MessageVO>();
			// An empty array gives an empty list, and each element becomes one MessageVO in the
			// same order.
			for (var i = 0; i < json.Count; i++) {
				var vo = new MessageVO();
				json2vo(vo, json[i]);
				list.Add(vo);
			}
			return list;
		}
	}
}
