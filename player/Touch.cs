// Where a tap lands: a blank LWF has no shapes, so every part covers the screen; the part a tap on
// a named button reaches is one under the finger whose receivers take that button's
// message (e_NAME), as the part holding that button would be on a drawn screen; an open popup's
// parts come first, then the part whose receivers take the message fewest times, then a list's rows;
// a tap on a NAME that no part's receivers take lands on the part of that name; else a button no
// receiver takes by name is a row's own: the row acts on it through its callback
// (LWFParts.singleTapCallback), so the tap lands on a list whose rows have one. A list whose rows
// differ in kind hands a button to the first row of the kind that holds it: the row whose data its
// handler reads is set (RowData).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class Touch
	{
		const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// A row button → the row's field that its handler reads (a category row and a topic row of
		// the help list share one list; HelpMain.e_upperLineBT, e_lowerLineBT).
		static readonly Dictionary<string, string> RowData = new Dictionary<string, string> {
			{ "upperLineBT", "HelpRow.targetCategoryKey" },
			{ "lowerLineBT", "HelpRow.targetKey" },
			{ "lowerLine2BT", "HelpRow.targetKey" },
		};

		public static GestureObserver.IGestureListener Hit(Vector2 pos, List<GestureObserver.IGestureListener> list)
		{
			string message = "e_" + EngineHost.TouchTarget.Substring(EngineHost.TouchTarget.LastIndexOf('/') + 1);
			// An empty scroll list shows no button of its own (its rows do), nor does a text part or a touch plane. An open popup lies over
			// the screen; a button's message reaches its handler once, so the part whose receivers
			// take it fewest times holds it; a list's rows lie over the screen's other parts.
			GestureObserver.IGestureListener hit = list.Where(l => l is UIParts && !(l is ScrollParts && ((ScrollParts)l).children.Count == 0) && !(l is TextParts) && !(l is TouchArea) && ((UIParts)l).contains(pos) && Takers((UIParts)l, message) > 0)
				.OrderBy(l => InPopup(l) ? 0 : 1).ThenBy(l => Takers((UIParts)l, message)).ThenBy(l => Rows(l) ? 0 : 1).FirstOrDefault();
			// A tap that names no button names the part itself (a touch plane, say).
			hit = hit ?? list.FirstOrDefault(l => l is UIParts && ((UIParts)l).contains(pos) && l.getGameObject().name == EngineHost.TouchTarget);
			hit = hit ?? list.FirstOrDefault(l => l is ScrollParts && ((UIParts)l).contains(pos) && ((ScrollParts)l).children.Any(Acts));
			GameObject row = hit is ScrollParts && RowData.ContainsKey(EngineHost.TouchTarget) ? ((ScrollParts)hit).children.FirstOrDefault(r => Holds(r, RowData[EngineHost.TouchTarget])) : null;
			hit = row != null ? row.GetComponent<UIParts>() : hit;
			return hit ?? UIParts.hitSelectUIParts(pos, list);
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

		static bool Holds(GameObject row, string field)
		{
			string[] name = field.Split('.');
			Component data = row.GetComponentsInChildren<MonoBehaviour>(true).FirstOrDefault(c => c.gameObject == row && c.GetType().Name == name[0]);
			return data != null && !string.IsNullOrEmpty(data.GetType().GetField(name[1], Methods).GetValue(data) as string);
		}

		static bool Acts(GameObject row)
		{
			return row.GetComponentsInChildren<LWFParts>(true).Any(p => p.gameObject == row && p.singleTapCallback != null);
		}

		static int Takers(UIParts parts, string message)
		{
			return Receivers(parts).Count(receiver => Takes(parts, receiver, message));
		}

		// A list hands a touch to a row, so its rows' receivers take its touches too.
		static IEnumerable<GameObject> Receivers(UIParts parts)
		{
			ScrollParts list = parts as ScrollParts;
			return list == null ? parts.parentEventRecivers() : parts.parentEventRecivers().Concat(list.children.SelectMany(row => row.GetComponent<UIParts>().parentEventRecivers())).Distinct();
		}

		// A receiver takes a button's message by a method of that name, or, a popup, by the handler
		// its owner set for that button (PopupParts.setHandler), which only the popup's own movie
		// (PopupParts.lwfParts) calls.
		static bool Takes(UIParts parts, GameObject receiver, string message)
		{
			return receiver.GetComponentsInChildren<MonoBehaviour>(true).Any(c => c.gameObject == receiver && (c.GetType().GetMethod(message, Methods) != null
				|| c is PopupParts && ((PopupParts)c).lwfParts == parts && ((IDictionary<string, PopupParts.PopupHandler>)typeof(PopupParts).GetField("handlerDict", Methods).GetValue(c)).ContainsKey(message.Substring(2))));
		}
	}
}
