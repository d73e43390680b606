// The start's `dump`: the current level, the open popups, the texts the game set on screen, the
// scroll lists with their rows, the running tweens and where a drag left its part.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Dump
	{
		static readonly HashSet<PopupParts> open = new HashSet<PopupParts>();
		// Where the last `drag` left its part as the finger came up (its moving object,
		// TweenAnimationDetector.getTranslateObject).
		static string dragged;

		public static void Dragged(string name)
		{
			GameObject part = GameObject.Find(name);
			Vector3 at = part == null ? Vector3.zero : TweenAnimationDetector.getTweenAnimationDetector(part).getTranslateObject().transform.position;
			dragged = part == null ? null : "part " + name + " at " + at.x + ", " + at.y;
		}

		// A line for each popup that opened since the last look.
		public static void ReportPopups()
		{
			HashSet<PopupParts> now = new HashSet<PopupParts>();
			foreach (PopupParts popup in UnityEngine.Object.FindObjectsOfType(typeof(PopupParts))) {
				now.Add(popup);
				if (!open.Contains(popup)) {
					EngineHost.Report("popup " + popup.gameObject.name);
				}
			}
			open.Clear();
			open.UnionWith(now);
		}

		public static void Print()
		{
			Console.WriteLine("level " + (SceneManager.instance.getCurrentSceneName() ?? Application.loadedLevelName ?? Levels.First));
			// Over active objects only, and without asking a blank prefab for a component it lacks.
			foreach (PopupParts popup in UnityEngine.Object.FindObjectsOfType(typeof(PopupParts))) {
				Console.WriteLine("popup " + popup.gameObject.name);
			}
			foreach (LWFObject lwfObject in UnityEngine.Object.FindObjectsOfType(typeof(LWFObject))) {
				LWF.IRenderFactoryEx factory = lwfObject.lwf == null ? null : lwfObject.lwf.rendererFactory as LWF.IRenderFactoryEx;
				if (factory == null) {
					continue;
				}
				foreach (KeyValuePair<string, LWF.TextData> text in factory.GetTextMap()) {
					Console.WriteLine("text " + lwfObject.gameObject.name + " " + text.Key + ": " + text.Value.m_text);
				}
			}
			// The scroll lists and their rows.
			foreach (ScrollParts list in UnityEngine.Object.FindObjectsOfType(typeof(ScrollParts))) {
				Console.WriteLine("list " + list.gameObject.name + ": " + list.children.Count + " rows" + string.Concat(list.children.Take(1).Select(row => " of " + row.GetComponent<UIParts>().GetType().Name)));
			}
			// The tweens running (an object moved, scaled or turned by iTween) and what they carry.
			foreach (iTween tween in UnityEngine.Object.FindObjectsOfType(typeof(iTween))) {
				Console.WriteLine("tween " + tween.gameObject.name + " " + string.Join(",", tween.transform.Cast<Transform>().Select(t => t.name)));
			}
			if (dragged != null) {
				Console.WriteLine(dragged);
			}
			// And the texts of text parts (rows of a text list, such as the home screen's feed).
			foreach (TextParts part in UnityEngine.Object.FindObjectsOfType(typeof(TextParts))) {
				if (part.m_textMesh != null && !string.IsNullOrEmpty(part.m_textMesh.text)) {
					Console.WriteLine("text " + part.gameObject.name + " text: " + part.m_textMesh.text);
				}
			}
		}
	}
}
