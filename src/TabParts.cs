/*
 * Shows one named page out of pages: setTab activates the page whose name matches, deactivates the
 * rest and remembers the match as the current tab. When the tab object has an LWFParts, found once
 * in awakeInit, the movie named after each page plus "MC" is marked selected or not to match.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabParts : UIParts
{
	public GameObject tab;
	private LWFParts lwfParts;
	private GameObject currentObject = null;

	#region UIPartsベース
	public override float getWidth ()
	{
		return 0;
	}
	
	public override float getHeight ()
	{
		return 0;
	}
	#endregion
	
	#region Componentベース
	/// <summary>
	/// Awakeイベント。
	/// 初期化。
	/// </summary>
	public override void awakeInit()
	{
		base.awakeInit();
		if (tab != null)
			lwfParts = tab.GetComponent<LWFParts>();
	}
	#endregion
	
	public List<GameObject> pages = new List<GameObject>();
	
	public void setTab(string name)
	{
		foreach (GameObject o in this.pages)
		{
			bool isTab = o.name == name;
			o.SetActive(isTab);
			// If no page matches, every page is hidden while currentObject keeps its earlier
			// value.
			if (isTab) currentObject = o;
			if (lwfParts != null)
			{
				LWF.Movie m =lwfParts.lwfSearchMovieInstance(o.name + "MC");
				if (m != null)
					lwfParts.setMovieSelected(m , isTab, "");
			}
		}
	}

	public GameObject getTabByName(string name)
	{
		foreach (GameObject o in this.pages)
		{
			if (o.name == name)
				return o;
		}
		return null;
	}

	public GameObject getCurrentTab()
	{
		return currentObject;
	}
}
