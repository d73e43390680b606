using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The game as a player runs it, from the title, against the server stand-in on a free port (the
// data VARIANT, if any, answering in place of the plain data).
[Collection("Engine")]
public abstract class PlayerRun : IDisposable
{
	readonly WebApplication server;
	protected readonly List<string> lines = new List<string>();

	protected PlayerRun(string variant = null)
	{
		server = GameServer.Program.Start("http://127.0.0.1:0", variant);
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

	// Runs the player's steps, one command each.
	protected void Play(params string[] steps)
	{
		foreach (string step in steps) {
			Player.Program.Run(step);
		}
	}

	// The lines the player's dump prints.
	protected static string Dumped()
	{
		TextWriter console = Console.Out;
		var dump = new StringWriter();
		Console.SetOut(dump);
		Player.Program.Run("dump");
		Console.SetOut(console);
		return dump.ToString();
	}
}
