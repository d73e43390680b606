using System.Linq;
using Xunit;

// J3, J4, J12, J13: the player's taps from the home screen reach each screen, which sends its
// request to the server stand-in and shows the answer.
public class ScenarioStoryBlogAlbumTests : PlayerRun
{
	public ScenarioStoryBlogAlbumTests()
	{
		Play(ToHome);
	}

	[Fact]
	public void ScenarioQuestBoardOpensTheScenarioSelectWithTheHeader()
	{
		Play("tap e_menuQuestBT", "tap e_scenarioQuestBT", "wait 60", "dump");
		Assert.Contains("level scenarioSelect", lines);
		Assert.Contains("text lwfObject text_level: 5", lines);
		Assert.Contains("text lwfObject text_exp: Next: 120 EXP", lines);
	}

	// An area row plays its unread start story, which leads to the quest; a tap on the character
	// counts and she speaks (after her motion starts), a tap on her line brings the next tap: a
	// chibi character's takes her place and speaks; leaving sends the three taps: the area's next
	// visit starts from them. The event detail opens the event's ranking (sorted around the player), and its reward tab, whose
	// second row's detail shows its rewards in the popup.
	[Fact]
	public void ScenarioAreaPlaysItsStoryThenTheQuestSendsItsTaps()
	{
		string[] toQuest = { "tap e_episodeListBT", "wait 60", "tap e_areaListBT", "wait 200", "tap e_nextBT", "wait 30", "tap e_nextBT", "wait 200" };
		Play("tap e_menuQuestBT", "tap e_scenarioQuestBT", "wait 150");
		Play(toQuest);
		Play("tap live2DTouchArea", "wait 60", "dump", "tap SerifTouchArea", "wait 60", "tap touch", "wait 100",
			"tap SerifTouchArea", "wait 60", "tap live2DTouchArea", "wait 60", "dump", "tap e_side_returnBT", "wait 150", "dump");
		Play(toQuest);
		Play("dump", "tap e_side_returnBT", "wait 200", "tap e_solveRewardBT", "wait 30", "dump", "tap e_closeBT", "wait 20",
			"tap e_eventDetailBT", "wait 100", "dump", "tap e_sortBT", "wait 10", "tap list2BT", "wait 60", "dump", "tap e_rewardBT", "wait 60", "tap e_playerRewardDetailBT 1", "wait 30", "dump", "tap e_closeBT", "wait 30");
		Assert.Contains("request GET /api/story/text/8000001/1 200", lines);
		Assert.Contains("request POST /api/scenarioquest/setread/ 200", lines);
		Assert.Contains("level scenarioQuest", lines);
		Assert.Contains("text lwfObject text_area: Classroom 1F", lines);
		Assert.Contains("text lwfObject text_areaPer: 10%", lines);
		Assert.Contains("text lwfObject text_tutorial: Let us study hard today.", lines);
		Assert.Contains("text lwfObject text_tutorial: Oh, teacher! Watch this!", lines);
		int third = lines.IndexOf("text lwfObject text_areaPer: 30%");
		Assert.True(third > 0 && lines[third + 2] == "text lwfObject text_ap: 15/20" && lines[third + 4] == "text lwfObject text_exp: Next: 111 EXP");
		Assert.Equal(1, lines.Count(line => line == "request POST /api/scenarioquest/execute/ 200"));
		Assert.Equal("level scenarioSelect", lines.SkipWhile(line => line != "request POST /api/scenarioquest/execute/ 200").First(line => line.StartsWith("level ")));
		int next = lines.FindLastIndex(line => line.StartsWith("text lwfObject text_areaPer: "));
		Assert.True(next > lines.IndexOf("request POST /api/scenarioquest/execute/ 200") && lines[next] == "text lwfObject text_areaPer: 30%");
		// The episode's boss rewards popup.
		Assert.Contains("text lwfObject text_rewardInfo: Defeat the boss 3 times", lines);
		Assert.Contains("text lwfObject text_kaiketsuPt: 300pt", lines);
		Assert.Contains("text lwfObject text_playerRanking_name: Rival", lines);
		// Sorted around the player: the ranking lists its players again.
		Assert.Contains("text lwfObject text_playerRanking_name: Player", lines.Skip(lines.IndexOf("text lwfObject text_sort: Around me")));
		var rewardTab = lines.Skip(lines.LastIndexOf("level scenarioQuestEvent")).ToList();
		Assert.Contains("text lwfObject text_playerReward_rank: No. 4〜10", rewardTab);
		Assert.DoesNotContain("text lwfObject text_playerRanking_name: Rival", rewardTab);
		Assert.Contains("text lwfObject text_playerRewardNum1: 100", rewardTab);
	}

	[Fact]
	public void MainStoryListsTheStoriesFromTheServer()
	{
		Play("tap e_storyBT", "tap e_mainStoryBT", "wait 60", "dump");
		Assert.Contains("request GET /api/story/list 200", lines);
		Assert.Contains(lines, line => line.EndsWith(" text_title: First Day"));
	}

	// A main story row plays its unread story (its backlog, opened the first time, lists the line
	// read) to its end: the read is sent, its reward popup's OK goes back to the list; the second row's story has its own text. The special and
	// introduction kinds list their own stories, each read (its package, its text) to its end.
	[Fact]
	public void StoryRowPlaysItsStory()
	{
		string[] toEnd = { "tap e_nextBT", "wait 60", "tap e_nextBT", "wait 100", "tap e_okBT", "wait 200" };
		string[] read = { "tap e_story1BT", "wait 200", "dump", "tap e_nextBT", "wait 60", "tap e_nextBT", "wait 200" };
		Play("tap e_storyBT", "tap e_mainStoryBT", "wait 60", "tap e_story1BT", "wait 200", "dump", "tap e_backlogBT", "wait 10", "dump", "tap e_returnBT", "wait 10");
		Play(toEnd);
		Play("tap e_story1BT 1", "wait 200", "dump");
		Play(toEnd);
		Play("tap e_menuBT", "tap e_u_userHomeBT", "wait 160", "tap e_storyBT", "wait 30", "tap e_specialStoryBT", "wait 60", "dump");
		Play(read);
		Play("tap e_menuBT", "tap e_u_userHomeBT", "wait 160", "tap e_storyBT", "wait 30", "tap e_introStoryBT", "wait 60", "dump");
		Play(read);
		Assert.Contains("level storyPlayer", lines);
		Assert.Contains("request GET /api/story/text/1/1 200", lines);
		Assert.Contains("text lwfObject text_serif: The first day of school begins.", lines);
		// The backlog, opened the first time, lists the line read.
		Assert.Equal("list ScrollArea: 1 rows of LWFParts", lines.Skip(lines.IndexOf("level storyPlayer")).First(line => line.StartsWith("list ScrollArea")));
		Assert.Contains("text lwfObject text_backlog_serif: The first day of school begins.", lines);
		Assert.Contains("request GET /api/story/text/1060001/1 200", lines);
		Assert.Contains("text lwfObject text_serif: A second day, and a new friend.", lines);
		Assert.Equal(2, lines.Count(line => line == "request POST /api/story/read/ 200"));
		Assert.Equal(2, lines.Count(line => line == "popup PopupGetReward(Clone)"));
		Assert.Contains(lines, line => line.EndsWith(" text_title: Summer Festival"));
		Assert.Contains(lines, line => line.EndsWith(" text_title: Meet Aoi"));
		int special = lines.IndexOf("text lwfObject text_serif: The summer festival lights up the night.");
		int intro = lines.IndexOf("text lwfObject text_serif: Hello, I am Aoi of the first year.");
		Assert.True(special > lines.IndexOf("request GET /data/resource/latest/story_1150001_01 200") && lines.IndexOf("request GET /api/story/list 200", special) > special);
		Assert.True(intro > lines.IndexOf("request GET /data/resource/latest/story_1410001_01 200") && lines.IndexOf("request GET /api/story/list 200", intro) > intro);
	}

	// The drum list is in name order, Mei third; Hana's row opens her page (her comments, her rank,
	// her own stories) and her rank-up reward is picked; her club's tag lists the club's students, Mei's row opens
	// Mei's page (her own album, introduction story and bonds); back at the list, the sort drop-down (its own tap callback) orders it by
	// popularity, least first, Aoi third: a tap on her row turns the drum to it, the next opens her
	// page (her specialty), her scores (switched twice: the numbers). From it: a voice played from
	// her voices, her bonds, a main story played from her stories back to her page, her friends (a
	// row opens Hana's page), and an archive card from the album popup opens the card's detail.
	[Fact]
	public void StudentBlogListsTheStudents()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentBlogBT", "wait 60", "dump",
			"tap e_charaListBT 1", "wait 30", "tap e_charaListBT 1", "wait 60", "tap e_getRewardBT", "wait 30", "dump", "tap e_storyBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap e_tag_belong1BT", "wait 30", "dump", "tap e_studentBT 2", "wait 60", "dump", "tap e_albumBT", "wait 30", "tap e_closeBT", "wait 30",
			"tap e_storyBT", "wait 30", "tap e_play_squareBT", "wait 200", "dump", "tap e_nextBT", "wait 60", "tap e_nextBT", "wait 100", "tap e_okBT", "wait 200", "tap e_kizunaMemoryBT", "wait 30", "dump", "tap e_side_returnBT", "wait 30", "tap e_side_returnBT", "wait 30",
			"tap e_sortBT", "wait 10", "tap e_list4BT", "wait 30", "tap e_charaListBT 2", "wait 30", "tap e_charaListBT 2", "wait 60", "dump",
			"tap e_performanceBT", "wait 30", "tap e_switchBT", "wait 30", "tap e_switchBT", "wait 30", "dump", "tap e_closeBT", "wait 30");
		Play("tap e_voiceBT", "wait 30", "dump", "tap e_playVoiceBT", "wait 30", "tap e_closeBT", "wait 30", "tap e_kizunaMemoryBT", "wait 30", "dump",
			"tap e_side_returnBT", "wait 30", "tap e_storyBT", "wait 30", "tap e_story1BT 1", "wait 200",
			"tap e_nextBT", "wait 60", "tap e_nextBT", "wait 100", "tap e_okBT", "wait 200", "tap e_relationBT", "wait 30", "dump",
			"tap e_goBlogBT", "wait 60", "dump", "tap e_albumBT", "wait 30", "tap e_cardBT", "wait 60", "dump");
		Assert.Contains("level blog", lines);
		Assert.Contains("text itemPrefab(Clone).2 text_charaListName: Mei", lines);
		Assert.Contains("text itemPrefab(Clone).2 text_charaListTitle: Class Rep", lines);
		Assert.Contains("text lwfObject text_name: Hana", lines);
		Assert.Contains("text lwfObject text_rank: 1", lines);
		Assert.Contains("request POST /api/charactor/pick/rankupreward 200", lines);
		// Hana's stories, Mei's album card and introduction story: each her own.
		var hanaStories = lines.Skip(lines.IndexOf("text lwfObject text_popUpTitle: Hana's stories")).ToList();
		Assert.Equal(new[] { "text lwfObject text_title: Meet Hana", "text lwfObject text_name: Hana [Brave] [N]", "text lwfObject text_title: Practice Match" }, hanaStories.Skip(2).Take(3));
		Assert.Contains("request GET /static/resource/singular/Images/Card/Medium/3410001_r1.png 200", lines);
		Assert.Contains("request GET /api/story/text/3410001/1 200", lines);
		Assert.Contains("text lwfObject text_serif: Hello, I am Mei. I like to draw.", lines);
		var tag = lines.Skip(lines.IndexOf("text lwfObject text_popUpTitle: Library Club")).ToList();
		Assert.Equal(new[] { "text lwfObject text_studentName: Aoi", "text lwfObject text_studentName: Hana", "text lwfObject text_studentName: Mei", "list TagList: 3 rows of LWFParts" }, tag.Skip(2).Take(4));
		Assert.Equal("text lwfObject text_name: Mei", tag.First(line => line.StartsWith("text lwfObject text_name: ")));
		// Mei's bonds: her own (with Aoi and Hana).
		var meiBonds = tag.SkipWhile(line => line != "text lwfObject text_name: Mei").TakeWhile(line => !line.StartsWith("list kizunaScrollArea")).Where(line => line.Contains(" text_name1: "));
		Assert.Equal(new[] { "text lwfObject text_name1: <color=#666666>Bond with Aoi</color>", "text lwfObject text_name1: <color=#666666>Bond with Hana</color>" }, meiBonds);
		Assert.Contains("text lwfObject text_sort: Least popular", lines);
		var scores = lines.Skip(lines.IndexOf("popup Popup.blogPopUpSubjectStatus")).ToList();
		Assert.Contains("text lwfObject text_popUpTitle: Aoi's scores", scores);
		Assert.Contains("text lwfObject text_knowledgeNum: 3.00%", scores);
		Assert.Contains("text lwfObject text_JapaneseNum: 87.5/100", scores);
		Assert.Contains("text lwfObject text_MusicNum: 100/100", scores);
		Assert.Contains("text lwfObject text_name: Aoi", lines);
		Assert.Contains("text lwfObject text_specialSkillName: Study Buddy Lv.2", lines);
		Assert.Contains("request POST /api/user/data/set/VOICE_LISTEND_FLAG 200", lines);
		Assert.Contains("text lwfObject text_serif: I've gone past my limits!", lines);
		Assert.Contains("text lwfObject text_name1: <color=#666666>Bond with Mei</color>", lines);
		var story = lines.Skip(lines.IndexOf("popup Popup.BlogStoryScrollParts", lines.IndexOf("text lwfObject text_popUpTitle: Aoi's scores"))).ToList();
		Assert.Equal(new[] { "request GET /api/story/text/1/1 200", "request POST /api/story/read/ 200" }, story.Where(line => line.Contains("/api/story/")));
		var friends = story.Skip(story.IndexOf("text lwfObject text_popUpTitle: Aoi's friends")).ToList();
		Assert.Contains("text lwfObject text_serif: Mei beats me at every test.", friends);
		Assert.Contains("text lwfObject text_name: Hana", friends);
		Assert.Contains("popup Popup.LWFParts.blogPopUpAlbumList", friends);
		Assert.Equal("level album_detail", lines.Last(line => line.StartsWith("level ")));
	}

	// A card's detail; its bonus list: a bonus levelled up (the popup tells of the new effect), one
	// with no level available sends nothing; the other tab's list.
	[Fact]
	public void AlbumCountsTheArchivedStudents()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentAlbumBT", "wait 60", "tap e_sortYear2BT", "wait 20", "dump", "tap e_sortYear1BT", "wait 20", "dump", "tap e_albumListBT", "wait 60", "dump", "tap e_albumBounusBT", "wait 60",
			"tap e_lvUpBT 1", "wait 30", "tap e_lvUpBT", "wait 30", "dump", "tap e_okBT", "wait 30", "tap e_getBounusBT", "wait 30", "dump");
		Assert.Contains("request GET /api/archive/list/ 200", lines);
		Assert.Contains("text lwfObject text_studentNumber: 1/11 students", lines);
		// The year filters: no card of year 2, the eleven of year 1.
		Assert.True(lines.IndexOf("list ScrollArea: 11 rows of LWFParts") > lines.IndexOf("text EmptyText text: Nothing to show."));
		Assert.Contains("level album_detail", lines);
		Assert.Contains("text lwfObject text_BWH: B/80 W/58 H/82", lines);
		Assert.Single(lines, "request POST /api/archive/bonus/activate/ 200");
		Assert.Contains("text lwfObject text_notify: Year 1 bonus Lv.1 -> Lv.2", lines);
		Assert.Contains("text lwfObject text_nextEffect: Lesson score +3%", lines);
		Assert.Contains("text lwfObject text_bonusName: School 1 bonus", lines);
	}
}

// J3's raid encounter: the area's first tap meets a raid boss (the raidencount variant), which is
// attacked and won; the battle goes back to the quest with reset_data, where the taps go on.
public class ScenarioRaidTests : PlayerRun
{
	public ScenarioRaidTests() : base("raidencount")
	{
		Play(ToHome);
	}

	[Fact]
	public void ScenarioRaidBossWonGoesBackToTheQuest()
	{
		Play("tap e_menuQuestBT", "tap e_scenarioQuestBT", "wait 150", "tap e_episodeListBT", "wait 60", "tap e_areaListBT", "wait 200",
			"tap e_nextBT", "wait 30", "tap e_nextBT", "wait 200", "tap live2DTouchArea", "wait 60", "tap SerifTouchArea", "wait 200", "dump",
			"tap e_raidBossNextBT", "wait 200", "tap e_okBT", "wait 30", "tap e_startFreePtBT", "wait 600", "tap e_winBT", "wait 300",
			"tap m_touchArea", "wait 300", "tap m_touchArea", "wait 300", "tap m_touchArea", "wait 300", "tap e_okBT", "wait 300", "tap live2DTouchArea", "wait 60", "dump");
		Assert.Contains("text lwfObject text_serif: A pop quiz, right now!", lines);
		Assert.Contains("request POST /api/raid/attack/2/9/ 200", lines);
		Assert.Contains("popup PopupGetReward(Clone)", lines);
		Assert.Contains("request POST /api/scenarioquest/reset_data/ 200", lines);
		Assert.Equal("level scenarioQuest", lines.Last(line => line.StartsWith("level ")));
		Assert.Equal("text lwfObject text_areaPer: 20%", lines.Last(line => line.StartsWith("text lwfObject text_areaPer: ")));
	}
}
