// What the unwritten scene and prefab files hold where a blank can't tell by the field's type
// alone (the engine stand-in's EngineHost.SceneParts, PrefabParts, SceneValues and SceneText): the
// part in a UIParts field, the parts of a list of LWF parts, the PopupParts at the root of a popup
// prefab, the part on a GameObject whose part the code casts to a subclass, and the values they set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class SceneParts
	{
		// Scroll areas (GameObject fields) whose ScrollParts the scene casts to its own kind, or that
		// aren't named like one.
		static readonly Dictionary<string, Type> Objects = new Dictionary<string, Type> {
			{ "RaidPrepareScene.deckScrollArea", typeof(RaidPrepareScrollParts) },
			{ "RaidGoHelpScene.scrollArea", typeof(VScrollParts) },
			{ "RaidCallHelpScene.scrollArea", typeof(VScrollParts) },
			{ "PvpPopupGrowUp.scrollArea", typeof(VScrollParts) },
			{ "PvpPopupSkill.scrollArea", typeof(VScrollParts) },
			{ "PopupGetReward.scrollArea", typeof(VScrollParts) },
			{ "HelpMain.scrollHelp", typeof(VScrollParts) },
			// The help list's topic rows (prefabs the list copies under a category): LWF parts.
			{ "HelpMain.subRowPrefab", typeof(LWFParts) },
			{ "HelpMain.subRowPrefab2", typeof(LWFParts) },
			{ "CombineSelectCardNomal.selectCardNomalScrollArea", typeof(VArrangeScrollParts_light) },
			// The sale tab's teacher list (CombineTabSell.setTeacherList).
			{ "CombineTabSell.sellTeacherScrollArea", typeof(VScrollParts) },
			{ "DeckTabClass._deckScrollArea", typeof(DeckSelectScrollParts) },
			{ "DeckTabClass._tacticsScrollArea", typeof(DeckSelectScrollParts) },
			{ "DeckTabGvg._deckScrollArea", typeof(DeckSelectScrollParts) },
			// The deck's card choice list (DeckCardBase.SetScrollItem).
			{ "DeckCardBase._scrollObject", typeof(VArrangeScrollParts_light) },
			// The lesson quest's lists: their row templates are LWF parts (ScrollParts.initRowGameObject).
			{ "QuestScroll.normalQuestList", typeof(LWFParts) },
			{ "QuestSubScroll.normalQuestList", typeof(LWFParts) },
			{ "QuestSelectScene.levelScrollArea", typeof(VScrollParts) },
			{ "QuestDeckSelect.deckScrollArea", typeof(QuestDeckScrollParts) },
			// The boss battle prototype's deck member and chibi character prefabs.
			{ "BossBattleScene.deckPrefab", typeof(BossBattleDeck) },
			{ "BossBattleScene.chibiCharaPrefab", typeof(ChibiCharaController) },
			// The home screen's feed ticker.
			{ "UserHomeFeed.feedScroll", typeof(UserHomeFeedScrollParts) },
			// The recovery popup's panels, which it shows by their names (PopupRecovery.ShowRecoveryAp).
			{ "PopupRecovery.apObject", typeof(PopupParts) },
			{ "PopupRecovery.bpObject", typeof(PopupParts) },
			{ "PopupRecovery.bothObject", typeof(PopupParts) },
			{ "PopupRecovery.resultObject", typeof(PopupParts) },
			{ "PopupRecovery.upcapacityObject", typeof(PopupParts) },
			{ "PopupRecovery.upcapacityResultObject", typeof(PopupParts) },
			// Its purchase agreement's text list.
			{ "PopupRecovery.agreementScroll", typeof(VScrollParts) },
			// The guild top's invite list (so spelled).
			{ "GuildTopTabInvite.inviteSrollObject", typeof(VScrollParts) },
			// The serial code's detail rows: the campaign's image and its text.
			{ "SerialCodePopupScrollParts.imagePrefab", typeof(LWFParts) },
			{ "SerialCodePopupScrollParts.textPrefab", typeof(TextParts) },
			// The referral's detail rows likewise.
			{ "ReferralPopupScrollParts.imagePrefab", typeof(LWFParts) },
			{ "ReferralPopupScrollParts.textPrefab", typeof(TextParts) },
			// The recommended apps' and the community's lists.
			{ "RecommendAppScene._scrollObject", typeof(VScrollParts) },
			{ "RecommendAppScene._scrollObjectCommunity", typeof(VScrollParts) },
			// The festival record's list.
			{ "GvgRecord.scrollArea", typeof(VScrollParts) },
			// The festival record detail's reward and member lists.
			{ "GvgResultDetail.rewardScrollArea", typeof(VScrollParts) },
			{ "GvgResultDetail.memberScrollArea", typeof(VScrollParts) },
			// The festival battle's member lists.
			{ "GvgMember.scrollArea", typeof(VScrollParts) },
			// The scenario quest event's ranking and reward tabs (cast to its tab kind) and their lists.
			{ "ScenarioQuestEventScene.rankingObj", typeof(ScenarioQuestEventTabRanking) },
			{ "ScenarioQuestEventScene.rewardObj", typeof(ScenarioQuestEventTabReward) },
			{ "ScenarioQuestEventTabRanking.scrollArea", typeof(VScrollParts) },
			{ "ScenarioQuestEventTabReward.scrollArea", typeof(VScrollParts) },
			// The scenario select's reward popup's list.
			{ "PopupScenarioSelectClearReward.clearRewardScrollArea", typeof(VScrollParts) },
			// The blog's story list's rows: the introduction, main and special stories' (BlogStoryScrollParts.setStoryItems).
			{ "BlogStoryScrollParts.introPrefab", typeof(LWFParts) },
			{ "BlogStoryScrollParts.mainPrefab", typeof(LWFParts) },
			{ "BlogStoryScrollParts.specialPrefab", typeof(LWFParts) },
			// The deck's festival skill lists and favourite choice list.
			{ "DeckPopup_SkillList._frontSkillScrollObject", typeof(VScrollParts) },
			{ "DeckPopup_SkillList._backSkillScrollObject", typeof(VScrollParts) },
			{ "DeckPopup_SkillList._supportSkillScrollObject", typeof(VScrollParts) },
			{ "DeckPopup_FavoriteChoice.m_favoriteScrollObject", typeof(VScrollParts) },
			// The student ranking's rows: the top three's and the others' (RankingStudentScrollParts).
			{ "RankingStudentScrollParts.top3Prefab", typeof(LWFParts) },
			{ "RankingStudentScrollParts.under4Prefab", typeof(LWFParts) },
			// The festival's comment, action history and reward lists.
			{ "GvgBattleCommentList._scrollArea", typeof(VScrollParts) },
			{ "GvgBattleActiveHistory._scrollArea", typeof(VScrollParts) },
			{ "GvgReward.scrollArea", typeof(VScrollParts) },
		};

		// Scroll lists whose rows the game casts to a part of their own kind (UserHomeFeed.SetFeed):
		// their row prefab carries that part.
		static readonly Dictionary<Type, Type> Rows = new Dictionary<Type, Type> {
			{ typeof(UserHomeFeedScrollParts), typeof(UserHomeFeedItemParts) },
		};

		// The popup prefabs that PopupManager shows by its copy's name (show(obj.name)), so their
		// root is the PopupParts it registers, with the popup's movie (PopupParts.lwfParts).
		static readonly string[] Popups = {
			"Prefabs/PopUp_notification", "Prefabs/PopUpTips", "Prefabs/PopupPlayerCard", "Prefabs/news",
			"Prefabs/Popup.PopUpMaintenance", "Prefabs/PopupGetReward", "Prefabs/PopupHelp",
			"Prefabs/Popup.helpDetail", "Prefabs/PopupFullCard", "Prefabs/PopUpGvgDeck", "Prefabs/Popup.subTutorial",
		};

		// A row prefab (of those lists, the title's text list, FirstLevel, or the festival's action history) carries its row's part.
		public static Type[] Prefab(string path)
		{
			Type row = Rows.Values.Append(typeof(TextParts)).Append(typeof(GvgBattleActiveHistoryDetail)).FirstOrDefault(t => path == "Prefabs/" + t.Name);
			// The news popup's movie is its script's, on a child (NewsScript hides its parent by name).
			if (path == "Prefabs/news") {
				return new[] { typeof(PopupParts) };
			}
			// The festival deck popup's script lies on its root with the movie (PopupManager.showGvgDeckPopup).
			if (path == "Prefabs/PopUpGvgDeck") {
				return new[] { typeof(LWFParts), typeof(PopupParts), typeof(PopupGvgDeck) };
			}
			// So does the screens' first-visit tutorial's (PopupManager.showSubTutorial).
			if (path == "Prefabs/Popup.subTutorial") {
				return new[] { typeof(LWFParts), typeof(PopupParts), typeof(SubTutorialPopup) };
			}
			return Popups.Contains(path) ? new[] { typeof(LWFParts), typeof(PopupParts) } : row != null ? new[] { row } : null;
		}

		// Components the game adds itself at run time and only checks for elsewhere: the tween
		// wrappers' data (made by TweenAnimationDetector) and the running tweens (made by iTween).
		public static readonly Type[] RunTimeOnly = { typeof(TweenObjcectData), typeof(iTween) };

		public static Type[] For(FieldInfo field)
		{
			// A scroll list's row prefab is an LWF part: the list reads each row as a UIParts
			// (ScrollParts.setScroll), and a row's own component grows when asked.
			if (field.Name == "itemPrefab" && (typeof(ScrollParts).IsAssignableFrom(field.DeclaringType) || field.DeclaringType == typeof(ScrollParts_light))) {
				return new[] { CardRowLevels.Contains(Application.loadedLevelName) ? typeof(CardParts) : typeof(LWFParts) };
			}
			// A text part makes its text mesh and renderer itself when it wakes (createTextMesh): the
			// scene file leaves them empty.
			if (field.DeclaringType == typeof(TextParts)) {
				return new Type[0];
			}
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.IsGenericType ? field.FieldType.GetGenericArguments()[0] : field.FieldType;
			// A UIParts field holds an LWFParts, the game's plain UI part: the global menu reads its
			// parts as LWFParts (GetComponent<LWFParts>()) and the others only through UIParts. The
			// scroll lists' `selected` is the row touched at run time, not set in a scene file.
			if (type == typeof(UIParts)) {
				return field.Name == "selected" ? null : new[] { typeof(LWFParts) };
			}
			// The tutorial's character list: the seven characters it sets up one by one
			// (StartTutorialScene.startTo).
			if (field.DeclaringType == typeof(StartTutorialScene) && field.Name == "CharactorPartsList") {
				return Enumerable.Repeat(typeof(LWFParts), TutorialCharactors.Count).ToArray();
			}
			// The festival battle's stage: a chibi character for each of a side's five front places.
			if (field.DeclaringType == typeof(GvgBattle) && field.Name.EndsWith("ChibiCharaList")) {
				return Enumerable.Repeat(typeof(GvgChibiCharaController), 5).ToArray();
			}
			// The scenario quest's chibi characters: the episode's own and one for each of the deck's
			// three favourite places (ScenarioQuestScene.ScenarioQuestSceneInit).
			if (field.DeclaringType == typeof(ScenarioQuestScene) && field.Name == "chibiCharaList") {
				return Enumerable.Repeat(typeof(ScenarioQuestChibiCharaController), 4).ToArray();
			}
			// The festival quest's: one for each of the deck's favourite places after the first (GvgQuestScene.GvgQuestSceneInitBase).
			if (field.DeclaringType == typeof(GvgQuestScene) && field.Name == "chibiCharaList") {
				return Enumerable.Repeat(typeof(ScenarioQuestChibiCharaController), 3).ToArray();
			}
			// A ScrollParts field holds a VScrollParts, the game's plain list (rows one under another).
			if (type == typeof(ScrollParts)) {
				return new[] { typeof(VScrollParts) };
			}
			// So does a light list's field, with the light kind (VArrangeScrollParts_light).
			if (type == typeof(ScrollParts_light)) {
				return new[] { typeof(VArrangeScrollParts_light) };
			}
			// A scroll list's object holds a vertical scroll part, or the kind the scene casts it to.
			if (type == typeof(GameObject)) {
				Type part;
				return field.Name.EndsWith("ScrollObj") ? new[] { typeof(VScrollParts) } : Objects.TryGetValue(field.DeclaringType.Name + "." + field.Name, out part) ? new[] { part } : null;
			}
			// The sort popup's buttons: one a column of its sort table (SortFilterPopup.ResetButtonSort).
			if (field.DeclaringType == typeof(SortFilterPopup) && field.Name == "m_SortParts") {
				return Enumerable.Repeat(typeof(LWFParts), 16).ToArray();
			}
			// A list of LWF parts holds one part for each button its owner handles (its e_...BT
			// methods): entry i shows frame i of its movie (UserHomeMenuConnect.initPage).
			if (type == typeof(LWFParts) && type != field.FieldType) {
				int buttons = field.DeclaringType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Count(m => m.Name.StartsWith("e_") && m.Name.EndsWith("BT"));
				return Enumerable.Repeat(typeof(LWFParts), buttons).ToArray();
			}
			return null;
		}

		// The test levels whose popups are shown from the start (PartValues).
		static readonly string[] ShownPopups = { "PopupTest", "ShopTest" };

		// The scroll tests' lists show cards: their rows are card parts (the sort button and a card
		// dropped on the other list read each row's CardParts).
		static readonly string[] CardRowLevels = { "ScrollTest", "ScrollTestWithTexture" };

		// The characters of the tutorial's list, in the order of its seven parts.
		static readonly List<int> TutorialCharactors = new List<int> { 1, 2, 3, 4, 5, 6, 7 };

		// Fields that refer to objects of their level (Levels.Held): a list of them, the one named, or
		// the part of the field's type on it.
		static readonly Dictionary<string, string[]> LevelObjects = new Dictionary<string, string[]> {
			{ "RankingScene.pages", new[] { "ranking/tabMenu/tabPlayerRanking", "ranking/tabMenu/tabGuildRanking", "ranking/tabMenu/tabStudentRanking" } },
			{ "RankingScene.rewardPages", new[] { "ranking/tabRewardMenu/tabPlayerReward", "ranking/tabRewardMenu/tabGuildReward" } },
			{ "RankingScene.popupReward", new[] { "ranking/popup" } },
			{ "GachaScene.pages", new[] { "gacha/tabEventGacha", "gacha/tabFilmGacha", "gacha/tabPointGachaBtn", "gacha/tabTicketGachaBtn" } },
			{ "GachaScene.eventTab", new[] { "gacha/tabEventGacha" } },
			{ "GachaTabTicket.scroll", new[] { "gacha/tabTicketGachaBtn/TicketGachaScrollArea" } },
			{ "DeckTabClass._renamePopupParts", new[] { "deck/Popup.DeckPopUpRenameClass/deckPopUpRenameClass" } },
			// The teacher tab's material list (found by name too), in the panel the scene hides with it, and its number popup.
			{ "CombineSelectTeacher.scrollParts", new[] { "combine/selectCardTeacher/selectTeacherScrollArea" } },
			{ "CombineScene.popupSelectTeacher", new[] { "combine/Popup.combinePopUpSelectTeacherNum" } },
			// The rare material caution's movie (its title and comment).
			{ "CombineScene.lwfPopupCaution", new[] { "combine/Popup.combinePopUpCaution" } },
			{ "GuildTopScene.pages", new[] { "guildTop/tabTop", "guildTop/tabInvite", "guildTop/tabBoard" } },
			{ "GuildInfoScene.pages", new[] { "guildInfo/tabInfo", "guildInfo/tabSituation", "guildInfo/tabMember" } },
			// The info page's movie, set in the scene file (the page finds it by name when it is not).
			{ "GuildInfoTabTop.lwfParts", new[] { "guildInfo/tabInfo/LWFParts.guildInfoTop" } },
			// The guild members' greeting popups' scripts and the first's movie (the typed comment).
			{ "GuildInfoTabMember.greet1Popup", new[] { "guildInfo/tabMember/Popup.friendPopupPopUpGreeting1" } },
			{ "GuildInfoTabMember.greet2Popup", new[] { "guildInfo/tabMember/Popup.friendPopupPopUpGreeting2" } },
			{ "GuildInfoTabMember.greet3Popup", new[] { "guildInfo/tabMember/Popup.friendPopupPopUpGreeting3" } },
			{ "GuildInfoTabMember.greetLwfParts", new[] { "guildInfo/tabMember/Popup.friendPopupPopUpGreeting1" } },
			// The result's panels that slide in after the theme character's: the level gauge's board, the special reward and the reward.
			{ "QuestResult.etc_objs", new[] { "questResult/Result1Board", "questResult/ResultSpecialReward", "questResult/Result_reward" } },
			// The present box's lists, which it fills by their names (PresentBoxScene.renderCurrentPage).
			{ "PresentBoxScene.presentScroll", new[] { "PresentBox/tabNoSort/ScrollArea" } },
			{ "PresentBoxScene.presentScrollSort", new[] { "PresentBox/tabSort/ScrollAreaCard" } },
			{ "PresentBoxScene.historyScroll", new[] { "PresentBox/tabHistory/ScrollAreaHistory" } },
			{ "OthersPageScene.scrollParts", new[] { "othersPage/otherList/otherListScroll" } },
			// The other player's page's and the greetings' popup scripts (each on its popup) and the first's movie (the typed comment).
			{ "OthersPageScene.lwfpopupGreet1", new[] { "othersPage/popupPartsGreet1" } },
			{ "OthersPageScene.greet1Popup", new[] { "othersPage/popupPartsGreet1" } },
			{ "OthersPageScene.greet2Popup", new[] { "othersPage/popupPartsGreet2" } },
			{ "OthersPageScene.greet3Popup", new[] { "othersPage/popupPartsGreet3" } },
			{ "OthersPageScene.applyPopup", new[] { "othersPage/popupApplyFriend" } },
			{ "BlessListScene.scrollParts", new[] { "blessList/ScrollArea" } },
			{ "BlessListScene.lwfpopupGreet1", new[] { "blessList/popupPartsGreet1" } },
			{ "BlessListScene.greet1Popup", new[] { "blessList/popupPartsGreet1" } },
			{ "BlessListScene.greet2Popup", new[] { "blessList/popupPartsGreet2" } },
			{ "BlessListScene.greet3Popup", new[] { "blessList/popupPartsGreet3" } },
			// The friend tabs' button area (the level's), their lists, and their popups' scripts (each on its popup).
			{ "FriendTabHimetomo.lwfBtnArea", new[] { "friend/lwfBtnArea" } },
			{ "FriendTabNoAccept.lwfBtnArea", new[] { "friend/lwfBtnArea" } },
			{ "FriendTabHimetomo.scrollParts", new[] { "friend/tabHimetomo/himetomoScrollArea" } },
			{ "FriendTabNoAccept.scrollParts", new[] { "friend/tabNoAccept/noAcceptScrollArea" } },
			{ "FriendTabHimetomo.lwfpopupGreet1", new[] { "friend/tabHimetomo/popupPartsGreet1" } },
			{ "FriendTabHimetomo.greet1Popup", new[] { "friend/tabHimetomo/popupPartsGreet1" } },
			{ "FriendTabHimetomo.greet2Popup", new[] { "friend/tabHimetomo/popupPartsGreet2" } },
			{ "FriendTabHimetomo.greet3Popup", new[] { "friend/tabHimetomo/popupPartsGreet3" } },
			{ "FriendTabNoAccept.acceptPopup", new[] { "friend/tabNoAccept/popupAccept" } },
			{ "FriendScene.refusePopup", new[] { "friend/refusePopupParts" } },
			{ "FriendTabSearch.applyPopup", new[] { "friend/tabSearch/applyPopupParts" } },
			// The serial code's detail popup: its movie and its list.
			{ "SerialCodeScene.lwfPopupBase", new[] { "serialCode/popupDetail" } },
			{ "SerialCodeScene.detailScroll", new[] { "serialCode/popupDetail/detailScroll" } },
			// The shop's purchase agreement popup's movie (its title cleared, ShopScene.exexutePayment).
			{ "ShopScene.popupAgreeLwf", new[] { "shop/Popup.StartStartPopUp_LFirst_shop" } },
			// The referral's success list (its empty text set on Init), and its detail popup: its movie and its list.
			{ "ReferralScene.m_scrollArea", new[] { "referral/Popup.successListPopup/ScrollArea" } },
			{ "ReferralScene.lwfPopupBase", new[] { "referral/Popup.detailPopup" } },
			{ "ReferralScene.detailScroll", new[] { "referral/Popup.detailPopup/detailScroll" } },
			// The blog's story list, in its popup.
			{ "BlogScene.storyScroll", new[] { "blog/Popup.BlogStoryScrollParts/storyScroll" } },
			// The scenario select's reward popup and the scenario event's reward detail: the scripts on the popups.
			{ "ScenarioSelectScene.areaClearRewardPopup", new[] { "scenarioSelect/Popup.PopUpAreaClearRewardBase" } },
			{ "ScenarioQuestEventTabReward.popupReward", new[] { "scenarioQuestEvent/rewardObj/popup" } },
			// The festival entry's movies and time list: its popups' (Levels.Held).
			{ "GvgEntry._entryParts", new[] { "gvgTop/entry/popUpGvgEntry" } },
			{ "GvgEntry._entryTimeParts", new[] { "gvgTop/entry/popUpGvgEntryTime" } },
			{ "GvgEntry._entryTimeScroll", new[] { "gvgTop/entry/popUpGvgEntryTime/_entryTimeScroll" } },
			// The festival record and its detail: the scripts on their popups.
			{ "GvgTopScene.record", new[] { "gvgTop/popUpRecord" } },
			{ "GvgTopScene.resultDetail", new[] { "gvgTop/popUpResultDetail" } },
			{ "GvgRecord.resultDetail", new[] { "gvgTop/popUpResultDetail" } },
			{ "GvgTopScene.reward", new[] { "gvgTop/popUpReward" } },
			{ "GvgTopScene.member", new[] { "gvgTop/popUpMember" } },
			// The festival battle's member change: the script on its popup.
			{ "GvgBattle.changeMember", new[] { "GvgBattle/Popup.GuildChangeMember" } },
			{ "GvgBattle.member", new[] { "GvgBattle/Popup.GuildMember" } },
			// The comment popup's movie: its base window, which holds the typed comment; the menu's.
			{ "GvgBattle._commentPopup", new[] { "GvgBattle/Popup.GvgBattlePopUpComment" } },
			{ "GvgBattleCommentList._baseWindows", new[] { "GvgBattle/Popup.GvgBattlePopUpComment" } },
			{ "GvgBattleMenu._baseWindows", new[] { "GvgBattle/Popup.GvgBattlePopUpMenu" } },
			// The speak popup's movie (GvgRecoveryAp shows the popup by name).
			{ "GvgRecoveryAp.recoveryApSpeakParts", new[] { "GvgBattle/recoveryAp/PopupRecoveryAPSpeak" } },
		};

		// An object of a level by its path, an inactive one (a popup not shown) too.
		static GameObject Find(string path)
		{
			string[] names = path.Split('/');
			return GameObject.Find(path) ?? names.Skip(1).Aggregate(GameObject.Find(names[0]), (at, name) => at == null ? null : at.transform.Cast<Transform>().Select(c => c.gameObject).FirstOrDefault(c => c.name == name));
		}

		// The values the scene files set on fields that hold no parts.
		public static object Values(FieldInfo field)
		{
			string[] names;
			if (LevelObjects.TryGetValue(field.DeclaringType.Name + "." + field.Name, out names)) {
				List<GameObject> objects = names.Select(Find).ToList();
				return field.FieldType == typeof(List<GameObject>) ? objects : field.FieldType == typeof(GameObject) ? objects[0] : (object)objects[0].GetComponent(field.FieldType);
			}
			if (field.DeclaringType == typeof(StartTutorialScene) && field.Name == "charactorIDList") {
				return new List<int>(TutorialCharactors);
			}
			// The tutorial lesson's quest data and boss battle: the text assets its scene file holds
			// (src/Resources, named after the field).
			if (field.DeclaringType == typeof(TutorialQuestLesson) && field.FieldType == typeof(TextAsset[])) {
				return new[] { (TextAsset)Resources.Load(field.Name) };
			}
			// The lesson's chibi characters and places: those its level holds (Levels.Held).
			if (field.DeclaringType == typeof(QuestLesson) && (field.Name == "myClass_chibicharaController" || field.Name == "targetPositionLWFPars")) {
				Type part = field.FieldType.GetElementType();
				Component[] held = Enumerable.Range(0, 15).Select(i => GameObject.Find(field.Name + i)).TakeWhile(o => o != null).Select(o => o.GetComponent(part)).ToArray();
				Array parts = Array.CreateInstance(part, held.Length);
				Array.Copy(held, parts, held.Length);
				return held.Length > 0 ? parts : null;
			}
			if (field.DeclaringType == typeof(SkillTreeScene) && field.Name == "pages") {
				return Levels.SkillTreePages.Select(GameObject.Find).ToList();
			}
			// The festival's action history rows' frame texture (VHeightScrollItem), which their prefab holds.
			if (field.DeclaringType == typeof(VHeightScrollItem) && field.Name == "_baseTex") {
				return new Texture2D(64, 64);
			}
			// The Live2D test is on, with its model's settings.
			if (field.DeclaringType == typeof(Live2DTest) && (field.Name == "isActive" || field.Name == "modelJsons")) {
				return field.Name == "isActive" ? true : (object)new[] { (TextAsset)Resources.Load("live2d/test.model.json") };
			}
			// A touch plane (a tap anywhere goes on, say) covers the screen, as a blank LWF's stage does;
			// so does the draggable test part.
			if (field.DeclaringType == typeof(PlaneParts) || field.DeclaringType == typeof(TestParts)) {
				return field.Name == "width" ? (float)Screen.width : field.Name == "height" ? (object)(float)Screen.height : null;
			}
			// A light scroll list's pool of rows: nine parts in a line (a card roll keeps four each
			// side of the one shown).
			if (field.DeclaringType == typeof(ScrollParts_light) && field.Name.StartsWith("partsNum")) {
				return field.Name == "partsNumW" ? 9 : 1;
			}
			// The combine screen's pages, one for each tab, each with its tab's part (Levels.Held).
			if (field.DeclaringType == typeof(CombineScene) && field.Name == "pages") {
				return new[] { "tabCombineBtn", "tabKakuseiBtn", "tabTeacherBtn", "tabSellBtn" }.Select(GameObject.Find).ToList();
			}
			// So does a scroll list's area.
			if (field.DeclaringType == typeof(ScrollParts) || field.DeclaringType == typeof(ScrollParts_light)) {
				return field.Name == "width" ? Seisyunhime.worldWidth : field.Name == "height" ? (object)Seisyunhime.worldHeight : null;
			}
			return null;
		}

		// A scene file keeps its popups inactive until they are shown (SceneBase registers them; a
		// prefab's popups wake and register themselves), but the test levels' (PopupTest finds the
		// active one; ShopTest acts on a tap in its confirm popup), and lists a tab set's pages: the
		// objects the level names below it (Levels.Named).
		public static void PartValues(Component part)
		{
			if (part is PopupParts && Levels.InBuild().Any(level => level.Key == part.transform.root.name) && !ShownPopups.Contains(part.transform.root.name)) {
				part.gameObject.SetActive(false);
			}
			// The boss battle prototype's start, end and boss movies take no touches: its decks do.
			if (part is LWFParts && part.transform.root.name == "BossBattle") {
				((UIParts)part).isNotAutoSetListener = true;
			}
			// The shop's and the recovery popup's purchase agreement lists show text: their rows are text parts
			// (ShopScene.exexutePayment, PopupRecovery.executePayment).
			if (part is VScrollParts && (part.gameObject.name == "ScrollAreaFirst_shop" || part.gameObject.name == "agreementScroll")) {
				((VScrollParts)part).itemPrefab = (GameObject)Resources.Load("Prefabs/TextParts");
			}
			// The recovery popup's agreement list lies in its agreement popup (shown and hidden with it).
			if (part is PopupRecovery) {
				((PopupRecovery)part).agreementScroll.transform.parent = ((PopupRecovery)part).agreementPopup.transform;
			}
			// So does the festival AP recovery's message drop-down, in its speak popup.
			if (part is GvgRecoveryAp) {
				((GvgRecoveryAp)part).messageDropDown.transform.parent = ((GvgRecoveryAp)part).recoveryApSpeakParts.transform;
			}
			// The sort popup (a prefab without PopupParts) lies in front of the global menu, at the popups' depth.
			if (part is SortFilterPopup) {
				part.transform.position = new Vector3(0f, 0f, Seisyunhime.popupDefaultZ);
			}
			// A Live2D model tells its level's scene of the motions it plays (UserHomeScene.live2DMotionCallback).
			if (part is Live2DModel) {
				((Live2DModel)part).callbackObject = part.transform.root.gameObject;
			}
			// The home's random motion lies on its model and plays it (Live2DRandomMotion.Awake).
			if (part is UserHomeScene) {
				((UserHomeScene)part).randomMotion.l2dModel = ((UserHomeScene)part).model;
			}
			// The blog's drum roll rows carry their movie themselves (BlogScene.setFocus reads a row's
			// LWFObjectEx): the row part's field is left empty, so the part adds it on its own object
			// (LWFParts.awakeInit).
			if (part is DramRollScrollParts) {
				((ScrollParts)part).itemPrefab.GetComponent<LWFParts>().lwfObject = null;
			}
			// The blog's popups hold the lists that BlogScene.Init finds by name (GameObject.Find, active
			// objects only): they are open while the level wakes, and hidden on its first frame.
			if (part is BlogScene) {
				GameObject[] popups = part.GetComponentsInChildren<PopupParts>(true).Select(p => p.gameObject).ToArray();
				foreach (GameObject popup in popups) {
					popup.SetActive(true);
				}
				((MonoBehaviour)part).StartCoroutine(Hide(popups));
			}
			// The help detail popup's text list, which it finds by name (HelpPopup.setItem): one text row.
			if (part is HelpPopup) {
				ScrollParts detail = part.GetComponentInChildren<VScrollParts>();
				detail.gameObject.name = "ScrollAreaDetail";
				detail.itemPrefab = (GameObject)Resources.Load("Prefabs/TextParts");
			}
			// The reward popup's lines are one text row (PopupGetReward.setItem).
			if (part is PopupGetReward) {
				((PopupGetReward)part).scrollArea.GetComponent<ScrollParts>().itemPrefab = (GameObject)Resources.Load("Prefabs/TextParts");
			}
			// The festival's action history rows are its own rows (GvgBattleActiveHistory.SetHistoryItem).
			if (part is GvgBattleActiveHistory) {
				((GvgBattleActiveHistory)part)._scrollArea.GetComponent<ScrollParts>().itemPrefab = (GameObject)Resources.Load("Prefabs/GvgBattleActiveHistoryDetail");
			}
			// The guild invite result popup lists the invited players' names in one text row.
			if (part is VScrollParts && part.transform.parent != null && part.transform.parent.name == "Popup.PopUpGuildTopInvite") {
				((ScrollParts)part).itemPrefab = (GameObject)Resources.Load("Prefabs/TextParts");
			}
			// The ranking pages' lists (below their pages), which the pages fill by name (RankingTabPlayer.setRankingScroll).
			if (part is RankingTabPlayer) {
				((RankingTabPlayer)part).scrollParts.gameObject.name = "playerRankingScrollArea";
			}
			if (part is RankingTabGuild) {
				((RankingTabGuild)part).scrollParts.gameObject.name = "guildRankingScrollArea";
			}
			// The festival entry's time rows are named after their prefab (GvgEntry.e_entryTimeBT reads a row's index from its name).
			if (part is VScrollParts && part.name == "_entryTimeScroll") {
				((ScrollParts)part).itemPrefab.name = "PopUpGvgEntryTimeList";
			}
			Type row;
			if (Rows.TryGetValue(part.GetType(), out row)) {
				((ScrollParts)part).itemPrefab = (GameObject)Resources.Load("Prefabs/" + row.Name);
			}
			// A light list of rows one under another keeps its nine parts in a column.
			if (part is VArrangeScrollParts_light) {
				((ScrollParts_light)part).partsNumW = 1;
				((ScrollParts_light)part).partsNumH = 9;
			}
			// The deck's rename popup's movie (its PopupParts.lwfParts, a blank named for that field) is named for its LWF:
			// the deck's OK handlers tell its taps by that name (DeckTabClass.e_okBT).
			if (part is LWFParts && part.name == "lwfParts" && part.transform.parent.name == "Popup.DeckPopUpRenameClass") {
				part.gameObject.name = "deckPopUpRenameClass";
			}
			// The gacha result levels' card detail shows a drawn card (GachaResultDetailTab).
			if (part is CardDetail && (part.transform.root.name == "gachaResult" || part.transform.root.name == "tutorialGachaResult")) {
				((CardDetail)part).panelType = CardDetail.PANEL_TYPE.TYPE_GACHA_RESULT;
			}
			// The lesson's places: a place's circle movie runs 18 frames, to the frame the tutorial's
			// first cheer waits for (TutorialQuestLesson.waitAndPuase).
			if (part is QuestLesson) {
				foreach (LWFParts place in ((QuestLesson)part).targetPositionLWFPars) {
					place.lwfSearchMovieInstance("circleMC").GotoAndStop(18);
				}
			}
			if (part is TabParts) {
				string[] named = Levels.Objects(part.transform.root.name);
				((TabParts)part).pages.AddRange(part.transform.Cast<Transform>().Where(page => named.Contains(PathOf(page))).Select(page => page.gameObject));
			}
		}

		static System.Collections.IEnumerator Hide(GameObject[] popups)
		{
			yield return null;
			foreach (GameObject popup in popups) {
				popup.SetActive(false);
			}
		}

		// An object's path below its level's root.
		static string PathOf(Transform t)
		{
			return t.parent.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		// An LWF part a level holds on a named object (Levels.Held, by its path) loads the movie of
		// that name.
		public static string Text(FieldInfo field, UnityEngine.GameObject go)
		{
			if (field.DeclaringType != typeof(LWFParts) || field.Name != "file" || go.transform.parent == null) {
				return null;
			}
			string path = go.name;
			Transform level = go.transform.parent;
			for (; level.parent != null; level = level.parent) {
				path = level.name + "/" + path;
			}
			return Levels.OtherNames(level.name).Contains(path) ? go.name : null;
		}
	}
}
