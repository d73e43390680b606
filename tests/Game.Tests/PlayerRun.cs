using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Xunit;

// The game as a player runs it: the start (player/) in a process of its own, fed its typed
// commands, against the server stand-in on a free port (the data VARIANT, if any, answering in
// place of the plain data). Its own process, so that no game state outlives a run; a run may go on
// in a new process on the same data folder (Reopen).
[Collection("Engine")]
public abstract class PlayerRun : IDisposable
{
	readonly WebApplication server;
	readonly string dataDir = Directory.CreateTempSubdirectory().FullName;
	Process player;
	readonly List<string> output = new List<string>();
	readonly List<string> exceptions = new List<string>();
	// The errors the game logged (Debug.LogError) on the player's stderr.
	protected readonly List<string> errors = new List<string>();

	protected PlayerRun(string variant = null)
	{
		server = GameServer.Program.Start("http://127.0.0.1:0", variant);
		Open(null);
	}

	// Ends the player once it has run every step given, and starts it again on the same data
	// folder with LEVEL opened by name in place of the title.
	protected void Reopen(string level)
	{
		player.StandardInput.WriteLine("quit");
		player.WaitForExit();
		Open(level);
	}

	void Open(string level)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + (level == null ? "" : " " + level)) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
		};
		start.Environment["GAME_SERVER"] = server.Urls.First();
		start.Environment["GAME_DATA_DIR"] = dataDir;
		player = Process.Start(start);
		player.OutputDataReceived += (sender, line) => { if (line.Data != null) lock (output) output.Add(line.Data); };
		player.ErrorDataReceived += (sender, line) => {
			if (line.Data != null && line.Data.StartsWith("[Exception]")) lock (exceptions) exceptions.Add(line.Data);
			if (line.Data != null && line.Data.StartsWith("[Error]")) lock (errors) errors.Add(line.Data);
		};
		player.BeginOutputReadLine();
		player.BeginErrorReadLine();
		Play("wait 60");
	}

	public void Dispose()
	{
		if (!player.HasExited) {
			player.Kill();
		}
		server.DisposeAsync().AsTask().Wait();
	}

	// The steps from the title to the home screen: start, consent, the downloads, and the news
	// popup that the home screen opens, closed as a player does first.
	protected static readonly string[] ToHome = { "tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900", "tap e_closeBT", "wait 30" };

	// Types the player's steps, one command each.
	protected void Play(params string[] steps)
	{
		foreach (string step in steps) {
			player.StandardInput.WriteLine(step);
		}
	}

	// What the player printed (levels, requests, popups, dumps) once it has run every step given;
	// a run in which the game threw fails.
	protected List<string> lines {
		get {
			if (!player.HasExited) {
				player.StandardInput.WriteLine("quit");
				player.WaitForExit();
			}
			Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
			return output;
		}
	}
}
