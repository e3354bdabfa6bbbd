/*
 * Process-wide holder of server endpoints and tokens, created lazily on first Instance access. The
 * access-point host depends on whether the app is a development build; GetAccessPoint sends it a
 * lowercase MD5 hex digest of the version and build number and hands the reply to a callback. That
 * reply, or a debug host string, fills authServer and assetBundleServer, while SetConfig fills the
 * API, Faye, asset-version and token fields from a separate JSON object.
 */
using UnityEngine;
using LitJson;
using System.Security.Cryptography;
using System.Text;
using System;
using Ionic.Zip;
using System.IO;
using Jalriren.Util;

namespace Jalriren.Core
{
	public class ServerConfig
	{
		public const int GAME_TYPE_JALRIREN = 1;
		public const int GAME_TYPE_BRIVOLIO = 2;
		public const int GAME_TYPE_NICO = 3;
		public const int GAME_TYPE_MOBILE = 10;

		public string ACCESS_POINT_SERVER {
			get {
				if(App.Instance.IsDevelopmentBuild) {
					return "https://staging-site.game.example";			
				}
				else {
					return "https://www.game.example";
				}
			}
		}

		public int game_type { get; private set; }
		public string siteHost { 
			// Alias for the access-point host.
			get { return ACCESS_POINT_SERVER; }
		}

		public string apiHost { get; private set; }
		public string fayeUrl { get; private set; }
		public string battleFayeUrl { get; private set; }
		public string assetsVersion { get; private set; }
		public string accessToken { get; private set; }
		public string authServer { get; private set; }
		public string assetBundleServer { get; private set; }
		
		private static ServerConfig _instance;
		public static ServerConfig Instance {
			get {
				if (_instance == null)
				{
					_instance = new ServerConfig();
				}
				
				return _instance;
			}
		}

		public void SetConfig(JsonData json)
		{
			// game_type falls back to 0 when the key is absent or null; the other keys are cast
			// without such a check.
			if (!json.Keys.Contains("game_type") || json ["game_type"] == null) {
				game_type = 0;
			} else {
				game_type = (int)json ["game_type"];
			}
			apiHost = (string)json ["api_host"];
			fayeUrl = (string)json ["faye_url"];
			battleFayeUrl = (string)json ["battle_faye_url"];
			assetsVersion = (string)json ["assets_version"];
			accessToken = (string)json ["access_token"];
		}

		public void SetConfigFromAccessPoint(JsonData json)
		{

			authServer = (string)json ["url"];
			assetBundleServer = (string)json["asset_url"];

			Debug.Log( "auth game server:" + Instance.authServer);
		}

		/// <summary>
		/// Debug path where one host string serves as both the auth server and the asset bundle
		/// server.
		/// </summary>
		public void SetConfigFromDebugInput(string hostAndPort) {
			authServer = hostAndPort;
			assetBundleServer = hostAndPort;
			
			Debug.Log( "Debug auth game server:" + Instance.authServer);
		}

		public void GetAccessPoint(string version, string buildNum, Action<string> callback)
		{

			// The version and build are joined with a fixed infix and hashed, so both sides must
			// build the string the same way, e.g. version + "jalriren_" + build.
			string md5Str = calcMd5(version + "jalriren_" + buildNum);
			Debug.Log("md5 src:" + md5Str);
			App.proxy.gameProxy.GetAccessPoint(ACCESS_POINT_SERVER, md5Str, callback);
		}
		
		/// <summary>
		/// Hashes the UTF-8 bytes with MD5 and writes each of the 16 bytes as two lowercase hex
		/// digits, giving a 32-character string.
		/// </summary>
		private static string calcMd5(string srcStr)
		{
			MD5 md5 = MD5.Create();

			byte[] srcBytes = UTF8Encoding.UTF8.GetBytes(srcStr);
			byte[] destBytes = md5.ComputeHash(srcBytes);

			StringBuilder destBytesSb = new StringBuilder();
			foreach(byte aDestByte in destBytes)
			{
				destBytesSb.Append(aDestByte.ToString("x2"));
			}

			return(destBytesSb.ToString());
		}
	}
}
