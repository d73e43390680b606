// What the unwritten scene and prefab files hold where a blank can't tell by the field's type
// alone (the engine stand-in's EngineHost.SceneParts and PrefabParts): the part in a UIParts
// field, the parts of a list of LWF parts, the PopupParts at the root of a popup prefab, and
// the part on a GameObject whose part the code casts to a subclass.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Player
{
	public static class SceneParts
	{
		// Scroll areas (GameObject fields) whose ScrollParts the scene casts to its own kind.
		static readonly Dictionary<string, Type> Objects = new Dictionary<string, Type> {
			{ "RaidPrepareScene.deckScrollArea", typeof(RaidPrepareScrollParts) },
		};

		// The popup prefabs that PopupManager shows by its copy's name (show(obj.name)), so their
		// root is the PopupParts it registers.
		static readonly string[] Popups = {
			"Prefabs/PopUp_notification", "Prefabs/PopUpTips", "Prefabs/PopupPlayerCard", "Prefabs/news",
			"Prefabs/Popup.PopUpMaintenance", "Prefabs/PopupGetReward", "Prefabs/PopupHelp",
			"Prefabs/Popup.helpDetail", "Prefabs/PopupFullCard", "Prefabs/PopUpGvgDeck",
		};

		public static Type[] Prefab(string path)
		{
			return Popups.Contains(path) ? new[] { typeof(PopupParts) } : null;
		}

		public static Type[] For(FieldInfo field)
		{
			if (field.FieldType == typeof(UnityEngine.GameObject)) {
				// A scroll's row prefab holds an LWFParts (the game's plain UI part); rows with a
				// part of their own grow it when the code asks for it.
				if (field.DeclaringType == typeof(ScrollParts) && field.Name == "itemPrefab") {
					return new[] { typeof(LWFParts) };
				}
				Type part;
				return Objects.TryGetValue(field.DeclaringType.Name + "." + field.Name, out part) ? new[] { part } : null;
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

		// An LWF part a level holds on a named object (Levels.Parts) loads the movie of that name.
		public static string Text(FieldInfo field, UnityEngine.GameObject go)
		{
			if (field.DeclaringType != typeof(LWFParts) || field.Name != "file" || go.transform.parent == null) {
				return null;
			}
			for (int i = 0; i < Levels.Parts.GetLength(0); i++) {
				if (Levels.Parts[i, 0] == go.transform.parent.name && Levels.Parts[i, 1] == go.name) {
					return go.name;
				}
			}
			return null;
		}
	}
}
