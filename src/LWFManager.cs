/*
 * Keeps one shared list of the LWFParts under a scene root and sends text, texture, bar and button
 * calls to each of them. A call can be limited to the parts whose loaded LWF has a given name.
 * makePartsArray has to run first: the setText, setTextFit, setTextFitLineCount, setTexture and
 * bar methods return at once while the list is null, and the lookups (MC, SetEnableButtonMC,
 * CheckButton, GetLWFParts, isAllLoadingEnd) read it with no such check. It also holds pushed and
 * cancelled button flags and loads the default click and cancel sound clips in init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LWFManager : Singleton<LWFManager>
{
	/// <summary>
	/// Default click and cancel sounds, filled by init; each stays null if its resource is missing
	/// or is not an AudioClip.
	/// </summary>
	public AudioClip defaultButtonClickSE;
	public AudioClip defaultButtonCancelSE;

	/// <summary>
	/// Records that a button was pushed; the flag stays set until ResetButton clears both flags,
	/// and callers read it through GetPushedButton.
	/// </summary>
	public void SetPushedButton()
	{
		is_pushed_button = true;
	}

	public void SetCanceledButton ()
	{
		is_canceled_button = true;
	}

	public void ResetButton ()
	{
		is_pushed_button = false;
		is_canceled_button = false;
	}

	public bool GetPushedButton ()
	{
		return is_pushed_button;
	}

	public bool GetCanceledButton ()
	{
		return is_canceled_button;
	}

	/// <summary>
	/// These are public, so they can also be written directly without the setter methods.
	/// </summary>
	public bool is_pushed_button = false;
	public bool is_canceled_button = false;

	/// <summary>
	/// Runs LWFObjectEx.StaticInit, then loads the two button sound clips from Resources.
	/// </summary>
	public override void init() {
		LWFObjectEx.StaticInit();

		var seObj1 = UnityEngine.Resources.Load("Sound/SE/buttom");
		defaultButtonClickSE = seObj1 as AudioClip;
		var seObj2 = UnityEngine.Resources.Load("Sound/SE/cancel");
		defaultButtonCancelSE = seObj2 as AudioClip;
	}
	
	/// <summary>
	/// The parts that every broadcast and lookup below works on; null until makePartsArray runs.
	/// </summary>
	private List<LWFParts> lwfPartsArray;

	/// <summary>
	/// Replaces the list with every LWFParts on scenebase and its descendants, including inactive
	/// ones because of the true argument; parts created later are not in it until this is called
	/// again.
	/// </summary>
	public void makePartsArray(GameObject scenebase) {
		var array = scenebase.GetComponentsInChildren<LWFParts>(true);
		lwfPartsArray = new List<LWFParts>(array);
	}

	/// <summary>
	/// Does nothing when the list was never built or does not hold parts.
	/// </summary>
	public void removePartsArray(LWFParts parts)
	{
		if (lwfPartsArray != null && lwfPartsArray.Contains(parts))
		{
			lwfPartsArray.Remove(parts);
		}
	}

	public void setText(string name, string format, params object[] obj)
	{
		// The text is formatted first, so a bad format string or a missing argument throws
		// FormatException before any part is touched; for example, format "{0}/{1}" with 3 and 5
		// sends "3/5" to every part.
		string str = string.Format(format, obj);
		setText(name, str);
	}

	public void setText(LWF.Movie movie, string name, string format, params object[] obj)
	{
		string str = string.Format(format, obj);
		setText(movie, name, str);
	}

	public void setText(string lwfname, LWF.Movie movie, string name, string format, params object[] obj)
	{
		string str = string.Format(format, obj);
		setText(lwfname, movie, name, str);
	}

	/// <summary>
	/// Sends the text to every part in the list; whether a part has an element called name is left
	/// to LWFParts.SetText.
	/// </summary>
	public void setText(string name, string text)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			parts.SetText(name, text);
		}
	}

	public void setText(LWF.Movie movie, string name, string text)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			parts.SetText(movie, name, text);
		}
	}

	public void setText(string lwfname, LWF.Movie movie, string name, string text)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			// A null or empty lwfname matches every part. Otherwise parts whose LWF name differs
			// are skipped, and a part with no loaded LWF is skipped as well.
			if (!string.IsNullOrEmpty(lwfname))
			{
				if (parts.lwfObject.lwf == null || parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parts.SetText(movie, name, text);
		}
	}

	public void setTextFit(string name, string format, params object[] obj)
	{
		string str = string.Format(format, obj);
		setTextFit(name, str);
	}

	public void setTextFit(LWF.Movie movie, string name, string format, params object[] obj)
	{
		string str = string.Format(format, obj);
		setTextFit(movie, name, str);
	}

	public void setTextFit(string lwfname, LWF.Movie movie, string name, string format, params object[] obj)
	{
		string str = string.Format(format, obj);
		setTextFit(lwfname, movie, name, str);
	}

	public void setTextFit(string name, string text)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			parts.SetTextFit(name, text);
		}
	}
	
	public void setTextFit(LWF.Movie movie, string name, string text)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			parts.SetTextFit(movie, name, text);
		}
	}
	
	public void setTextFit(string lwfname, LWF.Movie movie, string name, string text)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			if (!string.IsNullOrEmpty(lwfname))
			{
				if (parts.lwfObject.lwf == null || parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parts.SetTextFit(movie, name, text);
		}
	}
	
	public void setTextFitLineCount(string name, int line_count, string format, params object[] obj)
	{
		string str = string.Format(format, obj);
		setTextFitLineCount(name, line_count, str);
	}
	
	public void setTextFitLineCount(LWF.Movie movie, string name, int line_count, string format, params object[] obj)
	{
		string str = string.Format(format, obj);
		setTextFitLineCount(movie, name, line_count, str);
	}
	
	public void setTextFitLineCount(string lwfname, LWF.Movie movie, string name, int line_count, string format, params object[] obj)
	{
		string str = string.Format(format, obj);
		setTextFitLineCount(lwfname, movie, name, line_count, str);
	}
	
	/// <summary>
	/// line_count is passed unchanged to each part's SetTextFitLineCount.
	/// </summary>
	public void setTextFitLineCount(string name, int line_count, string text)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			parts.SetTextFitLineCount(name, line_count, text);
		}
	}
	
	public void setTextFitLineCount(LWF.Movie movie, string name, int line_count, string text)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			parts.SetTextFitLineCount(movie, name, line_count, text);
		}
	}
	
	public void setTextFitLineCount(string lwfname, LWF.Movie movie, string name, int line_count, string text)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			if (!string.IsNullOrEmpty(lwfname))
			{
				if (parts.lwfObject.lwf == null || parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parts.SetTextFitLineCount(movie, name, line_count, text);
		}
	}

	/// <summary>
	/// With lwfname and movie both null, every part gets the replacement; a non-empty lwfname
	/// limits it to parts whose loaded LWF has that name.
	/// </summary>
	public void setTexture(string targetFilePath, string replaceFilePath, string lwfname = null, LWF.Movie movie = null)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			if (!string.IsNullOrEmpty(lwfname))
			{
				if (parts.lwfObject.lwf == null || parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parts.SetTexture(targetFilePath, replaceFilePath, movie);
		}
	}

	public void setTexture(string targetFilePath, Texture texture, string lwfname = null, LWF.Movie movie = null)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			if (!string.IsNullOrEmpty(lwfname))
			{
				if (parts.lwfObject.lwf == null || parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parts.SetTexture(targetFilePath, texture, movie);
		}
	}


	public void setBar(string name, long val, long max, string lwfName = null)
	{
		// The unchecked cast wraps values past int.MaxValue: 3000000000 becomes -1294967296.
		setBar(name, (int)val, (int)max, lwfName);
	}
	public void setBar(string name, int val, int max, string lwfname = null)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			// Unlike setText, a part with no loaded LWF is not skipped here; only a loaded LWF
			// with another name is filtered out. MC, SetEnableButtonMC and CheckButton filter the
			// same way.
			if (!string.IsNullOrEmpty(lwfname) && parts.lwfObject.lwf != null)
			{
				if (parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parts.SetBar(name, val, max);
		}
	}
	
	/// <summary>
	/// Filters the same way as setBar; time is passed to each part's SetBarWithAnime.
	/// </summary>
	public void SetBarWithAnime (string name, int val, int max, float time, string lwfname = null)
	{
		if(lwfPartsArray == null) return;
		for(int i = 0; i < lwfPartsArray.Count; i++) {
			var parts = lwfPartsArray[i];
			if (!string.IsNullOrEmpty(lwfname) && parts.lwfObject.lwf != null)
			{
				if (parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parts.SetBarWithAnime(name, val, max, time);
		}
	}

	#region LWFParts function translation.
	/// <summary>
	/// Asks each matching part, in list order, for an instance named movieClip and returns the
	/// first one found, or null when no part has it.
	/// </summary>
	public LWF.Movie MC(string movieClip, string lwfname = null)
	{
		LWF.Movie parent = null;

		foreach(LWFParts parts in lwfPartsArray)
		{
			if (!string.IsNullOrEmpty(lwfname) && parts.lwfObject.lwf != null)
			{
				if (parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parent = parts.lwfSearchMovieInstance(movieClip);

			if(parent != null)
				break;
		}

		return parent;
	}

	/// <summary>
	/// Applies to every matching part, not only the first part that owns the button.
	/// </summary>
	public void SetEnableButtonMC(string name, bool enable, string label, string lwfname = null)
	{
		foreach(LWFParts parts in lwfPartsArray)
		{
			if (!string.IsNullOrEmpty(lwfname) && parts.lwfObject.lwf != null)
			{
				if (parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parts.SetEnableButtonMC(name, enable, label);
		}
	}

	public void SetEnableButtonMC(string name, bool enable, int frame, string lwfname = null)
	{
		foreach(LWFParts parts in lwfPartsArray)
		{
			if (!string.IsNullOrEmpty(lwfname) && parts.lwfObject.lwf != null)
			{
				if (parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}
			parts.SetEnableButtonMC(name, enable, frame);
		}
	}

	/// <summary>
	/// Hit-tests pos against the parts in list order and returns the first button found, so an
	/// earlier part wins where two overlap; parts inactive in the hierarchy are skipped, which
	/// matters because the list holds inactive parts too.
	/// </summary>
	public LWF.Button CheckButton(Vector2 pos, string lwfname = null)
	{
		LWF.Button button = null;

		foreach(LWFParts parts in lwfPartsArray)
		{
			if (!string.IsNullOrEmpty(lwfname) && parts.lwfObject.lwf != null)
			{
				if (parts.lwfObject.lwf.name != lwfname)
				{
					continue;
				}
			}

			if (!parts.gameObject.activeInHierarchy)
				continue;

			button = parts.checkButton(pos);

			if(button != null)
				break;
		}

		return button;
	}

	/// <summary>
	/// A null or empty lwfname always returns null; otherwise this returns the first part in list
	/// order whose loaded LWF has that name, or null.
	/// </summary>
	public LWFParts GetLWFParts(string lwfname)
	{
		foreach (LWFParts parts in lwfPartsArray)
		{
			if (!string.IsNullOrEmpty(lwfname))
			{
				if ( (parts.lwfObject.lwf != null) && (parts.lwfObject.lwf.name == lwfname) )
				{
					return parts;
				}
			}
		}
		return null;
	}
	#endregion

	// テクスチャのロードが終了しているかのチェック
	public bool isAllLoadingEnd()
	{
		// True only when every part reports its textures loaded; an empty list gives true.
		foreach(LWFParts parts in lwfPartsArray)
		{
			if (parts.lwfObject.IsTextureLoadComplete() == false)
			{
				return false;
			}
		}

		return true;
	}
}
