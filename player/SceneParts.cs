// What the unwritten scene and prefab files hold where a blank can't tell by the field's type
// alone (the engine stand-in's EngineHost.SceneParts, SceneValues, BlankPart): the part in a UIParts
// field, the parts of a list of LWF parts, and the sizes of scroll lists.
using System;
using System.Linq;
using System.Reflection;

namespace Player
{
	public static class SceneParts
	{
		public static Type[] For(FieldInfo field)
		{
			// The deck screen's deck and tactics rolls are lists of their own kind.
			if (field.DeclaringType == typeof(DeckTabClass) && (field.Name == "_deckScrollArea" || field.Name == "_tacticsScrollArea")) {
				return new[] { typeof(DeckSelectScrollParts) };
			}
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.IsGenericType ? field.FieldType.GetGenericArguments()[0] : field.FieldType;
			// A UIParts field holds an LWFParts, the game's plain UI part: the global menu reads its
			// parts as LWFParts (GetComponent<LWFParts>()) and the others only through UIParts. The
			// scroll lists' `selected` is the row touched at run time, not set in a scene file.
			if (type == typeof(UIParts)) {
				return field.Name == "selected" ? null : new[] { typeof(LWFParts) };
			}
			// A list of LWF parts holds one part for each button its owner handles (its e_...BT
			// methods): entry i shows frame i of its movie (UserHomeMenuConnect.initPage).
			if (type == typeof(LWFParts)) {
				int buttons = field.DeclaringType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Count(m => m.Name.StartsWith("e_") && m.Name.EndsWith("BT"));
				return Enumerable.Repeat(typeof(LWFParts), buttons).ToArray();
			}
			return null;
		}

		// The values the scene files set on fields that hold no parts: a scroll list's pool of rows
		// (ScrollParts_light), nine parts in a line (a card roll keeps four each side of the one
		// shown), a scroll list's size, and the combine screen's pages.
		public static object Values(FieldInfo field)
		{
			if (field.DeclaringType == typeof(ScrollParts_light) && field.Name.StartsWith("partsNum")) {
				return field.Name == "partsNumW" ? 9 : 1;
			}
			if (field.DeclaringType == typeof(CombineScene) && field.Name == "pages") {
				return Levels.CombinePages.Select(UnityEngine.GameObject.Find).ToList();
			}
			// A scroll list's area covers the screen, as a blank LWF's stage does.
			if (field.DeclaringType == typeof(ScrollParts)) {
				return field.Name == "width" ? (float)UnityEngine.Screen.width : field.Name == "height" ? (object)(float)UnityEngine.Screen.height : null;
			}
			return null;
		}

		// What a prefab's root holds unasked: a popup's prefab (Prefabs/Popup..., PopUp...) is a
		// popup (PopupParts), which registers itself with the popup manager under its name.
		public static Type[] Prefab(string path)
		{
			return path.StartsWith("Prefabs/Popup", StringComparison.OrdinalIgnoreCase) ? new[] { typeof(PopupParts) } : null;
		}

		// What a blank prefab holds for the component type asked of it: the type itself; for a
		// UIParts an LWFParts (a scroll list's row, say), for a ScrollParts the plain vertical list,
		// for a light one the card grid;
		// never a tween's wrapper mark (TweenObjcectData), which only tweens add at run time.
		public static Type Held(Type type)
		{
			if (type == typeof(UIParts)) {
				return typeof(LWFParts);
			}
			if (type == typeof(ScrollParts)) {
				return typeof(VScrollParts);
			}
			if (type == typeof(ScrollParts_light)) {
				return typeof(VArrangeScrollParts_light);
			}
			return type == typeof(TweenObjcectData) ? null : type;
		}
	}
}
