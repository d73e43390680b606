/*
 * Fills the full-card popup's title and message from the parts_popupFullCard text table and
 * handles its two buttons: one changes to the combine scene and hides the popup, and the other
 * hides it and opens the capacity popup.
 */
using UnityEngine;

public class PopupFullCard : MonoBehaviour, UIReceiver {
	public LWFParts parts;
	
	private GetText textDict;

	void Awake() {
		textDict = textDict ?? new GetText("parts_popupFullCard");
	}

	public void init () {
		// Needs Awake to have run first, because textDict is created there.
		parts.SetText("text_popUpTitle", textDict["TITLE"].ToString(null));
		parts.SetText("text_comment", textDict["MESSAGE"].ToString(null));
	}

	private void e_goCombineBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("combine", null, false, false, false);
		Singleton<PopupManager>.instance.hideFullCardPopup();
	}

	private void e_goAddMaxCardNumBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<PopupManager>.instance.hideFullCardPopup();
		Singleton<PopupManager>.instance.showUpCapacityPopup();
	}
	
	public void UIReceiverReset()
	{
	}
	
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}
