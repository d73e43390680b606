using Xunit;

// J29: a new account (the server's "newaccount" data: device verify answers start without
// continue) plays the tutorial from the title to the home screen.
public class TutorialTests : PlayerRun
{
	public TutorialTests() : base("newaccount")
	{
	}

	// The opening story, the second character chosen, the gacha's reveal and result, two lessons
	// with the rest time's question between them, the area boss and its battle, a typed nickname,
	// the clear reward, then home.
	[Fact]
	public void NewAccountPlaysTheTutorialToTheHomeScreen()
	{
		Play(ToHome);
		Play("tap e_nextBT", "tap e_nextBT", "wait 150", "tap touchArea", "wait 120", "tap touchArea", "wait 30",
			"tap e_choice2BT", "wait 30", "dump", "tap e_okBT", "wait 30", "tap touchArea", "tap touchArea", "wait 200",
			"tap nextBT", "wait 60", "tap nextBT", "wait 60", "tap nextBT", "wait 100", "dump",
			// The result, then the first lesson: its title, the first student's cheer, the question.
			"tap touchArea", "wait 30", "tap e_nextBT", "wait 200", "tap TouchArea", "wait 200", "tap touchArea", "wait 300",
			"tap touch", "wait 100", "tap touchArea", "wait 10", "tap touchArea", "wait 600", "tap touch", "wait 300",
			// The rest time's question answered, then the second lesson with its bond boost.
			"tap touchArea", "wait 150", "tap e_choice1BT", "wait 60", "tap touchArea", "wait 60", "tap touchArea", "wait 200",
			"tap TouchArea", "wait 300", "tap touch", "wait 200", "tap touchArea", "wait 600", "dump",
			"tap e_areaBossNextBT", "wait 600", "tap e_winBT", "wait 200",
			"tap touchArea", "wait 30", "tap e_inputNameBT", "wait 10", "type Mika", "wait 10", "dump",
			"tap e_okBT", "wait 60", "tap e_okBT", "wait 300");
		Assert.Contains("text lwfObject text_confirm: Guide Hana?", lines);
		Assert.Contains("request POST /api/player/tutorial/ 200", lines);
		Assert.Contains("text lwfObject text_name: Aoi [N]", lines);
		Assert.Contains("level tutorialQuestRestTime", lines);
		Assert.Contains("text lwfObject text_lessonNum: Period 2", lines);
		Assert.Contains("text lwfObject text_tutorial: A rival has appeared! Let's take her on.", lines);
		Assert.Contains("level raidBattle", lines);
		Assert.Contains("text lwfObject text_inputNameNotice: Mika", lines);
		int reward = lines.IndexOf("popup PopupGetReward(Clone)");
		Assert.True(reward > 0 && lines.IndexOf("request POST /api/user/data/set/START_PARAM 200", reward) > reward);
		Assert.True(lines.LastIndexOf("level userHome") > reward);
	}
}
