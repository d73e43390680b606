/*
 * Finds the PopupParts objects in the scene at Start and keeps the first one. While Space is held,
 * its scale object tweens to full size over half a second.
 */
using UnityEngine;

public class PopupTest : MonoBehaviour
{
	private PopupParts popup;
	private bool isPopup;

	void Start()
	{
		PopupParts[] activePopups = GameObject.FindObjectsOfType(typeof(PopupParts)) as PopupParts[];
		foreach (PopupParts popup in activePopups)
		{
			isPopup = true;
		}
		if (activePopups.Length > 0)
		{
			popup = activePopups[0];
		}
	}

	void Update()
	{
		if (popup == null)
			return;

		if (Input.GetKey(KeyCode.Space))
		{
			GameObject scaleObj = popup.getScaleObject();
			if (isPopup)
			{
				iTween.ScaleTo(scaleObj, iTween.Hash("x", 1, "y", 1, "time", 0.5));
			}
			else
			{
				iTween.ScaleTo(scaleObj, iTween.Hash("x", 0, "y", 0, "time", 0.5));
			}
		}
	}
}
