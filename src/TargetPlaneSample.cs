/*
 * Test panel in a 200-pixel strip at the right screen edge. It fades and tints this object with
 * iTween, scales it with a slider, and restores the transform captured in awakeInit.
 */
using UnityEngine;

public class TargetPlaneSample : TestParts
{
	private Rect guiRect;
	private Vector3 originalLocalPosition;
	private Vector3 originalLocalScale;
	
	public override void awakeInit()
	{
		guiRect = new Rect(Screen.width - 200, 0, 200, Screen.height);
		originalLocalPosition = transform.localPosition;
		originalLocalScale = transform.localScale;
	}

	void OnGUI()
	{
		GUILayout.BeginArea(guiRect);
		GUILayout.Space(10);
		if (GUILayout.Button("FadeOut"))
		{
			iTween.FadeTo(gameObject, iTween.Hash("alpha", 0, "time", 1f));
		}
		if (GUILayout.Button("FadeIn"))
		{
			iTween.FadeTo(gameObject, iTween.Hash("alpha", 1, "time", 1f));
		}

		GUILayout.Space(10);
		if (GUILayout.Button("ToGray"))
		{
			iTween.ColorTo(gameObject, Color.gray, 0.5f);
		}
		if (GUILayout.Button("ToWhite"))
		{
			iTween.ColorTo(gameObject, Color.white, 0.5f);
		}

		GUILayout.Space(10);
		GUILayout.BeginVertical ("Box");
		GameObject scaleObject = getScaleObject();
		float before = scaleObject.transform.localScale.x;
		GUILayout.Label("Scale setting : " + before);
		// The slider ranges from 0.1 to 3 and sets x and y to the same value with z fixed at 1, so
		// any earlier non-uniform scale is overwritten on each GUI pass.
		float after = GUILayout.HorizontalSlider(before, 0.1f, 3);
		scaleObject.transform.localScale = new Vector3(after, after , 1);
		GUILayout.EndVertical();

		GUILayout.Space (10);
		if (GUILayout.Button("Reset transform"))
		{
			// Running tweens are stopped first so they do not move the object again after the
			// reset.
			getTweenAnimationDetector().stopAnimations();
			getScaleObject().transform.localScale = originalLocalScale;
			getTranslateObject().transform.localPosition = originalLocalPosition;
		}
		GUILayout.EndArea();
	}
}
