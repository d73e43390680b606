// Stand-in for Prime31's Google In-App Billing plugin (GoogleIAB): answers unpaid.
// No purchase succeeds and nothing is owned.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	public static void init(string publicKey) { }
	public static void setAutoVerifySignatures(bool shouldVerify) { }
	public static void queryInventory(string[] skus) { EngineHost.NextFrame(() => GoogleIABManager.Inventory(skus)); }
	public static void purchaseProduct(string sku) { EngineHost.NextFrame(() => GoogleIABManager.Answer(sku)); }
	public static void consumeProduct(string sku) { }
	public static void unbindService() { }
}

public class GooglePurchase
{
	public string productId;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
	public string priceCurrencyCode;
	public long priceAmountMicros;
}

// The billing answers, in the next frame: an inventory query lists the products asked for (named by
// their id, at the store catalog's price in yen, none for a product the catalog lacks) and nothing
// owned; a purchase fails.
public static class GoogleIABManager
{
	// The store's catalog: the price of each coin pack.
	static readonly Dictionary<string, int> Catalog = new Dictionary<string, int> {
		{ "coin_100", 120 }, { "coin_300", 360 }, { "coin_500", 600 }, { "coin_1000", 1200 }, { "coin_3000", 3600 }, { "coin_5000", 6000 },
	};

	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;

	internal static void Inventory(string[] skus)
	{
		List<GoogleSkuInfo> listed = new List<GoogleSkuInfo>();
		foreach (string sku in skus) {
			if (sku != null) {
				int yen;
				bool priced = Catalog.TryGetValue(sku, out yen);
				listed.Add(new GoogleSkuInfo { productId = sku, title = sku, price = priced ? "\u00a5" + yen : string.Empty, priceAmountMicros = yen * 1000000L });
			}
		}
		queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), listed);
	}

	internal static void Answer(string purchasedSku)
	{
		purchaseFailedEvent?.Invoke("unpaid: " + purchasedSku, 1);
	}
}
