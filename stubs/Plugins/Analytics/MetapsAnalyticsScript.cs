// Stand-in for the Metaps Analytics SDK's Unity script: each call is only written to the log; nothing is
// sent anywhere.
using UnityEngine;

public static class MetapsAnalyticsScript {
	public static void TrackEvent(string category, string name) {
		Debug.Log("MetapsAnalytics.TrackEvent(" + category + ", " + name + ")");
	}

	public static void TrackEvent(string category, string name, int value) {
		Debug.Log("MetapsAnalytics.TrackEvent(" + category + ", " + name + ", " + value + ")");
	}

	public static void TrackPurchase(string productId, double price, string currency) {
		Debug.Log("MetapsAnalytics.TrackPurchase(" + productId + ", " + price + ", " + currency + ")");
	}

	public static void TrackSpend(string category, string name, int value) {
		Debug.Log("MetapsAnalytics.TrackSpend(" + category + ", " + name + ", " + value + ")");
	}
}
