// Stand-in for the AppsFlyer attribution SDK's Unity bridge: each call is only written to the log; nothing
// is sent anywhere.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer {
	public static void setAppsFlyerKey(string key) {
		Debug.Log("AppsFlyer.setAppsFlyerKey(" + key + ")");
	}

	public static void setAppID(string appleAppId) {
		Debug.Log("AppsFlyer.setAppID(" + appleAppId + ")");
	}

	public static void init(string devKey) {
		Debug.Log("AppsFlyer.init(" + devKey + ")");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) {
		Debug.Log("AppsFlyer.trackRichEvent(" + eventName + ", {" + string.Join(", ", eventValues.Select(pair => pair.Key + ": " + pair.Value)) + "})");
	}
}
