// Stand-in for the FiveRocks (5Rocks) analytics SDK: records nothing and fires no event.
// No namespace FiveRocks is declared, so that `FiveRocks.X` under `using FiveRocksUnity;` names this class.
using System;

namespace FiveRocksUnity
{
	public static class FiveRocks
	{
		public static event Action<string> OnPlacementContentNone { add { } remove { } }
		public static event Action<string> OnPlacementContentReady { add { } remove { } }
		public static event Action<string> OnPlacementContentShow { add { } remove { } }
		public static event Action<string> OnPlacementContentClose { add { } remove { } }
		public static event Action<string, FiveRocksActionRequest> OnPlacementContentClick { add { } remove { } }
		public static event Action<string, FiveRocksActionRequest> OnPlacementContentDismiss { add { } remove { } }

		public static void SetAppDataVersion(string version) { }
		public static void SetUserId(string userId) { }
		public static void SetUserCohortVariable(int index, string value) { }
		public static void SetGcmSender(string senderId) { }
	}

	public interface FiveRocksActionRequestHandler { }

	public class FiveRocksActionRequest
	{
		public void DispatchTo(FiveRocksActionRequestHandler handler) { }
	}
}
