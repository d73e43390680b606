/*
 * Switches the subject list between the all, cleared and not-cleared tabs on button events, each
 * time registering the press with LWFManager first; a UI reset returns it to the all tab.
 */
using UnityEngine;
using LWF;


public class SubjectTab : MonoBehaviour, UIReceiver {

    public TabParts tabParts;

    void Awake()
    {
        if (tabParts == null) tabParts = gameObject.GetComponent<TabParts>();
    }

    private void e_tabAllBT(UIEvent ev)
    {
		LWFManager.instance.SetPushedButton();
        tabParts.setTab("tabAll");
    }
	private void e_tabCleardBT(UIEvent ev)
	{
		LWFManager.instance.SetPushedButton();
        tabParts.setTab("tabCleared");
	}
	private void e_tabNotClearBT(UIEvent ev)
	{
		LWFManager.instance.SetPushedButton();
        tabParts.setTab("tabNotClear");
	}
    
    public void UIReceiverReset()
    {
        tabParts.setTab("tabAll");
    }
    
    public GameObject getDelegateUIReceiver()
    {
        return null;
    }
}
