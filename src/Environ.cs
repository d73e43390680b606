/*
 * Keeps process-wide static state for the session, such as the auth token, VID, master data update
 * time and DLC version. It also reads device facts from Unity's SystemInfo and the Device helper.
 * A null Token marks authentication as not yet initialized.
 */
using System;
using UnityEngine;

public static class Environ
{
	public static string Token;

	private static string m_VID = null;
	public static string VID
	{
		get { return Environ.m_VID;  }
		set { Environ.m_VID = value; }
	}

	private static string m_MasterDataUpdatedTime;

	public static string UUID
	{
		get {
			// An empty or missing id is replaced by a new GUID and handed to UUIDManager, so later
			// reads can return the same value.
			var uuid = UUIDManager.getUUID();
			if (string.IsNullOrEmpty(uuid)) {
				uuid = System.Guid.NewGuid().ToString();
				UUIDManager.setUUID(uuid);
			}
			return uuid;
		}
	}

	public static string UDID
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	public static string UserAgent
	{
		get { return SystemInfo.deviceModel + " " + SystemInfo.operatingSystem; }
	}

	public static bool IsAuthTokenInit()
	{
		return Environ.Token != null;
	}

	public static void SetAuthTokenNoInit()
	{
		Environ.Token = null;
	}

	public static string OS
	{
		get { return SystemInfo.operatingSystem; }
	}

	public static string DeviceModel
	{
		get { return SystemInfo.deviceModel; }
	}

	public static string DevicePlatform
	{
		get { return "Android"; }
	}

	public static string DeviceVersion
	{
		get { return Seisyunhime.bundleVersion; }
	}

	public static string DeviceLanguageLocale
	{
		get
		{ 
			var language = Device.getLanguage();
			var locale = Device.getLocale();
			return language + "." + locale;
		}
	}

	public static string DeviceTimeZone
	{
		get { return Device.getTimeZone(); }
	}

	//認証
	public static string Username {
		get { return null; }
		set { }
	}
	public static string Password {
		get { return null; }
		set { }
	}

	private static string m_DLCVersion;

	public static string MasterDataUpdatedTime
	{
		get {
			// Null and empty both come back as string.Empty, so callers never see null.
			if (!string.IsNullOrEmpty(m_MasterDataUpdatedTime)) {
				return m_MasterDataUpdatedTime;
			}
			return string.Empty;
		}
		set {
			m_MasterDataUpdatedTime = value;
		}
	}
		
	public static string DLCVersion {
		get {
			// Null is returned as string.Empty.
			if (m_DLCVersion != null) {
				return m_DLCVersion;
			} else {
				return string.Empty;
			}
		}
		set {
			m_DLCVersion = value;
		}
	}
}
