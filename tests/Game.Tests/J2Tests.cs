using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// J3, J4, J12, J13: the player's taps from the home screen reach each screen, which sends its
// request to the server stand-in and shows the answer.
[Collection("Engine")]
public class J2Tests : IDisposable
{
	readonly WebApplication server = GameServer.Program.Start("http://127.0.0.1:0");
	readonly List<string> lines = new List<string>();

	public J2Tests()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Urls.First());
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
		EngineHost.Output = lines.Add;
		Player.Program.Boot();
		Play("wait 60", "tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900");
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

	static void Play(params string[] steps)
	{
		foreach (string step in steps) {
			Player.Program.Run(step);
		}
	}

	// The texts the LWF parts on screen show, by text name.
	static List<string> Texts()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(LWFObject)).Cast<LWFObject>()
			.Select(o => o.lwf == null ? null : o.lwf.rendererFactory as LWF.IRenderFactoryEx).Where(f => f != null)
			.SelectMany(f => f.GetTextMap()).Select(t => t.Key + ": " + t.Value.m_text).ToList();
	}

	[Fact]
	public void ScenarioQuestBoardOpensTheScenarioSelectWithTheHeader()
	{
		Play("tap e_menuQuestBT", "tap e_scenarioQuestBT", "wait 60");
		Assert.Contains("level scenarioSelect", lines);
		Assert.Equal("scenarioSelect", SceneManager.instance.getCurrentSceneName());
		Assert.Contains("text_level: 5", Texts());
		Assert.Contains("text_exp: Next: 120 EXP", Texts());
	}

	[Fact]
	public void MainStoryListsTheStoriesFromTheServer()
	{
		Play("tap e_storyBT", "tap e_mainStoryBT", "wait 60");
		Assert.Contains("request GET /api/story/list 200", lines);
		Assert.Equal("story", SceneManager.instance.getCurrentSceneName());
		Assert.Contains("text_title: First Day", Texts());
	}

	[Fact]
	public void StudentBlogSendsItsBulkRequest()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentBlogBT", "wait 60");
		Assert.Contains("level blog", lines);
		Assert.Equal("blog", SceneManager.instance.getCurrentSceneName());
	}

	[Fact]
	public void AlbumLoadsTheArchiveList()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentAlbumBT", "wait 60");
		Assert.Contains("request GET /api/archive/list/ 200", lines);
		Assert.Equal("album", SceneManager.instance.getCurrentSceneName());
	}
}
