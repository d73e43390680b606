using System.Collections.Generic;
using UnityEngine;
using Xunit;

// SwipeDetector's fling rules: the faster axis wins, and a swipe needs both the speed and the distance.
[Collection("Engine")]
public class SwipeDetectorTests
{
	class Listener : SwipeDetector.ISwipeLeftRightListener, SwipeDetector.ISwipeUpDownListener
	{
		public readonly List<string> calls = new List<string>();
		public bool onSwipeLeft() { calls.Add("left"); return true; }
		public bool onSwipeRight() { calls.Add("right"); return true; }
		public bool onSwipeUp() { calls.Add("up"); return true; }
		public bool onSwipeDown() { calls.Add("down"); return true; }
	}

	[Fact]
	public void FlingPicksDirectionPastSpeedAndDistance()
	{
		EngineHost.Reset();
		SwipeDetector swipe = new GameObject("swipe").AddComponent<SwipeDetector>();
		Listener l = new Listener();
		swipe.leftRightListener = l;
		swipe.upDownListener = l;

		Assert.True(swipe.onFling(new Vector2(100, 0), new Vector2(50, 0), -5f, 1f));
		Assert.True(swipe.onFling(new Vector2(0, 0), new Vector2(0, 50), 1f, 5f));
		// Horizontal too short: the vertical check still runs and takes the diagonal.
		Assert.True(swipe.onFling(new Vector2(0, 50), new Vector2(5, 0), 5f, -4f));
		Assert.False(swipe.onFling(new Vector2(0, 0), new Vector2(50, 0), 0.5f, 0f));
		Assert.False(swipe.onFling(new Vector2(0, 0), new Vector2(8, 0), 5f, 0f));
		Assert.Equal(new[] { "left", "up", "down" }, l.calls);
	}
}
