/*
 * Caches this row's LWFParts in Awake when none was assigned in the inspector.
 */
using UnityEngine;
using JSON;

public class GvgHistoryItem : MonoBehaviour {
	private LWFParts _lwfParts;

	void Awake()
	{
		if ( this._lwfParts == null )
		{
			this._lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}

	public void SetItem(JsonParse item)
	{

	}
}
