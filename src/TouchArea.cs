/*
 * Plane part that passes single taps and long presses to one callback with itself as argument,
 * returning true either way. setEvent also activates the object, and its priority is one below the
 * base value.
 */
using System;
using UnityEngine;

public class TouchArea : PlaneParts
{
	private Action<TouchArea> onevent;
	
	public TouchArea ()
	{
	}

	public void setEvent(Action<TouchArea> callback)
	{
		this.gameObject.SetActive (true);
		this.onevent = callback;
	}

	public override bool onSingleTap(Vector2 pos)
	{
		if (this.onevent != null)
			this.onevent(this);
		return true;
	}

	public override bool onLongPress(Vector2 pos)
	{
		if (this.onevent != null)
			this.onevent(this);
		return true;
	}

	public override int getPriority()
	{
		return base.getPriority() - 1;
	}
}
