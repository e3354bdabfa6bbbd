/*
 * Static holder of battle field and matching defaults, plus a helper that creates the Faye client
 * through the app proxy.
 */
using UnityEngine;
using LitJson;
using Ionic.Zip;
using Jalriren.Util;
using Jalriren.VO;

namespace Jalriren.Core
{
	/// <summary>
	/// バトル画面へ遷移するための初期化処理など
	/// </summary>
	public class StartUp
	{
		protected static App app;
		
		public static int field_id = 83;
		public static int field_x = 7;
		public static int field_y = 8;
		public static int matching_code = 2007;
	
		static StartUp() {
			if(null != app) { // appはアプリケーションの前処理時に設定される値
				app = App.Instance;
			}
		}
		
		// Faye(チャットのプロトコル群）を設定
		private static void setUpFaye() {
			App.proxy.fayeProxy.CreateClient();
		}
	}
}
