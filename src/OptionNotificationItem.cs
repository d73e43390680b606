/*
 * Drives one notification row: it shows the row's title and keeps the checked flag in step with a
 * checkbox movie. A row starts checked when it is filled.
 */
using System.Collections.Generic;
using UnityEngine;
using JSON;

//通知一行分
public class OptionNotificationItem : MonoBehaviour
{
	public LWFParts lwfParts;
	public bool isChecked { get; private set; }

	public void setItem(KeyValuePair<string, JsonParse> item)
	{
		lwfParts.SetTextFit("text_notice", item.Value["title"].ToString());
		setCheckBox(true);
	}

	public void switchCheckBox()
	{
		setCheckBox(!isChecked);
	}

	public void setCheckBox(bool check)
	{
		isChecked = check;
		var movie = lwfParts.lwfSearchMovieInstance("checkBoxMC");
		if(isChecked)
		{
			movie.GotoAndStop("selected");
		}
		else
		{
			movie.GotoAndStop(1);
		}
		lwfParts.ForceExec();
	}
}
