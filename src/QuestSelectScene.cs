/*
 * Runs a quest selection screen as a small state machine held in currentPhase, with four phases: a
 * main list, a sub list for one character or for the special quests, a difficulty list, and a deck
 * confirmation panel. startTo reads the four bulk responses requested by GetSendAPI and refreshes
 * card and deck data. It then either reopens a character's sub list or shows the main list. Tap
 * handlers move forward through the phases and e_side_returnBT moves back one phase at a time,
 * with iTween sliding panels between their positions recorded in Init and x = -1080.
 * _isTweenAnimation blocks most handlers while a slide runs and is cleared by
 * OnCompletediTweenAnimation when a slide completes. Starting a quest posts to the enter API,
 * animates the activity point drop in SubAP and then changes scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HTTP;
using JSON;
using Quest;

public class QuestSelectScene : SceneBase, UIReceiver
{
	public GameObject header;
	public GameObject supporter;
	public GameObject confirm;
	public GameObject StatusBtnObj;
	public QuestSideMenuController sideMenuController;
	public QuestScroll mainScroll;
	public QuestSubScroll subScroll;
	public GameObject supporterList;
	/// <summary>
	/// Quad mesh object built in CreateCharactorMesh; it must exist before Init registers its
	/// position.
	/// </summary>
	private GameObject charactor;
	/// <summary>
	/// Resting position of the confirm panel, read in Init before the panel is moved to x = -1080;
	/// showConfirm slides the panel to this x.
	/// </summary>
	private Vector3 confirmDefaultPosition;
	public QuestCharactorDetail popup;
	public QuestClearRewardPopup clear_reward_popup;
	public LWFParts questBase2;
	public GameObject rader_chart;
	public LWFParts rader_chart_lwf;
	public RaiderChart chart;
	public PopupParts questReadyPopUpBase;
	public PopupParts questRewardQuestReward;
	public TouchArea touchArea;
	public LWFParts subjectParamUp;
	public GameObject levelScrollArea;
	/// <summary>
	/// True while the status radar chart is shown, so hideDifficulty knows to slide the chart out
	/// and bring the status button back.
	/// </summary>
	private bool disp_rader;
	private MUser User = MUser.Get();
	private JsonParse charactor_subjects;
	/// <summary>
	/// Set while a quest entry request and its activity point animation run, so Update does not
	/// overwrite the header values SubAP is counting down.
	/// </summary>
	private bool is_sub_animetion = false;
	/// <summary>
	/// Input lock for handlers that start slides; set before a tween and cleared by
	/// OnCompletediTweenAnimation when an iTween with that oncomplete finishes.
	/// </summary>
	private bool _isTweenAnimation;
	/// <summary>
	/// Character whose sub list is open; e_statusBT looks up its subject values in
	/// charactor_subjects with this id.
	/// </summary>
	private int current_subscroll_charactor_id = 0;
	/// <summary>
	/// First bulk response (the quest list), kept after sceneData is cleared so later list switches
	/// and SetTitle can still read it.
	/// </summary>
	protected JsonParse questList = null;
	/// <summary>
	/// The three difficulty levels offered by the level list; each value is passed to
	/// QuestLevelSelectList.setItem.
	/// </summary>
	private int[] difficulty = new int[]{1, 2, 3};
	/// <summary>
	/// Positions recorded in Init, keyed by GameObject instance id, that resetPosition restores
	/// before slides.
	/// </summary>
	private Dictionary<int, Vector3> defaultPositions = new Dictionary<int, Vector3>();
	/// <summary>
	/// Indexed by the normal quest group_id, so 1 selects "monday" and 7 the last label; index 0 is
	/// an empty label.
	/// </summary>
	private static string[] weekDayLabel = new string[] { string.Empty, "monday", "tuesday", "wednesday", "thursday", "fryday", "saturday", "sunday" }; 
	
	public void UIReceiverReset()
	{
	}
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
	public QuestSelectPhase currentPhase{ get; private set; }
	public QuestType questType{ get; private set; }
			
	/// <summary>
	/// Refreshes the activity point text, bar and countdown whenever the user model reports a
	/// change, except during quest entry.
	/// </summary>
	private void Update()
	{
		if(!is_sub_animetion && User.IsModified()){
			LWFParts parts = GetLWFParts("Header");

			if( parts != null )
			{
				parts.SetText("text_ap", User.Data["activity_point"].ToString() + "/" + User.Data["max_activity_point"].ToString()) ;
				parts.SetBar("apGaugeMC", User.Data["activity_point"].ToLong(), User.Data["max_activity_point"].ToLong());
				// The string overload of StopCoroutine only stops coroutines started by name,
				// which is why both calls use the method name; stopping first keeps a single
				// countdown running on the label.
				StopCoroutine("RecoveryTimeCountDown");
				// Seconds until full = missing points × seconds per point; e.g. max 50, current 47
				// and 180 per point give 540 seconds.
				StartCoroutine("RecoveryTimeCountDown", new object[]{ "text_apTime", (User.Data["max_activity_point"].ToDouble() - User.Data["activity_point"].ToDouble()) * User.Data["activity_point_per_seconds"].ToDouble() });
			}
		}
	}
	
	/// <summary>
	/// args[0] is the header text label and args[1] a boxed double of seconds; the text updates
	/// once per second until the count reaches zero, then the label is cleared.
	/// </summary>
	private IEnumerator RecoveryTimeCountDown(object[] args)
	{
		string label = (string)args[0];
		// Rounds up so a fraction of a second still shows; the unboxing cast requires args[1] to
		// be a double.
		int restTimeSeconds = (int)Math.Ceiling((double)args[1]);
		GetText uitext = new GetText("ui_quest_deckselect");
		LWFParts parts = GetLWFParts("Header");
		questBase2.lwfObject.lwf.SearchFrame(questBase2.lwfObject.lwf.rootMovie, string.Empty);

		// Without a header part nothing is shown and the coroutine ends at once.
		if(parts!=null){
			while(restTimeSeconds>0){
				// Tracing 540 seconds: hour 0, minutes 9, seconds 0, so the minute label is used
				// with "00"; 3700 seconds gives hour 1 and minutes "01". The hour value wraps at
				// 24.
				int hour = restTimeSeconds / 3600 % 24;
				int minutes = restTimeSeconds / 60 % 60;
				int seconds = restTimeSeconds % 60;
				if(hour>0){
					parts.SetText(label, uitext["LABEL_RECOVERY_HOUR"].Trans(new Hashtable{{"hour",hour},{"min", string.Format("{0:D2}",minutes)}}));
				}else{
					parts.SetText(label, uitext["LABEL_RECOVERY_MIN"].Trans(new Hashtable{{"min",minutes},{"sec", string.Format("{0:D2}",seconds)}}));
				}
				restTimeSeconds--;
				yield return new WaitForSeconds(1);
			}
			parts.SetText(label, string.Empty);
		}
	}
	
	
	/// <summary>
	/// A later call for the same object overwrites the stored position.
	/// </summary>
	private void registerPosition(GameObject go){
		defaultPositions[go.GetInstanceID()] = go.transform.position;
	}
	
	/// <summary>
	/// Objects that were never registered are left where they are.
	/// </summary>
	private void resetPosition(GameObject go ){
		int id = go.GetInstanceID();
		if( defaultPositions.ContainsKey(id) ){
			go.transform.position = defaultPositions[id];
		}
	}
	
	/// <summary>
	/// Sets the scene up once; the order of the steps matters for the positions that get recorded.
	/// </summary>
	public override void Init()
	{
		// The default is read before the move, so the position registered for confirm below is the
		// x = -1080 one, and showConfirm slides from there to confirmDefaultPosition.x.
		confirmDefaultPosition = confirm.transform.position;
		confirm.transform.position = new Vector3(-1080, confirmDefaultPosition.y, confirmDefaultPosition.z);
		// Creates charactor, which registerPosition(charactor) below needs.
		CreateCharactorMesh();
		base.Init();
		registerPosition( header );
		registerPosition( supporter );
		registerPosition( confirm );
		registerPosition( mainScroll.gameObject );
		registerPosition( subScroll.gameObject );
		registerPosition( supporterList );
		registerPosition( charactor );
		registerPosition( questBase2.gameObject );
		registerPosition( rader_chart.gameObject );
		registerPosition( levelScrollArea );
		registerPosition( StatusBtnObj );
		
		// The return button steps back one phase through e_side_returnBT.
		returnButtonCallback = e_side_returnBT;
		
		var qmanager = Singleton<QuestManager>.instance;
		
	}
	
	/// <summary>
	/// Returning to this scene rebuilds it through startTo with the same arguments.
	/// </summary>
	public override void backTo(object[] args)
	{
		base.backTo(args);
		startTo(args);
	}
	
	/// <summary>
	/// startTo reads the results by index, so the order of these four requests must stay: quest
	/// list, card list, deck detail, deck chain counts.
	/// </summary>
	public static RequestMessage GetSendAPI(object[] args)
	{
		BulkRequest br = RequestManager.API.bulk();
		br.AddGet("/api/quest/list/",null,null);
		br.AddGet("/api/card/list/",null,null);
		br.AddGet("/api/carddeck/detail/",null,null);
		br.AddGet("/api/carddeck/chaincount/",null,null);
		return br;
	}
	
	/// <summary>
	/// Also clears _isTweenAnimation, so a lock left by a slide that never completed does not block
	/// input on entry.
	/// </summary>
	public override void startTo(object[] args)
	{
		_isTweenAnimation = false;
		Singleton<SceneManager>.instance.EnableHardKey();
		Singleton<SceneManager>.instance.enableGlobalMenu();
		Singleton<SceneManager>.instance.setBackground("Images/Background/back_schoolroom" , SceneManager.BackgroundType.IMAGE);

		confirm.SetActive(false);
		
		questBase2.gameObject.SetActive(false);
		rader_chart.gameObject.SetActive(false);
		levelScrollArea.SetActive(false);
		StatusBtnObj.SetActive(false);
				
		// results[0] is the quest list, [1] cards, [2] deck and [3] deck chain data, matching the
		// order in GetSendAPI.
		questList = sceneData["results"][0];
		confirm.GetComponent<QuestDeckSelect>().deckChainCountList = sceneData["results"][3]["deck_chain_count_list"];
		Singleton<QuestManager>.instance.SetReaderSkill(sceneData["results"][3]["deck_reader_skill"]);
		sideMenuController.SetEnableRaidBtn(false);
		charactor_subjects = questList["charactor_subject_dict"];
		
		// Update card and deck data
		{
			// Card Data
			Dictionary<string, MPlayerCard> cardDataDict = new Dictionary<string, MPlayerCard>();
			cardDataDict.Clear();
			JsonParse jCard = sceneData["results"][1];
			for (int i=0; i<jCard["card_list"].Count; i++)
			{
				MPlayerCard card = new MPlayerCard( jCard["card_list"][i] );
				// Cards are keyed by their id as a string; Dictionary.Add throws if an id repeats.
				cardDataDict.Add( card.Data["id"].ToString(), card );
			}
			// Deck Data
			JsonParse jDeck = sceneData["results"][2];
			// The deck is rebuilt from the deck response using these card objects.
			Singleton<MUserCore>.instance.CardDeck.SetData( jDeck, cardDataDict );
		}
		
		var qManager = Singleton<QuestManager>.instance;
		int charactorID = qManager.GetQuestCharactorID();
		qManager.SetPickUpList(questList["pickup_charactor"]);
		
		// Reopens the sub list of the quest character held by QuestManager only when at least two
		// arguments are passed, the id is positive and the normal quest list has an entry for it;
		// otherwise the main list is shown without slides.
		if(args!=null && args.Length>=2 && charactorID>0 && questList["normal_quest"]["quest_list"].Contains(charactorID.ToString())){
			mainScroll.Reset();
			// The main list is filled without animation behind the sub list, so it has items when
			// the return button brings it back.
			mainScroll.setNormalQuestList(questList["normal_quest"]["quest_list"], questList["pickup_charactor"], false);
			int subListTYpe = qManager.GetQuestType();
			showSubScroll(questList["normal_quest"]["quest_list"][charactorID.ToString()]["list"], subListTYpe, charactorID);
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		}else{
			showHeader(false);
			showNormalQuestList(false);
		}
		
		sideMenuController.ShowQuestSelect();
		GetLWFParts("SideMenuSpecialQuest").gameObject.SetActive(false);
		GetLWFParts("SideMenuNormalQuest").gameObject.SetActive(false);

		LWFParts parts = GetLWFParts("Header");
		GetText uitext = new GetText("ui_quest_deckselect");
		
		
		// Lets Update refresh the header again.
		is_sub_animetion = false;

		parts.SetText("text_level", User.Data["level"].ToString());
		parts.SetText("text_exp", uitext["LABEL_EXP"].Trans(new Hashtable{{"exp", User.Data["next_experience"].ToString()}}));
		parts.SetBar("lvGaugeMC", User.Data["exp_progress"].ToLong(), 100);
				
		parts.SetText("text_ap", User.Data["activity_point"].ToString() + "/" + User.Data["max_activity_point"].ToString());
		parts.SetBar("apGaugeMC", User.Data["activity_point"].ToLong(), User.Data["max_activity_point"].ToLong());
		StopCoroutine("RecoveryTimeCountDown");
		// Same countdown formula as in Update.
		StartCoroutine("RecoveryTimeCountDown", new object[]{ "text_apTime", (User.Data["max_activity_point"].ToDouble() - User.Data["activity_point"].ToDouble()) * User.Data["activity_point_per_seconds"].ToDouble() });
		// Removes the listener that e_startBT sets while a quest entry is in progress.
		touchArea.removeListener();
		// sceneData is dropped once read; questList and charactor_subjects keep the parts still
		// needed.
		sceneData = null;
	}
	
	/// <summary>
	/// Sets the quest title movie to the given frame label and title text; only the "normal" label
	/// adds the time left today, the week day frame and the school icon frame.
	/// </summary>
	public void SetTitle(string name, string label = "normal"){
		LWFParts parts = GetLWFParts("QuestTitle");
		LWF.Movie mc = parts.lwfSearchMovieInstance("questTitleMC");
		mc.GotoAndStop(label);
		parts.SetText(mc, "text_missionTitle", name);
		
		if(label.Equals("normal")){
			GetText uitext = new GetText("ui_quest_deckselect");
			DateTime dt = DateTime.Now;
			// Counts down to the end of the local day: at 22:40 remaining_hour is 1 and the hour
			// text is used; at 23:40 it is 0, so remaining_min 20 is shown.
			int remaining_hour = 23 - dt.Hour;
			int remaining_min = 60 - dt.Minute;
			string press_limit;
			if(remaining_hour > 0){
				press_limit = uitext.Trans("REMAINING_HOUR", new Hashtable{{"time", remaining_hour}});
			}else{
				press_limit = uitext.Trans("REMAINING_MIN", new Hashtable{{"time", remaining_min}});
			}
			parts.SetText(mc, "text_limitTime", press_limit );
			LWF.Movie daymc = parts.lwfSearchMovieInstance("calenderMC");
			// group_id indexes weekDayLabel, so it must be within 0–7; it also selects the school
			// icon frame directly.
			int week = questList["normal_quest"]["group_id"].ToInt();
			if( daymc != null ){
				daymc.GotoAndStop(weekDayLabel[week]);
			}
			LWF.Movie schoolIconMC = parts.lwfSearchMovieInstance("schoolIconMC");
			if( schoolIconMC != null ){
				schoolIconMC.GotoAndStop(week);
			}
		}
	}
	
	/// <summary>
	/// resetPosition puts the header at its resting place and MoveFrom then slides it in from x =
	/// -1080; without animation it just appears there.
	/// </summary>
	protected void showHeader(bool is_anime = true)
	{
		resetPosition( header );
		if(is_anime) iTween.MoveFrom(header, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f));
	}
	
	private void hideHeader()
	{
		// Starting from the resting place makes the slide out begin at the same spot even if an
		// earlier slide was stopped midway.
		resetPosition( header );
		iTween.MoveTo(header, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f));
	}
	
	public void showNormalQuestList(bool is_anime = true){
		clearMainScroll(is_anime);
		JsonParse data = MasterData.Get("charactor.group", questList["normal_quest"]["group_id"].ToInt());
		SetTitle(data["name"].ToString(), "normal");
		mainScroll.setNormalQuestList(questList["normal_quest"]["quest_list"], questList["pickup_charactor"], is_anime);
		currentPhase = QuestSelectPhase.MainScroll;
	}
	
	/// <summary>
	/// On the main list, the list slides out first and iTween calls showNormalQuestList on this
	/// object when done; in other phases the list is rebuilt at once.
	/// </summary>
	public void switchNormalQuestList()
	{
		if(currentPhase == QuestSelectPhase.MainScroll){
			iTween.MoveTo(mainScroll.gameObject, iTween.Hash(
				"easetype", "easeInQuad",
				"x", -1080,
				"time", 0.3f,
				"oncomplete", "showNormalQuestList",
				"oncompletetarget", gameObject
			));
		}else{
			showNormalQuestList(true);
		}
	}
	
	/// <summary>
	/// Fills the main list with event, weekly and special quests in that order, passing 4, 2 and 3
	/// as the type for each group.
	/// </summary>
	public void showSpecialQuestList(){
		clearMainScroll();
		if(questList["event_quest"]["quest_list"].Count > 0)
		foreach(KeyValuePair<string, JsonParse> item in questList["event_quest"]["quest_list"].Items)
		{
			mainScroll.setSpecialQuestList(item.Value, 4);
		}
		if(questList["weekly_quest"]["quest_list"].Count > 0)
		foreach(KeyValuePair<string, JsonParse> item in questList["weekly_quest"]["quest_list"].Items)
		{
			mainScroll.setSpecialQuestList(item.Value, 2);
		}
		if(questList["special_quest"]["quest_list"].Count > 0)
		foreach(KeyValuePair<string, JsonParse> item in questList["special_quest"]["quest_list"].Items)
		{
			mainScroll.setSpecialQuestList(item.Value, 3);
		}
		currentPhase = QuestSelectPhase.MainScroll;
	}
	
	/// <summary>
	/// Same pattern as switchNormalQuestList, but for the special lists.
	/// </summary>
	public void switchSpecialQuestList()
	{
		if(currentPhase == QuestSelectPhase.MainScroll){
			iTween.MoveTo(mainScroll.gameObject, iTween.Hash(
				"easetype", "easeInQuad",
				"x", -1080,
				"time", 0.3f,
				"oncomplete", "showSpecialQuestList",
				"oncompletetarget", gameObject
			));
		}else{
			showSpecialQuestList();
		}
	}
	
	public void showMainScroll()
	{
		resetPosition( mainScroll.gameObject );
		iTween.MoveFrom(mainScroll.gameObject, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.3f));
	}
	
	/// <summary>
	/// Hides the sub list, character panels and confirm panel, then stops any main list slide and
	/// resets its position so new items start from the resting place.
	/// </summary>
	public void clearMainScroll(bool is_anime=true)
	{
		hideSubScroll(is_anime);
		hideCharactorHeader(is_anime);
		hideConfirm(is_anime);
		
		iTween.Stop(mainScroll.gameObject);
		resetPosition( mainScroll.gameObject );
		mainScroll.Reset();
	}
	
	/// <summary>
	/// Leaves the main list at x = -1080; showMainScroll resets it before sliding it back.
	/// </summary>
	public void hideMainScroll()
	{
		iTween.MoveTo( mainScroll.gameObject, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.3f));
	}
	
	
	/// <summary>
	/// Handles a tap on a main list item: its QuestMainList component gives the list type and
	/// character id, and extraData carries the quest list for the sub list.
	/// </summary>
	private void e_showSubScroll(UIEvent e)
	{
		// Ignored outside the main list phase, so taps reaching the list while a later step is
		// open do nothing.
		if(currentPhase != QuestSelectPhase.MainScroll) return;
		Singleton<LWFManager>.instance.SetPushedButton();
		hideMainScroll();
		int subListType = e.parts.GetComponent<QuestMainList>().subListType;
		int charactorID = e.parts.GetComponent<QuestMainList>().charactorID;
		hideHeader();
		showSubScroll((JsonParse) e.extraData, subListType, charactorID);
	}
	
	/// <summary>
	/// extraData carries the quest id as a boxed int; the quest ready popup is shown and then
	/// filled with that id.
	/// </summary>
	private void e_showQuestDetail(UIEvent e)
	{
		if(currentPhase != QuestSelectPhase.MainScroll) return;
		Singleton<LWFManager>.instance.SetPushedButton();
		int id = (int)e.extraData;
		Singleton<PopupManager>.instance.show(questReadyPopUpBase);
		popup.SetData(id);
	}
	
	/// <summary>
	/// Chooses a quest from the sub list: stores it in QuestManager and moves on to the difficulty
	/// list.
	/// </summary>
	private void e_showSuppoterList(UIEvent e)
	{
		if(currentPhase != QuestSelectPhase.SubScroll){
			return;
		}
		if(_isTweenAnimation){
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<QuestManager>.instance.SetQuestData((JsonParse) e.extraData);
		// The lock is cleared when the slide started by hideSubScroll completes.
		_isTweenAnimation = true;
		hideSubScroll();
		showDifficulty((JsonParse) e.extraData);
	}

	/// <summary>
	/// Requests reward info for the quest in extraData by its quest_type and quest_id; the popup
	/// opens only from the success callback.
	/// </summary>
	protected virtual void e_showRewardDetail(UIEvent e)
	{
		if(currentPhase != QuestSelectPhase.SubScroll){
			return;
		}
		if(_isTweenAnimation){
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();

		JsonParse data = (JsonParse)e.extraData;

		var message = RequestManager.API.get(
			string.Format(
				"/api/quest/info/reward/{0}/{1}",
				data["quest_type"].ToInt(),
				data["quest_id"].ToInt()
			)
		);
		message.Send((responce) => {
			Singleton<PopupManager>.instance.show(questRewardQuestReward);
			clear_reward_popup.SetData( responce.data );
		});
	}
	
	/// <summary>
	/// Enters the selected quest with the current deck and chosen difficulty.
	/// </summary>
	private void e_startBT(UIEvent e){
		// Blocks entry only when card_count exceeds max_card; equal counts pass.
		if( User.Data["max_card"].ToInt() < User.Data["card_count"].ToInt() )
		{
			PopupManager pm = Singleton<PopupManager>.instance;
			pm.showFullCardPopup();
			return;
		}
		
		// Hard keys are enabled again on the empty activity point path and on failure.
		Singleton<SceneManager>.instance.DisableHardKey();
		Singleton<LWFManager>.instance.SetPushedButton();

		MUserDeck.MDeck deck = Singleton<QuestManager>.instance.GetCurrentDeck();
		List<string> charactor_dict = new List<string>();
		
		foreach( MPlayerCard card in deck.CardList ){
			charactor_dict.Add(card.Charactor.pk.ToString());
		}
		QuestManager manager = Singleton<QuestManager>.instance;

		// Stops Update from refreshing the header while SubAP animates.
		is_sub_animetion = true;
		// Read before the request so SubAP can count down from the value shown before entry.
		int old_ap = User.Data["activity_point"].ToInt();
		RequestMessage message = RequestManager.API.post("/api/quest/enter/");
		message.SetData("quest_type", manager.GetQuestType());
		message.SetData("quest_id", manager.GetQuestID());
		message.SetData("difficulty", manager.GetDifficulty());
		message.SetData("deck_name", manager.GetCurrentDeck().Type);
		
		// The listener is removed again on the empty activity point path, on failure and at the
		// end of SubAP.
		touchArea.setListener();
		message.Send((responce) => {
			// When the server reports no activity points, the entry is abandoned: the header lock,
			// touch listener and hard key state are undone and the recovery popup opens.
			if(responce.data["is_ap_empty"].ToBoolean()){
				is_sub_animetion = false;
				Singleton<PopupManager>.instance.showRecoveryApPopup();
				touchArea.removeListener();
				Singleton<SceneManager>.instance.EnableHardKey();
			}else{
				// Play Voice
				if (manager.GetQuestCharactorID() > 0)
				{
					MCharactor charactor = MCharactor.Get(manager.GetQuestCharactorID());
					Singleton<SoundManager>.instance.stopVoice();
					Singleton<SoundManager>.instance.playVoice( charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_BATTLE_START) );
				}

				// Entry results are stored in QuestManager before SubAP changes scene.
				manager.ThemeCharactor = new PlayerCharactor(responce.data["theme_charactor"]);
				manager.SetDeckChainSkillList(responce.data["chain_skill_list"]);
				manager.SetDeckRelationList(responce.data["relation_list"]);
				manager.SetQuestData(responce.data["quest_status"]);
				manager.SetCurrentQuestRankToConditions(responce.data["quest_score_reward_condition"]);

				StartCoroutine("SubAP", old_ap);
			}
		}, (response) => {
			is_sub_animetion = false;
			touchArea.removeListener();
			Singleton<SceneManager>.instance.EnableHardKey();
		});
		
	}
	
	/// <summary>
	/// Waits half a second, reads the new activity point value, steps the header from old_ap down
	/// to it and then changes to the questLesson scene.
	/// </summary>
	private IEnumerator SubAP(int old_ap){
		yield return new WaitForSeconds(0.5f);
		int new_ap = User.Data["activity_point"].ToInt();
		LWFParts parts = GetLWFParts("Header");
		
		// One second is spread over the drop, e.g. 30 to 20 points waits 0.1 seconds per step; if
		// the points did not drop, the one step shown waits the whole second.
		float wait_time = (float)1 / Mathf.Max(old_ap - new_ap, 1);
		if( parts != null )
		{
			// Both ends are drawn, so 30 to 20 takes 11 steps; equal values draw old_ap once, and
			// a rise draws nothing.
			for(int i=old_ap; i>=new_ap; i--){
				parts.SetText("text_ap", i + "/" + User.Data["max_activity_point"].ToString());
				parts.SetBar("apGaugeMC", i, User.Data["max_activity_point"].ToLong());
				yield return new WaitForSeconds(wait_time);
			}
		}
		Singleton<SceneManager>.instance.changeScene("questLesson", null, true, true, false);
		
		touchArea.removeListener();
	}

	/// <summary>
	/// Picks a greeting voice type from the local hour; 00–05 shares the night voice.
	/// </summary>
	private CommonConst.VOICE_TYPE setHourVoiceType()
	{
		DateTime dt = DateTime.Now;
		IEnumerable<int> morning 		= Enumerable.Range(06, 4); // from 6 to 9
		IEnumerable<int> day 			= Enumerable.Range(10, 6); // from 10 to 15
		IEnumerable<int> evening 		= Enumerable.Range(16, 4); // from 16 to 19
		IEnumerable<int> night 			= Enumerable.Range(20, 4); // from 20 to 23
		IEnumerable<int> midnight 		= Enumerable.Range(00, 6); // from 00 to 5
		
		if (morning.Contains(dt.Hour)) return CommonConst.VOICE_TYPE.VOICE_TYPE_MONING;		 // 06:00 - 09:59
		if (day.Contains(dt.Hour)) return CommonConst.VOICE_TYPE.VOICE_TYPE_AFTERNOON;	 // 10:00 - 15:59
		if (evening.Contains(dt.Hour)) return CommonConst.VOICE_TYPE.VOICE_TYPE_EVENING;		 // 16:00 - 19:59
		if (night.Contains(dt.Hour)) return CommonConst.VOICE_TYPE.VOICE_TYPE_NIGHT;			 // 20:00 - 23:59
		if (midnight.Contains(dt.Hour)) return CommonConst.VOICE_TYPE.VOICE_TYPE_NIGHT;			 // 00:00 - 05:59
		
		// DateTime.Hour is 0–23 and each such hour matches a range above, so this return is not
		// reached.
		return CommonConst.VOICE_TYPE.VOICE_TYPE_AFTERNOON;
	}

	/// <summary>
	/// Opens the sub list for a character (charactorID &gt; 0) or for a list without one, which is
	/// shifted to x = -150.
	/// </summary>
	private void showSubScroll(JsonParse data, int subListType, int charactorID)
	{
		// The radar chart starts hidden for a newly opened list.
		disp_rader = false;
		hideHeader();
		clearSubScroll();
		questType = (QuestType) subListType;
		currentPhase = QuestSelectPhase.SubScroll;

		if(charactorID > 0)
		{
			// Kept so e_statusBT can show this character's subject values.
			current_subscroll_charactor_id = charactorID;
			MCharactor charactor = MCharactor.Get(charactorID);
			// Loads the medium image and a time-of-day voice; SetCharactor slides them in once the
			// texture arrives.
			SetCharactor(charactor.GetImagePath(ImageSize.Medium), charactor.GetVoicePath(setHourVoiceType()));
			
			
			questBase2.SetText("text_charaName", charactor.Name);
			
			questBase2.lwfSearchMovieInstance("schoolIconMC").GotoAndStop(charactor.Data["group_id"].ToInt());
			questBase2.lwfSearchMovieInstance("attributeMarkMC").GotoAndStop(charactor.Data["element_id"].ToInt());
			
			// An empty list counts as all cleared; a single quest with clear_count 0 is enough to
			// show the reward text instead.
			bool isClear_all = true;
			foreach(var item in data.ToArray()){
				if(item["clear_count"].ToInt()==0){
					isClear_all = false;
					break;
				}
			}
			GetText uitext = new GetText("ui_quest_deckselect");
			if(isClear_all){
				questBase2.SetTextFit("text_comment", uitext["ALLCLEARED"].ToString());
			}else{
				
				// The group clear reward is looked up through the first quest's master data
				// card_id; when none exists the comment text is emptied.
				QuestManager.QuestMasterData quest_m_data = Singleton<QuestManager>.instance.GetQuestMasterData(data[0]["quest_type"].ToInt(), data[0]["quest_id"].ToInt());
				JsonParse groupClearReward = Singleton<QuestManager>.instance.GetGroupClearRewardData(subListType, quest_m_data.card_id);
				if( groupClearReward != null )
				{
					IEntityModel entity = MEntity.Get( groupClearReward["entity_type"].ToInt(), groupClearReward["entity_id"].ToInt() );
					questBase2.SetTextFit("text_comment", uitext.Trans("ALLCLEAR_REWARD", new Hashtable{{"entity_name", entity.GetNameWithQuantity( groupClearReward["quantity"].ToInt() )}}));
				}
				else
				{
					questBase2.SetTextFit("text_comment", string.Empty);
				}
			}
		}else{
			// Fix ui position
			Vector3 pos = subScroll.gameObject.transform.position;
			subScroll.gameObject.transform.position = new Vector3(-150, pos.y, pos.z);
		}
		subScroll.setScroll(data, subListType);
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
	}

	/// <summary>
	/// Without parameters: brings back the already filled sub list, plus the character panels for
	/// normal quests.
	/// </summary>
	private void showSubScroll(){
		disp_rader = false;
		
		// Stops running slides so the resets below are not overwritten by an earlier tween.
		iTween.Stop(charactor);
		iTween.Stop(subScroll.gameObject);
		iTween.Stop(questBase2.gameObject);
		iTween.Stop(rader_chart.gameObject);
		iTween.Stop(StatusBtnObj);
		
		resetPosition( subScroll.gameObject );
		questBase2.gameObject.SetActive(false);
		rader_chart.gameObject.SetActive(false);
		StatusBtnObj.SetActive(false);
		
		if(questType == QuestType.NormalQuest){
			iTween.MoveTo(charactor, iTween.Hash("easetype", "easeInQuad", "x", -350, "time", 0.2f, "delay", 0.3f));
			
			// The panels are activated before resetPosition and the radar chart is then hidden
			// again; it stays hidden until e_statusBT.
			questBase2.gameObject.SetActive(true);
			rader_chart.gameObject.SetActive(true);
			StatusBtnObj.SetActive(true); 
			resetPosition( questBase2.gameObject );
			resetPosition( rader_chart.gameObject );
			resetPosition( StatusBtnObj );
			
			rader_chart.gameObject.SetActive(false);
			
			iTween.MoveFrom(questBase2.gameObject, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f, "delay", 0.3f));
			iTween.MoveFrom(StatusBtnObj, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f, "delay", 0.3f));
		}else{
			resetPosition( subScroll.gameObject );
			Vector3 pos = subScroll.gameObject.transform.position;
			subScroll.gameObject.transform.position = new Vector3(-150, pos.y, pos.z);
		}
		// The sub list's slide-in clears _isTweenAnimation when it completes.
		iTween.MoveFrom(subScroll.gameObject, iTween.Hash(
			"easetype", "easeInQuad",
			"x", -1080,
			"time", 0.5f,
			"oncomplete", "OnCompletediTweenAnimation",
			"oncompletetarget", gameObject
		));
	}
	
	/// <summary>
	/// Used when stepping back from the difficulty list: only the sub list slides in, and its
	/// completion clears the lock.
	/// </summary>
	private void showSubScrollOnly(){
		iTween.Stop(subScroll.gameObject);
		resetPosition( subScroll.gameObject );
		iTween.MoveFrom(subScroll.gameObject, iTween.Hash(
			"easetype", "easeInQuad",
			"x", -1080,
			"time", 0.5f,
			"oncomplete", "OnCompletediTweenAnimation",
			"oncompletetarget", gameObject
		));
	}
	
	/// <summary>
	/// Slides the character image to x = -350 and the quest base and status button in from x =
	/// -1080 after 0.3 seconds; the radar chart is left inactive.
	/// </summary>
	private void showCharactorHeader(){
		iTween.Stop(charactor);
		iTween.Stop(questBase2.gameObject);
		iTween.Stop(rader_chart.gameObject);
		iTween.Stop(StatusBtnObj);
		iTween.MoveTo(charactor, iTween.Hash(
			"easetype", "easeInQuad",
			"x", -350,
			"time", 0.2f, 
			"delay", 0.3f
		));
		questBase2.gameObject.SetActive(true);
		rader_chart.gameObject.SetActive(true);
		StatusBtnObj.SetActive(true); 
		resetPosition( questBase2.gameObject );
		resetPosition( rader_chart.gameObject );
		resetPosition( StatusBtnObj );
		rader_chart.gameObject.SetActive(false);
		iTween.MoveFrom(questBase2.gameObject, iTween.Hash(
			"easetype", "easeInQuad",
			"x", -1080,
			"time", 0.2f,
			"delay", 0.3f
		));
		iTween.MoveFrom(StatusBtnObj, iTween.Hash(
			"easetype", "easeInQuad",
			"x", -1080,
			"time", 0.2f,
			"delay", 0.3f
		));
	}
	
	
	/// <summary>
	/// With animation the character leaves first and the panels follow after 0.2 seconds; without
	/// it the character, quest base and radar chart are placed at x = -1080 at once.
	/// </summary>
	private void hideCharactorHeader(bool is_anime=true){
		iTween.Stop(charactor);
		iTween.Stop(questBase2.gameObject);
		iTween.Stop(rader_chart.gameObject);
		iTween.Stop(StatusBtnObj);
		if(is_anime){
			iTween.MoveTo(charactor, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f));
			iTween.MoveTo(questBase2.gameObject, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f, "delay", 0.2f));
			iTween.MoveTo(rader_chart.gameObject, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f, "delay", 0.2f));
			iTween.MoveTo(StatusBtnObj, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f, "delay", 0.2f));
		}else{
			charactor.transform.position = new Vector3(-1080, charactor.transform.position.y, charactor.transform.position.z);
			questBase2.gameObject.transform.position = new Vector3(-1080, questBase2.gameObject.transform.position.y, questBase2.gameObject.transform.position.z);
			rader_chart.gameObject.transform.position = new Vector3(-1080, rader_chart.gameObject.transform.position.y, rader_chart.gameObject.transform.position.z);
		}
	}
	
	/// <summary>
	/// Its animated slide clears _isTweenAnimation on completion, which releases the lock set by
	/// e_showSuppoterList.
	/// </summary>
	private void hideSubScroll(bool is_anime=true){
		iTween.Stop(subScroll.gameObject);
		if(is_anime) iTween.MoveTo(subScroll.gameObject, iTween.Hash(
			"easetype", "easeInQuad",
			"x", -1080,
			"time", 0.2f,
			"delay", 0.1f,
			"oncomplete", "OnCompletediTweenAnimation",
			"oncompletetarget", gameObject
		));
		else subScroll.gameObject.transform.position = new Vector3(-1080, subScroll.gameObject.transform.position.y, subScroll.gameObject.transform.position.z);
	}
	
	/// <summary>
	/// Removes the old items and restores the scroll direction and position before new data is set.
	/// </summary>
	public void clearSubScroll()
	{
		subScroll.gameObject.GetComponent<VScrollParts>().ClearChildren();
		subScroll.gameObject.GetComponent<VScrollParts>().initDirection();
		resetPosition( subScroll.gameObject );
	}
	
	/// <summary>
	/// The image starts at (-900, -60, 0) while the texture loads asynchronously.
	/// </summary>
	private void SetCharactor(string path, string sound_path = null){
		charactor.transform.position = new Vector3(-900, -60, 0);
		GlobalObject.Disk.LoadTextureAsync((Texture2D texture) => {
			MeshRenderer renderer = charactor.GetComponent<MeshRenderer>();
			// The shared material's previous texture is unloaded before the new one replaces it.
			GlobalObject.Disk.UnloadTexture(material.mainTexture as Texture2D);
			material.mainTexture = texture;
			// If the phase has left the sub list before loading finishes, the texture is swapped
			// but nothing slides in and no voice plays.
			if(currentPhase == QuestSelectPhase.SubScroll){
				iTween.MoveTo(charactor, iTween.Hash("easetype", "easeInQuad", "x", -350, "time", 0.2f, "delay", 0.2f));
				
				Singleton<SoundManager>.instance.stopVoice();
				Singleton<SoundManager>.instance.playVoice(sound_path);
				
				rader_chart.gameObject.SetActive(false);
				questBase2.gameObject.SetActive(true);
				StatusBtnObj.SetActive(true);
				
				resetPosition( questBase2.gameObject );
				resetPosition( StatusBtnObj );
				iTween.MoveFrom(questBase2.gameObject, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f, "delay", 0.2f));
				iTween.MoveFrom(StatusBtnObj, iTween.Hash("easetype", "easeInQuad", "x", -1080, "time", 0.2f, "delay", 0.2f));
			}
		}, path, ".png", null);


		
	}
	
	/// <summary>
	/// Material of the character quad; SetCharactor swaps its mainTexture.
	/// </summary>
	Material material;
	/// <summary>
	/// Builds a 480 by 600 quad centered on its origin, makes it a child of this scene object and
	/// places it at x = -1080.
	/// </summary>
	private void CreateCharactorMesh()
	{
		int x = 240;
		int y = 300;
		Vector3[] vertex =new Vector3[4];{
		 vertex[0] = new Vector3(      x,      y,0);
		 vertex[1] = new Vector3(      x,-1 * y,0);
		 vertex[2] = new Vector3(-1 * x,      y,0);
		 vertex[3] = new Vector3(-1 * x,-1 * y,0);
         };
    
        Vector2[] uv=new Vector2[4];{
		 // Each UV matches its vertex corner, so (x, y) maps to (1, 1) and (-x, -y) to (0, 0),
		 // showing the whole texture unflipped.
		 uv[0]=new Vector2(1,1);
		 uv[1]=new Vector2(1,0);
		 uv[2]=new Vector2(0,1);
		 uv[3]=new Vector2(0,0);
        }
		
		Mesh mesh = CreateMesh.createBoxMesh(null, vertex, null, uv);
        
        material = new Material(Shader.Find("LWF/Normal"));
		
		
        GameObject gameObject = new GameObject("QuestSelect.Charactor");
        MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
        MeshFilter filter = gameObject.AddComponent<MeshFilter>();

        renderer.material = material;
        filter.mesh = mesh;
        gameObject.transform.position = new Vector3(-1080, 0, 0);
		gameObject.transform.parent = this.gameObject.transform;
		
		this.charactor = gameObject;
	}
	
	/// <summary>
	/// Builds the three level items for the chosen quest and slides the list in; this slide has no
	/// completion callback, so the lock from e_showSuppoterList is released by the sub list slide.
	/// </summary>
	public void showDifficulty(JsonParse data){
		levelScrollArea.SetActive(true);
		ScrollParts.setScroll<int>(levelScrollArea, this.difficulty, (item, parts) => {
			QuestLevelSelectList levelList = parts.GetComponent<QuestLevelSelectList>();
			// Items without a QuestLevelSelectList component are left unfilled.
			if(levelList==null){
				return;
			}
			levelList.setItem(item, data);
		});
		currentPhase = QuestSelectPhase.DifficultyScroll;
		resetPosition( levelScrollArea );
		iTween.MoveFrom(levelScrollArea, iTween.Hash(
			"easetype","easeInQuad",
			"x",-1080,
			"time",0.2f
		));
	}
	
	/// <summary>
	/// Shows the existing level items again without rebuilding them; its slide clears the lock on
	/// completion.
	/// </summary>
	public void showDifficulty()
	{
		levelScrollArea.SetActive(true);
		currentPhase = QuestSelectPhase.DifficultyScroll;
		resetPosition( levelScrollArea );
		iTween.MoveFrom(levelScrollArea, iTween.Hash(
			"easetype","easeInQuad",
			"x",-1080,
			"time", 0.2f,
			"oncomplete", "OnCompletediTweenAnimation",
			"oncompletetarget", gameObject
		));
	}
	
	/// <summary>
	/// Sets the lock and slides the level list out; when the radar chart is shown, it also drops
	/// the chart to y = -720 and brings the status button back up from there.
	/// </summary>
	public void hideDifficulty(){
		iTween.Stop(rader_chart.gameObject);
		iTween.Stop(StatusBtnObj);
		
		_isTweenAnimation = true;
		iTween.MoveTo(levelScrollArea, iTween.Hash(
			"easetype", "easeInQuad",
			"x", -1080,
			"time", 0.2f,
			"oncomplete", "OnCompletediTweenAnimation",
			"oncompletetarget", gameObject
		));
		if( disp_rader ){
			iTween.MoveTo(rader_chart.gameObject, iTween.Hash( //Out
				"y", -720.0f,
				"time", 0.2f,
				"easetype", "easeInQuad",
				"oncomplete", "OnCompletediTweenAnimation",
				"oncompletetarget", gameObject
			));
			resetPosition( StatusBtnObj );
			iTween.MoveFrom(StatusBtnObj, iTween.Hash(
				"easetype", "easeInQuad",
				"y", -720,
				"time", 0.2f
			));
		}
	}
	
	/// <summary>
	/// The panel starts from the position registered in Init and slides to its default x after 0.2
	/// seconds; SetDeckData runs when the slide starts.
	/// </summary>
	private void showConfirm(){
		confirm.SetActive(true);
		resetPosition( confirm );
		iTween.MoveTo(confirm, iTween.Hash(
			"easetype", "easeInQuad",
			"x", confirmDefaultPosition.x,
			"time", 0.2f,
			"delay", 0.2f,
			"onstart", "SetDeckData",
			"onstarttarget", gameObject
		));
		currentPhase = QuestSelectPhase.DeckSelection;
	}
	
	/// <summary>
	/// The animated hide deactivates the panel through ConfirmHide when done; the immediate hide
	/// only moves it to x = -1080.
	/// </summary>
	private void hideConfirm(bool is_anime=true){
		iTween.Stop(confirm);
		if(is_anime) iTween.MoveTo(confirm, iTween.Hash(
			"easetype", "easeInQuad",
			"x", -1000,
			"time", 0.2f,
			"oncomplete", "ConfirmHide",
			"oncompletetarget", gameObject
		));
		else confirm.transform.position = new Vector3(-1080, confirm.transform.position.y, confirm.transform.position.z);
	}
	
	private void ConfirmHide(){
		confirm.SetActive(false);
	}
	
	private void SetDeckData()
	{
		confirm.GetComponent<QuestDeckSelect>().setQuestData();
	}
	
	/// <summary>
	/// Steps back one phase: confirm to difficulty, difficulty to sub list, sub list to main list;
	/// on the main list only SetCanceledButton runs.
	/// </summary>
	private void e_side_returnBT(UIEvent e)
	{
		// Only a single tap or a long press is handled.
		if(!e.singleTapEventp() && !e.longPressEventp()){
			return;
		}

		Singleton<LWFManager>.instance.SetCanceledButton();
		switch(currentPhase){
			case QuestSelectPhase.DeckSelection:
				// Going back from the confirm panel is ignored while a slide runs; the lock set
				// next is cleared by showDifficulty's slide.
				if(_isTweenAnimation){
					return;
				}
				hideConfirm();
				_isTweenAnimation = true;
				showDifficulty();
				showCharactorHeader();
				sideMenuController.ShowQuestSelect();
				currentPhase = QuestSelectPhase.DifficultyScroll;
				break;
			case QuestSelectPhase.DifficultyScroll:
				// The phase is set before the slides, so handlers see the sub list phase at once.
				currentPhase = QuestSelectPhase.SubScroll;
				showSubScrollOnly();
				hideDifficulty();
				break;
			case QuestSelectPhase.SubScroll:
				subScroll.ResetScroll();
				
				hideSubScroll();
				hideCharactorHeader();
				showHeader();
				showMainScroll();
				currentPhase = QuestSelectPhase.MainScroll;
				Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
				break;
		}
	}
	
	/// <summary>
	/// Shows the radar chart for current_subscroll_charactor_id: the current list slides down, the
	/// chart slides up and the status button slides away; it is also ignored while the sub list
	/// animates.
	/// </summary>
	private void e_statusBT(UIEvent e)
	{
		if(!e.singleTapEventp() && !e.longPressEventp()){
			return;
		}
		if(_isTweenAnimation){
			return;
		}
		if( subScroll.is_animetion ){
			return;
		}
		
		disp_rader = true;
		_isTweenAnimation = true;
		Singleton<LWFManager>.instance.SetPushedButton();

		iTween.Stop(subScroll.gameObject);
		iTween.Stop(rader_chart.gameObject);
		iTween.Stop(StatusBtnObj);
		iTween.Stop(levelScrollArea);
		
		rader_chart.gameObject.SetActive(true);
		subScroll.gameObject.SetActive(true);
		
		resetPosition( rader_chart.gameObject );
		
		iTween.MoveFrom(rader_chart.gameObject, iTween.Hash( //In
			"y", -740.0f,
			"time", 0.2f,
			"easetype", "easeInQuad",
			"oncomplete", "OnCompletediTweenAnimation",
			"oncompletetarget", gameObject
		));
		if(currentPhase == QuestSelectPhase.SubScroll){
			iTween.MoveTo(subScroll.gameObject, iTween.Hash(
				"y", -740.0f,
				"time", 0.2f,
				"easetype", "easeInQuad"
			));
		}else if( currentPhase == QuestSelectPhase.DifficultyScroll ){
			iTween.MoveTo(levelScrollArea, iTween.Hash(
				"y", -740.0f,
				"time", 0.2f,
				"easetype", "easeInQuad"
			));
		}
		iTween.MoveTo(StatusBtnObj, iTween.Hash( //Out
				"easetype", "easeInQuad",
				"y", -740,
				"time", 0.2f
		));
		
		List<float> chart_rate = new List<float>();
		JsonParse charactorSubject = charactor_subjects[current_subscroll_charactor_id.ToString()];
		// Reads subject_01 to subject_09; each value is shown divided by ten with one decimal (523
		// becomes 52.3) and passed unscaled to SetRaiderChart along with 1000.
		for(int i = 1; i < 10; i++){
			LWF.Movie param_mc = rader_chart_lwf.lwfSearchMovieInstance("upDownNumMC" + i);
			param_mc.GotoAndPlay("start");
			string subjectKey = string.Format("subject_{0:d2}",i);
			float param = charactorSubject[subjectKey].ToFloat();
			rader_chart_lwf.SetText(param_mc, "text_upDownNum", string.Format("<color=#666666>{0:f1}</color>",param/10));
			chart_rate.Add(param);
		}
		chart.SetRaiderChart( chart_rate, 1000, new Color( 0.06f ,0.82f ,1.0f , 0.7f), new Color( 0.06f ,0.82f ,1.0f , 1.0f ));
		// Bonus percentages use two decimals, e.g. 1.5 shows as "1.50%".
		subjectParamUp.SetTextFit("text_knowledgeNum", string.Format("{0:f2}%",charactorSubject["subject_bonus_percentage_int"].ToFloat()));
		subjectParamUp.SetTextFit("text_sportsNum", string.Format("{0:f2}%",charactorSubject["subject_bonus_percentage_vit"].ToFloat()));
		subjectParamUp.SetTextFit("text_senseNum", string.Format("{0:f2}%",charactorSubject["subject_bonus_percentage_chr"].ToFloat()));
		
	}
	
	/// <summary>
	/// Reverses e_statusBT: the list of the current phase slides back up from y = -740 and clears
	/// the lock, the chart slides out and the status button returns.
	/// </summary>
	private void e_questBT(UIEvent e)
	{
		if(!e.singleTapEventp() && !e.longPressEventp()){
			return;
		}
		if(_isTweenAnimation){
			return;
		}
		disp_rader = false;
		_isTweenAnimation = true;
		Singleton<LWFManager>.instance.SetPushedButton();

		iTween.Stop(subScroll.gameObject);
		iTween.Stop(rader_chart.gameObject);
		iTween.Stop(StatusBtnObj);
		iTween.Stop(levelScrollArea);
		
		rader_chart.gameObject.SetActive(true);
		StatusBtnObj.SetActive(true);
		resetPosition( StatusBtnObj );
		
		if(currentPhase == QuestSelectPhase.SubScroll){
			subScroll.gameObject.SetActive(true);
			resetPosition( subScroll.gameObject );
			iTween.MoveFrom(subScroll.gameObject, iTween.Hash( //In
				"y", -740.0f,
				"time", 0.2f,
				"easetype", "easeInQuad",
				"oncomplete", "OnCompletediTweenAnimation",
				"oncompletetarget", gameObject
			));
		}else if( currentPhase == QuestSelectPhase.DifficultyScroll ){
			levelScrollArea.SetActive(true);
			resetPosition( levelScrollArea );
			iTween.MoveFrom(levelScrollArea, iTween.Hash( //In
				"y", -740.0f,
				"time", 0.2f,
				"easetype", "easeInQuad",
				"oncomplete", "OnCompletediTweenAnimation",
				"oncompletetarget", gameObject
			));
		}
		
		iTween.MoveTo(rader_chart.gameObject, iTween.Hash( //Out
			"y", -740.0f,
			"time", 0.2f,
			"easetype", "easeInQuad"
		));
		iTween.MoveFrom(StatusBtnObj, iTween.Hash(
			"easetype", "easeInQuad",
			"y", -740,
			"time", 0.2f
		));
	}
	
	/// <summary>
	/// A long press on a level opens its reward info for that difficulty; a single tap stores the
	/// difficulty and moves on to the deck confirm panel.
	/// </summary>
	private void e_QuestLevelListBT(UIEvent ev)
	{
		if(_isTweenAnimation){
			return;
		}
		QuestLevelSelectList item = ev.parts.GetComponent<QuestLevelSelectList>();
		if(ev.longPressEventp()){
			Singleton<LWFManager>.instance.SetPushedButton();
			var message = RequestManager.API.get(
				string.Format(
					"/api/quest/info/reward/{0}/{1}/{2}",
					Singleton<QuestManager>.instance.GetQuestType(),
					Singleton<QuestManager>.instance.GetQuestID(),
					item.m_difficulty
				)
			);
			message.Send((responce) => {
				Singleton<PopupManager>.instance.show(questRewardQuestReward);
				clear_reward_popup.SetData( responce.data );
			});
		}else if(ev.singleTapEventp()){
			Singleton<LWFManager>.instance.SetPushedButton();
			Singleton<QuestManager>.instance.SetDifficulty(item.m_difficulty);
			hideDifficulty();
			hideCharactorHeader();
			showConfirm();
			sideMenuController.ShowReadyMenu();
		}
	}
	
	/// <summary>
	/// Named in the iTween oncomplete callbacks; clears the input lock.
	/// </summary>
	private void OnCompletediTweenAnimation()
	{
		_isTweenAnimation = false;
	}
}
