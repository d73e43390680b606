/**
 * チュートリアル用スクロールパーツクラス.
 */
public class TutorialScrollParts : VScrollParts
{

	/// <summary>
	/// Reports every drag as handled without moving anything itself, whatever the points or time.
	/// </summary>
	public override bool onDrag(UnityEngine.Vector2 p1, UnityEngine.Vector2 p2, float dt)
	{
		return true;
	}

	public override void scrollEndCallback()
	{
		base.scrollEndCallback();
	}
}
