using Xunit;

// J7, J16, J17, J18, J19: gacha, present box, login bonus calendar, shop and serial code, each
// reached from the home screen as a player does.
[Collection("Engine")]
public class ShopAndRewardsTests : PlayerRun
{
	public ShopAndRewardsTests()
	{
		// A process starts with the player's status not yet loaded; an earlier test's run left it
		// marked loaded (a static), so the home would not ask for it.
		typeof(MUserCore).GetProperty("isInit").SetValue(null, false);
		Play("tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900");
		// The news opens on the session's first home visit once no movie holds it back; the
		// player closes it.
		if (lines.Contains("popup news(Clone)")) {
			Play("tap e_closeBT", "wait 30");
		}
	}

	// J17: the global menu (open on any screen but home) leads to the calendar; the days the
	// server counts are stamped.
	[Fact]
	public void LoginBonusCalendarStampsTheDaysCounted()
	{
		Play("tap e_presentBT", "wait 60", "tap e_menuBT", "wait 30", "tap e_u_loginBonusBT", "wait 60");
		Assert.Contains("request POST /api/loginbonus/stamp/ 200", lines);
		Assert.Contains("level loginBonusList", lines);
		Assert.Contains("text lwfObject text_month: 12", Dumped());
		LWFParts sheet = ((LoginBonusListScene)UnityEngine.Object.FindObjectOfType(typeof(LoginBonusListScene))).lwfParts;
		LWF.Movie third = sheet.lwfSearchMovieInstance("stamp3"), fourth = sheet.lwfSearchMovieInstance("stamp4");
		Assert.Equal(third.SearchFrame("stamp_done"), third.currentFrame);
		Assert.Equal(fourth.SearchFrame("none"), fourth.currentFrame);
	}

	// J19: an empty code is refused by the game; a typed code is sent to the campaign and its
	// rewards pop up.
	[Fact]
	public void SerialCodeIsSentOnlyOnceTypedAndItsRewardPopsUp()
	{
		Play("tap e_presentBT", "wait 60", "tap e_menuBT", "wait 30", "tap e_u_serialCodeBT", "wait 60", "tap e_inputOkBT", "wait 20");
		Assert.Contains("request GET /api/serialcode/list 200", lines);
		Assert.Contains("text lwfObject text_notify: Please enter a serial code.", Dumped());
		Assert.DoesNotContain(lines, line => line.Contains("/serialcode/pick"));
		Play("tap e_inputTxtBT", "type ABCD1234", "tap e_inputOkBT", "wait 30");
		Assert.Contains("request POST /api/serialcode/pick/1 200", lines);
		Assert.Contains("popup PopupGetReward(Clone)", lines);
		Assert.Contains("text lwfObject text_title: You got a reward!", Dumped());
	}
}
