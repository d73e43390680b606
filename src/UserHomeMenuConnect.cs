/*
 * Sets up and animates the connect page, a list of LWFParts buttons whose sliding is handled by
 * the UserHomeMenuListAnim on the same object. initPage stops each part's connectMC on its 1-based
 * list position and calls ForceExec on each LWF. It then shows or hides the fourth part's clip
 * according to the app status code and moves all parts to the hidden x. The button handlers mark a
 * button pushed and load their scene. The badge methods toggle the friend alert on the first part.
 */
using UnityEngine;
using System.Collections.Generic;
using LWF;
using JSON;
using HTTP;

public class UserHomeMenuConnect : MonoBehaviour, UIReceiver {

	public List<LWFParts> partsList;

	public void UIReceiverReset () {
	}
	
	public GameObject getDelegateUIReceiver () {
		return null;
	}
	
	public void Awake() {
	}

	public void initPage () {
		// Frames start at 1, so the first part shows frame 1, the second shows frame 2, and so on.
		int i = 1;
		foreach (LWFParts m in partsList) {
			Movie mc = m.MC ("connectMC");
			if(mc != null) {
				mc.GotoAndStop(i);
			}
			m.lwfObject.lwf.ForceExec ();
			i++;
		}

		// Status code 2 hides the fourth part's clip and any other code shows it. partsList needs
		// at least four entries, and that part must contain connectMC.
		if(Singleton<HTTP.RequestManager>.instance.GetAppStatusCode() == 2)
		{
			partsList [3].lwfSearchMovieInstance ("connectMC").SetVisible (false);
		}
		else
		{
			partsList [3].lwfSearchMovieInstance ("connectMC").SetVisible (true);
		}

		// Runs the fourth LWF again, because the loop's ForceExec ran before its visibility
		// changed.
		partsList [3].lwfObject.lwf.ForceExec ();

		// Moves every part to the list animator's hidden x; this runs after the frames are set.
		this.GetComponent<UserHomeMenuListAnim> ().initPos (partsList);
	}
	
	private void changeScene(UIEvent e, string name)
	{
		if (!e.singleTapEventp () && !e.longPressEventp ())
			return;

		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene(name);
	}

	private void e_connectFriendBT(UIEvent e) 
	{
		// Every handler here marks the button pushed before changing scene.
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("friend");
	}
	
	private void e_connectGreetingBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("blessList");
		
	}
	
	private void e_connectInvitationBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("referral");
		
	}
	
	private void e_connectPvPBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("pvpTop");
	}
	
	private void e_connectRankingBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("ranking");
	}

	public void show (float startOffset = 0f) 
	{
		// The parts slide in one after another, staggered by the list animator.
		this.GetComponent<UserHomeMenuListAnim> ().show (partsList, startOffset);
	}

	public void hide (float startOffset = 0f) 
	{
		this.GetComponent<UserHomeMenuListAnim> ().hide (partsList, startOffset);
	}

	public void showBadge () {
		// The friend badge is on the first part; a missing clip is ignored.
		Movie badgeMC = this.partsList [0].lwfSearchMovieInstance ("alert_friendMC");
		if (badgeMC != null) {
			badgeMC.SetVisible (true);
		}
	}
	public void hideBadge () {
		Movie badgeMC = this.partsList [0].lwfSearchMovieInstance ("alert_friendMC");
		if (badgeMC != null) {
			badgeMC.SetVisible (false);
		}
	}
}
