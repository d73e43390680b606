/*
 * Shows the detail screen for one album card and switches it between three tabs: status, profile
 * and lines. startTo receives the card record; InitScene, which backTo reruns with the stored
 * record, fills every text, image and LWF movie from the card and character master data. Public
 * e_* handlers respond to the UI buttons. They share three pieces of state: now_status for the
 * tab, _skillInfo for the open skill panel, and isLargeCardDisp, which sends rank taps either to
 * the enlarged card or to the stat panel. Init must run before InitScene because it caches the tab
 * roots that InitScene and the tab switches toggle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlbumDetailScene : SceneBase, UIReceiver
{
	/// <summary>
	/// Indices into myData.rank_info for each rank button; RANK_1 is index 0, RANK_5 is index 4.
	/// </summary>
	private const int RANK_1 = 0;
	private const int RANK_2 = 1;
	private const int RANK_3 = 2;
	private const int RANK_4 = 3;
	private const int RANK_5 = 4;

	const string IMAGE_PATH_SUBJECT_SMALL			= "Images/Subject/Small/";

	const string main_lwfname = "AlbumMainDetailBase";

	#region 変数の宣言　public
	public enum StatusEnum
	{
		STATUS_STATUS = 0,
		STATUS_PROFILE,
		STATUS_SERIF,
		STATUS_MAX,
	}
	#endregion
	
	#region 変数の宣言　private
	private GameObject	status;
	private GameObject	serif;
	private GameObject	profile;

	private GameObject	normal;
	private GameObject	largecard;

	private CardParts	cardParts;

	

	/// <summary>
	/// Records which skill info panel is open. switch_on_skill_info reads the old value, so callers
	/// assign the new value only after that call.
	/// </summary>
	private SKILL_INFO _skillInfo;

	private enum SKILL_INFO
	{
		SKILL_NONE = 0,
		SKILL_FRONT,
		SKILL_BACK,
		SKILL_SUPPORT,
	}

	/// <summary>
	/// Set only by LargeCardDisp; the rank handlers read it to choose between changing the large
	/// card art and refreshing the stat panel.
	/// </summary>
	private bool isLargeCardDisp;

	#endregion

	private AlbumScene.ArchiveCardData myData = null;
	private MCard CardMaster = null;

	/// <summary>
	/// The tab currently shown, used by changeDispStatus to skip repeated switches.
	/// </summary>
	private StatusEnum now_status;

	#region メソッド　公開
	/// <summary>
	/// Caches the tab and view roots by path. GameObject.Find only returns active objects, so this
	/// must run while they are active. now_status starts as STATUS_MAX, which matches no tab, so
	/// the first changeDispStatus call is always applied.
	/// </summary>
	public override void Init()
	{
		base.Init();

		status 			= GameObject.Find("album_detail/Normal/Status");
		serif 			= GameObject.Find("album_detail/Normal/Serif");
		profile 		= GameObject.Find("album_detail/Normal/Profile");
		normal			= GameObject.Find("album_detail/Normal");
		largecard		= GameObject.Find("album_detail/LargeCard");
		now_status = StatusEnum.STATUS_MAX;

	}

	/// <summary>
	/// args[0] must be an ArchiveCardData; otherwise the `as` cast yields null and InitScene throws
	/// on myData.id.
	/// </summary>
	public override void startTo(object[] args)
	{
		base.startTo(args);
		InitScene(args[0] as AlbumScene.ArchiveCardData);
	}

	/// <summary>
	/// Returning to this scene rebuilds it from the record kept by the earlier startTo.
	/// </summary>
	public override void backTo(object[] args)
	{
		base.backTo(args);
		InitScene(myData);
	}

	/// <summary>
	/// Rebuilds the entire screen for one card. The order matters: myData and CardMaster are set
	/// first because every later step reads them, and the stat panel starts at rank 1 (index 0).
	/// </summary>
	private void InitScene(AlbumScene.ArchiveCardData data)
	{
		Singleton<SceneManager>.instance.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);

		// The global return button always leads back to the "album" scene.
		Singleton<SceneManager>.instance.getGlobalMenuParts().setReturnButtonCallback((obj) => { 
			// シーン遷移
			Singleton<SceneManager>.instance.changeScene("album");
		});


		myData = data;
		CardMaster 			= MCard.Get(myData.id);
		JSON.JsonParse targetData = CardMaster.Data;

		LWF.Movie subLWF;

		subLWF = MC("attributeMarkMC");
		if(subLWF != null) {
			// The frame label is built from the element id; for example, element_id 2 selects
			// frame "gakunen2".
			string attrName = "gakunen" + targetData["element_id"].ToString();
			subLWF.GotoAndStop(attrName);
		}
		
		SetText("text_name", targetData["name"].ToString());
		MC("leaderMarkMC").SetVisible(false);
		SetStatusFromRank(myData.rank_info[RANK_1], targetData);

		SetText("text_cost", targetData["cost"].ToString());
	
		SetBar("skillGaugeMC", 0, 100);
		SetText("text_skillName", CardMaster.Skill.Name);
		SetText("text_skillGrowth", "0%");
		SetText("text_skillExplanation", CardMaster.Skill.NSkillText);

		setProfileAttributes();
	
		
		LWF.Movie rank2LWF = MC("rank2MC");
		LWF.Movie rank3LWF = MC("rank3MC");
		LWF.Movie rank4LWF = MC("rank4MC");
		LWF.Movie rank5LWF = MC("rank5MC");


		LWF.Movie rank2LWF_detail = MC("detail_Rank2MC");
		LWF.Movie rank3LWF_detail = MC("detail_Rank3MC");
		LWF.Movie rank4LWF_detail = MC("detail_Rank4MC");
		LWF.Movie rank5LWF_detail = MC("detail_Rank5MC");

		// Each rank button from 2 to 5, and its detail twin, is shown only if rank_info has that
		// many entries. With a count of 3, ranks 2 and 3 go to frame 1 and ranks 4 and 5 go to
		// "deactivate". A count of 0, 1 or more than 5 falls to the default case and deactivates
		// all of them.
		switch(myData.rank_info.Count)
		{
		case 5:
			SetActiveMC(true, rank2LWF);
			SetActiveMC(true, rank3LWF);
			SetActiveMC(true, rank4LWF);
			SetActiveMC(true, rank5LWF);

			SetActiveMC(true, rank2LWF_detail);
			SetActiveMC(true, rank3LWF_detail);
			SetActiveMC(true, rank4LWF_detail);
			SetActiveMC(true, rank5LWF_detail);
			break;

		case 4:
			SetActiveMC(true, rank2LWF);
			SetActiveMC(true, rank3LWF);
			SetActiveMC(true, rank4LWF);
			SetActiveMC(false, rank5LWF);

			SetActiveMC(true, rank2LWF_detail);
			SetActiveMC(true, rank3LWF_detail);
			SetActiveMC(true, rank4LWF_detail);
			SetActiveMC(false, rank5LWF_detail);

			break;

		case 3:
			SetActiveMC(true, rank2LWF);
			SetActiveMC(true, rank3LWF);
			SetActiveMC(false, rank4LWF);
			SetActiveMC(false, rank5LWF);

			SetActiveMC(true, rank2LWF_detail);
			SetActiveMC(true, rank3LWF_detail);
			SetActiveMC(false, rank4LWF_detail);
			SetActiveMC(false, rank5LWF_detail);

			break;

		case 2:
			SetActiveMC(true, rank2LWF);
			SetActiveMC(false, rank3LWF);
			SetActiveMC(false, rank4LWF);
			SetActiveMC(false, rank5LWF);

			SetActiveMC(true, rank2LWF_detail);
			SetActiveMC(false, rank3LWF_detail);
			SetActiveMC(false, rank4LWF_detail);
			SetActiveMC(false, rank5LWF_detail);

			break;

		case 1:
		default:
			SetActiveMC(false, rank2LWF);
			SetActiveMC(false, rank3LWF);
			SetActiveMC(false, rank4LWF);
			SetActiveMC(false, rank5LWF);			

			SetActiveMC(false, rank2LWF_detail);
			SetActiveMC(false, rank3LWF_detail);
			SetActiveMC(false, rank4LWF_detail);
			SetActiveMC(false, rank5LWF_detail);			
			break;
		}
	
		changeDispStatus(StatusEnum.STATUS_STATUS);

		// 再生ボタン
		subLWF = MC("soundPlayMC");
		if(subLWF != null) {
			subLWF.SetVisible(false);
		}

		subLWF = MC("serifNextMC");
		if(subLWF != null) {
			subLWF.SetVisible(false);
		}
		

		// Takes the first CardParts under this object. Passing true includes inactive children, so
		// it is found even while the large card root is inactive.
		cardParts = base.gameObject.GetComponentsInChildren<CardParts>(true)[0];
		cardParts.changeId(data.id.ToString());
		cardParts.changeQuality(CardParts.Quality.Large);
		cardParts.changeRank(CardParts.Rank.Rank1, true);
		// The scene always opens in the normal view, which also turns the global menu back on.
		LargeCardDisp(false);

		SetTexture("0_goodSubjectIcon", IMAGE_PATH_SUBJECT_SMALL + CardMaster.Charactor.Data["good_subject_id"].ToString());
		SetTexture("0_badSubjectIcon", IMAGE_PATH_SUBJECT_SMALL + CardMaster.Charactor.Data["bad_subject_id"].ToString());

		LWF.Movie skillLWF = MC("skillMC");
		// Closes any skill info panel left over from a previous visit and resets the tracking flag
		// to match.
		skillLWF.GotoAndStop("info_off");
		_skillInfo = SKILL_INFO.SKILL_NONE;

		LWF.Movie frontSkillLWF = MC("frontSkillMC");
		LWF.Movie backSkillLWF = MC("backSkillMC");
		LWF.Movie supportSkillLWF = MC("supportSkillMC");

		set_frontSkillMC(frontSkillLWF);
		set_backSkillMC(backSkillLWF);
		set_supportSkillMC(supportSkillLWF);

		LWF.Movie attrLWF = MC("attributeBalloonMC");
		attrLWF.SetVisible(false);

		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
	}

	/// <summary>
	/// Fills the profile texts from the character master: Text entries for localized strings and
	/// Data entries for numbers. Height and weight get "cm" and "kg" suffixes, and the three body
	/// measurements are joined into a single "B/ W/ H/" string.
	/// </summary>
	private void setProfileAttributes()
	{
		MCharactor character = CardMaster.Charactor;

		SetText("text_schoolName", character.Text["GROUP_NAME"]);
		SetText("text_class", character.Text["CLASS_NAME"]);
		SetText("text_number", character.Data["student_number"].ToString());

		SetText("text_birthday", character.Text["BIRTHDAY"]);
		SetText("text_constellation", character.Text["CONSTELLATION"]);
		SetText("text_blood", character.Text["BLOOD_TYPE"]);
		SetText("text_graduate", character.Text["BIRTHPLACE_DETAIL"]);

		SetText("text_height", character.Data["height"].ToString() + "cm");
		SetText("text_weight", character.Data["weight"].ToString() + "kg");
		SetText("text_BWH", "B/" + character.Data["bust"].ToString() + 
						    " W/" + character.Data["waste"].ToString() + 
						    " H/" + character.Data["hip"].ToString());

		SetText("text_visual1", character.Text["VISUAL_CATEGORY_1"]);
		SetText("text_visual2", character.Text["VISUAL_CATEGORY_2"]);
		SetText("text_visual3", character.Text["VISUAL_CATEGORY_3"]);

		SetText("text_character1", character.Text["PERSONALITY_CATEGORY_1"]);
		SetText("text_character2", character.Text["PERSONALITY_CATEGORY_2"]);
		SetText("text_character3", character.Text["PERSONALITY_CATEGORY_3"]);
	}
	
	/// <summary>
	/// Blanks only blood type, birthplace, height, weight and the measurements string;
	/// e_attributeBT calls it when the attribute balloon opens, and setProfileAttributes refills
	/// them.
	/// </summary>
	private void resetPartialProfileAttributes()
	{
		SetText("text_blood", string.Empty);
		SetText("text_graduate", string.Empty);

		SetText("text_height", string.Empty);
		SetText("text_weight", string.Empty);
		SetText("text_BWH", string.Empty);
	}


	/// <summary>
	/// A skill id above 0 means the card has a front skill. The movie goes to frame "on" and its
	/// name, effect and info texts are filled; otherwise it shows "off" and the texts are left
	/// alone. The explanation is fitted to a line count of 2.
	/// </summary>
	private void set_frontSkillMC( LWF.Movie frontSkillMC )
	{
		if (CardMaster.Data["fskill_id"].ToInt() > 0)
		{
			frontSkillMC.GotoAndStop("on");
			// All three skill setters use the same "0_skillIcon" name; each passes its own movie,
			// together with "AlbumMainDetailStatus", to SetTexture.
			SetTexture("0_skillIcon",				CardMaster.FrontSkill.GetParamTypeThumbnailPath(ImageSize.Small), "AlbumMainDetailStatus", frontSkillMC);
			SetText("text_skillName_front", 		CardMaster.FrontSkill.Name);
			SetText("text_skillExplanation_front_1",CardMaster.FrontSkill.EffectText);
			SetTextFitLineCount("text_skillExplanation_front_2", 2, CardMaster.FrontSkill.NSkillText, new object[] { });
			SetText("text_skillExplanation_front_3",CardMaster.FrontSkill.InfoText);
		}
		else 
		{
			frontSkillMC.GotoAndStop("off");
		}
	}

	/// <summary>
	/// Works like set_frontSkillMC, keyed on bskill_id and using the BackSkill master.
	/// </summary>
	private void set_backSkillMC( LWF.Movie _backSkillMC )
	{
		if (CardMaster.Data["bskill_id"].ToInt() > 0)
		{
			_backSkillMC.GotoAndStop("on");
			SetTexture("0_skillIcon",					CardMaster.BackSkill.GetParamTypeThumbnailPath(ImageSize.Small), "AlbumMainDetailStatus", _backSkillMC);
			SetText("text_skillName_back", 			CardMaster.BackSkill.Name);
			SetText("text_skillExplanation_back_1",CardMaster.BackSkill.EffectText);
			SetTextFitLineCount("text_skillExplanation_back_2",2, CardMaster.BackSkill.NSkillText);
			SetText("text_skillExplanation_back_3",CardMaster.BackSkill.InfoText);
		}
		else 
		{
			_backSkillMC.GotoAndStop("off");
		}
	}

	/// <summary>
	/// Support skill, keyed on nskill_id; it uses the Skill master and fills only the name and a
	/// single explanation line.
	/// </summary>
	private void set_supportSkillMC( LWF.Movie _supportSkillMC )
	{
		if (CardMaster.Data["nskill_id"].ToInt() > 0)
		{
			_supportSkillMC.GotoAndStop("on");
			SetTexture("0_skillIcon",				CardMaster.Skill.GetParamTypeThumbnailPath(ImageSize.Small), "AlbumMainDetailStatus", _supportSkillMC);
			SetText("text_skillName_support", CardMaster.Skill.Name);
			SetText("text_skillExplanation_support_2", CardMaster.Skill.NSkillText);
		}
		else 
		{
			_supportSkillMC.GotoAndStop("off");
		}
	}

	/// <summary>
	/// Toggle: tapping the button of the open panel closes it, and tapping any other button
	/// switches the panel to this skill. The back and support handlers below work the same way.
	/// </summary>
	private void e_down_skillInfo_frontBT(UIEvent ev)
	{
		if (_skillInfo == SKILL_INFO.SKILL_FRONT) 
		{
			switch_off_skill_info();
		}
		else 
		{
			switch_on_skill_info("front");
			_skillInfo = SKILL_INFO.SKILL_FRONT;
		}
	}

	private void e_down_skillInfo_backBT(UIEvent ev)
	{
		if (_skillInfo == SKILL_INFO.SKILL_BACK) 
		{
			switch_off_skill_info();
		}
		else 
		{
			switch_on_skill_info("back");
			_skillInfo = SKILL_INFO.SKILL_BACK;
		}
	}

	private void e_down_skillInfo_supportBT(UIEvent ev)
	{
		if (_skillInfo == SKILL_INFO.SKILL_SUPPORT) 
		{
			switch_off_skill_info();
		}
		else 
		{
			switch_on_skill_info("support");
			_skillInfo = SKILL_INFO.SKILL_SUPPORT;
		}
	}

	/// <summary>
	/// Called before the caller updates _skillInfo, so already_open reflects the previous state.
	/// The outer movie goes to "info_on" only when nothing was open, and ForceExec applies that
	/// frame before the nested skillInfoMC is looked up. The nested movie then jumps to the frame
	/// named by skill ("front", "back" or "support").
	/// </summary>
	private void switch_on_skill_info(string skill)
	{
		LWF.Movie skillMC = MC("skillMC");
		bool already_open = _skillInfo != SKILL_INFO.SKILL_NONE;
		if (already_open == false) 
		{
			skillMC.GotoAndStop("info_on"); skillMC.lwf.ForceExec(null, null);
		}
		LWF.Movie skillInfoMC = skillMC.SearchMovieInstance("skillInfoMC");
		skillInfoMC.SetVisible(true);
		skillInfoMC.GotoAndStop(skill);
		
		skillInfoMC.lwf.ForceExec(null, null);
	}
	
	/// <summary>
	/// Does nothing when no panel is open; otherwise it returns the movie to "info_off" and resets
	/// the flag.
	/// </summary>
	private void switch_off_skill_info()
	{
		bool already_open = _skillInfo == SKILL_INFO.SKILL_FRONT ||
						    _skillInfo == SKILL_INFO.SKILL_BACK ||
						    _skillInfo == SKILL_INFO.SKILL_SUPPORT;
		if (already_open) {
			LWF.Movie skillMC = MC("skillMC");
			skillMC.GotoAndStop("info_off");
			_skillInfo = SKILL_INFO.SKILL_NONE; skillMC.lwf.ForceExec(null, null);
		}
	}

	/// <summary>
	/// The stand image comes from the master of the rank's own card id, drawn for that rank_id. The
	/// line text comes from CardData under a key chosen by getRankText, and the page counter is
	/// cleared.
	/// </summary>
	private void SetStatusFromRank(AlbumScene.RankInfoData rank_info, JSON.JsonParse CardData)
	{
		MCard RankCardData = MCard.Get(rank_info.cardData.id);
		SetTexture("0_studentStandImg", RankCardData.GetImagePath(ImageSize.Medium, rank_info.rank_id), main_lwfname);

		SetText("text_level", rank_info.lv);
		SetText("text_sports", rank_info.vit);
		SetText("text_knowledge", rank_info.inte);
		SetText("text_sense", rank_info.chr);

		
		int rankId = rank_info.rank_id;
		SetText("text_serif", CardData[getRankText(rankId)].ToString());
		SetText("text_serifPage", string.Empty);
	}

	/// <summary>
	/// Maps rank ids to the three flavor text keys: 1 and 2 give "flavor_r1", 3 and 4 give
	/// "flavor_r3", and 5 or higher gives "flavor_r5". Ids of 0 or below also give "flavor_r1".
	/// </summary>
	private string getRankText(int rank_id)
	{
		int rank = 1;
		if(rank_id < 3) {
			rank = 1;
		} else if(rank_id < 5) {
			rank = 3;
		} else {
			rank = 5;
		}

		string info = "flavor_r" + rank.ToString();
		return info;
	}

	/// <summary>
	/// A null movie is skipped. Active means frame 1; inactive means the frame labelled
	/// "deactivate".
	/// </summary>
	private void SetActiveMC(bool active, LWF.Movie movie)
	{
		if(movie != null)
		{
			if(active == true)
			{
				movie.GotoAndStop(1);
			}
			else
			{
				movie.GotoAndStop("deactivate");
			}
		}
	}

	/// <summary>
	/// The large and normal roots are shown exclusively, and the global menu is hidden while the
	/// large card is up.
	/// </summary>
	private void LargeCardDisp(bool isDisp)
	{
		if(isDisp == true)
		{
			largecard.SetActive(true);
			normal.SetActive(false);
			Singleton<SceneManager>.instance.disableGlobalMenu();
		}
		else
		{
			largecard.SetActive(false);
			normal.SetActive(true);
			Singleton<SceneManager>.instance.enableGlobalMenu();
		}
		isLargeCardDisp = isDisp;
	}
	#endregion





	#region メソッド　ステータス
	/// <summary>
	/// Returns early when the requested tab is already shown. STATUS_MAX and any unknown value fall
	/// through to the status tab but are still stored in now_status.
	/// </summary>
	private void changeDispStatus(StatusEnum change_status)
	{
		if(now_status == change_status) {
			return;
		}
		Logger.debug("changeDispStatus");

		switch(change_status) {
		case StatusEnum.STATUS_STATUS:
		default:
			ChangeStatus();
			break;

		case StatusEnum.STATUS_SERIF:
			ChangeSerif();
			break;

		case StatusEnum.STATUS_PROFILE:
			ChangeProfile();
			break;
		}

		now_status = change_status;
	}

	/// <summary>
	/// Shows the status root and disables its own tab button. It also hides the attribute balloon
	/// and refills the profile texts that e_attributeBT may have blanked.
	/// </summary>
	private void ChangeStatus()
	{
		Logger.debug("ChangeStatus");
		status.SetActive(true);
		serif.SetActive(false);
		profile.SetActive(false);

		LWF.Movie subLWF;
		subLWF = MC("attributeBalloonMC");
		subLWF.SetVisible(false);
		setProfileAttributes();
		SetEnableButtonMC("statusMC", false);
		SetEnableButtonMC("profileMC", true);
		SetEnableButtonMC("serifMC", true);
	}





	/// <summary>
	/// Same as ChangeStatus, but for the lines tab.
	/// </summary>
	private void ChangeSerif()
	{
		Logger.debug("ChangeSerif");
		status.SetActive(false);
		serif.SetActive(true);
		profile.SetActive(false);

		LWF.Movie subLWF;
		subLWF = MC("attributeBalloonMC");
		subLWF.SetVisible(false);
		setProfileAttributes();
		SetEnableButtonMC("statusMC", true);
		SetEnableButtonMC("profileMC", true);
		SetEnableButtonMC("serifMC", false);
	}





	/// <summary>
	/// Leaves the attribute balloon and the profile texts as they are, unlike the other two tab
	/// switches.
	/// </summary>
	private void ChangeProfile()
	{
		Logger.debug("ChangeProfile");
		status.SetActive(false);
		serif.SetActive(false);
		profile.SetActive(true);

		SetEnableButtonMC("statusMC", true);
		SetEnableButtonMC("profileMC", false);
		SetEnableButtonMC("serifMC", true);
	}
	#endregion
	
	
	/// <summary>
	/// Calls SetPushedButton only for a single tap or a long press. The early return affects only
	/// this method, not the caller's own action.
	/// </summary>
	public void single_or_long_tap( UIEvent ev )
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) return;
		Singleton<LWFManager>.instance.SetPushedButton();
	}
	
	public void single_and_long_tap( UIEvent ev )
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) return;
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	#region UIReceiverMethods
	public void UIReceiverReset() { }
	public GameObject getDelegateUIReceiver() { return null; }
	#endregion

	/// <summary>
	/// The three tab handlers all pass through changeDispStatus, so tapping the tab already shown
	/// does nothing.
	/// </summary>
	public void e_statusBT(UIEvent ev)
	{
		single_or_long_tap(ev);
		changeDispStatus(StatusEnum.STATUS_STATUS);
	}

	public void e_profileBT(UIEvent ev)
	{
		single_or_long_tap(ev);
		changeDispStatus(StatusEnum.STATUS_PROFILE);
	}

	public void e_serifBT(UIEvent ev)
	{
		single_or_long_tap(ev);
		Singleton<LWFManager>.instance.SetPushedButton();
		changeDispStatus(StatusEnum.STATUS_SERIF);
	}

	/// <summary>
	/// Toggles the skill balloon and always hides the reader skill balloon, so at most one of the
	/// two is visible afterwards. e_readerSkillBT mirrors this.
	/// </summary>
	public void e_skillBT(UIEvent ev)
	{
		single_or_long_tap(ev);

		LWF.Movie readerSkillLWF = MC("skillBalloonMC");
		if(readerSkillLWF != null) {
			if(readerSkillLWF.visible) {
				readerSkillLWF.SetVisible(false);
			} else {
				readerSkillLWF.SetVisible(true);
			}
		}
		LWF.Movie readerSkillBalloonLWF = MC("readerSkillBalloonMC");
		if(readerSkillBalloonLWF != null) {
			readerSkillBalloonLWF.SetVisible(false);
		}

	}

	public void e_readerSkillBT(UIEvent ev)
	{
		single_or_long_tap(ev);

		LWF.Movie skillInfoLWF = MC("skillBalloonMC");
		if(skillInfoLWF != null) {
			skillInfoLWF.SetVisible(false);
		}
		LWF.Movie readerSkillLWF = MC("readerSkillBalloonMC");

		if(readerSkillLWF != null) {
			if(readerSkillLWF.visible) {
				readerSkillLWF.SetVisible(false);
			} else {
				readerSkillLWF.SetVisible(true);
			}
		}
	}

	/// <summary>
	/// Opening the balloon blanks part of the profile, and closing it restores the full profile
	/// from the master.
	/// </summary>
	public void e_attributeBT(UIEvent ev)
	{
		single_or_long_tap(ev);

		LWF.Movie subLWF = MC("attributeBalloonMC");
		if(subLWF != null) {

			if(subLWF.visible) {
				setProfileAttributes();
				subLWF.SetVisible(false);
			} else {
				subLWF.SetVisible(true);
				resetPartialProfileAttributes();
			}
		}

	}

	/// <summary>
	/// Picks one of the 33 voiceList entries uniformly, since Next(Count) returns 0 to 32. It stops
	/// the current voice before playing, and does nothing if the card has no character.
	/// </summary>
	public void e_soundPlay_globalBT(UIEvent ev)
	{
		single_or_long_tap(ev);
		MCharactor character = CardMaster.Charactor;

		if(character != null) {
		
			System.Random rnd = new System.Random();
			CommonConst.VOICE_TYPE voiceType = voiceList[rnd.Next(voiceList.Count)];
			string voicePath = character.GetVoicePath(voiceType);
			Singleton<SoundManager>.instance.stopVoice(-1);
			Singleton<SoundManager>.instance.playVoice(voicePath, -1);
		}
	}

	/// <summary>
	/// In the large card view, the rank button changes the card art; otherwise it reloads stats
	/// from rank_info[0]. The rank 2 to 5 handlers use indices 1 to 4, and their buttons are only
	/// active when InitScene found that many entries.
	/// </summary>
	public void e_rank1BT(UIEvent ev)
	{
		single_or_long_tap(ev);
		if(isLargeCardDisp == true)
		{
			cardParts.changeRank(CardParts.Rank.Rank1);
		}
		else
		{
			SetStatusFromRank(myData.rank_info[RANK_1], CardMaster.Data);
		}
	}

	public void e_rank2BT(UIEvent ev)
	{
		single_or_long_tap(ev);
		if(isLargeCardDisp == true)
		{
			cardParts.changeRank(CardParts.Rank.Rank2);
		}
		else
		{
			SetStatusFromRank(myData.rank_info[RANK_2], CardMaster.Data);
		}
	}

	public void e_rank3BT(UIEvent ev)
	{
		single_or_long_tap(ev);
		if(isLargeCardDisp == true)
		{
			cardParts.changeRank(CardParts.Rank.Rank3);
		}
		else
		{
			SetStatusFromRank(myData.rank_info[RANK_3], CardMaster.Data);
		}
	}

	public void e_rank4BT(UIEvent ev)
	{
		single_or_long_tap(ev);
		if(isLargeCardDisp == true)
		{
			cardParts.changeRank(CardParts.Rank.Rank4);
		}
		else
		{
			SetStatusFromRank(myData.rank_info[RANK_4], CardMaster.Data);
		}
	}

	public void e_rank5BT(UIEvent ev)
	{
		single_or_long_tap(ev);
		if(isLargeCardDisp == true)
		{
			cardParts.changeRank(CardParts.Rank.Rank5);
		}
		else
		{
			SetStatusFromRank(myData.rank_info[RANK_5], CardMaster.Data);
		}
	}

	/// <summary>
	/// Both zoom handlers go through LargeCardDisp, so the rank buttons follow the new view.
	/// </summary>
	public void e_zoomInCardBT(UIEvent ev)
	{
		single_and_long_tap(ev);
		LargeCardDisp(true);
	}

	public void e_zoomOutCardBT(UIEvent ev)
	{
		single_and_long_tap(ev);
		LargeCardDisp(false);
	}
	

	public void e_albumBounusBT(UIEvent ev)
	{
		single_or_long_tap(ev);
		Singleton<LWFManager>.instance.SetPushedButton();
		// シーン遷移
		Singleton<SceneManager>.instance.changeScene("album_bonus");
	}

	/// <summary>
	/// Opens the "blog" scene and passes the character's pk as the only argument.
	/// </summary>
	public void e_studentListBT(UIEvent ev)
	{
		single_or_long_tap(ev);
		MCharactor character = CardMaster.Charactor;
		// シーン遷移
		Singleton<SceneManager>.instance.changeScene("blog", new object[] { character.pk });
	}

	/// <summary>
	/// Destroys this GameObject when it is disabled, but only while the inherited is_enable_destroy
	/// is true.
	/// </summary>
	void OnDisable(){
		if( is_enable_destroy ){
			UnityEngine.Object.Destroy( gameObject );
		}
	}
	
	private static Action<UIEvent> xx;
	
	#region 定数の宣言
	/// <summary>
	/// The pool of voice types that e_soundPlay_globalBT chooses from.
	/// </summary>
	private List<CommonConst.VOICE_TYPE> voiceList = 
		new List<CommonConst.VOICE_TYPE>()
	{
		CommonConst.VOICE_TYPE.VOICE_TYPE_ABOUT_ME,
		CommonConst.VOICE_TYPE.VOICE_TYPE_APPEAL,
		CommonConst.VOICE_TYPE.VOICE_TYPE_ASPIRATION,
		CommonConst.VOICE_TYPE.VOICE_TYPE_BATTLE_START,
		CommonConst.VOICE_TYPE.VOICE_TYPE_BATTLE_WIN,
		CommonConst.VOICE_TYPE.VOICE_TYPE_GACHA,
		CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_1,
		CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_2,
		CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_3,
		CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_4,
		CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_5,
		CommonConst.VOICE_TYPE.VOICE_TYPE_MONING,
		CommonConst.VOICE_TYPE.VOICE_TYPE_AFTERNOON,
		CommonConst.VOICE_TYPE.VOICE_TYPE_EVENING,
		CommonConst.VOICE_TYPE.VOICE_TYPE_NIGHT,
		CommonConst.VOICE_TYPE.VOICE_TYPE_BUILD_UP,
		CommonConst.VOICE_TYPE.VOICE_TYPE_LIMIT_BREAK,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_01,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_02,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_03,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_04,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_05,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_06,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_07,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_08,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_09,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TAP_10,
		CommonConst.VOICE_TYPE.VOICE_TYPE_EYE_CATCH,
		CommonConst.VOICE_TYPE.VOICE_TYPE_ANGRY,
		CommonConst.VOICE_TYPE.VOICE_TYPE_ENJOY,
		CommonConst.VOICE_TYPE.VOICE_TYPE_GLAD,
		CommonConst.VOICE_TYPE.VOICE_TYPE_SAD,
		CommonConst.VOICE_TYPE.VOICE_TYPE_TEACHER,
	};
	#endregion
	
}
