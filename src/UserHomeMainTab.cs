/*
 * Coordinates the home screen's bottom tabs and the six pages beneath them. Start moves the tab
 * bar and class button onto the upper render layer and resets every page's position. Tab handlers
 * highlight one tab through toggleTab, close the global menu, and hide every page except the
 * chosen one, all with no delay. setFesBanner reads festival data from JSON, stores the entry
 * state in the user data, and passes the countdown and entry timings to the main page. The badge
 * methods toggle alert clips on the tab bar and, for friend and guild, the matching page badge as
 * well.
 */
using UnityEngine;
using LWF;
using JSON;
using HTTP;

public class UserHomeMainTab : MonoBehaviour, UIReceiver {

	public LWFParts tabParts;
	
	public LWFParts myClassBtn;

	public UserHomeMain main;

	public UserHomeMenuStory story;

	public UserHomeMenuConnect connect;

	public UserHomeMenuStudent student;

	public UserHomeMenuGuild guild;

    public UserHomeMenuSelectQuest selectQuest;

	/// <summary>
	/// Starts null, so the first toggleTab looks up a clip named just "MC" for the old tab and
	/// skips deselecting when none is found.
	/// </summary>
	private string currentTabName;

	string defaultTab = "pageMain";

    public GameObject statusParts;

    void Start()
    {
        // The callback casts the render data, puts the tab bar on that layer, and returns true.
        Singleton<RenderManager>.instance.createUpperRenderData(this.tabParts.gameObject,
                                                        (rd) =>
                                                        {
                                                            UpperRenderData upperRenderData = rd as UpperRenderData;
                                                            UIParts.setLayer(this.tabParts.gameObject, upperRenderData.layer);
                                                            return true;
                                                        }, null);

		Singleton<RenderManager>.instance.createUpperRenderData(this.myClassBtn.gameObject,
		                                                        (rd) =>
		 														{
																	UpperRenderData upperRenderData = rd as UpperRenderData;
																	UIParts.setLayer(this.myClassBtn.gameObject, upperRenderData.layer);
																	return true;
		                                                        }, null);	

		// Resets positions: the main page snaps to shown, and every other page snaps to its hidden
		// x.
		main.initPage();
		story.initPage();
		connect.initPage();
		student.initPage();
		guild.initPage();
        selectQuest.initPage();
    }

	/// <summary>
	/// Repeats Start's page reset but selects the main tab first; it does not redo the render-layer
	/// setup.
	/// </summary>
	public void InitPage () {
		toggleTab ("pageMain");

		main.initPage();
		story.initPage();
		connect.initPage();
		student.initPage();
		guild.initPage();
        selectQuest.initPage();
	}
	
	/// <summary>
	/// Resets whatever UIReceiver sits on the tab bar object; nothing happens if there is none.
	/// </summary>
	private void resetTabReciver()
	{
		UIReceiver receiver = this.tabParts.GetComponent(typeof(UIReceiver)) as UIReceiver;
		if (receiver != null) {
			receiver.UIReceiverReset();
		}
	}

	
	public void toggleTab (string targetTabName) {
		// Reselecting the current tab returns early, so it neither re-highlights nor resets the
		// receiver.
		if(this.currentTabName == targetTabName) {
			return;
		}
		
		// Tab names become clip names by appending MC, so "pageMain" finds "pageMainMC".
		Movie clickedBtn = this.tabParts.lwfSearchMovieInstance(this.currentTabName + "MC");
		if(clickedBtn != null) {
			tabParts.setMovieSelected(clickedBtn, false, string.Empty);
		}
		
		Movie targetButtonMc = this.tabParts.lwfSearchMovieInstance(targetTabName + "MC");
		if(targetButtonMc != null) {
			tabParts.setMovieSelected(targetButtonMc, true, string.Empty);
		}
		
		this.currentTabName = targetTabName;

		//ボタン生成して消えた瞬間、アニメーションの再生が途中で止まっているのを防止
		Singleton<LWFManager>.instance.SetPushedButton();

		resetTabReciver ();
	}

	public void hideFriendBadge() {
		Movie mc = tabParts.lwfSearchMovieInstance ("alert_contactMC");
		if (mc != null) {
			mc.SetVisible (false);
		}
		connect.hideBadge ();
	}
	public void showFriendBadge() {
		Movie mc = tabParts.lwfSearchMovieInstance ("alert_contactMC");
		if (mc != null) {
			mc.SetVisible (true);
		}
		connect.showBadge ();
	}

	public void hideGuildBadge() {
		Movie mc = tabParts.lwfSearchMovieInstance ("alert_guildTabMC");
		if (mc != null) {
			mc.SetVisible (false);
		}
		guild.hideBadge ();
	}
	public void showGuildBadge() {
		Movie mc = tabParts.lwfSearchMovieInstance ("alert_guildTabMC");
		if (mc != null) {
			mc.SetVisible (true);
		}
		guild.showBadge ();
	}


	public void hideStoryBadge() {
		Movie mc = tabParts.lwfSearchMovieInstance ("alert_storyTabMC");
		if (mc != null) {
			mc.SetVisible (false);
		}
	}
	public void showStoryBadge() {
		Movie mc = tabParts.lwfSearchMovieInstance ("alert_storyTabMC");
		if (mc != null) {
			mc.SetVisible (true);
		}
	}

	bool is_enable_fes = false;
	bool is_going = false;
	/// <summary>
	/// is_going is true when battle_status equals 3. In that case the countdown uses the seconds
	/// until the battle ends instead of until it starts, and negative values are raised to 0.
	/// </summary>
	public void setFesBanner (JsonParse data) 
	{
        MUser user = MUser.Get();
		this.is_enable_fes = data["is_entry"].ToBoolean();
		this.is_going = data["battle_status"].ToInt() == 3;
        float restTime = data["battle_info"]["rest_second_until_battle_start"].ToFloat();
        if(this.is_going) {
			restTime = data["battle_info"]["rest_second_until_battle_end"].ToFloat();
		}

        // is_next_entry is always written; next_entry_datetime is written only when entered.
        user.Data.Set("is_next_entry", this.is_enable_fes);
        if (this.is_enable_fes)
        {
            user.Data.Set("next_entry_datetime", data["battle_info"]["next_entry_datetime"].value);
        }

		if (restTime < 0f) {
			restTime = 0f;
		}

		int entry1_timeID = 0;
		int entry2_timeID = 0;

		float entry1_restTime = 0f;
		float entry2_restTime = 0f;

		// Each entry slot is read only when its rest-second key exists. A missing slot leaves both
		// its ID and its time at 0.
		if (data ["guild_entry"].Contains ("entry_time1_rest_second")) {
			entry1_timeID = data ["guild_entry"] ["entry_time_id1"].ToInt ();
			entry1_restTime = data ["guild_entry"] ["entry_time1_rest_second"].ToFloat ();
		}
		if (data ["guild_entry"].Contains ("entry_time2_rest_second")) {
			entry2_timeID = data ["guild_entry"] ["entry_time_id2"].ToInt ();
			entry2_restTime = data ["guild_entry"] ["entry_time2_rest_second"].ToFloat ();
		}

		main.ShowFesBanner (this.is_enable_fes, this.is_going, restTime, entry1_timeID, entry2_timeID, entry1_restTime, entry2_restTime);
	}

	/// <summary>
	/// Each tab handler follows the same order: select the tab, close the global menu, hide the
	/// other pages, then show its own page, all with zero delay.
	/// </summary>
	private void e_underMenuStoryBT(UIEvent ev)
	{
		toggleTab ("underMenuStory");

		Singleton<SceneManager>.instance.getGlobalMenuParts().menuClose();
		main.hide (0);
		connect.hide (0);
		student.hide (0);
		guild.hide (0);
		story.show (0);
        selectQuest.hide(0);
	}
	
	private void e_underMenuConnectBT(UIEvent ev)
	{
		toggleTab ("underMenuConnect");

		Singleton<SceneManager>.instance.getGlobalMenuParts().menuClose();
		main.hide (0f);
		story.hide (0f);
		student.hide (0f);
		guild.hide (0f);
		connect.show (0f);
        selectQuest.hide(0);
	}

	private void e_underMenuStudentBT(UIEvent ev)
	{
		toggleTab ("underMenuStudent");

		Singleton<SceneManager>.instance.getGlobalMenuParts().menuClose();
		main.hide (0f);
		story.hide (0f);
		connect.hide (0f);
		guild.hide (0f);
		student.show (0f);
        selectQuest.hide(0);
	}

	private void e_underMenuHomeBT(UIEvent ev)
	{
		toggleTab ("pageMain");

		Singleton<SceneManager>.instance.getGlobalMenuParts().menuClose();
		story.hide (0f);
		connect.hide (0f);
		student.hide (0f);
		guild.hide (0f);
		main.show (0f);
        selectQuest.hide(0);
	}

    /// <summary>
    /// Shows the story page like the story tab does but skips toggleTab, so the highlighted tab
    /// stays as it was.
    /// </summary>
    public void showStory()
    {
        Singleton<SceneManager>.instance.getGlobalMenuParts().menuClose();
        main.hide(0);
        connect.hide(0);
        student.hide(0);
        guild.hide(0);
        story.show(0f);
        selectQuest.hide(0);
    }

    /// <summary>
    /// Shows the quest-select page; no tab is selected for it, so the current highlight remains.
    /// </summary>
    public void showSelectQuest()
    {
        Singleton<SceneManager>.instance.getGlobalMenuParts().menuClose();
        main.hide(0);
        connect.hide(0);
        student.hide(0);
        guild.hide(0);
        story.hide(0);
        selectQuest.show(0f);
    }

	private void e_underMenuGuildBT(UIEvent ev)
	{
        toggleTab("underMenuGuild");

        Singleton<SceneManager>.instance.getGlobalMenuParts().menuClose();
		Singleton<LWFManager>.instance.SetPushedButton ();
        main.hide(0);
        connect.hide(0);
        student.hide(0);
        story.hide(0);
        guild.show(0);
        selectQuest.hide(0);
	}
	
	/// <summary>
	/// Does the same as the home tab, but marks the button pushed before toggling.
	/// </summary>
	private void e_returnBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		toggleTab ("pageMain");

		Singleton<SceneManager>.instance.getGlobalMenuParts().menuClose();
		story.hide (0f);
		connect.hide (0f);
		student.hide (0f);
		guild.hide (0f);
		main.show (0f);
        selectQuest.hide(0);
	}

	/// <summary>
	/// Goes to the festival top when the player is entered or belongs to a guild, and to the free
	/// guild scene otherwise.
	/// </summary>
	private void e_mainBannerBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		if (this.is_enable_fes || MUser.Get().Data["is_guild_join"].ToBoolean ()) {
			Singleton<SceneManager>.instance.changeScene ("gvgTop");
		} else {
			Singleton<SceneManager>.instance.changeScene ("freeGuild");
		}
	}

	public void UIReceiverReset () {
	}

	public GameObject getDelegateUIReceiver () {
		return null;
	}
}
