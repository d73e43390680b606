/*
 * On any touch event on the guild-top button, marks the button as pushed and switches to the
 * gvgTop scene. Reset does nothing.
 */
using UnityEngine;

public class GuildSideGvgMenu : MonoBehaviour, UIReceiver
{
	public GuildSideGvgMenu()
	{
	
	}
	
	void e_guildTopBT(UIEvent ev)
	{
		if ( ev.touchEventp() ) {
			Singleton<LWFManager>.instance.SetPushedButton();
			Singleton<SceneManager>.instance.changeScene("gvgTop", null, false, false, false );
		}
	}
	
	#region UIReceiver
	
	public void UIReceiverReset () {
	
	}

	
	public GameObject getDelegateUIReceiver () {
		return null;
	}
	#endregion
}
