// Where a tap lands: a blank LWF has no shapes, so every part covers the screen; the part a tap on
// a named button reaches is the first one under the finger whose receivers take that button's
// message (e_NAME), as the part holding that button would be on a drawn screen; a tap on a NAME
// that no part's receivers take lands on the part of that name.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class Touch
	{
		const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static GestureObserver.IGestureListener Hit(Vector2 pos, List<GestureObserver.IGestureListener> list)
		{
			string message = "e_" + EngineHost.TouchTarget;
			// A tap that names no button names the part itself (a touch plane, say).
			return Under(pos, list, parts => parts.parentEventRecivers().Any(receiver => Takes(receiver, message)))
				?? Under(pos, list, parts => parts.gameObject.name == EngineHost.TouchTarget)
				?? UIParts.hitSelectUIParts(pos, list);
		}

		static GestureObserver.IGestureListener Under(Vector2 pos, List<GestureObserver.IGestureListener> list, System.Func<UIParts, bool> reached)
		{
			foreach (GestureObserver.IGestureListener listener in list) {
				UIParts parts = listener as UIParts;
				if (parts != null && parts.contains(pos) && reached(parts)) {
					return listener;
				}
			}
			return null;
		}

		static bool Takes(GameObject receiver, string message)
		{
			return receiver.GetComponentsInChildren<MonoBehaviour>(true).Any(c => c.gameObject == receiver && c.GetType().GetMethod(message, Methods) != null);
		}
	}
}
