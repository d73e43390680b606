/*
 * Pushes currency, rare seal, AP and BP values into the assigned LWFParts texts and gauges.
 * Callers pass in each value, including the maximums used for the current/max texts and the bars.
 */
using UnityEngine;

public class ShopStatus : MonoBehaviour, UIReceiver {
    public LWFParts parts;

    MUser User = MUser.Get();

	// Update is called once per frame
	void Update () {
	}

    // サンプル用
    public void setPrica(long prica){
        // Concatenating with string.Empty turns the number into its decimal text.
        parts.SetText("text_currencyNum", string.Empty + prica);
    }

    public void setAp(long ap, long maxAp)
    {
        // Shown as current/max, e.g. 35/50.
        parts.SetText("text_tairyoku",  ap + "/" + maxAp);
    }

    public void setApBar(long ap, long maxAp)
    {
        parts.SetBar("tairyokuGauge", ap, maxAp);
    }

    public void setBp(long bp, long maxBp)
    {
        parts.SetText("text_nekketsuryoku",bp + "/" + maxBp);
    }

    public void setBpBar(long bp, long maxBp)
    {
        parts.SetBar("nekketsuryokuGauge", bp, maxBp);
    }

	public void setSealNum(long seal)
	{
		parts.SetText("text_rareSealNum", string.Empty +  seal);
	}

    // !! UIReceiver系 ============================================
    // リセット
    public void UIReceiverReset()
    {
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }
}
