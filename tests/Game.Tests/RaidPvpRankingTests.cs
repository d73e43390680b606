using System.Linq;
using Xunit;

// J5, J6, J25: from the home screen as a player goes, against the server stand-in.
public class RaidPvpRankingTests : PlayerRun
{
	public RaidPvpRankingTests()
	{
		Play(ToHome);
	}

	// The home's mission opens the raid's prepare screen, where the deck choice takes the second
	// deck (its OK closes the popup); the free start attacks the boss and loses: the result's pages (a tap each) lead back to
	// the prepare screen, whose hidden help button takes no tap and whose call for help lists the rescuers. The help list's first boss is
	// attacked (its own answer) and lost, its second won: the result's pages and the subdue reward
	// popup lead back to the help list; the scenario select's records list the past raids, a row's
	// detail its members, and the first row's rival opens that player's page.
	[Fact]
	public void RaidMissionAttacksTheBoss()
	{
		Play("tap e_missionOccurringBT", "wait 60", "tap e_okBT", "wait 30", "tap e_changeDeckBT", "wait 30", "tap e_deckChangeRBT", "wait 30", "tap e_okBT", "wait 30", "dump",
			"tap e_startFreePtBT", "wait 600", "dump", "tap e_loseBT", "wait 100", "dump", "tap m_touchArea", "wait 100", "tap m_touchArea", "wait 100", "tap e_goHelpBT", "wait 100",
			"tap e_recoredBT", "wait 60", "dump", "tap e_side_returnBT", "wait 60", "tap e_callHelpBT", "wait 100", "dump", "tap e_scenarioQuestBT", "wait 200", "tap e_goHelpBT", "wait 100", "tap e_goHelpBT", "wait 100", "tap e_start20PtBT", "wait 600", "dump",
			"tap e_loseBT", "wait 100", "tap m_touchArea", "wait 100", "tap m_touchArea", "wait 100", "tap e_scenarioQuestBT", "wait 200", "tap e_goHelpBT", "wait 100", "tap e_goHelpBT 1", "wait 100",
			"tap e_startFreePtBT", "wait 600", "tap e_winBT", "wait 300", "tap m_touchArea", "wait 300", "tap m_touchArea", "wait 300", "tap m_touchArea", "wait 300", "dump",
			"tap e_okBT", "wait 200", "tap e_scenarioQuestBT", "wait 200", "tap e_solveRecordBT", "wait 100", "dump", "tap e_memberDetailBT 1", "wait 100", "dump",
			"tap e_side_returnBT", "wait 100", "tap e_memberDetailBT", "wait 100", "tap e_detailTeacherBT", "wait 100", "dump");
		Assert.Contains("popup Popup.deckSelect", lines);
		// The deck choice's OK closes its popup (the dump lists no popup).
		Assert.NotEqual("popup Popup.deckSelect", lines[lines.IndexOf("level raidPrepare", lines.IndexOf("level raidPrepare") + 1) + 1]);
		Assert.Contains("text lwfObject text_deck: Deck 2", lines);
		Assert.Contains("request POST /api/raid/attack/3/7/ 200", lines);
		Assert.Contains("text lwfObject text_bossHpDefault: 571/1000", lines);
		Assert.Contains("text lwfObject text_exp: +10", lines);
		// Back on the prepare screen with no boss met, its help button is hidden: no help list.
		Assert.DoesNotContain("level raidGoHelp", lines.TakeWhile(l => l != "level raidCallHelp"));
		// The prepare screen's history: the attack's member, its time.
		Assert.Contains("text lwfObject text_time: 12/13 18:20", lines);
		Assert.Contains("level raidCallHelp", lines);
		Assert.Contains("text lwfObject text_memberName: Rival", lines);
		// The help list's first boss's attack answers for that boss.
		Assert.Contains("request POST /api/raid/attack/2/8/ 200", lines);
		Assert.Contains("text lwfObject text_bossHpDefault: 650/900", lines);
		Assert.Contains("request POST /api/raid/attack/2/9/ 200", lines);
		Assert.Contains("text lwfObject text_lv: Lv.6", lines);
		Assert.Contains("text lwfObject text_name: Star Orb x500", lines);
		// The subdue reward popup's OK goes on to the help list.
		Assert.Contains("text lwfObject text_title: Defeat rewards", lines);
		Assert.Equal(3, lines.SkipWhile(line => line != "text lwfObject text_title: Defeat rewards").TakeWhile(line => line != "level raidRecordList").Count(line => line == "request POST /api/bulk/ 200"));
		Assert.Contains("list raidRecordListScrollArea: 2 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_battleName: Exam Ghost (rare)", lines);
		Assert.Contains("text lwfObject text_damage: 450", lines);
		// The first record's rival's page is that player's.
		Assert.Contains("request GET /api/player/detail/2 200", lines);
		Assert.Contains("text lwfObject text_username_profile: Rival", lines);
	}

	// A help list boss's prepare screen, left for its records and come back to, still leads back to
	// the help list after a win; that list, left for a boss's prepare screen and come back to: its
	// back still goes home, not back to the battle.
	[Fact]
	public void RaidHelpListAfterAWinGoesHome()
	{
		Play("tap e_missionOccurringBT", "wait 60", "tap e_okBT", "wait 30", "tap e_scenarioQuestBT", "wait 200", "tap e_goHelpBT", "wait 100", "tap e_goHelpBT 1", "wait 100",
			"tap e_okBT", "wait 30", "tap e_recoredBT", "wait 60", "tap e_side_returnBT", "wait 60",
			"tap e_startFreePtBT", "wait 600", "tap e_winBT", "wait 300", "tap m_touchArea", "wait 300", "tap m_touchArea", "wait 300", "tap m_touchArea", "wait 300",
			"tap e_okBT", "wait 200", "dump", "tap e_goHelpBT", "wait 100", "tap e_okBT", "wait 30", "tap e_side_returnBT", "wait 100", "tap e_side_returnBT", "wait 200", "dump");
		Assert.Equal(new[] { "level raidBattle", "level raidGoHelp", "level userHome" }, lines.SkipWhile(l => l != "request POST /api/raid/attack/2/9/ 200").Where(l => l.StartsWith("level ")).Distinct());
	}

	// The home's PvP button lists the rivals, and its fight record the past battles; the second
	// rival's fight button opens the prepare screen with that rival, where the change of class takes
	// the second deck (its OK closes the popup), and its start (tapped twice) sends the battle once, which goes on to the result with its growth
	// popup; the result's return goes back to the top (the home-to-PvP change runs about 120
	// frames, so a tap before it ends is dropped by the game), whose ranking button opens the
	// ranking around the player.
	[Fact]
	public void PvpRivalIsFought()
	{
		Play("tap e_menuPvpBT", "wait 200", "tap e_fightRecordBT", "wait 60", "dump", "tap e_closeBT", "wait 30", "tap e_fightBT 1", "wait 200",
			"tap e_changeClassBT", "wait 30", "tap e_deckChangeRBT", "wait 30", "tap e_okBT", "wait 30", "dump", "tap e_startBT", "wait 20", "tap e_startBT", "wait 180", "dump",
			"tap e_closeBT", "wait 30", "tap e_playerCheckSkillBT", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_rivalCheckSkillBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap e_fightRecordBT", "wait 60", "dump", "tap e_closeBT", "wait 30", "tap e_side_returnBT", "wait 200", "dump", "tap e_toRankingBT", "wait 200", "dump");
		Assert.Contains("request GET /api/battle/history/ 200", lines);
		Assert.Contains("list fightRecordScrollArea: 2 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_date: 12/12 18:30", lines);
		Assert.Contains("request GET /api/battle/restbonustime/ 200", lines);
		Assert.Contains("text lwfObject text_rivalName: Second Rival", lines);
		Assert.Contains("text lwfObject text_rivalRecord: 0W 2L", lines);
		Assert.Contains("popup Popup.pvpPopUpChangeClass", lines);
		Assert.NotEqual("popup Popup.pvpPopUpChangeClass", lines[lines.IndexOf("level pvpPrepare", lines.IndexOf("level pvpPrepare") + 1) + 1]);
		Assert.Contains("text lwfObject text_playerClassName: Deck 2", lines);
		// The start tapped again as the screen changes to the battle meets the change's mask: one execute.
		Assert.Equal(1, lines.Count(l => l == "request POST /api/battle/execute/ 200"));
		Assert.Contains("level pvpBattle", lines);
		Assert.Contains("level pvpResult", lines);
		Assert.Contains("text lwfObject text_pt: 15 pt", lines);
		Assert.Contains("popup Popup.pvpPopUpBase_GrowUp", lines);
		Assert.Contains("text lwfObject _root.expGaugeMC:text_lv: 11", lines);
		// The two sides' chain skills (the answer's chain_bonus, by their targets' side) and the fight record, each in its popup.
		Assert.Contains("text lwfObject text_skillName: Study Group", lines);
		Assert.Contains("text lwfObject text_skillName: Rival Pride", lines);
		Assert.DoesNotContain("popup Popup.pvpPopUpPvpSkill", lines.SkipWhile(l => l != "text lwfObject text_skillName: Rival Pride").SkipWhile(l => l != "popup Popup.pvpResultPopUpFightRecord"));
		Assert.Equal(2, lines.Count(l => l == "list fightRecordScrollArea: 2 rows of LWFParts"));
		
		Assert.Equal("level pvpTop", lines.Last(line => line.StartsWith("level ") && line != "level ranking"));
		// The top's ranking button: the weekly ranking around the player, ranked in.
		int around = lines.IndexOf("text lwfObject text_sort: Around me");
		Assert.True(around > lines.LastIndexOf("level pvpTop") && lines.IndexOf("text lwfObject text_playerRanking_rank: No. 12", around) > around);
	}

	// The Connect menu's ranking opens the weekly ranking on its player tab, which sends its bulk
	// request (the players' status by a reference into the ranking) and lists the ranked player;
	// the last page has no next-20 button. The guild tab lists the guilds (theirs by a reference
	// too; its second row opens that guild, the switched-off player list's row takes no tap, nor on
	// the student tab the guild list's; sorted "Around me", the player's guild), the student tab its top three and the rest, the reward tabs
	// the player's and the guild's rewards (a second row's in the popup, closed by its close button);
	// last week's result shows the player's and the guild's places, whose rewards are picked (each its
	// own), and its top players (the top guild's page).
	[Fact]
	public void WeeklyRankingListsTheRankedPlayers()
	{
		Play("tap e_connectRankingBT", "wait 200", "dump", "tap e_next20BT", "wait 60", "tap e_tabGuildRankingBT", "wait 60", "dump", "tap e_playerDetailBT", "wait 30", "tap e_guildDetailBT 1", "wait 100", "dump",
			"tap e_side_returnBT", "wait 100", "tap e_sortBT", "wait 10", "tap list2BT", "wait 60", "dump", "tap e_tabStudentRankingBT", "wait 60", "dump", "tap e_guildDetailBT", "wait 30", "tap e_rewardBT", "wait 60", "tap e_tabPlayerRewardBT", "wait 60", "dump",
			"tap e_playerRewardDetailBT 1", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_tabGuildRewardBT", "wait 60", "tap e_guildRewardDetailBT 1", "wait 30", "dump",
			"tap e_closeBT", "wait 30", "dump", "tap e_returnRankingBT", "wait 60", "tap e_tabPlayerRankingBT", "wait 60",
			"tap e_side_goLastWeekBT", "wait 200", "dump", "tap e_getRewardPlayerBT", "wait 60", "dump", "tap e_okBT", "wait 30", "tap e_getRewardGuildBT", "wait 60", "dump",
			"tap e_okBT", "wait 30", "tap e_goLastWeekRankerBT", "wait 30", "dump", "tap e_visitGuildBT", "wait 100", "dump");
		Assert.Contains("level ranking", lines);
		Assert.Equal(3, lines.SkipWhile(line => line != "level ranking").TakeWhile(line => line != "request GET /api/ranking/weekly/charactor 200").Count(line => line == "request POST /api/bulk/ 200"));
		Assert.Contains("text lwfObject text_playerRanking_name: Rival", lines);
		Assert.Contains("text lwfObject text_playerRanking_pt: 900 pt", lines);
		Assert.Contains("list guildRankingScrollArea: 2 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_guildRanking_name: Tea Club", lines);
		Assert.Contains("text lwfObject text_studentRanking_name3: Mei", lines);
		Assert.Contains("text lwfObject text_studentRanking_name: Rin", lines);
		Assert.Contains("text lwfObject text_playerReward_rank: No. 2〜10", lines);
		Assert.Equal("request GET /api/guild/other/index/6 200", lines.SkipWhile(line => line != "list guildRankingScrollArea: 2 rows of LWFParts").First(line => line.StartsWith("request GET /api/guild/")));
		Assert.Contains("text lwfObject text_guildMaster: Second Rival", lines);
		// The guild tab's sort "Around me": the player's guild at its place.
		var around = lines.Skip(lines.IndexOf("text lwfObject text_sort: Around me")).ToList();
		Assert.Equal("list guildRankingScrollArea: 1 rows of LWFParts", around.First(line => line.StartsWith("list guildRankingScrollArea")));
		Assert.Contains("text lwfObject text_guildRanking_rank: No. 2", around);
		// The rewards' second rows: the player's and the guild's, each in the popup; the close button closes it.
		int guildReward = lines.IndexOf("request GET /api/ranking/weekly/reward/guild 200");
		Assert.Equal("text lwfObject text_playerRewardNum1: 300", lines.Take(guildReward).Last(line => line.Contains(" text_playerRewardNum1: ")));
		Assert.Equal("text lwfObject text_playerRewardNum1: 200", lines.Skip(guildReward).First(line => line.Contains(" text_playerRewardNum1: ")));
		Assert.Contains("popup popup", lines.Take(guildReward));
		Assert.Contains("popup popup", lines.Skip(guildReward));
		Assert.DoesNotContain("popup popup", lines.SkipWhile(line => line != "text lwfObject text_guildReward_rank: No. 4〜10").SkipWhile(line => line != "level ranking"));
		Assert.Contains("level rankingAnnounce", lines);
		Assert.Contains("text lwfObject text_playerRanking: No. 8", lines);
		Assert.Contains("text lwfObject text_guildName: Tea Club", lines);
		Assert.Equal(2, lines.Count(line => line == "request POST /api/ranking/weekly/pick 200"));
		Assert.Contains("popup PopupGetReward(Clone)", lines);
		// Each pick shows its own place's reward: the player's, then the guild's.
		Assert.Equal(new[] { "text TextParts(Clone).0 text: Star Orb x300", "text TextParts(Clone).0 text: Star Orb x500" }, lines.Where(line => line.StartsWith("text TextParts(Clone).0 text: Star Orb")));
		// The reward popup's OK closes it: the last dump lists it no more.
		Assert.DoesNotContain("popup PopupGetReward(Clone)", lines.Skip(lines.FindLastIndex(line => line.StartsWith("level "))));
		Assert.Contains("text lwfObject text_playerName: Rival", lines);
		// Last week's top guild visited: its own page.
		Assert.Contains("request GET /api/guild/other/index/5 200", lines);
		Assert.Contains("text lwfObject text_guildName: Study Club", lines);
	}
}

// J5's empty BP: the help list's first boss, already attacked, answers that the player has no BP
// left (the emptybp variant), and the recovery popup opens.
public class RaidEmptyBpTests : PlayerRun
{
	public RaidEmptyBpTests() : base("emptybp")
	{
		Play(ToHome);
	}

	[Fact]
	public void RaidWithoutBpOpensTheRecoveryPopup()
	{
		Play("tap e_missionOccurringBT", "wait 60", "tap e_okBT", "wait 30", "tap e_goHelpBT", "wait 100", "tap e_goHelpBT", "wait 100", "tap e_start20PtBT", "wait 100", "dump");
		Assert.Contains("request POST /api/raid/attack/2/8/ 200", lines);
		Assert.Contains("popup bpObject", lines);
		Assert.Contains("text lwfObject text_bp: 0/3", lines);
		Assert.Contains("text lwfObject text_comment: Use a stone to recover your BP.", lines);
	}
}
