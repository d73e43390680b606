/*
 * Writes the localized MESSAGE template into the notify text, with the given name substituted for
 * its name placeholder.
 */
using System.Collections;
using UnityEngine;

public class TutorialPopupConfirm : MonoBehaviour
{
	private LWFParts lwfParts;

	private GetText textDict;

	private void Awake()
	{
		lwfParts = lwfParts ?? ((Component)this).gameObject.GetComponent<LWFParts>();
		textDict = textDict ?? new GetText("ui_tutorial_confirm_popup");
	}

	public void SetCharactorName(string name)
	{
		lwfParts.SetText("text_notify", textDict["MESSAGE"].Trans(new Hashtable
		{
			{ "name", name }
		}));
	}
}
