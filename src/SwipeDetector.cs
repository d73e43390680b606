/*
 * Turns a fling, given as start and end points plus velocity, into a left, right, up or down
 * swipe, hands it to whichever listener is set, and returns that listener's answer or false.
 */
using UnityEngine;

public class SwipeDetector : MonoBehaviour
{

	public interface ISwipeLeftRightListener{
		bool onSwipeLeft();

		bool onSwipeRight();
	}
	public interface ISwipeUpDownListener{
		bool onSwipeUp();

		bool onSwipeDown();
	}

	public ISwipeLeftRightListener leftRightListener;
	public ISwipeUpDownListener upDownListener;
	public float swipeThresholdVelocity = 1.0f;
	public float swipeMinDistance = 10.0f;

	/// <summary>
	/// The horizontal check runs only when |vx| exceeds |vy|, and if it does not fire, the vertical
	/// check still runs. Example with the defaults: p1.x 100, p2.x 80, vx -5 and vy 1 give 20 &gt;
	/// 10, so onSwipeLeft is called.
	/// </summary>
	public bool onFling(Vector2 p1, Vector2 p2, float vx, float vy)
	{
		if (leftRightListener != null &&
		    Mathf.Abs (vx) > Mathf.Abs (vy)) {
			float x1 = p1.x;
			float x2 = p2.x;
			if (Mathf.Abs (vx) > swipeThresholdVelocity) {
				// swipe left
				if (x1 - x2 > swipeMinDistance) {
					return leftRightListener.onSwipeLeft ();
				}
				// swipe right
				else if (x2 - x1 > swipeMinDistance) {
					return leftRightListener.onSwipeRight ();
				}
			}
		}

		if (upDownListener != null) {
			float y1 = p1.y;
			float y2 = p2.y;
			if (Mathf.Abs (vy) > swipeThresholdVelocity) {
				// swipe down
				if (y1 - y2 > swipeMinDistance) {
					return upDownListener.onSwipeDown ();
				} 
				// swipe up
				else if (y2 - y1 > swipeMinDistance) {
					return upDownListener.onSwipeUp ();
				}
			}
		}

		return false;
	}
}
