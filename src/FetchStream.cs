/*
 * Sends one GET request when the object starts, then polls it every frame until it either reports
 * an exception, which is logged, or finishes, and logs completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FetchStream : MonoBehaviour
{
	string url = "http://nodes.differentmethods.com:1337/";

	IEnumerator Start()
	{
		var r = new HTTP.Request("GET", url);
		r.Send();
		
		while (true)
		{
			// The exception check comes before isDone, so a failed request logs its error before
			// the loop ends.
			if (r.exception != null)
			{
				Debug.Log(r.exception.ToString());
				break;
			} else if (r.isDone) {
				break;
			}
			
			yield return new WaitForEndOfFrame();
		}

		Debug.Log("Stream has finished");
	}
}
