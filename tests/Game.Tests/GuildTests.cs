using Xunit;

// J26, J27: the home screen's guild button; the guild check sends a player without a guild to the
// free guild screen, whose search lists the server's guilds and sends a join request.
public class GuildTests : PlayerRun
{
	public GuildTests()
	{
		Play(ToHome);
	}

	[Fact]
	public void GuildButtonWithoutAGuildSearchesAndAppliesToJoin()
	{
		Play("tap e_menuGuildBT", "wait 60", "tap e_freeSearchBT", "wait 30", "tap e_searchGuildBT", "wait 20", "tap e_okBT", "wait 30", "dump", "tap e_applyGuildBT", "wait 30", "dump");
		Assert.Contains("level freeGuild", lines);
		Assert.Contains("request POST /api/guild/other/search/ 200", lines);
		Assert.Contains("text lwfObject text_guildName: Tea Club", lines);
		Assert.Contains("request POST /api/guild/other/request/join/ 200", lines);
		Assert.Contains("text lwfObject text_notify: Your join request was sent.", lines);
	}
}

// J26: a guild leader's guild button opens the guild top, whose board tab lists the posts and
// posts a typed message.
public class GuildMemberTests : PlayerRun
{
	public GuildMemberTests() : base("guild")
	{
		Play(ToHome);
	}

	[Fact]
	public void GuildButtonOpensTheGuildTopAndItsBoardTakesAPost()
	{
		Play("tap e_menuGuildBT", "wait 200", "dump", "tap e_tabBoardBT", "wait 30", "tap e_contributeBT", "wait 20", "tap e_inputContributeBT", "wait 5", "type See you there!", "wait 10", "dump", "tap e_okBT", "wait 30");
		Assert.Contains("level guildTop", lines);
		Assert.Contains("text lwfObject text_traditionComment: We meet after class.", lines);
		Assert.Contains("text lwfObject text_boardComment: Practice is on Friday.", lines);
		Assert.Contains("text lwfObject text_inputContribute: See you there!", lines);
		Assert.Contains("request POST /api/guild/bbs/post/ 200", lines);
	}
}
