/*
 * Reports this plane's touch size to UIParts by overriding getWidth and getHeight with the public
 * width and height fields.
 */
using UnityEngine;

/// <summary>
/// 描画を持たない板のタッチ領域。中心からwidth x heightの範囲のタッチを受けるので、
/// 後ろにあるUIPartsにはタッチが届かない。
/// </summary>
public class PlaneParts : UIParts
{
	public float width;
	public float height;

	public override float getWidth()
	{
		return this.width;
	}

	public override float getHeight()
	{
		return this.height;
	}
}
