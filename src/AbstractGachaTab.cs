/*
 * Base for the gacha tab components. Subclasses supply the frame name, data setup, paging, single
 * and multi draws and the detail popup, while this base holds the shared arrow, window and detail
 * objects and the "ui_gacha" text lookup.
 */
using UnityEngine;

public abstract class AbstractGachaTab : MonoBehaviour, UIReceiver
{
	public GameObject arrow;

	public GameObject window;

	public GameObject detail;

	protected GetText m_textDict;

	public abstract string getFrameName();

	public abstract void setData(JSON.JsonParse data);

	public abstract void showInitialScreen();

	public abstract void goNext();

	public abstract void goPrev();

	public abstract void drawGachaSingle();

	public abstract void drawGachaMulti();

	public abstract void drawGachaMulti(int count);

	public abstract void showDetailPopup();

	public abstract bool isEnable();

	public void Awake()
	{
		// The lookup is only created when none is assigned yet, so running Awake again keeps the
		// existing one.
		if(this.m_textDict == null)
		{
			this.m_textDict = new GetText("ui_gacha");
		}
	}

	public void UIReceiverReset()
	{
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}
