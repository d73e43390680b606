// Stand-in for the Galnovo native web view plugin (GalnovoWebView and its helpers): renders nothing.
// It keeps the URL, insets and flags, and reports each load as begun and complete.
using System;
using UnityEngine;

public class GalnovoWebView : MonoBehaviour
{
	public string url;
	public GalnovoWebViewEdgeInsets insets;
	public bool zoomEnable;
	public bool showSpinnerWhenLoading;
	public bool transparentBackground;
	public bool shown;

	public event Action<GalnovoWebView, GalnovoWebViewMessage> OnLoadBegin;
	public event Action<GalnovoWebView, bool, string> OnLoadComplete;
	// No page sends a message, asks to close or runs a script, so these three never fire.
	public event Action<GalnovoWebView, GalnovoWebViewMessage> OnReceivedMessage { add { } remove { } }
	public event Func<GalnovoWebView, bool> OnWebViewShouldClose { add { } remove { } }
	public event Action<GalnovoWebView, string> OnEvalJavaScriptFinished { add { } remove { } }

	public void SetShowSpinnerWhenLoading(bool show) { showSpinnerWhenLoading = show; }
	public void SetTransparentBackground(bool transparent) { transparentBackground = transparent; }
	public void Show() { shown = true; }
	public void Hide() { shown = false; }

	public void Load()
	{
		if (OnLoadBegin != null) OnLoadBegin(this, new GalnovoWebViewMessage(url));
		if (OnLoadComplete != null) OnLoadComplete(this, true, null);
	}

	// No script engine: the script is not run and no result comes back.
	public void EvaluatingJavaScript(string javaScript) { }
}

public class GalnovoWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public GalnovoWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top;
		this.left = left;
		this.bottom = bottom;
		this.right = right;
	}
}

// A URL the view is asked to open: "scheme://path".
public class GalnovoWebViewMessage
{
	public string rawMessage;
	public string scheme;
	public string path;

	public GalnovoWebViewMessage(string rawMessage)
	{
		this.rawMessage = rawMessage;
		int colon = rawMessage == null ? -1 : rawMessage.IndexOf("://", StringComparison.Ordinal);
		scheme = colon < 0 ? string.Empty : rawMessage.Substring(0, colon);
		path = colon < 0 ? rawMessage : rawMessage.Substring(colon + 3);
	}
}

public static class GalnovoWebViewHelper
{
	public static bool RunningOnRetinaIOS() { return false; }
}
