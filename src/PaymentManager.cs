/*
 * Keeps Google Play purchase receipts in the persisted payment data, keyed by signature, and sends
 * each stored receipt to GalnovoLiveManager.VerifyReceiptAndTopup, deleting an entry once its
 * callback fires. ConnectGalnovoLive writes the new receipt first and only then starts the sending
 * coroutine, so the new receipt is included in that pass. purchaseProduct shows the loading screen
 * before handing the product id to GoogleIAB.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HTTP;

public class PaymentManager : Singleton<PaymentManager> {

	private string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	public PaymentManager() {
	}

    private PaymentDataClass paymentData
    {
        get
        {
            return GlobalObject.paymentData;
        }
    }

	// Android初期化
	public void AndroidBilingServiceInit() {
		// Passes the key to GoogleIAB and then turns on automatic signature checks.
		GoogleIAB.init(publicKey);
		bool autoVerifySignatures = true;
		GoogleIAB.setAutoVerifySignatures(autoVerifySignatures);
	}

    public void writePaymentData(string purchaseData,string signature)
    {
        SerializableDictionary<string, string> bufDataList = paymentData.paymentDataList;
        // A receipt with a signature already stored replaces the earlier purchaseData, so each
        // signature holds one receipt.
        bufDataList[signature] = purchaseData;
        paymentData.paymentDataList   = bufDataList;
        paymentData.Save();
    }

    public IEnumerator SendReceiptToGalnovoLive()
    {
        SerializableDictionary<string, string> bufDataList = paymentData.paymentDataList;
        SerializableDictionary<string, string> data = bufDataList;
        foreach (KeyValuePair<string, string> item in data)
        {
            GalnovoLiveManager.VerifyReceiptAndTopup(item.Value, item.Key, success =>
            {
                // Guards against a key already removed by an earlier callback.
                if (bufDataList.ContainsKey(item.Key))
                {
                    bufDataList.Remove(item.Key);
                    paymentData.paymentDataList = bufDataList;
                    paymentData.Save();
                }
            });
        }

        // The one-second wait starts once all requests are issued; it does not wait for their
        // callbacks.
        yield return new WaitForSeconds(1);
    }
    
	public void ConnectGalnovoLive(string purchaseData,string signature) {

        this.writePaymentData(purchaseData, signature);
        StartCoroutine("SendReceiptToGalnovoLive");

	}

	//課金開始
	public void purchaseProduct(string productIdentifier) {
		Singleton<LoadingManager>.instance.StartLoading(LOADING_TYPE.LOADING, null);
		GoogleIAB.purchaseProduct(productIdentifier);
	}

	void OnApplicationQuit(){
		isApplicationQuit = true;
		GoogleIAB.unbindService();
	}
}
