/*
 * Draws an immediate-mode GUI on every OnGUI call: a description label, then a row with a label
 * and a button that opens a web page.
 */
using UnityEngine;

public class SampleInfo : MonoBehaviour {
	private void OnGUI() {
		GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \n" +
		                "and much more with each task needing only one line of code.");
		// This horizontal group must be closed by the EndHorizontal below, or GUILayout reports
		// mismatched layout groups.
		GUILayout.BeginHorizontal();
		GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
		if(GUILayout.Button("http://itween.pixelplacement.com")){
			Application.OpenURL("http://itween.pixelplacement.com");
		}
		GUILayout.EndHorizontal();
	
		
	}
}
