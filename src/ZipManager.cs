using UnityEngine;
using System;

/// <summary>
/// Unpacks downloaded zip packages. Each uncompless call starts one ZipProxy on this singleton's
/// coroutines, so the callbacks run on the frame loop like the rest of the game.
/// </summary>
public class ZipManager : Singleton<ZipManager>
{
	public ZipProxy uncompless(string zipPath, string outputDir, Action<object> succeededCallback, Action<Exception> failedCallback)
	{
		ZipProxy proxy = new ZipProxy(zipPath, outputDir, succeededCallback, failedCallback);
		StartCoroutine(proxy.Uncompless());
		return proxy;
	}
}
