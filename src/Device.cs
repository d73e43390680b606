/*
 * Wraps Android device queries and actions behind static methods of the Device singleton, calling
 * Java through AndroidJavaClass and AndroidJavaObject. Language, locale and time zone are read
 * from Java once and cached on the instance. Display brightness is dimmed with the original value
 * saved first, so it can be restored later. The remaining methods open a store page, scan
 * installed packages for a name, and launch a VIEW intent, and most of them fetch the current
 * activity afresh and dispose each Java reference through using blocks.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class Device :Singleton<Device>
{

		#region Lobi
		[DllImport("__Internal")]
		private static extern bool _checkLobiApp ();
		#endregion

		/// <summary>
		/// A value of NaN means the original brightness has not been saved yet, so it is saved only
		/// once, before the first dimming.
		/// </summary>
		private float SystemSettingBrightness = float.NaN;
		/// <summary>
		/// Filled by the static initializer on first use of Device; AndroidStartActivity uses this
		/// cached activity, while the other methods call _getCurrentActivity each time.
		/// </summary>
		private static AndroidJavaClass cUnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		private static AndroidJavaObject oCurrentActivity = cUnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		/// <summary>
		/// language, locale and timezone stay null until first read, and null is what triggers the
		/// Java lookup.
		/// </summary>
		private string language {
				get;
				set;
		}

		private string locale {
				get;
				set;
		}
	
		private string timezone {
				get;
				set;
		}


		private static AndroidJavaObject _getCurrentActivity ()
		{//androidActivity
				AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject androidActivity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity");
				return androidActivity;
		}

		private static void _setLocale ()
		{
				using (AndroidJavaObject android = _getCurrentActivity()) {
						using (AndroidJavaObject resources = android.Call<AndroidJavaObject> ("getResources")) {
								using (AndroidJavaObject configuration = resources.Call<AndroidJavaObject>("getConfiguration")) {
										// Both fields come from the same Java Locale, so one call
										// fills language and locale together; they stay cached, so
										// later device changes are not seen.
										using (AndroidJavaObject localeJava = configuration.Get<AndroidJavaObject>("locale")) {
												Device.instance.language = localeJava.Call<string> ("getLanguage");
												Device.instance.locale = localeJava.Call<string> ("toString");//en_US
										}
								}
						}
				}
		}

		public static string getLanguage ()
		{
				if (Device.instance.language == null) {
						_setLocale ();
				}
				
				return Device.instance.language;
		}

		public static string getLocale ()
		{
				if (Device.instance.locale == null) {
						_setLocale ();
				}
				
				return Device.instance.locale;
		}

		public static string getTimeZone ()
		{
				if (Device.instance.timezone == null) {
						// Cached like the locale fields, so a later change of the device time zone
						// is not seen.
						using (AndroidJavaClass timeZone = new AndroidJavaClass ("java.util.TimeZone")) {
								string timezone = "";
								using (AndroidJavaObject defaultTimeZone = timeZone.CallStatic<AndroidJavaObject> ("getDefault")) {
										timezone = defaultTimeZone.Call<string> ("getID");//Asia/Tokyo
										Device.instance.timezone = timezone;
								}
						}
				}
				
				return Device.instance.timezone;
		}

		private static float _getDisplayBrightness ()
		{
				using (AndroidJavaObject android = _getCurrentActivity()) {
						using (AndroidJavaObject window = android.Call<AndroidJavaObject> ("getWindow")) {
								using (AndroidJavaObject attribute = window.Call<AndroidJavaObject> ("getAttributes")) {
										// This is the window's own override; Android uses a
										// negative value for no override, and restoring that value
										// hands brightness back to the system setting.
										return attribute.Get<float>("screenBrightness");
								}
						}
				}
		}

		private static void _setDisplayBrightness (float brightness)
		{
				using (AndroidJavaObject android = _getCurrentActivity()) {
						using (AndroidJavaObject window = android.Call<AndroidJavaObject> ("getWindow")) {
								using (AndroidJavaObject attribute = window.Call<AndroidJavaObject> ("getAttributes")) {
										attribute.Set<float> ("screenBrightness", brightness);
										// Changing the field alone has no effect until the
										// attributes are set back on the window.
										window.Call ("setAttributes", attribute);
								}
						}
				}
		}

		public static void DownDisplayBrightness ()
		{
				// The brightness is saved only on the first dim, so repeated calls keep the real
				// original rather than 0.3.
				if (float.IsNaN (Device.instance.SystemSettingBrightness)) {
						Device.instance.SystemSettingBrightness = _getDisplayBrightness ();
				}
				
				_setDisplayBrightness (0.3f);
		}

		public static void ResetDisplayBrightness ()
		{
				// Does nothing if no dim has happened; the saved value is kept, so a later dim
				// still restores to the first original.
				if (!float.IsNaN (Device.instance.SystemSettingBrightness)) {
						_setDisplayBrightness (Device.instance.SystemSettingBrightness);
				}
		}

		public static void OpenStore (string AppId = null)
		{
				if (AppId == null) {
						// With no id given, Seisyunhime.BundleIdentifier is used.
						AppId = Seisyunhime.BundleIdentifier;
				}
				
				Application.OpenURL (string.Format ("market://details?id={0}", AppId));
		}

		public static void OpenReviewPage (string AppID = null)
		{
				OpenStore (AppID);
		}

		public static bool CheckInstalledPackage (string packageName)
		{
				//インストール済みアプリの情報を取得する
				bool existStatus = false;
				//スレッドAPI
				AndroidJNI.AttachCurrentThread ();
				// The calling thread is attached to the JVM and given a local reference frame,
				// which the finally block pops so references made inside are freed even on
				// failure.
				AndroidJNI.PushLocalFrame (0);
				
				try {
						//Javaサイドからアプリ（現在のアクティビティ）情報を取得
						using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
								using (AndroidJavaObject androidActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
										using (AndroidJavaObject joPackageManger = androidActivity.Call<AndroidJavaObject> ("getPackageManager")) {
												using (AndroidJavaObject joApplicationInfoList = joPackageManger.Call<AndroidJavaObject> ("getInstalledApplications", 0)) {
														int count = joApplicationInfoList.Call<int> ("size");
														//リスト数分ループ
														for (int i = 0; i < count; i++) {
																//アプリのパッケージ名を取得する
																string pachageNameStr = GetPackageName (joApplicationInfoList, i);
																if (!string.IsNullOrEmpty (pachageNameStr)) {
																		// Exact ordinal, case-sensitive match; empty names
																		// from failed lookups are skipped.
																		if (packageName.Equals (pachageNameStr)) {
																				existStatus = true;
																				break;
																		}
																}
														}
												}
										}
								}
						}
				} catch (System.Exception ex) {
						// Any failure is logged and the package is reported as not installed.
						UnityEngine.Debug.Log (ex.Message);
				} finally {
						AndroidJNI.PopLocalFrame (System.IntPtr.Zero);
				}
				
				return existStatus;
		}

		private static string GetPackageName (AndroidJavaObject joApplicationInfoList, int index)
		{
				string str = string.Empty;
				AndroidJNI.AttachCurrentThread ();
				// Each item gets its own local frame, so per-element references are released at
				// once instead of piling up across the loop; any failure gives an empty string.
				AndroidJNI.PushLocalFrame (0);
				
				try {
						using (AndroidJavaObject androidJavaobje = joApplicationInfoList.Call<AndroidJavaObject>("get",index)) {
								str = androidJavaobje.Get<string> ("packageName");
						}
				} catch (System.Exception) {
						return string.Empty;
				} finally {
						AndroidJNI.PopLocalFrame (System.IntPtr.Zero);
				}
				
				return str;
		}

		private static AndroidJavaObject androidIntent ()
		{
				AndroidJavaObject intent = new AndroidJavaObject ("android.content.Intent");        
				return intent;
		}

		public static void AndroidStartActivity ()
		{
				using (
						AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri")) {
						using (
						//Createing an Intent object, and setting it's action
						AndroidJavaObject intentObject = androidIntent()) {
								//Parsing the URIstring
								uriClass.CallStatic<AndroidJavaObject> ("parse", "lobi://public_groups_tree?category=143764");
								// Builds a VIEW intent for a fixed custom-scheme URI and starts it
								// from the cached activity.
								using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", "lobi://public_groups_tree?category=143764")) {
										//Setting the intent's data
										intentObject.Call<AndroidJavaObject> ("setAction", "android.intent.action.VIEW");
										intentObject.Call<AndroidJavaObject> ("setData", uriObject);
										//Using the launchIntent with the currentActivity to start the activity
										oCurrentActivity.Call ("startActivity", intentObject);
								}
								intentObject.Dispose ();
						}
				}
		}
}
