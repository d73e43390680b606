/*
 * Shows one help entry in a popup: setItem writes the title, shows or hides the left and right
 * arrow buttons, fills the "ScrollAreaDetail" scroll area with the single text through ItemExec,
 * and stores two callbacks. Arrow taps run those callbacks, so setItem has to run before the first
 * tap. The down handlers only mark the button as pushed.
 */
using UnityEngine;

public class HelpPopup : MonoBehaviour, UIReceiver
{
	public LWFParts lwfBase = null;

	void Awake()
	{
    }

	private System.Action m_leftHandler = null;
	private System.Action m_rightHandler = null;

	/// <summary>
	/// Called by the scroll area for each item: white text, anchored to the upper left, size 28
	/// inside an 870×470 box, placed at x −438.
	/// </summary>
	static void ItemExec(string item, UIParts parts){
		TextParts part = parts as TextParts;
		if (parts == null) {
			return;
		}
		part.setColor (Color.white);
		part.setTextAnchor (TextAnchor.UpperLeft);
		part.setText (item, 28, new Rect (0, 0, 870, 470));
		part.gameObject.transform.localPosition = new Vector3 (-438, 0, 1);			
	}

	public void UIReceiverReset(){}
	public GameObject getDelegateUIReceiver() {return null;}


	public void setItem(string text, string title, bool leftArrow, bool rightArrow, System.Action leftHandler, System.Action rightHandler)
	{
		lwfBase.SetText("text_title", title);
		lwfBase.lwfSearchMovieInstance("arrow_LBtnMC").SetVisible(leftArrow);
		lwfBase.lwfSearchMovieInstance("arrow_RBtnMC").SetVisible(rightArrow);	
		ScrollParts.setScroll<string>("ScrollAreaDetail", new string[]{text}, ItemExec);

		m_leftHandler = leftHandler;
		m_rightHandler = rightHandler;
	}

	/// <summary>
	/// Runs whichever callback the last setItem stored.
	/// </summary>
	void e_arrow_LBT(UIEvent ev)
	{
		m_leftHandler();
	}

	void e_arrow_RBT(UIEvent ev)
	{
		m_rightHandler();
	}

	void e_down_arrow_LBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	void e_down_arrow_RBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
	}
}
