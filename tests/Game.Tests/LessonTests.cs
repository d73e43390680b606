using Xunit;

// J15 (homework): from the home screen as a player goes, against the server stand-in.
[Collection("Engine")]
public class LessonTests : PlayerRun
{
	// The side menu's homework button lists the tasks, completed first; a completed task's reward
	// is taken and its popup names it.
	[Fact]
	public void HomeworkListsTasksAndTakesACompletedOnesReward()
	{
		Play("tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900", "tap e_homeworkBT", "wait 60");
		Assert.Equal("subject", SceneManager.instance.getCurrentSceneName());
		SubjectScene scene = (SubjectScene)UnityEngine.Object.FindObjectOfType(typeof(SubjectScene));
		Assert.Equal(1, scene.subjects[0]["subject"]["id"].ToInt());
		Play("tap e_item_BT");
		Assert.Contains("request POST /api/subject/take 200", lines);
		Assert.Contains("popup Popup.PopUpTaskDetail", lines);
		Assert.True(scene.subjects[0]["is_take"].ToBoolean());
	}
}
