// Stand-in for Prime31's Google Cloud Messaging plugin (GoogleCloudMessaging, GoogleCloudMessagingManager): no push token ever arrives.
// Registration never answers, so none of the manager's events fires.
using System;
using System.Collections.Generic;

public static class GoogleCloudMessaging
{
	public static void register(string senderId) { }
	public static void unRegister() { }
}

public static class GoogleCloudMessagingManager
{
	public static event Action<Dictionary<string, object>> notificationReceivedEvent { add { } remove { } }
	public static event Action<string> registrationSucceededEvent { add { } remove { } }
	public static event Action<string> registrationFailedEvent { add { } remove { } }
	public static event Action<string> unregistrationFailedEvent { add { } remove { } }
	public static event Action unregistrationSucceededEvent { add { } remove { } }
}
