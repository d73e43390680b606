using UnityEngine;

/// <summary>
/// Fills one row of the shop's purchase history: the product's title and the purchase date.
/// </summary>
public class ShopHistoryItem : MonoBehaviour {
	private LWFParts lwfParts;

	void Awake () {
		lwfParts = lwfParts ?? gameObject.GetComponent<LWFParts>();
	}

	public void setItem (ShopScene.PurchaceHistoryData item) {
		// The title is null for a product the store did not list; the row then shows the product id.
		lwfParts.SetTextFit("text_title", item.title ?? item.productId);
		lwfParts.SetText("text_date", item.puchaceDate);
	}
}
