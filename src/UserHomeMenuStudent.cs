/*
 * Sets up the student page's list of LWFParts and routes its buttons to scenes, with sliding
 * handled by the UserHomeMenuListAnim on the same object. initPage stops each part's studentMC on
 * its 1-based position, without the ForceExec call the connect and guild pages make, and then
 * moves all parts to the hidden x.
 */
using UnityEngine;
using System.Collections.Generic;
using LWF;
using JSON;
using HTTP;

public class UserHomeMenuStudent : MonoBehaviour, UIReceiver {
	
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
			Movie mc = m.MC ("studentMC");
			if(mc != null) {
				mc.GotoAndStop(i);
			}
			i++;
		}
		this.GetComponent<UserHomeMenuListAnim> ().initPos (partsList);
	}
	
	/// <summary>
	/// Only single taps or long presses get through; each button handler passes its scene name in
	/// here.
	/// </summary>
	private void changeScene(UIEvent e, string name)
	{
		if (!e.singleTapEventp () && !e.longPressEventp ())
			return;

		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene(name);
	}

	private void e_studentDeckBT(UIEvent e)
	{
		changeScene(e,"deck");
	}

	private void e_studentCombineBT(UIEvent e)
	{
		changeScene(e,"combine");
	}

	private void e_studentCardListBT(UIEvent e)
	{
		changeScene(e,"cardList");
	}

	private void e_studentBlogBT(UIEvent e)
	{
		changeScene(e,"blog");
	}
	
	private void e_studentAlbumBT(UIEvent e)
	{
		changeScene(e,"album");
	}

	public void show (float startOffset = 0f) 
	{
		this.GetComponent<UserHomeMenuListAnim> ().show (partsList, startOffset);
	}
	
	public void hide (float startOffset = 0f) 
	{
		this.GetComponent<UserHomeMenuListAnim> ().hide (partsList, startOffset);
	}
}
