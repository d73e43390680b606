/*
 * Fixed 560 × 68 row part whose SetItem writes a label into a TextMesh on the same object, adding
 * one when missing. Its UIReceiver members do nothing, and getDelegateUIReceiver returns null.
 */
using UnityEngine;

public class SortRowParts : UIParts, UIReceiver
{
	public SortRowParts ()
	{
	}

	public void UIReceiverReset ()
	{
	}
	
	public override float getWidth ()
	{
		return 560;
	}
	public override float getHeight ()
	{
		return 68;
	}

	public GameObject getDelegateUIReceiver ()
	{
		return null;
	}

	public void SetItem (string label)
	{
		TextMesh textMesh = this.gameObject.GetComponent<TextMesh> ();
		if (textMesh == null)
			textMesh = this.gameObject.AddComponent<TextMesh> ();
		textMesh.text = label;
	}
}
