/*
 * Base for quest list items: Awake caches the LWFParts on the same GameObject and sends its single
 * taps to singleTapCallback, which subclasses override.
 */
using UnityEngine;

public class QuestListBase : MonoBehaviour
{

	protected LWFParts lwfParts;

	public JSON.JsonParse questData;

	public void Awake()
	{
		if (lwfParts == null) {
			lwfParts = this.gameObject.GetComponent<LWFParts>();
		}

		lwfParts.singleTapCallback = singleTapCallback;
	}

	public virtual void singleTapCallback(Vector2 pos, LWF.Button button){}
}
