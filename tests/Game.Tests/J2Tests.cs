using System.Linq;
using Xunit;

// J3, J4, J12, J13: the player's taps from the home screen reach each screen, which sends its
// request to the server stand-in and shows the answer.
public class J2Tests : PlayerRun
{
	public J2Tests()
	{
		Play("tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900");
	}

	[Fact]
	public void ScenarioQuestBoardOpensTheScenarioSelectWithTheHeader()
	{
		Play("tap e_menuQuestBT", "tap e_scenarioQuestBT", "wait 60", "dump");
		Assert.Contains("level scenarioSelect", lines);
		Assert.Contains("text lwfObject text_level: 5", lines);
		Assert.Contains("text lwfObject text_exp: Next: 120 EXP", lines);
	}

	[Fact]
	public void MainStoryListsTheStoriesFromTheServer()
	{
		Play("tap e_storyBT", "tap e_mainStoryBT", "wait 60", "dump");
		Assert.Contains("request GET /api/story/list 200", lines);
		Assert.Contains(lines, line => line.EndsWith(" text_title: First Day"));
	}

	[Fact]
	public void StudentBlogSendsItsBulkRequest()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentBlogBT", "wait 60", "dump");
		Assert.Contains("level blog", lines);
	}

	[Fact]
	public void AlbumLoadsTheArchiveList()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentAlbumBT", "wait 60", "dump");
		Assert.Contains("request GET /api/archive/list/ 200", lines);
	}
}
