/*
 * Side menu for guild scenes, with buttons for top, info, structure, management and guild battle.
 * Each tap handler marks the press, highlights the chosen button through its Set method and then
 * changes scene; the public Set methods can also highlight on their own. Awake resolves the parts
 * component, and Start then hides the guild-battle button.
 */
using UnityEngine;

public class GuildSideMenu : MonoBehaviour, UIReceiver {
	
	private LWFParts lwfParts;
	
	public GuildSideMenu () {
	
	}
	
	public void Awake() {
		// The field is private and not assigned anywhere else in this class, so this lookup is
		// what sets it.
		if ( lwfParts == null ) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}
	
	// Use this for initialization
	private void Start () {
		// Hidden at start, although every Set method still restarts or animates it.
		lwfParts.MC("sideGvgMC").SetVisible(false);
	}
	
	//サイドメニュー
	void e_sideTopBT(UIEvent ev) {
		// Single taps and long presses trigger navigation. The guild-battle handler uses
		// touchEventp instead.
		if ( ev.singleTapEventp() || ev.longPressEventp() ) {
			Singleton<LWFManager>.instance.SetPushedButton();
		    SetSideTop();
			Singleton<SceneManager>.instance.changeScene("guildTop",null,false, false, false);
		}
	}
	
	public void SetSideTop()
	{
		// The chosen button plays from its animStart label, and the other four restart from frame
		// 1.
		lwfParts.MC("sideTopMC").GotoAndPlay("animStart");
	    lwfParts.MC("sideInfoMC").GotoAndPlay(1);
		lwfParts.MC("sideStructureMC").GotoAndPlay(1);
		lwfParts.MC("sideManageMC").GotoAndPlay(1);
		
		lwfParts.MC("sideGvgMC").GotoAndPlay(1);
	}
	
	void e_sideInfoBT(UIEvent ev) {
		if ( ev.singleTapEventp() || ev.longPressEventp() ) {
			Singleton<LWFManager>.instance.SetPushedButton();
		    SetSideInfo();
			Singleton<SceneManager>.instance.changeScene("guildInfo",null,false, false, false);
		}
	}
	
	public void SetSideInfo()
	{
		lwfParts.MC("sideInfoMC").GotoAndPlay("animStart");
		lwfParts.MC("sideTopMC").GotoAndPlay(1);
		lwfParts.MC("sideStructureMC").GotoAndPlay(1);
		lwfParts.MC("sideManageMC").GotoAndPlay(1);
		lwfParts.MC("sideGvgMC").GotoAndPlay(1);
	}
	
	void e_sideStructureBT(UIEvent ev) {
		if ( ev.singleTapEventp() || ev.longPressEventp() ) {
			Singleton<LWFManager>.instance.SetPushedButton();
		    SetSideStructure();
			Singleton<SceneManager>.instance.changeScene("guildStructure",null,false, false, false);
		}
	}
	
	public void SetSideStructure()
	{
		lwfParts.MC("sideStructureMC").GotoAndPlay("animStart");
		lwfParts.MC("sideInfoMC").GotoAndPlay(1);
		lwfParts.MC("sideTopMC").GotoAndPlay(1);
		lwfParts.MC("sideManageMC").GotoAndPlay(1);
		lwfParts.MC("sideGvgMC").GotoAndPlay(1);
	}
	

	
	void e_sideManageBT(UIEvent ev) {
		if ( ev.singleTapEventp() || ev.longPressEventp() ) {
			Singleton<LWFManager>.instance.SetPushedButton();
		    SetSideManage();
			Singleton<SceneManager>.instance.changeScene("guildManage",null,false, false, false);
		}
	}
	
	public void SetSideManage()
	{
		lwfParts.MC("sideManageMC").GotoAndPlay("animStart");
		lwfParts.MC("sideInfoMC").GotoAndPlay(1);
		lwfParts.MC("sideTopMC").GotoAndPlay(1);
		lwfParts.MC("sideStructureMC").GotoAndPlay(1);
		lwfParts.MC("sideGvgMC").GotoAndPlay(1);
	}
	
	
	void e_sideGvgBT(UIEvent ev) {
		if ( ev.touchEventp() ) {
			Singleton<LWFManager>.instance.SetPushedButton();
		    SetSideGvg();
			Singleton<SceneManager>.instance.changeScene("gvgTop",null,false, false, false);
		}
	}
	
	public void SetSideGvg()
	{
		lwfParts.MC("sideGvgMC").GotoAndPlay("animStart");
		lwfParts.MC("sideManageMC").GotoAndPlay(1);
		lwfParts.MC("sideInfoMC").GotoAndPlay(1);
		lwfParts.MC("sideTopMC").GotoAndPlay(1);
		lwfParts.MC("sideStructureMC").GotoAndPlay(1);
	}
	#region UIReceiver
	
	public void UIReceiverReset () {
	
	}
	public GameObject getDelegateUIReceiver () {
		return null;
	}
	
	#endregion
}
