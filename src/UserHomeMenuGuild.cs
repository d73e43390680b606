/*
 * Sets up and animates the guild page, whose list of LWFParts is positioned and slid by the
 * UserHomeMenuListAnim on the same object. initPage stops each part's guildMC on its 1-based
 * position, executes its LWF, and then moves all parts to the hidden x. Both button handlers pick
 * their scene from the user's is_guild_join flag, sending non-members to the free guild scene. The
 * badge methods toggle the guild alert on the first part.
 */
using UnityEngine;
using System.Collections.Generic;
using LWF;
using JSON;
using HTTP;

public class UserHomeMenuGuild : MonoBehaviour, UIReceiver {

	public List<LWFParts> partsList;
	
	public void UIReceiverReset () {
	}
	
	public GameObject getDelegateUIReceiver () {
		return null;
	}
	
	public void Awake() {
	}

	public void initPage () {
		int i = 1;
		foreach (LWFParts m in partsList) {
			Movie mc = m.MC ("guildMC");
			if(mc != null) {
				mc.GotoAndStop(i);
			}
			m.lwfObject.lwf.ForceExec ();
			i++;
		}

		this.GetComponent<UserHomeMenuListAnim> ().initPos (partsList);
	}

	private void e_guildCampusBT(UIEvent e)
	{
		MUser user = MUser.Get();
		string sceneName = user.Data["is_guild_join"].ToBoolean() ? "guildTop" : "freeGuild";

		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene(sceneName);
	}

	private void e_guildFestivalBT(UIEvent e)
	{
		MUser user = MUser.Get();
		// Members go to the festival top, while non-members are sent to the same free guild scene
		// as the campus button.
		string sceneName = user.Data["is_guild_join"].ToBoolean() ? "gvgTop" : "freeGuild";

		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene(sceneName);
	}

	public void show (float startOffset = 0f) 
	{
		this.GetComponent<UserHomeMenuListAnim> ().show (partsList, startOffset);
	}
	
	public void hide (float startOffset = 0f) 
	{
		this.GetComponent<UserHomeMenuListAnim> ().hide (partsList, startOffset);
	}

	public void showBadge () {
		Movie badgeMC = this.partsList [0].lwfSearchMovieInstance ("alert_guildMC");
		if (badgeMC != null) {
			badgeMC.SetVisible (true);
		}
	}
	public void hideBadge () {
		Movie badgeMC = this.partsList [0].lwfSearchMovieInstance ("alert_guildMC");
		if (badgeMC != null) {
			badgeMC.SetVisible (false);
		}
	}
}
