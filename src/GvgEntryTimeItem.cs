/*
 * Scroll row for one entry-time label: caches its LWFParts in Awake and writes the given string
 * into text_entryTime.
 */
using UnityEngine;

public class GvgEntryTimeItem : MonoBehaviour {
	private LWFParts					_lwfParts;

	void Awake()
	{
		//LWFParts取得
		if ( this._lwfParts == null )
		{
			this._lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}

	public void SetItem(string timeStr)
	{
		_lwfParts.SetText("text_entryTime", timeStr);
	}
}
