using Xunit;

// J5, J6, J25: from the home screen as a player goes, against the server stand-in.
public class RaidPvpRankingTests : PlayerRun
{
	public RaidPvpRankingTests()
	{
		Play("tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900");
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
}
