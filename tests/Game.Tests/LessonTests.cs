using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// J15 (homework): from the home screen as a player goes, against the server stand-in on a free port.
[Collection("Engine")]
public class LessonTests : IDisposable
{
	readonly WebApplication server = GameServer.Program.Start("http://127.0.0.1:0");
	readonly List<string> lines = new List<string>();

	public LessonTests()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Urls.First());
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
		EngineHost.Output = lines.Add;
		Player.Program.Boot();
		foreach (string step in new[] { "wait 60", "tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900" }) {
			Player.Program.Run(step);
		}
	}

	public void Dispose()
	{
		foreach (GameObject go in EngineHost.AllObjects.Reverse().ToArray()) {
			UnityEngine.Object.Destroy(go);
		}
		EngineHost.Frame();
		EngineHost.Reset();
		EngineHost.Output = Console.WriteLine;
		server.DisposeAsync().AsTask().Wait();
	}

	// The side menu's homework button lists the tasks, completed first; a completed task's reward
	// is taken and its popup names it.
	[Fact]
	public void HomeworkListsTasksAndTakesACompletedOnesReward()
	{
		foreach (string step in new[] { "tap e_homeworkBT", "wait 60" }) {
			Player.Program.Run(step);
		}
		Assert.Equal("subject", SceneManager.instance.getCurrentSceneName());
		SubjectScene scene = (SubjectScene)UnityEngine.Object.FindObjectOfType(typeof(SubjectScene));
		Assert.Equal(1, scene.subjects[0]["subject"]["id"].ToInt());
		Player.Program.Run("tap e_item_BT");
		Assert.Contains("request POST /api/subject/take 200", lines);
		Assert.Contains("popup Popup.PopUpTaskDetail", lines);
		Assert.True(scene.subjects[0]["is_take"].ToBoolean());
	}
}
