/*
 * Sends count GET requests at once and then polls them every second until all report done.
 * Exceptions are logged on every poll, and at the end each request's response text or error is
 * logged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KeepAlive : MonoBehaviour
{
	string url = "http://gamma.local:1337/";
	public int count = 30;

	IEnumerator Start()
	{
		var requests = new List<HTTP.Request>();

		while (count > 0)
		{
			--count;

			var r = new HTTP.Request("GET", url);
			r.Send();
			requests.Add(r);
		}

		while (true)
		{
			bool done = true;
			foreach (var r in requests)
			{
				done &= r.isDone;
				if (r.exception != null) Debug.Log(r.exception.ToString());
			}

			// The wait comes before the done check, so even when every request finished on the
			// first pass there is one more second of delay.
			yield return new WaitForSeconds(1f);
			if (done) break;
		}
		
		foreach (var r in requests)
		{
			if (r.exception != null)
				Debug.Log(r.exception.ToString());
			else
				Debug.Log(r.response.Text);
		}

		Debug.Log("Finished.");
	}
}
