/*
 * Fills a card-detail panel drawn through an LWF movie and a separate large-image CardParts view.
 * Each setItem overload stores one shown entity (a player-owned card, a master card, or a build-up
 * material) in shared fields. It then calls setPanel, which picks a fill routine by panelType and
 * by whether card is set, and primes the large image while leaving it closed. clearScreen mirrors
 * setPanel with matching clear routines keyed on the same two conditions, so panelType and card
 * should not change between a set and its clear. The e_* handlers switch tabs, open and close the
 * large image and its voice button, play a random voice, and cycle a skill-info overlay whose
 * state is kept in _skillInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class CardDetail : MonoBehaviour, UIReceiver
{
	/// <summary>
	/// Picks which frame of cardDetailMC switchTab jumps to and which of the three tab movies is
	/// marked selected.
	/// </summary>
	public enum MODE_TAB
	{
		TAB_STATUS,
		TAB_PROFILE,
		TAB_SERIF
	}
	
	/// <summary>
	/// 詳細の表示タイプ
	/// </summary>
	public enum PANEL_TYPE
	{
		/// <summary>
		/// ノーマル
		/// </summary>
		TYPE_NOMAL = 1,
		/// <summary>
		/// ガチャのカード詳細表示用
		/// </summary>
		TYPE_GACHA_DETAIL,
		/// <summary>
		/// ガチャ結果画面
		/// </summary>
		TYPE_GACHA_RESULT,

	}

	/// <summary>
	/// スキルの表示状態
	/// </summary>
	private enum SKILL_INFO
	{
		/// <summary>
		/// SKILL_NONE means skillMC sits on "info_off"; each other value records which page of
		/// skillInfoMC is open, which lets the e_skillInfo_* handlers tell a close from a page
		/// change.
		/// </summary>
		SKILL_NONE = 0,
		SKILL_FRONT,
		SKILL_BACK,
		SKILL_SUPPORT,

	}
	
	/// <summary>
	/// Shared by every instance; Awake creates it only when it is still null, so the first instance
	/// to wake loads it and later ones reuse it.
	/// </summary>
	public static GetText textDict
	{
		get ; private set;
	}

	/// <summary>
	/// Folder prefix for subject icons; the subject id from charactor.Data is appended with no
	/// separator, so id 3 gives "Images/Subject/Small/3".
	/// </summary>
	private const string IMAGE_PATH_SUBJECT_SMALL = "Images/Subject/Small/";
	
	/// <summary>
	/// Selects the set and clear routines in setPanel and clearScreen. The TYPE_NOMAL routines read
	/// playerCard.Data, so in that mode only the MPlayerCard overloads of setItem supply the data
	/// they use.
	/// </summary>
	public PANEL_TYPE panelType = PANEL_TYPE.TYPE_NOMAL;

	public LWFParts lwfParts;
	
	// 大カード表示
	public GameObject largeCard;
	public CardParts largeCardParts;


	/// <summary>
	/// Which of these four fields are filled depends on the setItem overload that ran last; card is
	/// null only after the MBuildupMaterial overload, and the gacha branches and LargeCardDisp test
	/// it.
	/// </summary>
	private MCard card;
	private MCharactor charactor;
	private MPlayerCard playerCard;
	private MBuildupMaterial buildupmaterial;

	/// <summary>
	/// Drives the noticeNewMC label in the gacha result routines; only the MCard and
	/// MBuildupMaterial overloads can set it to true.
	/// </summary>
	private bool is_new = false;
	/// <summary>
	/// Mirrors the active state of largeCard; Update and e_cardBT read it, so it must change only
	/// through LargeCardDisp.
	/// </summary>
	private bool isLargeCardDisp = false;

	/// <summary>
	/// Reset to SKILL_NONE whenever setSkill or setSkillFromCard redraws the slots, matching their
	/// jump of skillMC to "info_off".
	/// </summary>
	private SKILL_INFO _skillInfo = SKILL_INFO.SKILL_NONE;
	
	
	// ボイス再生用
	public GameObject voiceBT;
	/// <summary>
	/// Shows leaderMarkMC in setPanelNomal; only the two-argument MPlayerCard overload can set it,
	/// and every other overload resets it to false.
	/// </summary>
	public bool _isLeader = false;
	/// <summary>
	/// Pool for e_soundPlayBT. Each press picks one of these 33 entries with equal chance, so
	/// listing a type twice would double its odds.
	/// </summary>
	readonly List<CommonConst.VOICE_TYPE> voiceList = new List<CommonConst.VOICE_TYPE>{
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
		CommonConst.VOICE_TYPE.VOICE_TYPE_TEACHER
	};




	/// <summary>
	/// Part of the UIReceiver interface; this panel keeps no state that needs resetting here.
	/// </summary>
	public void UIReceiverReset ()
	{
	
	}

	/// <summary>
	/// Returns null to the UIReceiver interface instead of naming another GameObject.
	/// </summary>
	public GameObject getDelegateUIReceiver ()
	{
		return null;
	}


	/// <summary>
	/// Loads the shared text dictionary on first use, then closes the large image, which also hides
	/// voiceBT, so the panel always starts with both closed.
	/// </summary>
	void Awake ()
	{
		if (textDict == null)
		{
			textDict = new GetText ("parts_carddetail"); 		
		}

	
		// 大カード画像表示部
		this.LargeCardDisp(false);
	}
	
	/// <summary>
	/// Runs every frame and hides voiceBT whenever it is active while the large image is closed,
	/// whatever turned it on, so the button can show only together with the large card.
	/// </summary>
	void Update ()
	{
		// サウンドボタンの表示
		if (voiceBT != null && isLargeCardDisp == false && voiceBT.activeSelf == true)
		{
			voiceBT.SetActive(false);
		}
	}

	/// <summary>
	/// Closes the large image on disable so the panel does not come back with it already open when
	/// it is enabled again.
	/// </summary>
	void OnDisable()
	{
		// 画像だけの表示をクロージング
		this.LargeCardDisp(false);
	}
	
	/// <summary>
	/// The fields are assigned before setPanel because every fill routine reads them. setLargeCard
	/// primes the large view and LargeCardDisp(false) keeps it hidden until the card is tapped.
	/// </summary>
	public void setItem (MPlayerCard data)
	{
		playerCard = data;
		card = playerCard.Card;
		charactor = playerCard.Charactor;
		buildupmaterial = null;
		this.is_new = false;
		this._isLeader = false;
		setPanel ();

		// カード大画像
		this.setLargeCard(data);
		this.LargeCardDisp(false);

		// コレクションなどで適用対象でないと表示更新の動作してませんでした
		lwfParts.ForceExec();
	}

	/// <summary>
	/// リーダーか否か
	/// </summary>
	/// <param name="data"></param>
	/// <param name="isLeader"></param>
	public void setItem (MPlayerCard data, bool isLeader)
	{		
		playerCard = data;
		card = playerCard.Card;
		charactor = playerCard.Charactor;
		buildupmaterial = null;
		this.is_new = false;
		// The only overload that can turn on the leader mark; setPanel reads this flag through
		// setPanelNomal.
		this._isLeader = isLeader;
		setPanel ();
		
		// カード大画像
		this.setLargeCard(data);
		this.LargeCardDisp(false);
		// コレクションなどで適用対象でないと表示更新の動作してませんでした
		lwfParts.ForceExec();		
	}
	
	/// <summary>
	/// With no player data, playerCard is null; in the gacha routines level, rank and skill levels
	/// then show fixed starting values. _is_new feeds the new-card label.
	/// </summary>
	public void setItem (MCard data, bool _is_new = false)
	{	
		playerCard = null;
		card = data;
		charactor = data.Charactor;
		buildupmaterial = null;
		this.is_new = _is_new;
		this._isLeader = false;
		setPanel ();
		
		// カード大画像
		this.setLargeCard (card);
		this.LargeCardDisp(false);
		// コレクションなどで適用対象でないと表示更新の動作してませんでした
		lwfParts.ForceExec();	
	}
	
	/// <summary>
	/// card and charactor become null, so in gacha modes setPanel and clearScreen take the teacher
	/// branches, e_soundPlayBT plays nothing, and LargeCardDisp never shows voiceBT.
	/// </summary>
	public void setItem (MBuildupMaterial data, bool _is_new = false)
	{		
		playerCard = null;
		card = null;
		charactor = null;
		buildupmaterial = data;
		this.is_new = _is_new;
		this._isLeader = false;
		setPanel ();
		
		// カード大画像
		this.setLargeCard (data);
		this.LargeCardDisp(false);
		// コレクションなどで適用対象でないと表示更新の動作してませんでした
		lwfParts.ForceExec();
	}
	
	/// <summary>
	/// Uses the same panelType and card tests as setPanel, so it blanks the layout that the last
	/// setItem filled.
	/// </summary>
	public void clearScreen ()
	{
		switch (panelType) {
		case PANEL_TYPE.TYPE_NOMAL:
			clearPanelNomal ();
			break;
		case PANEL_TYPE.TYPE_GACHA_RESULT:
			if (card != null)
			{
				clearPanelGachaResult ();
			}
			else
			{
				clearPanelGachaResultTeacher ();
			}
			break;
		case PANEL_TYPE.TYPE_GACHA_DETAIL:
			if (card != null)
			{
				clearPanelGachaDetail ();
			}
			else
			{
				clearPanelGachaDetailTeacher ();
			}			
			break;
		default:
			clearPanelNomal ();
			break;
		}
	}
	
	/// <summary>
	/// Jumps cardDetailMC to the frame label for the tab and marks exactly one of the three tab
	/// movies as selected.
	/// </summary>
	public void switchTab (MODE_TAB mode)
	{
		switch (mode) {
		case MODE_TAB.TAB_STATUS:
			lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("statusScreen");
			lwfParts.setMovieSelected ("tabStatusMC", true);
			lwfParts.setMovieSelected ("tabProfileMC", false);
			lwfParts.setMovieSelected ("tabSerifMC", false);
			break;
		case MODE_TAB.TAB_PROFILE:
			lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("profileScreen");
			lwfParts.setMovieSelected ("tabStatusMC", false);
			lwfParts.setMovieSelected ("tabProfileMC", true);
			lwfParts.setMovieSelected ("tabSerifMC", false);
			break;
		case MODE_TAB.TAB_SERIF:
			lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("serifScreen");
			lwfParts.setMovieSelected ("tabStatusMC", false);
			lwfParts.setMovieSelected ("tabProfileMC", false);
			lwfParts.setMovieSelected ("tabSerifMC", true);
			// The serif tab hides pagerMC again each time it is opened.
			LWF.Movie serif = lwfParts.lwfSearchMovieInstance ("pagerMC");
			serif.SetVisible (false);
			break;
		default:
			break;
		}
		
		// Runs the movie at once so the frame jump and selection changes take effect before later
		// lookups and before the next draw.
		lwfParts.lwfObject.lwf.ForceExec ();
	}
	
	/// <summary>
	/// The gacha detail and teacher branches do not call switchTab; their fill routines jump
	/// cardDetailMC themselves, to frame 1 or to "teacher".
	/// </summary>
	void setPanel ()
	{
		switch (panelType) {
		case PANEL_TYPE.TYPE_NOMAL:
			switchTab (MODE_TAB.TAB_STATUS);
			setPanelNomal ();
			break;
		case PANEL_TYPE.TYPE_GACHA_RESULT:
			if (card != null) 
			{
				switchTab (MODE_TAB.TAB_STATUS);
				setPanelGachaResult ();
			}
			else
			{
				setPanelGachaResultTeacher (); // acceptがない
			}

			break;
		case PANEL_TYPE.TYPE_GACHA_DETAIL:
			if (card != null)
			{
				setPanelGachaDetail ();
			}
			else
			{
				setPanelGachaDetailTeacher (); // acceptがない
			}			
			break;
		default:
			setPanelNomal ();
			break;
		}
	}
	
	/// <summary>
	/// Fills the three skill slots from playerCard. A slot is turned "on" and filled only when its
	/// level in playerCard.Data is above 0, otherwise it is turned "off". Growth text and gauge are
	/// written only in TYPE_NOMAL.
	/// </summary>
	void setSkill ()
	{
		LWF.Movie skillMC = lwfParts.lwfSearchMovieInstance ("skillMC");
		skillMC.GotoAndStop ("info_off");
		
		this._skillInfo = SKILL_INFO.SKILL_NONE;
		

		LWF.Movie frontMC = lwfParts.lwfSearchMovieInstance ("frontSkillMC");
		LWF.Movie backMC = lwfParts.lwfSearchMovieInstance ("backSkillMC");
		LWF.Movie supportMC = lwfParts.lwfSearchMovieInstance ("supportSkillMC");

		// サポートスキル
		if (playerCard.Data ["ability_level"].ToInt () > 0) {
			supportMC.GotoAndStop("on");
			// The icon name "0_skillIcon" is searched inside supportMC, so the three slots share
			// one name but each gets its own icon.
			lwfParts.SetTexture ("0_skillIcon", playerCard.Card.Skill.GetParamTypeThumbnailPath (ImageSize.Small), supportMC);
			lwfParts.SetText ("text_skillLv_support", playerCard.Data ["ability_level"].ToString ());
			// Name label combines skill name and level, so ability_level 3 gives "<name> Lv.3".
			lwfParts.SetTextFit ("text_skillName_support", playerCard.Card.Skill.Name + " Lv." + playerCard.Data ["ability_level"].ToString ());
			if (this.panelType == PANEL_TYPE.TYPE_NOMAL)
			{
				// The same progress value feeds both the label and a bar with maximum 100, so 40
				// gives "40%" and a bar filled to 40/100.
				int tmp = playerCard.Data["ability_exp_progress"].ToInt();
				lwfParts.SetText ("text_skillGrowth_support", tmp + "%");
				lwfParts.SetBar ("skillGaugeMC_support", tmp, 100);
			}
			lwfParts.SetTextFit ("text_skillExplanation_support_2", playerCard.Card.Skill.Description);
		} else {
			supportMC.GotoAndStop("off");
		}
		
		// フロントスキル
		if (playerCard.Data ["front_ability_level"].ToInt () > 0) {
			frontMC.GotoAndStop("on");
			lwfParts.SetTexture ("0_skillIcon", playerCard.Card.FrontSkill.GetParamTypeThumbnailPath (ImageSize.Small), frontMC);
			lwfParts.SetText ("text_skillLv_front", playerCard.Data ["front_ability_level"].ToString ());
			lwfParts.SetTextFit ("text_skillName_front", playerCard.Card.FrontSkill.Name + " Lv." + playerCard.Data ["front_ability_level"].ToString ());
			if (this.panelType == PANEL_TYPE.TYPE_NOMAL)
			{
				int tmp = playerCard.Data["front_ability_exp_progress"].ToInt();
				lwfParts.SetText ("text_skillGrowth_front", tmp + "%");
				lwfParts.SetBar ("skillGaugeMC_front", tmp, 100);
			}
			lwfParts.SetTextFit ("text_skillExplanation_front_1", playerCard.Card.FrontSkill.EffectText);			
			lwfParts.SetTextFit ("text_skillExplanation_front_2", playerCard.Card.FrontSkill.Description);
			lwfParts.SetTextFit ("text_skillExplanation_front_3", playerCard.Card.FrontSkill.InfoText);	

		} else {
			frontMC.GotoAndStop("off");
		}
		
		// バックスキル
		if (playerCard.Data ["back_ability_level"].ToInt () > 0) {
			backMC.GotoAndStop("on");
			lwfParts.SetTexture ("0_skillIcon", playerCard.Card.BackSkill.GetParamTypeThumbnailPath (ImageSize.Small), backMC);
			lwfParts.SetText ("text_skillLv_back", playerCard.Data ["back_ability_level"].ToString ());
			lwfParts.SetTextFit ("text_skillName_back", playerCard.Card.BackSkill.Name + " Lv." + playerCard.Data ["back_ability_level"].ToString ());
			if (this.panelType == PANEL_TYPE.TYPE_NOMAL)
			{
				int tmp = playerCard.Data["back_ability_exp_progress"].ToInt();
				lwfParts.SetText ("text_skillGrowth_back", tmp + "%");
				lwfParts.SetBar ("skillGaugeMC_back", tmp, 100);
			}	
			lwfParts.SetTextFit ("text_skillExplanation_back_1", playerCard.Card.BackSkill.EffectText);		
			lwfParts.SetTextFit ("text_skillExplanation_back_2", playerCard.Card.BackSkill.Description);
			lwfParts.SetTextFit ("text_skillExplanation_back_3", playerCard.Card.BackSkill.InfoText);
		} else {
			backMC.GotoAndStop("off");
		}
		
		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
	}
	

	/// <summary>
	/// Like setSkill but reads master card data: a slot is "on" when its skill id is above 0, and
	/// it always shows level 1 with 0% growth and an empty gauge, whatever the panel type.
	/// </summary>
	void setSkillFromCard ()
	{
		LWF.Movie skillMC = lwfParts.lwfSearchMovieInstance ("skillMC");
		skillMC.GotoAndStop ("info_off");
		
		this._skillInfo = SKILL_INFO.SKILL_NONE;
		
		LWF.Movie frontMC = lwfParts.lwfSearchMovieInstance ("frontSkillMC");
		LWF.Movie backMC = lwfParts.lwfSearchMovieInstance ("backSkillMC");
		LWF.Movie supportMC = lwfParts.lwfSearchMovieInstance ("supportSkillMC");
		
		// サポートスキル
		if (card.Data ["nskill_id"].ToInt () > 0) 
		{
			supportMC.GotoAndStop("on");
			lwfParts.SetTexture ("0_skillIcon", card.Skill.GetParamTypeThumbnailPath (ImageSize.Small), supportMC);
			lwfParts.SetText ("text_skillLv_support", "1");
			lwfParts.SetTextFit ("text_skillName_support", card.Skill.Name + " Lv.1");
			
			// Fixed 0, so the label reads "0%" and the gauge is at 0/100.
			int tmp = 0;
			lwfParts.SetText ("text_skillGrowth_support", tmp + "%");
			lwfParts.SetBar ("skillGaugeMC_support", tmp, 100);
			lwfParts.SetTextFit ("text_skillExplanation_support_2", card.Skill.Description);
		} 
		else 
		{
			supportMC.GotoAndStop("off");
		}
		
		// フロントスキル
		if (card.Data ["fskill_id"].ToInt () > 0) 
		{
			frontMC.GotoAndStop("on");
			lwfParts.SetTexture ("0_skillIcon", card.FrontSkill.GetParamTypeThumbnailPath (ImageSize.Small), frontMC);
			lwfParts.SetText ("text_skillLv_front", "1");
			lwfParts.SetTextFit ("text_skillName_front", card.FrontSkill.Name + " Lv.1");

			int tmp = 0;
			lwfParts.SetText ("text_skillGrowth_front", tmp + "%");
			lwfParts.SetBar ("skillGaugeMC_front", tmp, 100);			

			lwfParts.SetTextFit ("text_skillExplanation_front_1", card.FrontSkill.EffectText);			
			lwfParts.SetTextFit ("text_skillExplanation_front_2", card.FrontSkill.Description);
			lwfParts.SetTextFit ("text_skillExplanation_front_3", card.FrontSkill.InfoText);

		} 
		else 
		{
			frontMC.GotoAndStop("off");
		}
		
		// バックスキル
		if (card.Data ["bskill_id"].ToInt () > 0) 
		{
			backMC.GotoAndStop("on");
			lwfParts.SetTexture ("0_skillIcon", card.BackSkill.GetParamTypeThumbnailPath (ImageSize.Small), backMC);
			lwfParts.SetText ("text_skillLv_back", "1");
			lwfParts.SetTextFit ("text_skillName_back", card.BackSkill.Name + " Lv.1");

			int tmp = 0;
			lwfParts.SetText ("text_skillGrowth_back", tmp + "%");
			lwfParts.SetBar ("skillGaugeMC_back", tmp, 100);			

			lwfParts.SetTextFit ("text_skillExplanation_back_1", card.BackSkill.EffectText);
			lwfParts.SetTextFit ("text_skillExplanation_back_2", card.BackSkill.Description);
			lwfParts.SetTextFit ("text_skillExplanation_back_3", card.BackSkill.InfoText);
		} 
		else 
		{
			backMC.GotoAndStop("off");
		}

		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
	}
	
	/// <summary>
	/// Draws the full status, profile and serif pages for a player card; it reads playerCard, card
	/// via playerCard.Card, and charactor, so all three must be set.
	/// </summary>
	void setPanelNomal ()
	{
		// Subject bonuses are read first and shown beside the matching stats only when positive.
		int bonus_int = playerCard.Data ["subject_bonus_int"].ToInt ();
		int bonus_vit = playerCard.Data ["subject_bonus_vit"].ToInt ();
		int bonus_chr = playerCard.Data ["subject_bonus_chr"].ToInt ();

		// カード
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (true);
		lwfParts.SetTexture ("_card480", playerCard.GetImagePath (ImageSize.Short));

		// リーダマーク
		LWF.Movie leadermark = lwfParts.lwfSearchMovieInstance ("leaderMarkMC");
		if (this._isLeader == true)
		{
			leadermark.SetVisible(true);	
		}
		else
		{
			leadermark.SetVisible(false);
		}
		
		lwfParts.SetTextFit ("text_name", playerCard.Card.Name);
		lwfParts.SetText ("text_level", playerCard.Data ["level"].ToString ());
		lwfParts.SetText ("text_cost", playerCard.Data ["cost"].ToString ());
		lwfParts.SetText ("text_growth", playerCard.Data ["exp_progress"].ToString () + "%");
		lwfParts.SetText ("text_rank", playerCard.Data ["rank_id"].ToString ());
		lwfParts.SetText ("text_sports", playerCard.Data ["p_vit"].ToString ());
		lwfParts.SetText ("text_knowledge", playerCard.Data ["p_int"].ToString ());
		lwfParts.SetText ("text_sense", playerCard.Data ["p_chr"].ToString ());
		// The bonus labels are blanked first, so a bonus of 0 or less leaves no stale "(+n)" from
		// an earlier card.
		lwfParts.SetText ("text_sports_puls", string.Empty);
		lwfParts.SetText ("text_knowledge_puls", string.Empty);
		lwfParts.SetText ("text_sense_puls", string.Empty);

		// ボーナス文字の表示
		if (bonus_vit > 0) {
			// A bonus of 12 shows as "(+12)".
			lwfParts.SetText ("text_sports_puls", "(+" + bonus_vit + ")");
		}
		if (bonus_int > 0) {
			lwfParts.SetText ("text_knowledge_puls", "(+" + bonus_int + ")");
		}
		if (bonus_chr > 0) {
			lwfParts.SetText ("text_sense_puls", "(+" + bonus_chr + ")");
		}
		
		// Subject icons come from the character, not the card; the id is appended to
		// IMAGE_PATH_SUBJECT_SMALL.
		lwfParts.SetTexture ("_goodSubjectIcon", IMAGE_PATH_SUBJECT_SMALL + charactor.Data ["good_subject_id"].ToString ());
		lwfParts.SetTexture ("_badSubjectIcon", IMAGE_PATH_SUBJECT_SMALL + charactor.Data ["bad_subject_id"].ToString ());
		
		// 覚醒ゲージの表示
		lwfParts.SetBar ("kakuseiGaugeMC", playerCard.Data ["rank_progress"].ToInt (), 1000);

		// スキルの履歴を表示
		setSkill ();
		
		// プロフィール表示
		lwfParts.SetText ("text_schoolName", charactor.Text ["GROUP_NAME"]);
		lwfParts.SetText ("text_class", charactor.Text ["CLASS_NAME"]);
		lwfParts.SetText ("text_birthday", charactor.Text ["BIRTHDAY"]);
		lwfParts.SetText ("text_blood", charactor.Text ["BLOOD_TYPE"]);
		lwfParts.SetText ("text_height", charactor.Text ["HEIGHT"]);
		lwfParts.SetText ("text_studentNumber", charactor.Data ["student_number"].ToString ());
		lwfParts.SetText ("text_constellation", charactor.Text ["CONSTELLATION"]);
		lwfParts.SetText ("text_comeFrom", charactor.Text ["BIRTHPLACE_DETAIL"]);
		lwfParts.SetText ("text_weight", charactor.Text ["WEIGHT"]);
		lwfParts.SetText ("text_size", charactor.Text ["SIZE"]);
		lwfParts.SetText ("text_belong", charactor.Text ["CLUB_CATEGORY"]);
		lwfParts.SetText ("text_interest", charactor.Data ["hobby_text"].ToString ());
		lwfParts.SetText ("text_favorite", charactor.Data ["favorite_text"].ToString ());
		
		// 台詞表示
		lwfParts.SetText ("text_serif", getRankText());
		// The serif line comes from getRankText; the page label is blanked and the pager hidden,
		// so only one serif is shown.
		lwfParts.SetText ("text_serifPage", string.Empty);
		LWF.Movie pager = lwfParts.lwfSearchMovieInstance ("pagerMC");
		pager.SetVisible (false);
		
		// タブの初期設定
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("statusScreen");
		// The tab state is reset directly instead of through switchTab, so no lwf ForceExec runs
		// here.
		lwfParts.setMovieSelected ("tabStatusMC", true);
		lwfParts.setMovieSelected ("tabProfileMC", false);
		lwfParts.setMovieSelected ("tabSerifMC", false);
	}
	
	/// <summary>
	/// Hides the card image and leader mark and blanks the status, profile and serif texts, then
	/// returns to the status tab. The skill slot movies themselves are not changed.
	/// </summary>
	void clearPanelNomal ()
	{
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (false);
		LWF.Movie leadermark = lwfParts.lwfSearchMovieInstance ("leaderMarkMC");
		leadermark.SetVisible (false);		
		lwfParts.SetText ("text_name", string.Empty);
		lwfParts.SetText ("text_level", string.Empty);
		lwfParts.SetText ("text_cost", string.Empty);
		lwfParts.SetText ("text_growth", string.Empty);
		lwfParts.SetText ("text_rank", string.Empty);
		lwfParts.SetText ("text_sports", string.Empty);
		lwfParts.SetText ("text_sports_puls", string.Empty);
		lwfParts.SetText ("text_knowledge", string.Empty);
		lwfParts.SetText ("text_knowledge_puls", string.Empty);
		lwfParts.SetText ("text_sense", string.Empty);
		lwfParts.SetText ("text_sense_puls", string.Empty);
		lwfParts.SetText ("text_skillName", string.Empty);
		lwfParts.SetText ("text_skillExplanation", string.Empty);
		lwfParts.SetText ("text_schoolName", string.Empty);
		lwfParts.SetText ("text_class", string.Empty);
		lwfParts.SetText ("text_birthday", string.Empty);
		lwfParts.SetText ("text_blood", string.Empty);
		lwfParts.SetText ("text_height", string.Empty);
		lwfParts.SetText ("text_studentNumber", string.Empty);
		lwfParts.SetText ("text_constellation", string.Empty);
		lwfParts.SetText ("text_comeFrom", string.Empty);
		lwfParts.SetText ("text_weight", string.Empty);
		lwfParts.SetText ("text_size", string.Empty);
		lwfParts.SetText ("text_belong", string.Empty);
		lwfParts.SetText ("text_interest", string.Empty);
		lwfParts.SetText ("text_favorite", string.Empty);
		lwfParts.SetText ("text_serif", string.Empty);
		lwfParts.SetText ("text_serifPage", string.Empty);
		
		LWF.Movie pager = lwfParts.lwfSearchMovieInstance ("pagerMC");
		pager.SetVisible (false);
		
		// タブの初期設定
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("statusScreen");
		lwfParts.setMovieSelected ("tabStatusMC", true);
		lwfParts.setMovieSelected ("tabProfileMC", false);
		lwfParts.setMovieSelected ("tabSerifMC", false);
	}
	
	/// <summary>
	/// Draws a master card as a newly obtained one: level "1", growth "0%", rank "1", image from
	/// GetImagePath(ImageSize.Medium, 1), and skills through setSkillFromCard. The good and bad
	/// subject names are also written as text.
	/// </summary>
	void setPanelGachaResult ()
	{
		// カード
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (true);
		lwfParts.SetTexture ("_card480", this.card.GetImagePath (ImageSize.Medium, 1));
		lwfParts.SetTextFit ("text_name", this.card.Name);
		lwfParts.SetText ("text_level", "1");
		lwfParts.SetText ("text_cost", this.card.Data ["cost"].ToString ());
		lwfParts.SetText ("text_growth", "0%");
		lwfParts.SetText ("text_rank", "1");
		lwfParts.SetText ("text_sports", this.card.Data ["p_vit"].ToString ());
		lwfParts.SetText ("text_knowledge", this.card.Data ["p_int"].ToString ());
		lwfParts.SetText ("text_sense", this.card.Data ["p_chr"].ToString ());
		lwfParts.SetTexture ("_goodSubjectIcon", IMAGE_PATH_SUBJECT_SMALL + charactor.Data ["good_subject_id"].ToString ());
		lwfParts.SetTexture ("_badSubjectIcon", IMAGE_PATH_SUBJECT_SMALL + charactor.Data ["bad_subject_id"].ToString ());
		lwfParts.SetText ("text_goodSubject", charactor.Text ["GOOD_SUBJECT"]);
		lwfParts.SetText ("text_badSubject", charactor.Text ["BAD_SUBJECT"]);
		
		// スキルの履歴を表示
		setSkillFromCard ();
		
		// プロフィール表示
		lwfParts.SetText ("text_schoolName", charactor.Text ["GROUP_NAME"]);
		lwfParts.SetText ("text_class", charactor.Text ["CLASS_NAME"]);
		lwfParts.SetText ("text_birthday", charactor.Text ["BIRTHDAY"]);
		lwfParts.SetText ("text_blood", charactor.Text ["BLOOD_TYPE"]);
		lwfParts.SetText ("text_height", charactor.Text ["HEIGHT"]);
		lwfParts.SetText ("text_studentNumber", charactor.Data ["student_number"].ToString ());
		lwfParts.SetText ("text_constellation", charactor.Text ["CONSTELLATION"]);
		lwfParts.SetText ("text_comeFrom", charactor.Text ["BIRTHPLACE_DETAIL"]);
		lwfParts.SetText ("text_weight", charactor.Text ["WEIGHT"]);
		lwfParts.SetText ("text_size", charactor.Text ["SIZE"]);
		lwfParts.SetText ("text_belong", charactor.Text ["CLUB_CATEGORY"]);
		lwfParts.SetText ("text_interest", charactor.Data ["hobby_text"].ToString ());
		lwfParts.SetText ("text_favorite", charactor.Data ["favorite_text"].ToString ());

		// 台詞表示
		lwfParts.SetText ("text_serif", getRankText());
		lwfParts.SetText ("text_serifPage", string.Empty);
		// Runs the movie after the text updates and before pagerMC is looked up and hidden.
		lwfParts.lwfObject.lwf.ForceExec ();
		LWF.Movie pager = lwfParts.lwfSearchMovieInstance ("pagerMC");
		pager.SetVisible (false);
		
		// タブの初期設定
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("statusScreen");
		lwfParts.setMovieSelected ("tabStatusMC", true);
		lwfParts.setMovieSelected ("tabProfileMC", false);
		lwfParts.setMovieSelected ("tabSerifMC", false);
		
		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
		
		// 新規カードのラベル表示
		LWF.Movie newLabel = lwfParts.lwfSearchMovieInstance ("noticeNewMC");
		// The new-card label follows is_new, which only the MCard and MBuildupMaterial overloads
		// can set.
		newLabel.SetVisible (this.is_new);
	}
	
	/// <summary>
	/// Blanks the same fields setPanelGachaResult fills, hides the card, the leader mark and the
	/// new label, and returns to the status tab.
	/// </summary>
	void clearPanelGachaResult ()
	{
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (false);
		LWF.Movie leadermark = lwfParts.lwfSearchMovieInstance ("leaderMarkMC");
		leadermark.SetVisible (false);
		
		lwfParts.SetText ("text_name", string.Empty);
		lwfParts.SetText ("text_level", string.Empty);
		lwfParts.SetText ("text_cost", string.Empty);
		lwfParts.SetText ("text_growth", string.Empty);
		lwfParts.SetText ("text_rank", string.Empty);
		lwfParts.SetText ("text_sports", string.Empty);
		lwfParts.SetText ("text_knowledge", string.Empty);
		lwfParts.SetText ("text_sense", string.Empty);
		lwfParts.SetText ("text_goodSubject", string.Empty);
		lwfParts.SetText ("text_badSubject", string.Empty);
		lwfParts.SetText ("text_skillName", string.Empty);
		lwfParts.SetText ("text_skillExplanation", string.Empty);
		lwfParts.SetText ("text_schoolName", string.Empty);
		lwfParts.SetText ("text_class", string.Empty);
		lwfParts.SetText ("text_birthday", string.Empty);
		lwfParts.SetText ("text_blood", string.Empty);
		lwfParts.SetText ("text_height", string.Empty);
		lwfParts.SetText ("text_studentNumber", string.Empty);
		lwfParts.SetText ("text_constellation", string.Empty);
		lwfParts.SetText ("text_comeFrom", string.Empty);
		lwfParts.SetText ("text_weight", string.Empty);
		lwfParts.SetText ("text_size", string.Empty);
		lwfParts.SetText ("text_belong", string.Empty);
		lwfParts.SetText ("text_interest", string.Empty);
		lwfParts.SetText ("text_favorite", string.Empty);
		lwfParts.SetText ("text_serif", string.Empty);
		lwfParts.SetText ("text_serifPage", string.Empty);
		
		LWF.Movie pager = lwfParts.lwfSearchMovieInstance ("pagerMC");
		pager.SetVisible (false);
		
		// タブの初期設定
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("statusScreen");
		lwfParts.setMovieSelected ("tabStatusMC", true);
		lwfParts.setMovieSelected ("tabProfileMC", false);
		lwfParts.setMovieSelected ("tabSerifMC", false);
		
		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
		
		LWF.Movie newLabel = lwfParts.lwfSearchMovieInstance ("noticeNewMC");
		newLabel.SetVisible (false);
	}
	
	/// <summary>
	/// Jumps cardDetailMC by frame number instead of by label, then fills only the card image,
	/// name, level "1", cost, three stats, subject icons and skill slots; no profile, serif or tab
	/// state is set.
	/// </summary>
	void setPanelGachaDetail ()
	{
		// 画面モード
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop (1);
		
		// カード
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (true);
		lwfParts.SetTexture ("_card480", this.card.GetImagePath (ImageSize.Medium, 1));
		lwfParts.SetTextFit ("text_name", this.card.Name);
		lwfParts.SetText ("text_level", "1");
		lwfParts.SetText ("text_cost", this.card.Data ["cost"].ToString ());
		lwfParts.SetText ("text_sports", this.card.Data ["p_vit"].ToString ());
		lwfParts.SetText ("text_knowledge", this.card.Data ["p_int"].ToString ());
		lwfParts.SetText ("text_sense", this.card.Data ["p_chr"].ToString ());
		lwfParts.SetTexture ("_goodSubjectIcon", IMAGE_PATH_SUBJECT_SMALL + charactor.Data ["good_subject_id"].ToString ());
		lwfParts.SetTexture ("_badSubjectIcon", IMAGE_PATH_SUBJECT_SMALL + charactor.Data ["bad_subject_id"].ToString ());
		
		// スキルの履歴を表示
		setSkillFromCard ();
		
		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
	}
	
	/// <summary>
	/// Counterpart of setPanelGachaDetail; it jumps to the same frame 1 before blanking.
	/// </summary>
	void clearPanelGachaDetail ()
	{
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop (1);
		
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (false);
		
		lwfParts.SetTextFit ("text_name", string.Empty);
		lwfParts.SetText ("text_level", string.Empty);
		lwfParts.SetText ("text_cost", string.Empty);
		lwfParts.SetText ("text_sports", string.Empty);
		lwfParts.SetText ("text_knowledge", string.Empty);
		lwfParts.SetText ("text_sense", string.Empty);
		lwfParts.SetText ("text_skillName", string.Empty);
		lwfParts.SetText ("text_skillExplanation", string.Empty);
		
		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
	}
	
	/// <summary>
	/// Build-up material layout: jumps to the "teacher" frame and shows the image, the name and the
	/// material's "comment" in the serif field, plus the new label from is_new.
	/// </summary>
	void setPanelGachaResultTeacher ()
	{
		// 画面モード
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("teacher");
		
		// カード
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (true);
		lwfParts.SetTexture ("_card480", this.buildupmaterial.GetImagePath (ImageSize.Medium));
		lwfParts.SetTextFit ("text_name", this.buildupmaterial.Name);
		lwfParts.SetText ("text_serif", this.buildupmaterial.Data ["comment"].ToString ());
		
		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
		
		// 新規カードのラベル表示
		LWF.Movie newLabel = lwfParts.lwfSearchMovieInstance ("noticeNewMC");
		newLabel.SetVisible (this.is_new);
	}
	
	/// <summary>
	/// Counterpart of setPanelGachaResultTeacher; it also hides the new label.
	/// </summary>
	void clearPanelGachaResultTeacher ()
	{
		// 画面モード
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("teacher");
		
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (false);
		
		lwfParts.SetTextFit ("text_name", string.Empty);
		lwfParts.SetText ("text_serif", string.Empty);
		
		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
		
		LWF.Movie newLabel = lwfParts.lwfSearchMovieInstance ("noticeNewMC");
		newLabel.SetVisible (false);
	}
	
	/// <summary>
	/// Same as setPanelGachaResultTeacher but without the new-card label.
	/// </summary>
	void setPanelGachaDetailTeacher ()
	{
		// 画面モード
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("teacher");
		
		// カード
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (true);
		lwfParts.SetTexture ("_card480", this.buildupmaterial.GetImagePath (ImageSize.Medium));
		lwfParts.SetTextFit ("text_name", this.buildupmaterial.Name);
		lwfParts.SetText ("text_serif", this.buildupmaterial.Data ["comment"].ToString ());
		
		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
	}
	
	/// <summary>
	/// Counterpart of setPanelGachaDetailTeacher; it jumps to the "teacher" frame before blanking.
	/// </summary>
	void clearPanelGachaDetailTeacher ()
	{
		// 画面モード
		lwfParts.lwfSearchMovieInstance ("cardDetailMC").GotoAndStop ("teacher");
		
		LWF.Movie card = lwfParts.lwfSearchMovieInstance ("cardMC");
		card.SetVisible (false);
		
		lwfParts.SetTextFit ("text_name", string.Empty);
		lwfParts.SetText ("text_serif", string.Empty);
		
		// とっこヴぁーが削除された時、こっちを削除
		lwfParts.lwfSearchMovieInstance ("tokkouMC").SetVisible (false);
	}
	
	/// <summary>
	/// Joins the three visual categories with spaces on the first line and the three personality
	/// categories on the second, e.g. "A B C\nD E F".
	/// </summary>
	string getAttributeString ()
	{
		string visual1 = charactor.Text ["VISUAL_CATEGORY_1"];
		string visual2 = charactor.Text ["VISUAL_CATEGORY_2"];
		string visual3 = charactor.Text ["VISUAL_CATEGORY_3"];
	
		string personality1 = charactor.Text ["PERSONALITY_CATEGORY_1"];
		string personality2 = charactor.Text ["PERSONALITY_CATEGORY_2"];
		string personality3 = charactor.Text ["PERSONALITY_CATEGORY_3"];

		return visual1 + " " + visual2 + " " + visual3 + "\n" + personality1 + " " + personality2 + " " + personality3;
	}
	
	/// <summary>
	/// Writes the same six category texts into separate labels instead of one joined string.
	/// </summary>
	void setAttributeString ()
	{
		string visual1 = charactor.Text ["VISUAL_CATEGORY_1"];
		string visual2 = charactor.Text ["VISUAL_CATEGORY_2"];
		string visual3 = charactor.Text ["VISUAL_CATEGORY_3"];

		string personality1 = charactor.Text ["PERSONALITY_CATEGORY_1"];
		string personality2 = charactor.Text ["PERSONALITY_CATEGORY_2"];
		string personality3 = charactor.Text ["PERSONALITY_CATEGORY_3"];
		
		lwfParts.SetText ("text_visual1", visual1);
		lwfParts.SetText ("text_visual2", visual2);
		lwfParts.SetText ("text_visual3", visual3);
		lwfParts.SetText ("text_personality1", personality1);
		lwfParts.SetText ("text_personality2", personality2);
		lwfParts.SetText ("text_personality3", personality3);
	}
	
	/// <summary>
	/// Blanks the six labels that setAttributeString fills.
	/// </summary>
	void clearAttributeString ()
	{
		lwfParts.SetText ("text_visual1", string.Empty);
		lwfParts.SetText ("text_visual2", string.Empty);
		lwfParts.SetText ("text_visual3", string.Empty);
		lwfParts.SetText ("text_personality1", string.Empty);
		lwfParts.SetText ("text_personality2", string.Empty);
		lwfParts.SetText ("text_personality3", string.Empty);
	}



	/// <summary>
	/// Maps a card rank to one of three flavor keys: ranks below 3 use 1, ranks 3–4 use 3, and 5 or
	/// above use 5. With no playerCard it uses 1. For example rank_id 4 gives "flavor_r3". It reads
	/// this.card, so it is called only from routines that need card set.
	/// </summary>
	string getRankText()
	{
		int serifRank = 0;
		if (this.playerCard != null)
		{			
			int rank = this.playerCard.Data["rank_id"].ToInt();
			
			if (rank < 3)
			{
				serifRank = 1;
			}
			else if (rank < 5)
			{
				serifRank = 3;
			}
			else
			{
				serifRank = 5;
			}
		}
		else
		{
			// 一度手持ちに入れないと表示されない
			serifRank = 1;
		}

		string key = "flavor_r" + serifRank.ToString();
		return this.card.Data[key].ToString();
	}

	
	// ステータスタブ
	void e_tabStatusBT (UIEvent ev)
	{
		// Plays the button feedback, switches to the status tab, then redraws the skill slots. In
		// gacha result mode they come from master card data, otherwise from playerCard.
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		switchTab (MODE_TAB.TAB_STATUS);
		if (panelType == PANEL_TYPE.TYPE_GACHA_RESULT) {
			setSkillFromCard ();
		} else {
			setSkill ();
		}
	}
	
	// プロフィールタブ
	void e_tabProfileBT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		switchTab (MODE_TAB.TAB_PROFILE);
	}
	
	// 教師カードの台詞タブ
	void e_tabSerifBT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		switchTab (MODE_TAB.TAB_SERIF);
	}
	
	// 大きいカードの画像
	void e_cardBT (UIEvent ev)
	{
		// Ignores taps while the large image is already open, so the button feedback is not played
		// again.
		if (isLargeCardDisp == true) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton ();	

		LargeCardDisp (true);
	}
	
	// サウンド再生 ドリフトして押しにくいので、大きい画像が表示されてる時のみ押下可
	void e_soundPlayBT (UIEvent ev)
	{
		// キャラクタ情報を持たないカードはボイスボタン押下しても再生しない。
		if (charactor != null) 
		{
			// ボイスリストからランダムでボイス指定
			System.Random rand = new System.Random ();
			// A new System.Random is created on each press; Next(voiceList.Count) yields 0 to 32
			// for the 33 entries, and the chosen type is turned into a path by charactor.
			string voicePath = charactor.GetVoicePath (voiceList [(rand.Next (voiceList.Count))]);
			// The current voice is stopped before the new one starts, so two voices do not
			// overlap.
			Singleton<SoundManager>.instance.stopVoice (- 1);
			Singleton<SoundManager>.instance.playVoice (voicePath, - 1);
		}
	}
	
	/// <summary>
	/// カードの表示制御
	/// </summary>
	/// <param name="isDisp">If set to <c>true</c> is disp.</param>
	void LargeCardDisp(bool isDisp)
	{
		// Closing always hides voiceBT. Opening shows it only when card is set; when card is null,
		// opening leaves voiceBT as it was.
		largeCard.SetActive (isDisp);
		isLargeCardDisp = isDisp;		
		if (voiceBT != null) 
		{
			if (card != null || isDisp == false) 
			{
				voiceBT.SetActive (isDisp);
			}
		}
	}
	
	/// <summary>
	/// カード情報を挿入する
	/// </summary>
	/// <param name="playerCard">Player card.</param>
	private void setLargeCard(MPlayerCard playerCard)
	{
		// 必要情報のみ取出し
		MCard card = playerCard.Card;
		
		// 対象カードの設定
		this.largeCardParts.changeType ((int)CardType.TYPE_CARD, false);
		// Shows the card by its pk at large quality, with the rank taken from the player card's
		// rank_id.
		this.largeCardParts.changeId (card.pk.ToString (), false);
		this.largeCardParts.changeQuality (CardParts.Quality.Large, false);
		this.largeCardParts.changeRank (playerCard.Data["rank_id"].ToInt(), false);

	}
	
	/// <summary>
	/// カード情報を挿入する
	/// </summary>
	/// <param name="card">Card.</param>
	private void setLargeCard(MCard card)
	{
		// 対象カードの設定
		this.largeCardParts.changeType ((int)CardType.TYPE_CARD, false);
		// A master card has no owned rank, so the large view is fixed to Rank1.
		this.largeCardParts.changeId (card.pk.ToString (), false);
		this.largeCardParts.changeQuality (CardParts.Quality.Large, false);
		this.largeCardParts.changeRank (CardParts.Rank.Rank1, false);
		
	}

	private void setLargeCard(MBuildupMaterial material)
	{
		// 対象カードの設定
		this.largeCardParts.changeType ((int)CardType.TYPE_BUILDUP_MATERIAL, false);
		// Build-up materials use their own card type and pk; no rank is set.
		this.largeCardParts.changeId (material.pk.ToString (), false);
		this.largeCardParts.changeQuality (CardParts.Quality.Large, false);
	}

	
	/// <summary>
	/// カード画像を非表示
	/// </summary>
	/// <param name="e">Event.</param>
	void e_hideLargeCard (UIEvent e)
	{
		// Plays button feedback and closes the large image, which also hides voiceBT.
		Singleton<LWFManager>.instance.SetPushedButton ();
		this.LargeCardDisp(false);
	}
	
	
	// スキル表示切替
	void e_skillInfo_frontBT (UIEvent ev)
	{
		// Pressing the front button while the front page is open closes the overlay. From a closed
		// overlay it jumps to "info_on" and runs the movie before skillInfoMC is searched. When
		// another page is open it only changes the page. Example: NONE → press → FRONT, press
		// again → NONE.
		if (this._skillInfo == SKILL_INFO.SKILL_FRONT) {
			LWF.Movie skillMC = lwfParts.lwfSearchMovieInstance ("skillMC");
			skillMC.GotoAndStop ("info_off");
			this._skillInfo = SKILL_INFO.SKILL_NONE;
		} else {
			LWF.Movie skillMC = lwfParts.lwfSearchMovieInstance ("skillMC");
			if (this._skillInfo == SKILL_INFO.SKILL_NONE) {
				skillMC.GotoAndStop ("info_on");
				lwfParts.lwfObject.lwf.ForceExec ();
			}
			
			LWF.Movie info = skillMC.SearchMovieInstance ("skillInfoMC", true);
			info.GotoAndStop ("front");
			this._skillInfo = SKILL_INFO.SKILL_FRONT;
		}
	}
	
	// スキル表示切替
	void e_skillInfo_backBT (UIEvent ev)
	{
		// Same toggle as the front handler but for the "back" page: a repeat press closes, and a
		// press from another page switches without reopening.
		if (this._skillInfo == SKILL_INFO.SKILL_BACK) {
			LWF.Movie skillMC = lwfParts.lwfSearchMovieInstance ("skillMC");
			skillMC.GotoAndStop ("info_off");
			this._skillInfo = SKILL_INFO.SKILL_NONE;
		} else {
			LWF.Movie skillMC = lwfParts.lwfSearchMovieInstance ("skillMC");
			if (this._skillInfo == SKILL_INFO.SKILL_NONE) {
				skillMC.GotoAndStop ("info_on");
				lwfParts.lwfObject.lwf.ForceExec ();
			}
			
			LWF.Movie info = skillMC.SearchMovieInstance ("skillInfoMC", true);
			info.GotoAndStop ("back");
			this._skillInfo = SKILL_INFO.SKILL_BACK;
		}
	}
	
	// スキル表示切替
	void e_skillInfo_supportBT (UIEvent ev)
	{
		// Same toggle for the "support" page; _skillInfo always ends as either SKILL_NONE or
		// SKILL_SUPPORT after this handler.
		if (this._skillInfo == SKILL_INFO.SKILL_SUPPORT) {
			LWF.Movie skillMC = lwfParts.lwfSearchMovieInstance ("skillMC");
			skillMC.GotoAndStop ("info_off");
			this._skillInfo = SKILL_INFO.SKILL_NONE;
		} else {
			LWF.Movie skillMC = lwfParts.lwfSearchMovieInstance ("skillMC");
			if (this._skillInfo == SKILL_INFO.SKILL_NONE) {
				skillMC.GotoAndStop ("info_on");
				lwfParts.lwfObject.lwf.ForceExec ();
			}
			
			LWF.Movie info = skillMC.SearchMovieInstance ("skillInfoMC", true);
			info.GotoAndStop ("support");
			this._skillInfo = SKILL_INFO.SKILL_SUPPORT;
		}
	}
	

}
