/*
 * On Awake, finds the nearest ancestor carrying RenderData and asks RenderManager to create
 * front-layer render data for this object under it, then moves this object onto the layer that
 * render data reports.
 */
using UnityEngine;

public class Live2DFrontLayer : MonoBehaviour
{
	void Awake()
	{
		initRender();
	}

	public void initRender()
	{
		RenderData ourRd = null;
		for( Transform tf = transform.parent ; tf != null ; tf = tf.parent ) {
			ourRd = tf.gameObject.GetComponent<RenderData>();
			if( ourRd != null ) break;
		}
		
		Singleton<RenderManager>.instance.createLive2DFrontRenderData( gameObject, (rd) =>{
			Live2DFrontRenderData lf = rd as Live2DFrontRenderData;
			UIParts.setLayer (gameObject, lf.layer);
			return true;
			
		}, ourRd );
	}
}
