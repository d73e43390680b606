using System.Linq;
using Xunit;

// J0 and J1, and the rules they rest on: the game as a player runs it, from the title.
public class StartTests : PlayerRun
{
	// Start, consent, the starter package and master data, then the home screen with the player's
	// status, which reaches the game only through the answers' interrupt events; with no raid to
	// help in, the raid help button is hidden.
	[Fact]
	public void TitleStartConsentAndDownloadsReachTheHomeScreen()
	{
		Play(ToHome);
		Play("dump", "tap e_missionHelpBT", "wait 30");
		Assert.DoesNotContain("level raidGoHelp", lines);
		Assert.Contains("request GET /data/latest/shop.product 200", lines);
		Assert.Contains("level userHome", lines);
		Assert.Contains("text lwfObject text_level: 5", lines);
		Assert.Contains("text lwfObject text_ap: 18/20", lines);
		Assert.Contains("text UserHomeFeedItemParts(Clone).0 text: Welcome to the stand-in server.", lines);
		Assert.Contains("text UserHomeFeedItemParts(Clone).1 text: A classmate cleared a lesson.", lines);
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
