using Xunit;

// The levels no code changes scene to, opened by name on the data folder of a run to the home
// screen (its master data): the popup test's held Space key scales its popup, the boss battle
// prototype starts with its boss (Resources/boss.json) and its six cards.
public class TestLevelTests : PlayerRun
{
	[Fact]
	public void PopupTestAndBossBattleOpenByName()
	{
		Play(ToHome);
		Reopen("PopupTest");
		Play("wait 5", "dump", "key Space", "dump");
		Reopen("BossBattle");
		Play("wait 30", "dump");
		var run = string.Join("\n", lines);
		Assert.Contains("level PopupTest\npopup Popup\nlevel PopupTest\npopup Popup\nlevel PopupTest\npopup Popup\ntween iTweenScale Popup", run);
		Assert.Contains("text lwfObject text_subjectName: Math testLv.1", run);
		Assert.Equal(6, lines.FindAll(l => l == "text lwfObject text_hp: 30/30").Count);
	}
}
