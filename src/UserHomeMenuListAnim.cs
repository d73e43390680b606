/*
 * Slides a list of LWFParts between showX and hideX, both set on the component, as a cascade.
 * initPos jumps every item to hideX. show and hide tween each item over duration seconds, starting
 * at startOffset and adding interval for each item that follows.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserHomeMenuListAnim : MonoBehaviour {

	public float showX;
	public float hideX;

	float duration = 0.4f;
	float interval = 0.05f;

	public void initPos (List<LWFParts> items) {
		foreach (LWFParts item in items) {
			Vector3 v = item.gameObject.transform.localPosition;
			v.x = hideX;
			item.gameObject.transform.localPosition = v;
		}
	}

	public void show (List<LWFParts> items, float startOffset = 0f)
	{
		// With an offset of 0, the delays run 0, 0.05, 0.10 and so on, so five items finish at 0.2
		// + 0.4 = 0.6 seconds.
		float dy = startOffset;
		foreach (LWFParts item in items) 
		{
			iTween.MoveTo (item.gameObject, iTween.Hash (
				"x", showX,
				"islocal", true,
				"time", duration,
				"delay", dy));
			dy += interval;
		}
	}
	
	public void hide (List<LWFParts> items, float startOffset = 0f)
	{
		float dy = startOffset;
		foreach (LWFParts item in items) 
		{
			iTween.MoveTo (item.gameObject, iTween.Hash (
				"x", hideX,
				"islocal", true,
				"time", duration,
				"delay", dy));
			dy += interval;
		}
	}
}
