// Where the touch lands: blank movies have no shapes, so every part on screen covers the touch;
// the start's touch lands on a part that shows the button it names (one whose receivers handle
// that button's event), as a real touch at that button's place would.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class HitTest
	{
		// The game's own hit selection (first part in priority order that covers the touch), over
		// the parts that show the named button; over all parts if none does.
		public static GestureObserver.IGestureListener Select(Vector2 pos, List<GestureObserver.IGestureListener> list)
		{
			string target = EngineHost.TouchTarget;
			List<GestureObserver.IGestureListener> showing = string.IsNullOrEmpty(target) ? new List<GestureObserver.IGestureListener>()
				: list.Where(l => l is UIParts && l.getGameObject().activeInHierarchy && Handles((UIParts)l, "e_" + target)).ToList();
			return UIParts.hitSelectUIParts(pos, showing.Count > 0 ? showing : list);
		}

		static bool Handles(UIParts parts, string method)
		{
			foreach (GameObject receiver in parts.parentEventRecivers()) {
				for (System.Type t = receiver.GetComponent(typeof(UIReceiver)).GetType(); t != null; t = t.BaseType) {
					if (t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
