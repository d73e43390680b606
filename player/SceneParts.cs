// What the unwritten scene and prefab files hold where a blank can't tell by the field's type
// alone (the engine stand-in's EngineHost.SceneParts): the part in a UIParts field, and the parts
// of a list of LWF parts.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class SceneParts
	{
		// Components the game adds itself at run time and only checks for elsewhere: the tween
		// wrappers' data (made by TweenAnimationDetector) and the running tweens (made by iTween).
		public static readonly Type[] RunTimeOnly = { typeof(TweenObjcectData), typeof(iTween) };

		// The values the scene and prefab files set: the global menu listens for touches only
		// while it is open (GlobalMenuParts.setIsMenuOpen), not from the moment it is enabled.
		public static void Values(Component part)
		{
			if (part is GlobalMenuParts) {
				((GlobalMenuParts)part).isNotAutoSetListener = true;
			}
			// A scene file keeps its popups inactive until they are shown (SceneBase registers them).
			if (part is PopupParts) {
				part.gameObject.SetActive(false);
			}
			// A scroll list's area is set in its file; here every list spans the screen, as the
			// blank movies do.
			if (part is ScrollParts) {
				((ScrollParts)part).width = Seisyunhime.worldWidth;
				((ScrollParts)part).height = Seisyunhime.worldHeight;
			}
		}

		public static Type[] For(FieldInfo field)
		{
			// A scroll list's row prefab is an LWF part: the list reads each row as a UIParts
			// (ScrollParts.setScroll), and a row's own component grows when asked.
			if (field.Name == "itemPrefab" && typeof(ScrollParts).IsAssignableFrom(field.DeclaringType)) {
				return new[] { typeof(LWFParts) };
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
	}
}
