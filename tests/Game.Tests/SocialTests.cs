using System.Linq;
using Xunit;

// J20, J21, J22, J24, J30, J31, J32: the player's taps from the home screen (the connect menu or
// the global menu) reach each screen, which sends its request to the server stand-in and shows
// the answer.
public class SocialTests : PlayerRun
{
	public SocialTests()
	{
		Play("tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900");
	}

	[Fact]
	public void FriendsScreenLoadsTheFriendList()
	{
		Play("tap e_underMenuConnectBT", "tap e_connectFriendBT", "wait 60", "dump");
		Assert.Contains("request GET /api/friend/list/ 200", lines);
		Assert.Contains("text lwfObject text_sort: Level: high first", lines);
	}

	[Fact]
	public void GreetingsScreenLoadsTheGreetingList()
	{
		Play("tap e_underMenuConnectBT", "tap e_connectGreetingBT", "wait 60");
		Assert.Contains("request GET /api/greet/list/0/10/ 200", lines);
		Assert.Contains("level blessList", lines);
	}

	[Fact]
	public void ReferralShowsTheCodeAndAcceptsAFriendsCode()
	{
		Play("tap e_underMenuConnectBT", "tap e_connectInvitationBT", "wait 60",
			"tap e_inputTxtBT", "type CD34", "tap e_inputOkBT", "wait 30", "dump");
		Assert.Contains("text lwfObject text_myCode: AB12", lines);
		Assert.Contains("request POST /api/referral/accept 200", lines);
		Assert.Contains("text lwfObject text_title: Invitation accepted", lines);
	}

	[Fact]
	public void MyStatusShowsThePlayersDetails()
	{
		Play("tap e_menuBT", "tap e_u_playerStatusBT", "wait 60", "dump");
		Assert.Contains("request GET /api/player/detail/ 200", lines);
		Assert.Contains("text lwfObject text_title: New student", lines);
		Assert.Contains("text lwfObject text_pvpTotalScore: 5 wins", lines);
	}

	[Fact]
	public void OptionsShowTheTransferCodeAndPushSettings()
	{
		Play("tap e_menuBT", "tap e_u_settingBT", "wait 60", "dump");
		Assert.Contains("request GET /api/device/setting/index/ 200", lines);
		Assert.Contains("text lwfObject text_shift: A1B2-C3D4-E5F6", lines);
		Assert.Contains("text lwfObject text_notice: AP recovered", lines);
	}

	[Fact]
	public void HelpAndRecommendedAppsOpenWithoutARequest()
	{
		Play("tap e_menuBT", "tap e_u_helpBT", "wait 60", "tap e_menuBT", "tap e_u_recommendBT", "wait 60");
		Assert.Contains("level help", lines);
		Assert.Contains("level recommendApp", lines);
	}
}
