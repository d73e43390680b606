using System.Linq;
using Xunit;

// J7, J16, J17, J18, J19: gacha, present box, login bonus calendar, shop and serial code, each
// reached from the home screen as a player does.
public class ShopAndRewardsTests : PlayerRun
{
	public ShopAndRewardsTests()
	{
		Play(ToHome);
	}

	// The present box (a side-menu screen) shows the global menu, which home hides.
	void OpenGlobalMenu()
	{
		Play("tap e_presentBT", "wait 60", "tap e_menuBT", "wait 30");
	}

	// J17: the calendar shows the month of the server's stamp answer.
	[Fact]
	public void LoginBonusCalendarShowsTheMonthStamped()
	{
		OpenGlobalMenu();
		Play("tap e_u_loginBonusBT", "wait 60", "dump");
		Assert.Contains("request POST /api/loginbonus/stamp/ 200", lines);
		Assert.Contains("level loginBonusList", lines);
		Assert.Contains("text lwfObject text_month: 12", lines);
	}

	// J19: the screen shows the campaign the server lists, ready for a code (the hidden arrow to a
	// next one and the global menu's help, off on a screen without help, reach nothing); its detail
	// popup; an empty code refused unsent; a typed code sent and its reward shown, the detail popup's
	// rewards still listed.
	[Fact]
	public void SerialCodeScreenShowsTheListedCampaign()
	{
		OpenGlobalMenu();
		Play("tap e_u_serialCodeBT", "wait 60", "dump", "tap e_arrowRBT", "wait 30", "tap e_helpBT", "wait 30", "tap e_bannerBT", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_inputOkBT", "wait 30", "dump",
			"tap e_okBT", "wait 30", "tap e_inputTxtBT", "wait 5", "type SPRING-2026", "wait 10", "tap e_inputOkBT", "wait 60", "dump",
			"tap e_closeBT", "wait 30", "tap e_bannerBT", "wait 30", "dump");
		Assert.Contains("request GET /api/serialcode/list 200", lines);
		Assert.Contains("level serialCode", lines);
		Assert.Contains("text lwfObject text_cautionTxt: Enter your serial code.", lines);
		Assert.DoesNotContain("popup PopupHelp(Clone)", lines);
		Assert.Contains("text lwfObject text_title: Spring Campaign", lines);
		Assert.Contains("Aoi [N] x 1", lines);
		int refused = lines.IndexOf("text lwfObject text_notify: Please enter a serial code.");
		Assert.True(refused > 0 && lines.IndexOf("request POST /api/serialcode/pick/1 200") > refused);
		Assert.Single(lines, "request POST /api/serialcode/pick/1 200");
		Assert.Contains("text lwfObject text_friendCode_gray: Already entered", lines);
		Assert.True(lines.IndexOf("Aoi [N] x 1", lines.IndexOf("request POST /api/serialcode/pick/1 200")) > 0);
	}

	// J7: a point draw, its retry refused with the points left short, then a coin draw (its rarities' counts shown) of two cards: its movie, the result list, a card's
	// detail (its subjects), back to the list, and the retry popup's draw; then a draw of two tickets offered, one ticket drawn.
	[Fact]
	public void GachaDrawShowsTheCardDrawn()
	{
		string[] next = { "tap nextBT", "wait 60" };
		Play("tap e_menuGachaBT", "wait 200", "tap e_tabPointGachaBT", "wait 60", "tap e_pointGacha_largeBT", "wait 60", "dump", "tap e_okBT", "wait 200");
		Play(next); Play(next); Play("dump"); Play(next);
		// The points left (20) are short of a second draw: retry is refused.
		Play("wait 60", "tap e_retryBT", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_side_returnBT", "wait 100", "tap e_tabFilmGachaBT", "wait 60", "tap e_filmGacha_largeBT", "wait 60", "dump", "tap e_okBT", "wait 200");
		Play(next); Play("dump"); for (int i = 1; i < 6; i++) Play(next);
		Play("wait 60", "dump", "tap e_detailBT 1", "wait 30", "dump", "tap e_side_returnBT", "wait 30", "dump", "tap e_retryBT", "wait 30", "tap e_okBT", "wait 60");
		// Back from the retry's cards to the ticket tab: a draw of both tickets offered and cancelled, one ticket drawn
		// (its card), the retry offering the ticket left.
		Play("wait 200"); for (int i = 0; i < 6; i++) Play(next);
		Play("wait 60", "tap e_side_returnBT", "wait 100", "tap e_tabTicketGachaBT", "wait 60", "tap e_gachaMultiBT", "wait 60", "dump", "tap e_cancelBT", "wait 30",
			"tap e_gachaSingleBT", "wait 60", "dump", "tap e_okBT", "wait 200");
		for (int i = 0; i < 6; i++) Play(next);
		Play("wait 60", "dump", "tap e_retryBT", "wait 30", "dump", "tap e_closeBT", "wait 30");
		Assert.Contains("text lwfObject text_comment2: Points: 120 -> 20", lines);
		Assert.Contains("request POST /api/gacha/draw_pointgacha 200", lines);
		Assert.Contains("text lwfObject text_name: Aoi [Calm] [N]", lines);
		Assert.Contains(lines, l => l.EndsWith("serifMC:text_serif: Nice to meet you, teacher!"));
		Assert.Contains("text lwfObject text_notify: You do not have enough points.", lines);
		Assert.Contains("text lwfObject text_comment1: Draw Coin Gacha for 0 coins?", lines);
		Assert.Contains("text lwfObject text_info_rank_R: 3 cards", lines);
		Assert.Contains("text lwfObject text_info_rank_SR: 2 cards", lines);
		// The reveal's count: the two cards held and those drawn.
		Assert.EndsWith(" text_studentNum: 3/100 students", lines.Skip(lines.IndexOf("request POST /api/gacha/draw_pointgacha 200")).First(l => l.Contains(" text_studentNum: ")));
		Assert.EndsWith(" text_studentNum: 4/100 students", lines.Skip(lines.IndexOf("request POST /api/gacha/draw_gacha 200")).First(l => l.Contains(" text_studentNum: ")));
		int list = lines.IndexOf("list resultScroll: 2 rows of LWFParts");
		int detail = lines.IndexOf("text lwfObject text_name: Aoi [Brave] [N]", list);
		Assert.True(list > 0 && detail > list && lines.IndexOf("list resultScroll: 2 rows of LWFParts", detail) > detail);
		// The detail's good and bad subjects, the character's own (master charactor.subject).
		Assert.Contains("text lwfObject text_goodSubject: Literature", lines.Skip(detail));
		Assert.Contains("text lwfObject text_badSubject: Mathematics", lines.Skip(detail));
		int retry = lines.IndexOf("popup gachaRetryPopup", detail);
		Assert.True(retry > detail && lines.IndexOf("request POST /api/gacha/draw_gacha 200", retry) > retry);
		int ticket = lines.IndexOf("text lwfObject text_comment1: Draw Coin Gacha 2 times for 2 tickets?");
		Assert.True(ticket > retry && lines[ticket + 1] == "text lwfObject text_comment2: Tickets: 2 -> 0");
		int single = lines.IndexOf("text lwfObject text_comment1: Draw Coin Gacha 1 times for 1 tickets?");
		Assert.True(single > ticket && lines[single + 1] == "text lwfObject text_comment2: Tickets: 2 -> 1");
		Assert.Single(lines.Skip(ticket), "request POST /api/gacha/draw_gacha 200");
		var drawn = lines.Skip(lines.IndexOf("request POST /api/gacha/draw_gacha 200", single)).ToList();
		Assert.Contains("text lwfObject text_name: Aoi [Bright] [N]", drawn);
		Assert.DoesNotContain(drawn, l => l.StartsWith("list resultScroll: "));
		Assert.Contains("text lwfObject text_comment2: Tickets: 1 -> 0", drawn);
	}

	// J16: four gifts of different kinds are listed; the second is received, then the card tab's
	// second card (its own list, not the hidden All tab's), then all the rest, and the empty box
	// says so (its list's row, none, takes no tap); the history lists the four with the one received before.
	[Fact]
	public void PresentBoxReceivesTheListedGift()
	{
		Play("tap e_presentBT", "wait 200", "dump", "tap e_receiveBT 1", "wait 60", "dump", "tap e_tabCardBT", "wait 60", "tap e_receiveBT 1", "wait 60", "dump",
			"tap e_tabAllBT", "wait 60", "tap e_side_allReceiveBT", "wait 60", "dump", "tap e_receiveBT 1", "wait 30", "tap e_tabHistoryBT", "wait 60", "dump");
		Assert.Contains("text lwfObject text_cardName: Aoi [N] x1", lines);
		Assert.Contains("text lwfObject text_itemName: Gold x500", lines);
		Assert.Contains("text lwfObject text_itemName: Star Orb x5", lines);
		Assert.Equal(3, lines.FindAll(l => l == "request POST /api/gift/pick 200").Count);
		Assert.Contains("text lwfObject text_presentNum:   3/500 gifts", lines);
		int card = lines.IndexOf("text lwfObject text_presentNum:   2/500 gifts");
		Assert.Equal("list ScrollAreaCard: 1 rows of LWFParts", lines.Skip(card).First(l => l.StartsWith("list ")));
		Assert.Contains("text lwfObject text_presentNum:   0/500 gifts", lines);
		Assert.Contains("text noneDataTextArea text: There are no gifts.", lines);
		Assert.Contains("list ScrollAreaHistory: 5 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_cardName: Aoi [Calm] [N] x1", lines.Skip(lines.LastIndexOf("level PresentBox")));
		Assert.Contains("text lwfObject text_itemName: Gold x100", lines);
	}

	// J18: the store's six products are offered; the stones' breakdown popup opens and closes; a pack of 3000
	// or more bought from the AP recovery popup (no stones) asks the agreement, declined; buying one fails unpaid, as does one after the
	// agreement popup; no stones are topped up; the capacity's refusal is closed, and the player goes on from the shop to home.
	[Fact]
	public void ShopPurchaseFailsUnpaidAndTheShopGoesOn()
	{
		Play("tap e_goShopBT", "wait 200", "dump", "tap e_aboutStoneBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap e_recoveryTairyokuBT", "wait 30", "tap e_apRecoveryBT", "wait 30", "tap e_okBT", "wait 30", "tap e_okBT", "wait 60", "tap e_charge6BT", "wait 30", "dump",
			"tap e_notAgreementBT", "wait 30", "tap e_cancelBT", "wait 30", "tap e_closeBT", "wait 30", "tap e_charge1BT", "wait 30", "tap e_charge2BT", "wait 30", "tap e_charge6BT", "wait 30", "dump",
			"tap e_agreementBT", "wait 30", "tap e_upCapacityBT", "wait 30", "tap e_upCapacityBT", "wait 30", "tap e_okBT", "wait 60", "dump",
			"tap e_closeBT", "wait 30", "tap e_aboutStoneBT", "wait 30", "dump", "tap e_returnBT", "wait 200");
		Assert.Contains("text lwfObject _root.charge1MC:text_chargeNum: coin_100", lines);
		// The store's prices; a price of 3000 or more asks the purchase agreement first.
		Assert.Contains("text lwfObject _root.charge6MC:text_price: \u00a56000", lines);
		Assert.Contains("text lwfObject text_stoneSum: 0 pcs", lines);
		Assert.Equal(4, lines.FindAll(l => l == "popup Popup.ShopPopUp_aboutStone").Count);
		Assert.Contains("popup agreementPopup", lines);
		Assert.Contains("list agreementScroll: 1 rows of TextParts", lines);
		Assert.Contains("popup Popup.StartStartPopUp_LFirst_shop", lines);
		Assert.Contains("list ScrollAreaFirst_shop: 1 rows of TextParts", lines);
		Assert.Contains(lines, l => l.StartsWith("text TextParts(Clone).0 text: Purchases of 3000 yen or more"));
		Assert.DoesNotContain(lines, l => l.Contains("android_verify_receipt"));
		// The student capacity's raise without stones: the server refuses it, its message shown.
		Assert.Contains("request POST /api/shop/use/ 406", lines);
		Assert.Contains("text lwfObject text_notify: You do not have enough stones.", lines);
		Assert.DoesNotContain("text lwfObject text_comment: Your student capacity was raised.", lines);
		// Its close button closes it, and the shop goes on: the stones' breakdown opens alone.
		Assert.DoesNotContain("popup PopUp_notification(Clone)", lines.Skip(lines.LastIndexOf("level shop")));
		Assert.True(lines.LastIndexOf("request POST /api/bulk/ 200") > lines.IndexOf("level shop"));
	}
}

// J7 and J18 for a player with stones and rare seals whose BP is spent (the server stand-in's stones data).
public class ShopStonesTests : PlayerRun
{
	public ShopStonesTests() : base("stones")
	{
		Play(ToHome);
	}

	// J18: the shop's AP recovery opens the recovery popup's AP panel (shown by its name) with the
	// time left; a stone recovers AP (the result closed by its OK), then BP after the popup opens
	// again, each as the server's status says, and BP full is refused unsent. Two seal items are
	// exchanged, the first at the most the seals cover (a third is refused), the list and seals
	// renewed; the student capacity raised, the stones' breakdown after it.
	[Fact]
	public void ShopRecoversWithStonesAndExchangesSeals()
	{
		Play("tap e_presentBT", "wait 60", "tap e_menuBT", "wait 30", "tap e_u_shopBT", "wait 200", "tap e_recoveryTairyokuBT", "wait 30", "dump",
			"tap e_apRecoveryBT", "wait 30", "tap e_okBT", "wait 60", "dump", "tap e_okBT", "wait 30", "dump",
			"tap e_recoveryNekketsuryokuBT", "wait 30", "tap e_bpRecoveryBT", "wait 30", "tap e_okBT", "wait 60", "dump", "tap e_closeBT", "wait 30",
			"tap e_recoveryNekketsuryokuBT", "wait 30", "tap e_bpRecoveryBT", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_closeBT", "wait 30",
			"tap e_exchangeListBT 0", "wait 30", "tap e_plusBT", "wait 10", "tap e_plusBT", "wait 10", "tap e_plusBT", "wait 10", "dump",
			"tap e_okBT", "wait 30", "dump", "tap e_exchangeBT", "wait 60", "dump",
			"tap e_exchangeListBT 1", "wait 30", "tap e_plusBT", "wait 10", "tap e_okBT", "wait 30", "tap e_exchangeBT", "wait 60", "dump", "tap e_aboutStoneBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap e_upCapacityBT", "wait 30", "tap e_upCapacityBT", "wait 30", "tap e_okBT", "wait 60", "dump", "tap e_okBT", "wait 30", "tap e_aboutStoneBT", "wait 30", "dump");
		Assert.Contains("popup apObject", lines);
		Assert.Contains("text lwfObject text_timeAp: Full in 5m 59s", lines);
		int ap = lines.IndexOf("text lwfObject text_comment: Your AP was recovered.");
		int bp = lines.IndexOf("text lwfObject text_comment: Your BP was recovered.");
		Assert.True(ap > 0 && bp > ap && lines.IndexOf("text lwfObject text_notify: Your BP is already full.") > bp);
		// The AP result's OK closes it.
		Assert.DoesNotContain("popup resultObject", lines.Skip(lines.IndexOf("level shop", ap)).TakeWhile(l => !l.StartsWith("text ")));
		Assert.True(lines.IndexOf("text lwfObject text_tairyoku: 20/20") > lines.IndexOf("text lwfObject text_tairyoku: 18/20"));
		Assert.True(lines.IndexOf("text lwfObject text_nekketsuryoku: 3/3", ap) > lines.IndexOf("text lwfObject text_nekketsuryoku: 1/3", ap));
		Assert.Contains("text lwfObject text_currencyNum: 3 pcs", lines);
		Assert.Equal(3, lines.FindAll(l => l == "request POST /api/shop/use/ 200").Count);
		Assert.Contains("list exchangeScroll: 2 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_exchangeNum: 2", lines);
		Assert.DoesNotContain("text lwfObject text_exchangeNum: 3", lines);
		Assert.Contains("text lwfObject text_rareSealResultNum: 5", lines);
		Assert.Equal(2, lines.FindAll(l => l == "request POST /api/shop/use_raremedal/ 200").Count);
		Assert.Contains("text lwfObject text_freeStoneNum: 3 pcs", lines);
		Assert.True(lines.IndexOf("text lwfObject text_rareSealNum: 0 seals") > lines.IndexOf("text lwfObject text_rareSealNum: 5 seals"));
		// The student capacity raised with a stone: the result shows the new capacity.
		int capacity = lines.IndexOf("text lwfObject text_comment: Your student capacity was raised.");
		Assert.True(capacity > 0 && lines.IndexOf("text lwfObject text_capacityNum: 110 students", capacity) > capacity);
		// The stones' breakdown after it: the stone it cost gone from the free ones.
		Assert.True(lines.IndexOf("text lwfObject text_freeStoneNum: 2 pcs", capacity) > capacity && lines.IndexOf("text lwfObject text_stoneSum: 2 pcs", capacity) > capacity);
	}

	// J7: the gacha opens on the event tab (the data lists an event gacha), whose gacha is drawn for
	// its coins to the result list; the coin gacha costs more coins than the player has: refused.
	[Fact]
	public void GachaEventTabDrawsAndCoinShortageIsRefused()
	{
		Play("tap e_menuGachaBT", "wait 200", "tap e_filmGacha_largeBT", "wait 60", "dump", "tap e_okBT", "wait 200");
		Play("tap nextBT", "wait 60", "dump"); for (int i = 1; i < 6; i++) Play("tap nextBT", "wait 60");
		Play("wait 60", "dump", "tap e_side_returnBT", "wait 100", "tap e_tabFilmGachaBT", "wait 60", "tap e_filmGacha_largeBT", "wait 60", "dump");
		int eventDraw = lines.IndexOf("text lwfObject text_comment1: Draw Summer Gacha for 3 coins?");
		Assert.True(eventDraw > 0 && lines[eventDraw + 1] == "text lwfObject text_comment2: Coins: 5 -> 2");
		Assert.Contains("text lwfObject text_info_rank_UR: 2 cards", lines);
		Assert.Single(lines, "request POST /api/gacha/draw_gacha 200");
		Assert.Contains(lines, l => l.EndsWith(" text_studentNum: 5/100 students"));
		Assert.True(lines.IndexOf("list resultScroll: 2 rows of LWFParts") > eventDraw);
		Assert.Contains("text lwfObject text_notify: You do not have enough coins.", lines);
	}
}
