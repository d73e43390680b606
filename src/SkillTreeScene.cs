/*
 * Runs the skill tree screen. On start it builds three skill groups from master data: group_id 1
 * is lesson, 2 is mission and 3 is guild battle. It then overlays the player's skill levels and
 * point summaries from the scene's bulk response and shows a main panel with a deck summary.
 * Choosing a group slides the main and side menus out and a tabbed view in, and each tab's scroll
 * list is rebuilt from its group dictionary. Acquiring a skill posts to the server, updates the
 * cached skill, its summary and any child skills, and refreshes deck data when the player returns
 * to the main view.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using LWF;
using HTTP;
using JSON;

public class SkillTreeScene : SceneBase, UIReceiver
{
	/// <summary>
	/// Maps each selectable deck to the key used to look it up in userDeck. DECK_TYPE_MAX has no
	/// entry, so it must never be passed to SetDeckData or SetGVGDeckData.
	/// </summary>
	private readonly Dictionary<eDeckType, string> _deckNameList = new Dictionary<eDeckType, string> () {
		{ eDeckType.DECK_RECOMMEND, "RECOMMEND_DECK" },
		{ eDeckType.DECK_PAGE_1, "DECK_01" },
		{ eDeckType.DECK_PAGE_2, "DECK_02" },
		{ eDeckType.DECK_PAGE_3, "DECK_03" },
		{ eDeckType.DECK_PAGE_4, "DECK_04" },
		{ eDeckType.DECK_PAGE_5, "DECK_05" },
	};

	/// <summary>
	/// The integer order matters: the left and right deck buttons step through these values with
	/// wrap-around, and value + 1 is the frame shown in deckChangeMC. DECK_TYPE_MAX serves only as
	/// the count, which is 6.
	/// </summary>
	private enum eDeckType {
		DECK_RECOMMEND,
		DECK_PAGE_1,
		DECK_PAGE_2,
		DECK_PAGE_3,
		DECK_PAGE_4,
		DECK_PAGE_5,
		DECK_TYPE_MAX,
	}

	public GameObject mainObject;
	public GameObject sideMenuObject;
	public GameObject tabMainObject;
	public List<GameObject> pages = new List<GameObject>();
	public LWFParts lwfMain_lv;
	public LWFParts lwfMain_lesson;
	public LWFParts lwfMain_mission;
	public LWFParts lwfMain_gvg;
	public LWFParts lwfMain_param;
	public LWFParts lwfTab;
	public LWFParts lwfLessonBase;
	public LWFParts lwfMissionBase;
	public LWFParts lwfGvgBase;
	public SkillTreePopupLock popupLock;
	public SkillTreePopupAvailable popupAvailable;
	public SkillTreePopupCondition popupCondition;
	public SkillTreePopupGetSkill popupGetSkill;
	public SkillTreePopupGetSkillResult popupGetSkillResult;

	private string defaultTab = "tabPlayerSkill";
	/// <summary>
	/// Popups opened through bootPopup are pushed here, and the close and OK handlers pop the top
	/// one, so nested popups close in reverse order of opening.
	/// </summary>
	protected Stack<PopupParts> openedPopupStack = new Stack<PopupParts>();
	/// <summary>
	/// Null means no tab has been shown yet, which makes switchTab show the requested tab without
	/// the slide-out step. It is reset to null on return to the main view.
	/// </summary>
	private GameObject m_activeTab = null;
	/// <summary>
	/// True while the tabbed view is shown. The tab buttons and the return handler do nothing while
	/// it is false.
	/// </summary>
	protected bool m_isTabView = false;
	/// <summary>
	/// Last tapped skill entry. The available and condition popups read their data from it.
	/// </summary>
	protected AbstractSkillListItem m_seletedItem = null;
	protected Dictionary<int, SkillTreeData> m_lessonSkillDict = null;
	protected Dictionary<int, SkillTreeData> m_missionSkillDict = null;
	protected Dictionary<int, SkillTreeData> m_gvgSkillDict = null;
	protected SkillTreeSummaryData m_questSummary = null;
	protected SkillTreeSummaryData m_raidSummary = null;
	protected SkillTreeSummaryData m_guildSummary = null;

	private eDeckType _selectedDeckType;
	private eDeckType _selectedGVGDeckType;
	
	/// <summary>
	/// Stays at DeckPage_Max until loadInitialData selects the class page. Any value other than
	/// DeckPage_Class makes the deck arrows act on the guild battle selection.
	/// </summary>
	private DeckPageType _currentPageType = DeckPageType.DeckPage_Max;

	private enum DeckPageType
	{
		DeckPage_Class,
		DeckPage_GVG,
		
		DeckPage_Max,
	};
	
	private MUserDeck userDeck;
	
	private Dictionary<string, MPlayerCard> _playerCardList = new Dictionary<string, MPlayerCard>();
	
	private Dictionary<int, MPlayerTactics> _playerTacticsList = new Dictionary<int, MPlayerTactics>();

	/// <summary>
	/// Set after a successful acquire, so that returning to the main view refetches cards, decks
	/// and tactics, which the new skill level may change.
	/// </summary>
	private bool _doneGetSkill = false;

	private GetText _unitDict;

	// UIReceiverの初期化
	public void UIReceiverReset() {
		
	}

	// UIReceiverのdelegate先を返す
	public GameObject getDelegateUIReceiver() {
		return null;
	}
	
	public override void Init()
	{
		// Registers every slid object's starting position before anything is moved. getPosition
		// reads these and has no fallback for an unregistered object.
		base.Init();
		
		// The shared return button leaves the tabbed view through e_side_returnBT.
		this.returnButtonCallback = new Action<UIEvent>(this.e_side_returnBT);

		foreach (GameObject page in this.pages) {
			this.registerPosition(page);
		}
		this.registerPosition(this.mainObject);
		this.registerPosition(this.sideMenuObject);
		this.registerPosition(this.tabMainObject);
		this.registerPosition(this.lwfTab.getGameObject());
		
		this._unitDict = new GetText("label_unit");
	}
	
	/// <summary>
	/// The order of these GETs fixes the result indices that loadInitialData reads: 0 is skills, 1
	/// is cards, 2 is deck detail and 3 is tactics.
	/// </summary>
	public static RequestMessage GetSendAPI(object[] args)
	{
		BulkRequest bulk = RequestManager.API.bulk();
		
		bulk.AddGet("/api/player/skill/list", null);
		bulk.AddGet("/api/card/list/", null);
		bulk.AddGet("/api/carddeck/detail/", null);
		bulk.AddGet("/api/tactics/list/", null);
		
		return bulk;
	}

	public override void startTo(object[] args)
	{
		// Puts the screen back into its main-view state on each entry. stopITween snaps all
		// objects to their registered positions before any panel is shown or hidden.
		this.resetRecivers(this.gameObject);
		SceneManager manager = Singleton<SceneManager>.instance;
		manager.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		manager.enableBackground();
		
		this.stopITween();
		_doneGetSkill = false;

		this.mainObject.SetActive(true);
		this.sideMenuObject.SetActive(true);
		this.tabMainObject.SetActive(false);
		this.m_isTabView = false;

		this.m_activeTab = null;
		// The base tree must be built before loadInitialData, because that method only updates
		// entries already present in the three dictionaries.
		this.createBaseTree();

		// Both deck selections start on the recommended deck, and each page keeps its own
		// selection afterwards.
		_selectedDeckType = eDeckType.DECK_RECOMMEND;
		_selectedGVGDeckType = eDeckType.DECK_RECOMMEND;

		this.loadInitialData();
	}
	
	/// <summary>
	/// Returning to this scene only restores the background, so skill and deck data keep their
	/// current in-memory values.
	/// </summary>
	public override void backTo(object[] args)
	{
		SceneManager manager = Singleton<SceneManager>.instance;
		manager.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		manager.enableBackground();
	}

	void OnDisable()
	{
		// Tweens are stopped only when the inherited is_enable_destroy flag is set.
		if (this.is_enable_destroy) {
			this.stopITween();
		}
	}
	
	/// <summary>
	/// Splits all player skills into the three group dictionaries keyed by numeric id. Entries are
	/// sorted by parent_id and then by numeric key before insertion, and a skill with any other
	/// group_id is left out.
	/// </summary>
	private void createBaseTree()
	{
		JsonParse allSkillList = MasterData.GetAll("player.playerskill");
		KeyValuePair<string, JsonParse>[] skillListItems = allSkillList.Items;
		// The comparator orders by parent_id and then by the numeric id. For example, ids 12 and 5
		// with the same parent come out 5 then 12, not in string order.
		Array.Sort(skillListItems, delegate(KeyValuePair<string, JsonParse> kvp1, KeyValuePair<string, JsonParse> kvp2) {
			int result = kvp1.Value["parent_id"].ToInt() - kvp2.Value["parent_id"].ToInt();
			if (result == 0) {
				return int.Parse(kvp1.Key) - int.Parse(kvp2.Key);
			}
			return result;
		});
		
		this.m_lessonSkillDict = new Dictionary<int, SkillTreeData>();
		this.m_missionSkillDict = new Dictionary<int, SkillTreeData>();
		this.m_gvgSkillDict = new Dictionary<int, SkillTreeData>();
		foreach (var kvp in skillListItems) {
			SkillTreeData skill = new SkillTreeData(int.Parse(kvp.Key), kvp.Value);
			if (skill.Data["group_id"].ToInt() == 1) {
				this.m_lessonSkillDict.Add(skill.id, skill);
			}
			else if (skill.Data["group_id"].ToInt() == 2) {
				this.m_missionSkillDict.Add(skill.id, skill);
			}
			else if (skill.Data["group_id"].ToInt() == 3) {
				this.m_gvgSkillDict.Add(skill.id, skill);
			}
		}
		
		// Special skills are sorted by skill_id and then by level, so each skill's
		// specialSkillList ends up in ascending level order. A special skill whose skill_id is in
		// no group is dropped.
		JsonParse allSkillSpecialList = MasterData.GetAll("player.playerspecialskill");
		KeyValuePair<string, JsonParse>[] skillSpecialListItems = allSkillSpecialList.Items;
		Array.Sort(skillSpecialListItems, delegate(KeyValuePair<string, JsonParse> kvp1, KeyValuePair<string, JsonParse> kvp2) {
			int result = kvp1.Value["skill_id"].ToInt() - kvp2.Value["skill_id"].ToInt();
			if (result == 0) {
				return kvp1.Value["level"].ToInt() - kvp2.Value["level"].ToInt();
			}
			return result;
		});
		foreach (KeyValuePair<string, JsonParse> kvp in skillSpecialListItems)
		{
			int skillId = kvp.Value["skill_id"].ToInt();
			if (this.m_lessonSkillDict.ContainsKey(skillId)) {
				this.m_lessonSkillDict[skillId].specialSkillList.Add(kvp.Value);
			}
			else if (this.m_missionSkillDict.ContainsKey(skillId)) {
				this.m_missionSkillDict[skillId].specialSkillList.Add(kvp.Value);
			}
			else if (this.m_gvgSkillDict.ContainsKey(skillId)) {
				this.m_gvgSkillDict[skillId].specialSkillList.Add(kvp.Value);
			}
		}
	}
	
	/// <summary>
	/// Reads the cached bulk response from GetSendAPI. Only skills in the player's skill_list are
	/// marked open and given a level; all others keep the values set when SkillTreeData was
	/// constructed.
	/// </summary>
	protected virtual void loadInitialData()
	{
		foreach (JsonParse skillList in this.sceneData["results"][0]["skill_list"])
		{
			int skillId = skillList["skill_id"].ToInt();
			
			if (this.m_lessonSkillDict.ContainsKey(skillId)) 
			{
				this.m_lessonSkillDict[skillId].isOpen = true;
				this.m_lessonSkillDict[skillId].level = skillList["level"].ToInt();
			}
			else if (this.m_missionSkillDict.ContainsKey(skillId)) 
			{
				this.m_missionSkillDict[skillId].isOpen = true;
				this.m_missionSkillDict[skillId].level = skillList["level"].ToInt();
			}
			else if (this.m_gvgSkillDict.ContainsKey(skillId)) 
			{
				this.m_gvgSkillDict[skillId].isOpen = true;
				this.m_gvgSkillDict[skillId].level = skillList["level"].ToInt();
			}
		}
		
		// Each summary holds the group's level, the experience to the next level and the unspent
		// points. The points are lowered locally after each acquire.
		JsonParse questSummary = this.sceneData["results"][0]["quest_summary"];
		this.m_questSummary = new SkillTreeSummaryData();
		this.m_questSummary.level = questSummary["level"].ToInt();
		this.m_questSummary.nextExperience = questSummary["next_experience"].ToInt();
		this.m_questSummary.availablePoint = questSummary["available_point"].ToInt();
		
		JsonParse raidSummary = this.sceneData["results"][0]["raid_summary"];
		this.m_raidSummary = new SkillTreeSummaryData();
		this.m_raidSummary.level = raidSummary["level"].ToInt();
		this.m_raidSummary.nextExperience = raidSummary["next_experience"].ToInt();
		this.m_raidSummary.availablePoint = raidSummary["available_point"].ToInt();
		
		JsonParse guildSummary = this.sceneData["results"][0]["guildbattle_summary"];
		this.m_guildSummary = new SkillTreeSummaryData();
		this.m_guildSummary.level = guildSummary["level"].ToInt();
		this.m_guildSummary.nextExperience = guildSummary["next_experience"].ToInt();
		this.m_guildSummary.availablePoint = guildSummary["available_point"].ToInt();
		
		// Cards are keyed by their id as a string and tactics by their integer tactics_id. Both
		// dictionaries must be filled before CardDeck.SetData, which receives them. A duplicate id
		// would make Add throw.
		JsonParse playerCardList = this.sceneData["results"][1];
		_playerCardList.Clear();
		for (int i = 0; i < playerCardList["card_list"].Count; ++i)
		{
			MPlayerCard playerCard = new MPlayerCard(playerCardList["card_list"][i]);
			_playerCardList.Add(playerCard.Data["id"].ToString(), playerCard);
		}
		
		_playerTacticsList.Clear();
		JsonParse playerTactics = this.sceneData["results"][3];
		foreach (JsonParse item in playerTactics["tactics_list"].ToArray()) 
		{
			MPlayerTactics data = new MPlayerTactics(item);
			_playerTacticsList.Add(data.Data["tactics_id"].ToInt(), data);
		}
		
		JsonParse playerCardDeckList = this.sceneData["results"][2];
		Singleton<MUserCore>.instance.CardDeck.SetData(playerCardDeckList, _playerCardList, _playerTacticsList);
		userDeck = Singleton<MUserCore>.instance.CardDeck;

		this.setMainPanel();
		
		// SetDeckPageType already records the page and shows the selected deck, so the two lines
		// after it repeat that work.
		SetDeckPageType(DeckPageType.DeckPage_Class);
		_currentPageType = DeckPageType.DeckPage_Class;
		
		SetDeckData(_selectedDeckType);
		
		// Frame 1 matches DECK_RECOMMEND, because frames are the deck index + 1.
		this.lwfMain_param.lwfSearchMovieInstance("deckChangeMC").GotoAndStop(1);
	}
	
	/// <summary>
	/// The total is the sum of the three group levels; for example 10 + 5 + 3 shows 18. Point
	/// counts are the number followed by the localized point unit string.
	/// </summary>
	protected void setMainPanel()
	{
		int questTotal = this.m_questSummary.level;
		int raidTotal = this.m_raidSummary.level;
		int guildTotal = this.m_guildSummary.level;
		int total = questTotal + raidTotal + guildTotal;
		this.lwfMain_lv.SetText("text_totalSkillLevel", total.ToString());
		this.lwfMain_lv.SetText("text_lessonSkillLevel_main", SkillTreeUtil.formatPrefixLevel(questTotal));
		this.lwfMain_lv.SetText("text_missionSkillLevel_main", SkillTreeUtil.formatPrefixLevel(raidTotal));
		this.lwfMain_lv.SetText("text_GvGSkillLevel_main", SkillTreeUtil.formatPrefixLevel(guildTotal));
			
		this.lwfMain_lesson.SetText("text_playerSkillNum", this.m_questSummary.availablePoint + this._unitDict["UNIT_POINT"].ToString());
		this.lwfMain_mission.SetText("text_missionSkillNum", this.m_raidSummary.availablePoint + this._unitDict["UNIT_POINT"].ToString());
		this.lwfMain_gvg.SetText("text_gvgSkillNum", this.m_guildSummary.availablePoint + this._unitDict["UNIT_POINT"].ToString());
	}
	
	/// <summary>
	/// On the first call after entering the tab view it only records the matching page and lays out
	/// through onTabSwitchTween. Choosing the tab already shown does nothing. Otherwise it
	/// highlights the new tab and slides every page down 600, and the tween's completion calls
	/// onTabSwitchTween.
	/// </summary>
	protected void switchTab(string activeTab)
	{
		if (m_activeTab == null)
		{
			foreach (GameObject page in this.pages) 
			{
				if (page.name == activeTab)
				{
					this.m_activeTab = page;
				}
			}
			
			onTabSwitchTween();
			return;
		}
		
		if (m_activeTab.name == activeTab)
		{
			return;
		}
		
		// タブ移動
		foreach (GameObject page in this.pages) 
		{
			LWF.Movie tabMovie = this.lwfTab.lwfSearchMovieInstance(page.name + "MC");
			if (page.name == activeTab) 
			{
				this.m_activeTab = page;
				this.lwfTab.setMovieSelected(tabMovie, true, string.Empty);
			}
			else
			{
				this.lwfTab.setMovieSelected(tabMovie, false, string.Empty);
			}
			
			// Only active pages tween, so normally just the current page's tween fires the
			// completion callback. Inactive pages are snapped by moveTo with no callback.
			this.moveTo(page, this.getPosition(page, 0, -600), true, "onTabSwitchTween");
		}
	}
	
	/// <summary>
	/// Activates only the chosen page and sets the tab highlights. stopITween then snaps everything
	/// to its default position, and the now-active page is placed 600 below and slid back up. It
	/// finally fills that page's header and list.
	/// </summary>
	private void onTabSwitchTween()
	{
		foreach (GameObject page in this.pages) 
		{
			LWF.Movie tabMovie = this.lwfTab.lwfSearchMovieInstance(page.name + "MC");
			if (page == this.m_activeTab)
			{
				page.SetActive(true);
				this.lwfTab.setMovieSelected(tabMovie, true, string.Empty);
			}
			else
			{
				page.SetActive(false);
				this.lwfTab.setMovieSelected(tabMovie, false, string.Empty);
			}
		}
		
		this.stopITween();
		
		foreach (GameObject page in this.pages) 
		{
			this.transformTo(page, this.getPosition(page, 0, -600));
			this.moveTo(page, this.getPosition(page, 0, 0));
		}
		
		if (this.m_activeTab.name == "tabPlayerSkill")
		{
			this.setLessonTab();
		}
		else if (this.m_activeTab.name == "tabMissionSkill")
		{
			this.setMissionTab();
		}
		else if (this.m_activeTab.name == "tabGvgSkill")
		{
			this.setGvgTab();
		}
	}
	
	/// <summary>
	/// This method and the two after it fill a tab's header with the group's level, points and
	/// experience to the next level, then rebuild its scroll list from every skill in the group. A
	/// cell without the expected item component is skipped.
	/// </summary>
	protected void setLessonTab()
	{
		this.lwfLessonBase.SetText("text_lessonSkillLevel", SkillTreeUtil.formatPrefixLevel(this.m_questSummary.level));
		this.lwfLessonBase.SetText("text_lessonSkillPt", this.m_questSummary.availablePoint + this._unitDict["UNIT_POINT"].ToString());
		this.lwfLessonBase.SetText("text_lessonSkillNextExp", this.m_questSummary.nextExperience + this._unitDict["UNIT_EXP"].ToString());
		
		ScrollParts.setScroll<SkillTreeData>("lessonScrollArea", new List<SkillTreeData>(this.m_lessonSkillDict.Values), (item, parts) => {
			SkillTreeLessonItem lessonItem = parts.gameObject.GetComponent<SkillTreeLessonItem>();
			if (lessonItem == null) {
				return;
			}
			lessonItem.setItem(item);
		});
	}
	
	protected void setMissionTab()
	{
		this.lwfMissionBase.SetText("text_missionSkillLevel", SkillTreeUtil.formatPrefixLevel(this.m_raidSummary.level));
		this.lwfMissionBase.SetText("text_missionSkillPt", this.m_raidSummary.availablePoint + this._unitDict["UNIT_POINT"].ToString());
		this.lwfMissionBase.SetText("text_missionSkillNextExp", this.m_raidSummary.nextExperience + this._unitDict["UNIT_EXP"].ToString());
		
		ScrollParts.setScroll<SkillTreeData>("missionScrollArea", new List<SkillTreeData>(this.m_missionSkillDict.Values), (item, parts) => {
			SkillTreeMissionItem missonItem = parts.gameObject.GetComponent<SkillTreeMissionItem>();
			if (missonItem == null) {
				return;
			}
			missonItem.setItem(item);
		});
	}
	
	protected void setGvgTab()
	{
		this.lwfGvgBase.SetText("text_gvgSkillLevel", SkillTreeUtil.formatPrefixLevel(this.m_guildSummary.level));
		this.lwfGvgBase.SetText("text_gvgSkillPt", this.m_guildSummary.availablePoint + this._unitDict["UNIT_POINT"].ToString());
		this.lwfGvgBase.SetText("text_gvgSkillNextExp", this.m_guildSummary.nextExperience + this._unitDict["UNIT_EXP"].ToString());
		
		ScrollParts.setScroll<SkillTreeData>("gvgScrollArea", new List<SkillTreeData>(this.m_gvgSkillDict.Values), (item, parts) => {
			SkillTreeGvgItem gvgItem = parts.gameObject.GetComponent<SkillTreeGvgItem>();
			if (gvgItem == null) {
				return;
			}
			gvgItem.setItem(item);
		});
	}
	
	/// <summary>
	/// The popup is shown under this scene's object. The OK handler is attached to its "okBT"
	/// button only when one is given. Every popup shown this way must later be popped from
	/// openedPopupStack.
	/// </summary>
	protected void bootPopup(string popupName, PopupParts.PopupHandler okHandler = null)
	{
		PopupParts popup = Singleton<PopupManager>.instance.show(popupName, this.gameObject);
		if (okHandler != null) {
			popup.setHandler("okBT", okHandler);
		}
		this.openedPopupStack.Push(popup);
	}
	
	private void popupHandlerExecuteGetSkill(string button_name, PopupParts popup)
	{
		// Closes the get-skill popup first, so the result popup opened in the response becomes the
		// new top of the stack.
		Singleton<PopupManager>.instance.hide(this.openedPopupStack.Pop());
		this.executeGetSkill();
	}
	
	/// <summary>
	/// Posts the chosen skill and the level picked in the popup. The response handler shows the
	/// result, then applies after_level to the cached skill.
	/// </summary>
	private void executeGetSkill()
	{
		RequestMessage request = RequestManager.API.post("/api/player/skill/acquire/level");
		request.SetData("skill_id", this.popupGetSkill.data.id);
		request.SetData("acquire_level", this.popupGetSkill.getAcquireLevel());
		request.Send((response) => {
			this.bootPopup("popupGetSkillResult");
			// The result popup is given the skill before its level is replaced with after_level.
			this.popupGetSkillResult.setItem(this.popupGetSkill.data, response.data);
			this.popupGetSkill.data.level = response.data["after_level"].ToInt();
			this.popupGetSkill.data.updateCacheText();
			// When the skill reaches max_level, every skill in the same group whose parent_id is
			// this skill's id becomes open.
			if (this.popupGetSkill.data.Data["max_level"].ToInt() == this.popupGetSkill.data.level) {
				Dictionary<int, SkillTreeData> currentSkillDict = null;
				if (this.popupGetSkill.data.Data["group_id"].ToInt() == 1) {
					currentSkillDict = this.m_lessonSkillDict;
				}
				else if (this.popupGetSkill.data.Data["group_id"].ToInt() == 2) {
					currentSkillDict = this.m_missionSkillDict;
				}
				else if (this.popupGetSkill.data.Data["group_id"].ToInt() == 3) {
					currentSkillDict = this.m_gvgSkillDict;
				}
				foreach (SkillTreeData item in new List<SkillTreeData>(currentSkillDict.Values)) {
					if (item.Data["parent_id"].ToInt() == this.popupGetSkill.data.id) {
						item.isOpen = true;
						item.updateCacheText();
					}
				}
			}
			// Points are subtracted locally using the popup's own cost rather than a value from
			// the response. The matching tab and the main panel are then redrawn.
			if (this.popupGetSkill.data.Data["group_id"].ToInt() == 1) {
				this.m_questSummary.availablePoint -= this.popupGetSkill.getUsePoint();
				this.setLessonTab();
			}
			else if (this.popupGetSkill.data.Data["group_id"].ToInt() == 2) {
				this.m_raidSummary.availablePoint -= this.popupGetSkill.getUsePoint();
				this.setMissionTab();
			}
			else if (this.popupGetSkill.data.Data["group_id"].ToInt() == 3) {
				this.m_guildSummary.availablePoint -= this.popupGetSkill.getUsePoint();
				this.setGvgTab();
			}
			this.setMainPanel();

			this._doneGetSkill = true;
		});
	}
	
	/// <summary>
	/// Refetches cards, deck detail and tactics. In this bulk the indices are 0 cards, 1 deck
	/// detail and 2 tactics, which differs from GetSendAPI because the skill request is absent.
	/// </summary>
	private void UpdateUserDeckInformation()
	{
		BulkRequest bulk = RequestManager.API.bulk();
		bulk.AddGet("/api/card/list/", null);
		bulk.AddGet("/api/carddeck/detail/", null);
		bulk.AddGet("/api/tactics/list/", null);
		bulk.Send((response) => {
			JsonParse playerCardList = response.data["results"][0];
			_playerCardList.Clear();
			for (int i = 0; i < playerCardList["card_list"].Count; ++i)
			{
				MPlayerCard playerCard = new MPlayerCard(playerCardList["card_list"][i]);
				_playerCardList.Add(playerCard.Data["id"].ToString(), playerCard);
			}

			_playerTacticsList.Clear();
			JsonParse playerTactics = response.data["results"][2];
			foreach (JsonParse item in playerTactics["tactics_list"].ToArray()) 
			{
				MPlayerTactics data = new MPlayerTactics(item);
				_playerTacticsList.Add(data.Data["tactics_id"].ToInt(), data);
			}
			
			JsonParse playerCardDeckList = response.data["results"][1];
			Singleton<MUserCore>.instance.CardDeck.SetData(playerCardDeckList, _playerCardList, _playerTacticsList);
			userDeck = Singleton<MUserCore>.instance.CardDeck;
			
			SetDeckData(_selectedDeckType);
		});
	}
	
	/// <summary>
	/// Shows the class deck's name, stats and cost. The cost is the deck cost plus its tactics deck
	/// cost, shown against max_deck_point; for example 40 + 8 with a max of 60 shows "48/60". It
	/// also fills the AP, BP and student limits.
	/// </summary>
	private void SetDeckData(eDeckType type)
	{
		MUserDeck.MDeck deck = new MUserDeck.MDeck(userDeck[_deckNameList[type]]);
		if (deck == null) return;
		
		MUser user = MUser.Get();
		int cost_total = deck.Cost + userDeck.GetTacticsDeck(_deckNameList[type]).Cost;
		int max_deck_point = user.Data["max_deck_point"].ToInt();
		
		lwfMain_param.SetText("text_deck", deck.Name);
		lwfMain_param.SetText("text_totalCost", cost_total.ToString() + "/" + max_deck_point.ToString());
		lwfMain_param.SetText("text_totalSports", string.Format("{0}", deck.Vit));
		lwfMain_param.SetText("text_totalKnowledge", string.Format("{0}", deck.Int));
		lwfMain_param.SetText("text_totalSense", string.Format("{0}", deck.Chr));
		lwfMain_param.SetText("text_apMax", user.Data["max_activity_point"].ToString());
		lwfMain_param.SetText("text_bpMax", user.Data["max_battle_point"].ToString());
		lwfMain_param.SetText("text_studentMax", user.Data["max_card"].ToString() + _unitDict["UNIT_HUMAN"].ToString());
	}
	
	/// <summary>
	/// Shows only name, cost and stats for the guild battle deck, against
	/// max_guildbattle_deck_point. The AP, BP and student texts keep whatever SetDeckData last
	/// wrote.
	/// </summary>
	private void SetGVGDeckData(eDeckType type)
	{
		MUserDeck.MGVGDeck deck = new MUserDeck.MGVGDeck((MUserDeck.MDeck)userDeck.GetGvgDeck(_deckNameList[type]));
		if (deck == null) return;
		
		MUser user = MUser.Get();
		int cost_total = deck.Cost;
		int max_deck_point = user.Data["max_guildbattle_deck_point"].ToInt();

		lwfMain_param.SetText("text_deck", deck.Name);
		lwfMain_param.SetText("text_totalCost", cost_total.ToString() + "/" + max_deck_point);
		lwfMain_param.SetText("text_totalSports", string.Format("{0}", deck.Vit));
		lwfMain_param.SetText("text_totalKnowledge", string.Format("{0}", deck.Int));
		lwfMain_param.SetText("text_totalSense", string.Format("{0}", deck.Chr));
	}

	/**
     * ページ移行.
     */
	private void SetDeckPageType(DeckPageType pageType)
	{
		// Each page highlights its own tab and shows its own remembered selection, with the
		// deckChangeMC frame set to that selection + 1.
		_currentPageType = pageType;

		int deckType = (int)_selectedDeckType;
		switch(pageType) {
		case DeckPageType.DeckPage_Class:
			lwfMain_param.setMovieSelected("tabLessonMC", true, string.Empty);
			lwfMain_param.setMovieSelected("tabGvgMC", false, string.Empty);
			SetDeckData(_selectedDeckType);
			deckType = (int)_selectedDeckType;
			lwfMain_param.lwfSearchMovieInstance("deckChangeMC").GotoAndStop(deckType + 1);
			break;
		case DeckPageType.DeckPage_GVG:
			lwfMain_param.setMovieSelected("tabLessonMC", false, string.Empty);
			lwfMain_param.setMovieSelected("tabGvgMC", true, string.Empty);
			SetGVGDeckData(_selectedGVGDeckType);
			deckType = (int)_selectedGVGDeckType;
			lwfMain_param.lwfSearchMovieInstance("deckChangeMC").GotoAndStop(deckType + 1);
			break;
		}
	}
	
	private void e_playerSkillBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// The main panel slides 900 left and the side menu 600 right. Only the main panel's tween
		// calls the next step when it completes.
		this.moveTo(this.mainObject, this.getPosition(this.mainObject, -900, 0), true, "e_playerSkillTween");
		this.moveTo(this.sideMenuObject, this.getPosition(this.sideMenuObject, 600, 0));
	}
	
	/// <summary>
	/// The same sequence appears in e_missionSkillTween and e_gvgSkillTween. It swaps to the tab
	/// view, slides it in from 900 left and enables the global menu's back action. Because
	/// m_activeTab is null here, switchTab takes its first-show path.
	/// </summary>
	private void e_playerSkillTween()
	{
		this.mainObject.SetActive(false);
		this.sideMenuObject.SetActive(false);
		this.tabMainObject.SetActive(true);
		this.m_isTabView = true;
		this.transformTo(this.tabMainObject, this.getPosition(this.tabMainObject, -900, 0));
		this.moveTo(this.tabMainObject, this.getPosition(this.tabMainObject, 0, 0));
		
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		
		this.switchTab("tabPlayerSkill");
	}
	
	private void e_missionSkillBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		this.moveTo(this.mainObject, this.getPosition(this.mainObject, -900, 0), true, "e_missionSkillTween");
		this.moveTo(this.sideMenuObject, this.getPosition(this.sideMenuObject, 600, 0));
	}
	
	private void e_missionSkillTween()
	{		
		this.mainObject.SetActive(false);
		this.sideMenuObject.SetActive(false);
		this.tabMainObject.SetActive(true);
		this.m_isTabView = true;
		this.transformTo(this.tabMainObject, this.getPosition(this.tabMainObject, -900, 0));
		this.moveTo(this.tabMainObject, this.getPosition(this.tabMainObject, 0, 0));
		
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		
		this.switchTab("tabMissionSkill");
	}
	
	private void e_gvgSkillBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		this.moveTo(this.mainObject, this.getPosition(this.mainObject, -900, 0), true, "e_gvgSkillTween");
		this.moveTo(this.sideMenuObject, this.getPosition(this.sideMenuObject, 600, 0));
	}
	
	private void e_gvgSkillTween()
	{	
		this.mainObject.SetActive(false);
		this.sideMenuObject.SetActive(false);
		this.tabMainObject.SetActive(true);
		this.m_isTabView = true;
		this.transformTo(this.tabMainObject, this.getPosition(this.tabMainObject, -900, 0));
		this.moveTo(this.tabMainObject, this.getPosition(this.tabMainObject, 0, 0));
		
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		
		this.switchTab("tabGvgSkill");
	}
	
	private void e_tabPlayerSkillBT(UIEvent ev)
	{
		// タブビュー中に有効
		if (this.m_isTabView) {
			Singleton<LWFManager>.instance.SetPushedButton();
			this.switchTab("tabPlayerSkill");
		}
	}
	
	private void e_tabMissionSkillBT(UIEvent ev)
	{
		// タブビュー中に有効
		if (this.m_isTabView) {
			Singleton<LWFManager>.instance.SetPushedButton();
			this.switchTab("tabMissionSkill");
		}
	}

	private void e_tabGvgSkillBT(UIEvent ev)
	{
		// タブビュー中に有効
		if (this.m_isTabView) {
			Singleton<LWFManager>.instance.SetPushedButton();
			this.switchTab("tabGvgSkill");
		}
	}
	
	/// <summary>
	/// Does anything only while the tab view is shown. Clearing m_activeTab makes the next entry
	/// lay out its tab from scratch. stopITween cancels any tab slide still running before the view
	/// slides out.
	/// </summary>
	private void e_side_returnBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton();
		if (this.m_isTabView) {
			this.m_isTabView = false;
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
			this.m_activeTab = null;
			this.stopITween();
			this.moveTo(this.tabMainObject, this.getPosition(this.tabMainObject, -900, 0), true, "e_side_returnTween");
		}
	}
	
	private void e_side_returnTween()
	{
		this.mainObject.SetActive(true);
		this.sideMenuObject.SetActive(true);
		this.tabMainObject.SetActive(false);
		this.transformTo(this.mainObject, this.getPosition(this.mainObject, -900, 0));
		this.moveTo(this.mainObject, this.getPosition(this.mainObject, 0, 0));
		this.transformTo(this.sideMenuObject, this.getPosition(this.sideMenuObject, 600, 0));
		this.moveTo(this.sideMenuObject, this.getPosition(this.sideMenuObject, 0, 0));

		// Refreshes deck data once after any acquire made while the tab view was open, then clears
		// the flag.
		if (_doneGetSkill) {
			UpdateUserDeckInformation();
		}
		_doneGetSkill = false;
	}

	/// <summary>
	/// A locked skill opens the information popup. Otherwise the acquire popup opens with the OK
	/// handler and the point summary of the skill's group. Either way the item becomes the
	/// selection for the available and condition buttons.
	/// </summary>
	private void e_skillListBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		AbstractSkillListItem item = ev.parts.gameObject.GetComponent<AbstractSkillListItem>();
		if (item.isLocked) {
			this.bootPopup("popupLock");
			this.popupLock.setItem(item.data);
		}
		else {
			this.bootPopup("popupGetSkill", this.popupHandlerExecuteGetSkill);
			if (item.data.Data["group_id"].ToInt() == 1) {
				this.popupGetSkill.setItem(item.data, this.m_questSummary);
			}
			else if (item.data.Data["group_id"].ToInt() == 2) {
				this.popupGetSkill.setItem(item.data, this.m_raidSummary);
			}
			else if (item.data.Data["group_id"].ToInt() == 3) {
				this.popupGetSkill.setItem(item.data, this.m_guildSummary);
			}
		}
		this.m_seletedItem = item;
	}
	
	/// <summary>
	/// Opens over the current popup, so closing it returns to the popup beneath on the stack.
	/// </summary>
	private void e_confirmAvailableBT(UIEvent ev)
	{
		if (this.m_seletedItem == null) {
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();

		this.bootPopup("popupAvailable");
		this.popupAvailable.setItem(this.m_seletedItem.data);
	}
	
	private void e_comfirmConditionBT(UIEvent ev)
	{
		if (this.m_seletedItem == null) {
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		
		this.bootPopup("popupCondition");
		this.popupCondition.setItem(this.m_seletedItem.data);
	}
	
	/// <summary>
	/// Hides the most recently pushed popup, so at least one must have been opened through
	/// bootPopup.
	/// </summary>
	private void e_closeBT(UIEvent ev)
	{
		Singleton<PopupManager>.instance.hide(this.openedPopupStack.Pop());
	}
	
	private void e_tabLessonBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SetDeckPageType(DeckPageType.DeckPage_Class);
	}
	
	private void e_tabGvgBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SetDeckPageType(DeckPageType.DeckPage_GVG);
	}
	
	/// <summary>
	/// Steps the current page's selection back one deck with wrap-around. For example,
	/// DECK_RECOMMEND (0) becomes -1, which wraps to DECK_TYPE_MAX - 1 = 5 (DECK_PAGE_5), shown as
	/// frame 6.
	/// </summary>
	private void e_deckChangeLBT(UIEvent ev)
	{
		int decktype = 0;
		Singleton<LWFManager>.instance.SetPushedButton();

		if (_currentPageType == DeckPageType.DeckPage_Class) {
			decktype = (int)_selectedDeckType;
			decktype--;
			if (decktype < 0) decktype = (int)eDeckType.DECK_TYPE_MAX - 1;
			_selectedDeckType = (eDeckType)decktype;
			SetDeckData(_selectedDeckType);
		}
		else {
			decktype = (int)_selectedGVGDeckType;
			decktype--;
			if (decktype < 0) decktype = (int)eDeckType.DECK_TYPE_MAX - 1;
			_selectedGVGDeckType = (eDeckType)decktype;
			SetGVGDeckData(_selectedGVGDeckType);
		}

		LWF.Movie deckChangeMC = this.lwfMain_param.lwfSearchMovieInstance("deckChangeMC");
		deckChangeMC.GotoAndStop(decktype + 1);
	}
	
	/// <summary>
	/// Steps forward with wrap-around. For example, DECK_PAGE_5 (5) becomes 6, which equals
	/// DECK_TYPE_MAX and wraps to 0, shown as frame 1.
	/// </summary>
	private void e_deckChangeRBT(UIEvent ev)
	{
		int decktype = 0;
		Singleton<LWFManager>.instance.SetPushedButton();

		if (_currentPageType == DeckPageType.DeckPage_Class) {
			decktype = (int)_selectedDeckType;
			decktype++;
			if (decktype >= (int)eDeckType.DECK_TYPE_MAX) decktype = 0;
			_selectedDeckType = (eDeckType)decktype;
			SetDeckData(_selectedDeckType);
		}
		else
		{
			decktype = (int)_selectedGVGDeckType;
			decktype++;
			if (decktype >= (int)eDeckType.DECK_TYPE_MAX) decktype = 0;
			_selectedGVGDeckType = (eDeckType)decktype;
			SetGVGDeckData(_selectedGVGDeckType);
		}
		
		LWF.Movie deckChangeMC = this.lwfMain_param.lwfSearchMovieInstance("deckChangeMC");
		deckChangeMC.GotoAndStop(decktype + 1);
	}
	
	private void e_goQuestBT(UIEvent ev)
	{
		// Reacts only to a single tap or a long press; any other event kind is ignored.
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("questSelect", null);
	}
	
	private void e_goScenarioQuestBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("scenarioSelect", null);
	}
	
	/// <summary>
	/// Stopping the tween first keeps a running tween from moving the object after the placement.
	/// Inactive objects are not moved.
	/// </summary>
	private void transformTo(GameObject go, Vector3 pos)
	{
		iTween.Stop(go);
		if (go.activeSelf) {
			go.transform.position = pos;
		}
	}
	
	/// <summary>
	/// An active object tweens for 0.2 seconds with easeOutQuad, and the named completion method is
	/// invoked on this scene's object. An inactive object is snapped to the target only when force
	/// is true, and then no completion callback ever runs.
	/// </summary>
	private void moveTo(GameObject go, Vector3 pos, bool force = true, string oncomplete = null)
	{
		if (go.activeSelf) {
			if (oncomplete == null) {
				iTween.MoveTo(go, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, 
				                             "x", pos.x, "y", pos.y, "z", pos.z, "time", 0.2));
			}
			else {
				iTween.MoveTo(go, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, 
				                             "x", pos.x, "y", pos.y, "z", pos.z, "time", 0.2, 
				                             "oncomplete", oncomplete, "oncompletetarget", this.gameObject));
			}
		}
		else if (force) {
			go.transform.position = pos;
		}
	}
	
	private Dictionary<int, Vector3> defaultPositions = new Dictionary<int, Vector3>();
	
	/// <summary>
	/// The offset is added to the registered default position. For example, a default of (100, 50,
	/// 0) with offsetx -900 gives (-800, 50, 0).
	/// </summary>
	private Vector3 getPosition(GameObject go, int offsetx = 0, int offsety = 0)
	{
		Vector3 pos = defaultPositions[go.GetInstanceID()];
		pos.x += offsetx;
		pos.y += offsety;
		return pos;
	}
	
	private void registerPosition(GameObject go)
	{
		// Only the first registration is kept, so a later call cannot record a position taken
		// mid-slide.
		if (!defaultPositions.ContainsKey(go.GetInstanceID())) {
			defaultPositions[go.GetInstanceID()] = go.transform.position;
		}
	}
	
	private void resetPosition(GameObject go)
	{
		if (defaultPositions.ContainsKey(go.GetInstanceID())) {
			go.transform.position = defaultPositions[go.GetInstanceID()];
		}
	}
	
	/// <summary>
	/// Cancels every slide and snaps each registered object back to its default position. Callers
	/// use it to start from a known layout.
	/// </summary>
	private void stopITween()
	{
		foreach (GameObject page in this.pages) 
		{
			iTween.Stop(page);
			this.resetPosition(page);
		}
		iTween.Stop(this.mainObject);
		this.resetPosition(this.mainObject);
		iTween.Stop(this.sideMenuObject);
		this.resetPosition(this.sideMenuObject);
		iTween.Stop(this.tabMainObject);
		this.resetPosition(this.tabMainObject);
		iTween.Stop(this.lwfTab.getGameObject());
		this.resetPosition(this.lwfTab.getGameObject());
	}
}
