/*
 * Fixed 622 × 382 UI part with no behaviour of its own.
 */
using UnityEngine;


public class SortParts : UIParts
{
	public SortParts ()
	{
	}
	public override float getWidth ()
	{
		return 622;
	}
	public override float getHeight ()
	{
		return 382;
	}
}
