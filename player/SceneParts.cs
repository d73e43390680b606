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
		// (ScrollParts_light), nine parts in a line (a card roll keeps four each side of the one shown).
		public static object Values(FieldInfo field)
		{
			if (field.DeclaringType == typeof(ScrollParts_light) && field.Name.StartsWith("partsNum")) {
				return field.Name == "partsNumW" ? 9 : 1;
			}
			return null;
		}

		// A blank prefab asked for a UIParts holds an LWFParts (a scroll list's row, say).
		public static Type Held(Type type)
		{
			return type == typeof(UIParts) ? typeof(LWFParts) : null;
		}
	}
}
