/*
 * Shows one embedded web page at a time and tracks its browsing history. OnEnableWebView gets or
 * adds the GalnovoWebView component, sizes it with screen-dependent insets, resolves the URL
 * against the application server and starts loading. Each load-begin event either records the page
 * in the url_queue stack or, for nativepage and openurl schemes, closes the view. Closing always
 * runs through the PrepareToCloseWebView coroutine into CleanUpWebViewListener, which unhooks the
 * handlers, destroys the component and fires the close callback. OnEnableWebView resets both
 * callbacks to null, so callers must register them after calling it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using HTTP;

/// <summary>
/// Singleton that owns the one embedded web view and keeps a stack of earlier URLs for the back
/// button (the last page visited is popped first).
/// </summary>
public class GalnovoWebTest : Singleton<GalnovoWebTest>
{
    /// <summary>
    /// Earlier URLs with the most recent on top. OnLoadBegin pushes to it and LoadBackURL pops from
    /// it, and its Count is the value passed to the load callback.
    /// </summary>
    private Stack<string> url_queue = new Stack<string>();
    private string current_url = null;
    private GalnovoWebView _webView = null;
    /// <summary>
    /// The view that raised the latest OnLoadBegin. CloseWebView and OnApplicationPause tear down
    /// this view, not _webView.
    /// </summary>
    private GalnovoWebView webViewTemp = null;
    /// <summary>
    /// Holds the error text of the last failed load and is cleared each time a page is enabled.
    /// </summary>
    private string _errorMessage = null;
    /// <summary>
    /// Receives url_queue.Count after every load begin and after every back step.
    /// </summary>
    private Action<int> m_loadbegincallback = null;
    private Action closeWebViewCallback = null;
    void GoToSelectedEvent(string sceneName)
    {
        // The config is saved before the scene switch.
        GlobalObject.Config.Save();
        Singleton<SceneManager>.instance.changeScene(sceneName, null);
    }
    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            // Pausing the app tears the view down completely, and this also fires the close
            // callback.
            CleanUpWebViewListener(webViewTemp);
        }
    }
    public void OnEnableWebView(string url)
    {
        int scale = GalnovoWebViewHelper.RunningOnRetinaIOS() ? 2 : 1;
        // Handlers are subscribed only when the component is newly added, so a reused component is
        // not subscribed a second time.
        _webView = GetComponent<GalnovoWebView>();
        if (_webView == null) {
            _webView = gameObject.AddComponent<GalnovoWebView>();
            _webView.OnReceivedMessage += OnReceivedMessage;
            _webView.OnLoadComplete += OnLoadComplete;
            _webView.OnWebViewShouldClose += OnWebViewShouldClose;
            _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
            _webView.OnLoadBegin += OnLoadBegin;
        }
        float horizontalPadding = 0;
        float topCenterPadding = 30;
        float bottomCenterPadding = 100;
        float ratioRatio = 1f;
        Vector2 worldSize = Seisyunhime.getScreenWorldSize();

        // The scale factor follows the axis that matches the base world size. If the world height
        // equals worldHeight, padding scales by screen height; otherwise it scales by screen
        // width.
        if(worldSize.y == Seisyunhime.worldHeight)
        {
            ratioRatio = Screen.height/Seisyunhime.worldHeight;
        }
        else
        {
            ratioRatio = Screen.width/Seisyunhime.worldWidth;
        }
        // Half of the extra world height is added above and below, and half of the extra width
        // plus 10 is added at the sides. For example, a world size of (640, 1136) against a 640 by
        // 960 base gives bottom 188, top 118 and sides 10. With a width ratio of 2 these become
        // 376, 236 and 20.
        bottomCenterPadding += (worldSize.y-Seisyunhime.worldHeight)/2;
        topCenterPadding    += (worldSize.y-Seisyunhime.worldHeight)/2;
        horizontalPadding = (worldSize.x-Seisyunhime.worldWidth)/2+10;
        bottomCenterPadding *= ratioRatio;
        topCenterPadding    *= ratioRatio;
        horizontalPadding   *= ratioRatio;
        // Each padding is rounded up to whole pixels before being passed to the view.
        _webView.insets = new GalnovoWebViewEdgeInsets(Mathf.CeilToInt(bottomCenterPadding), Mathf.CeilToInt(horizontalPadding), Mathf.CeilToInt(topCenterPadding), Mathf.CeilToInt(horizontalPadding));

        // Every new page starts with no callbacks and an empty history.
        m_loadbegincallback = null;
        closeWebViewCallback = null;
        url_queue.Clear();
        // Absolute http or https URLs are used unchanged. "/help" becomes the server address plus
        // "/help", and "help" also becomes the server address plus "/help".
        if (url.StartsWith("http://") || url.StartsWith("https://"))
        {
            _webView.url = url;
        }
        else if (url.StartsWith("/"))
        {
            _webView.url = Singleton<ServerManager>.instance.getApplicationServer() + url;
        }
        else
        {
            _webView.url = Singleton<ServerManager>.instance.getApplicationServer() + "/" + url;
        }
        
        // This seeds the history. If OnLoadBegin fires for this first load, the seeded URL is
        // pushed at that point, which gives a count of 1 on the start page.
        current_url = _webView.url;
        _webView.SetShowSpinnerWhenLoading(true);
        _webView.zoomEnable = false;
        _webView.SetTransparentBackground(true);
        _webView.Load();
        _errorMessage = null;
    }
    public void OnDisableWebView()
    {
        if (_webView != null) {
            _webView.Hide();
        }
    }
    public void LoadBackURL()
    {
        if (_webView != null)
        {
            // History step: current_url is cleared first so that OnLoadBegin for the reloaded page
            // does not push it back onto the queue. Pop throws when the queue is empty.
            current_url = null;
            _webView.url = url_queue.Pop();
            if(_webView.url == null)
            {
                _webView.url = current_url;
                return;
            }
            // Example: with stack [A, B] and current page C, going back pops B and reports count
            // 1. The reload's OnLoadBegin then skips the push because current_url is null, and
            // sets current_url to B.
            _webView.Load();
            if(m_loadbegincallback != null)
            {
                m_loadbegincallback(url_queue.Count);
            }
        }
    }
    /// <summary>
    /// ページ読み込み時コールバック
    /// </summary>
    public void SetOnLoadCallback(Action<int> callback)
    {
        m_loadbegincallback = callback;
    }
    /// <summary>
    /// Webビュークローズ時コールバック
    /// </summary>
    public void SetCloseWebViewCallback(Action callback)
    {
        closeWebViewCallback = callback;
    }
    /// <summary>
    /// _webView is cleared whichever view is passed, so a later OnEnableWebView has to look the
    /// component up again.
    /// </summary>
    public void CleanUpWebViewListener(GalnovoWebView webView)
    {
        if (webView != null) {
            webView.Hide();
            webView.OnReceivedMessage -= OnReceivedMessage;
            webView.OnLoadComplete -= OnLoadComplete;
            webView.OnWebViewShouldClose -= OnWebViewShouldClose;
            webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
            webView.OnLoadBegin -= OnLoadBegin;
            _webView = null;
            GameObject.Destroy(webView);
            if(closeWebViewCallback != null)
            {
                closeWebViewCallback();
            }
        }
    }
    public void OnLoadBegin(GalnovoWebView webView, GalnovoWebViewMessage message)
    {
        // Remembers this view so CloseWebView can close it later.
        webViewTemp = webView;
        // nativepage and openurl schemes close the view instead of being followed. Each http or
        // https load pushes the previous page onto the stack, which is what the back button uses.
        switch(message.scheme)
        {
            // NATIVE遷移処理
            case "nativepage":
                OpenNativePage(webView, message.path);
            break;
            // ブラウザ立ち上げ処理
            case "openurl":
                OpenDefaultBrowser(webView, message.rawMessage);
            break;
            // http and https are handled the same way. Any other scheme changes neither the stack
            // nor current_url.
            case "http":
                if(!string.IsNullOrEmpty(current_url))
                {
                    url_queue.Push(current_url);
                }
                current_url = message.rawMessage;
                break;
            case "https":
                if(!string.IsNullOrEmpty(current_url))
                {
                    url_queue.Push(current_url);
                }
                current_url = message.rawMessage;
                break;
        }
        // Runs for every scheme, including the closing ones.
        if(m_loadbegincallback != null)
        {
            m_loadbegincallback(url_queue.Count);
        }
    }

    private void OpenNativePage(GalnovoWebView webView, string path)
    {
        // Only the first path segment is used, and it becomes the scene name. For example,
        // "story/12" opens scene "story".
        string[] segments = path.Split('/');
        if(segments.Length > 0)
        {
            StartCoroutine(StartToCloseWebView(webView, segments[0]));
        }
    }

    private void OpenDefaultBrowser(GalnovoWebView webView, string path)
    {
        path = path.Replace("openurl://", string.Empty);
        if (path.StartsWith("https"))
        {
            path = path.Replace("https", "https:/");
        }
        else if (path.StartsWith("http"))
        {
            path = path.Replace("http", "http:/");
        }
        // Unity runs the coroutine up to its first yield right away, so the view is cleaned up
        // before the browser opens.
        StartCoroutine("PrepareToCloseWebView", webView);

        Application.OpenURL(path);
    }
    private void OnLoadComplete(GalnovoWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            // A successful load is shown after a 0.3 second delay. A failed load is never shown
            // and only stores its error text.
            StartCoroutine(StartShow(webView));
        }
        else
        {
            _errorMessage = errorMessage;
        }
    }
    System.Collections.IEnumerator StartShow(GalnovoWebView webView)
    {
        yield return new WaitForSeconds(0.3f);
        webView.Show();
    }
    private void OnReceivedMessage(GalnovoWebView webView, GalnovoWebViewMessage message)
    {
    }
    public void ShowAlertInWebview(float time, bool first)
    {
        if (first)
        {
            // Calls the page's JavaScript function sample with the time value. This happens only
            // when first is true and needs a live _webView.
            _webView.EvaluatingJavaScript("sample(" + time + ")");
        }
    }

    private void OnEvalJavaScriptFinished(GalnovoWebView webView, string result)
    {
    }
    private bool OnWebViewShouldClose(GalnovoWebView webView)
    {
        // Only the current view is allowed to close, and _webView is cleared when it does.
        if (webView == _webView)
        {
            _webView = null;
            return true;
        }
        return false;
    }
    void OnApplicationQuit()
    {
    }

    public void CloseWebView()
    {
        // Closes the view that last began loading.
        StartCoroutine("PrepareToCloseWebView", webViewTemp);
    }
    private IEnumerator StartToCloseWebView(GalnovoWebView webView, string eventName)
    {
        // Waits for the close coroutine to finish before changing scene, then stops any instance
        // that is still running under that name.
        yield return StartCoroutine("PrepareToCloseWebView", webView);
        GoToSelectedEvent(eventName);
        StopCoroutine("PrepareToCloseWebView");
    }
    private IEnumerator PrepareToCloseWebView(GalnovoWebView webView)
    {
        // Each pass cleans up and waits one frame while _webView is set. The loop ends once
        // _webView is null.
        while(true)
        {
            if(_webView != null)
            {
                CleanUpWebViewListener(webView);
                yield return null;
            }
            else
            {
                break;
            }
        }
    }
    
}
