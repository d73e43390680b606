using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// J0 and the rules it rests on: the game as a player runs it, from the title, against the server
// stand-in on a free port.
[Collection("Engine")]
public class StartTests : IDisposable
{
	readonly WebApplication server = GameServer.Program.Start("http://127.0.0.1:0");
	readonly List<string> lines = new List<string>();

	public StartTests()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Urls.First());
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
		EngineHost.Output = lines.Add;
		Player.Program.Boot();
		Player.Program.Run("wait 60");
	}

	public void Dispose()
	{
		EngineHost.Reset();
		EngineHost.Output = Console.WriteLine;
		server.DisposeAsync().AsTask().Wait();
	}

	[Fact]
	public void TitleStartConsentAndDownloadsReachTheHomeScreen()
	{
		foreach (string step in new[] { "tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900" }) {
			Player.Program.Run(step);
		}
		Assert.Contains("request GET /data/latest/shop.product 200", lines);
		Assert.Contains("level userHome", lines);
		Assert.Equal("userHome", SceneManager.instance.getCurrentSceneName());
	}

	// A code shorter than six characters is refused by the game without a request; six are sent.
	[Fact]
	public void TransferCodeIsSentOnlyWithSixCharacters()
	{
		foreach (string step in new[] { "tap e_inheritingBT", "tap e_editBT", "type ABCDE", "tap e_registBT" }) {
			Player.Program.Run(step);
		}
		Assert.True(PopupManager.instance.showedErrorPopup());
		Assert.DoesNotContain(lines, line => line.Contains("/device/migrate"));
		foreach (string step in new[] { "tap e_inheritingBT", "tap e_editBT", "type ABCDEF", "tap e_registBT" }) {
			Player.Program.Run(step);
		}
		Assert.Contains("request POST /device/migrate 200", lines);
	}

	// The player's status reaches MUser only through the answer's interrupt events.
	[Fact]
	public void StatusRefreshFillsTheUserFromInterruptEvents()
	{
		MUserCore core = Singleton<MUserCore>.instance;
		Player.Program.Run("wait 10");
		Assert.Contains("request POST /api/bulk/ 200", lines);
		Assert.Equal("Player", core.Data["nickname"].ToString());
		Assert.Equal(20, core.Data["max_activity_point"].ToInt());
		Assert.True(core.Data["wallet"].Contains("balance"));
	}
}
