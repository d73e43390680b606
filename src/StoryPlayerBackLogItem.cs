/*
 * Fills one backlog row from a StoryPlayerBackLogData record: target and comment go into the two
 * text fields, and soundPlayMC is shown only when is_voice is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryPlayerBackLogItem : MonoBehaviour
{
	private LWFParts	lwfParts;

	public	StoryPlayerBackLogData	data;

	private void Awake()
	{
		if( lwfParts == null ) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	/// <summary>
	/// Needs lwfParts from Awake, so call it only after the object has awoken; the record stays in
	/// data.
	/// </summary>
	public void setItem( StoryPlayerBackLogData item )
	{
		data = item;
		lwfParts.SetText( "text_backlog_name", data.target );
		lwfParts.SetText( "text_backlog_serif", data.comment );
		if( data.is_voice ) {
			lwfParts.lwfSearchMovieInstance( "soundPlayMC" ).SetVisible( true );
		} else {
			lwfParts.lwfSearchMovieInstance( "soundPlayMC" ).SetVisible( false );
		}
	}
}

public class	StoryPlayerBackLogData
{
	public	bool		is_voice = false;
	public	List<string>	voices = null;
	public	string	target = string.Empty;
	public	string	comment = string.Empty;
	public	string	dir = string.Empty;
}
