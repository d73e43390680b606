/*
 * Drives the home page's own button panel. It shows or hides named clips in its LWFParts, such as
 * the mission buttons and the numbered battle badge, and turns button events into scene changes.
 * Awake creates the text dictionary and finds the LWFParts on the same object. setRaidJson must be
 * called before the mission-occurring button is pressed, because that handler reads the stored
 * raid JSON to build the raid-preparation arguments. UIReceiverReset hides both mission buttons.
 */
using UnityEngine;
using LWF;
using JSON;
using HTTP;

public class UserHomeMainMenu : MonoBehaviour, UIReceiver {

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	LWFParts lwfParts = null;

	JsonParse m_banner;

	GetText textDict;

	JsonParse m_raidData;

	public void Awake()
	{
		// Once a LWFParts has been found, later calls do nothing.
		if (lwfParts == null) {
			textDict = new GetText ("ui_userHome");
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	/// <summary>
	/// Both helpers do nothing if the parts are missing or the named clip cannot be found.
	/// </summary>
	void setVisibleMC (string mc_name, bool active) {
		if (lwfParts != null) {
			Movie mc = lwfParts.lwfSearchMovieInstance (mc_name);
			if (mc != null) {
				mc.SetVisible (active);
			}
		}
	}

	void setMCGotoAndStop (string mc_name, string label) {
		if (lwfParts != null) {
			Movie mc = lwfParts.lwfSearchMovieInstance (mc_name);
			if (mc != null) {
				mc.GotoAndStop (label);
			}
		}
	}

	public void hideMissionOccurringBT () {
		setVisibleMC ("missionOccurringMC", false);
	}
	public void showMissionOccurringBT () {
		setVisibleMC ("missionOccurringMC", true);
	}

	public void hideMissionHelpBT () {
		setVisibleMC ("missionHelpMC", false);
	}
	public void showMissionHelpBT () {
		setVisibleMC ("missionHelpMC", true);
	}

	public void hideBattleBadge()
	{
		setVisibleMC ("loveUpNumIconMC", false);
	}

	/// <summary>
	/// count picks the frame of the inner number clip; for example, 3 stops it on frame 3.
	/// </summary>
	public void showBattleBadge(int count)
	{
		setVisibleMC ("loveUpNumIconMC", true);

		Movie mc = lwfParts.lwfSearchMovieInstance ("loveUpNumIconMCinMC");
		if (mc != null) 
		{
			mc.GotoAndStop(count);
		}
	}

	public void setRaidJson (JsonParse json) {
		m_raidData = json;
	}

	/// <summary>
	/// Ignores anything that is not a touch event; otherwise marks a button pushed and switches
	/// scene with all three flags false.
	/// </summary>
	private void changeScene(UIEvent e, string name)
	{
		if (!e.touchEventp())
			return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene(name,null,false,false,false);
	}
	
	private void e_missionOccurringBT(UIEvent e)
	{
		if (!e.touchEventp())
			return;

		Singleton<LWFManager>.instance.SetPushedButton();

		// Builds the arguments from the stored raid JSON: this player's encounter, the full
		// encounter list, and isMyEncount set to true.
		RaidPrepareScene.ARGS args = new RaidPrepareScene.ARGS();
		args.data = m_raidData["my_encount"];
		args.isMyEncount = true;
		args.encountList = m_raidData["encount_list"];
		Singleton<SceneManager>.instance.changeScene("raidPrepare",new object[]{args},false,false,false);
	}
	
	private void e_missionHelpBT(UIEvent e)
	{
		changeScene(e,"raidGoHelp");
	}
	
	private void e_menuGachaBT(UIEvent e)
	{
		changeScene(e,"gacha");
	}

	private void e_menuPvpBT(UIEvent e)
	{
		changeScene(e,"pvpTop");
	}

	private void e_menuGuildBT(UIEvent e)
	{
		changeScene(e,"guildTop");
	}

	public void UIReceiverReset () {
		hideMissionHelpBT ();
		hideMissionOccurringBT ();
	}
}
