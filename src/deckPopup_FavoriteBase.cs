/*
 * Fills a character detail popup from a PlayerCharactor and switches its content between profile,
 * attribute and serif screens. All screens live in one LWF movie, charaDetailMC, which setTab
 * moves to a labelled frame before marking the matching tab button as selected. setItem writes
 * every text field, shows short previews of three comment strings and keeps the character in
 * myData for later handlers. The three voice buttons show the full comment in a notification popup
 * and play the matching voice. They share voice_channel with closeBT, which stops playback when
 * that popup closes.
 */
using UnityEngine;

public class DeckPopup_FavoriteBase : MonoBehaviour, UIReceiver {
	private enum TabType {
		Profile,
		Zokusei,
		Serif,
		Max
	}

	private LWFParts lwfParts;

	private PlayerCharactor myData;

	/// <summary>
	/// This dictionary is loaded in Awake from "ui_deck" and supplies the localized POPULARITY
	/// label that setItem uses.
	/// </summary>
	private GetText m_textDict;

	/// <summary>
	/// Max matches no real tab, so setTab's comparison lets the first call through.
	/// </summary>
	private DeckPopup_FavoriteBase.TabType currentType = DeckPopup_FavoriteBase.TabType.Max;

	/// <summary>
	/// A value of -1 means no voice channel is held. Any value of 0 or more is a channel that must
	/// be stopped before a new voice starts.
	/// </summary>
	private int voice_channel = -1;

	private void Awake() {
		m_textDict = new GetText("ui_deck");
	}

	/// <summary>
	/// The LWFParts component is cached on the first call only. Later calls reuse it and overwrite
	/// every field, so the popup can be refilled for another character.
	/// </summary>
	public void setItem(PlayerCharactor data) {
		if (lwfParts == null) {
			lwfParts = base.gameObject.GetComponent<LWFParts>();
		}
		lwfParts.SetText("text_popUpTitle", data.Charactor.Name);
		lwfParts.SetText("text_rank", data.Data["rank"].ToString());
		lwfParts.SetText("text_popularity", data.Data["popularity"].ToString());
		lwfParts.SetText("text_title", data.Text["TITLE_NAME"]);
		lwfParts.SetTexture("0_memberImg", data.Charactor.GetImagePath(ImageSize.Medium));
		// The preview keeps the first 13 characters plus "..."; a comment shorter than 13
		// characters is kept whole.
		string aboutMe = data.Charactor.Comments["about_me"].ToString();
		aboutMe = aboutMe.Substring(0, Mathf.Min(13, aboutMe.Length));
		aboutMe += "...";
		lwfParts.SetText("text_myProfileVoice", aboutMe);
		string appeal = data.Charactor.Comments["appeal"].ToString();
		appeal = appeal.Substring(0, Mathf.Min(13, appeal.Length));
		appeal += "...";
		lwfParts.SetText("text_appealVoice", appeal);
		string aspiration = data.Charactor.Comments["aspiration"].ToString();
		aspiration = aspiration.Substring(0, Mathf.Min(13, aspiration.Length));
		aspiration += "...";
		lwfParts.SetText("text_wishVoice", aspiration);
		lwfParts.SetText("text_belong1", data.Charactor.Text["CLUB_CATEGORY"]);
		lwfParts.SetText("text_belong2", data.Charactor.Text["CLUB_DETAIL1"]);
		lwfParts.SetText("text_belong3", data.Charactor.Text["CLUB_DETAIL2"]);
		lwfParts.SetText("text_visual1", data.Charactor.Text["VISUAL_CATEGORY_1"]);
		lwfParts.SetText("text_visual2", data.Charactor.Text["VISUAL_CATEGORY_2"]);
		lwfParts.SetText("text_visual3", data.Charactor.Text["VISUAL_CATEGORY_3"]);
		lwfParts.SetText("text_personality1", data.Charactor.Text["PERSONALITY_CATEGORY_1"]);
		lwfParts.SetText("text_personality2", data.Charactor.Text["PERSONALITY_CATEGORY_2"]);
		lwfParts.SetText("text_personality3", data.Charactor.Text["PERSONALITY_CATEGORY_3"]);
		lwfParts.SetText("text_schoolName", data.Charactor.Text["GROUP_NAME"]);
		lwfParts.SetText("text_class", data.Charactor.Text["CLASS_NAME"]);
		lwfParts.SetText("text_studentNumber", data.Charactor.Data["student_number"].ToString());
		lwfParts.SetText("text_birthday", data.Charactor.Text["BIRTHDAY"]);
		lwfParts.SetText("text_constellation", data.Charactor.Text["CONSTELLATION"]);
		lwfParts.SetText("text_blood", data.Charactor.Text["BLOOD_TYPE"]);
		lwfParts.SetText("text_comeFrom", data.Charactor.Text["BIRTHPLACE_DETAIL"]);
		lwfParts.SetText("text_height", data.Charactor.Data["height"].ToString() + "cm");
		lwfParts.SetText("text_weight", data.Charactor.Data["weight"].ToString() + "kg");
		lwfParts.SetText("text_size", data.Charactor.Text["THREE_SIZE"]);
		lwfParts.SetText("text_belong", data.Charactor.Text["CLUB_CATEGORY"]);
		lwfParts.SetText("text_hobby", data.Charactor.Data["hobby_text"].ToString());
		lwfParts.SetText("text_favorite", data.Charactor.Data["favorite_text"].ToString());
		// The skill line joins the skill name with the rank level, for example a rank_level of 3
		// gives the name followed by " Lv.3".
		lwfParts.SetText("text_specialSkillName", data.Charactor.SpecialtySkill.Name + " Lv." + data.Data["rank_level"].ToInt());
		lwfParts.SetText("text_growPersent", data.Data["rank_level_progress"].ToInt() + "%");
		// The line reads as the localized label, then range and max; for example, level_range 2
		// and level_range_max 5 give the label followed by " 2/5".
		lwfParts.SetText("text_skillPopularity", m_textDict["POPULARITY"] + " " + data.Data["level_range"].ToInt() + "/" + data.Data["level_range_max"].ToInt());
		// The gauge is filled as progress out of 100, so a rank_level_progress of 40 fills it to
		// 40 percent, matching the text_growPersent text above.
		lwfParts.SetBar("specialSkillGaugeMC", data.Data["rank_level_progress"].ToInt(), 100);
		lwfParts.SetTextFit("text_specialSkillInfo", data.Charactor.SpecialtySkill.SpecialtySkillText);
		// myData must be set before setTab, because the Profile branch reads rank_level_progress
		// from it. The voice handlers also read comments and voice paths from it.
		myData = data;
		setTab(DeckPopup_FavoriteBase.TabType.Profile);
	}

	private void setTab(DeckPopup_FavoriteBase.TabType type) {
		if (type != currentType) {
			switch (type) {
			case DeckPopup_FavoriteBase.TabType.Profile:
			default:
				// Each tab is a named frame of charaDetailMC rather than a separate GameObject.
				lwfParts.lwfSearchMovieInstance("charaDetailMC").GotoAndStop("profileScreen");
				lwfParts.SetEnableButtonMC("tabProfileBtnMC", false, "selected");
				lwfParts.SetEnableButtonMC("tabSerifBtnMC");
				lwfParts.SetEnableButtonMC("tabZokuseiBtnMC");
				// ForceExec applies the frame change before the gauge is set again, so the bar on
				// the profile screen shows myData's progress.
				lwfParts.ForceExec();
				lwfParts.SetBar("specialSkillGaugeMC", myData.Data["rank_level_progress"].ToInt(), 100);
				break;
			case DeckPopup_FavoriteBase.TabType.Zokusei:
				lwfParts.lwfSearchMovieInstance("charaDetailMC").GotoAndStop("zokuseiScreen");
				lwfParts.SetEnableButtonMC("tabProfileBtnMC");
				lwfParts.SetEnableButtonMC("tabSerifBtnMC");
				lwfParts.SetEnableButtonMC("tabZokuseiBtnMC", false, "selected");
				break;
			case DeckPopup_FavoriteBase.TabType.Serif:
				lwfParts.lwfSearchMovieInstance("charaDetailMC").GotoAndStop("serifScreen");
				lwfParts.SetEnableButtonMC("tabProfileBtnMC");
				lwfParts.SetEnableButtonMC("tabSerifBtnMC", false, "selected");
				lwfParts.SetEnableButtonMC("tabZokuseiBtnMC");
				break;
			}
			// Every branch ends with a ForceExec so the frame jump and button states take effect
			// right away.
			lwfParts.ForceExec();
		}
	}

	public void UIReceiverReset() {
	}

	public GameObject getDelegateUIReceiver() {
		return null;
	}

	/// <summary>
	/// The tab changes only on a single tap or a long press.
	/// </summary>
	private void e_tabProfileBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			Singleton<LWFManager>.instance.SetPushedButton();
			setTab(DeckPopup_FavoriteBase.TabType.Profile);
		}
	}

	private void e_tabZokuseiBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			Singleton<LWFManager>.instance.SetPushedButton();
			setTab(DeckPopup_FavoriteBase.TabType.Zokusei);
		}
	}

	private void e_tabSerifBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			Singleton<LWFManager>.instance.SetPushedButton();
			setTab(DeckPopup_FavoriteBase.TabType.Serif);
		}
	}

	/// <summary>
	/// Any voice still playing is stopped first. The full about_me text is then shown in a popup
	/// with a close button, and a fresh channel plays the about-me voice. The appeal and wish
	/// handlers below follow the same steps with their own comment key and voice type.
	/// </summary>
	private void e_myProfileVoiceBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			Singleton<LWFManager>.instance.SetPushedButton();
			if (voice_channel >= 0) {
				Singleton<SoundManager>.instance.stopVoice(voice_channel);
				voice_channel = -1;
			}
			Singleton<PopupManager>.instance.showPopup(myData.Charactor.Comments["about_me"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_CLOSE, string.Empty, null, new PopupParts.PopupHandler(closeBT));
			// The channel is requested after the popup is shown, and it is stored so that closeBT
			// or the next voice tap can stop it.
			voice_channel = Singleton<SoundManager>.instance.getVoiceAudioChannel();
			Singleton<SoundManager>.instance.playVoice(myData.Charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_ABOUT_ME), voice_channel);
		}
	}

	private void e_appealVoiceBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			Singleton<LWFManager>.instance.SetPushedButton();
			if (voice_channel >= 0) {
				Singleton<SoundManager>.instance.stopVoice(voice_channel);
				voice_channel = -1;
			}
			Singleton<PopupManager>.instance.showPopup(myData.Charactor.Comments["appeal"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_CLOSE, string.Empty, null, new PopupParts.PopupHandler(closeBT));
			voice_channel = Singleton<SoundManager>.instance.getVoiceAudioChannel();
			Singleton<SoundManager>.instance.playVoice(myData.Charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_APPEAL), voice_channel);
		}
	}

	private void e_wishVoiceBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			Singleton<LWFManager>.instance.SetPushedButton();
			if (voice_channel >= 0) {
				Singleton<SoundManager>.instance.stopVoice(voice_channel);
				voice_channel = -1;
			}
			Singleton<PopupManager>.instance.showPopup(myData.Charactor.Comments["aspiration"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_CLOSE, string.Empty, null, new PopupParts.PopupHandler(closeBT));
			voice_channel = Singleton<SoundManager>.instance.getVoiceAudioChannel();
			Singleton<SoundManager>.instance.playVoice(myData.Charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_ASPIRATION), voice_channel);
		}
	}

	/// <summary>
	/// This runs as the popup's handler when it closes. It stops the current voice and clears the
	/// channel, so the next voice tap has nothing to stop.
	/// </summary>
	private void closeBT(string name, PopupParts popup) {
		Singleton<SoundManager>.instance.stopVoice(voice_channel);
		voice_channel = -1;
	}
}
