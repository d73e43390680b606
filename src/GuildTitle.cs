/*
 * Writes the guild name into the title's text slot. Awake must run first to resolve the parts
 * component, and reset does nothing.
 */
using UnityEngine;

public class GuildTitle : MonoBehaviour, UIReceiver
{
	private LWFParts lwfParts;
	
	public GuildTitle()
	{
	
	}
	
	// Use this for initialization
	public void Awake () {
		if ( lwfParts == null ) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}
	
	public void SetGuildName(string name)
	{
		lwfParts.SetText("text_guildName", name);
	}
	

	#region UIReceiver
	
	public void UIReceiverReset(){

	}
	
	public GameObject getDelegateUIReceiver() {
		return null;
	}
	
	#endregion
}
