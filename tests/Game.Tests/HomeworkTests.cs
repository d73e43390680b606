using System.Linq;
using Xunit;

// J15 (homework): from the home screen as a player goes, against the server stand-in.
public class HomeworkTests : PlayerRun
{
	// The side menu's homework button lists the tasks, completed first, under its guide; a completed task's reward
	// is taken and its popup names it; its close button closes it, and the second row's task, not
	// yet completed, jumps to its scene (the lesson quest).
	[Fact]
	public void HomeworkListsTasksAndTakesACompletedOnesReward()
	{
		Play(ToHome);
		Play("tap e_homeworkBT", "wait 60", "dump",
			"tap e_item_BT", "dump", "tap e_closeBT", "wait 30", "tap e_item_BT 1", "wait 30");
		Assert.Contains("level subject", lines);
		Assert.Contains("text lwfObject text_questName: Open the first quest", lines);
		Assert.Contains("text lwfObject text_guide: Finish homework to get rewards.", lines.Take(lines.IndexOf("request POST /api/subject/take 200")));
		Assert.Contains("request POST /api/subject/take 200", lines);
		Assert.Contains("popup Popup.PopUpTaskDetail", lines);
		Assert.Contains(lines, line => line.EndsWith("text_Comment2: You got Star Orb x10."));
		Assert.Contains("level questSelect", lines);
	}
}
