/*
 * On Awake, registers the popup for upper render data; the callback moves the popup and every
 * descendant onto that data's layer.
 */
using UnityEngine;

public class TutorialPopup : MonoBehaviour
{
	private void Awake()
	{
		initRender();
	}

	private void initRender()
	{
		Singleton<RenderManager>.instance.createUpperRenderData(base.gameObject, delegate(RenderData rd)
		{
			UpperRenderData upperRenderData = rd as UpperRenderData;
			setLayer(base.gameObject, upperRenderData.layer);
			return true;
		}, null);
	}

	public static void setLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform item in go.transform)
		{
			setLayer(((Component)item).gameObject, layer);
		}
	}
}
