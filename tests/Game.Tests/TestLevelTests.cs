using System.Linq;
using Xunit;

// The levels no code changes scene to, opened by name on the data folder of a run to the home
// screen (its master data): the popup test's held Space key scales its popup, the boss battle
// prototype starts with its boss (Resources/boss.json) and its six cards, which attack when tapped
// before the boss's turn, twice (the boss's first skill, allowed two uses, both times); the present
// box test's check boxes act each on its own; the test part follows a drag.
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
		// A tap on each of the six decks (a tapped deck is off until the boss's turn): six attacks,
		// then the boss's turn.
		for (int i = 0; i < 6; i++) {
			Play("tap deckBT " + i, "wait 60");
		}
		Play("wait 140", "dump");
		// A second round: the boss's first skill, used once, is still under its limit of two.
		for (int i = 0; i < 6; i++) {
			Play("tap deckBT " + i, "wait 60");
		}
		Play("wait 140", "dump");
		// The second check box only logs its name; the first opens the shop.
		Reopen("PresentBoxTest");
		Play("tap checkedBT 1", "wait 30", "dump", "tap checkedBT 0", "wait 100");
		// The draggable part follows the finger through the game's main camera.
		Reopen("TestParts");
		Play("tap part", "wait 30", "drag part 200 100", "dump");
		var run = string.Join("\n", lines);
		Assert.Contains("level PopupTest\npopup Popup\nlevel PopupTest\npopup Popup\nlevel PopupTest\npopup Popup\ntween iTweenScale Popup", run);
		Assert.Contains("text lwfObject text_subjectName: Math testLv.1", run);
		Assert.Contains("text lwfObject text_hp: 30/30", lines);
		Assert.Contains("text lwfObject _root.lineWindow:text_lineWindowRed: A hard question!", run);
		// The boss's attack picks its targets at random (BossBattleUtils.GetRandom): some are hit.
		Assert.Contains("text lwfObject text_hp: 20/30", lines);
		Assert.Equal(2, lines.Count(l => l == "text lwfObject _root.lineWindow:text_lineWindowRed: A hard question!"));
		Assert.DoesNotContain(lines, l => l.EndsWith("A pop quiz!"));
		Assert.Matches("level PresentBoxTest\nlevel PresentBoxTest\n(request .*\n)*level shop", run);
		Assert.Contains("part part at 166.85934, 83.42967", lines);
	}
}
