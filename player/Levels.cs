// The levels of the game: each level name the game changes scene to, and the class of the level's
// root object (the one the game expects there with GetComponent<SceneBase>()). Scene files are not
// written: loading a level makes its root object with this component (see the engine stand-in).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Player
{
	public static class Levels
	{
		// The first level's name is not in the game's code; the start calls it "start" and builds
		// it itself (FirstLevel).
		public const string First = "start";

		static readonly string[,] Table = {
			{ "userHome", "UserHomeScene" },
			{ "tutorial", "StartTutorialScene" },
			{ "tutorialGachaResult", "TutorialGachaResultScene" },
			{ "tutorialQuestLesson", "TutorialQuestLesson" },
			{ "tutorialQuestRestTime", "TutorialQuestRestTime" },
			{ "tutorialEndScene", "TutorialEndScene" },
			{ "storyPlayer", "StoryPlayerScene" },
			{ "album", "AlbumScene" },
			{ "album_detail", "AlbumDetailScene" },
			{ "album_bonus", "AlbumBonusScene" },
			{ "blessList", "BlessListScene" },
			{ "blog", "BlogScene" },
			{ "cardList", "CardListScene" },
			{ "combine", "CombineScene" },
			{ "deck", "DeckScene" },
			{ "friend", "FriendScene" },
			{ "story", "StoryScene" },
			{ "gacha", "GachaScene" },
			{ "gachaResult", "GachaResultScene" },
			{ "help", "HelpScene" },
			{ "serialCode", "SerialCodeScene" },
			{ "newsInfo", "NewsInfoScene" },
			{ "option", "OptionScene" },
			{ "othersPage", "OthersPageScene" },
			{ "playerStatus", "PlayerStatusScene" },
			{ "PresentBox", "PresentBoxScene" },
			{ "referral", "ReferralScene" },
			{ "shop", "ShopScene" },
			{ "subject", "SubjectScene" },
			{ "treasure", "TreasureScene" },
			{ "loginBonusList", "LoginBonusListScene" },
			{ "ranking", "RankingScene" },
			{ "rankingAnnounce", "RankingAnnounceScene" },
			{ "skillTree", "SkillTreeScene" },
			{ "freeGuild", "FreeGuildScene" },
			{ "guildInfo", "GuildInfoScene" },
			{ "guildManage", "GuildManageScene" },
			{ "guildStructure", "GuildStructureScene" },
			{ "guildTop", "GuildTopScene" },
			{ "otherGuild", "OtherGuildScene" },
			{ "gvgTop", "GvgTopScene" },
			{ "GvgBattle", "GvgBattle" },
			{ "gvgQuest", "GvgQuestScene" },
			{ "pvpTop", "PvpTopScene" },
			{ "pvpPrepare", "PvpPrepareScene" },
			{ "pvpBattle", "PvpBattleScene" },
			{ "pvpResult", "PvpResultScene" },
			{ "questSelect", "QuestSelectScene" },
			{ "questLesson", "QuestLesson" },
			{ "questRestTime", "QuestRestTimeScene" },
			{ "questResult", "QuestResult" },
			{ "questBattlePrepare", "QuestBattlePrepare" },
			{ "raidBattle", "RaidBattleScene" },
			{ "raidPrepare", "RaidPrepareScene" },
			{ "raidGoHelp", "RaidGoHelpScene" },
			{ "raidCallHelp", "RaidCallHelpScene" },
			{ "raidRecordList", "RaidRecordListScene" },
			{ "raidRecordDetail", "RaidRecordDetailScene" },
			{ "recommendApp", "RecommendAppScene" },
			{ "scenarioSelect", "ScenarioSelectScene" },
			{ "scenarioQuest", "ScenarioQuestScene" },
			{ "scenarioQuestEvent", "ScenarioQuestEventScene" },
			// The levels no code changes scene to (the start opens one by name).
			{ "PopupTest", "PopupTest" },
			{ "ScrollTest", "ScrollTest" },
			{ "ScrollTestWithTexture", "ScrollTestWithTexture" },
			{ "Live2DTest", "Live2DTest" },
			{ "RaderChartTest", "RaderChartTest" },
			{ "ShopTest", "ShopTest" },
			{ "PresentBoxTest", "PresentBoxTest" },
			// The draggable part's level: a plain scene root holding it (Held).
			{ "TestParts", "SceneBase" },
			{ "BossBattle", "BossBattleScene" },
		};

		// Components a level's scene file holds that no field names (they act on their own, or the
		// code finds them: "object:Component" names the object that carries one).
		static readonly Dictionary<string, string[]> Held = new Dictionary<string, string[]> {
			// The home level's news popup (the side menu's news button shows it by name).
			{ "userHome", new[] { "UserHomeStatusBar", "Popup.newsInfoNewInfoBase:LWFParts", "Popup.newsInfoNewInfoBase:PopupParts",
				"Popup.newsInfoNewInfoBase:NewsInfoScript",
				// The feed popup (the feed's button shows it by name) with its three lists, under the feed
				// that takes their rows' buttons.
				"feed/Popup.LWFParts.userHomeFeedPopUp:LWFParts", "feed/Popup.LWFParts.userHomeFeedPopUp:PopupParts",
				"feed/Popup.LWFParts.userHomeFeedPopUp/feedCommunityScroll:VScrollParts", "feed/Popup.LWFParts.userHomeFeedPopUp/feedEveryoneActionScroll:VScrollParts",
				"feed/Popup.LWFParts.userHomeFeedPopUp/feedInfoScroll:VScrollParts",
				// The news popup's guild invitations (a news row shows them by name, its list found by name).
				"Popup.popupNewsInfoBase_Home:LWFParts", "Popup.popupNewsInfoBase_Home:PopupParts", "Popup.popupNewsInfoBase_Home/guildInviteScroll:VScrollParts" } },
			// My status and its popups (shown by name): the next goal, the comment and its confirm; its tabs
			// (PlayerStatusTab) with their pages, each holding the movie the tabs find by name.
			{ "playerStatus", new[] { "LWFParts", "Popup.popupNextGoal:LWFParts", "Popup.popupNextGoal:PopupParts", "Popup.popupEditComment:LWFParts",
				"Popup.popupEditComment:PopupParts", "Popup.popupCommentConfirm:LWFParts", "Popup.popupCommentConfirm:PopupParts",
				"PlayerStatusTab/tabParts/tab_playerStatus/LWFParts.playerStatusPlayerStatusMain:LWFParts",
				"PlayerStatusTab/tabParts/tab_records/LWFParts.playerStatusPlayerStatusMainRecords:LWFParts",
				"PlayerStatusTab/tabParts/tab_comment/LWFParts.playerStatusPlayerStatusMainEditComment:LWFParts", "PlayerStatusTab" } },
			// The homework screen's movie (its guide) beside its list and the task detail popup.
			{ "subject", new[] { "LWFParts", "ScrollArea:VScrollParts", "Popup.PopUpTaskDetail:PopupParts" } },
			// The story player's backlog list (found by name).
			{ "storyPlayer", new[] { "ScrollArea:VScrollParts" } },
			// The raid's prepare screen and its deck choice popup (shown by name).
			{ "raidPrepare", new[] { "CharactorParts", "Popup.deckSelect:LWFParts", "Popup.deckSelect:PopupParts" } },
			// The deck's rename popup (shown by name; its movie, below it, is DeckTabClass._renamePopupParts).
			{ "deck", new[] { "Popup.DeckPopUpRenameClass:PopupParts",
				// The recommend popup (the tab's push button shows it by name), and the chain, class bonus,
				// tactics and festival skill popups and the favourite's detail and choice, each with its script.
				"Popup.DeckPopUpAutoSet:LWFParts", "Popup.DeckPopUpAutoSet:PopupParts",
				"Popup.DeckCheckChain:LWFParts", "Popup.DeckCheckChain:PopupParts", "Popup.DeckCheckChain:DeckPopup_ChainList", "Popup.DeckCheckChain/chainScrollArea:VScrollParts",
				"Popup.DeckPopUpClassBounus:LWFParts", "Popup.DeckPopUpClassBounus:PopupParts", "Popup.DeckPopUpClassBounus:DeckPopup_ClassBonus",
				"Popup.DeckPopUpSetTactics:LWFParts", "Popup.DeckPopUpSetTactics:PopupParts", "Popup.DeckPopUpSetTactics:DeckPopup_TacticsBase",
				"Popup.DeckPopUpCheckSkill:LWFParts", "Popup.DeckPopUpCheckSkill:PopupParts", "Popup.DeckPopUpCheckSkill:DeckPopup_SkillList",
				"Popup.DeckcharaDetailMC:LWFParts", "Popup.DeckcharaDetailMC:PopupParts", "Popup.DeckcharaDetailMC:DeckPopup_FavoriteBase",
				"Popup.DeckFavoriteChoice:LWFParts", "Popup.DeckFavoriteChoice:PopupParts", "Popup.DeckFavoriteChoice:DeckPopup_FavoriteChoice" } },
			// The friend and greeting levels' lists, and their greeting popups (each with its LWF and the
			// script that sets its texts on it). The friend level's button area (the sort label, the typed
			// code) lies beside its tabs, shown for each.
			{ "friend", new[] { "lwfBtnArea:LWFParts", "tabHimetomo/himetomoScrollArea:VScrollParts",
				"tabHimetomo/popupPartsGreet1:LWFParts", "tabHimetomo/popupPartsGreet1:FriendPopupGreet1", "tabHimetomo/popupPartsGreet1:PopupParts",
				"tabHimetomo/popupPartsGreet2:LWFParts", "tabHimetomo/popupPartsGreet2:FriendPopupGreet2", "tabHimetomo/popupPartsGreet2:PopupParts",
				"tabHimetomo/popupPartsGreet3:LWFParts", "tabHimetomo/popupPartsGreet3:FriendPopupGreet3", "tabHimetomo/popupPartsGreet3:PopupParts",
				// The requests' and the search's lists, their accept (shown by name), refuse and request popups.
				"tabNoAccept/noAcceptScrollArea:VScrollParts", "tabNoAccept/popupAccept:LWFParts", "tabNoAccept/popupAccept:FriendPopupAccept", "tabNoAccept/popupAccept:PopupParts",
				"refusePopupParts:LWFParts", "refusePopupParts:FriendPopupRefuse", "refusePopupParts:PopupParts",
				"tabSearch/searchScrollArea:VScrollParts", "tabSearch/applyPopupParts:LWFParts", "tabSearch/applyPopupParts:FriendPopupApplyFriend", "tabSearch/applyPopupParts:PopupParts" } },
			{ "blessList", new[] { "ScrollArea:VScrollParts",
				"popupPartsGreet1:LWFParts", "popupPartsGreet1:FriendPopupGreet1", "popupPartsGreet1:PopupParts", "popupPartsGreet2:LWFParts", "popupPartsGreet2:FriendPopupGreet2",
				"popupPartsGreet2:PopupParts", "popupPartsGreet3:LWFParts", "popupPartsGreet3:FriendPopupGreet3", "popupPartsGreet3:PopupParts" } },
			// The other player's page: its greeting popups and the friend request popup (shown by name), each with its script.
			{ "othersPage", new[] { "popupPartsGreet1:LWFParts", "popupPartsGreet1:FriendPopupGreet1", "popupPartsGreet1:PopupParts", "popupPartsGreet2:LWFParts",
				"popupPartsGreet2:FriendPopupGreet2", "popupPartsGreet2:PopupParts", "popupPartsGreet3:LWFParts", "popupPartsGreet3:FriendPopupGreet3", "popupPartsGreet3:PopupParts",
				"popupApplyFriend:LWFParts", "popupApplyFriend:FriendPopupApplyFriend", "popupApplyFriend:PopupParts",
				// Its greeting log under the log view that the page switches (the profile's movie lies under
				// the profile view: Named), and the guild invite popup (shown by name).
				"otherList/otherListScroll:VScrollParts", "popupInviteGuild:LWFParts", "popupInviteGuild:PopupParts" } },
			// The skill tree's lesson page list and its acquire and result popups, and its lock, available
			// and condition popups (all shown by name, SkillTreeScene.bootPopup).
			{ "skillTree", new[] { "tabPlayerSkill/lessonScrollArea:VScrollParts", "popupGetSkill:LWFParts", "popupGetSkill:PopupParts", "popupGetSkillResult:LWFParts", "popupGetSkillResult:PopupParts",
				"tabMissionSkill/missionScrollArea:VScrollParts", "tabGvgSkill/gvgScrollArea:VScrollParts", "popupLock:LWFParts", "popupLock:PopupParts",
				"popupAvailable:LWFParts", "popupAvailable:PopupParts", "popupCondition:LWFParts", "popupCondition:PopupParts" } },
			// The lesson quest's header and title, and its side menu: the quest kind tabs and the
			// raid quest button slide in with the quest list (QuestSideMenuController reads them by
			// name).
			{ "questSelect", new[] { "header/Header:LWFParts", "QuestTitle:LWFParts", "sideMenuController/questMenu/SideMenuNormalQuest:LWFParts", "sideMenuController/questMenu/SideMenuSpecialQuest:LWFParts", "sideMenuController/questMenu/SideMenuTimeQuest:LWFParts" } },
			// The lesson's title, board, cut-ins and friendship boost, and the rest time's effects
			// (QuestLesson and QuestRestTimeScene read them by name).
			{ "questLesson", new[] { "TitleMC:LWFParts", "LessonBoard:LWFParts", "CutIn:LWFParts", "KizunaBoostBG:LWFParts", "KizunaBoostLine:LWFParts" }
				.Concat(Enumerable.Range(0, 9).Select(i => "myClass_chibicharaController" + i + ":QuestChibiCharaController"))
				.Concat(Enumerable.Range(0, 15).Select(i => "targetPositionLWFPars" + i + ":LWFParts")).ToArray() },
			{ "questRestTime", new[] { "DropItem:LWFParts", "ApRecovery:LWFParts", "BpRecovery:LWFParts", "PopularUp:LWFParts", "LoveUp:LWFParts", "BadEffect:LWFParts", "ExcellentEffect:LWFParts", "PerfectEffect:LWFParts", "RestTitleMC:LWFParts", "ThemeChara:LWFParts", "Fukidashi1:LWFParts", "Fukidashi2:LWFParts", "Choice1:LWFParts", "Choice2:LWFParts", "Choice3:LWFParts", "Choice4:LWFParts" } },
			// The tutorial's lesson holds the lesson's movies with its map title and area boss; its rest
			// time those of the rest time. The lesson's stage: a chibi character for each of the deck's
			// nine places (each with its own touch plane) and the fifteen places they walk to
			// (TutorialQuestLesson.PlayQuest_Tutorial).
			{ "tutorialQuestLesson", new[] { "TitleMC:LWFParts", "LessonBoard:LWFParts", "CutIn:LWFParts", "KizunaBoostBG:LWFParts", "KizunaBoostLine:LWFParts", "LessonMapTitle:LWFParts", "EncountAreaBoss:LWFParts" }
				.Concat(Enumerable.Range(0, 9).Select(i => "myClass_chibicharaController" + i + ":QuestChibiCharaController"))
				.Concat(Enumerable.Range(0, 15).Select(i => "targetPositionLWFPars" + i + ":LWFParts")).ToArray() },
			{ "tutorialQuestRestTime", new[] { "DropItem:LWFParts", "ApRecovery:LWFParts", "BpRecovery:LWFParts", "PopularUp:LWFParts", "LoveUp:LWFParts", "BadEffect:LWFParts", "ExcellentEffect:LWFParts", "PerfectEffect:LWFParts", "RestTitleMC:LWFParts", "ThemeChara:LWFParts", "Fukidashi1:LWFParts", "Fukidashi2:LWFParts", "Choice1:LWFParts", "Choice2:LWFParts", "Choice3:LWFParts", "Choice4:LWFParts" } },
			{ "questResult", new[] { "LevelUp:LWFParts", "Result1Board:LWFParts", "ResultThemeCharaBack:LWFParts", "ResultThemeCharaTxt:LWFParts", "Result_reward:LWFParts", "TotalResultBoard:LWFParts" } },
			{ "raidBattle", new[] { "raidBattle:LWFParts" } },
			// The raid records' lists (found by name) and their header movies.
			{ "raidRecordList", new[] { "LWFParts", "raidRecordListScrollArea:VScrollParts" } },
			{ "raidRecordDetail", new[] { "LWFParts", "raidRecordDetailScrollArea:VScrollParts" } },
			{ "scenarioQuest", new[] { "EncountRaidBoss:LWFParts", "EncountRareRaidBoss:LWFParts" } },
			// The scenario select's area and raid reward popup (shown by name) with its movie and list's script.
			{ "scenarioSelect", new[] { "Popup.PopUpAreaClearRewardBase:LWFParts", "Popup.PopUpAreaClearRewardBase:PopupParts", "Popup.PopUpAreaClearRewardBase:PopupScenarioSelectClearReward" } },
			// The scenario event's reward page with its detail popup (shown by name), the popup's movie and script.
			{ "scenarioQuestEvent", new[] { "rewardObj/popup:LWFParts", "rewardObj/popup:RankingPopupRankingReward", "rewardObj/popup:PopupParts", "rewardObj:ScenarioQuestEventTabReward" } },
			{ "album", new[] { "albumBase:LWFParts", "EmptyText:TextParts", "ScrollArea:AlbumScrollParts" } },
			// The album detail's movie (its marks, texts and rank buttons) and the panels it finds by path.
			{ "album_detail", new[] { "albumDetail:LWFParts", "Normal/Status:LWFParts", "Normal/Serif:LWFParts", "Normal/Profile:LWFParts", "LargeCard:CardParts" } },
			// The album bonus's movie (its tabs) and its two lists, found by name.
			{ "album_bonus", new[] { "albumBonus:LWFParts", "AcquisitionBonus:VScrollParts", "GrowthBonus:VScrollParts" } },
			{ "blog", new[] { "ScrollArea:DramRollScrollParts", "LWFParts.blogStudentListBase:LWFParts", "LWFParts.blogStudentListProfile:LWFParts",
				"LWFParts.blogStudentListAttribute:LWFParts", "LWFParts.blogStudentListNextMark:LWFParts",
				"charactor:CharactorParts", "BlogTab",
				// The subject popup (its scores' part found by name) and the tag popup with its list.
				"Popup.blogPopUpSubjectStatus:PopupParts", "Popup.blogPopUpSubjectStatus/PopUpStudentStatusPopUpSubjectStatus:LWFParts", "Popup.blogPopUpSubjectStatus/PopUpStudentStatusPopUpSubjectStatus:BlogPopupSubject",
				"Popup.LWFParts.blogPopUpTagList/LWFParts.blogPopUpBase_large:LWFParts", "Popup.LWFParts.blogPopUpTagList:PopupParts", "Popup.LWFParts.blogPopUpTagList/TagList:VScrollParts",
				// The story, voice, archive and relation popups (shown by name): each its title's movie and its list.
				"Popup.BlogStoryScrollParts/LWFParts.blogPopUpBase_large:LWFParts", "Popup.BlogStoryScrollParts:PopupParts", "Popup.BlogStoryScrollParts/storyScroll:BlogStoryScrollParts",
				"Popup.LWFParts.blogPopUpVoiceList/LWFParts.blogPopUpBase_large:LWFParts", "Popup.LWFParts.blogPopUpVoiceList:PopupParts", "Popup.LWFParts.blogPopUpVoiceList/VoiceList:VScrollParts",
				"Popup.LWFParts.blogPopUpAlbumList/LWFParts.blogPopUpBase_large:LWFParts", "Popup.LWFParts.blogPopUpAlbumList:PopupParts", "Popup.LWFParts.blogPopUpAlbumList/ArchiveList:VScrollParts",
				"Popup.LWFParts.blogPopUpRelationList/LWFParts.blogPopUpBase_large:LWFParts", "Popup.LWFParts.blogPopUpRelationList:PopupParts", "Popup.LWFParts.blogPopUpRelationList/RelationList:VScrollParts",
				// The bond list (BlogScene.setKizunaList finds it by name).
				"kizunaList/kizunaScrollArea:VScrollParts" } },
			{ "pvpTop", new[] { "pvpRivalScrollArea:VScrollParts", "PvpPtInfo:LWFParts", "PvpPtInfo_keepWinNum:LWFParts",
				// The fight record popup and its list (PvpPopupFightRecord finds the list below it when it wakes).
				"Popup.pvpPopUpFightRecord/fightRecordScrollArea:VScrollParts", "Popup.pvpPopUpFightRecord:LWFParts", "Popup.pvpPopUpFightRecord:PvpPopupFightRecord",
				"Popup.pvpPopUpFightRecord:PopupParts" } },
			// The weekly ranking's ranking and reward pages, under the menus that its two modes show
			// (RankingScene.selectScene), each page's list (found by name) under the page its tab hides
			// (a page's script first: the scene takes a page's first behaviour for its tab), and the
			// reward popup (shown by name) with its script.
			{ "ranking", new[] { "tabMenu/tabPlayerRanking:RankingTabPlayer", "tabMenu/tabGuildRanking:RankingTabGuild", "tabMenu/tabStudentRanking:RankingTabStudent",
				"tabRewardMenu/tabPlayerReward:RankingRewardTabPlayer", "tabRewardMenu/tabPlayerReward/playerRewardScrollArea:VScrollParts",
				"tabRewardMenu/tabGuildReward:RankingRewardTabGuild", "tabRewardMenu/tabGuildReward/guildRewardScrollArea:VScrollParts",
				"popup:LWFParts", "popup:PopupParts", "popup:RankingPopupRankingReward" } },
			{ "pvpResult", new[] { "PvpResult:LWFParts", "favorite_center:CharactorParts", "favorite_left:CharactorParts", "favorite_right:CharactorParts",
				"Popup.pvpPopUpBase_GrowUp:LWFParts", "Popup.pvpPopUpBase_GrowUp:PopupParts", "Popup.pvpPopUpBase_GrowUp:PvpPopupGrowUp",
				// The two sides' skill popup and the fight record popup with its list (shown by name; PvpPopupFightRecord finds the list below it when it wakes).
				"Popup.pvpPopUpPvpSkill:LWFParts", "Popup.pvpPopUpPvpSkill:PopupParts", "Popup.pvpPopUpPvpSkill:PvpPopupSkill",
				"Popup.pvpResultPopUpFightRecord/fightRecordScrollArea:VScrollParts", "Popup.pvpResultPopUpFightRecord:LWFParts", "Popup.pvpResultPopUpFightRecord:PvpPopupFightRecord",
				"Popup.pvpResultPopUpFightRecord:PopupParts" } },
			{ "pvpPrepare", new[] { "PvpMain:LWFParts", "emeny_favorite_center:CharactorParts", "emeny_favorite_left:CharactorParts", "emeny_favorite_right:CharactorParts",
				"Popup.pvpPopUpChangeClass:LWFParts", "Popup.pvpPopUpChangeClass:PopupParts", "Popup.pvpPopUpChangeClass:PvpPopupChangeClass" } },
			{ "cardList", new[] { "CardListBase" } },
			{ "combine", new[] { "tabCombineBtn:CombineTabCombine", "tabKakuseiBtn:CombineTabKakusei", "tabTeacherBtn:CombineTabTeacher", "tabSellBtn:CombineTabSell", "Popup.combinePopUpBaseAccept:PopupParts", "Popup.combinePopUpTenkou:PopupParts",
				"selectCard:CombineSelectCardNomal", "selectCardTeacher/selectTeacherScrollArea:VScrollParts", "selectCardTeacher:CombineSelectTeacher", "Popup.combinePopUpSelectTeacherNum:LWFParts", "Popup.combinePopUpSelectTeacherNum:PopupParts", "Popup.combinePopUpSelectTeacherNum:CombinePopupSelectTeacher",
				// The rare material caution (shown by name, CombineScene.executeUpdate).
				"Popup.combinePopUpCaution:LWFParts", "Popup.combinePopUpCaution:PopupParts" } },
			// The treasure room's detail, list and header, its exchange popups and the completion reward popup with its list (shown by name).
			{ "treasure", new[] { "detail:LWFParts", "ScrollArea:VScrollParts", "LWFParts.treasuretournamentPt:LWFParts", "Popup.exchangePopup1:PopupParts", "Popup.exchangePopup2:PopupParts", "Popup.exchangePopup3:PopupParts",
				"Popup.rewardListPopup:LWFParts", "Popup.rewardListPopup:PopupParts", "Popup.rewardListPopup/PopupScrollArea:VScrollParts" } },
			// The festival battle's header and footer movies (GvgBattle's texts and marks name them).
			// The battle's recovery roulette, with its frame, disk, character and cancel movies.
			{ "GvgBattle", new[] { "HeaderArea:LWFParts", "FooterArea:LWFParts",
				// The member change popup with its movie and script (its rows' button reaches the battle).
				"Popup.GuildChangeMember:LWFParts", "Popup.GuildChangeMember:GvgMember", "Popup.GuildChangeMember:PopupParts",
				// The comment list (its movie holds the typed comment), the menu, the member list and the
				// action history popups with their scripts, and the recovery's speak popup (shown by name).
				"Popup.GvgBattlePopUpComment:LWFParts", "Popup.GvgBattlePopUpComment:PopupParts", "Popup.GvgBattlePopUpComment:GvgBattleCommentList",
				"Popup.GvgBattlePopUpMenu:LWFParts", "Popup.GvgBattlePopUpMenu:PopupParts", "Popup.GvgBattlePopUpMenu:GvgBattleMenu",
				"Popup.GuildMember:LWFParts", "Popup.GuildMember:GvgMember", "Popup.GuildMember:PopupParts",
				"Popup.ActiveHistory:LWFParts", "Popup.ActiveHistory:PopupParts", "Popup.ActiveHistory:GvgBattleActiveHistory",
				"recoveryAp/PopupRecoveryAPSpeak:LWFParts", "recoveryAp/PopupRecoveryAPSpeak:PopupParts",
				"_rouletteRootObject/_rouletteFrameLwf:LWFParts", "_rouletteRootObject/_rouletteDiskLwf:LWFParts", "_rouletteRootObject/_rouletteChibiCharaLwf:LWFParts",
				"_rouletteRootObject/_rouletteCancelLwf:LWFParts", "_rouletteRootObject:GvgBattleRecoveryRoulette" } },
			// The festival top's entry (GvgEntry) over its two popups, each with its movie; the time popup holds its list.
			{ "gvgTop", new[] { "entry/popUpGvgEntry:LWFParts", "entry/popUpGvgEntry:PopupParts", "entry/popUpGvgEntryTime:LWFParts",
				"entry/popUpGvgEntryTime:PopupParts", "entry/popUpGvgEntryTime/_entryTimeScroll:VScrollParts", "entry:GvgEntry",
				// The record's detail popup with its movie and script, and the record's popup with its script
				// (its rows' button reaches the script there); a script wakes before its popup hides. The detail's
				// action history popup (GvgResultDetail.popupActiveHistory) with its script, made before it.
				"popUpResultDetail/popupActiveHistory:LWFParts", "popUpResultDetail/popupActiveHistory:PopupParts", "popUpResultDetail/popupActiveHistory:GvgBattleActiveHistory", "popUpResultDetail:LWFParts", "popUpResultDetail:GvgResultDetail", "popUpResultDetail:PopupParts", "popUpRecord:GvgRecord", "popUpRecord:PopupParts",
				// The reward and member popups (shown by name) with their movies and scripts.
				"popUpReward:LWFParts", "popUpReward:GvgReward", "popUpReward:PopupParts", "popUpMember:LWFParts", "popUpMember:GvgMember", "popUpMember:PopupParts" } },
			// The guild top's tab, side menu, title and page movies, its board list and post popup, and
			// its pages (GuildTopScene.pages), each with its tab's part.
			{ "guildTop", new[] { "LWFParts.guildTopTab:LWFParts", "guildSideMenu:GuildSideMenu", "guildTitle:LWFParts", "guildTitle:GuildTitle", "tabTop/LWFParts.guildTopTop:LWFParts",
				"tabInvite/LWFParts.guildTopInviteBase:LWFParts", "tabBoard/LWFParts.guildTopBoardBase:LWFParts", "tabBoard/LWFParts.guildTopBoardBase/boardScroll:VScrollParts", "Popup.PopUpGuildTopContribute:PopupParts",
				"Popup.PopUpGuildTopInvite:LWFParts", "Popup.PopUpGuildTopInvite:PopupParts", "Popup.PopUpGuildTopInvite/ScrollArea:VScrollParts", "Popup.PopUpGuildTopDelete:LWFParts", "Popup.PopUpGuildTopDelete:PopupParts",
				"tabTop:GuildTopTabTop", "tabInvite:GuildTopTabInvite", "tabBoard:GuildTopTabBoard",
				// The lead's handover to accept (shown by name, GuildTopTabTop.ShowAcceptPopup).
				"Popup.PopUpGuildAgreement:LWFParts", "Popup.PopUpGuildAgreement:PopupParts" } },
			// The guild info's tab, side menu, title and page movies, its member list, and its pages
			// (GuildInfoScene.pages), each with its tab's part.
			{ "guildInfo", new[] { "LWFParts.guildInfoTab:LWFParts", "guildSideMenu:GuildSideMenu", "guildTitle:LWFParts", "guildTitle:GuildTitle", "tabInfo/LWFParts.guildInfoTop:LWFParts",
				"tabSituation/LWFParts.guildInfoSituationBase:LWFParts", "tabMember/LWFParts.guildInfoMemberBase:LWFParts", "tabMember/LWFParts.guildInfoMemberBase/memberScroll:VScrollParts",
				"tabSituation/LWFParts.guildInfoSituationBase/situationScroll:VScrollParts",
				// The member page's greeting popups (shown by name), each with its movie and the script that sets its texts.
				"tabMember/Popup.friendPopupPopUpGreeting1:LWFParts", "tabMember/Popup.friendPopupPopUpGreeting1:FriendPopupGreet1", "tabMember/Popup.friendPopupPopUpGreeting1:PopupParts",
				"tabMember/Popup.friendPopupPopUpGreeting2:LWFParts", "tabMember/Popup.friendPopupPopUpGreeting2:FriendPopupGreet2", "tabMember/Popup.friendPopupPopUpGreeting2:PopupParts",
				"tabMember/Popup.friendPopupPopUpGreeting3:LWFParts", "tabMember/Popup.friendPopupPopUpGreeting3:FriendPopupGreet3", "tabMember/Popup.friendPopupPopUpGreeting3:PopupParts",
				"tabInfo:GuildInfoTabTop", "tabSituation:GuildInfoTabSituation", "tabMember:GuildInfoTabMember" } },
			// The guild management's side menu, title and role movies, and its popups (a member list's
			// popup carries its list part, PopupGuildManageBase, and the list).
			{ "guildManage", new[] { "LWFParts.guildManageMaster:LWFParts", "LWFParts.guildManageViceMaster:LWFParts", "LWFParts.guildManageMember:LWFParts", "LWFParts.guildManageFavoriteSet:LWFParts",
				"guildSideMenu:GuildSideMenu", "guildTitle:LWFParts", "guildTitle:GuildTitle", "Popup.PopUpGuildManageGuildName:LWFParts", "Popup.PopUpGuildManageGuildName:PopupParts",
				"Popup.PopUpGuildTradition:LWFParts", "Popup.PopUpGuildTradition:PopupParts", "Popup.PopUpGuildManageViceAppoint:LWFParts", "Popup.PopUpGuildManageViceAppoint:PopupParts",
				"Popup.PopUpGuildManageViceAppoint:PopupGuildManageBase", "Popup.PopUpGuildManageViceAppoint/viceAppointScroll:VScrollParts", "Popup.PopUpGuildManageViceAppointConfirm:LWFParts",
				"Popup.PopUpGuildManageViceAppointConfirm:PopupParts", "Popup.PopUpGuildManageWithdrawalConfirm:LWFParts", "Popup.PopUpGuildManageWithdrawalConfirm:PopupParts",
				// The leader's other member lists (a vice leader removed, the leadership handed over, a member
				// expelled) with their confirms, the break-up and the favourite character's list.
				"Popup.PopUpGuildManageViceRemoval:LWFParts", "Popup.PopUpGuildManageViceRemoval:PopupParts", "Popup.PopUpGuildManageViceRemoval:PopupGuildManageBase",
				"Popup.PopUpGuildManageViceRemoval/viceRemovalScroll:VScrollParts", "Popup.PopUpGuildManageViceRemovalConfirm:LWFParts", "Popup.PopUpGuildManageViceRemovalConfirm:PopupParts",
				"Popup.PopUpGuildManageNewMaster:LWFParts", "Popup.PopUpGuildManageNewMaster:PopupParts", "Popup.PopUpGuildManageNewMaster:PopupGuildManageBase",
				"Popup.PopUpGuildManageNewMaster/newMasterScroll:VScrollParts", "Popup.PopUpGuildManageDelegation:LWFParts", "Popup.PopUpGuildManageDelegation:PopupParts",
				"Popup.PopUpGuildManageWithdrawal:LWFParts", "Popup.PopUpGuildManageWithdrawal:PopupParts", "Popup.PopUpGuildManageWithdrawal:PopupGuildManageBase",
				"Popup.PopUpGuildManageWithdrawal/forceWithdrawalScroll:VScrollParts", "Popup.PopUpGuildManageBreakUp:LWFParts", "Popup.PopUpGuildManageBreakUp:PopupParts",
				"Popup.PopUpGuildManageChoiceFavorite:LWFParts", "Popup.PopUpGuildManageChoiceFavorite:PopupParts", "Popup.PopUpGuildManageChoiceFavorite/choiceFavoriteScroll:VScrollParts",
				// The join requests' list.
				"Popup.PopUpGuildManageGreement:LWFParts", "Popup.PopUpGuildManageGreement:PopupParts", "Popup.PopUpGuildManageGreement:PopupGuildManageBase",
				"Popup.PopUpGuildManageGreement/greementScroll:VScrollParts" } },
			// The guild structures' top movie, side menu, detail (GuildStructureInfo, its movies and the
			// treasure list) and the delivery popups.
			{ "guildStructure", new[] { "LWFParts.guildStructureTop:LWFParts", "guildSideMenu:GuildSideMenu", "guildTitle:LWFParts", "guildTitle:GuildTitle",
				"structure/LWFParts.guildStructureInfo:LWFParts", "structure/LWFParts.guildStructureNothing:LWFParts", "structure/structurePossesList/structurePossesScroll:VScrollParts", "structure:GuildStructureInfo",
				"Popup.PopUpGuildStructureSend:LWFParts", "Popup.PopUpGuildStructureSend:PopupParts", "Popup.PopUpGuildStructureSendConfirm:LWFParts", "Popup.PopUpGuildStructureSendConfirm:PopupParts" } },
			// The gacha's pages, one for each tab, named after the tab (GachaScene.pages).
			{ "gacha", new[] { "tabEventGacha:GachaTabEvent", "tabFilmGacha:GachaTabFilm", "tabPointGachaBtn:GachaTabPoint",
				// The ticket tab's list (its scroll, found by name too: GachaTabTicket.showInitialScreen), there before the tab.
				"tabTicketGachaBtn/TicketGachaScrollArea:VScrollParts",
				"tabTicketGachaBtn:GachaTabTicket", "gachaConfirmPopup:PopupParts" } },
			// The serial code's campaign detail popup (shown by name) with its movie and its list.
			{ "serialCode", new[] { "popupDetail:LWFParts", "popupDetail:PopupParts", "popupDetail/detailScroll:SerialCodePopupScrollParts" } },
			// The referral's success list popup (shown by name) and its list, and the banner's detail popup with its list.
			{ "referral", new[] { "Popup.successListPopup:LWFParts", "Popup.successListPopup:PopupParts", "Popup.successListPopup/ScrollArea:VScrollParts",
				"Popup.detailPopup:LWFParts", "Popup.detailPopup:PopupParts", "Popup.detailPopup/detailScroll:ReferralPopupScrollParts" } },
			// The present box's lists, each on the page that the code shows for its tabs (the card tab's
			// sort page, the other tabs' page, the history page), and the history page's movie (the page
			// is not the blank object of the history tab's button).
			{ "PresentBox", new[] { "tabNoSort/ScrollArea:VScrollParts", "tabSort/ScrollAreaCard:VScrollParts", "tabHistory/ScrollAreaHistory:VScrollParts", "tabHistory:LWFParts" } },
			// The gacha result's list (its rows in resultScroll), its detail page and the retry popup
			// (GachaResultScene.Init finds the parts below it; GachaManager shows the popup by name).
			{ "gachaResult", new[] { "resultList:GachaResultScroll", "resultList/resultScroll:VScrollParts", "resultDetail:GachaResultDetailTab", "gachaRetryPopup:PopupParts" } },
			{ "tutorialGachaResult", new[] { "resultList:GachaResultScroll", "resultList/resultScroll:VScrollParts", "resultDetail:GachaResultDetailTab", "gachaRetryPopup:PopupParts" } },
			{ "shop", new[] { "exchangeScroll:VScrollParts", "historyScroll:VScrollParts", "LWFParts.shopShopMainBuy:LWFParts", "Popup.ShopPopUp_recoveryAP:PopupParts",
				// The purchase agreement popup (shown by name) and its text list.
				"Popup.StartStartPopUp_LFirst_shop:LWFParts", "Popup.StartStartPopUp_LFirst_shop:PopupParts", "Popup.StartStartPopUp_LFirst_shop/ScrollAreaFirst_shop:VScrollParts",
				// The rare medal exchange's popup and its confirm (shown by name, ShopScene.ShowExchangePopup).
				"Popup.ShopPopUp_exchange:LWFParts", "Popup.ShopPopUp_exchange:PopupParts", "Popup.ShopPopUp_exchangeConfirm:LWFParts", "Popup.ShopPopUp_exchangeConfirm:PopupParts",
				// The stones' breakdown popup (shown by name, ShopScene.e_aboutStoneBT).
				"Popup.ShopPopUp_aboutStone:LWFParts", "Popup.ShopPopUp_aboutStone:PopupParts" } },
			// The popup test's popup, shown (SceneParts.PartValues).
			{ "PopupTest", new[] { "Popup:PopupParts" } },
			// The scroll tests' lists, one under another and one across (ScrollTestWithTexture moves a
			// card dropped on the other), and the sort button beside the first (ButtonReceiver sorts
			// its list's cards).
			{ "ScrollTest", new[] { "VScrollArea:VScrollParts", "HScrollArea:HScrollParts", "VScrollArea/sortButton:LWFParts", "VScrollArea/sortButton:ButtonReceiver" } },
			{ "ScrollTestWithTexture", new[] { "VScrollArea:VScrollParts", "HScrollArea:HScrollParts" } },
			// The Live2D test's buttons (model, expression and tension motion).
			{ "Live2DTest", new[] { "menu:LWFParts" } },
			// The shop test's purchase movie and exchange confirm popup, and the present box test's
			// check boxes (PresentBoxTest reads the number that ends the pressed one's name).
			{ "ShopTest", new[] { "LWFParts.shopShopMainBuy:LWFParts", "Popup.ShopPopUp_exchangeConfirm:LWFParts", "Popup.ShopPopUp_exchangeConfirm:PopupParts" } },
			{ "PresentBoxTest", new[] { "check1:LWFParts", "check2:LWFParts", "check3:LWFParts" } },
			// The boss battle prototype's start and end movies and its game (BossBattleScene finds
			// BossBattle/Start, End and Game), each with its movie.
			{ "BossBattle", new[] { "Start/BossBattleStart:LWFParts", "End/BossBattleEnd:LWFParts", "Game/BossBattleBoss:LWFParts" } },
			{ "TestParts", new[] { "part:TestParts" } },
			// The free guild screen's lists lie on the views the code shows for them (pending, search).
			{ "freeGuild", new[] { "LWFParts.guildFreeTop:LWFParts", "pending/pendingScroll:VScrollParts", "search/applyScroll:VScrollParts", "Popup.PopUpFreeSearchGuild:PopupParts", "Popup.PopUpFreeFoundation:PopupParts", "Popup.PopUpFreeFoundationConfirm:PopupParts",
				"Popup.popupNewsInfoBase:LWFParts", "Popup.popupNewsInfoBase:PopupParts", "Popup.popupNewsInfoBase/guildInviteScroll:VScrollParts", "search/LWFParts.guildFreeSearch:LWFParts" } },
			// Another guild's page (OtherGuildScene sets its texts and marks on the level's movie).
			{ "otherGuild", new[] { "LWFParts.guildOtherTop:LWFParts" } },
		};

		// Objects a level's scene file holds that the code finds by name (GameObject.Find).
		static readonly Dictionary<string, string[]> Named = new Dictionary<string, string[]> {
			{ "playerStatus", new[] { "PlayerStatusTab/tabParts/tab_playerStatus", "PlayerStatusTab/tabParts/tab_records", "PlayerStatusTab/tabParts/tab_comment" } },
			// The festival top's deck window holds its deck button (off with it: the LWF stand-in's button of a level's object).
			{ "gvgTop", new[] { "gvgSelectDeckLwf/setDeck" } },
			{ "freeGuild", new[] { "free", "pending", "search", "popup" } },
			{ "skillTree", new[] { "tabMissionSkill", "tabGvgSkill" } },
			{ "scenarioSelect", new[] { "episodeRoot/episodeScrollObj", "areaRoot/areaScrollObj" } },
			{ "scenarioQuest", new[] { "Live2DPlane" } },
			{ "gvgQuest", new[] { "Live2DPlane" } },
			{ "questRestTime", new[] { "charactor", "choiceMenu", "footer", "effects", "MC" } },
			{ "tutorialQuestRestTime", new[] { "charactor", "choiceMenu", "footer", "effects", "MC" } },
			{ "questResult", new[] { "ResultSpecialReward" } },
			{ "album", new[] { "GroupDrop", "RarityDrop", "ETCDrop", "RankDrop" } },
			// The other player's profile movie (OthersPageScene.lwfMain) under the profile view.
			{ "othersPage", new[] { "mainScene/lwfMain" } },
			{ "blog", new[] { "list/ScrollArea", "detail", "kizunaList", "SortDrop", "BlogTab/tabParts/profile", "BlogTab/tabParts/attribute", "BlogTab/tabParts/goal" } },
		};

		// The skill tree's pages, one for each tab (SkillTreeScene.pages and switchTab).
		public static readonly string[] SkillTreePages = { "tabPlayerSkill", "tabMissionSkill", "tabGvgSkill" };

		// The named objects of level NAME.
		public static string[] Objects(string name)
		{
			string[] paths;
			return Named.TryGetValue(name, out paths) ? paths : new string[0];
		}

		// The other components of level NAME.
		public static Type[] Others(string name)
		{
			string[] names;
			return Held.TryGetValue(name, out names) ? Array.ConvertAll(names, n => typeof(Singleton<>).Assembly.GetType(n.Substring(n.IndexOf(':') + 1))) : new Type[0];
		}

		// The objects that carry them.
		public static string[] OtherNames(string name)
		{
			string[] names;
			return Held.TryGetValue(name, out names) ? Array.ConvertAll(names, n => n.Split(':')[0]) : new string[0];
		}

		// The levels whose class is in the game's assembly now.
		public static IEnumerable<KeyValuePair<string, Type>> InBuild()
		{
			var game = typeof(Singleton<>).Assembly;
			for (int i = 0; i < Table.GetLength(0); i++) {
				Type type = game.GetType(Table[i, 1]);
				if (type != null) {
					yield return new KeyValuePair<string, Type>(Table[i, 0], type);
				}
			}
		}
	}
}
