using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// J5, J6, J25: from the home screen as a player taps, against the server stand-in on a free port.
[Collection("Engine")]
public class RaidPvpRankingTests : IDisposable
{
	readonly WebApplication server = GameServer.Program.Start("http://127.0.0.1:0");
	readonly List<string> lines = new List<string>();

	public RaidPvpRankingTests()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Urls.First());
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
		EngineHost.Output = lines.Add;
		Player.Program.Boot();
		Run("wait 60", "tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900");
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

	static void Run(params string[] steps)
	{
		foreach (string step in steps) {
			Player.Program.Run(step);
		}
	}

	// The last text NAME that the screen's LWF movies show (as the player's dump lists them).
	static string Text(string name)
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(LWFObject)).Cast<LWFObject>()
			.Select(o => o.lwf == null ? null : o.lwf.rendererFactory as LWF.IRenderFactoryEx).Where(f => f != null)
			.SelectMany(f => f.GetTextMap()).Where(t => t.Key == name).Select(t => t.Value.m_text).LastOrDefault();
	}

	// The home's mission opens the raid's prepare screen.
	[Fact]
	public void RaidMissionOpensThePrepareScreen()
	{
		Run("tap e_missionOccurringBT", "wait 100", "tap e_okBT");
		Assert.Contains("level raidPrepare", lines);
	}

	// The home's PvP button shows the rival list and the player's record and ranking.
	[Fact]
	public void PvpTopShowsRivalsAndRecord()
	{
		Run("tap e_menuPvpBT", "wait 100");
		Assert.Equal("pvpTop", SceneManager.instance.getCurrentSceneName());
		Assert.Equal("Rival", Text("text_name"));
		Assert.Equal("4W 2L", Text("text_nowRecord"));
	}
}
