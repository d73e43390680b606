/*
 * Slides the single quest-select panel between a shown and a hidden x, and turns its two buttons
 * into scene changes. initPage snaps the panel to the hidden position. show and hide tween only x,
 * over duration seconds, after startOffset. The handlers respond only to single taps or long
 * presses, then mark the button pushed and load the lesson or scenario quest scene.
 */
using UnityEngine;
using LWF;

public class UserHomeMenuSelectQuest : MonoBehaviour, UIReceiver {

	public LWFParts lwfParts;

	float duration = 0.4f;
	float interval = 0.05f;

	float show_x = 250f;
	float hide_x = 1400f;

    public void initPage()
    {
        Vector3 v = lwfParts.transform.localPosition;
        v.x = hide_x;
        lwfParts.transform.localPosition = v;
    }

    public void show(float startOffset = 0f)
    {
        float dy = startOffset;
        iTween.MoveTo(lwfParts.gameObject, iTween.Hash(
            "x", show_x,
            "islocal", true,
            "time", duration,
            "delay", dy));
    }

    public void hide(float startOffset = 0f)
    {
        float dy = startOffset;
        iTween.MoveTo(lwfParts.gameObject, iTween.Hash(
            "x", hide_x,
            "islocal", true,
            "time", duration,
            "delay", dy));
    }

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
	
	public void UIReceiverReset()
	{
	}

	private void e_lessonQuestBT(UIEvent e)
	{
        // Other kinds of event return here without changing scene.
        if (!e.singleTapEventp() && !e.longPressEventp())
        {
            return;
        }

		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("questSelect");
	}

	private void e_scenarioQuestBT(UIEvent e)
	{
        if (!e.singleTapEventp() && !e.longPressEventp())
        {
            return;
        }

		Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<SceneManager>.instance.changeScene("scenarioSelect");
	}

}
