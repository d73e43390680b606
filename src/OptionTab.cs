/*
 * Switches the options screen between its volume, notice, rename and shift tabs by name through
 * TabParts. Each button handler selects its own tab, and a UI reset returns to the volume tab.
 */
using UnityEngine;

public class OptionTab : MonoBehaviour,UIReceiver
{
	public TabParts tabParts;

	void Awake()
	{
		if (tabParts == null) {
			// Falls back to a TabParts on the same GameObject when none is assigned.
			tabParts = gameObject.GetComponent<TabParts> ();
		}
	}
	public void SetTab(string tabName)
	{
		tabParts.setTab(tabName);
	}

	#region event
	public void e_volumeBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SetTab("volumeBtn");
	}
	public void e_noticeBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SetTab("noticeBtn");
	}
	public void e_renameBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SetTab("renameBtn");
	}
	public void e_shiftBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SetTab("shiftBtn");
	}

	public void UIReceiverReset()
	{
		SetTab("volumeBtn");
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
	#endregion
}
