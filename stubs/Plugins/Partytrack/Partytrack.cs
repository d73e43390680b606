// Stand-in for the Partytrack analytics SDK: records nothing and sends nothing.
public static class Partytrack
{
	public static void setConfigure(string name, string value) { }
	public static void start(int appId, string appKey) { }
	public static void sendEvent(int eventId) { }
}
