namespace HTTP
{
	/// <summary>
	/// Values of the X-Application-Status header that RequestManager.GetAppStatusCode returns.
	/// </summary>
	public static class AppStatusCode
	{
		// 1, 2, 5, 8 and 9 have their own handling in RequestMessage.Response; this one takes the
		// normal path there and only changes what TutorialEndScene shows.
		public const int StoreAndroid = 3;
	}
}
