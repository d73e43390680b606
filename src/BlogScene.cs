/*
 * Runs a student browser scene: a drum-roll list of player characters that can be filtered and
 * sorted, and a detail view with profile text, tags, poses, a reward claim, and popups for voices,
 * stories, album cards and relations. GetSendAPI builds the bulk request whose results arrive as
 * sceneData. startTo and backTo call pageInit, which feeds those results through loadInitialData
 * into charactorListBase; setCharaList then filters and sorts into charactorList, and setBlogList
 * renders it. currentRowIndex and current tie list focus, pose arrows and the detail view
 * together. Viewed flags are written back through UserData under CHARACTOR_KEY and VOICE_KEY.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LWF;
using HTTP;

/// <summary>
/// Holds both the unfiltered character list and the displayed, sorted copy, plus per-character
/// story, archive and relation data that is fetched whenever a detail view opens.
/// </summary>
public class BlogScene : SceneBase, UIReceiver
{
	/// <summary>
	/// Each non-negative value is an index into both m_compares and m_itemList1, so its order must
	/// match the order in which setupInitialCondition adds comparers and the key order of the SORT_
	/// entries that getPartsText reads. NONE (-1) means keep the current sortIndex. MAX gets no
	/// comparer.
	/// </summary>
	public enum SORT_TYPE {
		SORT_TYPE_NONE = -1,
		SORT_TYPE_NAME,
		SORT_TYPE_NAME_REVERCE,
		SORT_TYPE_POPULARITY,
		SORT_TYPE_POPULARITY_REVERCE,
		SORT_TYPE_NEW,
		SORT_TYPE_ACHIEVMENT,
		SORT_TYPE_NO_READ,
		SORT_TYPE_MAX,
	}
	/// <summary>
	/// Appended to the /api/user/data/get/ path in GetSendAPI, and also used as the UserData.Set
	/// key in e_playVoiceBT; the stored value maps a character pk to the names of the voice types
	/// already listened to.
	/// </summary>
	const string VOICE_KEY = "VOICE_LISTEND_FLAG";
	/// <summary>
	/// Stored per character pk as a bool; showDetail writes false, and loadInitialData clears
	/// isNewFlag only when it reads an explicit false.
	/// </summary>
	const string CHARACTOR_KEY = "NEW_CHARACTOR";

	/// <summary>
	/// The displayed list after filtering and sorting. setBlogList builds one scroll row per entry,
	/// so an index here is also an index into m_dramRollScrollParts.children.
	/// </summary>
	private List<PlayerCharactor> charactorList = new List<PlayerCharactor>();
	/// <summary>
	/// Every character from results[0], rebuilt on each loadInitialData; setCharaList copies from
	/// it, so filtering never loses entries.
	/// </summary>
	private List<PlayerCharactor> charactorListBase = new List<PlayerCharactor>();
	/// <summary>
	/// Next-rank goal JSON keyed by character pk. loadInitialData overwrites entries but never
	/// clears the dictionary.
	/// </summary>
	private Dictionary<int, JSON.JsonParse> nextRankList = new Dictionary<int, JSON.JsonParse>();

	/// <summary>
	/// Character whose detail and popups are shown. showDetail sets it, setFocus(true) resets it to
	/// the focused row, and the reward callback replaces it.
	/// </summary>
	private PlayerCharactor current;
	/// <summary>
	/// Index into charactorList of the focused row; setBlogList resets it to 0 after each rebuild.
	/// </summary>
	private int currentRowIndex;

	/// <summary>
	/// Static, so it is built only once by setupInitialCondition and then shared by later scene
	/// instances; indexed by sortIndex.
	/// </summary>
	private static List<Comparison<PlayerCharactor>> m_compares;

	private AudioSource audioSource;

	private GameObject listGameObject;
	private GameObject detailGameObject;
	private GameObject kizunaListGameObject;
	private GameObject tagListGameObject;
	private GameObject archiveListGameObject;
	private GameObject relationListGameObject;
	private GameObject voiceListGameObject;
	private LWFParts baseLWF;
	private LWFParts profileLWF;
	private LWFParts attributeLWF;
	private LWFParts goalLWF;
	private BlogPopupSubject subjectPopupLWF;
	private DramRollScrollParts m_dramRollScrollParts;
	private CharactorParts charactorParts;
	private PopupParts openedPopup;

	private BlogTab blogTab;

	private LWF.Movie leftArrowBtnMC;
	private LWF.Movie rightArrowBtnMC;
	private LWF.Movie sideNextStudentBtnMC;
	private LWF.Movie sidePrevStudentBtnMC;
	private GameObject sortDropdown;

	/// <summary>
	/// Master texts from ui.ui_blog, loaded once in getPartsText; popup titles and the empty-story
	/// message are read from it.
	/// </summary>
	private JSON.JsonParse m_uiTexts = null;
	private GetText m_messages = null;
	/// <summary>
	/// Survives repeated pageInit calls unless startTo passes an explicit sort order.
	/// </summary>
	private int sortIndex;
	/// <summary>
	/// Index into the focused character's poseList; showDetail resets it to 0, and the arrow
	/// handlers move it by one.
	/// </summary>
	private int poseIndex;
	/// <summary>
	/// Together with m_activeKizuna, decides which layer e_side_returnBT goes back to.
	/// </summary>
	private bool m_activeDetail  = false;
	private bool m_activeKizuna = false;
	/// <summary>
	/// Set by the story handlers just before the scene changes to the story player, so that backTo
	/// can mark that rank as read.
	/// </summary>
	private StoryItem m_readStoryItem = null;
	private int m_readRankID;
	/// <summary>
	/// Character id of the last detail view; backTo passes it to pageInit so that the same student
	/// is reopened.
	/// </summary>
	private int m_latestCharactorID=0;

	public BlogStoryScrollParts storyScroll;

	private List<StoryData> m_storyList = new List<StoryData>();
	private List<StoryData> m_introStoryList = new List<StoryData>();
	/// <summary>
	/// Each entry is {archive JSON, MCard, rank id}, built by loadArchiveList and passed as a whole
	/// to setItemBlogArchive.
	/// </summary>
	private List<object[]> m_archiveList = new List<object[]>();
	private List<KizunaData> m_kizunaList = new List<KizunaData>();
	/// <summary>
	/// Sort labels in SORT_ key order; position i is the label for sortIndex i.
	/// </summary>
	private List<string> m_itemList1 = new List<string>();
	/// <summary>
	/// Voice types that e_soundPlayBT may pick at random for the album sound button.
	/// </summary>
	private List<CommonConst.VOICE_TYPE> _voiceList = new List<CommonConst.VOICE_TYPE> {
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
		CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX_ACCOMPLISHMENT,
		CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX,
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
		CommonConst.VOICE_TYPE.VOICE_TYPE_EYE_CATCH
	};

	/// <summary>
	/// Looks up scene objects by name. A cached LWFParts reference is kept if it is already set, so
	/// a repeated Init does not search again.
	/// </summary>
	public override void Init()
	{
		base.Init();

		listGameObject = GameObject.Find("list");
		detailGameObject = GameObject.Find("detail");
		kizunaListGameObject = GameObject.Find("kizunaList");
		tagListGameObject = GameObject.Find("TagList");
		archiveListGameObject = GameObject.Find("ArchiveList");
		relationListGameObject = GameObject.Find("RelationList");
		voiceListGameObject = GameObject.Find("VoiceList");

		m_dramRollScrollParts = m_dramRollScrollParts != null ? (m_dramRollScrollParts) : (gameObject.GetComponentInChildren<DramRollScrollParts>());
		m_dramRollScrollParts.SetShowNoneDataText(true);
		baseLWF = baseLWF != null ? (baseLWF) : ( GameObject.Find("LWFParts.blogStudentListBase").GetComponent<LWFParts>());
		profileLWF = profileLWF != null ? (profileLWF) : ( GameObject.Find("LWFParts.blogStudentListProfile").GetComponent<LWFParts>());
		attributeLWF = attributeLWF != null ? (attributeLWF) : (GameObject.Find("LWFParts.blogStudentListAttribute").GetComponent<LWFParts>());
		goalLWF = goalLWF != null ? (goalLWF) : (GameObject.Find("LWFParts.blogStudentListNextMark").GetComponent<LWFParts>());
		subjectPopupLWF = subjectPopupLWF != null ? (subjectPopupLWF) : (GameObject.Find("PopUpStudentStatusPopUpSubjectStatus").GetComponent<BlogPopupSubject>());
		charactorParts = GameObject.Find("charactor").GetComponent<CharactorParts>();
		blogTab = gameObject.GetComponentInChildren<BlogTab>();

		leftArrowBtnMC = MC("leftArrowBtnMC");
		rightArrowBtnMC = MC("rightArrowBtnMC");
		sideNextStudentBtnMC = MC("sideNextStudentBtnMC");
		sidePrevStudentBtnMC = MC("sidePrevStudentBtnMC");
		sortDropdown = GameObject.Find("SortDrop");

		getPartsText();
		setupInitialCondition();

		storyScroll.SetShowNoneDataText(true);
		storyScroll.SetNoneDataText(m_uiTexts["MESSAGE_NONE_DATA_STORY"].ToString());


		// The return button steps back one layer at a time: kizuna list, then detail, then list.
		returnButtonCallback = e_side_returnBT;
	}

	/// <summary>
	/// loadInitialData reads the bulk results by position: 0 is the character list with next_rank,
	/// 1 is poses, 2 is new flags, 3 is listened voices, and 4 holds all_read_charactor_list.
	/// Adding or reordering a request here shifts those indices.
	/// </summary>
	public static HTTP.RequestMessage GetSendAPI(object[] args)
	{
		var bulkRequest = HTTP.RequestManager.API.bulk();
		bulkRequest.AddGet("/api/charactor/list");
		bulkRequest.AddGet("/api/charactor/poselist");
		bulkRequest.AddPost("/api/user/data/get/" + CHARACTOR_KEY);
		bulkRequest.AddPost("/api/user/data/get/" + VOICE_KEY);

		bulkRequest.AddGet("/api/story/list");
		return bulkRequest;
	}

	public override void startTo(object[] args)
	{
		// 特定の子供のみのRayCastをしたいのでHITフラグのON/OFFをシーンの最初に書いてあります

		resetRecivers(gameObject);

		// args[0] is a character id to open directly (0 opens none unless a character has that
		// id); the optional args[1] is an int cast to SORT_TYPE.
		int charactorId = 0;
		SORT_TYPE sortOrder = SORT_TYPE.SORT_TYPE_NONE;
		if (args!=null && args.Length>0) {
			charactorId = (int)args[0];
			if (args.Length>=2) {
				sortOrder = (SORT_TYPE)((int)args[1]);
			}
		}
		// Kept hidden until setBlogList reactivates it, which happens only when the rebuilt list
		// is non-empty.
		charactorParts.gameObject.SetActive(false);
		m_dramRollScrollParts.setInitialSelectedIndex(0);
		pageInit(charactorId, sortOrder);
	}

	public override void backTo(object[] args)
	{
		// Rebuilds the list from sceneData and reopens the last shown character, so current points
		// at that character before the read-flag code below runs.
		pageInit(m_latestCharactorID);
		
		if (m_readStoryItem != null && args != null && args.Length > 0) {
			// args[0] tells whether the story was actually viewed; only then is the stored rank
			// marked read.
			bool isSendView = (bool)args[0];
			if (isSendView){
				m_readStoryItem.updateStoryReadFlag(m_readRankID);
				// 既読処理をする前に未読ストーリーが存在しなければi未視聴を示すアラートを表示するものをfalse、それ以外はtrue
				if (m_readStoryItem.storyData.rankList.Count == m_readStoryItem.storyData.readRankList.Count) {
					bool allRead = true;
					foreach (StoryData data in m_storyList) {
						if (data.rankList.Count != data.readRankList.Count) //rankListの数もある（ストーリーの件数とその既読件数が同数の場合）
						{
							allRead = false;
							break;
						}
					}
					if (allRead) {
						// Intro stories are checked only if every regular story is fully read; the
						// loop has no break, but the result is the same.
						foreach (StoryData data in m_introStoryList) {
							if (data.rankList.Count != data.readRankList.Count) //rankListの数もある（ストーリーの件数とその既読件数が同数の場合）
							{
								allRead = false;
							}
						}
					}
					// The alert shows while any regular or intro story still has unread ranks.
					baseLWF.lwfSearchMovieInstance("alert_storyMC").SetVisible(!allRead);

					// 生徒の方のフラグもかえる
					current.isStoryAllRead = allRead;
				}
			}
		}

	}
	private void pageInit(int charactor_id=0, SORT_TYPE sortIndex_first=SORT_TYPE.SORT_TYPE_NONE)
	{
		var sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/blog_back", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();

		// Shows the list layer first; if loadInitialData finds the requested character, showDetail
		// then switches to the detail layer.
		activeListObject();
		loadInitialData(charactor_id, sortIndex_first);
	}

	// 並び順
	private void e_sortBT(UIEvent ev)
	{
		// Only reveals the dropdown; the chosen value arrives through SetSortDropCallback, which
		// was registered in loadInitialData.
		Singleton<LWFManager>.instance.SetPushedButton();
		sortDropdown.SetActive(true);
	}

	// 矢印ボタンタップ
	private void e_leftArrowBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// No bounds check here: the left arrow is hidden at index 0 by setArrowVisible, so it
		// cannot be tapped there.
		poseIndex--;
		setArrowVisible();

		var chara = charactorList[currentRowIndex].Charactor;
		setCharactorParts(chara.pk, charactorList[currentRowIndex].poseList[poseIndex]);
	}

	// 矢印ボタンタップ
	private void e_rightArrowBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// Relies on setArrowVisible hiding the right arrow on the last pose.
		poseIndex++;
		setArrowVisible();

		var chara = charactorList[currentRowIndex].Charactor;
		setCharactorParts(chara.pk, charactorList[currentRowIndex].poseList[poseIndex]);
	}

	// 生徒選択
	private void e_sidePrevStudentBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// showDetailByIndex clamps the index, so -1 becomes 0 and Count becomes Count-1.
		showDetailByIndex(currentRowIndex - 1);
	}

	private void e_sideNextStudentBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		showDetailByIndex(currentRowIndex + 1);
	}

	// ボイス一覧ボタンタップ
	private void e_voiceBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// The LABEL_VOICE template receives the character name through its name placeholder; the
		// story, album and relation titles below work the same way.
		string title = m_uiTexts["LABEL_VOICE"].Trans(new Hashtable() {{"name", current.Charactor.Data["name"].ToString()}});
		showPopup("Popup.LWFParts.blogPopUpVoiceList", title);
		setVoiceScroll();
	}

	// 成績
	private void e_performanceBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// Opened directly instead of through showPopup, so no title text is set; openedPopup is
		// still recorded so hidePopup can close it.
		openedPopup = Singleton<PopupManager>.instance.show("Popup.blogPopUpSubjectStatus", this.gameObject);
		subjectPopupLWF.setItem(current);
	}
	// ストーリーボタンタップ
	private void e_storyBT( UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		string title = m_uiTexts["LABEL_STORY"].Trans(new Hashtable() {{"name", current.Charactor.Data["name"].ToString()}});
		showPopup("Popup.BlogStoryScrollParts", title);
		setStoryScroll();
	}
	// アルバムボタンタップ
	private void e_albumBT( UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		string title = m_uiTexts["LABEL_ALBUM"].Trans(new Hashtable() {{"name", current.Charactor.Data["name"].ToString()}});
		showPopup("Popup.LWFParts.blogPopUpAlbumList", title);
		setArchiveScroll();
	}
	// 関係性
	private void e_relationBT( UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		string title = m_uiTexts["LABEL_RELATION"].Trans(new Hashtable() {{"name", current.Charactor.Data["name"].ToString()}});
		showPopup("Popup.LWFParts.blogPopUpRelationList", title);
		setRelationScroll();
	}

	private void e_goBlogBT( UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// If the friend is not in the current filtered charactorList, showDetailByCharactorId only
		// logs a warning and the view stays as it is.
		var scroll = ev.parts.gameObject.GetComponent<BlogScrollRelation>();
		showDetailByCharactorId(scroll.friend.pk);
	}

	//　報酬
	private void e_getRewardBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// Sends the claim, then, when the response arrives, greys out the button, clears the alert
		// and replaces the matching charactorList entry.
		var req = HTTP.RequestManager.API.post("/api/charactor/pick/rankupreward");
		req.SetData("charactor_id", current.Charactor.pk);
		req.Send((HTTP.ResponseMessage responce) => {
			goalLWF.lwfSearchMovieInstance("getRewardBtnMC").GotoAndStop ("deactivate") ;
			current.hasRankReward = false;
			baseLWF.lwfSearchMovieInstance("alert_nextMarkMC").SetVisible (false);
			// 全体配列の中にあるプレイヤーキャラクターも更新しておく
			for (var i=0; i<charactorList.Count; i++) {
				// The replacement object comes from the response, so poseList is copied across
				// from the old object; charactorListBase keeps the old object until the next
				// loadInitialData.
				if (charactorList[i].Charactor.pk == current.Charactor.pk) {
					charactorList[i] = new PlayerCharactor(responce.data["player_charactor"]);
					charactorList[i].poseList = current.poseList;
					current = charactorList[i]; // 表示のときに参照がかわるので更新情報をいれてやる
					break;
				}
			}
		});
	}

	//　所属タップ
	private void e_tag_graduateBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// The first argument is the label used in the popup title; the second is the Data column
		// whose id is matched against other characters.
		showTag(current.Charactor.Text["CLUB_CATEGORY"], "club_category");
	}

	//　所属タップ
	private void e_tag_belong1BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		showTag(current.Charactor.Text["CLUB_DETAIL1"], "club_detail1");
	}

	//　所属タップ
	private void e_text_tag_belong2BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		showTag(current.Charactor.Text["CLUB_DETAIL2"], "club_detail2");
	}

	//　ビジュアルタップ
	private void e_tag_visual1BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		showTag(current.Charactor.Text["VISUAL_CATEGORY_1"], "visual_category1");
	}

	//　ビジュアルタップ
	private void e_tag_visual2BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		showTag(current.Charactor.Text["VISUAL_CATEGORY_2"], "visual_category2");
	}

	//　ビジュアルタップ
	private void e_tag_visual3BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		showTag(current.Charactor.Text["VISUAL_CATEGORY_3"], "visual_category3");
	}

	//　性格タップ
	private void e_tag_character1BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		showTag(current.Charactor.Text["PERSONALITY_CATEGORY_1"], "personality_category1");
	}

	//　性格タップ
	private void e_tag_character2BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		showTag(current.Charactor.Text["PERSONALITY_CATEGORY_2"], "personality_category2");
	}

	//　性格タップ
	private void e_tag_character3BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();

		showTag (current.Charactor.Text["PERSONALITY_CATEGORY_3"], "personality_category3");
	}
	// タグタップ
	private void e_studentBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// Jumps to the tapped student; this fails with a warning if that student was filtered out
		// of charactorList.
		var scroll = ev.parts.gameObject.GetComponent<BlogScrollTag>();
		showDetailByCharactorId(scroll.playerCharactor.Charactor.pk);
	}

	//　アルバムのサウンドボタンタップ
	private void e_soundPlayBT(UIEvent ev)
	{
		// ランダムにボイスを再生
		var rand = new System.Random();
		// Draws from _voiceList until the drawn type has no unopened entry in current.voiceList. A
		// type that is missing from voiceList is accepted at once. rand.Next(0, Count) excludes
		// Count, so it yields 0..29.
		int pos = 0;
		bool loop = false;
		do {
			loop = false;
			pos = rand.Next(0, _voiceList.Count);
			foreach (VoiceData voice in current.voiceList) {
				if ((voice.voice_type == _voiceList[pos]) && (!voice.is_opened)) {
					loop = true;
					break;
				}
			}
		} while(loop);
		var path = current.Charactor.GetVoicePath(_voiceList[pos]);
		Singleton<SoundManager>.instance.stopVoice();
		Singleton<SoundManager>.instance.playVoice(path);
	}

	// ボイス再生
	private void e_playVoiceBT(UIEvent ev)
	{
		// Plays the voice, then rebuilds the character's full listened list (all earlier types
		// plus this one) because the stored value for that pk is replaced, not appended to.
		Singleton<LWFManager>.instance.SetPushedButton();
		var voiceItem = ev.parts.gameObject.GetComponent<BlogVoiceItem>();
		var path = current.Charactor.GetVoicePath(voiceItem.voiceData.voice_type);
		Singleton<SoundManager>.instance.stopVoice();
		Singleton<SoundManager>.instance.playVoice(path);
		
		// ボイスが再生済みになったか確認

		string key = VOICE_KEY;
		Dictionary<string, object> values = new Dictionary<string, object>();
		List<string> listenedList = new List<string>();
		// 自分を対象のオブジェクトから選んででデータサーバのデータ書きかえ
		// すでに再生済みか再生。もしくは再生言い再生フラグが立っているかを
		bool isRemainUnListenVoice = false;
		// Marks the tapped voice listened locally before the write, so the alert check below
		// already sees it.
		foreach(VoiceData voice in current.voiceList) {
			if (voice.is_listened) {
				listenedList.Add(voice.voice_type.ToString());
			} else {
				if (voice.voice_type == voiceItem.voiceData.voice_type) {
					voice.is_listened = true;
					listenedList.Add(voice.voice_type.ToString());
				}
			}
			// Only the two intimacy-max types decide the alert: if either is still unlistened, it
			// stays visible.
			if (voice.voice_type == CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX_ACCOMPLISHMENT || voice.voice_type == CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX) {
				if (!voice.is_listened) {
					isRemainUnListenVoice = true;
				}
			}
		}
		// 再生によって再生済みになった時は左のアラートアイコンに影響がでるので
		if (!isRemainUnListenVoice) {
			baseLWF.lwfSearchMovieInstance("alert_voiceMC").SetVisible(false);
		}
		values.Add(current.Charactor.pk.ToString(), listenedList);
		// The item shows as listened only after the server write calls back.
		UserData.Set(key, values, retData=> {
			voiceItem.setVoiceListened (true);
		});
	}

	// ストーリー閲覧
	private void e_story1BT(UIEvent ev)
	{
		// The five numbered story handlers and e_play_squareBT differ only in the rank passed.
		// Each stores the item and rank for backTo and disables the background before the scene
		// changes.
		Singleton<LWFManager>.instance.SetPushedButton();

		var scroll = ev.parts.gameObject.GetComponent<StoryItem>();
		m_readStoryItem = scroll;
		m_readRankID = 1;
		var sceneManager = Singleton<SceneManager>.instance;
		sceneManager.disableBackground();
		loadStoryCommand(scroll.storyData, 1);
	}

	// ストーリー閲覧
	private void e_story2BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		var scroll = ev.parts.gameObject.GetComponent<StoryItem>();
		m_readStoryItem = scroll;
		m_readRankID = 2;
		var sceneManager = Singleton<SceneManager>.instance;
		sceneManager.disableBackground();
		loadStoryCommand(scroll.storyData, 2);
	}

	// ストーリー閲覧
	private void e_story3BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		var scroll = ev.parts.gameObject.GetComponent<StoryItem>();
		m_readStoryItem = scroll;
		m_readRankID = 3;
		var sceneManager = Singleton<SceneManager>.instance;
		sceneManager.disableBackground();
		loadStoryCommand(scroll.storyData, 3);
	}

	// ストーリー閲覧
	private void e_story4BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		var scroll = ev.parts.gameObject.GetComponent<StoryItem>();
		m_readStoryItem = scroll;
		m_readRankID = 4;
		var sceneManager = Singleton<SceneManager>.instance;
		sceneManager.disableBackground();
		loadStoryCommand(scroll.storyData, 4);
	}

	// ストーリー閲覧
	private void e_story5BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		var scroll = ev.parts.gameObject.GetComponent<StoryItem>();
		m_readStoryItem = scroll;
		m_readRankID = 5;
		var sceneManager = Singleton<SceneManager>.instance;
		sceneManager.disableBackground();
		loadStoryCommand(scroll.storyData, 5);
	}

	//　スクエア画面のストーリー閲覧
	private void e_play_squareBT(UIEvent ev)
	{
		// The square entry always plays rank 1.
		Singleton<LWFManager>.instance.SetPushedButton();
		var scroll = ev.parts.gameObject.GetComponent<StoryItem>();
		m_readStoryItem = scroll;
		m_readRankID = 1;
		var sceneManager = Singleton<SceneManager>.instance;
		sceneManager.disableBackground();
		loadStoryCommand(scroll.storyData, 1);
	}

	/// <summary>
	/// Wraps the archive row's data for the album_detail scene.
	/// </summary>
	private void e_cardBT(UIEvent e) {
		Singleton<LWFManager>.instance.SetPushedButton();

		var scroll = e.parts.gameObject.GetComponent<BlogScrollArchive>();
		var archiveCard = new AlbumScene.ArchiveCardData(scroll.data);
		Singleton<SceneManager>.instance.changeScene(
			"album_detail", new object[]{archiveCard}, false, false, false);
	}

    

	/// <summary>
	/// setKizunaList shows whatever m_kizunaList holds now; it is filled asynchronously by the
	/// request sent in showDetail.
	/// </summary>
	private void e_kizunaMemoryBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		activeKizunaListObject();
		setKizunaList();
	}

	/// <summary>
	/// From the kizuna list it returns to detail; from detail it returns to the list; on the list
	/// layer it does nothing.
	/// </summary>
	private void e_side_returnBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton();

		if (m_activeKizuna) {
			listGameObject.SetActive(false);
			detailGameObject.SetActive(true);
			kizunaListGameObject.SetActive(false);
			m_activeKizuna = false;
		}
		else if (m_activeDetail) {
			listGameObject.SetActive(true);
			// setBlogList runs afterwards, rebuilds the rows and moves focus back to row 0.
			m_dramRollScrollParts.selectChild(currentRowIndex, 0f);
			detailGameObject.SetActive(false);
			kizunaListGameObject.SetActive(false);
			m_activeDetail = false;
			setBlogList();
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
		}
	}

	/// <summary>
	/// Searches the displayed charactorList, not the base list, for characters that share current's
	/// id in the given column. A zero id yields an empty list.
	/// </summary>
	private void showTag(string label, string key)
	{
		var list = charactorList.FindAll(playerCharactor => {
			// Evaluated for every candidate, but the value is the same each time because it reads
			// current.
			var id = current.Charactor.Data[key].ToLong();
			var target = playerCharactor.Charactor;
			if (id == 0) return false;
			var keyCount = 0;
			// Numbered keys are matched against every slot of that group: club_detail has 2 slots,
			// visual and personality have 3; club_category compares only its own column.
			if (key.StartsWith("club_detail")) {
				keyCount = 2;
			} else if (key.StartsWith("visual_category") || key.StartsWith("personality_category")) {
				keyCount = 3;
			}
			if (keyCount > 0) {
				// 複数キーを検索
				var keySafix = key.Remove(key.Length-1);
				var isMatch = false;
				// For example, key visual_category2 with id 15 loses its last character, and
				// visual_category1..3 of each target are compared with 15. This works only for
				// single-digit suffixes.
				for (int i=0; i<keyCount; i++) {
					var num = i+1;
					var columnKey = keySafix + num;
					if (id == target.Data[columnKey].ToLong()) {
						isMatch = true;
					}
				}
				return isMatch;
			} else {
				if (id == target.Data[key].ToLong()) return true;
			}
			return false;
		});
		// Tapping a result row opens that student's detail, and showDetail then closes this popup.
		ScrollParts.setScroll(tagListGameObject, list, (item, uiParts) => {
			var scroll = uiParts.GetComponent<BlogScrollTag>();
			if (scroll == null) {
				return;
			}
			
			scroll.setItemBlogTag(item);
			scroll.OnSingleTapCallback = (row) => showDetail(row);
		});

		var titleText = m_uiTexts["LABEL_TAG"].Trans(new Hashtable() {{"name", label}});
		showPopup("Popup.LWFParts.blogPopUpTagList", titleText);
	}

	/// <summary>
	/// Writes the title only into the first child LWFParts named LWFParts.blogPopUpBase_large;
	/// popups without that part get no title.
	/// </summary>
	private void showPopup(string name, string title)
	{
		openedPopup = Singleton<PopupManager>.instance.show(name, this.gameObject);
		var lwfs = openedPopup.gameObject.GetComponentsInChildren<LWFParts>();
		foreach (var lwf in lwfs) {
			if (lwf.name == "LWFParts.blogPopUpBase_large") {
				lwf.SetText("text_popUpTitle", title);
				break;
			}
		}
	}

	/// <summary>
	/// Null check lets showDetail call this even when no popup is open.
	/// </summary>
	private void hidePopup()
	{
		if (openedPopup != null) {
			Singleton<PopupManager>.instance.hide(openedPopup.gameObject.name);
			openedPopup = null;
		}
	}

	private void activeListObject()
	{
		listGameObject.SetActive(true);
		detailGameObject.SetActive(false);
		kizunaListGameObject.SetActive(false);
	}

	private void activeKizunaListObject()
	{
		m_activeKizuna = true;

		listGameObject.SetActive(false);
		detailGameObject.SetActive(false);
		kizunaListGameObject.SetActive(true);
		// Turns on the global back button only if it is not already visible.
		if (!Singleton<SceneManager>.instance.getGlobalMenuParts().CheckVisibleBackReturn())
		{
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		}
	}
	
	/// <summary>
	/// Clamps to [0, Count-1]; with 5 entries, max is 4, so 7 becomes 4 and -2 becomes 0.
	/// </summary>
	private void showDetailByIndex(int index) {
		var max = charactorList.Count-1;
		if (index<0) {
			index = 0;
		}
		if (index>=max) {
			index = max;
		}
		showDetail(charactorList[index]);
	}

	/// <summary>
	/// Matches by character pk; callers ignore the bool result.
	/// </summary>
	private bool showDetailByCharactorId(int id) {
		foreach (var item in charactorList) {
			if (item.Charactor.pk == id) {
				showDetail(item);
				return true;
			}
		}
		Logger.warn("not found charactor on blog. charactor_id={}", id);
		return false;
	}
	
	private void e_charaListBT(UIEvent ev)
	{
		// Returns early unless ev.singleTapEventp() or ev.longPressEventp() is true.
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();

		var scroll = ev.parts.gameObject.GetComponent<BlogScrollItem>();
		// IndexOf compares references; a row that is not found (-1) falls back to 0.
		var newRowIndex = charactorList.IndexOf(scroll.playerCharactor);
		if (newRowIndex<0 || newRowIndex>=charactorList.Count) {
			newRowIndex = 0;
		}
		// The first tap on another row only moves focus, scrolling 0.16 s per row of distance (row
		// 2 to row 7 takes 0.8 s). A tap on the already focused row opens the detail.
		if (currentRowIndex != newRowIndex) {
			setFocus(m_dramRollScrollParts.children[currentRowIndex], false);
			var moveTime = Mathf.Abs(currentRowIndex-newRowIndex) * 0.16f;
			currentRowIndex = newRowIndex;
			m_dramRollScrollParts.selectChild(currentRowIndex, moveTime);
			setFocus(m_dramRollScrollParts.children[currentRowIndex], true);
		}
		else {
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
			showDetail(scroll.playerCharactor);
		}
	}

	private void showDetail(PlayerCharactor row, BlogScrollItem scroll = null)
	{
		// Sets current, syncs focus without animation, closes any popup, switches to the detail
		// layer, clears the new flag on the server, requests per-character data, then fills all
		// detail texts, alerts and the first pose.
		current = row;
		
		var newRowIndex = charactorList.IndexOf(row);
		if (newRowIndex<0 || newRowIndex>=charactorList.Count) {
			newRowIndex = 0;
		}
		if (currentRowIndex != newRowIndex) {
			setFocus(m_dramRollScrollParts.children[currentRowIndex], false);
			currentRowIndex = newRowIndex;
			m_dramRollScrollParts.selectChild(currentRowIndex, 0);
			setFocus(m_dramRollScrollParts.children[currentRowIndex], true);
		}

		// 最後に開いたキャラクターIDを保存 backToが呼ばれた時に使用する
		m_latestCharactorID = current.Data["charactor_id"].ToInt();

		// Prev is hidden on the first row and next on the last; with a single entry both are
		// hidden.
		var max = charactorList.Count-1;
		sidePrevStudentBtnMC.SetVisible(currentRowIndex>0);
		sideNextStudentBtnMC.SetVisible(currentRowIndex<max);

		hidePopup();

		listGameObject.SetActive(false);
		detailGameObject.SetActive(true);
		kizunaListGameObject.SetActive(false);
		m_activeDetail = true;
		// Resets the tab receiver so each character's detail opens from the tab's reset state.
		blogTab.UIReceiverReset();

		var mCharactor = row.Charactor;
		string key = CHARACTOR_KEY;
		Dictionary<string, object> values = new Dictionary<string, object>();
		values.Add(current.Charactor.pk.ToString(), false);
		// false under this pk means not new; loadInitialData reads it back that way.
		UserData.Set(key, values, retData => {
			current.isNewFlag = false;
		});

		// ストーリー、キズナメモリー、アーカイブデータを取得
		var bulkRequest = HTTP.RequestManager.API.bulk();
		// Results are indexed in AddGet order: 0 is story, 1 is archive, 2 is relations. The
		// callback runs later, so the popups read these lists only after the response arrives.
		bulkRequest.AddGet("/api/story/list/" + mCharactor.pk);
		bulkRequest.AddGet("/api/archive/list/" + mCharactor.pk);
		bulkRequest.AddGet("/api/charactor/relationlist/" + mCharactor.pk);
		bulkRequest.Send (response => {
			loadStoryData(response.data["results"][0]);
			loadArchiveList(response.data["results"][1]);
			loadKizunaList(response.data["results"][2]);
		});

		baseLWF.SetText("text_name", mCharactor.Data["name"].ToString());
		baseLWF.SetText("text_hurigana", mCharactor.Data["ruby"].ToString());
		baseLWF.SetText("text_rank",  row.Data["rank"].ToString());
		baseLWF.SetTextFit("text_title", row.Text["TITLE_NAME"]);
		baseLWF.SetText("text_popularity", row.Data["popularity"].ToString());
		// Shows, for example, a specialty skill name followed by " Lv.3" when rank_level is 3.
		baseLWF.SetTextFit("text_specialSkillName", mCharactor.SpecialtySkill.Name+" Lv."+row.Data["rank_level"].ToInt());
		baseLWF.SetText("text_cv",  mCharactor.Data["cv"].ToString());

		var nexMarkAlert = baseLWF.lwfSearchMovieInstance("alert_nextMarkMC");
		var storyAlert = baseLWF.lwfSearchMovieInstance("alert_storyMC");
		var voiceAlert = baseLWF.lwfSearchMovieInstance("alert_voiceMC");
		if (current.hasRankReward) {
			nexMarkAlert.SetVisible(true);
		} else {
			nexMarkAlert.SetVisible(false);
		}
		if (current.isStoryAllRead) {
			storyAlert.SetVisible(false);
		} else {
			storyAlert.SetVisible(true);
		}
		bool isRemainUnListenVoice = false;
		// The voice alert shows only for an intimacy-max voice that is opened but not yet listened
		// to, which is the same rule hasAttention uses.
		foreach (VoiceData voice in current.voiceList) {
			if (voice.voice_type == CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX_ACCOMPLISHMENT || voice.voice_type == CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX) {
				if (!voice.is_listened && voice.is_opened) {
					isRemainUnListenVoice = true;
				}
			}
		}
		if (isRemainUnListenVoice) {
			voiceAlert.SetVisible(true);		
		} else {
			voiceAlert.SetVisible(false);
		}

		// プロフィール
		profileLWF.SetText("text_schoolName",  mCharactor.Text["GROUP_NAME"]);
		profileLWF.SetText("text_schoolYear",  mCharactor.Text["CLASS_NAME"]);
		profileLWF.SetText("text_studentNumber",  mCharactor.Text["STUDENT_NUMBER"]);
		profileLWF.SetText("text_birthday",  mCharactor.Text["BIRTHDAY"]);
		profileLWF.SetText("text_constellation",  mCharactor.Text["CONSTELLATION"]);
		profileLWF.SetText("text_graduate",  mCharactor.Text["BIRTHPLACE_DETAIL"]);
		profileLWF.SetText("text_blood",  mCharactor.Text["BLOOD_TYPE"]);
		profileLWF.SetText("text_size",  mCharactor.Text["SIZE"]);
		profileLWF.SetText("text_belong",  mCharactor.Text["CLUB_CATEGORY"]);
		profileLWF.SetText("text_interest",  mCharactor.Data["hobby_text"].ToString());
		profileLWF.SetText("text_favorite",  mCharactor.Data["favorite_text"].ToString());

		// 報酬
		var relmc = goalLWF.lwfSearchMovieInstance("getRewardBtnMC");
		// Frame 1 shows the button as active; the "deactivate" label shows it as disabled.
		if (row.Data["is_reward_available"].ToBoolean())
		{
			relmc.GotoAndStop(1);
		} else {
			relmc.GotoAndStop("deactivate");
		}
		// 到達目標
		if (nextRankList.ContainsKey(row.Charactor.pk)){
			var data = nextRankList[row.Charactor.pk];
			// MEntity.Get's result is cast to IGiftEntityModel; when the result is null, the
			// reward text is cleared.
			var reward = (IGiftEntityModel)MEntity.Get(data["entity_type"].ToInt(), data["entity_id"].ToInt());
			// Shows "-" when the current rank already meets or exceeds the goal rank.
			if (row.Data["rank"].ToInt() < data["rank"].ToInt()) {
				goalLWF.SetText("text_nextRank",  data["rank"].ToString());
			} else {
				goalLWF.SetText("text_nextRank",  "-");
			}
			goalLWF.SetText("text_nextPopularity",  data["popularity"].ToString());
			goalLWF.SetText("text_nextTitle", MasterData.Get("charactor.title", data["title"].ToInt())["name"].ToString());
			if (reward == null) {
				goalLWF.SetText("text_nextReward", string.Empty);
			} else {
				goalLWF.SetText("text_nextReward", reward.GetNameWithQuantity(data["quantity"].ToInt()));
			}
		}
		// setAttribute hides a tag's movie clip when its label is empty.
		setAttribute("text_graduateName", mCharactor.Text["CLUB_CATEGORY"], "tag_graduateMC");
		setAttribute("text_tag_belong1Name", mCharactor.Text["CLUB_DETAIL1"], "tag_belong1MC");
		setAttribute("text_tag_belong2Name", mCharactor.Text["CLUB_DETAIL2"], "tag_belong2Name");
		setAttribute("text_tag_visual1Name", mCharactor.Text["VISUAL_CATEGORY_1"], "tag_visual1MC");
		setAttribute("text_tag_visual2Name", mCharactor.Text["VISUAL_CATEGORY_2"], "tag_visual2MC");
		setAttribute("text_tag_visual3Name", mCharactor.Text["VISUAL_CATEGORY_3"], "tag_visual3MC");
		setAttribute("text_tag_character1Name", mCharactor.Text["PERSONALITY_CATEGORY_1"], "tag_character1MC");
		setAttribute("text_tag_character2Name", mCharactor.Text["PERSONALITY_CATEGORY_2"], "tag_character2MC");
		setAttribute("text_tag_character3MC", mCharactor.Text["PERSONALITY_CATEGORY_3"], "tag_character3MC");
		// キャラ画像切り替えのコントローラー
		poseIndex = 0;
		// The left arrow is hidden at pose 0; the right arrow shows only if more than one pose
		// exists.
		setArrowVisible();
		setCharactorParts(mCharactor.pk, charactorList[currentRowIndex].poseList[poseIndex]);
	}

	
	// パーソナルデータ初期化
	private void loadInitialData(int charactor_id=0, SORT_TYPE sortIndex_first=SORT_TYPE.SORT_TYPE_NONE)
	{
		// Applies the requested sort and parses poses and next ranks, then rebuilds
		// charactorListBase, applies the user flags, filters, sorts, renders, wires the drag
		// callback and dropdown, and finally opens the requested character. An empty
		// charactor_list returns before any rebuild, leaving the previous lists in place.
		if (sortIndex_first!=SORT_TYPE.SORT_TYPE_NONE) {
			sortIndex = (int)sortIndex_first;
		}
		PlayerCharactor firstCharactor = null;
		var poseTable = new Dictionary<int, int[]>();
		foreach (var kv in sceneData["results"][1]["charactor_pose"].Items) {
			// Maps a character id to its pose ids as an int array; characters missing here keep
			// the poseList their constructor gives them.
			poseTable[int.Parse(kv.Key)] = kv.Value.ToList().ConvertAll(j => j.ToInt()).ToArray();
		}

		var json = sceneData["results"][0];
		foreach (var kv in json["next_rank"].Items) {
			nextRankList[int.Parse(kv.Key)] = kv.Value;
		}
		var list = json["charactor_list"].ToArray();
		if (list.Length == 0) {
			return;
		}
		charactorListBase.Clear();
		foreach (var data in list) {
			var item = new PlayerCharactor(data);
			if (poseTable.ContainsKey(data["charactor_id"].ToInt())) {
				item.poseList = poseTable[data["charactor_id"].ToInt()];
			}
			charactorListBase.Add(item);
			// Remembers the object to open after the list is rendered; with no match, the list
			// view stays.
			if (data["charactor_id"].ToInt() == charactor_id) {
				firstCharactor = item;
			}
		}

		//　New表示のフラグ
		var charactorNewDic = sceneData["results"][2]["userdata"];
		//　ボイス再生のフラグ
		var playedSounds = sceneData["results"][3]["userdata"];
		//　全部のストーリーを見たかどうかのフラグ
		var charactorStoryAllFlags = sceneData["results"][4]["all_read_charactor_list"];

		foreach (PlayerCharactor item in charactorListBase) {
			// データとってきて反映
			if (charactorNewDic.Contains(item.Charactor.pk.ToString())) {
				if (!charactorNewDic[item.Charactor.pk.ToString()].ToBoolean()) {
					item.isNewFlag = false;
				}
			}
			if (playedSounds.Contains(item.Charactor.pk.ToString())) {
				foreach (VoiceData voice in item.voiceList) {
					// Matches by enum name because e_playVoiceBT stores voice_type.ToString()
					// values.
					foreach (JSON.JsonParse playedVoice in playedSounds[item.Charactor.pk.ToString()].ToList()) {
						if (playedVoice.ToString() == voice.voice_type.ToString()) {
							voice.is_listened =true;
						}
					}
				}
			}
			// Characters absent from all_read_charactor_list count as having unread stories.
			if (charactorStoryAllFlags.Contains(item.Charactor.pk.ToString())) {
				item.isStoryAllRead = charactorStoryAllFlags[item.Charactor.pk].ToBoolean();
			} else {
				item.isStoryAllRead = false;
			}
		}

		setCharaList();
		setBlogList();

		// Dragging moves focus and the preview pose without calling selectChild, since the drag
		// itself already moved the scroll.
		m_dramRollScrollParts.OnDragCallback = (rowIndex, pos1, pos2, dt) => {
			if (currentRowIndex == rowIndex) {
				return;
			}
			setFocus(m_dramRollScrollParts.children[currentRowIndex], false);
			currentRowIndex = rowIndex;
			setFocus(m_dramRollScrollParts.children[rowIndex], true);
		};

		// Label and dropdown selection both come from m_itemList1 at sortIndex.
		SetText("text_sort", m_itemList1[sortIndex]);
		createDropDownParts(sortDropdown, sortIndex, m_itemList1, SetSortDropCallback);

		if (firstCharactor != null) {
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
			showDetail(firstCharactor);
		}
	}

	private void loadStoryData(JSON.JsonParse data)
	{
		// Both lists are cleared first, so each response replaces the previous character's
		// stories.
		m_storyList.Clear();
		m_introStoryList.Clear();
		foreach(var story in data["story_list"].ToArray()) {
			var mStory = MasterData.Get("story.story", story["story_id"].ToInt());
			var storyData = new StoryData(story["card_id"].ToInt());
			storyData.category = (STORY_CATEGORY)mStory["type"].ToInt();
			storyData.title = mStory["title"].ToString();
			foreach(var kv in story["story_list"].Items) {
				// KEY 1 - 5
				var key = int.Parse(kv.Key);
				// key全体と既読情報を保存しつつ生成時に既読/未読処理の切り替えをする
				storyData.rankList.Add(key);
				// For example, story_list {"1":true,"2":false} gives rankList [1,2] and
				// readRankList [1]; backTo compares the two counts to decide whether a story is
				// fully read.
				if (kv.Value.ToBoolean()) {
					storyData.readRankList.Add(key);
				}
			}
			m_storyList.Add(storyData);
		}
		foreach(var introStory in data["introduction_story_list"].ToArray()) {
			// Intro stories with an empty story_list are skipped; regular stories are kept even
			// when empty.
			if (introStory["story_list"].Count > 0) {
				var mIntroStory = MasterData.Get("story.story", introStory["story_id"].ToInt());
				var introStoryData = new StoryData(introStory["card_id"].ToInt());
				introStoryData.category = (STORY_CATEGORY)mIntroStory["type"].ToInt();
				introStoryData.title = mIntroStory["title"].ToString();
				foreach(var kv in introStory["story_list"].Items) {
					// KEY 1 - 5
					var key = int.Parse(kv.Key);
					// key全体と既読情報を保存しつつ生成時に既読/未読処理の切り替えをする
					introStoryData.rankList.Add(key);
					if (kv.Value.ToBoolean()) {
						introStoryData.readRankList.Add(key);
					}
				}
				m_introStoryList.Add(introStoryData);
			}
		}
	}

	private void loadArchiveList(JSON.JsonParse data)
	{
		var archiveList = data["archive_list"].ToArray();
		if (m_archiveList != null) {
			m_archiveList.Clear();
		}
		foreach(var data_arch in archiveList) {

			// One MCard lookup per archive, shared by all of its rows.
			var mCard = MCard.Get(data_arch["card_id"].ToInt());
			// キャラクターとカードを取得して1枚画像にして表示する都合上
			// カテゴリーは解放済みでも中身は未解放のアーカイヴがあるので
			// ここで不要な分データを無視する
			// リザルト系のRANK数は奇数リストだったため
			foreach(var data_rank in data_arch["rank_list"].ToArray()) {
				// Keeps only odd rank ids: rank_list 1,2,3,4 yields rows for ranks 1 and 3.
				var rankKey = data_rank["rank_id"].ToInt();
				if (rankKey%2>0) {
					m_archiveList.Add(new object[]{data_arch, mCard, data_rank["rank_id"].ToInt()});
				}
			}
		}
	}

	private void loadKizunaList(JSON.JsonParse data)
	{
		m_kizunaList.Clear();
		foreach(var setting in data["relation_list"].Items) {
			// Keys of relation_list are parsed as the related character's id.
			KizunaData item = new KizunaData(int.Parse(setting.Key));
			item.grade = setting.Value["grade"].ToString();
			item.nextExperience = setting.Value["next_experience"].ToInt();
			item.expProgress = setting.Value["exp_progress"].ToInt();
			item.experience = setting.Value["experience"].ToInt();
			item.level = setting.Value["level"].ToInt();
			// Uses current at the time the response arrives.
			item.BaseCharactor = current.Charactor;
			m_kizunaList.Add(item);
		}
		sortKizunaList();
	}

	private void sortKizunaList()
	{
		// Orders by relation slot priority, with ties, such as two non-listed characters, sorted
		// by ruby reading.
		m_kizunaList.Sort((data1, data2) => {
			var result = 0;
			// ベスト->その他
			var data1_p = getFriendPriority(data1);
			var data2_p = getFriendPriority(data2);
			result = data1_p - data2_p;
			if (result == 0) {
				return string.Compare(data1.Charactor.Data["ruby"].ToString(), data2.Charactor.Data["ruby"].ToString());
			}
			return result;
		});
	}

	private int getFriendPriority(KizunaData data)
	{
		
		// Priority comes from the first matching slot: best friends 0–2, friends 3–5, rivals 6–8,
		// anyone else 9. A character in Friend2, for example, gets 4.
		var priority = 0;
		if (data.BaseCharactor.BestFriend1 != null && data.BaseCharactor.BestFriend1.pk == data.Charactor.pk) priority = 0;
		else if (data.BaseCharactor.BestFriend2 != null && data.BaseCharactor.BestFriend2.pk == data.Charactor.pk) priority = 1;
		else if (data.BaseCharactor.BestFriend3 != null && data.BaseCharactor.BestFriend3.pk == data.Charactor.pk) priority = 2;
		else if (data.BaseCharactor.Friend1 != null && data.BaseCharactor.Friend1.pk == data.Charactor.pk) priority = 3;
		else if (data.BaseCharactor.Friend2 != null && data.BaseCharactor.Friend2.pk == data.Charactor.pk) priority = 4;
		else if (data.BaseCharactor.Friend3 != null && data.BaseCharactor.Friend3.pk == data.Charactor.pk) priority = 5;
		else if (data.BaseCharactor.Rival1 != null && data.BaseCharactor.Rival1.pk == data.Charactor.pk) priority = 6;
		else if (data.BaseCharactor.Rival2 != null && data.BaseCharactor.Rival2.pk == data.Charactor.pk) priority = 7;
		else if (data.BaseCharactor.Rival3 != null && data.BaseCharactor.Rival3.pk == data.Charactor.pk) priority = 8;
		else priority = 9;
		return priority;
	}

	public GameObject createDropDownParts(string name, int selectedIndex, List<string> list, DropDownListParts.SetIndexCallback callback)
	{
		// The overload that takes a name returns the created object hidden; loadInitialData uses
		// the GameObject overload below.
		var parts = DropDownListParts.SetList(name, list);
		parts.setSelectedIndex(selectedIndex);
		parts.setCallback(callback);
		var go = parts.gameObject;
		go.SetActive(false);
		return go;
	}

	private void createDropDownParts(GameObject go, int selectedIndex, List<string> list, DropDownListParts.SetIndexCallback callback)
	{
		// Binds the list to an existing object, selects the current index and hides it until
		// e_sortBT shows it.
		var parts = DropDownListParts.SetList(go, list);
		parts.setSelectedIndex(selectedIndex);
		parts.setCallback(callback);

		go.SetActive(false);
	}

	private void setAttribute(string name, string label, string mcName)
	{
		var mc = MC(mcName);
		// An empty label hides the tag and does not touch its text; a missing movie clip is
		// tolerated.
		if (label == string.Empty) {
			if (mc != null) {
				mc.SetVisible(false);
			}
		}else {
			if(mc != null){
				mc.SetVisible(true);
			}
			attributeLWF.SetText(name, label);
		}
	}

	private void showNextGoal()
	{
		// Switches to the detail layer without setting m_activeDetail.
		listGameObject.SetActive(false);
		detailGameObject.SetActive(true);
		kizunaListGameObject.SetActive(false);
	}

	private void setFocus(GameObject go, bool focus)
	{
		// Switches the row's charaListMC between its focus and notfocus labels.
		var lwf = go.GetComponent<LWFObjectEx>().lwf;
		var charaListMC = lwf.SearchMovieInstance("charaListMC");
		if (focus) {
			charaListMC.GotoAndStop("focus");
		} else {
			charaListMC.GotoAndStop("notfocus");
		}

		// Side3の左側のスクロールのキャラクターだけ変更

		if (focus) {
			// Focusing picks a random pose of charactorList[currentRowIndex], so callers must
			// update currentRowIndex before calling with true; it also makes that row current.
			var rand = new System.Random();
			var pos = rand.Next(charactorList[currentRowIndex].poseList.Count);
			var chara = charactorList[currentRowIndex].Charactor;
			setCharactorParts(chara.pk, charactorList[currentRowIndex].poseList[pos]);
			current = charactorList[currentRowIndex];
		}
	}

	private void getPartsText()
	{
		if (m_messages==null) {
			m_messages = new GetText("messages");
		}
		if (m_uiTexts==null) {
			// Keys are sorted with string.Compare, and the values of keys starting with SORT_ are
			// appended in that order. That order must match SORT_TYPE.
			m_uiTexts = MasterData.GetAll("ui.ui_blog");

			var items = m_uiTexts.Items;
			var list = new List<KeyValuePair<string, JSON.JsonParse>>(items);

			list.Sort((kvs1, kvs2) => {
				return string.Compare(kvs1.Key, kvs2.Key);
			});

			foreach(var kvs in list) {
				if (kvs.Key.StartsWith("SORT_")) {
					m_itemList1.Add(kvs.Value.ToString());
				}
			}
		}
	}
	
	private void setCharaList() {
		charactorList.Clear();
		// The achievement and unread filters keep only matching characters, so their comparers'
		// flag terms tie at zero and these lists end up in ruby order.
		if (sortIndex == (int)SORT_TYPE.SORT_TYPE_ACHIEVMENT) {
			foreach (PlayerCharactor item in charactorListBase) {
				if (item.hasRankReward) {
					charactorList.Add (item);
				}
			}
		} else if (sortIndex == (int)SORT_TYPE.SORT_TYPE_NO_READ) {
			foreach (PlayerCharactor item in charactorListBase) {
				if (hasAttention(item)) {
					charactorList.Add (item);
				}
			}
		} else {
			foreach (PlayerCharactor item in charactorListBase) {
				charactorList.Add(item);
			}
		}
		
		// List.Sort is not stable; ties that the comparer does not break by ruby may come out in
		// any order.
		charactorList.Sort(m_compares[sortIndex]);
	}
	
	private void setBlogList() {
		ScrollParts.setScroll(
			"ScrollArea", 
			charactorList, 
			(item, uiParts) => {
				var scroll = uiParts.GetComponent<BlogScrollItem>();
				scroll.setItemBlog(item);
			});
		// Every rebuild refocuses row 0, and through setFocus makes the first entry current.
		currentRowIndex = 0;
		if (charactorList.Count > 0) {
			setFocus(m_dramRollScrollParts.children[currentRowIndex], true);
			m_dramRollScrollParts.selectChild(currentRowIndex, 0);
			charactorParts.gameObject.SetActive(true);
		}else{
			// The preview character is hidden when the filter leaves no rows.
			charactorParts.gameObject.SetActive(false);
		}
	}
	
	private void setKizunaList() {
		ScrollParts.setScroll(
			"kizunaScrollArea", 
			m_kizunaList, 
			(item, uiParts) => {
				var scroll = uiParts.GetComponent<BlogKizunaScrollItem>();
				scroll.setItem(item);
			});
	}

	public void SetSortDropCallback(int index, string text)
	{
		// Picking the already active sort does nothing.
		if (sortIndex != index) {
			sortIndex = index;
			SetText("text_sort", text);
			setCharaList();
			setBlogList();
		}
	}
	
	private void setupInitialCondition() {
		if (m_compares == null) {
			// Seven comparers, added in SORT_TYPE order 0..6. Popularity uses y minus x for
			// descending order: x=300 and y=500 give 200, placing y first; ties fall back to
			// sortByRuby.
			m_compares = new List<Comparison<PlayerCharactor>>();
			// SORT_TYPE_NAME
			m_compares.Add((x, y) => {
				return string.Compare(x.Charactor.Data["ruby"].ToString(), y.Charactor.Data["ruby"].ToString());
			});
			// SORT_TYPE_NAME_REVERCE
			m_compares.Add((x, y) => {
				return string.Compare(y.Charactor.Data["ruby"].ToString(), x.Charactor.Data["ruby"].ToString());
			});
			// SORT_TYPE_POPULARITY
			m_compares.Add((x, y) => sortByRuby(y.Data["popularity"].ToInt() - x.Data["popularity"].ToInt(), x, y));
			// SORT_TYPE_POPULARITY_REVERCE
			m_compares.Add((x, y) => sortByRuby(x.Data["popularity"].ToInt() - y.Data["popularity"].ToInt(), x, y));
			// SORT_TYPE_NEW
			m_compares.Add((x, y) => {
				// Bools become 0 or 1; newY-newX is negative when only x is new, so new characters
				// come first.
				var newX = Convert.ToInt32(x.isNewFlag);
				var newY = Convert.ToInt32(y.isNewFlag);
				var compare = newY-newX;
				return sortByRuby(compare, x, y);
			});
			// SORT_TYPE_ACHIEVMENT
			m_compares.Add((x, y) => {
				var achX = Convert.ToInt32(x.hasRankReward);
				var achY = Convert.ToInt32(y.hasRankReward);
				var compare = achY-achX;
				return sortByRuby(compare, x, y);
			});

			// SORT_TYPE_NO_READ
			m_compares.Add((x, y) => {
				var naiX = Convert.ToInt32(hasAttention(x));
				var naiY = Convert.ToInt32(hasAttention(y));
				var compare = naiY-naiX;
				return sortByRuby(compare, x, y);
			});
		}
	}

	private int sortByTakeKey(int compare, PlayerCharactor x, PlayerCharactor y) {
		if (compare == 0) {
			// Breaks ties by ascending Data id.
			return (x.Data["id"].ToInt() - y.Data["id"].ToInt());
		}
		return compare;
	}
	
	private int sortByRuby(int compare, PlayerCharactor x, PlayerCharactor y) {
		if (compare == 0) {
			// Breaks ties by the character's ruby reading.
			return string.Compare(x.Charactor.Data["ruby"].ToString(), y.Charactor.Data["ruby"].ToString());
		}
		return compare;
	}

	private bool hasAttention(PlayerCharactor charactor) {
		var result = false;
		// 報酬が受け取れるか
		if (charactor.hasRankReward) {
			// Returns true as soon as any of three conditions holds: a claimable rank reward, an
			// unread story, or an opened but unheard intimacy-max voice.
			result = true;
			return result;
			// ストーリー
		} 
		if (!charactor.isStoryAllRead) {
			result = true;
			return result;
			// ボイス
		}
		foreach (VoiceData voice in charactor.voiceList) {
			if (voice.voice_type == CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX_ACCOMPLISHMENT || voice.voice_type == CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX) {
				if (!voice.is_listened && voice.is_opened) {
					result = true;
					return result;
				}
			}
		}
		return result;
	}

	private void setCharactorParts(int id, int pose_id) {
		// Passes the ids as strings, and setupObject reloads the preview with them.
		charactorParts.id = id.ToString();
		charactorParts.pose_id = pose_id.ToString();
		charactorParts.setupObject();
	}
	
	private void setArrowVisible() {
		// With 3 poses, index 0 shows only the right arrow and index 2 shows only the left.
		leftArrowBtnMC.SetVisible((poseIndex > 0));
		rightArrowBtnMC.SetVisible((poseIndex < charactorList[currentRowIndex].poseList.Count - 1));
	}

	private void setVoiceScroll() {
		ScrollParts.setScroll(
			voiceListGameObject,
			current.voiceList, 
			(item, uiParts) => {
				// Rows without a BlogVoiceItem are left unfilled.
				var scroll = uiParts.GetComponent<BlogVoiceItem>();
				if (scroll == null) {
					return;
				}
				
				scroll.setItemBlogVoice(item);
			});
	}

	private void setRelationScroll() {
		var friendDict = new Dictionary<int, MCharactor>();
		// Tells each relation row whether its friend appears in the displayed list, and so whether
		// e_goBlogBT can open that friend.
		var charactorIds = charactorList.ConvertAll<int>(pCharactor => pCharactor.Charactor.pk);
		var relationList = current.Charactor.RelationALL;
		for (int i=0; i<relationList.Count; i++) {
			friendDict.Add(i, relationList[i]);
		}
		// Rows are the indices 0..n-1 into RelationALL; each row receives the friend, its index
		// and the membership flag.
		var displayList = new List<int>(friendDict.Keys);
		ScrollParts.setScroll(
			relationListGameObject,
			displayList,
			(item, uiParts) => {
				var scroll = uiParts.GetComponent<BlogScrollRelation>();
				if (scroll == null) {
					return;
				}
				scroll.setItemBlogRelation(current.Charactor,  friendDict[item], item, charactorIds.Contains(friendDict[item].pk));
			});
	}
	
	private void setStoryScroll() {
		// Passes the lists filled by the last loadStoryData response.
		storyScroll.setStoryItems(m_storyList, m_introStoryList);
	}
	
	private void setArchiveScroll() {
		if (m_archiveList == null) {
			return;
		}
		// Each row receives one {JSON, MCard, rank} entry.
		ScrollParts.setScroll(
			archiveListGameObject,
			m_archiveList, 
			(item, uiParts) => {
				var scroll = uiParts.GetComponent<BlogScrollArchive>();
				if (scroll == null) {
					return;
				}
				
				scroll.setItemBlogArchive(item);
			});
		
	}

	// ストーリー再生
	private void loadStoryCommand(StoryData data, int rank) {
		// Whether this rank is already read is passed to the story player along with the card and
		// rank.
		var cardId = data.Card.pk;
		// 既読か未読か
		var isRead = data.readRankList.Contains(rank);
		playStory(cardId, rank, isRead);
	}

	private void playStory(int card_id, int rank_id, bool is_read)
	{
		// The story player receives {card_id, rank_id, is_read} in that order; on return, backTo
		// receives the viewed flag.
		Singleton<SceneManager>.instance.changeScene("storyPlayer", new object[]{card_id, rank_id, is_read}, false, true, false);
	}

	/// <summary>
	/// Empty UIReceiver implementation.
	/// </summary>
	public void UIReceiverReset()
	{
	}

	/// <summary>
	/// Returns null, so no delegate receiver is provided.
	/// </summary>
	public GameObject getDelegateUIReceiver() {
		return null;
	}
}
