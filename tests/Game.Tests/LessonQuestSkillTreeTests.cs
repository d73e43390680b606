using System.Linq;
using Xunit;

// J2 (lesson quest) and J11 (skill tree): reached from the home screen's global menu, against the
// server stand-in.
public class LessonQuestSkillTreeTests : PlayerRun
{
	public LessonQuestSkillTreeTests()
	{
		Play(ToHome);
		Play("tap e_menuBT");
	}

	// The quest button opens the lesson quest list: the day's school and its characters, each row
	// (a copy of one template) with its own name; the first visit's tutorial popup, closed.
	[Fact]
	public void LessonQuestListsTheDaysCharacters()
	{
		Play("tap e_u_questBT", "wait 200", "dump", "tap e_closeBT", "wait 20", "dump");
		Assert.Contains("level questSelect", lines);
		Assert.Contains("popup Popup.subTutorial(Clone)", lines);
		Assert.DoesNotContain("popup Popup.subTutorial(Clone)", lines.Skip(lines.LastIndexOf("level questSelect")));
		Assert.Contains("text lwfObject _root.questTitleMC:text_missionTitle: North Academy", lines);
		Assert.Contains("text lwfObject text_name: Aoi", lines);
		Assert.Contains("text lwfObject text_name: Hana", lines);
	}

	// A long press on a lesson's difficulty shows that difficulty's rewards.
	[Fact]
	public void LessonQuestLongPressShowsTheRewards()
	{
		Play("tap e_u_questBT", "wait 200", "tap e_closeBT", "wait 20", "tap e_charactorBT 1", "wait 60", "tap e_lessonBT", "wait 60", "press e_QuestLevelListBT 1", "wait 60", "dump");
		Assert.Contains("request GET /api/quest/info/reward/1/2/2 200", lines);
		Assert.Contains("popup questRewardQuestReward", lines);
		Assert.Contains("text lwfObject text_bestScore: 500", lines);
	}

	// A character's row (a button of the row's own) opens that character's lessons; a lesson's
	// difficulty and the start button enter the quest; the player's taps on the running chibi
	// characters score, the subject's number moving by the master's fractions; after the rest
	// time's question its end signal shows the result with the lesson's score and its reward list,
	// and the result's pages lead back to the list, its AP spent (Hana's noon lesson, 3); the
	// character's status shows her subjects. A second lesson, the other character's, plays
	// likewise, with the confirm panel's second deck (its arrow), whose card's detail the panel opens.
	[Fact]
	public void LessonQuestPlaysALessonToItsResult()
	{
		string[] cheers = Enumerable.Range(0, 30).SelectMany(i => i == 5 ? new[] { "dump", "tap touch", "wait 10" } : new[] { "tap touch", "wait 10" }).ToArray();
		for (int lesson = 0; lesson < 2; lesson++) {
			// The first visit opens the lessons' tutorial popup.
			Play("tap e_u_questBT", "wait 200", lesson == 0 ? "tap e_closeBT" : "wait 1", "wait 20", "tap e_charactorBT " + (1 - lesson), "wait 60", "dump", "tap e_statusBT", "wait 30", "dump", "tap e_questBT", "wait 30", "tap e_lessonBT", "wait 60",
				"tap e_QuestLevelListBT 1", "wait 60");
			if (lesson == 1) {
				Play("tap e_rightArrowBT", "wait 30", "tap cardSetMC1/cardBT", "wait 30", "dump", "tap e_closeBT", "wait 30");
			}
			// The taps start as the scene change's mask goes, on the lesson's first chibi character;
			// the list first counts the AP down, a third of a second a point for Hana's 3 (18 -> 15),
			// none for Aoi's (the stand-in's fixed status, 16).
			Play("tap e_startBT", lesson == 0 ? "wait 112" : "wait 57");
			Play(cheers);
			Play("wait 300", "tap e_choice1BT", "wait 200", "tap touchArea", "wait 200", "tap touchArea", "wait 200");
			Play(cheers);
			Play("wait 600", "dump", "tap e_rewardListBT", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_nextBT", "wait 60", "tap e_nextBT", "wait 60", "tap e_nextBT", "wait 60", "tap e_nextBT", "wait 200", "dump");
		}
		Assert.Contains("text lwfObject text_charaName: Hana", lines);
		Assert.Contains("text lwfObject text_hour: 1/9", lines);
		Assert.Equal(2, lines.Count(l => l == "request POST /api/quest/endsignal/ 200"));
		int second = lines.LastIndexOf("request POST /api/quest/enter/ 200");
		Assert.Equal("text lwfObject text_ap: 15/20", lines.Take(second).Last(l => l.StartsWith("text lwfObject text_ap: ")));
		// The master's subject_1 of 0.5 (a fraction) in each lesson.
		Assert.True(lines.IndexOf("text lwfObject text_subjectNum1: 0.5") > 0 && lines.IndexOf("text lwfObject text_subjectNum1: 0.5", second) > second);
		Assert.Contains("level questLesson", lines);
		Assert.Contains("level questRestTime", lines);
		Assert.Contains("level questResult", lines);
		Assert.Contains("text lwfObject text_score: 500", lines);
		// The character's status radar (her subjects and bonuses) and the result's reward list (the bests and clears).
		Assert.Contains("text lwfObject _root.upDownNumMC1:text_upDownNum: <color=#666666>10.0</color>", lines);
		Assert.Contains("text lwfObject text_knowledgeNum: 1.50%", lines);
		// Each result's radar and bonus lines are her own: Hana's Literature up 1.5 (her knowledge bonus 1.75%), then Aoi's up 1.0 (3.10%).
		Assert.Contains("text lwfObject _root.raderSubjectGrafMC.upDownNumMC1:text_upDownNum: <color=#ff3300>+1.5</color>", lines.Take(second));
		Assert.Contains("text lwfObject _root.upDownNumMC_knowledge:text_upDownNum: <color=#ff3300>+0.25</color>", lines.Take(second));
		Assert.Contains("text lwfObject text_knowledgeNum: 1.75%", lines.Take(second));
		Assert.Contains("text lwfObject _root.raderSubjectGrafMC.upDownNumMC1:text_upDownNum: <color=#ff3300>+1.0</color>", lines.Skip(second));
		Assert.Contains("text lwfObject text_knowledgeNum: 3.10%", lines.Skip(second));
		Assert.Contains("popup rewardDetailPopup", lines);
		Assert.True(lines.Contains("text lwfObject text_bestScore: 500") && lines.Contains("text lwfObject text_bestChain: 4") && lines.Contains("text lwfObject text_totalClear: 2"));
		Assert.Equal("level questSelect", lines.Last(line => line.StartsWith("level ")));
		// The second lesson's (Aoi's) deck: Deck 2 on the panel, its first card's detail; its chain and score.
		Assert.Contains("text lwfObject text_param: Deck 2", lines);
		Assert.Contains("popup PopupPlayerCard(Clone)", lines);
		Assert.Contains("text lwfObject text_chainNum: 1", lines.Skip(second));
		Assert.Contains("text lwfObject text_score: 200", lines.Skip(second));
	}

	// A lesson skill's acquire popup: its OK is disabled at zero points; a point previews a level,
	// all the three points three levels, spent for the levels previewed (the server's answer shows them). The mission tab's skill, not
	// learned, shows the lock popup (it sends nothing) and, over it, the levels available, each closed in turn, and
	// the condition (the tree's first skill); the festival tab lists its skill and its condition; the lesson tab's
	// locked skill lists its levels available.
	[Fact]
	public void SkillTreeAcquiresALessonSkillLevel()
	{
		Play("tap e_u_playerSkillBT", "wait 60", "tap e_playerSkillBT", "wait 30", "tap e_skillListBT", "wait 10",
			"tap e_minusBT", "wait 10", "tap e_okBT", "wait 30", "tap e_plusBT", "wait 10", "dump", "tap e_allBT", "wait 10", "dump", "tap e_okBT", "wait 30", "dump",
			"tap e_closeBT", "wait 30", "tap e_tabMissionSkillBT", "wait 30", "tap e_skillListBT 1", "wait 10", "dump",
			"tap e_confirmAvailableBT", "wait 10", "dump", "tap e_closeBT", "wait 30", "dump", "tap e_comfirmConditionBT", "wait 10", "dump", "tap e_closeBT", "wait 10", "tap e_closeBT", "wait 30", "dump",
			"tap e_tabGvgSkillBT", "wait 30", "dump", "tap e_skillListBT 1", "wait 10", "tap e_comfirmConditionBT", "wait 10", "dump", "tap e_closeBT", "wait 10", "tap e_closeBT", "wait 30",
			"tap e_tabPlayerSkillBT", "wait 30", "tap e_skillListBT 1", "wait 10", "tap e_confirmAvailableBT", "wait 10", "dump", "tap e_closeBT", "wait 10",
			"tap e_comfirmConditionBT", "wait 10", "dump", "tap e_closeBT", "wait 10", "tap e_closeBT", "wait 30", "tap e_tabGvgBT", "wait 30", "tap e_deckChangeRBT", "wait 10", "dump");
		Assert.Single(lines, "request POST /api/player/skill/acquire/level 200");
		Assert.Contains("popup popupGetSkillResult", lines);
		Assert.Contains("text lwfObject text_upLv: Lv.1 → Lv.2", lines);
		// All the three points: the preview and the answer both take the skill from Lv.1 to Lv.4.
		int all = lines.IndexOf("text lwfObject text_upLv: Lv.1 → Lv.4");
		Assert.True(all > 0 && lines.IndexOf("text lwfObject text_skillLevel: <color=red>LEVEL UP!!</color> Lv.1 → <color=#69FAFA>Lv.4</color>", all) > all);
		Assert.Contains("text lwfObject text_lessonSkillPt: 0 pt", lines);
		Assert.Contains("text lwfObject text_missionSkillPt: 0 pt", lines);
		Assert.Contains("list missionScrollArea: 2 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_skillEffect: Effect: Raid attack up 2% a level", lines);
		Assert.Contains("text lwfObject text_lineEffect2: Raid attack up 4%", lines);
		// Each skill's maximum on its row is its last level available; the lesson tree's locked skill lists its levels too.
		var rows = lines.Zip(lines.Skip(1), (name, level) => name + " | " + level).ToList();
		foreach (string skill in new[] { "Mission Drive", "Festival Spirit" })
			Assert.Contains("text lwfObject text_skillName: " + skill + " | text lwfObject text_skillLv: Lv. 0 /  5", rows);
		Assert.Contains("text lwfObject text_lineEffect5: Raid attack up 10%", lines);
		Assert.Contains("text lwfObject text_lineEffect5: Lesson score up 15%", lines);
		// Open after the taps: the lock popup, then it with the available popup over it, then it alone, then it with the condition popup over it, then none.
		string[] open = lines.Where(l => l.StartsWith("level ") || l.StartsWith("popup ")).SkipWhile(l => l != "popup popupLock").Skip(1).Take(14).ToArray();
		Assert.Equal(new[] { "level skillTree", "popup popupLock", "popup popupAvailable", "level skillTree", "popup popupLock", "popup popupAvailable",
			"level skillTree", "popup popupLock", "popup popupCondition", "level skillTree", "popup popupLock", "popup popupCondition", "level skillTree", "level skillTree" }, open);
		// Each locked skill's condition names the skill of its tree it needs.
		int mission = lines.IndexOf("text lwfObject text_skillCondition: To learn Mission Drive, first learn:");
		Assert.True(mission > 0 && lines[mission + 1] == "text lwfObject text_skillName: Mission Basics");
		Assert.Contains("text lwfObject text_skillName: Festival Spirit", lines);
		Assert.Contains("list gvgScrollArea: 2 rows of LWFParts", lines);
		int festival = lines.IndexOf("text lwfObject text_skillCondition: To learn Festival Spirit, first learn:");
		Assert.True(festival > 0 && lines[festival + 1] == "text lwfObject text_skillName: Festival Basics");
		Assert.Contains("text lwfObject text_skillCondition: To learn Lesson Mastery, first learn:", lines);
		Assert.Contains("text lwfObject text_deck: Festival deck 1", lines);
	}
}

// J2 with the player's activity points short (the server stand-in's apshort data): the quest's
// enter (Hana's lesson) answers that they are empty, with the status (AP 1), and the recovery popup opens.
public class LessonQuestApShortTests : PlayerRun
{
	public LessonQuestApShortTests() : base("apshort")
	{
		Play(ToHome);
	}

	[Fact]
	public void LessonQuestWithAPShortOpensTheRecoveryPopup()
	{
		Play("tap e_menuBT", "tap e_u_questBT", "wait 200", "tap e_closeBT", "wait 20", "tap e_charactorBT 1", "wait 60", "tap e_lessonBT", "wait 60",
			"tap e_QuestLevelListBT", "wait 60", "tap e_startBT", "wait 100", "dump");
		Assert.Contains("request POST /api/quest/enter/ 200", lines);
		Assert.Contains("popup apObject", lines);
		Assert.Equal("text lwfObject text_ap: 1/20", lines.Last(l => l.StartsWith("text lwfObject text_ap: ")));
		Assert.DoesNotContain("level questLesson", lines);
	}
}
