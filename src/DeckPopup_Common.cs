/*
 * Sets the popup title text, doing nothing when the object has no LWFParts.
 */
using UnityEngine;

public class DeckPopup_Common : MonoBehaviour
{
	public void SetTitleText(string title)
	{
		LWFParts lwfParts = base.gameObject.GetComponent<LWFParts>();
		if (lwfParts != null)
		{
			lwfParts.SetText("text_popUpTitle", title);
		}
	}
}
