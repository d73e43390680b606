using System.Linq;
using Xunit;

// J5, J6, J25: from the home screen as a player goes, against the server stand-in.
public class RaidPvpRankingTests : PlayerRun
{
	public RaidPvpRankingTests()
	{
		Play(ToHome);
	}

	// The home's mission opens the raid's prepare screen; the free start attacks the boss and the
	// battle shows it.
	[Fact]
	public void RaidMissionAttacksTheBoss()
	{
		Play("tap e_missionOccurringBT", "wait 60", "tap e_okBT", "tap e_startFreePtBT", "wait 200", "dump");
		Assert.Contains("request POST /api/raid/attack/3/7/ 200", lines);
		Assert.Contains("level raidBattle", lines);
		Assert.Contains("text lwfObject text_bossName: Aoi", lines);
		Assert.Contains("text lwfObject text_bossHpDefault: 571/1000", lines);
	}

	// The home's PvP button lists the rivals; a rival's fight button opens the prepare screen with
	// that rival, and its start sends the battle, which goes on to the result (the home-to-PvP
	// change runs about 120 frames, so a tap before it ends is dropped by the game).
	[Fact]
	public void PvpRivalIsFought()
	{
		Play("tap e_menuPvpBT", "wait 200", "tap e_fightBT", "wait 200", "dump", "tap e_startBT", "wait 100", "dump");
		Assert.Contains("request GET /api/battle/restbonustime/ 200", lines);
		Assert.Contains("text lwfObject text_rivalName: Rival", lines);
		Assert.Contains("text lwfObject text_rivalRecord: 3W 1L", lines);
		Assert.Contains("request POST /api/battle/execute/ 200", lines);
		Assert.Contains("level pvpBattle", lines);
		Assert.Contains("level pvpResult", lines);
		Assert.Contains("text lwfObject text_pt: 15 pt", lines);
	}

	// The Connect menu's ranking opens the weekly ranking on its player tab, which sends its bulk
	// request (the players' status by a reference into the ranking) and lists the ranked player;
	// the last page has no next-20 button.
	[Fact]
	public void WeeklyRankingListsTheRankedPlayers()
	{
		Play("tap e_connectRankingBT", "wait 200", "dump", "tap e_next20BT", "wait 60");
		Assert.Contains("level ranking", lines);
		Assert.Single(lines.SkipWhile(line => line != "level ranking"), "request POST /api/bulk/ 200");
		Assert.Contains("text lwfObject text_playerRanking_name: Rival", lines);
		Assert.Contains("text lwfObject text_playerRanking_pt: 900 pt", lines);
	}
}
