using Xunit;

// J7, J16, J17, J18, J19: gacha, present box, login bonus calendar, shop and serial code, each
// reached from the home screen as a player does.
public class ShopAndRewardsTests : PlayerRun
{
	public ShopAndRewardsTests()
	{
		// Home; the present box (a side-menu screen) shows the global menu, which home hides.
		Play("tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900", "tap e_presentBT", "wait 60", "tap e_menuBT", "wait 30");
	}

	// J17: the calendar shows the month of the server's stamp answer.
	[Fact]
	public void LoginBonusCalendarShowsTheMonthStamped()
	{
		Play("tap e_u_loginBonusBT", "wait 60", "dump");
		Assert.Contains("request POST /api/loginbonus/stamp/ 200", lines);
		Assert.Contains("level loginBonusList", lines);
		Assert.Contains("text lwfObject text_month: 12", lines);
	}

	// J19: the screen shows the campaign the server lists, ready for a code.
	[Fact]
	public void SerialCodeScreenShowsTheListedCampaign()
	{
		Play("tap e_u_serialCodeBT", "wait 60", "dump");
		Assert.Contains("request GET /api/serialcode/list 200", lines);
		Assert.Contains("level serialCode", lines);
		Assert.Contains("text lwfObject text_cautionTxt: Enter your serial code.", lines);
	}
}
