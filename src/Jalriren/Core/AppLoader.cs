/*
 * Sends JSON requests to the game's API over Unity's WWW and turns the replies into callbacks or
 * dialogs. PostJSON and GetJSON log the call and start a coroutine on App.Instance. That coroutine
 * adds headers, shows the connecting modal, polls until the request is done or the timeout passes,
 * then hands the WWW to BuildResponse. BuildResponse handles transport errors and sends replies
 * without a response key to BuildAccessPoint. For other replies it decrypts and inflates an
 * encrypted body through DecryptCBC and CopyStream, then dispatches on head.status. All callers
 * share the single Instance and its client_id.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Util;
using Jalriren.SceneController;

namespace Jalriren.Core
{
	//===================================================================================
	public class AppLoader
	{
		/// <summary>
		/// Compared against head.status in BuildResponse: 0 passes the body to the callback, 1, 2,
		/// 3 and 101 take the shared error path, 102 takes the maintenance path, and any other
		/// value shows an unknown-status dialog.
		/// </summary>
		public const int STATUS_SUCCESS                     = 0;
		public const int STATUS_PLAYER_ERROR                = 1;
		public const int STATUS_PLAYER_NOT_FOUND            = 2;
		public const int STATUS_IN_EXPEDITION               = 3;
		public const int STATUS_INVALID_CLIENT_ID           = 101;
		public const int STATUS_UNDER_MAINTENANCE           = 102;

		/// <summary>
		/// Receives the decoded body for API replies, or the whole top-level JSON when
		/// BuildAccessPoint handles the reply.
		/// </summary>
		public delegate void Callback  (JsonData json);
		/// <summary>
		/// Receives the finished WWW itself, so the handler can read its error, headers or text.
		/// </summary>
		public delegate void ErrorCallback(WWW www);

		private static AppLoader _instance;
		private const int _timeout = 60000;                 // WWWのタイムアウト(ミリセック)

		/// <summary>
		/// Written into every POST body as client_id by _PostJSON; GET requests do not carry it.
		/// </summary>
		public string client_id = "not_to_set";

		///////////////////////////////////////////////////////////////////////////////////
		/// getter
		///////////////////////////////////////////////////////////////////////////////////
		public static AppLoader Instance { 
			// Created on first access and reused afterwards, so a client_id set on it applies to
			// all later requests.
			get { 
				if (_instance == null){
				   
					_instance = new AppLoader();
				}
				return _instance; 
			}
		}
		
		///////////////////////////////////////////////////////////////////////////////////
		/// constructor
		///////////////////////////////////////////////////////////////////////////////////
		private AppLoader() { }

		///////////////////////////////////////////////////////////////////////////////////
		/// public method
		///////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// POSTを実行する(HTTPコネクションがあるときはステータス出力)
		/// </summary>
		public void PostJSON(string url,
		                         JsonData msg = null,
		                         Callback callback = null,
		                         ErrorCallback errorCallback = null,
		                         bool retry = false,
		                         string host = null,
		                         bool isShowModal = true,
		                         bool isShowImage = true) {

			// The log shows the caller's data before _PostJSON adds client_id and t.
			string logStr = "url: " + url + "\ntype: POST";
			if (msg != null) {
				logStr += "\ndata: " + JsonHelper.FormatJson(msg.ToJson());
			}
			Debug.logger.Log(logStr);
			// The request runs as a coroutine on App.Instance, so this method returns at once and
			// results arrive only through the callbacks or dialogs.
			App.Instance.StartCoroutine(_PostJSON(url, msg, callback, errorCallback, retry, host, isShowModal, isShowImage));
		}

		/// <summary>
		/// 実際のPOST
		/// </summary>
		private IEnumerator _PostJSON(
			string url,
			JsonData msg,
			Callback callback,
			ErrorCallback errorCallback,
			bool retry,
			string host,
			bool isShowModal = true,
			bool isShowImage = true
			) {

			// A non-null host replaces the configured API host; url is appended to it by plain
			// concatenation.
			string railsServer = ServerConfig.Instance.apiHost;
			if (host != null) { railsServer = host; }

			// 全REST API共通パラメータの設定
			if (msg == null){ msg = new JsonData(); }
			// When the caller passes a JsonData, msg is that same object, so this key and t below
			// are added to the caller's object too.
			msg["client_id"] = client_id;                 // クライアントID


			// リトライ時は時刻を変えてはいけない
			if (retry == false) {

				// t counts whole seconds from the epochStart instant, truncated to int; one day
				// after that instant it is 86400.
				DateTime epochStart = new System.DateTime(1970,1,1,8,0,0,DateTimeKind.Utc);
				int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
				msg["t"] = timestamp;                           //タイムスタンプ
			}
			
			// JSON文字列へ変換し、それをバイナリ化
			string jsonStr = JsonMapper.ToJson(msg);
			// Encoded as UTF-8 to match the header.
			byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(jsonStr);

			// ヘッダ付加
			var header = AddHeader();
			
			// POST送信とレスポンス受信
			WWW www = new WWW(railsServer + url, postBytes, header);

			if(isShowModal){
				// Connection中の文字表示
				SceneLoader.Instance.ShowHTTPConnectionModal("通信中", isShowImage);
			}

			// Polled once per frame; when the gap reaches _timeout the loop stops waiting and
			// shows the retry dialog instead of continuing.
			int requestTime = Utils.GetTimer();
			while(www.isDone == false) {
				// WWWのリクエストはタイムアウトがない。なので疑似タイムアウト処理
				int currentTime = Utils.GetTimer();
				if((currentTime - requestTime) < _timeout) {
					yield return null;
					continue;
				} else {

					// Retry calls PostJSON with retry true and the same msg object, which already
					// holds the first attempt's t, so the timestamp is resent unchanged. If the
					// caller passed null, msg here is the JsonData created above. The retry uses
					// the default modal settings, and declining loads the main menu.
					WindowManager.OpenWithModal(
						YesNoWindow.Build(
							"タイムアウト",
							"サーバーからの応答がありません\nタイムアウトが発生しました",
							() => { PostJSON(url, msg, callback, errorCallback, true, host); },
							() => { MainMenuSceneController.Load(); },
							"リトライ"
							),
						true
						);
					//終了
					Utils.LogWarning("PostJSON Timeout url:" + www.url);
					if(isShowModal){
						SceneLoader.Instance.HideHTTPConnectionModal();
					}
					// Ends the coroutine without calling BuildResponse, so neither callback runs
					// for a timed-out request.
					yield break;
				}
			}

			if(isShowModal){
				SceneLoader.Instance.HideHTTPConnectionModal();
			}

			// ソースコードから直接呼び出すコールバック処理もある
			BuildResponse(www, callback, errorCallback);
		}


		/// <summary>
		/// GET実行
		/// </summary>
		public void GetJSON(string url,
		                           Dictionary<string, string> param,
		                           Callback callback = null,
		                           ErrorCallback errorCallback = null,
		                           string host = null,
		                           bool isShowModal = true,
		                           bool isShowImage = true) {

			// ParamsToString adds the query so the log shows the full path, for example ?a=1&b=2.
			string logStr = "url: " + url + ParamsToString(param) + "\ntype: GET";
			Debug.logger.Log(logStr);
			App.Instance.StartCoroutine(_GetJSON(url, param, callback, errorCallback, host, isShowModal, isShowImage));
		}

		/// <summary>
		/// 実際のGET
		/// </summary>
		private IEnumerator _GetJSON(
			string url,
			Dictionary<string, string> param,
			Callback callback,
			ErrorCallback errorCallback,
			string host,
			bool isShowModal = true,
			bool isShowImage = true
			) {

			// railsAPIのサーバー、railsAPIが引数にあり
			string railsServer = ServerConfig.Instance.apiHost;
			// Unlike POST, no client_id or timestamp is added here; the query comes only from
			// param.
			if (host != null) { railsServer = host; }

			// URLの生成
			string urlStr = railsServer + url + ParamsToString(param);
			Debug.logger.Log(urlStr);
			
			// ヘッダ付加
			var header = AddHeader();
			
			// GET送信とレスポンス受信
			WWW www = new WWW(@urlStr, null, header);

			if(isShowModal){
				// Connection中の文字表示
				SceneLoader.Instance.ShowHTTPConnectionModal("通信中", isShowImage);
			}

			//　タイムアウト対策
			int requestTime = Utils.GetTimer();
			while(www.isDone == false) {
				int currentTime = Utils.GetTimer();
				if((currentTime - requestTime) < _timeout) {
					yield return null;
					continue;
				} else {
					// Retry reissues GetJSON with the same param and host but default modal
					// settings; declining loads the main menu.
					WindowManager.OpenWithModal(
						YesNoWindow.Build(
							"タイムアウト",
							"サーバーからの応答がありません\nタイムアウトが発生しました",
							() => { GetJSON(url, param, callback, errorCallback, host); },
							() => { MainMenuSceneController.Load(); },
							"リトライ"
							),
						true
						);
					//終了
					Utils.LogWarning("GetJSON Timeout url:" + www.url);
					if(isShowModal){
						SceneLoader.Instance.HideHTTPConnectionModal();
					}
					// Returns before BuildResponse, so no callback is invoked after a timeout.
					yield break;
				}
			}

			if(isShowModal){
				SceneLoader.Instance.HideHTTPConnectionModal();
			}

			// ソースコードから直接呼び出すコールバック処理もある
			BuildResponse(www, callback, errorCallback);
		}


		/// <summary>
		/// 自動的にemable判断して、Responseを生成
		/// </summary>
		private void BuildResponse(WWW www, Callback callback, ErrorCallback errorCallback) {	
			
			// 通信エラー
			if (string.IsNullOrEmpty(www.error) == false) {

				Utils.Log("Error occured", Utils.LogLevel.INFO);
				// 個別HTTPステータスによる特別処理
				if(www.responseHeaders.ContainsKey("STATUS")) {
					// The STATUS header is split on spaces; for "HTTP/1.1 401 Unauthorized" this
					// gives three parts and strings[1] is "401". A line with fewer than three
					// parts skips the special handling.
					string[] strings = www.responseHeaders
						["STATUS"]
						.Split(new char[]{' '})
						;
					if(strings.Length > 2) {
						switch(strings[1]) {
						// Only 401 is special-cased: it sends the player back to the tap-start
						// scene and returns without calling errorCallback.
						case "401":
							var win = ConfirmWindow.Build("認証","ログインが必要です。\nタイトル画面に戻ります",
							                              () => {
								TapStartSceneController.Load();	
							}, "閉じる"); 
							
							WindowManager.OpenWithModal(win, true);
							return;
						}
					}
				}
				
				// ここまで来たら何かしらの理由でエラー
				if(errorCallback == null){
					// エラー出力
					WindowManager.OpenWithModal(
						ConfirmWindow.Build(
							"エラー",
							"通信エラーが発生しました。\n通信状況の良い所でお試し下さい。"
							),
						true
						);
				} else {
					// When a handler is given, no dialog is shown here; the handler decides what
					// the player sees.
					errorCallback(www);
				}
			} else {
				Utils.Log(www.text, Utils.LogLevel.INFO, true);
				
				//取得結果がオブジェクト型なのか確認
				JsonData json = JsonMapper.ToObject (www.text);
				// Replies without a top-level response key are treated as access point replies and
				// never reach the status switch below.
				if (json.Keys.Contains("response") == false) {
					BuildAccessPoint(www, json, callback, errorCallback);
					return;
				}
				
				//レスポンスデータ（暗号型）を取得
				JsonData response = json["response"];
				// head must exist here, since its status is read below without a check.
				JsonData head = response["head"];
				
				//複合化
				if (response.Keys.Contains("body") == false) {
					WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "受信データが正しくありません。"), true);
					Utils.LogError("[AppLoader.buildResponse] not have body");
					return;
				}
				JsonData body = response["body"];
				// Only an object body with cdata is encrypted; any other body is passed on as
				// received. The encrypted chain is Base64 text, then AES-CBC decryption, then zlib
				// inflation, then UTF-8 JSON.
				if(body.IsObject && body.Keys.Contains("cdata")) {
					string str = (string)body["cdata"];
					byte[] data = Convert.FromBase64String(str);
					// assetsVersion is the passphrase, so a client whose assetsVersion differs
					// from the server's cannot decrypt the body.
					Stream Decryption = DecryptCBC(ServerConfig.Instance.assetsVersion , data);
					MemoryStream memory = new MemoryStream();
					// Inflated bytes are written into memory; the true argument leaves memory open
					// so it can still be read after copying.
					ZlibStream stream = new ZlibStream(memory, CompressionMode.Decompress, true);
					// DecryptCBC decrypts lazily as CopyStream reads, so a wrong key or bad
					// padding surfaces here as a CryptographicException. That exception is turned
					// into a return to the title screen.
					try{
						CopyStream(Decryption, stream);
					}catch(CryptographicException){
						Utils.LogError("CryptographicException. Return to title.");
						WindowManager.OpenWithModal(
							ConfirmWindow.Build(
								"情報",
								"サーバー情報が更新されています。\nタイトル画面に戻ります。", 
								() => { TapStartSceneController.Load(); }
							),
							true
						);
						return;
					}
					string contentString = System.Text.Encoding.UTF8.GetString(memory.ToArray());
					body = JsonMapper.ToObject(contentString);
				}
				
				//ステータス値を取得
				int status = (int)head["status"];
				switch(status) {
				case STATUS_SUCCESS:
					if(callback != null){
						callback(body);
					}
					break;
				case STATUS_PLAYER_ERROR:
				case STATUS_PLAYER_NOT_FOUND:
				case STATUS_IN_EXPEDITION:
				case STATUS_INVALID_CLIENT_ID:
					if (errorCallback != null) {
						errorCallback(www);
					} else {
						// Without a handler, the server's head.message is shown as is.
						string message = (string)head["message"];
						WindowManager.OpenWithModal( ConfirmWindow.Build("確認", message), true);
					}
					break;
				case STATUS_UNDER_MAINTENANCE:
					string maintenanceText = (string)head["message"];
					// Existing windows are closed before the maintenance notice opens; closing the
					// notice loads the tap-start scene.
					WindowManager.CloseAllWindow();
					WindowManager.OpenWithModal(
						ConfirmWindow.Build("確認", maintenanceText,
						                    () => TapStartSceneController.Load()), true);
					break;
				default:
					WindowManager.OpenWithModal( ConfirmWindow.Build("エラー", "不明なステータスを受け取りました。"), true);
					Utils.LogError("[AppLoader] : Unknown STATUS");
					break;
				}
			}

			// Reached only by paths that fall through; the 401, missing-body, decrypt-failure and
			// access-point paths return before it.
			www.Dispose();
		}

		/// <summary>
		/// The access point か Back API か → BuildAccessPoint(~)
		/// access pointはコンフィグ取得するGet送信
		/// </summary>
		private void BuildAccessPoint(WWW www, JsonData jsonData, Callback callback, ErrorCallback errorCallback) {

			// status_num is cast straight to ACCESS_POINT_STATUS; a number outside 0 to 6 matches
			// no case and nothing happens.
			if (jsonData.Keys.Contains("status_num")) {
				ACCESS_POINT_STATUS status = (ACCESS_POINT_STATUS)(int)jsonData["status_num"];
				// If "message" is absent or null, an empty string is used.
				var message = (jsonData.Keys.Contains("message") == false || jsonData["message"] == null) ? string.Empty : (string)jsonData["message"];
				switch (status) {
				case ACCESS_POINT_STATUS.OFFICIAL:
				case ACCESS_POINT_STATUS.STAGING:
				case ACCESS_POINT_STATUS.REVIEW:
				case ACCESS_POINT_STATUS.DEVELOPMENT:
					// The four server kinds all count as success and get the whole top-level JSON.
					if(callback != null){
						callback(jsonData);
					}
					break;
				case ACCESS_POINT_STATUS.ERROR:
					WindowManager.OpenWithModal(
						ConfirmWindow.Build(
							"エラー",
							"アクセスポイントサーバがエラーを返したため、接続できません。"
							),
							true
						);
					// The error dialog is shown even when a handler is given, and the handler runs
					// right after it.
					if(errorCallback != null){
						errorCallback(www);
					}
					break;
				case ACCESS_POINT_STATUS.MAINTENANCE:
					// Maintenance only informs the player; neither callback is invoked.
					WindowManager.OpenWithModal(
						ConfirmWindow.Build(
							"情報",
							message
							),
						    true
					    );
					break;
				case ACCESS_POINT_STATUS.EXPIRE:
				    // ストア別URLに対応
					var url = "https://play.google.com/store/apps/details?id=com.jalriren.utsushiyo";
					// The dialog's button opens the store page held in url; no callback runs.
					WindowManager.OpenWithModal(
						ConfirmWindow.Build(
							"情報",
							message,
							() => {
							Application.OpenURL(url);
						}),
						true
						);
					break;

				}
			} else {
				// エラー出力
				if(errorCallback != null){
					// Both the dialog and the handler depend on errorCallback being set; with
					// none, a reply lacking status_num is dropped silently.
					WindowManager.OpenWithModal(
						ConfirmWindow.Build(
							"エラー",
							"アクセスポイントサーバの応答が不整合を起こしたため、接続できません。"
							),
						    true
					    );
					errorCallback(www);
				}
			}
		}

		/// <summary>
		/// ヘッダ付加
		/// </summary>
		private Dictionary<string, string> AddHeader() {

			// 全構成共通のヘッダ事項
			var header = new Dictionary<string, string>
			{
				{"Content-Type", "application/json; charaset=UTF-8"},
				{"token", ServerConfig.Instance.accessToken ?? string.Empty}
			};
			
			// POST and GET both send these two headers; a null accessToken is sent as an empty
			// token value.
			return header;
		}
		
		/// <summary>
		/// ParamsをHTTPのuri型式(?の後)に変換
		/// </summary>
		private string ParamsToString(Dictionary<string, string> param) {

			// Null and empty dictionaries both yield an empty string, so callers can append the
			// result unconditionally. For example, {a:1, b:2} yields ?a=1&b=2 in the dictionary's
			// enumeration order.
			if (param == null) { return string.Empty; }
			
			string paramStr = string.Empty;
			foreach (string key in param.Keys) {
				//キーを設定
				if(paramStr.Length > 0) { paramStr += '&'; }
				paramStr += key + '=' + param[key];
			}
			
			if(paramStr.Length <= 0) { return string.Empty; }
			return '?' + paramStr;
		}
		
		/// <summary>
		/// ストリームコピー
		/// </summary>
		private void CopyStream(Stream src, Stream dest) {
			// Copies in 1024-byte chunks until Read returns 0, then flushes dest so any buffered
			// output reaches its target.
			var buf = new byte[1024];
			var readSize = src.Read( buf, 0, 1024 );
			while ( readSize > 0 ) {
				dest.Write( buf, 0, readSize );
				readSize = src.Read( buf, 0, 1024 );
			}
			dest.Flush();
		}
		
		/// <summary>
		/// 復号化
		/// </summary>
		private CryptoStream DecryptCBC(string pass , byte[] value){
			// PASSをハッシュ化
			var sha256 = new SHA256Managed();
			// SHA-256 yields 32 bytes, which become 64 lowercase hex characters.
			var hash = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(pass));
			
			// ハッシュ値をbase16に変換
			var hashBuilder = new StringBuilder();
			foreach (var bit in hash) {
				hashBuilder.Append(bit.ToString("x2"));
			}
			
			// 複合処理による3Bitシフト
			var hashKey = hashBuilder.ToString();
			// Both slices are 16 hex characters, so each gives 16 ASCII bytes, the 128 bits the
			// AES settings below require. The slices are characters 3 to 18 and characters 48 to
			// 63.
			var iv = System.Text.Encoding.UTF8.GetBytes(hashKey.Substring(3, 16));
			var keyV = System.Text.Encoding.UTF8.GetBytes(hashKey.Substring(hashKey.Length - 16, 16));
			
			// テキストを復号化
			var cryptAlg = new AesManaged();
			cryptAlg.Padding = PaddingMode.PKCS7;
			cryptAlg.Mode = CipherMode.CBC;
			cryptAlg.KeySize = 128;
			cryptAlg.BlockSize = 128;
			// CreateDecryptor takes the key first and the IV second, so the slice from index 3
			// acts as the key and the last 16 characters act as the IV.
			ICryptoTransform decriptor = cryptAlg.CreateDecryptor(iv, keyV);
			MemoryStream _mStream = new MemoryStream(value);
			// The caller reads and decrypts through this stream; nothing is decrypted until then.
			return new CryptoStream(_mStream, decriptor, CryptoStreamMode.Read);
		}

		// アクセスポイントURLの状態
		enum ACCESS_POINT_STATUS {
			// レスポンスエラー
			ERROR = 0,
			// 公式サーバー
			OFFICIAL = 1,
			//ステージングサーバー
			STAGING = 2,
			//レビューサーバー
			REVIEW = 3,
			//メンテナンスサーバー
			MAINTENANCE = 4,
			// 開発
			DEVELOPMENT = 5,
			/// <summary>
			/// Handled in BuildAccessPoint by a dialog whose button opens the store page.
			/// </summary>
			EXPIRE = 6,
		}
	}
}
