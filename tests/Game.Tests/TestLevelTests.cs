using Xunit;

// The levels no code changes scene to, opened by name on the data folder of a run to the home
// screen (its master data): the popup test's held Space key scales its popup, the boss battle
// prototype starts with its boss (Resources/boss.json) and its six cards, which attack when tapped
// before the boss's turn.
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
		// Six taps on a deck (the start gives each to the first deck), as many as the members: six
		// attacks, then the boss's turn.
		for (int i = 0; i < 6; i++) {
			Play("tap deckBT", "wait 60");
		}
		Play("wait 140", "dump");
		var run = string.Join("\n", lines);
		Assert.Contains("level PopupTest\npopup Popup\nlevel PopupTest\npopup Popup\nlevel PopupTest\npopup Popup\ntween iTweenScale Popup", run);
		Assert.Contains("text lwfObject text_subjectName: Math testLv.1", run);
		Assert.Equal(6, lines.FindAll(l => l == "text lwfObject text_hp: 30/30").Count);
		Assert.Contains("text lwfObject _root.lineWindow:text_lineWindowRed: A hard question!", run);
		Assert.Equal(6, lines.FindAll(l => l == "text lwfObject text_hp: 20/30").Count);
	}
}
