// Where a tap lands: a blank LWF has no shapes, so every part covers the screen; the part a tap on
// a named button reaches is the first one under the finger whose receivers take that button's
// message (e_NAME), as the part holding that button would be on a drawn screen.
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
			foreach (GestureObserver.IGestureListener listener in list) {
				UIParts parts = listener as UIParts;
				// An empty scroll list shows no button of its own (its rows do).
				if (parts is ScrollParts && ((ScrollParts)parts).children.Count == 0) {
					continue;
				}
				if (parts != null && parts.contains(pos) && Receivers(parts).Any(receiver => Takes(receiver, message))) {
					return listener;
				}
			}
			return UIParts.hitSelectUIParts(pos, list);
		}

		// A list hands a touch to a row, so its rows' receivers take its touches too.
		static IEnumerable<GameObject> Receivers(UIParts parts)
		{
			ScrollParts list = parts as ScrollParts;
			return list == null ? parts.parentEventRecivers() : parts.parentEventRecivers().Concat(list.children.SelectMany(row => row.GetComponent<UIParts>().parentEventRecivers()));
		}

		// A receiver takes a button's message by a method of that name, or, a popup, by the handler
		// its owner set for that button (PopupParts.setHandler).
		static bool Takes(GameObject receiver, string message)
		{
			return receiver.GetComponentsInChildren<MonoBehaviour>(true).Any(c => c.gameObject == receiver && (c.GetType().GetMethod(message, Methods) != null
				|| c is PopupParts && ((IDictionary<string, PopupParts.PopupHandler>)typeof(PopupParts).GetField("handlerDict", Methods).GetValue(c)).ContainsKey(message.Substring(2))));
		}
	}
}
