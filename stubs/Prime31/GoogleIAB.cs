// Stand-in for Prime31's Google Play in-app billing plug-in: the store lists the asked products with placeholder texts and
// answers unpaid; only a test's own TestPurchase reports a purchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
	}

	public class GoogleSkuInfo
	{
		public string productId, description, price;
	}

	public class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void InventorySucceeded(List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(new List<GooglePurchase>(), skus); }
		internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
	}

	public static class GoogleIAB
	{
		public static void enableLogging(bool shouldEnable) { }
		/// <summary>
		/// The event fires inside this call, as do the other events here, while the plug-in raises
		/// its events later, asynchronously.
		/// </summary>
		public static void init(string publicKey) { GoogleIABManager.BillingSupported(); }
		public static void setAutoVerifySignatures(bool shouldVerify) { }
		public static void unbindService() { }
		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.InventorySucceeded(skus.Select(s => new GoogleSkuInfo { productId = s, description = "Product " + s, price = "BUY " + s }).ToList());
		}
		/// <summary>
		/// Every purchase fails with the fixed message and response, where the plug-in opens Google
		/// Play's purchase flow.
		/// </summary>
		public static void purchaseProduct(string sku) { GoogleIABManager.PurchaseFailed("Billing service unavailable on device.", 3); }
		public static void consumeProduct(string sku) { }

		// stand-in only: a test's own call reports a successful purchase
		public static void TestPurchase(string productId) { GoogleIABManager.PurchaseSucceeded(new GooglePurchase { productId = productId }); }
	}
}
