/*
 * Builds the Android product list from the "shop.product" master data, starts billing and queries
 * the store inventory. CreateProductData returns early while is_init is set. SetProduct receives
 * the store's product list, clears is_wait and restarts receipt sending.
 */
using JSON;
using System.Collections.Generic;
using UnityEngine;
using HTTP;

public static class PaymentProductManager
{
    public static bool is_wait { get; private set; }
    public static List<PaymentProduct> products { get; private set; }
    public static string[] productIds { get; private set; }
    public static Dictionary<string, JsonParse> masterProducts { get; private set; }
    static bool is_init = false;

    public static readonly MUser User = new MUser();

    public static void SetProduct (List<PaymentProduct> pramProducts)
    {
        products = pramProducts;
        is_wait = false;
        // Once products arrive, stored receipts are sent again through PaymentManager's coroutine.
        Singleton<PaymentManager>.instance.StartCoroutine("SendReceiptToGalnovoLive");
    }

    public static bool SetErrorProduct ()
    {
        is_wait = false;
        is_init = false;
        return is_wait;
    }

    public static void SetProductIdList (string[] paramProductIds)
    {
        productIds = paramProductIds;
    }

    public static void SetMasterProducts (Dictionary<string, JsonParse> paramMasterProducts)
    {
        masterProducts = paramMasterProducts;
    }

    static int retryCount = 0;

    public static void CreateProductData ()
    {
        if (is_init) {
            return;
        }
        var data = MasterData.GetAll ("shop.product").Items;
        var dataList = new List<KeyValuePair<string, JsonParse>> (data);
        var android_product_list = new List<JsonParse> ();
        foreach (var product in dataList) {
            // Only entries whose device_type is 4 are kept.
            if (product.Value["device_type"].ToInt () == 4) {
                android_product_list.Add (product.Value);
            }
        }
        // Ascending by quantity: a quantity of 100 sorts before 500.
        android_product_list.Sort ((JsonParse j1, JsonParse j2) => {
            return j1["quantity"].ToInt () - j2["quantity"].ToInt ();
        });

        // Holds six ids; a seventh matching product would make the index write throw.
        string[] ids = new string[6];
        Dictionary<string, JsonParse> paymentItem = new Dictionary<string, JsonParse> ();
        int index = 0;
        foreach (var product in android_product_list) {
            ids [index] = product ["product"].ToString ();
            // A duplicate product id replaces the earlier map entry but still takes its own array
            // slot.
            paymentItem [product ["product"].ToString ()] = product;
            index++;
        }
        SetMasterProducts (paymentItem);
        is_wait = true;
        retryCount = 0;

        // Needs a GameObject named "DontDestroyObject" carrying ShopGoogleIABEventListener; the
        // listener is enabled before billing starts so it is active for the inventory query.
        var obj = GameObject.Find ("DontDestroyObject");
        var listenr = obj.GetComponent<ShopGoogleIABEventListener> ();
        listenr.enabled = true;
        Singleton<PaymentManager>.instance.AndroidBilingServiceInit ();

        GoogleIAB.queryInventory (ids);

        SetProductIdList (ids);
        is_init = true;
        // SetErrorProduct clears both flags and returns false, so this branch always runs: is_wait
        // and is_init end false, and a later call repeats the whole setup.
        if (!SetErrorProduct ()) {
            is_wait = false;
        }
    }
}
