using System.Linq;
using Xunit;

// J8 deck, J9 combine, J10 card list, J14 treasure room: the player's taps from the home screen
// reach each screen, which sends its request to the server stand-in and shows the answer.
public class DeckCombineCardListTreasureTests : PlayerRun
{
	public DeckCombineCardListTreasureTests() : this(null)
	{
	}

	DeckCombineCardListTreasureTests(string variant) : base(variant)
	{
		Play(ToHome);
	}

	// The screen's right arrow (not a button of the card list's rows) shows the next card; the sort
	// popup sorts by a stat (the strongest first), the order button turns it round; its filter tab
	// (its close button, not the global menu's, applies it) keeps the N card alone (the arrow finds
	// no other), and cleared shows both again.
	[Fact]
	public void CardListShowsTheNewestCardWithItsProfile()
	{
		string[] filter = { "tap e_sortBT", "wait 30", "tap e_filterTabBT", "wait 30", "tap e_normalFilterBT", "wait 30", "tap e_closeBT", "wait 30", "dump", "tap e_arrowRBT", "wait 60", "dump" };
		Play("tap e_underMenuStudentBT", "tap e_studentCardListBT", "wait 60", "dump", "tap e_arrowRBT", "wait 60", "dump", "tap e_sortBT", "wait 30",
			"tap e_sportsBT", "wait 30", "dump", "tap e_order_downBT", "wait 30", "dump");
		Play(filter);
		Play(filter);
		Assert.Contains("request GET /api/card/list 200", lines);
		Assert.Contains("text lwfObject text_birthday: 4/1", lines);
		Assert.Contains("text lwfObject text_cardNum: 2/100 students", lines);
		Assert.Contains("text lwfObject text_skillName_front: First Aid Lv.2", lines);
		Assert.Equal(new[] { "HN", "N", "N", "HN", "N", "N", "HN", "N" }, lines.Where(l => l.StartsWith("text lwfObject text_name: Aoi [")).Select(l => l.Split('[')[1].TrimEnd(']')));
		Assert.Equal(new[] { "3", "10", "10", "3", "10", "10", "3", "10" }, lines.Where(l => l.StartsWith("text lwfObject text_level: ")).Select(l => l.Split(' ').Last()));
		Assert.Contains("text lwfObject text_sortElement1: Exercise", lines);
	}

	// Awakening: card 101 with the other as material, its own answer (the rank up), the material
	// gone, the money spent; a tap ends the result movie; the sale of the card left: the popup's
	// totals, no card, the money gained.
	[Fact]
	public void CombineEntersWithTheCardsAndMaterials()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentCombineBT", "wait 60", "dump", "tap e_tabKakuseiBT", "wait 30", "dump",
			"tap e_baseCard_tokkunBT", "wait 60", "tap e_selectCardBT 1", "wait 30", "tap e_okBT", "wait 60", "tap e_sozaiCard_tokkunBT", "wait 60",
			"tap e_selectCardBT", "wait 30", "tap e_sideOkBT", "wait 60", "dump", "tap e_SideKakuseiBT", "wait 200", "dump",
			"tap e_tabSellBT", "wait 30", "tap e_tabSellBT", "wait 30", "tap e_selectCardBT", "wait 30", "tap e_SideSellBT", "wait 30", "dump", "tap e_okBT", "wait 100", "dump");
		Assert.Contains("level combine", lines);
		Assert.Contains("text lwfObject text_card: 2/100 students", lines);
		Assert.Equal("text lwfObject text_choosing: 0/10 students", lines.First(l => l.Contains(" text_choosing: ")));
		Assert.Contains("text lwfObject text_afterRank_tokkun: <color=red>2</color>", lines);
		Assert.Contains("text lwfObject text_loveUpNum: +100.0%", lines);
		Assert.Contains("text MovieInstance.2 text_afterSports: <color=red>120</color>", lines);
		int sale = lines.IndexOf("request POST /api/card/sale 200");
		Assert.True(sale > lines.IndexOf("text lwfObject text_card: 1/100 students"));
		Assert.True(lines.IndexOf("text lwfObject text_beforeYen: 500 yen") > lines.LastIndexOf("request POST /api/card/limitbreak 200"));
		Assert.Contains("text lwfObject text_afterYen_agree_tenkou: 600 yen", lines);
		Assert.Equal("text lwfObject text_card: 0/100 students", lines.Last(l => l.Contains(" text_card: ")));
		Assert.Equal("text lwfObject text_beforeYen: 600 yen", lines.Last(l => l.Contains(" text_beforeYen: ")));
	}

	// Teacher training of card 101 (level 10 of 40): a material of the list, its number, the preview
	// and the result (the money spent, two teachers used); a card's sale; the sale of two of the
	// teachers left: their number (their own row's, not the training's hidden list's), the popup's
	// totals, the money gained, one teacher left (the cards' sell button, off with the teachers
	// shown, sells nothing).
	[Fact]
	public void CombineTrainsWithATeacherMaterial()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentCombineBT", "wait 200", "tap e_tabTeacherBT", "wait 30", "tap e_baseCard_tokkunBT", "wait 60",
			"tap e_selectCardBT 1", "wait 30", "tap e_okBT", "wait 60", "tap e_sozaiCard_tokkunBT", "wait 60", "tap e_selectNumBT", "wait 30",
			"tap e_plusBT", "wait 10", "tap e_okBT", "wait 60", "dump", "tap e_SideTokkunBT", "wait 200", "dump",
			"tap e_tabSellBT", "wait 30", "tap e_tabSellBT", "wait 30", "tap e_selectCardBT", "wait 30", "tap e_SideSellBT", "wait 30", "tap e_okBT", "wait 100",
			"tap e_SideTeacherBT", "wait 30", "tap e_SideSellBT", "wait 30", "tap e_okBT", "wait 30", "tap e_selectNumBT", "wait 30", "dump",
			"tap e_plusBT", "wait 10", "tap e_okBT", "wait 60", "tap e_SideSellBT", "wait 30", "dump", "tap e_okBT", "wait 100", "dump");
		Assert.Contains("text lwfObject text_teacherName: Study Notes", lines);
		Assert.Contains("text lwfObject text_choosing: 2/10 students", lines);
		Assert.Contains("text lwfObject text_expUpNum: +120%", lines);
		Assert.Equal(2, lines.Count(l => l == "request POST /api/card/limitbreak 200"));
		Assert.Contains("text lwfObject text_useYen: -1000", lines);
		Assert.Contains("text MovieInstance.2 text_afterLv: <color=red>11</color>", lines);
		int cardSale = lines.IndexOf("request POST /api/card/sale 200");
		Assert.Single(lines, "request POST /api/card/sale_buildupmaterial/ 200");
		int sale = lines.IndexOf("request POST /api/card/sale_buildupmaterial/ 200");
		Assert.True(cardSale > 0 && lines.IndexOf("text lwfObject text_syozokuNum_popUp: Have: 3 students", cardSale) > cardSale);
		int total = lines.IndexOf("text lwfObject text_afterYen_agree_tenkou: 800 yen");
		Assert.True(sale > lines.IndexOf("text lwfObject text_teacherNum: 3 students") && total > cardSale && total < sale);
		int before = lines.IndexOf("text lwfObject text_beforeYen: 600 yen", cardSale);
		Assert.True(before > cardSale && before < sale && lines.IndexOf("text lwfObject text_beforeYen: 800 yen", sale) > sale);
		Assert.Equal("text lwfObject text_teacherNum: 1 students", lines.Last(l => l.Contains(" text_teacherNum: ")));
	}

	// The execute button is disabled until a base card and a material are chosen; for the first card
	// (HN) the automatic choice finds no material (the N card is left out) and says so; the second card
	// (101, level 10) trained gets its own answer, whose cost the material choice estimated.
	[Fact]
	public void CombineTrainsTheBaseCardWithAMaterial()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentCombineBT", "wait 200", "tap e_SideTokkunBT", "wait 30", "tap e_baseCard_tokkunBT", "wait 60",
			"tap e_selectCardBT", "wait 30", "tap e_okBT", "wait 60", "tap e_autoSelectBT", "wait 30", "dump", "tap e_okBT", "wait 30", "tap e_baseCard_tokkunBT", "wait 60",
			"tap e_selectCardBT 1", "wait 30", "tap e_okBT", "wait 60", "tap e_sozaiCard_tokkunBT", "wait 60",
			"tap e_selectCardBT", "wait 30", "dump", "tap e_sideOkBT", "wait 60", "dump", "tap e_SideTokkunBT", "wait 200", "dump");
		Assert.Equal(2, lines.Count(l => l == "request POST /api/card/limitbreak 200"));
		Assert.Contains("text lwfObject text_notify: No student can be chosen as material.", lines);
		Assert.Contains("text lwfObject text_payment: 1000 yen", lines);
		Assert.Contains("text lwfObject text_useYen: -1000", lines);
		Assert.Contains("text lwfObject text_afterLv_tokkun: <color=red>11</color>", lines);
		Assert.Contains("text lwfObject text_expUpNum: +120%", lines);
		Assert.Contains(lines, l => l.EndsWith(" text_afterLv: <color=red>11</color>"));
	}

	// The festival tab's decks (the arrow's next one with its cards' totals): the deck set, a card taken
	// out unsaved and the deck set again, the recommends (by exercise too), saved. The second deck's push button opens the recommend popup, whose recommend fills the deck
	// (the totals up) and closes it; its class bonus popup (the cards' base stats); a deck's card slot (a button under the slot's movies) opens the
	// card choice: its card taken out (the totals down), put back, taken out again; the deck renamed
	// and saved; the favourites' tab shows a character's detail, the centre's changed and saved; back on the deck, a card taken out
	// and left unsaved, the recommend by exercise fills it again: the return asks, its cancel stays, its OK leaves unsaved.
	[Fact]
	public void DeckTakesTheRecommendedDeckAndSavesIt()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentDeckBT", "wait 150", "tap e_tabGvgBT", "wait 30", "tap e_deckChangeRBT", "wait 30", "dump",
			"tap e_deckSetBT", "wait 30", "tap e_set_deckBT", "wait 30", "tap small_cardSetMC2/cardMC/small_cardSetBT", "wait 30", "tap e_SelectCardBT", "wait 30", "tap e_sideOkBT", "wait 30",
			"tap e_deckSetBT", "wait 30", "dump", "tap e_set_deckBT", "wait 30", "dump", "tap e_pushBT", "wait 30", "tap e_autoExerciseBT", "wait 60", "dump",
			"tap e_pushBT", "wait 30", "tap e_autoRecommendBT", "wait 60", "tap e_okBT", "wait 60", "tap e_tabClassBT", "wait 30",
			"tap e_deckChangeRBT", "wait 30", "tap e_deckChangeRBT", "wait 30", "tap e_pushBT", "wait 30", "dump",
			"tap e_autoRecommendBT", "wait 60", "dump", "tap e_okBT", "wait 30", "tap e_checkBounusBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap small_cardSetMC2/cardMC/small_cardSetBT", "wait 30", "dump",
			"tap e_SelectCardBT", "wait 30", "dump", "tap e_SelectCardBT", "wait 30", "dump", "tap e_SelectCardBT", "wait 30", "tap e_sideOkBT", "wait 30",
			"tap e_renameClassBT", "wait 30", "tap e_inputClassNameBT", "wait 10", "type Team A", "wait 10", "tap e_okBT", "wait 60", "dump", "tap e_okBT", "wait 60", "dump",
			"tap e_tabFavoriteBT", "wait 30", "tap e_centerDetailBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap e_centerChangeBT", "wait 30", "tap e_setBT 1", "wait 30", "tap e_okBT", "wait 60", "dump", "tap e_tabClassBT", "wait 30",
			"tap small_cardSetMC2/cardMC/small_cardSetBT", "wait 30", "tap e_SelectCardBT", "wait 30", "tap e_sideOkBT", "wait 30",
			"tap e_pushBT", "wait 30", "tap e_autoExerciseBT", "wait 60", "dump",
			"tap e_side_returnBT", "wait 30", "dump", "tap e_cancelBT", "wait 30", "tap e_side_returnBT", "wait 30", "tap e_okBT", "wait 100", "dump");
		int recommend = lines.IndexOf("request GET /api/carddeck/recommend/DECK_02/ 200");
		Assert.True(recommend > lines.IndexOf("popup Popup.DeckPopUpAutoSet") && lines.IndexOf("popup Popup.DeckPopUpAutoSet") > 0);
		Assert.Equal("text lwfObject text_totalSports: 50", lines.Take(recommend).Last(l => l.Contains(" text_totalSports: ")));
		Assert.Equal("text lwfObject text_totalSports: 150", lines.Skip(recommend).First(l => l.Contains(" text_totalSports: ")));
		int byStat = lines.IndexOf("request GET /api/carddeck/recommend/para/vit/ 200");
		Assert.True(byStat > recommend);
		Assert.DoesNotContain("popup Popup.DeckPopUpAutoSet", lines.Skip(recommend).Take(lines.LastIndexOf("popup Popup.DeckPopUpAutoSet", byStat) - recommend));
		// The recommend by exercise fills the deck taken down to one card again.
		Assert.Equal("text lwfObject text_totalSports: 150", lines.Skip(byStat).First(l => l.Contains(" text_totalSports: ")));
		// The class bonus popup: the cards' base stats beside the total.
		Assert.Contains("text lwfObject text_sportsBaseNum: 150", lines);
		Assert.Contains("text lwfObject text_sportsTotalNum: 150", lines);
		Assert.Contains("text lwfObject text_senseBaseNum: 90", lines);
		// The favourites' detail popup: the character's voices cut short.
		Assert.Contains("popup Popup.DeckcharaDetailMC", lines);
		Assert.Contains("text lwfObject text_wishVoice: I want to be ...", lines);
		Assert.Contains("text lwfObject text_skillPopularity: Popularity 20/100", lines);
		Assert.Contains("text lwfObject text_sortElement1: Newest", lines);
		// The favourites changed (the centre's second choice) and saved.
		Assert.Contains("text lwfObject text_centerMemberName: Mei", lines);
		Assert.Contains("request POST /api/carddeck/update/FAVORITE/ 200", lines);
		int gvg = lines.IndexOf("text lwfObject text_deck: Festival deck 1");
		Assert.True(gvg > 0 && lines[gvg - 1] == "text lwfObject text_totalSense: 90" && lines[gvg + 1] == "list _deckScrollArea: 6 rows of LWFParts");
		int choice = lines.IndexOf("text lwfObject text_cardNum: 2/9 students");
		int outOf = lines.IndexOf("text lwfObject text_cardNum: 1/9 students", choice);
		Assert.True(choice > 0 && outOf > choice && lines[outOf + 1] == "text lwfObject text_tacticsCost: 5/40");
		Assert.True(lines.IndexOf("text lwfObject text_tacticsCost: 10/40", outOf) > outOf);
		// The rename popup's OK renames; the deck's OK saves.
		int renamed = lines.IndexOf("text lwfObject text_deck: Team A");
		int saved = lines.IndexOf("request POST /api/user/data/set/DECKNAMES 200");
		Assert.True(renamed > outOf && saved > renamed && lines.IndexOf("request POST /api/carddeck/updateall/ 200", renamed) > renamed);
		Assert.Equal(2, lines.Count(l => l == "request POST /api/carddeck/updateall/ 200"));
		Assert.True(saved > outOf && lines.IndexOf("text lwfObject text_totalCost: 5/40", saved) > saved && lines[saved - 1] == "request POST /api/carddeck/updateall/ 200");
		var leave = lines.Skip(lines.IndexOf("text lwfObject text_notify: Your deck is not saved. Discard the changes?")).ToList();
		Assert.Equal(new[] { "popup PopUp_notification(Clone)", "level userHome" }, leave.Where(l => l.StartsWith("popup PopUp_n") || l.StartsWith("level ")).Distinct());
		// The festival deck set, then (a card of deck 1 taken out unsaved) set again: its popup lists deck 2 and closes; the
		// recommend by exercise fills deck 1 again; the recommend, saved.
		Assert.Equal(2, lines.Count(l => l == "request POST /api/carddeck/guildbattle/setup/ 200"));
		Assert.Contains("text PopUpGvgDeck(Clone) text_deck: Festival deck 2", lines);
		Assert.Equal(3, lines.Count(l => l == "popup PopUpGvgDeck(Clone)"));
		int gvgByStat = lines.IndexOf("request GET /api/carddeck/guildbattle/recommend/para/vit/ 200");
		Assert.Equal("text lwfObject text_totalSports: 100", lines.Take(gvgByStat).Last(l => l.Contains(" text_totalSports: ")));
		Assert.Equal("text lwfObject text_totalSports: 150", lines.Skip(gvgByStat).First(l => l.Contains(" text_totalSports: ")));
		Assert.True(lines.IndexOf("request POST /api/carddeck/guildbattle/updateall/ 200") > lines.IndexOf("request GET /api/carddeck/guildbattle/recommend 200", gvgByStat));
		// A guild's player (the guild data's status): a deck's cost, the festival deck's leader chosen within it and decided.
		using (var guild = new DeckCombineCardListTreasureTests("guild")) {
			guild.Play("tap e_underMenuStudentBT", "tap e_studentDeckBT", "wait 150", "dump", "tap e_tabGvgBT", "wait 30", "tap e_deckChangeRBT", "wait 30",
				"tap small_cardSetMC1/cardMC/small_cardSetBT", "wait 30", "tap e_SelectCardBT 1", "wait 30", "dump", "tap e_sideOkBT", "wait 30", "dump");
			Assert.Equal("text lwfObject text_totalCost: 0/40", guild.lines.First(l => l.Contains(" text_totalCost: ")));
			Assert.Contains("text lwfObject text_tacticsCost: 10/40", guild.lines);
			Assert.Equal("text lwfObject text_totalCost: 10/40", guild.lines.Last(l => l.Contains(" text_totalCost: ")));
		}
	}

	[Fact]
	public void TreasureSeriesIsCompletedForItsReward()
	{
		Play("tap e_menuBT", "wait 30", "tap e_u_treasureBT", "wait 60", "dump",
			"tap e_itemBT", "wait 60", "tap e_rewardListBT", "wait 20", "dump", "tap e_closeBT", "wait 30", "tap e_completeBT", "wait 10", "dump", "tap e_okBT", "wait 30", "tap e_okBT", "wait 30",
			"tap e_otoshimono1BT", "wait 20", "tap e_exchangeBT", "wait 20", "tap e_okBT", "wait 30", "tap e_okBT", "wait 30",
			"tap e_otoshimono1BT", "wait 20", "tap e_exchangeBT", "wait 20", "tap e_okBT", "wait 30", "dump", "tap e_goGuildBT", "wait 100");
		Assert.Contains("text lwfObject text_itemName: Lost Diary", lines);
		// The series' completion rewards (master treasure.completereward), in their popup that the close button closes (once listed in a dump).
		Assert.Contains("text lwfObject text_comment: Reward for completing 1 times", lines);
		Assert.Contains("text lwfObject text_rewardName: Gold x1000", lines);
		Assert.Contains("list PopupScrollArea: 2 rows of LWFParts", lines);
		Assert.Equal(2, lines.Count(l => l == "popup Popup.rewardListPopup"));
		Assert.Contains("text lwfObject text_rewardName: Aoi [N] x1", lines);
		Assert.Contains("text lwfObject text_notify: Complete this series?", lines);
		Assert.Contains("request POST /api/treasure/complete/ 200", lines);
		Assert.Contains("popup PopupGetReward(Clone)", lines);
		// The reward popup's OK closes it and reloads the list (its handler).
		Assert.Contains("request GET /api/treasure/list/ 200", lines.SkipWhile(line => line != "popup PopupGetReward(Clone)"));
		// Without a guild the guild button is off: it opens no guild screen.
		Assert.DoesNotContain("level freeGuild", lines);
		// The result popup's OK closes it: a second exchange in the same visit is sent.
		Assert.Equal(2, lines.Count(l => l == "request POST /api/treasure/exchange/ 200"));
	}
}

// J9 for a player who owns a rare card (the server stand-in's stones data).
public class CombineRareTests : PlayerRun
{
	public CombineRareTests() : base("stones")
	{
		Play(ToHome);
	}

	// Training card 101 with the rare card as material asks first: the caution's cancel closes it
	// unsent (the execute button works again), its OK sends the training, whose result plays. The
	// material choice's estimate is the preview's cost; a second material, costed after the first's
	// experience (to level 11), adds 1100, and taken off again leaves the estimate as it was. A second
	// training of the trained card (level 11, the answer's experience) is estimated as its preview asks.
	[Fact]
	public void CombineAsksBeforeARareMaterial()
	{
		Play("tap e_underMenuStudentBT", "tap e_studentCombineBT", "wait 200", "tap e_baseCard_tokkunBT", "wait 60", "tap e_selectCardBT 2", "wait 30", "tap e_okBT", "wait 60",
			"tap e_sozaiCard_tokkunBT", "wait 60", "tap e_selectCardBT", "wait 30", "tap e_selectCardBT 1", "wait 30", "dump", "tap e_selectCardBT 1", "wait 30", "dump",
			"tap e_sideOkBT", "wait 60", "tap e_SideTokkunBT", "wait 30", "dump",
			"tap e_cancelBT", "wait 30", "dump", "tap e_SideTokkunBT", "wait 30", "tap e_okBT", "wait 200", "dump",
			"tap e_sozaiCard_tokkunBT", "wait 60", "tap e_sozaiCard_tokkunBT", "wait 60", "tap e_selectCardBT", "wait 30", "dump", "tap e_sideOkBT", "wait 60", "dump");
		int caution = lines.IndexOf("text lwfObject text_popUpComment: Rare students are selected. Continue?");
		Assert.Equal("text lwfObject text_popUpTitle: Training", lines[caution - 1]);
		int cancelled = lines.IndexOf("level combine", caution);
		Assert.NotEqual("popup Popup.combinePopUpCaution", lines[cancelled + 1]);
		Assert.Equal(3, lines.Count(l => l == "request POST /api/card/limitbreak 200"));
		Assert.True(lines.IndexOf("request POST /api/card/limitbreak 200", cancelled) > lines.IndexOf("popup Popup.combinePopUpCaution", cancelled));
		Assert.Contains("text MovieInstance.2 text_afterLv: <color=red>11</color>", lines);
		Assert.Contains("text lwfObject text_payment: 2100 yen", lines);
		int trained = lines.IndexOf("request POST /api/card/limitbreak 200", cancelled);
		Assert.Equal("text lwfObject text_payment: 1000 yen", lines.Take(trained).Last(l => l.Contains(" text_payment: ")));
		Assert.Contains("text lwfObject text_useYen: -1000", lines);
		Assert.Equal("text lwfObject text_payment: 1100 yen", lines.Skip(trained).Last(l => l.Contains(" text_payment: ")));
		Assert.Contains("text lwfObject text_useYen: -1100", lines.Skip(trained));
	}
}
