/*
 * Drives a battle command popup: it slides the window in and out with iTween, fills a paged scroll
 * list with card and specialty skill commands or with guild performance skills, and opens a detail
 * panel for a chosen entry. SetItem asks CheckAvailableCommand for a status code per command, then
 * keeps all entries or only the usable ones depending on the checkbox movie's frame. It binds each
 * entry to a GvgBattleCommandItem and builds page dots whose highlight follows the scroll
 * callbacks. BattleData must be assigned before SetItem or the detail panel runs, since
 * availability checks, point costs and remaining counts all read it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LWF;
using JSON;

public class GvgBattleCommandList : MonoBehaviour
{
	private const int PagePointMargin = 30;

	//text
	GetText textDict;

	public GameObject _scrollArea;
	public GameObject _baseWindows;
	public GameObject _commandInfo;
	public GameObject _noPerformance;
	public GameObject _pagePointRoot;
	public GameObject _pagePointPrefab;
	/// <summary>
	/// Page dot instances under _pagePointRoot; InitPagePoint destroys and rebuilds them whenever
	/// the list is refilled.
	/// </summary>
	List<GameObject> _pagePointList;
	/// <summary>
	/// Items bound during the last fill; recreated on every SetItem or SetPerformanceItem call, so
	/// it only holds the current list.
	/// </summary>
	List<GvgBattleCommandItem> _commandItemList;
	/// <summary>
	/// World position captured in Awake; Show animates back to it and Hide offsets from it.
	/// </summary>
	private Vector3 showPos;
	/// <summary>
	/// Resting local position of the scroll area, restored by HideCommandInfo after ShowCommandInfo
	/// shifts it down.
	/// </summary>
	private Vector3 scrollAreaDefaultLocalPos;
	/// <summary>
	/// Saved by SetItem so switchCanUseCheckBox can rebuild the same list with the new filter.
	/// </summary>
	private JsonParse m_commandDict;
	private GvgBattle.CommandType m_commandType;

	/// <summary>
	/// Footer visibility flags read by showSkillOptionalInfo; performance lists keep the text but
	/// never the checkbox.
	/// </summary>
	private bool isFooterTextEnable;
	private bool isFooterCheckBoxEnable;

	/// <summary>
	/// Set true by Show and false by Hide and by the show tween's completion callback.
	/// </summary>
	public bool IsShowPopup { get; private set; }
	/// <summary>
	/// Write-only from outside; passed to each item and read by the detail panel and the
	/// availability checks.
	/// </summary>
	public GvgBattleData BattleData { private get; set; }

	/// <summary>
	/// Positions are cached here, before any tween moves the window, so later shows and info
	/// toggles have a fixed reference.
	/// </summary>
	private void Awake()
	{
		textDict = new GetText("ui_gvg_battle");
		showPos = gameObject.transform.position;
		scrollAreaDefaultLocalPos = _scrollArea.transform.localPosition;
		GvgBattleCommandScrollParts script = _scrollArea.GetComponent<GvgBattleCommandScrollParts>();
		script.isShowNoneDataText = false;	//操作説明の後に、「コマンドはありません。」のポップが表示する
		_pagePointList = new List<GameObject>();
		IsShowPopup = false;
	}

	/// <summary>
	/// The translate object is snapped to showPos and iTween.MoveFrom then animates it from its
	/// previous position to there over 0.3 seconds.
	/// </summary>
	public void Show()
	{
		IsShowPopup = true;
		HideCommandInfo();

		GvgBattleCommandScrollParts script = _scrollArea.GetComponent<GvgBattleCommandScrollParts>();
		script.UnlockScroll();

		GameObject objT = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getTranslateObject();
		Vector3 currentPos = objT.transform.position;
		objT.transform.position = showPos;
		iTween.MoveFrom(objT, iTween.Hash("x", currentPos.x, "y", currentPos.y, "time", 0.3, "EaseType", iTween.EaseType.easeInSine, "oncomplete", "tweenShowAnimationCompleted", "oncompletetarget", gameObject));
	}

	/// <summary>
	/// The target is 600 units below showPos; with isAnim false the window jumps there, otherwise
	/// it slides from its current spot.
	/// </summary>
	public void Hide(bool isAnim)
	{
		IsShowPopup = false;
		GvgBattleCommandScrollParts scrollPartsScript = _scrollArea.GetComponent<GvgBattleCommandScrollParts>();
		scrollPartsScript.stopScroll();
		scrollPartsScript.LockScroll();

		GameObject objT = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getTranslateObject();
		Vector3 currentPos = objT.transform.position;
		objT.transform.position = showPos + new Vector3(0, -600, 0);
		if (isAnim) {
			iTween.MoveFrom(objT, iTween.Hash("x", currentPos.x, "y", currentPos.y, "time", 0.3, "EaseType", iTween.EaseType.easeInSine));
		}
	}

	private void tweenShowAnimationCompleted()
	{
		IsShowPopup = false;
	}

	/// <summary>
	/// Writes "current/max" text and fills the gauge with the same pair, e.g. 30 and 120 give
	/// "30/120".
	/// </summary>
	public void SetHp(int current, int max)
	{
		LWFParts windowScript = _baseWindows.GetComponent<LWFParts>();
		windowScript.SetText("text_life", string.Format("{0}/{1}", current, max));
		windowScript.SetBar("gauge_lifeMC", current, max);
	}

	public void SetAp(int current, int max)
	{
		LWFParts windowScript = _baseWindows.GetComponent<LWFParts>();
		windowScript.SetText("text_ap", string.Format("{0}/{1}", current, max));
		windowScript.SetBar("gauge_apMC", current, max);
	}

	/// <summary>
	/// Each command is checked, kept for display with its status, and also kept as usable when the
	/// status is null. Specialty skills are dropped from both sets when the player cannot boot
	/// them.
	/// </summary>
	public void SetItem(JsonParse commandDict, GvgBattleData data, GvgBattle.CommandType commandType)
	{
		_commandItemList = new List<GvgBattleCommandItem>();

		showSkillOptionalInfo(true);

		//グローバル変数を退避する
		m_commandDict = commandDict;
		m_commandType = commandType;

		LWFParts windowScript = _baseWindows.GetComponent<LWFParts>();
		LWF.Movie commandTypeMC = windowScript.lwfSearchMovieInstance("commandTypeMC");
		switch (commandType) {
			case GvgBattle.CommandType.FrontNormal:
			case GvgBattle.CommandType.BackNormal:
				commandTypeMC.GotoAndStop("normal");
				break;
			case GvgBattle.CommandType.FrontAll:
				commandTypeMC.GotoAndStop("all");
				break;
			case GvgBattle.CommandType.BackCheer:
				commandTypeMC.GotoAndStop("back_all");
				break;
			case GvgBattle.CommandType.FrontHeal:
			case GvgBattle.CommandType.BackHeal:
				commandTypeMC.GotoAndStop("special");
				break;
			default:
				break;
		}

		Dictionary<JsonParse, string> commandDictDisp = new Dictionary<JsonParse, string>();
		Dictionary<JsonParse, string> commandDictUseable = new Dictionary<JsonParse,string>();
		// restCount is indexed by skill_id, so every command's skill_id must have an entry there.
		foreach (JsonParse data2 in commandDict.ToList()) {

			//特性スキルの表示に関して
			if (data2["is_specialty_skill"].ToBoolean() == true && ! data.PlayerInfo.CanBootSpecialtySkill) continue;
			// Null means usable; otherwise a code such as "noNum", "noAp", "noTarget" or "dead"
			// that is handed on to the item.
			string detail = CheckAvailableCommand(data2, data.CommandManager.restCount[data2["skill_id"].ToInt()], data.PlayerInfo.GuildBattlePoint, data.PlayerInfo);
			commandDictDisp.Add(data2, detail);

			if(detail == null) {
				commandDictUseable.Add(data2, detail);
			}
		}

		GvgBattleCommandScrollParts scrollParts = _scrollArea.GetComponent<GvgBattleCommandScrollParts>();
		// コマンドなしの警告を表示する
		scrollParts.SetShowNoneDataText(true);
		scrollParts.SetNoneDataText(textDict["MESSAGE_COMMAND_NO_DATA"].ToString());
		_noPerformance.SetActive(false);

		// The checkbox movie's frame decides the filter; frame 1 shows everything, any other frame
		// shows only usable commands.
		Dictionary<JsonParse, string> commands = checkOnlyUse() == true ? commandDictUseable : commandDictDisp;

		ScrollParts.setScroll<JsonParse>(_scrollArea, new List<JsonParse>(commands.Keys), (item, parts) => {
			GvgBattleCommandItem script = parts.gameObject.GetComponent<GvgBattleCommandItem>();
			if (script == null) { Debug.LogError("Popup SetItem is Error!!!"); return; }
			script.BattleData = BattleData;

			// The same rest count, points and status computed above are passed so the item matches
			// the filtering.
			script.SetItem(item, 
			               data.CommandManager.restCount[item["skill_id"].ToInt()], 
			               data.PlayerInfo.GuildBattlePoint, 
			               data.PlayerInfo,
						   commands[item]);
			_commandItemList.Add(script);
		});
		// Resets to the first entry so a reopened popup starts at the top.
		scrollParts.SetIndex(0);		// ポップ画面が表示される際に始めからに表示する。

		// Dots are rebuilt from the scroll's page count after the list is filled, and page changes
		// keep the highlight in step.
		InitPagePoint(scrollParts.page_count);
		SetPagePoint(0);
		scrollParts.SetPageChangedCallback(SetPagePoint);


		//底部の文字が表示するかどうか
		isFooterCheckBoxEnable = true;
		// The hint text only appears when at least one command is usable.
		if (commandDictUseable.Count > 0){
			isFooterTextEnable = true;
		}else{
			isFooterTextEnable = false;
		}
	}

	/// <summary>
	/// Fills the list with performance skills instead of commands; no availability check or filter
	/// is applied here.
	/// </summary>
	public void SetPerformanceItem (JsonParse performanceList, GvgPlayerInfo playerInfo)
	{
		_commandItemList = new List<GvgBattleCommandItem>();

		showSkillOptionalInfo(true);

		LWFParts windowScript = _baseWindows.GetComponent<LWFParts>();
		LWF.Movie commandTypeMC = windowScript.lwfSearchMovieInstance("commandTypeMC");
		commandTypeMC.GotoAndStop("playerGvgSkill");

		GvgBattleCommandScrollParts scrollParts = _scrollArea.GetComponent<GvgBattleCommandScrollParts>();
		// An empty performance list shows the _noPerformance object in place of the generic
		// none-data text, which is turned off below.
		if (performanceList.Count == 0) {
			_noPerformance.SetActive(true);
		}else{
			_noPerformance.SetActive(false);
		}
		ScrollParts.setScroll<JsonParse>(_scrollArea, performanceList.ToList(), (item, parts) => {
			GvgBattleCommandItem script = parts.gameObject.GetComponent<GvgBattleCommandItem>();
			if (script == null) { Debug.LogError("Popup SetItem is Error!!!"); return; }
			script.SetPerformanceItem(item, playerInfo);
			_commandItemList.Add(script);		// アイテムをリストに追加する	

		});
		scrollParts.SetIndex(0);		// ポップ画面が表示される際に始めからに表示する。

		InitPagePoint(scrollParts.page_count);
		SetPagePoint(0);
		// Performance lists update the dots when scrolling ends rather than on page change.
		scrollParts.SetScrollEndCallback(SetPagePoint);

		// コマンドなしの警告を表示しない
		scrollParts.ShowNoneDataText(false);

		//底部の文字が表示するかどうか
		if (_commandItemList.Count > 0) {
			// Footer text shows whenever any item was bound, while the checkbox stays hidden for
			// this list.
			isFooterTextEnable = true;
		}else {
			isFooterTextEnable = false;
		}
		isFooterCheckBoxEnable = false;
	}


	/// <summary>
	/// Command data wins over performance data when both are set; either way scrolling locks and
	/// the list drops 400 units to make room for the panel. With neither set, only the footer is
	/// hidden.
	/// </summary>
	public void ShowCommandInfo(GvgBattleCommandItem item)
	{
		if(item.commandData != null) {
			GvgBattleCommandScrollParts script = _scrollArea.GetComponent<GvgBattleCommandScrollParts>();
			script.LockScroll();
			_scrollArea.transform.localPosition = scrollAreaDefaultLocalPos + new Vector3(0, -400, 0);
			script.HideArrowButton();
			_commandInfo.SetActive(true);
			SetCommandInfo(item.commandData);

		}else if(item.performanceData != null) {
			GvgBattleCommandScrollParts script = _scrollArea.GetComponent<GvgBattleCommandScrollParts>();
			script.LockScroll();
			_scrollArea.transform.localPosition = scrollAreaDefaultLocalPos + new Vector3(0, -400, 0);
			script.HideArrowButton();
			_commandInfo.SetActive(true);
			SetPerformanceInfo(item.performanceData);
		}
		showSkillOptionalInfo(false);

	}

	/// <summary>
	/// Reverses ShowCommandInfo: arrows back, list at its cached position, panel off, scrolling
	/// unlocked and footer restored.
	/// </summary>
	public void HideCommandInfo()
	{
		GvgBattleCommandScrollParts script = _scrollArea.GetComponent<GvgBattleCommandScrollParts>();
		script.ShowArrowButton();
		_scrollArea.transform.localPosition = scrollAreaDefaultLocalPos;
		_commandInfo.SetActive(false);
		script.UnlockScroll();
		showSkillOptionalInfo(true);

	}

	/// <summary>
	/// Picks the skill master by command type (forward, back, or specialty for any other value),
	/// then sets the panel's frame and image by skill kind before filling shared texts.
	/// </summary>
	private void SetCommandInfo(JsonParse command)
	{
		LWFParts windowScript = _commandInfo.GetComponent<LWFParts>();
		JsonParse dataSkillMaster = null;

		// The raw int is kept because card skills compare it to 13 and 23 directly.
		int commandType = command["command"].ToInt();
		switch ((GvgBattle.CommandType)commandType) {
			case GvgBattle.CommandType.FrontNormal:
			case GvgBattle.CommandType.FrontAll:
			case GvgBattle.CommandType.FrontHeal:
				dataSkillMaster = MasterData.GetAll("cardskill.forwardskill");
				break;

			case GvgBattle.CommandType.BackNormal:
			case GvgBattle.CommandType.BackCheer:
			case GvgBattle.CommandType.BackHeal:
				dataSkillMaster = MasterData.GetAll("cardskill.backskill");
				break;

			default:	// 特性スキル
				dataSkillMaster = MasterData.GetAll("cardskill.specialtyskill");
				break;
		}

		// skill_id からskillマスタデータを引き出せる
		JsonParse skill = dataSkillMaster[command["skill_id"].ToInt()];


		// スキルの場合
		LWF.Movie specialtyMC = windowScript.lwfSearchMovieInstance("commandInfoMC");
		// Specialty skills show the leader image and a parameter type icon path built from
		// attribute_type.
		if (command["is_specialty_skill"].ToBoolean() == true){
			specialtyMC.GotoAndStop("special");

			LWF.Movie aniImg = windowScript.lwfSearchMovieInstance("cardImgMC");
			aniImg.GotoAndStop("card");
			windowScript.ForceExec();
			windowScript.SetTexture("0_cardImg", BattleData.PlayerInfo.getLeaderNFImagePath(ImageSize.Small), aniImg);

			//パラメーターのタイプのアイコンを下に渡す
			windowScript.SetTexture("0_type", "Images/ParamType/Small/" + skill["attribute_type"].ToInt(), specialtyMC);

		}else {
			// カードの場合やカードを持たないスキルの場合
			if (command["card_id"].ToInt() > 0) {
				

				// カードを持つスキルの場合にスキルの説明窓
				//スキルの内容
				if( commandType == 13 || commandType == 23 ){
					// Command codes 13 and 23 use the support frame and reset the level movie to
					// frame 1.
					specialtyMC.GotoAndStop("support");
					// スキルレベルの表示初期化
					windowScript.ForceExec();
					LWF.Movie supMC = windowScript.lwfSearchMovieInstance("supportLvMC");
					supMC.GotoAndStop(1);
				}else {
					// Attributes 1 to 3 pick a frame; any other value leaves the frame unchanged.
					int att = skill["attribute_type"].ToInt();
					switch(att){
						case 1:	// 頭脳
							specialtyMC.GotoAndStop("brain");
							break;
						case 2: // 体育
							specialtyMC.GotoAndStop("sports");
							break;
						case 3:	// 感性
							specialtyMC.GotoAndStop("sense");
							break;
						default:
							break;
					}
				}

				LWF.Movie aniImg = windowScript.lwfSearchMovieInstance("cardImgMC");
				aniImg.GotoAndStop("card");
				windowScript.ForceExec();
				MCard mCard = MCard.Get(command["card_id"].ToInt());
				windowScript.SetTexture("0_cardImg", mCard.GetImagePath(ImageSize.Small, command["rank_id"].ToInt()), aniImg);
			}else {

				// カードを持たないスキルの場合にスキルの説明窓
				switch((GvgBattle.CommandType)commandType) {
					// Skills without a card choose the frame from the command type alone; heal
					// types also switch the image and level movies.
					case GvgBattle.CommandType.FrontNormal:
					case GvgBattle.CommandType.BackNormal:
						specialtyMC.GotoAndStop("normal");
						break;

					case GvgBattle.CommandType.FrontAll:
					case GvgBattle.CommandType.BackCheer:
						specialtyMC.GotoAndStop("all");
						break;

					case GvgBattle.CommandType.FrontHeal:
					case GvgBattle.CommandType.BackHeal:
						specialtyMC.GotoAndStop("support");

						LWF.Movie aniImg2 = windowScript.lwfSearchMovieInstance("cardImgMC");
						aniImg2.GotoAndStop("support");
						windowScript.ForceExec();

						LWF.Movie supMC2 = windowScript.lwfSearchMovieInstance("supportLvMC");
						supMC2.GotoAndStop("none");
						break;
					default:
						break;
				}

				windowScript.ForceExec();
			}
		}


		windowScript.SetTextFit("text_title", skill["name"].ToString());

		windowScript.SetTextFit("text_lv", command["skill_level"].ToString());

		// Shows the cost after any active performance discount, so it can be lower than the master
		// consume_point.
		windowScript.SetText("text_usePoint", CalcConsumePoint(skill).ToString());

		// Unlimited skills show "-"; others show the rest count for this skill_id.
		if (skill["no_limit"].ToBoolean() == true){
			windowScript.SetText("text_afterPoint", "-");
		}else{
			windowScript.SetText("text_afterPoint", BattleData.CommandManager.restCount[command["skill_id"].ToInt()].ToString());
		}

		windowScript.SetText("text_actionInfo", skill["text"].ToString());
	}

	/// <summary>
	/// Fills the same panel for a performance skill, looked up in the player skill master by
	/// skill_id as a string key.
	/// </summary>
	private void SetPerformanceInfo (JsonParse performance)
	{
		LWFParts windowScript = _commandInfo.GetComponent<LWFParts>();
		JsonParse dataSkillMaster = MasterData.GetAll("player.playerskill");
		JsonParse skill = dataSkillMaster[performance["skill_id"].ToString()];

		LWF.Movie playerGvgSkill = windowScript.lwfSearchMovieInstance("commandInfoMC");
		playerGvgSkill.GotoAndStop("playerGvgSkill");

		LWF.Movie aniImg = windowScript.lwfSearchMovieInstance("cardImgMC");
		aniImg.GotoAndStop("card");
		windowScript.ForceExec();
		windowScript.SetTexture("0_cardImg", BattleData.PlayerInfo.getLeaderNFImagePath(ImageSize.Small), aniImg);

		windowScript.SetTextFit("text_title", skill["name"].ToString());
		windowScript.SetTextFit("text_lv", performance["skill_level"].ToString());
		//スキルの内容
		windowScript.SetText("text_actionInfo", skill["description"].ToString());

		// Boot and pre-boot times of zero or less show the localized zero text; positive values
		// use m:ss.
		int bootTime = performance["boot_time"].ToInt();
		string skillTimeText = bootTime > 0 ? SecondsToTimeString(bootTime) : textDict["PERFORMANCE_TIME_ZERO"].ToString();
		windowScript.SetText("text_skillTime", skillTimeText);

		int preBootTime = performance["pre_boot_time"].ToInt();		// "発動までの時間(秒)"
		string skillWaitTimeText = preBootTime > 0 ? SecondsToTimeString(preBootTime) : textDict["PERFORMANCE_TIME_ZERO"].ToString();
		windowScript.SetText("text_skillWaitTime", skillWaitTimeText);
	}

	/// <summary>
	/// Applies the same discount condition as checkPerformanceLossAP to the skill's attribute. With
	/// consume_point 45 and effect value 2500 the factor is 0.75 and the int cast truncates 33.75
	/// to 33.
	/// </summary>
	private int CalcConsumePoint(JsonParse skill)
	{
		int consumePoint = skill["consume_point"].ToInt();
		if(BattleData.MyGuildInfo.PerformanceRestBootSec == 0 &&
		   BattleData.MyGuildInfo.PerformanceRestEndSec > 0 &&
		   BattleData.MyGuildInfo.PerformanceBootType == 3 &&
		   BattleData.MyGuildInfo.PerformanceSkillAttribute.Equals(skill["attribute"].ToString())){
			return (int)(consumePoint * (1f - (BattleData.MyGuildInfo.PerformanceEffectValue / 10000f)));
		}
		return consumePoint;
	}

	/// <summary>
	/// Splits seconds into minutes and two-digit seconds; 125 gives "2:05" and 59 gives "0:59".
	/// </summary>
	private string SecondsToTimeString(int seconds){
		int minute = seconds / 60;
		int second = seconds % 60;
		return minute.ToString() + ":" + second.ToString("D2");
	}

	/// <summary>
	/// Dots are spaced PagePointMargin apart and centered on the root; 3 pages give x of -30, 0 and
	/// 30, 4 pages give -45, -15, 15 and 45. Zero pages leave no dots.
	/// </summary>
	private void InitPagePoint(int numPage)
	{
		foreach (GameObject item in _pagePointList) {
			Destroy(item);
		}
		_pagePointList.Clear();

		for (int i = 0; i < numPage; i++) {
			GameObject item = Instantiate(_pagePointPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			item.transform.parent = _pagePointRoot.transform;
			float x = -(numPage - 1) / 2f * PagePointMargin + (i * PagePointMargin);
			item.transform.localPosition = new Vector3(x, 0, 0);
			_pagePointList.Add(item);
		}
	}

	/// <summary>
	/// Only the dot at index page is turned on; a page outside the dot range leaves them all off.
	/// </summary>
	private void SetPagePoint(int page)
	{
		int length = _pagePointList.Count;
		for (int i = 0; i < length; i++) {
			LWF.Movie movie = _pagePointList[i].GetComponent<LWFParts>().lwfSearchMovieInstance("pagePointMC");
			if (page == i) {
				movie.GotoAndStop("on");
			}else {
				movie.GotoAndStop("off");
			}
		}
	}
	/// <summary>
	/// The frame is read before toggling: below 3 moves to "selected", otherwise to frame 1, which
	/// checkOnlyUse treats as unchecked. The list is then rebuilt from the saved dictionary and
	/// type.
	/// </summary>
	public void switchCanUseCheckBox()
	{
		LWFParts windowScript = _baseWindows.GetComponent<LWFParts>();
		LWF.Movie showMC = windowScript.lwfSearchMovieInstance("showCanUseCheckBoxMC");
		int frameIndex = showMC.currentFrame;
		if(frameIndex < 3) {
			checkCanUseCheckBox(true);
		}else {
			checkCanUseCheckBox(false);
		}
		//情報の更新
		SetItem(m_commandDict, BattleData, m_commandType);
	}
	
	public void checkCanUseCheckBox(bool flag)
	{
		LWFParts windowScript = _baseWindows.GetComponent<LWFParts>();
		LWF.Movie showMC = windowScript.lwfSearchMovieInstance("showCanUseCheckBoxMC");

		if (flag == true) {
			showMC.GotoAndStop("selected");
		}else {
			showMC.GotoAndStop(1);
		}
	}

	/// <summary>
	/// Only frame 1 counts as unchecked; every other frame filters to usable commands.
	/// </summary>
	private bool checkOnlyUse()
	{
		LWFParts windowScript = _baseWindows.GetComponent<LWFParts>();
		LWF.Movie showMC = windowScript.lwfSearchMovieInstance("showCanUseCheckBoxMC");
		int frameIndex = showMC.currentFrame;
		bool checkOnlyUseFlag = true;
		if(frameIndex == 1) {
			checkOnlyUseFlag = false;
		}
		return checkOnlyUseFlag;
	}

	// '使用可能のみを表示'と'キープを押すとスキル情報が確認できます。'　の表示か非表示かを決定する
	private void showSkillOptionalInfo(bool flag)
	{
		LWFParts windowScript = _baseWindows.GetComponent<LWFParts>();
		if (flag == true){
			windowScript.lwfSearchMovieInstance("keepPushTxtMC").SetVisible(isFooterTextEnable);
			windowScript.lwfSearchMovieInstance("showCanUseMC").SetVisible(isFooterCheckBoxEnable);
		}else {
			windowScript.lwfSearchMovieInstance("keepPushTxtMC").SetVisible(false);
			windowScript.lwfSearchMovieInstance("showCanUseMC").SetVisible(false);
		}
	}

	/// <summary>
	/// Returns null when the command can be used, else a status code. Checks run in a fixed order
	/// per branch, so the first failing one wins: uses left, then points, then targets or the
	/// player's own state.
	/// </summary>
	private string CheckAvailableCommand(JsonParse data, int count, int currentGbp, GvgPlayerInfo playerInfo)
	{
		string result = null;
		JsonParse dataSkillMaster = null;

		int commandType = data["command"].ToInt();
		switch ((GvgBattle.CommandType)commandType) {
		case GvgBattle.CommandType.FrontNormal:
		case GvgBattle.CommandType.FrontAll:
		case GvgBattle.CommandType.FrontHeal:
			dataSkillMaster = MasterData.GetAll("cardskill.forwardskill");
			break;
		case GvgBattle.CommandType.BackNormal:
		case GvgBattle.CommandType.BackCheer:
		case GvgBattle.CommandType.BackHeal:
			dataSkillMaster = MasterData.GetAll("cardskill.backskill");
			break;
		default:	// 特性スキル
			dataSkillMaster = MasterData.GetAll("cardskill.specialtyskill");
			break;
		}
		// The master is indexed by skill_id, so a command's skill must exist in the table picked
		// by its type.
		JsonParse dataCommand = dataSkillMaster[data["skill_id"].ToInt()];

		string attribute = dataCommand["attribute"].ToString();
		int consumePoint = dataCommand["consume_point"].ToInt();
		// Discounted cost under an active performance, matching CalcConsumePoint so the shown cost
		// and the check agree.
		if(checkPerformanceLossAP(attribute)){
			consumePoint = (int)(consumePoint * (1f - (BattleData.MyGuildInfo.PerformanceEffectValue / 10000f)));
		}




		// "前衛全員に対して支援を行おうとしたが…全員が死亡中"でコマンドが全体表示でタイトルに「使用回数が残っていません。3」と出るのを修正
		// 使用可能な対象があるか（コマンドの使用対象が全員かどうか）
		bool isTarget = false;
		// True when any front row player of the target guild is alive.
		foreach (KeyValuePair<string, GvgPlayerInfo> pair in BattleData.TargetGuildInfo.PlayerDict) {
			if (pair.Value.IsFront && pair.Value.CurrentHp > 0) {
				isTarget = true;
				break;
			}
		}
		// 全て下げる支援が効果のでない場合
		bool isEffectParam = true;
		// Stays true only for down-parameter skills where every front target's affected stats are
		// already at or below half their base; a single stat above half clears it. No front
		// targets also leaves it true.
		if (dataSkillMaster[data["skill_id"].ToInt()]["is_down_parameter"].ToBoolean() == true) {
			foreach (KeyValuePair<string, GvgPlayerInfo> pair in BattleData.TargetGuildInfo.PlayerDict) {
				if (pair.Value.IsFront) {
					float val = 0;
					float org = 0;

					// An empty parameter list or a first entry of "all" averages the three stats;
					// for example base stats summing to 300 with additions of -180 give 40 against
					// a limit of 50, so the flag stays set.
					if (dataSkillMaster[data["skill_id"].ToInt()]["effect_target_parameter"].Count == 0 ||
						dataSkillMaster[data["skill_id"].ToInt()]["effect_target_parameter"][0].ToString() == "all") {
						// 全て下がる場合
						val = (pair.Value.Int + pair.Value.Int_Add + pair.Value.Vit + pair.Value.Vit_Add + pair.Value.Chr + pair.Value.Chr_Add) / 3f;
						org = (pair.Value.Int + pair.Value.Vit + pair.Value.Chr) / 3f;
						if (val > (org / 2f)){	// 50%超の数値が発生
							isEffectParam = false;
						}
					} else {
						// パラメータ限定
						for (int i = 0; i < dataSkillMaster[data["skill_id"].ToInt()]["effect_target_parameter"].Count; i++) {
							// Any parameter name other than "int" or "vit" is treated as chr.
							string param = dataSkillMaster[data["skill_id"].ToInt()]["effect_target_parameter"][i].ToString();
							if (param == "int") {
								val = pair.Value.Int + pair.Value.Int_Add;
								org = pair.Value.Int;
							} else if (param == "vit") {
								val = pair.Value.Vit + pair.Value.Vit_Add;
								org = pair.Value.Vit;
							} else{
								val = pair.Value.Chr + pair.Value.Chr_Add;
								org = pair.Value.Chr;
							}
							if (val > (org / 2f)){	// 50%超の数値が発生
								isEffectParam = false;
							}
						}
					}

				}
			}
		} else {
			// Skills that lower no parameters are never blocked by this check.
			isEffectParam = false;
		}

		// 使用可能な戦不能の対象（特攻スキル）があるか（コマンドの使用対象が戦不能かどうか）
		bool isTargetTire = false;
		// True when any front row target is already out of HP, for skills that target such
		// players.
		foreach (KeyValuePair<string, GvgPlayerInfo> pair in BattleData.TargetGuildInfo.PlayerDict) {
			if (pair.Value.IsFront && pair.Value.CurrentHp <= 0) {
				isTargetTire = true;
				break;
			}
		}

		// Unlimited skills get a count of 99 so the "noNum" checks below pass.
		if (dataSkillMaster[data["skill_id"].ToInt()]["no_limit"].ToBoolean() == true){
			count = 99;
		}

		// 回復・支援・特攻スキルは表示から押下時に確認が走るように変更
		if( commandType == 13 || commandType == 23 || commandType == 33) {

			// Heal skills check their own side: self-only skills need the player below max HP,
			// party skills need some front ally below max HP.
			if (dataSkillMaster[data["skill_id"].ToInt()]["is_heal"].ToBoolean() == true) {
				// 回復スキルのほう
				bool isTargetHealth = false;
				// Walks the player's own guild, unlike the target checks above.
				foreach (KeyValuePair<string, GvgPlayerInfo> pair in BattleData.MyGuildInfo.PlayerDict) {
					if (pair.Value.IsFront && pair.Value.CurrentHp < pair.Value.MaxHp) {
						isTargetHealth = true;
						break;
					}
				}
				// 自キャラが満タによる条件
				bool isHealthFull_Self = (BattleData.PlayerInfo.CurrentHp == BattleData.PlayerInfo.MaxHp) ? true : false;

				// A skill flagged both is_own and is_party is blocked when the self check fails,
				// before the party check runs.
				if (count <= 0)
				{
					result = "noNum";
				}
				else if (currentGbp < consumePoint)
				{
					result = "noAp";
				}
				else if (dataSkillMaster[data["skill_id"].ToInt()]["is_own"].ToBoolean() == true && isHealthFull_Self) {
					result = "noTarget";
				}
				else if (dataSkillMaster[data["skill_id"].ToInt()]["is_party"].ToBoolean() == true && !isTargetHealth) {	// 自キャラが回復対象者で、自キャラが満タの場合も活性で良い
					result = "noTarget";
				}
				else
				{
					result = null;
				}
			} else {
				// 支援スキルのほう
				if (count <= 0)
				{
					// Non-heal skills of these codes also fail with "dead" when the given player
					// has no HP left.
					result = "noNum";
				}
				else if (currentGbp < consumePoint)
				{
					result = "noAp";
				}
				else if (playerInfo.CurrentHp <= 0) {
					result = "dead";
				}
				else if (isEffectParam) {		// パラ下げの要素が入っていたらnoTarget状態にする
					result = "noTarget";
				}
				else
				{
					result = null;
				}
			}

		} else if (commandType == 12 || commandType == 32 ||commandType == 31) {
			// 特攻スキル
			if (count <= 0)
			{
				// Codes 12, 32 and 31 need a downed target only when target_is_tire is set;
				// otherwise only uses, points and the parameter check apply.
				result = "noNum";
			}
			else if (currentGbp < consumePoint)
			{
				result = "noAp";
			}
			else if (dataSkillMaster[data["skill_id"].ToInt()]["target_is_tire"].ToBoolean() == true && !isTargetTire) {
				result = "noTarget";
			}
			else if (isEffectParam) {	// パラ下げの要素が入っていたらnoTarget状態にする
				result = "noTarget";
			}
			else
			{
				result = null;
			}


		} else {
			// Remaining codes need a living front target, or a downed one when target_is_tire is
			// set.
			if (count <= 0)
			{
				result = "noNum";
			}
			else if (currentGbp < consumePoint)
			{
				result = "noAp";
			}
			else if ((dataSkillMaster[data["skill_id"].ToInt()]["target_is_tire"].ToBoolean() == false && !isTarget) ||
					 (dataSkillMaster[data["skill_id"].ToInt()]["target_is_tire"].ToBoolean() == true && !isTargetTire))
			{
				result = "noTarget";
			}
			else if (isEffectParam) {	// パラ下げの要素が入っていたらnoTarget状態にする
				result = "noTarget";
			}
			else
			{
				result = null;
			}

		}

		return result;
	}

	/// <summary>
	/// True only while the guild's performance has booted (zero seconds to boot), has time left,
	/// has boot type 3 and its skill attribute equals the given attribute.
	/// </summary>
	private bool checkPerformanceLossAP(string attribute)
	{
		bool flag = false;
		if(BattleData.MyGuildInfo.PerformanceRestBootSec == 0 &&
		   BattleData.MyGuildInfo.PerformanceRestEndSec > 0 &&
		   BattleData.MyGuildInfo.PerformanceBootType == 3 &&
		   BattleData.MyGuildInfo.PerformanceSkillAttribute.Equals(attribute)){
			flag = true;
		}
		return flag;
	}


}
