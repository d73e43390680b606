/*
 * Wraps an LWF part as the tutorial balloon: text comes from the ui_tutorial table and is set on
 * text_tutorial, and SetFrame plays a named frame of balloonMC.
 */
using UnityEngine;

public class TutorialBalloonScript : MonoBehaviour 
{
	LWFParts lwfParts;

	GetText tutorailText;

	void Awake()
	{
		lwfParts = lwfParts ?? gameObject.GetComponent<LWFParts>();
		tutorailText = tutorailText ?? new GetText("ui_tutorial");

	}

	/// <summary>
	/// A number both picks the text and plays the voice with that suffix; for example, 14 plays
	/// tutorial14. The string overload plays no voice.
	/// </summary>
	public void SetBalloonText(int index)
	{
		lwfParts.SetText("text_tutorial", tutorailText[index.ToString()].ToString());
		Singleton<SoundManager>.instance.playVoice("Sound/Voice/Rinko/tutorial" + index.ToString());

	}

	public void SetBalloonText(string key)
	{
		lwfParts.SetText("text_tutorial", tutorailText[key].ToString());
	}
	
	public void SetText(string text)
	{
		lwfParts.SetText("text_tutorial", text);
	}

	public void SetFrame(string frame)
	{
		lwfParts.lwfSearchMovieInstance("balloonMC").GotoAndPlay(frame);
	}
}
