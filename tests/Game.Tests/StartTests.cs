using System.Linq;
using Xunit;

// J0 and J1, and the rules they rest on: the game as a player runs it, from the title.
public class StartTests : PlayerRun
{
	// Start, consent, the starter package and master data, then the home screen with the player's
	// status, which reaches the game only through the answers' interrupt events.
	[Fact]
	public void TitleStartConsentAndDownloadsReachTheHomeScreen()
	{
		Play(ToHome);
		Play("wait 60", "dump", "tap e_feedBT", "wait 30", "dump", "tap e_everyoneActionBT 1", "wait 60");
		Assert.Contains("request GET /data/latest/shop.product 200", lines);
		Assert.Contains("level userHome", lines);
		Assert.Contains("text lwfObject text_level: 5", lines);
		Assert.Contains("text lwfObject text_ap: 18/20", lines);
		Assert.Contains("text lwfObject text_friendNum: 2/20", lines);
		// With the news popup closed, the character's first motion says its line.
		Assert.Contains("text lwfObject text_balloonSerif: Shall we study together?", lines);
		Assert.Contains("text UserHomeFeedItemParts(Clone).0 text: Welcome to the stand-in server.", lines);
		Assert.Contains("text UserHomeFeedItemParts(Clone).2 text: A classmate cleared a lesson.", lines);
		// The feed popup lists the classmates' actions; the second jumps to its scene.
		Assert.Contains("popup Popup.LWFParts.userHomeFeedPopUp", lines);
		Assert.Contains("text lwfObject text_detail: A classmate got a new card.", lines);
		Assert.Contains("level cardList", lines);
	}

	// A banner hands its parameter to its scene: the story list's main stories.
	[Fact]
	public void HomeBannerOpensTheStoryListWithItsParameter()
	{
		Play(ToHome);
		Play("tap e_subBannerBT", "wait 60", "dump");
		Assert.Contains("level story", lines);
		Assert.Contains("text lwfObject text_title: First Day", lines);
	}

	// The consent popup's texts come from the server once; a second read is the game's own copy.
	[Fact]
	public void ConsentTextsAreFetchedOnceAndShown()
	{
		Play("tap e_startBT", "wait 100", "tap e_readBT", "wait 30", "tap e_privacyPolicyBT", "wait 30", "dump", "tap e_readBT", "wait 30", "dump");
		Assert.Single(lines, line => line == "request GET /data/usage_agreement 200");
		Assert.Contains("text TextParts(Clone).0 text: Privacy policy of the stand-in server: nothing is kept but what the game saves.", lines);
		Assert.Equal("text TextParts(Clone).0 text: Terms of use of the stand-in server: a plain text for the consent popup.", lines.Last(line => line.StartsWith("text TextParts")));
	}

	// A code shorter than six characters is refused by the game without a request; six are sent.
	[Fact]
	public void TransferCodeIsSentOnlyWithSixCharacters()
	{
		Play("tap e_inheritingBT", "tap e_editBT", "type ABCDE", "tap e_registBT", "dump",
			"tap e_okBT", "tap e_inheritingBT", "tap e_editBT", "type ABCDEF", "tap e_registBT");
		Assert.Contains("text lwfObject text_notify: The transfer code is too short.", lines);
		Assert.Single(lines, line => line.Contains("/device/migrate"));
		Assert.Contains("request POST /device/migrate 200", lines);
	}
}

// J1 at the start of a week (the newweek data): the login bonus movie, its next-day preview and
// the last week's ranking movie, which goes on to the ranking announcement, its player's reward picked;
// the ranking's guild tab then names its guilds, a row opening its guild's page.
public class NewWeekTests : PlayerRun
{
	public NewWeekTests() : base("newweek")
	{
	}

	[Fact]
	public void LoginBonusAndWeeklyRankingMoviesPlayToTheAnnouncement()
	{
		Play("tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900", "dump", "tap e_loginEndBT", "wait 10", "dump", "tap e_loginEndBT", "wait 60", "tap e_next_urlBT", "wait 150", "dump", "tap e_getRewardPlayerBT", "wait 60", "dump",
			"tap e_menuBT", "wait 30", "tap e_u_shopBT", "wait 200", "tap e_returnBT", "wait 300", "dump",
			"tap e_closeBT", "wait 30", "tap e_connectRankingBT", "wait 200", "tap e_tabGuildRankingBT", "wait 60", "dump", "tap e_guildDetailBT 1", "wait 100");
		Assert.Contains("text MovieInstance.1 text_comment: Day 3 of your visits: Aoi [N] x1 for you!", lines);
		Assert.Contains("text MovieInstance.1 text_comment: Tomorrow: Diary page 2 x2.", lines);
		Assert.Contains("level rankingAnnounce", lines);
		Assert.Contains("text lwfObject text_playerRanking: No. 12", lines);
		// Home again the same day: the bonus was received, the news popup opens in its place.
		Assert.Single(lines, l => l.EndsWith(" text_comment: Day 3 of your visits: Aoi [N] x1 for you!"));
		Assert.Contains("popup news(Clone)", lines.Skip(lines.IndexOf("level shop")));
		// The player's reward picked: the one its place lists.
		Assert.Contains("text TextParts(Clone).0 text: Diary page 1 x1", lines);
		Assert.Contains("text lwfObject text_guildRanking_name: Study Club", lines);
		Assert.Contains("text lwfObject text_guildRanking_lv: 2", lines);
		Assert.Contains("request GET /api/guild/other/index/6 200", lines);
	}
}
