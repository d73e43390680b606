/*
 * Keeps an LWF header's title, money and wallet-balance texts in step with the shared user record,
 * and answers the UIReceiver calls with empty or null results.
 */
using LWF.UnityRenderer;
using UnityEngine;

public class GlobalHeader : MonoBehaviour, UIReceiver {
	
	public LWFParts header;
	
	MUser User = MUser.Get();
	
	void Update()
	{
		
		// Refreshes only when the user record reports a change, so frames without a change do no
		// text updates.
		if( User.IsModified() ) {
			
			setTitle("SceneName");
			setMoney(User.Data["money"].ToInt());
			
			setPrica(User.Data["wallet"]["balance"].ToInt() );
			System.Random r = new System.Random();
			//変化ないとシーン遷移時表示されてない
			int rInt = r.Next(5, 6);
			header.SetTexture("stoneImg", "Images/Item/Small/" + rInt.ToString(), (LWF.Movie)null);
		}
	}
	
	public void setTitle( string title )
	{
		header.SetText("text_title", title);
	}
	
	public void setPrica( long p )
	{
		header.SetText("text_prica", ""+p);
	}
	
	public void setMoney( long m )
	{
		Debug.Log ("setMoney : " + m);
		header.SetText("text_money", ""+m);
	}
	
	public void setCardNum( long cn )
	{
		header.SetText("text_cardNum", "???/???");
	}
	
	//UIReceiverResetでUIReceiverGlobalにアクセスしないでください
	public void UIReceiverReset() {
	}
	
	public GameObject getDelegateUIReceiver() {
		// Returning null gives callers no delegate receiver object.
		return null;
	}
	
	private void e_chargeBT(UIEvent e) {
		Singleton<SceneManager>.instance.changeScene("shop");
	}

}
