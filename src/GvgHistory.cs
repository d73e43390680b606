/*
 * Caches the LWFParts on this object in Awake when none was assigned in the inspector.
 */
using UnityEngine;
using JSON;

public class GvgHistory : MonoBehaviour {
	public LWFParts		_lwfParts;
	public GameObject	_scrollArea;

	void Awake()
	{
		if ( this._lwfParts == null )
		{
			this._lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}

	public void setItem(JsonParse item)
	{

	}
}
