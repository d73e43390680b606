/*
 * Copies text to the Android clipboard through JNI. Init must run first: it fetches the current
 * activity and, on the UI thread, the clipboard service that setPasteboard later uses.
 * setPasteboard returns at once on other platforms; on Android it uses the older setText call
 * below major version 3 and the ClipData API otherwise.
 */
using UnityEngine;

public class Pasteboard {
	private static AndroidJavaClass unityPlayer;
	private static AndroidJavaClass customActivity;
	private static AndroidJavaObject currentActivity;
	private static AndroidJavaObject oClipboardManager;
	
	public static void Init() {
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("runOnUiThread",new AndroidJavaRunnable(()=>{
			oClipboardManager = currentActivity.Call<AndroidJavaObject>("getSystemService","clipboard");
		}));
	}
	
	public static int GetVersion() {
		string systemVersion = iPhoneSettings.systemVersion;
		// 7.3.1 -> 7 に変換
		int androidVersion = int.Parse(systemVersion.Split('.')[0]);
		return androidVersion;
	}
	
	public static void setPasteboard(string stringText) {
		if (Application.platform != RuntimePlatform.Android)
			return;
		 
		int android_version = GetVersion();
		
		if( android_version < 3 ) {
			oClipboardManager.Call("setText",stringText);
			
			currentActivity.Dispose();
			unityPlayer.Dispose();
		} else {
			Debug.Log(currentActivity);
			
			AndroidJavaObject clipdata = new AndroidJavaObject("android.content.ClipData$Item",stringText);
			AndroidJavaObject cliptype = new AndroidJavaObject("android.content.ClipDescription","text_data",new string[]{"text/plain"});
			AndroidJavaObject clip = new AndroidJavaObject("android.content.ClipData",cliptype,clipdata);
			
			oClipboardManager.Call("setPrimaryClip",clip);
			
			// The activity and player class wrappers are disposed after each copy, so Init has to
			// run again before the next call.
			currentActivity.Dispose();
			unityPlayer.Dispose();
		}
	}
}
