/*
 * A coroutine waits half a second, then destroys its own object; the test checks when it resumes
 * and when the destruction lands.
 */
using System.Collections;
using UnityEngine;
using Xunit;

// The engine stand-in's frame: WaitForSeconds counts fixed 1/30 s frames, Destroy acts at the frame's end.
[Collection("Engine")]
public class EngineFrameTests
{
	class Waiter : MonoBehaviour
	{
		public int resumedAt = -1;
		public bool aliveAfterDestroyCall, destroyed;
		IEnumerator Start()
		{
			yield return new WaitForSeconds(0.5f);
			resumedAt = EngineHost.frameCount;
			Destroy(gameObject);
			// This is still true, because the object is only removed at the frame's end.
			aliveAfterDestroyCall = gameObject;
		}
		void OnDestroy() { destroyed = true; }
	}

	[Fact]
	public void WaitForSecondsThenDestroyAtFrameEnd()
	{
		EngineHost.Reset();
		Waiter w = new GameObject("waiter").AddComponent<Waiter>();
		// 0.5 s at 1/30 s a frame is 15 frames, so after 15 frames the coroutine still waits and
		// resumes in the next one, where frameCount reads 16.
		EngineHost.Frames(15);
		Assert.Equal(-1, w.resumedAt);
		EngineHost.Frame();
		Assert.Equal(16, w.resumedAt);
		Assert.True(w.aliveAfterDestroyCall);
		Assert.True(w.destroyed);
		Assert.True(w.gameObject == null);
	}
}
