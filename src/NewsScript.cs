/*
 * Popup front end for the shared web view. LoadNews sets the title frame, opens the URL through
 * GalnovoWebTest and only then registers its callbacks, because OnEnableWebView resets them. The
 * return button shows only when more than one earlier URL is stacked, and pressing it steps back.
 * When the web view is cleaned up, the parent popup is hidden. OnEnable and OnDisable reload and
 * unload the textures of all child LWFParts.
 */
using UnityEngine;

using System;

public class NewsScript : MonoBehaviour, UIReceiver
{
    public LWFParts lwfParts;
    private Action m_CloseCallback = null;
    private void onLoadCallback(int count)
    {
        LWF.Movie returnBT = lwfParts.lwfSearchMovieInstance("returnBtnMC");
        if(returnBT != null)
        {
            // A count of 1 hides the button and a count of 2 or more shows it.
            if(count >1)
            {
                returnBT.SetVisible(true);
            }
            else
            {
                returnBT.SetVisible(false);
            }
        }
    }

	public void LoadNews(string url, int header_type)
    {
        LWF.Movie titleMC = lwfParts.lwfSearchMovieInstance("titleMC");
        if(titleMC != null)
        {
            string pageName = "news";
            // Header type 2 shows the "detail" title, and any other value shows "news".
            if(header_type == 2)
            {
                pageName = "detail";
            }
            titleMC.GotoAndStop(pageName);
        }
        Singleton<GalnovoWebTest>.instance.OnEnableWebView(url);
        Singleton<GalnovoWebTest>.instance.SetOnLoadCallback(onLoadCallback);
        Singleton<GalnovoWebTest>.instance.SetCloseWebViewCallback(closeWebView);
        LWF.Movie returnBT = lwfParts.lwfSearchMovieInstance("returnBtnMC");
        if(returnBT != null)
        {
            // The button starts hidden until the load callback reports more than one page.
            returnBT.SetVisible(false);
        }
    }

    public void Hide()
    {
        Singleton<GalnovoWebTest>.instance.CloseWebView();
    }
    public void SetCloseHandler(Action callback)
    {
        m_CloseCallback = callback;
    }

    public void UIReceiverReset () {}
    public GameObject getDelegateUIReceiver() { return null; }

	public void e_closeBT(UIEvent ev)
	{
        if(m_CloseCallback != null)
        {
            // The close handler runs before Hide. Hide starts the close coroutine, whose cleanup
            // then calls closeWebView.
            m_CloseCallback();
        }
        Hide();
	}
    private void e_returenBT(UIEvent ev)
    {
        Singleton<GalnovoWebTest>.instance.LoadBackURL();
    }

    private void closeWebView()
    {
        // The popup to hide is found by the name of this object's parent.
        Singleton<PopupManager>.instance.hide(gameObject.transform.parent.gameObject.name);
    }

    void OnEnable()
    {
        LWFParts[] parts = gameObject.GetComponentsInChildren<LWFParts>(true);
        foreach (LWFParts src in parts)
        {
            src.ReloadTexture();
        }
    }
    void OnDisable()
    {
        LWFParts[] parts = gameObject.GetComponentsInChildren<LWFParts>(true);
        foreach (LWFParts src in parts)
        {
            src.UnloadTexture();
        }
        // After the textures are unloaded, the disk texture cache is cleared and unused assets are
        // released.
        GlobalObject.Disk.TextureCacheClear();
        Resources.UnloadUnusedAssets();
    }
}
