// Stand-in for the Prime31 Google Play In-App Billing plug-in (GoogleIAB calls, GoogleIABManager events).
// There is no store behind it: it answers as a store would for a player who never pays. init reports
// billing supported, queryInventory finds only purchases owned (none), purchaseProduct fails as not paid,
// consumeProduct fails for anything not owned. Only a test's own call (GoogleIAB.succeedNextPurchaseForTests)
// lets the next purchaseProduct succeed. Answers arrive like the plug-in's native callbacks: on a later
// frame, through the manager GameObject's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	public class AbstractManager : MonoBehaviour {
		private static GameObject managerGameObject;

		public static GameObject getPrime31ManagerGameObject() {
			if (managerGameObject == null) {
				managerGameObject = new GameObject("prime31");
				managerGameObject.AddComponent<GoogleIABManager>();
				GoogleIABManager.started();
			}
			return managerGameObject;
		}
	}

	public class GoogleIABManager : AbstractManager {
		public static event Action billingSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
#pragma warning disable 67 // never raised here: billing is always supported and the inventory query always answers
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore 67
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		private static readonly Queue<Action> answers = new Queue<Action>();

		void Update() {
			// Answers queued while these run wait for the next frame.
			for (int n = answers.Count; n > 0; n--) {
				answers.Dequeue()();
			}
		}

		// A new manager (first use, or after an engine reset) drops answers meant for the old one; the engine
		// is not idle while answers wait.
		internal static void started() {
			answers.Clear();
			Engine.AddBusyCheck(() => answers.Count > 0);
		}

		private static void answer(Action action) {
			getPrime31ManagerGameObject();
			answers.Enqueue(action);
		}

		internal static void billingSupported() {
			answer(() => { if (billingSupportedEvent != null) billingSupportedEvent(); });
		}

		internal static void inventory(List<GooglePurchase> purchases) {
			answer(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, new List<GoogleSkuInfo>()); });
		}

		internal static void purchased(GooglePurchase purchase) {
			answer(() => {
				if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchase.originalJson, string.Empty);
				if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
			});
		}

		internal static void purchaseFailed(string error, int response) {
			answer(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); });
		}

		internal static void consumed(GooglePurchase purchase) {
			answer(() => { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); });
		}

		internal static void consumeFailed(string error) {
			answer(() => { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); });
		}
	}

	public static class GoogleIAB {
		// Google Play's response code for a purchase the user did not go through with.
		private const int RESPONSE_USER_CANCELED = 1;
		private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
		private static GooglePurchase nextPurchase;

		/// <summary>For tests only: the next purchaseProduct succeeds with this purchase (its productId and
		/// developerPayload are taken from that call), and the product is owned until consumed.</summary>
		public static void succeedNextPurchaseForTests(GooglePurchase purchase) {
			nextPurchase = purchase;
		}

		public static void init(string publicKey) {
			Debug.Log("GoogleIAB.init");
			GoogleIABManager.billingSupported();
		}

		public static void queryInventory(string[] skus) {
			GoogleIABManager.inventory(owned.FindAll(purchase => Array.IndexOf(skus, purchase.productId) >= 0));
		}

		public static void purchaseProduct(string sku, string developerPayload) {
			var purchase = nextPurchase;
			nextPurchase = null;
			if (purchase == null) {
				GoogleIABManager.purchaseFailed("Purchase of " + sku + " was not paid", RESPONSE_USER_CANCELED);
				return;
			}
			purchase.productId = sku;
			purchase.developerPayload = developerPayload;
			purchase.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;
			owned.Add(purchase);
			GoogleIABManager.purchased(purchase);
		}

		public static void consumeProduct(string sku) {
			var purchase = owned.Find(p => p.productId == sku);
			if (purchase == null) {
				GoogleIABManager.consumeFailed("Item not owned: " + sku);
				return;
			}
			owned.Remove(purchase);
			GoogleIABManager.consumed(purchase);
		}

		public static void unbindService() {
			Debug.Log("GoogleIAB.unbindService");
		}
	}

	public class GooglePurchase {
		public enum GooglePurchaseState { Purchased, Canceled, Refunded }

		public string packageName { get; set; }
		public string orderId { get; set; }
		public string productId { get; set; }
		public string developerPayload { get; set; }
		public string type { get; set; }
		public long purchaseTime { get; set; }
		public GooglePurchaseState purchaseState { get; set; }
		public string purchaseToken { get; set; }
		public string originalJson { get; set; }

		public override string ToString() {
			return "<GooglePurchase> productId: " + productId + ", orderId: " + orderId + ", purchaseState: " + purchaseState;
		}
	}

	public class GoogleSkuInfo {
		public string productId { get; set; }
	}
}
