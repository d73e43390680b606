using Xunit;

// J29: a new account (the server's "newaccount" data: device verify answers start without
// continue) plays the tutorial from the title.
public class TutorialTests : PlayerRun
{
	public TutorialTests() : base("newaccount")
	{
	}

	// The opening story leads to the character choice; choosing posts it and shows the gacha.
	[Fact]
	public void NewAccountChoosesItsFirstCharacter()
	{
		Play(ToHome);
		Play("tap e_nextBT", "tap e_nextBT", "wait 150",
			"tap touchArea", "wait 120", "tap touchArea", "wait 30", "tap e_choice1BT", "wait 30", "dump",
			"tap e_okBT", "wait 30", "tap touchArea", "tap touchArea", "wait 200", "dump");
		Assert.Contains("request GET /data/resource/latest/story_9999999_01 200", lines);
		Assert.Contains("level storyPlayer", lines);
		Assert.Contains("level tutorial", lines);
		Assert.Contains("text lwfObject text_confirm: Guide Aoi?", lines);
		Assert.Contains("request POST /api/player/tutorial/ 200", lines);
		Assert.Contains("text MovieInstance.1 _root.windowMC:text_result: Aoi [N] (Normal) joined your class!", lines);
	}
}
