// Where a tap lands: a bare plane in front of the part it would land on (the scene change's mask)
// takes it; a blank LWF has no shapes, so every part covers the screen; the part a tap on
// a named button reaches is one under the finger whose receivers take that button's
// message (e_NAME), as the part holding that button would be on a drawn screen; an open popup's
// parts come first, the newest popup's before older ones, then one none of whose receivers hands
// the message on to another's handler of its name (which would get it twice), then one that not only
// the scene takes it on (a window's, the festival AP recovery's close), then the part whose receivers
// take the message fewest times, then a list whose rows hold the button, then the screen's other parts,
// then a list whose rows don't (after them all, a part, or a list whose rows, carrying none of the
// components that the button's handler reads off the part it came from, or none at all unless the code
// made the button's movie in it: the parts that carry them are switched off, hidden or emptied; nor
// does a button whose movie the code made only in a switched-off part of the window: a tap on a
// button no player can see reaches nothing); a tap on a NAME that no part's
// receivers take lands on the part of that name; else a button no receiver takes by name is a part's own: it acts on it through its
// callback (LWFParts.singleTapCallback), so the tap lands on a part that has one, or on a list
// whose rows do. A tap that lands on a list goes to its row N (`tap NAME N`, 0 the first): that
// row's part takes the touch as the list would hand it over (ScrollParts.onDown picks the row
// under the finger; blank rows cover the screen or, in a drum list, lie off it). A list whose rows
// differ in kind counts the rows of the kind that holds the button: the row whose data its
// handler reads is set (RowData). Separate parts that hold the button alike (not lists: the same
// popup, as many takers; the boss battle's decks, the present box test's check boxes) lie in the
// level's order, and `tap NAME N` goes to the N-th of them.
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

		// The row a tap on a list goes to (`tap NAME N`).
		public static int Row;

		// The open popups, oldest first, as the taps found them: PopupManager keeps its popups by
		// name (popupDict, in the order they were made) and shows one by activating it, so the order
		// in which they came up is seen here.
		static readonly List<PopupParts> shown = new List<PopupParts>();

		// A bare plane in front of the part the tap lands on (the scene change's mask, on for each
		// change: SceneManager.createEffectMesh) takes the tap: no part behind it gets it.
		public static GestureObserver.IGestureListener Hit(Vector2 pos, List<GestureObserver.IGestureListener> list)
		{
			GestureObserver.IGestureListener hit = Land(pos, list);
			PlaneParts plane = list.OfType<PlaneParts>().FirstOrDefault(p => p.GetType() == typeof(PlaneParts) && p.contains(pos));
			return plane != null && hit is UIParts && plane.getPriority() < ((UIParts)hit).getPriority() ? plane : hit;
		}

		static GestureObserver.IGestureListener Land(Vector2 pos, List<GestureObserver.IGestureListener> list)
		{
			string message = "e_" + EngineHost.TouchTarget.Substring(EngineHost.TouchTarget.LastIndexOf('/') + 1);
			PopupParts[] open = UnityEngine.Object.FindObjectsOfType(typeof(PopupParts)).Cast<PopupParts>().ToArray();
			shown.RemoveAll(p => !open.Contains(p));
			shown.AddRange(open.Except(shown));
			// An empty scroll list shows no button of its own (its rows do), nor does a list of text rows, a text part or a touch plane. An open popup lies over
			// the screen and the newest over the others; a button's message reaches its handler once,
			// a window's parts lie over the scene's bare ones, and the part whose receivers take it
			// fewest times holds it; a list's rows lie over the
			// screen's other parts, but a list takes from its rows' receivers every button they take,
			// so it holds a button only where its rows do.
			List<GestureObserver.IGestureListener> hits = list.Where(l => l is UIParts && !(l is ScrollParts && ((ScrollParts)l).children.All(r => r.GetComponent<TextParts>() != null)) && !(l is TextParts) && !(l is TouchArea) && ((UIParts)l).contains(pos) && Takers((UIParts)l, message) > 0)
				.OrderByDescending(l => shown.IndexOf(Popup(l))).ThenBy(l => Lacks((UIParts)l, message)).ThenBy(l => Twice((UIParts)l, message)).ThenBy(l => Bare((UIParts)l, message)).ThenBy(l => Takers((UIParts)l, message)).ThenBy(l => !Rows(l) ? 1 : RowsHold((UIParts)l, message) ? 0 : 2).ToList();
			GestureObserver.IGestureListener hit = hits.FirstOrDefault();
			// A button of the parts that carry what its handler reads, none of which is under the finger (a list switched off
			// or hidden, or emptied, and its rows with it), unless the code made its movie in the part under the finger
			// (OthersPageScene's greet button, on its profile and its log's rows): on none.
			if (hit != null && Lacks((UIParts)hit, message) && !Made((UIParts)hit, message)) {
				return null;
			}
			// A button whose movie the code made in a switched-off part of the same window, not in the part under the finger
			// (nor in a list's rows, for a button no row holds: the other player's invite, off in its log view): on none.
			if (hit != null && (!Rows(hit) || !RowsHold((UIParts)hit, message)) && SwitchedOff((UIParts)hit, message)) {
				return null;
			}
			// Separate parts that hold the button alike: the N-th of them.
			if (hit != null && !Rows(hit) && Row > 0) {
				return hits.Where(l => !Rows(l) && Popup(l) == Popup(hit) && Takers((UIParts)l, message) == Takers((UIParts)hit, message)).ElementAtOrDefault(Row);
			}
			// A tap that names no button names the part itself (a touch plane, say).
			hit = hit ?? list.FirstOrDefault(l => l is UIParts && ((UIParts)l).contains(pos) && l.getGameObject().name == EngineHost.TouchTarget);
			// Of the parts that act on it, the newest popup's first, then one lying inside another (a
			// drop-down list over its popup's movie).
			hit = hit ?? list.Where(l => l is UIParts && ((UIParts)l).contains(pos) && (Acts(l.getGameObject()) || Rows(l) && RowsOf(l).Any(Acts)))
				.OrderByDescending(l => shown.IndexOf(Popup(l))).ThenByDescending(l => Depth(l.getGameObject().transform)).FirstOrDefault();
			return hit == null ? UIParts.hitSelectUIParts(pos, list) : Rows(hit) ? RowPart(hit, message.Substring(2)) : hit;
		}

		// Row N's part, of the rows of the kind that holds the button; none if the list has no row N.
		static UIParts RowPart(GestureObserver.IGestureListener list, string button)
		{
			GameObject row = RowsOf(list).Where(r => !RowData.ContainsKey(button) || Holds(r, RowData[button])).ElementAtOrDefault(Row);
			return row == null ? null : row.GetComponent<UIParts>();
		}

		// A light list hands a touch only to the rows it shows (ScrollParts_light.onDown).
		static IEnumerable<GameObject> RowsOf(GestureObserver.IGestureListener listener)
		{
			ScrollParts list = listener as ScrollParts;
			ScrollParts_light light = listener as ScrollParts_light;
			return list != null ? list.children : light != null ? light.children.Where(r => r.activeInHierarchy) : Enumerable.Empty<GameObject>();
		}

		static bool Rows(GestureObserver.IGestureListener listener)
		{
			return RowsOf(listener).Any();
		}

		// The popup a part lies in (the nearest), or null.
		static PopupParts Popup(GestureObserver.IGestureListener listener)
		{
			for (Transform t = listener.getGameObject().transform; t != null; t = t.parent) {
				PopupParts popup = t.gameObject.GetComponentsInChildren<PopupParts>(true).FirstOrDefault(p => p.gameObject == t.gameObject);
				if (popup != null) {
					return popup;
				}
			}
			return null;
		}

		// A row's button: one handler serves every row, so it reads the row that sent it
		// (UIEvent.parts: an ldfld, 0x7B, of that field's token in the handler's code); a screen's
		// button needs no part. Or the button is a kind of row's (RowData).
		static bool RowsHold(UIParts list, string message)
		{
			return RowData.ContainsKey(message.Substring(2)) || HandlersOf(list, message).Any(ReadsRow);
		}

		// A handler reads the row, or hands its event to a handler of its name (a scene's to its
		// tab's, a call or callvirt: 0x28, 0x6F; an interface's, its classes') or to a method of its
		// own class (GuildManageScene.e_removalBT's confirm) that does.
		static bool ReadsRow(MethodBase handler)
		{
			int part = typeof(UIEvent).GetField("parts").MetadataToken;
			byte[] il = handler.GetMethodBody().GetILAsByteArray();
			return Enumerable.Range(0, System.Math.Max(0, il.Length - 4)).Any(i => il[i] == 0x7B && System.BitConverter.ToInt32(il, i + 1) == part) || Passes(handler).Any(ReadsRow);
		}

		static IEnumerable<MethodBase> Passes(MethodBase handler)
		{
			byte[] il = handler.GetMethodBody().GetILAsByteArray();
			return Enumerable.Range(0, System.Math.Max(0, il.Length - 4)).Where(i => il[i] == 0x28 || il[i] == 0x6F).SelectMany(i => Handlers(handler, System.BitConverter.ToInt32(il, i + 1)));
		}

		// A part whose receivers' handler hands the button's event to another's of its name (the deck's
		// to its tab's) would reach that handler twice, so the button lies on none of its kind.
		static bool Twice(UIParts parts, string message)
		{
			return Takers(parts, message) > 1 && HandlersOf(parts, message).Any(m => Passes(m).Any(h => h.Name == message));
		}

		static IEnumerable<MethodInfo> HandlersOf(UIParts parts, string message)
		{
			return Receivers(parts).SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.gameObject == r))
				.Select(c => c.GetType().GetMethod(message, Methods)).Where(m => m != null);
		}

		// A screen's bare part (only the scene takes the button) lies under a window of its own that
		// takes it too (the festival battle's AP recovery, whose close the battle's handler also gets).
		static bool Bare(UIParts parts, string message)
		{
			return Receivers(parts).Where(r => Takes(parts, r, message)).All(r => r.GetComponentsInChildren<SceneBase>(true).Any(c => c.gameObject == r));
		}

		static IEnumerable<MethodBase> Handlers(MethodBase handler, int token)
		{
			MethodBase method;
			try {
				method = handler.Module.ResolveMethod(token);
			} catch (System.ArgumentException) {
				return Enumerable.Empty<MethodBase>();
			}
			bool passes = handler.Name.StartsWith("e_") && method.DeclaringType == handler.DeclaringType && method.GetParameters().Any(p => p.ParameterType == typeof(UIEvent));
			return method.Name != handler.Name && !passes || method == handler ? Enumerable.Empty<MethodBase>() : method.GetMethodBody() != null ? new[] { method }
				: method.DeclaringType.Assembly.GetTypes().Where(t => !t.IsAbstract && method.DeclaringType.IsAssignableFrom(t))
					.Select(t => t.GetMethod(method.Name, Methods)).Where(m => m != null && m.GetMethodBody() != null);
		}

		// A handler that reads a component off the part it came from (ev.parts.gameObject.GetComponent<T>():
		// the ldfld, then two calls) takes its button from a part (or a list's row) that carries one
		// it reads before one that carries none: GuildTopScene.e_userDetailBT reads an invite row's
		// GuildInviteList; a handler that hands its event on reads what the one it hands it to reads
		// (ScenarioQuestEventScene.e_playerRewardDetailBT, its reward tab's RankingPlayerRewardItem). One
		// that reads the popup its part lies in (ev.parts.getRootUIParts(typeof(PopupParts)): the ldfld,
		// an ldtoken, two calls) takes it from a part inside one (GuildManageScene.e_okBT).
		static bool Lacks(UIParts parts, string message)
		{
			IEnumerable<GameObject> carriers = Rows(parts) ? RowsOf(parts) : new[] { parts.gameObject };
			List<System.Type> read = HandlersOf(parts, message).SelectMany(h => PartReads(h, false)).ToList();
			List<System.Type> above = HandlersOf(parts, message).SelectMany(h => PartReads(h, true)).ToList();
			return read.Count + above.Count > 0 && !read.Any(t => carriers.Any(g => Carries(g, t)))
				&& !above.Any(t => carriers.Any(g => Carries(g, t, true)));
		}

		static bool Carries(GameObject g, System.Type t, bool above = false)
		{
			return g.GetComponentsInChildren<Component>(true).Any(c => c.gameObject == g && t.IsInstanceOfType(c)) || above && g.transform.parent != null && Carries(g.transform.parent.gameObject, t, true);
		}

		static IEnumerable<System.Type> PartReads(MethodBase handler, bool above)
		{
			int part = typeof(UIEvent).GetField("parts").MetadataToken;
			byte[] il = handler.GetMethodBody().GetILAsByteArray();
			for (int i = 0; i + 5 <= il.Length; i++) {
				foreach (System.Type passed in il[i] == 0x28 || il[i] == 0x6F ? Handlers(handler, System.BitConverter.ToInt32(il, i + 1)).SelectMany(h => PartReads(h, above)) : Enumerable.Empty<System.Type>()) {
					yield return passed;
				}
				if (above) {
					if (i + 20 <= il.Length && il[i] == 0x7B && System.BitConverter.ToInt32(il, i + 1) == part && il[i + 5] == 0xD0 && il[i + 15] == 0x6F
						&& handler.Module.ResolveMethod(System.BitConverter.ToInt32(il, i + 16)).Name == "getRootUIParts") {
						yield return handler.Module.ResolveType(System.BitConverter.ToInt32(il, i + 6));
					}
					continue;
				}
				// ev.parts.gameObject.GetComponent<T>() or ev.parts.GetComponent<T>().
				foreach (int at in new[] { i + 10, i + 5 }) {
					if (at + 5 <= il.Length && il[i] == 0x7B && System.BitConverter.ToInt32(il, i + 1) == part && (at == i + 5 || il[i + 5] == 0x6F) && (il[at] == 0x6F || il[at] == 0x28)) {
						MethodBase get = handler.Module.ResolveMethod(System.BitConverter.ToInt32(il, at + 1));
						if (get.Name == "GetComponent" && get.IsGenericMethod) {
							yield return get.GetGenericArguments()[0];
						}
					}
				}
			}
		}

		// The combine's sell button lies in its side part, which the scene switches off in teacher mode
		// (CombineTabSell.setBaseLwfMode); a closed popup's movies are another window's, and a shown
		// part that holds it too (another tab's page of the same button) holds it.
		static bool SwitchedOff(UIParts hit, string message)
		{
			IEnumerable<LWFParts> holders = hit.transform.root.GetComponentsInChildren<LWFParts>(true).Where(p => Made(p, message));
			return !holders.Any(p => p.gameObject.activeInHierarchy) && holders.Any(p => Popup(p) == Popup(hit) && Takers(p, message) > 0);
		}

		// The code made the movie holding the button in the part's LWF.
		static bool Made(UIParts parts, string message)
		{
			LWFParts lwf = parts as LWFParts;
			return lwf != null && lwf.lwfObject != null && lwf.lwfObject.lwf != null && lwf.lwfObject.lwf.Holds(message.Substring(2));
		}

		static bool Holds(GameObject row, string field)
		{
			string[] name = field.Split('.');
			Component data = row.GetComponentsInChildren<MonoBehaviour>(true).FirstOrDefault(c => c.gameObject == row && c.GetType().Name == name[0]);
			return data != null && !string.IsNullOrEmpty(data.GetType().GetField(name[1], Methods).GetValue(data) as string);
		}

		static int Depth(Transform t)
		{
			return t == null ? 0 : 1 + Depth(t.parent);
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

		// A receiver takes a button's message by a method of that name (or of its down, e_down_NAME,
		// which the touch sends first: LWFParts.onDown), or, a popup, by the handler its owner set
		// for that button (PopupParts.setHandler) or its close button (which closes it without one),
		// which only the popup's own movie (PopupParts.lwfParts) calls.
		static bool Takes(UIParts parts, GameObject receiver, string message)
		{
			return receiver.GetComponentsInChildren<MonoBehaviour>(true).Any(c => c.gameObject == receiver && (c.GetType().GetMethod(message, Methods) != null
				|| c.GetType().GetMethod("e_down_" + message.Substring(2), Methods) != null
				|| c is PopupParts && ((PopupParts)c).lwfParts == parts && (message == "e_closeBT" || ((IDictionary<string, PopupParts.PopupHandler>)typeof(PopupParts).GetField("handlerDict", Methods).GetValue(c)).ContainsKey(message.Substring(2)))));
		}
	}
}
