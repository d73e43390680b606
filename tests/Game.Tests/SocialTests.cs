using System.Linq;
using Xunit;

// J20, J21, J22, J23, J24, J28, J30, J31, J32: the player's taps from the home screen (the connect
// menu, the side menu or the global menu) reach each screen, which sends its request to the server
// stand-in and shows the answer.
public class SocialTests : PlayerRun
{
	public SocialTests()
	{
		Play(ToHome);
	}

	[Fact]
	public void FriendsScreenListsFriendsAndGreetsAndComments()
	{
		Play("tap e_underMenuConnectBT", "tap e_connectFriendBT", "wait 60",
			"tap e_greetBT", "wait 30", "tap e_txtInputBT", "type See you at lunch", "wait 5", "dump", "tap e_okBT", "wait 30", "tap e_okBT", "wait 30", "dump",
			"tap e_closeBT", "wait 30", "tap e_greetBT 1", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_bulkGreetBT", "wait 30", "dump",
			"tap e_okBT", "wait 30", "tap e_okBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap e_tabNoAcceptBT", "wait 60", "tap e_sortBT", "wait 10", "tap e_list3BT", "wait 30",
			"tap e_acceptBT 1", "wait 30", "dump", "tap e_okBT", "wait 30", "tap e_refuseBT", "wait 30", "tap e_okBT", "wait 30", "dump",
			"tap e_okBT", "wait 30", "tap e_tabHimetomoBT", "wait 60", "tap e_greetBT 2", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_bulkGreetBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap e_sortBT", "wait 10", "tap e_list3BT", "wait 30", "dump", "tap e_tabSearchBT", "wait 60", "tap e_searchBT", "wait 30", "dump", "tap e_okBT", "wait 30",
			"tap e_inputReferralBT", "type ZZ99", "tap e_searchBT", "wait 30", "dump", "tap e_okBT", "wait 30", "tap e_inputReferralBT", "type MIO1", "tap e_searchBT", "wait 30", "dump", "tap e_recommendBT", "wait 30", "tap e_applyBT 1", "wait 30", "dump", "tap e_okBT", "wait 30", "tap e_profileBT 1", "wait 60", "dump");
		Assert.Contains("request GET /api/friend/list/ 200", lines);
		Assert.Contains("text lwfObject text_username_himetomo: Ren", lines);
		Assert.Contains("text lwfObject text_himetomoNum_himetomo: 8/20 students", lines);
		Assert.Contains("request POST /api/greet/greet/1003 200", lines);
		Assert.Contains("text lwfObject text_username_greeting: You greeted Ren.", lines);
		Assert.Contains("request POST /api/greet/comment/1003 200", lines);
		Assert.Contains("text lwfObject text_comment: See you at lunch", lines);
		Assert.Contains("text lwfObject text_comment_greeting3: Your comment was sent.", lines);
		// The second friend greeted, then all with a comment; of the requests, Kai's approved and Sora's refused.
		Assert.Contains("request POST /api/greet/greet/1002 200", lines);
		Assert.Contains("text lwfObject text_username_greeting: You greeted Hana.", lines);
		Assert.Contains("text lwfObject text_username_greeting: You greeted 2 friends.", lines);
		Assert.Contains("request POST /api/greet/bulkcomment/ 200", lines);
		Assert.Contains("text lwfObject text_comment_greeting3: Your comment was sent to 2 friends.", lines);
		Assert.Contains("text lwfObject text_comment_accept: You are now friends with Sora.", lines);
		Assert.Contains("request POST /api/friend/cancel/1005 200", lines);
		Assert.Contains("text lwfObject text_notify: You declined Kai's request.", lines);
		// The request tab's sort label; the accept and refuse popups' texts went with them.
		Assert.Contains("text lwfObject text_sort: Last login: recent", lines);
		var declined = lines.Skip(lines.IndexOf("text lwfObject text_notify: You declined Kai's request.")).TakeWhile(l => !l.StartsWith("level "));
		Assert.DoesNotContain(declined, l => l.Contains("text_comment_accept") || l.Contains("text_comment_refuse"));
		// The search: an empty code is refused, a code finds its player, the recommended list's
		// second is sent a request.
		Assert.Contains("text lwfObject text_notify: Enter a friend's code.", lines);
		Assert.Contains("request GET /api/friend/search/referral/ZZ99 406", lines);
		Assert.Contains("text lwfObject text_notify: No player has that code.", lines);
		Assert.Contains("text lwfObject text_referral: MIO1", lines);
		Assert.Contains("text lwfObject text_username_search: Mio", lines);
		Assert.Contains("text lwfObject text_username_search: Taro", lines);
		Assert.Contains("request POST /api/friend/request/1008 200", lines);
		Assert.Contains("text lwfObject text_comment_applyFriend: Sent a friend request to Taro.", lines);
		// Sora, approved, greeted in the friend list (her own answer), then the three friends; the
		// recommended row's page is that player's.
		Assert.Contains("request POST /api/greet/greet/1004 200", lines);
		Assert.Contains("text lwfObject text_username_greeting: You greeted Sora.", lines);
		Assert.Contains("text lwfObject text_username_greeting: You greeted 3 friends.", lines);
		// The three sorted by the date each became a friend, Sora the newest.
		Assert.Equal(new[] { "Sora", "Ren", "Hana" }, lines.Skip(lines.IndexOf("text lwfObject text_sort: Newest friends")).Where(l => l.StartsWith("text lwfObject text_username_himetomo: ")).Take(3).Select(l => l.Split(": ")[1]));
		Assert.Contains("request GET /api/player/detail/1008 200", lines);
		Assert.Contains("text lwfObject text_username_profile: Taro", lines);
		Assert.Contains("text lwfObject text_level_profile: 21", lines);
	}

	[Fact]
	public void GreetingsScreenListsGreetingsAndGreetsBack()
	{
		Play("tap e_underMenuConnectBT", "tap e_connectGreetingBT", "wait 60",
			"tap e_greetBT", "wait 30", "tap e_txtInputBT", "type Thanks!", "wait 5", "dump", "tap e_okBT", "wait 30", "tap e_okBT", "wait 30", "dump",
			"tap e_closeBT", "wait 30", "tap e_profileBT", "wait 60", "dump");
		Assert.Contains("request GET /api/greet/list/0/10/ 200", lines);
		Assert.Contains("text lwfObject text_comment_log: Good morning!", lines);
		Assert.Contains("request POST /api/greet/greet/1002 200", lines);
		// The first greeting popup's texts with the typed comment, the third's once it is sent.
		int greeted = lines.IndexOf("popup popupPartsGreet1");
		Assert.Contains("text lwfObject text_comment: Thanks!", lines.Skip(greeted).TakeWhile(l => l != "popup popupPartsGreet2"));
		Assert.Contains("text lwfObject text_getpoint_greeting: You got 10 friend points.", lines);
		Assert.Contains("text lwfObject text_comment_greeting3: Your comment was sent.", lines);
		Assert.Contains("request POST /api/greet/comment/1002 200", lines);
		// J21: the greeting row's profile opens the sender's page.
		Assert.Contains("request GET /api/player/detail/1002 200", lines);
		Assert.Contains("text lwfObject text_username_profile: Hana", lines);
	}

	[Fact]
	public void OtherPlayersPageFromAFriendsProfileGreetsAndAppliesAsFriend()
	{
		Play("tap e_underMenuConnectBT", "tap e_connectFriendBT", "wait 60", "tap e_profileBT", "wait 60",
			"tap e_greetBT", "wait 30", "tap e_closeBT", "wait 30", "tap e_applyFriendBT", "wait 30",
			"tap e_logBT", "wait 60", "dump", "tap e_applyGuildBT", "wait 30", "tap e_side_returnBT", "wait 30", "tap e_profileBT", "wait 60",
			"tap e_applyGuildBT", "wait 30", "dump", "tap e_okBT", "wait 30", "tap e_logBT", "wait 60", "tap e_profileBT", "wait 60", "tap e_logBT", "wait 60", "dump",
			"tap e_side_returnBT", "wait 100", "tap e_side_returnBT", "wait 100", "tap e_side_returnBT", "wait 100", "tap e_tabSearchBT", "wait 60", "tap e_recommendBT", "wait 30", "tap e_profileBT 1", "wait 60",
			"tap e_applyFriendBT", "wait 30", "dump", "tap e_okBT", "wait 30", "tap e_applyFriendBT", "wait 30");
		Assert.Contains("request GET /api/player/detail/1003 200", lines);
		Assert.Contains("text lwfObject text_username_profile: Ren", lines);
		Assert.Contains("text lwfObject text_win_pvp: 9 wins", lines);
		Assert.Contains("request POST /api/greet/greet/1003 200", lines);
		// A friend's page offers no friend request; a recommended player's takes one, once.
		Assert.DoesNotContain(lines, l => l.StartsWith("request POST /api/friend/request/1003"));
		Assert.Single(lines, "request POST /api/friend/request/1008 200");
		Assert.Contains("text lwfObject text_comment_applyFriend: Sent a friend request to Taro.", lines);
		// The guild invite is sent and confirmed; the greeting log lists the player's greetings, its row opens
		// the sender's page (Hana's), whose log lists hers.
		Assert.Contains("request POST /api/guild/index/invite/send 200", lines);
		Assert.Contains("text lwfObject text_comment_invite: Invited Ren to your guild.", lines);
		Assert.Contains("list otherListScroll: 1 rows of LWFParts", lines);
		int hana = lines.IndexOf("request GET /api/player/detail/1002 200");
		Assert.Contains("text lwfObject text_comment_log: See you in the library, Ren.", lines.Take(hana));
		Assert.Contains("text lwfObject text_comment_log: Morning, Hana! Practice today?", lines.Skip(hana));
		// Each view takes only its own buttons: the log view no invite, the profile view no log row's page, nor shows its rows.
		Assert.Single(lines, "request POST /api/guild/index/invite/send 200");
		Assert.True(lines.IndexOf("request POST /api/guild/index/invite/send 200") > lines.IndexOf("request GET /api/greet/list/0/10/1003/ 200"));
		Assert.Single(lines, "request GET /api/player/detail/1002 200");
		int profile = Enumerable.Range(0, lines.Count).Where(i => lines[i] == "level othersPage").ElementAt(2);
		Assert.DoesNotContain(lines.Skip(profile + 1).TakeWhile(l => !l.StartsWith("level ")), l => l.Contains(" text_comment_log: "));
	}

	[Fact]
	public void NewsPopupListsNotificationsAndJumpsByType()
	{
		Play("tap e_newsBT", "wait 30", "tap e_detailBT 2", "wait 60", "dump", "tap e_rejectionBT 1", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_detailBT", "wait 60");
		Assert.Contains("request GET /api/notification/list 200", lines);
		Assert.Contains("popup Popup.newsInfoNewInfoBase", lines);
		Assert.Contains("text lwfObject text_infoName: You earned a new title.", lines);
		// A guild invitation lists the inviting guilds; the second is rejected and the list read again.
		Assert.Contains("popup Popup.popupNewsInfoBase_Home", lines);
		Assert.Contains("text lwfObject text_guildName: Study Circle", lines);
		Assert.Contains("text lwfObject text_guildMember: 2/30 students", lines);
		Assert.Contains("request POST /api/guild/other/invite/reject/ 200", lines);
		Assert.Equal(2, lines.Count(line => line == "request GET /api/guild/other/invite/list/ 200"));
		// Read again, the list has left the rejected guild out.
		var rejected = lines.Skip(lines.IndexOf("request POST /api/guild/other/invite/reject/ 200")).ToList();
		Assert.Contains("list guildInviteScroll: 1 rows of LWFParts", rejected);
		Assert.DoesNotContain("text lwfObject text_guildName: Study Circle", rejected);
		Assert.Contains("level playerStatus", lines);
	}

	[Fact]
	public void ReferralShowsTheCodeAndAcceptsAFriendsCode()
	{
		Play("tap e_underMenuConnectBT", "tap e_connectInvitationBT", "wait 60", "tap e_bannerBT", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_successNumBT", "wait 30", "dump",
			"tap e_closeBT", "wait 30", "tap e_reviewBT", "wait 30", "tap e_inputTxtBT", "type CD34", "tap e_inputOkBT", "wait 30", "dump");
		Assert.Contains("text lwfObject text_myCode: AB12", lines);
		// The banner's detail popup: its image row and the answer's detail text; its close button closes it.
		Assert.Contains("list detailScroll: 2 rows of LWFParts", lines);
		Assert.Contains("text textPrefab(Clone) text: Invite a friend with your code and both of you get a reward.", lines);
		Assert.Equal(2, lines.Count(line => line == "popup Popup.detailPopup"));
		// The success list's popup lists the invited player; the review's reward is asked for.
		Assert.Contains("popup Popup.successListPopup", lines);
		Assert.Contains("list ScrollArea: 1 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_name: Ren", lines);
		Assert.Contains("request POST /api/referral/acquire/review_reward 200", lines);
		Assert.Contains("request POST /api/referral/accept 200", lines);
		Assert.Contains("text lwfObject text_title: Invitation accepted", lines);
		// Its reward lines come in on its movie's timeline event (e_showTxt).
		Assert.Contains("text TextParts(Clone).0 text: Star Orb x5", lines);
	}

	[Fact]
	public void MyStatusShowsThePlayersDetails()
	{
		Play("tap e_menuBT", "tap e_u_playerStatusBT", "wait 60", "dump", "tap e_recordsBT", "wait 3", "dump", "wait 30", "tap e_commentBT", "wait 3", "dump", "wait 30",
			"tap e_playerStatusBT", "wait 3", "dump", "wait 30", "tap e_editCommentBT", "wait 30", "tap e_commentInputBT", "type Hello there", "tap e_okBT", "wait 30", "dump",
			"tap e_commentOkBT", "wait 30", "tap e_nextBT", "wait 30", "dump", "tap e_rewardGetBT", "wait 30");
		Assert.Contains("request GET /api/player/detail/ 200", lines);
		Assert.Contains("text lwfObject text_title: New student", lines);
		Assert.Contains("text lwfObject text_pvpTotalScore: 5 wins", lines);
		// The records, comment and status tabs each slide in their own page.
		Assert.Equal(new[] { "tween tab_records LWFParts.playerStatusPlayerStatusMainRecords", "tween tab_comment LWFParts.playerStatusPlayerStatusMainEditComment",
			"tween tab_playerStatus LWFParts.playerStatusPlayerStatusMain" }, lines.Where(line => line.StartsWith("tween tab_")));
		// The comment's OK closes its popup (the one that holds the button) for the confirm.
		int confirm = lines.IndexOf("text lwfObject text_commentConfirm: Hello there");
		Assert.Equal(new[] { "popup Popup.popupCommentConfirm" }, lines.Take(confirm).Skip(lines.LastIndexOf("level playerStatus", confirm)).Where(line => line.StartsWith("popup ")));
		// The typed comment is sent and shown; the next goal's rank reward is picked.
		Assert.Contains("request POST /api/user/update 200", lines);
		Assert.Equal("text lwfObject text_comment: Hello there", lines.Last(line => line.StartsWith("text lwfObject text_comment:")));
		Assert.Contains("text lwfObject text_nextReward: Star Orb x3", lines);
		Assert.Contains("request POST /api/rank/pick/ 200", lines);
	}

	[Fact]
	public void OptionsShowAndCopyTheTransferCodeAndPushSettings()
	{
		Play("tap e_menuBT", "tap e_u_settingBT", "wait 60", "dump", "tap e_mailMeBT", "wait 10", "dump", "tap e_okBT", "wait 30",
			"tap e_checkBoxBT 1", "tap e_pushSettingOkBT", "wait 30", "tap e_renameAreaBT", "type ", "tap e_okBT", "wait 30", "tap e_renameAreaBT", "type Mika", "tap e_okBT", "wait 30", "dump");
		Assert.Contains("request GET /api/device/setting/index/ 200", lines);
		Assert.Contains("text lwfObject text_notify: Code copied.", lines);
		Assert.Contains("text lwfObject text_shift: A1B2-C3D4-E5F6", lines);
		Assert.Contains("text lwfObject text_notice: AP recovered", lines);
		// The push settings are saved; an empty name keeps the old one unsent, a new one is sent.
		Assert.Contains("request POST /api/device/setting/set/push_notification/ 200", lines);
		Assert.Single(lines, "request POST /api/user/update 200");
		Assert.Contains("text lwfObject text_notify: Your name was changed.", lines);
	}

	[Fact]
	public void HelpAndRecommendedAppsOpenWithoutARequest()
	{
		Play("tap e_menuBT", "tap e_u_helpBT", "wait 60", "tap e_upperLineBT", "wait 10", "tap e_lowerLineBT", "wait 20", "dump",
			"tap e_menuBT", "tap e_u_recommendBT", "wait 60", "dump", "tap e_communityBT 1", "wait 10", "tap e_recommendTabBT", "wait 10", "tap e_appBT 1", "wait 10", "dump");
		Assert.Contains("level help", lines);
		Assert.Contains("text lwfObject text_upper: Getting started", lines);
		Assert.Contains("text lwfObject text_upper: How to play", lines);
		Assert.Contains("text lwfObject text_title: How to play", lines);
		Assert.Contains("text TextParts(Clone).0 text: Take lessons to raise your students.", lines);
		Assert.Contains("level recommendApp", lines);
		// The community list opens first; a second row of each list opens its address.
		Assert.Contains("list _scrollObjectCommunity: 4 rows of LWFParts", lines);
		Assert.Contains("open http://gamegift.jp/web/share/0000", lines);
		Assert.Contains("list _scrollObject: 2 rows of LWFParts", lines);
		Assert.Contains("open market://details?id=com.example.recommendapp2", lines);
	}
}
