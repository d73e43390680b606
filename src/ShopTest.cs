/*
 * Test receiver for shop buttons: an exchange tap on the confirm popup moves to the PresentBox
 * scene, and a charge82 tap goes back one scene.
 */
using UnityEngine;

public class ShopTest : MonoBehaviour, UIReceiver {

    // 交換ボタン
    private void e_exchangeBT(UIEvent ev)
    {
        if (ev.singleTapEventp())
        {
            GameObject receiver = ev.parts.gameObject;
            LWF.Button button = ev.extraData as LWF.Button;
            Debug.Log(string.Format("obj : {0}, button : {1}",receiver.name,button.name));
            // Acts only when the receiving object's name contains ShopPopUp_exchangeConfirm and
            // the button is exchangeBT; any other exchange tap is only logged.
            if (receiver.name.IndexOf("ShopPopUp_exchangeConfirm") != -1 && button.name.Equals("exchangeBT"))
            {
                Singleton<SceneManager>.instance.changeScene("PresentBox");
            }
        }
    }

    // ボタン
    private void e_charge82BT(UIEvent ev)
    {
        if (ev.singleTapEventp())
        {
            // When backScene returns false, the message is logged and the scene stays as it is.
            if(!Singleton<SceneManager>.instance.backScene())
                Debug.Log("============== Scene is TopLevel !!!! ===============");
        }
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
