/*
 * Sends three game milestones to AppsFlyer; each static method builds a new dictionary and calls
 * trackRichEvent with it, keeping no state, so call order does not matter.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerConversionData : MonoBehaviour {

	//キャラクリ完了時用
	public static void CreatePlayerConversionData () {
		Dictionary<string, string> eventValue = new Dictionary<string, string> ();
		eventValue.Add ("createPlayer", "createPlayerEvent");
		AppsFlyer.trackRichEvent ("CreatePlayer",eventValue);
	}

	//ログイン時用
	public static void LoginConversionData () {
		Dictionary<string, string> eventValue = new Dictionary<string, string> ();
		eventValue.Add ("af_login", "loginEvent");
		AppsFlyer.trackRichEvent ("Login",eventValue);
	}

	//課金時用
	public static void PurchaseConversionData (int price) {
		Dictionary<string, string> eventValue = new Dictionary<string, string> ();
		eventValue.Add ("af_currency", "JPY");
		// The int price is sent as text, e.g. 980 becomes "980", always with quantity "1" and
		// currency JPY.
		eventValue.Add ("af_revenue", price.ToString());
		eventValue.Add ("af_quantity", "1");
		AppsFlyer.trackRichEvent ("af_purchase",eventValue);
	}

}
