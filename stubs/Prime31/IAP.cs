// Stand-in for the Prime31 in-app billing (IAP, IAPProduct, GoogleIABManager): no store here.
// Product data is an empty list (unless a test fills IAP.StandInProducts) and every purchase answers unpaid, each on a later frame. Only a
// test may set IAP.StandInPays = true; then a purchase fires
// GoogleIABManager.purchaseCompleteAwaitingVerificationEvent(purchase data JSON, signature) and
// after it the purchase callback with true, as the Android billing does.
// Global namespace, as the screens use these without `using Prime31`.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPProduct
{
	public string productId;
	public string formattedPrice;
}

public static class IAP
{
	public static bool StandInPays = false;
	public static readonly List<IAPProduct> StandInProducts = new List<IAPProduct>();
	static int orderCount;

	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		Host.Post(delegate { completionHandler(new List<IAPProduct>(StandInProducts)); });
	}

	public static void purchaseConsumableProduct(string productId, Action<bool> completionHandler)
	{
		bool pays = StandInPays;
		int order = ++orderCount;
		Host.Post(delegate {
			if (pays) {
				string data = MiniJSON.Json.Serialize(new Dictionary<string, object> {
					{ "orderId", "standin." + order },
					{ "packageName", "standin.package" },
					{ "productId", productId },
					{ "purchaseTime", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds },
					{ "purchaseState", 0 },
					{ "purchaseToken", "standin-token-" + order }
				});
				GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(data, "standin-signature");
			}
			completionHandler(pays);
		});
	}
}

public static class GoogleIABManager
{
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

	internal static void RaisePurchaseCompleteAwaitingVerification(string purchaseData, string signature)
	{
		if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
	}
}
