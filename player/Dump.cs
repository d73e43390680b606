// The start's `dump`: the current level, the open popups and the texts the game set on screen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Dump
	{
		public static void Print()
		{
			Console.WriteLine("level " + Application.loadedLevelName);
			List<GameObject> shown = EngineHost.AllObjects.Where(o => o && o.activeInHierarchy).ToList();
			foreach (GameObject o in shown) {
				if (o.GetComponent<PopupParts>() != null) {
					Console.WriteLine("popup " + o.name);
				}
			}
			foreach (GameObject o in shown) {
				LWFObject lwfObject = o.GetComponent<LWFObject>();
				LWF.IRenderFactoryEx factory = lwfObject == null || lwfObject.lwf == null ? null : lwfObject.lwf.rendererFactory as LWF.IRenderFactoryEx;
				if (factory == null) {
					continue;
				}
				foreach (KeyValuePair<string, LWF.TextData> text in factory.GetTextMap()) {
					Console.WriteLine("text " + o.name + " " + text.Key + ": " + text.Value.m_text);
				}
			}
		}
	}
}
