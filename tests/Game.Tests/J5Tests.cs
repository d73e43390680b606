using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// J8 deck, J9 combine, J10 card list, J14 treasure room: reached from the home screen with the
// player's taps, against the server stand-in (the boot of StartTests).
[Collection("Engine")]
public class J5Tests : IDisposable
{
	readonly StartTests boot = new StartTests();
	readonly List<string> lines = new List<string>();

	public J5Tests()
	{
		// A new start of the app: the user's status is fetched again (a static flag outlives an
		// earlier test's boot in this process).
		typeof(MUserCore).GetProperty("isInit").SetValue(null, false);
		Run("tap e_startBT", "wait 100", "tap e_agreementBT", "wait 900");
		EngineHost.Output = lines.Add;
	}

	public void Dispose()
	{
		boot.Dispose();
	}

	static void Run(params string[] steps)
	{
		foreach (string step in steps) {
			Player.Program.Run(step);
		}
	}

	// What the player's `dump` prints.
	static string Dump()
	{
		TextWriter console = Console.Out;
		StringWriter text = new StringWriter();
		Console.SetOut(text);
		try {
			Player.Program.Run("dump");
		} finally {
			Console.SetOut(console);
		}
		return text.ToString();
	}

	[Fact]
	public void CardListShowsTheNewestCardWithItsProfile()
	{
		Run("tap e_underMenuStudentBT", "tap e_studentCardListBT", "wait 60");
		Assert.Contains("request GET /api/card/list 200", lines);
		string screen = Dump();
		Assert.Contains("text_name: Aoi, First Day [N]", screen);
		Assert.Contains("text_level: 3", screen);
		Assert.Contains("text_birthday: 4/2", screen);
		Assert.Contains("text_cardNum: 1/100 students", screen);
	}

	[Fact]
	public void CombineEntersWithTheCardsAndMaterials()
	{
		Run("tap e_underMenuStudentBT", "tap e_studentCombineBT", "wait 60");
		Assert.Equal("combine", SceneManager.instance.getCurrentSceneName());
		Assert.Contains("text_card: 2/100 students", Dump());
	}

	[Fact]
	public void DeckTakesTheRecommendedDeckAndSavesIt()
	{
		Run("tap e_underMenuStudentBT", "tap e_studentDeckBT", "wait 60", "tap e_autoRecommendBT", "wait 30");
		Assert.Contains("request GET /api/carddeck/recommend/RECOMMEND_DECK/ 200", lines);
		Assert.Contains("text_totalSports: 150", Dump());
		Run("tap e_okBT", "wait 30");
		Assert.Single(lines, "request POST /api/carddeck/updateall/ 200");
	}

	[Fact]
	public void TreasureSeriesIsCompletedForItsReward()
	{
		Run("tap e_menuBT", "wait 30", "tap e_u_treasureBT", "wait 60");
		Assert.Contains("text_itemName: Lost Diary", Dump());
		Run("tap e_itemBT", "wait 60", "tap e_completeBT", "wait 10");
		Assert.Contains("text_notify: Complete this series?", Dump());
		Run("tap e_okBT", "wait 30");
		Assert.Contains("request POST /api/treasure/complete/ 200", lines);
		Assert.Contains("popup PopupGetReward(Clone)", lines);
	}
}
