using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Takes Google Play billing's answers while enabled: the inventory query fills
/// PaymentProductManager's products, and a purchase's receipt goes to PaymentManager for the
/// server, after which the purchase is consumed. It sits, disabled, on the DontDestroyObject, and
/// PaymentProductManager.CreateProductData enables it before querying.
/// </summary>
public class ShopGoogleIABEventListener : MonoBehaviour
{
	void OnEnable()
	{
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
	}

	void OnDisable()
	{
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
	}

	/// <summary>
	/// Products keep the order of PaymentProductManager.productIds (smallest pack first); ids the
	/// store does not list are left out. Purchases still owned were paid but not yet consumed, so
	/// their receipts are sent again.
	/// </summary>
	void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		List<PaymentProduct> products = new List<PaymentProduct>();
		foreach (string productId in PaymentProductManager.productIds) {
			if (productId == null) {
				continue;
			}
			GoogleSkuInfo sku = skus.Find(s => s.productId == productId);
			if (sku == null) {
				continue;
			}
			PaymentProduct product = new PaymentProduct();
			product.Title = sku.title;
			product.Price = sku.price;
			product.PriceInt = (int)(sku.priceAmountMicros / 1000000);
			product.ProductId = sku.productId;
			product.CurrencyCode = sku.priceCurrencyCode;
			product.Quantity = PaymentProductManager.masterProducts[productId]["quantity"].ToInt();
			products.Add(product);
		}

		foreach (GooglePurchase purchase in purchases) {
			Singleton<PaymentManager>.instance.writePaymentData(purchase.originalJson, purchase.signature);
			GoogleIAB.consumeProduct(purchase.productId);
		}

		// SetProduct also sends the stored receipts.
		PaymentProductManager.SetProduct(products);
	}

	void queryInventoryFailedEvent(string error)
	{
		Logger.warn("{0}", error);
		PaymentProductManager.SetErrorProduct();
	}

	/// <summary>
	/// The receipt is stored before it is sent, so it is sent again later if the server does not
	/// take it now.
	/// </summary>
	void purchaseSucceededEvent(GooglePurchase purchase)
	{
		Singleton<PaymentManager>.instance.ConnectGalnovoLive(purchase.originalJson, purchase.signature);
		GoogleIAB.consumeProduct(purchase.productId);
		// PaymentManager.purchaseProduct showed the loading screen.
		Singleton<LoadingManager>.instance.RemoveLoading(null);
	}

	void purchaseFailedEvent(string error, int response)
	{
		Logger.warn("{0} {1}", error, response);
		Singleton<LoadingManager>.instance.RemoveLoading(null);
	}
}
