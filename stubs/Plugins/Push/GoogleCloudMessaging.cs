// Stand-in for Prime31's Google Cloud Messaging plugin (GoogleCloudMessaging, GoogleCloudMessagingManager):
// registration never answers, so no push token ever arrives.
using System;
using System.Collections.Generic;

public static class GoogleCloudMessaging
{
	public static void register(string senderId) { }
	public static void unRegister() { }
}

public static class GoogleCloudMessagingManager
{
	public static event Action<Dictionary<string, object>> notificationReceivedEvent;
	public static event Action<string> registrationSucceededEvent;
	public static event Action<string> registrationFailedEvent;
	public static event Action<string> unregistrationFailedEvent;
	public static event Action unregistrationSucceededEvent;
}
