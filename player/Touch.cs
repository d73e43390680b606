// Where a tap lands: a blank LWF has no shapes, so every part covers the screen; the part a tap on
// a named button reaches is the first one under the finger whose receivers take that button's
// message (e_NAME), as the part holding that button would be on a drawn screen; an open popup's
// parts come first, then a list's rows.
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
			// An open popup lies over the screen, and a list's rows over the screen's other parts.
			foreach (GestureObserver.IGestureListener listener in list.OrderBy(l => InPopup(l) ? 0 : Rows(l) ? 1 : 2)) {
				UIParts parts = listener as UIParts;
				if (parts != null && parts.contains(pos) && parts.parentEventRecivers().Any(receiver => Takes(receiver, message))) {
					return listener;
				}
			}
			return UIParts.hitSelectUIParts(pos, list);
		}

		static bool InPopup(GestureObserver.IGestureListener listener)
		{
			for (Transform t = listener.getGameObject().transform; t != null; t = t.parent) {
				if (t.gameObject.GetComponentsInChildren<PopupParts>(true).Any(p => p.gameObject == t.gameObject)) {
					return true;
				}
			}
			return false;
		}

		static bool Rows(GestureObserver.IGestureListener listener)
		{
			ScrollParts list = listener as ScrollParts;
			ScrollParts_light light = listener as ScrollParts_light;
			return list != null && list.children.Count > 0 || light != null && light.children.Count > 0;
		}

		static bool Takes(GameObject receiver, string message)
		{
			return receiver.GetComponentsInChildren<MonoBehaviour>(true).Any(c => c.gameObject == receiver && c.GetType().GetMethod(message, Methods) != null);
		}
	}
}
