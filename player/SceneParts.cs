// What the unwritten scene and prefab files hold where a blank can't tell by the field's type
// alone (the engine stand-in's EngineHost.SceneParts, BlankPart, SceneValue): the part in a UIParts
// field, the parts of a list of LWF parts, and the sizes of scroll lists.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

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

		// A scroll list's pool of rows, which its scene file sizes: a card roll keeps nine cards in a
		// row (four each side of the one shown), a grid five columns of five rows.
		public static object Value(Component part, FieldInfo field)
		{
			if (field.DeclaringType != typeof(ScrollParts_light) || !field.Name.StartsWith("partsNum")) {
				return null;
			}
			bool roll = part is DramRollScrollHorizontalParts_light;
			return field.Name == "partsNumW" ? (roll ? 9 : 5) : (roll ? 1 : 5);
		}

		// A blank prefab asked for a UIParts holds an LWFParts (a scroll list's row, say).
		public static Type Held(Type type)
		{
			return type == typeof(UIParts) ? typeof(LWFParts) : null;
		}
	}
}
