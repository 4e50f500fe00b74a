// Stand-in for Prime31's Google In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo, the combo IAP.init) as the game calls it. There is no Play Store here: the store lists no
// products and every purchase ends in purchaseFailedEvent, unpaid. Only a test's own call to
// GoogleIAB.SetTestPurchasesSucceed(true) makes purchases succeed (they are then owned until consumed).
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class IAP
	{
		public static void init(string androidPublicKey)
		{
			GoogleIAB.init(androidPublicKey);
		}
	}

	public class GooglePurchase
	{
		public enum GooglePurchaseState { Purchased, Canceled, Refunded }

		public string productId;
		public GooglePurchaseState purchaseState;

		public override string ToString()
		{
			return "<GooglePurchase> productId: " + productId + ", purchaseState: " + purchaseState;
		}
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
		public string priceCurrencyCode;
		public long priceAmountMicros;
	}

	public static class GoogleIABManager
	{
		public static event System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event System.Action<string> queryInventoryFailedEvent;
		public static event System.Action<GooglePurchase> purchaseSucceededEvent;
		public static event System.Action<string, int> purchaseFailedEvent;
		public static event System.Action<GooglePurchase> consumePurchaseSucceededEvent;

		internal static void QueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
		internal static void QueryInventoryFailed(string error) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error); }
		internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
		internal static void ConsumePurchaseSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
	}

	public static class GoogleIAB
	{
		// Google Play billing response codes used here.
		const int BILLING_RESPONSE_RESULT_ERROR = 6;
		const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

		static bool initialized;
		static bool purchasesSucceed;
		static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

		/// <summary>For tests only: let purchases succeed (true) or answer unpaid again (false, the default).</summary>
		public static void SetTestPurchasesSucceed(bool succeed)
		{
			purchasesSucceed = succeed;
			if (!succeed) owned.Clear();
		}

		public static void init(string publicKey)
		{
			initialized = true;
		}

		/// <summary>Answers with the purchases owned and not consumed; the store here lists no products.</summary>
		public static void queryInventory(string[] skus)
		{
			if (!initialized)
			{
				GoogleIABManager.QueryInventoryFailed("Billing not initialized");
				return;
			}
			GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(owned), new List<GoogleSkuInfo>());
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			if (!initialized || !purchasesSucceed)
			{
				GoogleIABManager.PurchaseFailed("Purchase not paid: no billing on this device", BILLING_RESPONSE_RESULT_ERROR);
				return;
			}
			GooglePurchase purchase = new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
			owned.Add(purchase);
			GoogleIABManager.PurchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase = owned.Find(p => p.productId == sku);
			if (purchase == null)
			{
				Debug.Log("GoogleIAB.consumeProduct: item not owned (" + sku + "), response " + BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED);
				return;
			}
			owned.Remove(purchase);
			GoogleIABManager.ConsumePurchaseSucceeded(purchase);
		}
	}
}
