using Xunit;

// J2 (lesson quest) and J11 (skill tree): reached from the home screen's global menu, against the
// server stand-in.
public class K1Tests : PlayerRun
{
	public K1Tests()
	{
		Play("tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900", "tap e_menuBT");
	}

	// The quest button opens the lesson quest list: the day's school and its characters.
	[Fact]
	public void LessonQuestListsTheDaysCharacters()
	{
		Play("tap e_u_questBT", "wait 60", "dump");
		Assert.Contains("level questSelect", lines);
		Assert.Contains("text lwfObject _root.questTitleMC:text_missionTitle: North Academy", lines);
		Assert.Contains("text lwfObject text_name: Aoi", lines);
	}

	// A lesson skill's acquire popup spends a point; the server's answer shows the new level.
	[Fact]
	public void SkillTreeAcquiresALessonSkillLevel()
	{
		Play("tap e_u_playerSkillBT", "wait 60", "tap e_playerSkillBT", "wait 30", "tap e_skillListBT", "wait 10",
			"tap e_okBT", "wait 30", "dump");
		Assert.Contains("request POST /api/player/skill/acquire/level 200", lines);
		Assert.Contains("popup popupGetSkillResult", lines);
		Assert.Contains("text lwfObject text_lessonSkillPt: 2 pt", lines);
	}
}
