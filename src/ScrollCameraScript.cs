/*
 * Clears only the depth buffer after each render of this camera, keeping its colour.
 */
using UnityEngine;

public class ScrollCameraScript : MonoBehaviour
{
	public void OnPostRender()
	{
		GL.Clear(true, false, new Color(0f, 0f, 0f, 0f));
	}
}
