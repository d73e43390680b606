using System.Linq;
using Xunit;

// J26, J27: the home screen's guild button; the guild check sends a player without a guild to the
// free guild screen, whose search lists the server's guilds and sends a join request; the guild
// founded there shows its board, invite list, news and structures, and is renamed and disbanded.
public class GuildTests : PlayerRun
{
	public GuildTests()
	{
		Play(ToHome);
	}

	[Fact]
	public void GuildButtonWithoutAGuildSearchesAndAppliesToJoin()
	{
		// The rows' buttons of the pages and the invitations' popup, none open: they reach nothing.
		Play("tap e_menuGuildBT", "wait 150", "tap e_applyGuildBT", "wait 10", "tap e_cancelGuildBT", "wait 10", "tap e_visitGuildBT", "wait 30",
			"tap e_rejectionBT", "wait 10", "tap e_agreementBT", "wait 10", "tap e_visitGuild_newInfoBT", "wait 30", "tap e_kanyuuichiranBT", "wait 20", "tap e_rejectionBT 1", "wait 30", "dump", "tap e_closeBT", "wait 10",
			"tap e_freePendingBT", "wait 30", "tap e_cancelGuildBT", "wait 20", "tap e_okBT", "wait 30", "dump", "tap e_side_returnBT", "wait 20");
		Play("tap e_freeSearchBT", "wait 30", "tap e_searchGuildBT", "wait 20", "tap e_iconTraditionChangeBT", "wait 5", "tap e_iconPlayGvgChangeBT", "wait 5", "tap e_iconPlayGvgChangeBT", "wait 5", "tap e_okBT", "wait 30", "dump", "tap e_applyGuildBT 1", "wait 30", "dump");
		Play("tap e_closeBT", "wait 10", "tap e_visitGuildBT 1", "wait 60", "tap e_requestBT", "wait 30", "dump", "tap e_side_returnBT", "wait 150", "tap e_freeFoundationBT", "wait 30", "tap e_okBT", "wait 20", "dump",
			"tap e_closeBT", "wait 10", "tap e_freeFoundationBT", "wait 30", "tap e_inputGuildNameBT", "wait 5", "type Book Club", "wait 10", "tap e_okBT", "wait 20", "dump", "tap e_okBT", "wait 200", "dump");
		// The founded guild's board, invite list, news and structures.
		Play("tap e_tabBoardBT", "wait 30", "dump", "tap e_tabInviteBT", "wait 30", "dump", "tap e_sideInfoBT", "wait 100", "tap e_tabSituationBT", "wait 30", "dump",
			"tap e_side_returnBT", "wait 200", "tap e_sideStructureBT", "wait 100", "tap e_structureSchoolRoom1BT", "wait 30", "dump");
		// Its management: its tradition set, renamed, disbanded.
		Play("tap e_sideManageBT", "wait 100", "tap e_gmTraditionSettingBT", "wait 20", "tap e_iconTraditionChangeBT", "wait 5", "tap e_okBT", "wait 30",
			"tap e_gmChangeNameBT", "wait 20", "tap e_inputGuildNameBT", "wait 5", "type Poem Club", "wait 10", "tap e_okBT", "wait 30", "tap e_gmBreakUpBT", "wait 20", "dump", "tap e_okBT", "wait 100", "dump");
		Assert.Single(lines, "request POST /api/guild/other/invite/reject/ 200");
		Assert.DoesNotContain("request POST /api/guild/other/invite/approve/ 200", lines);
		Assert.DoesNotContain("level otherGuild", lines.TakeWhile(l => l != "request POST /api/guild/other/request/join/ 200"));
		Assert.Contains("text lwfObject text_alert: 1", lines);
		Assert.Contains("list guildInviteScroll: 1 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_guildComment: Anyone welcome", lines);
		Assert.Contains("request POST /api/guild/other/request/join/delete/ 200", lines);
		Assert.Contains("text lwfObject text_searchResultTradition: Casual", lines);
		Assert.Contains("text lwfObject text_searchResultPlayGvg: Once a week", lines);
		Assert.Contains("level freeGuild", lines);
		Assert.Contains("request POST /api/guild/other/search/ 200", lines);
		Assert.Contains("text lwfObject text_guildName: Tea Club", lines);
		Assert.Contains("request POST /api/guild/other/request/join/ 200", lines);
		Assert.Contains("text lwfObject text_notify: Your join request was sent.", lines);
		// The search's second guild visited: its own page.
		Assert.Contains("request GET /api/guild/other/index/8 200", lines);
		Assert.Contains("text lwfObject text_guildName: Drama Club", lines);
		Assert.Contains("text lwfObject text_1stBattleTime: 12:00 - 13:00", lines);
		// Its page counts the members its search row does.
		int visited = lines.IndexOf("request GET /api/guild/other/index/8 200");
		Assert.Contains("text lwfObject text_guildMember: 3/30 students", lines.Take(visited));
		Assert.Contains("text lwfObject text_guildMember: 3/30 students", lines.Skip(visited));
		Assert.Equal(2, lines.Count(l => l == "request POST /api/guild/other/request/join/ 200"));
		Assert.Contains("text lwfObject text_notify: Please enter a guild name.", lines);
		Assert.Contains("text lwfObject text_inputGuildNameConfirm: Book Club", lines);
		int founded = lines.IndexOf("request POST /api/guild/organizer/organize 200");
		// The founded guild kept: its guild top with its name; its board, invite list, news and structures.
		Assert.Equal("level guildTop", lines.Skip(founded).First(l => l.StartsWith("level ")));
		Assert.Equal("text lwfObject text_guildName: Book Club", lines.Skip(founded).First(l => l.Contains(" text_guildName: ")));
		Assert.Contains("text lwfObject text_boardComment: Welcome! Say hello here.", lines);
		Assert.Contains("list inviteSrollObject: 2 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_info: Player joined the guild.", lines);
		Assert.Contains("text lwfObject text_structureName: Blue classroom", lines);
		Assert.Contains("request POST /api/guild/organizer/tradition/ 200", lines);
		Assert.Contains("text lwfObject text_guildName: Poem Club", lines.Skip(lines.IndexOf("request POST /api/guild/organizer/name/modify/ 200")));
		Assert.Contains("text lwfObject text_breakUp: Disband Poem Club?", lines);
		Assert.Equal("level freeGuild", lines.Skip(lines.IndexOf("request POST /api/guild/organizer/disband/ 200")).Last(l => l.StartsWith("level ")));
	}
}

// J26: a guild leader's guild button opens the guild top, whose board tab lists the posts and
// posts a typed message.
public class GuildMemberTests : PlayerRun
{
	public GuildMemberTests() : base("guild")
	{
		Play(ToHome);
	}

	[Fact]
	public void GuildButtonOpensTheGuildTopAndItsBoardTakesAPost()
	{
		Play("tap e_menuGuildBT", "wait 200", "dump", "tap e_userDetailBT", "wait 30", "tap e_tabBoardBT", "wait 30", "tap e_contributeBT", "wait 20", "tap e_inputContributeBT", "wait 5", "type See you there!", "wait 10", "dump", "tap e_okBT", "wait 30");
		Play("tap e_dustBoxBT", "wait 20", "dump", "tap e_deleteBT", "wait 30", "tap e_tabInviteBT", "wait 30", "tap e_allApplyBT", "wait 30", "dump", "tap e_okBT", "wait 30", "tap e_inviteBT 1", "wait 30", "dump", "tap e_okBT", "wait 30",
			"tap e_userDetailBT 1", "wait 100", "dump", "tap e_side_returnBT", "wait 200", "tap e_sideInfoBT", "wait 100", "dump",
			"tap e_tabSituationBT", "wait 30", "dump", "tap e_tabMemberBT", "wait 30", "dump",
			"tap greetingMC/inviteBT 0", "wait 30", "tap e_visitMemberBT 0", "wait 30",
			"tap greetingMC/inviteBT 1", "wait 30", "dump", "tap e_okBT", "wait 30", "tap e_okBT", "wait 30", "dump", "tap e_closeBT", "wait 10",
			"tap e_allGreetingBT", "wait 30", "tap e_okBT", "wait 30", "tap e_okBT", "wait 30", "tap e_closeBT", "wait 10", "tap e_visitMemberBT 1", "wait 100", "dump", "tap e_side_returnBT", "wait 200");
		// The guild's management (its popups' rows and OK, none open, take no taps): the join requests (the requester's page; one refused, then approved), its tradition set, renamed, a vice leader named; its structures: a treasure delivered to each of two classrooms.
		Play("tap e_sideManageBT", "wait 100", "tap e_removalBT", "wait 10", "tap e_kyouseidattaiBT", "wait 10", "tap e_choiseFavoriteBT", "wait 10", "tap e_okBT", "wait 10", "tap e_gmAgreementBT", "wait 20", "dump", "tap e_userDetailBT 0", "wait 100", "dump", "tap e_side_returnBT", "wait 100", "tap e_gmAgreementBT", "wait 20", "tap e_rejectionBT 0", "wait 30", "tap e_agreementBT 0", "wait 30", "dump", "tap e_closeBT", "wait 10",
			"tap e_gmTraditionSettingBT", "wait 20", "tap e_iconTraditionChangeBT", "wait 5", "tap e_iconTraditionChangeBT", "wait 5", "tap e_iconTraditionBeginnerChangeBT", "wait 5", "tap e_inputCommentBT", "wait 5", "type Tea on Fridays.", "wait 10", "dump", "tap e_okBT", "wait 30",
			"tap e_gmTraditionSettingBT", "wait 20", "dump", "tap e_closeBT", "wait 10", "tap e_gmChangeNameBT", "wait 20", "dump", "tap e_inputGuildNameBT", "wait 5", "type Chess Club", "wait 10", "tap e_okBT", "wait 30",
			"tap e_gmSubMasterBT", "wait 20", "dump", "tap e_appointBT 0", "wait 20", "dump", "tap e_okBT", "wait 30", "dump", "tap e_closeBT", "wait 10");
		// The vice leader removed, the member expelled, a favourite student chosen.
		Play("tap e_gmSubMasterRemovalBT", "wait 20", "tap e_removalBT 0", "wait 20", "dump", "tap e_okBT", "wait 30", "tap e_closeBT", "wait 10",
			"tap e_gmForceWithdrawalBT", "wait 20", "tap e_kyouseidattaiBT 0", "wait 20", "tap e_okBT", "wait 30", "dump", "tap e_okBT", "wait 10", "tap e_closeBT", "wait 10",
			"tap e_gmFavoriteSettingBT", "wait 30", "tap e_favoriteSetCBT", "wait 20", "dump", "tap e_choiseFavoriteBT 1", "wait 30", "tap e_side_returnBT", "wait 60");
		Play("tap e_sideStructureBT", "wait 100", "tap e_structureSchoolRoom1BT", "wait 30", "dump", "tap e_sendBT 0", "wait 20", "tap e_plusBT", "wait 5", "dump", "tap e_okBT", "wait 20", "dump", "tap e_okBT", "wait 30");
		// Back at the structures, the pink classroom's treasure (a page of the same series) delivered.
		Play("tap e_side_returnBT", "wait 100", "tap e_structureSchoolRoom2BT", "wait 30", "dump", "tap e_sendBT 0", "wait 20", "tap e_okBT", "wait 20", "dump", "tap e_okBT", "wait 30", "dump");
		// Back at the management, Hana named vice leader again and handed the lead: the vice leaders' list's row (the player's) opens the player's own page; the guild disbanded.
		Play("tap e_sideManageBT", "wait 100", "tap e_gmSubMasterBT", "wait 20", "tap e_appointBT 0", "wait 20", "tap e_okBT", "wait 30", "tap e_closeBT", "wait 10",
			"tap e_gmDelegationBT", "wait 20", "tap e_appointBT 0", "wait 20", "tap e_okBT", "wait 30", "tap e_closeBT", "wait 10", "tap e_gmSubMasterRemovalBT", "wait 20", "tap e_userDetailBT 0", "wait 100", "dump",
			"tap e_side_returnBT", "wait 100", "tap e_gmBreakUpBT", "wait 20", "dump", "tap e_okBT", "wait 100");
		Assert.Contains("level guildTop", lines);
		Assert.Contains("text lwfObject text_traditionComment: We meet after class.", lines);
		Assert.Contains("text lwfObject text_boardComment: Practice is on Friday.", lines);
		Assert.Contains("text lwfObject text_inputContribute: See you there!", lines);
		Assert.Contains("request POST /api/guild/bbs/post/ 200", lines);
		// The join request waiting: told on the guild top, listed in its popup, refused and approved.
		Assert.Contains("text lwfObject text_information: Join requests: 1", lines);
		int requests = lines.IndexOf("text lwfObject text_manageTitle: Join requests");
		Assert.True(requests > 0 && lines[requests + 2] == "text lwfObject text_agreementName: Yuki" && lines[requests + 3] == "list greementScroll: 1 rows of LWFParts");
		// The requester's row opens her own page.
		Assert.Contains("request GET /api/player/detail/23 200", lines);
		Assert.Contains("text lwfObject text_username_profile: Yuki", lines);
		int rejected = lines.IndexOf("request POST /api/guild/organizer/reject/ 200");
		Assert.True(rejected > requests && lines.IndexOf("request POST /api/guild/organizer/approve/ 200") > rejected);
		Assert.Contains("list inviteSrollObject: 2 rows of LWFParts", lines);
		Assert.Contains("text TextParts(Clone).0 text: Invited Kaede", lines);
		// The second player invited alone: the result names only her.
		Assert.Contains("text TextParts(Clone).0 text: Invited Nao", lines);
		// The invite result's OK closes it and searches again.
		Assert.Equal(3, lines.Count(l => l == "request POST /api/guild/index/invite/search/ 200"));
		// The second invited player's profile opens from its row (the top tab's tap reached no row).
		Assert.Single(lines, "request GET /api/player/detail/22 200");
		Assert.Contains("text lwfObject text_username_profile: Nao", lines);
		Assert.Contains("text lwfObject text_contributeUser: Hana", lines);
		Assert.Contains("request POST /api/guild/bbs/delete/ 200", lines);
		// The guild's info page: its data and its leader.
		Assert.Contains("level guildInfo", lines);
		Assert.Contains("text lwfObject text_guildDate: 2015/04/01", lines);
		Assert.Contains("text lwfObject text_masterName: Player", lines);
		// Its news and members pages.
		Assert.Contains("text lwfObject text_info: Hana joined the guild.", lines);
		Assert.Contains("list memberScroll: 2 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_post: Leader", lines);
		Assert.Contains("text lwfObject text_popularParam: MVP: 120", lines);
		Assert.Contains("text lwfObject text_lastLogin: Just now", lines);
		Assert.Contains("text lwfObject text_lastLogin: 2 hours ago", lines);
		// The player's own row offers no greeting and no visit; greeting all greets the others alone.
		Assert.DoesNotContain("request POST /api/greet/greet/1 200", lines);
		int handedOver = lines.IndexOf("request POST /api/guild/organizer/assignment/master/ 200");
		Assert.DoesNotContain("request GET /api/player/detail/1 200", lines.Take(handedOver));
		// The player's own page: in the guild, at the level its member lists give.
		var own = lines.Skip(lines.IndexOf("request GET /api/player/detail/1 200", handedOver)).ToList();
		Assert.Contains("text lwfObject text_guild_profile: Tea Club", own);
		Assert.Contains("text lwfObject text_level_profile: 10", own);
		// A member's visit (Hana's row) opens her page.
		Assert.Contains("text lwfObject text_username_profile: Hana", lines.SkipWhile(l => l != "request GET /api/player/detail/2 200"));
		Assert.Equal(2, lines.Count(l => l == "request POST /api/greet/greet/2 200"));
		// A member greeted from the members page: the greeting popups with their texts, the comment sent.
		Assert.Contains("text lwfObject text_username_greeting: You greeted Hana.", lines);
		Assert.Contains("request POST /api/greet/comment/2 200", lines);
		Assert.Contains("text lwfObject text_comment_greeting3: Your comment was sent.", lines);
		Assert.Contains("request POST /api/guild/organizer/name/modify/ 200", lines);
		// The rename's answer carries the name typed.
		Assert.Contains("text lwfObject text_guildName: Chess Club", lines.Skip(lines.IndexOf("request POST /api/guild/organizer/name/modify/ 200")));
		// The tradition's answer carries what was sent: its popup opens again with the comment typed, the rename's with the guild's name.
		int tradition = lines.IndexOf("request POST /api/guild/organizer/tradition/ 200");
		Assert.True(tradition > 0);
		Assert.Equal("text lwfObject text_traditionComment: Tea on Fridays.", lines.Skip(tradition).First(l => l.Contains(" text_traditionComment: ")));
		Assert.Equal("text lwfObject text_inputSearchName: Tea Club", lines.Skip(tradition).First(l => l.Contains(" text_inputSearchName: ")));
		Assert.Contains("list viceAppointScroll: 1 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_viceAppoint: Make Hana vice leader?", lines);
		Assert.Contains("request POST /api/guild/organizer/assignment/submaster/ 200", lines);
		Assert.Contains("list viceAppointScroll: 0 rows", lines);
		Assert.Contains("text lwfObject text_viceRemoval: Remove Hana as vice leader?", lines);
		Assert.Contains("request POST /api/guild/organizer/removal/submaster/ 200", lines);
		Assert.Contains("text lwfObject text_notify: Hana was removed from the guild.", lines);
		Assert.Contains("list choiceFavoriteScroll: 8 rows of LWFParts", lines);
		Assert.Contains("request POST /api/guild/organizer/favorite/ 200", lines);
		Assert.Contains("text lwfObject text_breakUp: Disband Tea Club?", lines);
		Assert.Contains("request POST /api/guild/organizer/disband/ 200", lines);
		Assert.Contains("level guildStructure", lines);
		Assert.Contains("text lwfObject text_structureName: Blue classroom", lines);
		Assert.Contains("list structurePossesScroll: 1 rows of LWFParts", lines);
		Assert.Contains("text lwfObject text_point: 2", lines);
		Assert.Contains("text lwfObject text_nowBtNum: Send Diary page 1?", lines);
		Assert.Contains("text lwfObject text_structureName: Pink classroom", lines);
		Assert.Contains("text lwfObject text_name: Diary page 2", lines);
		Assert.Contains("text lwfObject text_nowBtNum: Send Diary page 2?", lines);
		int delivered = lines.LastIndexOf("request POST /api/guild/artifact/deliver/ 200");
		Assert.True(delivered > lines.IndexOf("request POST /api/guild/artifact/deliver/ 200"));
		Assert.Equal("text lwfObject text_structureName: Pink classroom", lines.Skip(delivered).First(l => l.Contains(" text_structureName: ")));
	}
}

// J26: a guild's vice leader, to whom its leader hands the lead, refuses and then accepts it from
// the guild top's notice, opens its own page from the management's expel list, sets a favourite student and leaves the guild from the management screen; the leave's
// success sends the player to the free guild screen, which stays; an invitation's approval there
// joins the second inviting guild, whose guild top opens with its own leader and members.
public class GuildLeaveTests : PlayerRun
{
	public GuildLeaveTests() : base("guildmember")
	{
		Play(ToHome);
	}

	[Fact]
	public void MemberLeavesTheGuild()
	{
		Play("tap e_menuGuildBT", "wait 200", "dump", "tap e_infoBT", "wait 30", "dump", "tap e_refuseBT", "wait 30", "dump", "tap e_okBT", "wait 20",
			"tap e_infoBT", "wait 30", "tap e_agreementBT", "wait 30", "dump", "tap e_okBT", "wait 20",
			"tap e_sideManageBT", "wait 100", "tap e_vgmForceWithdrawalBT", "wait 20", "tap e_userDetailBT 0", "wait 100", "dump", "tap e_side_returnBT", "wait 100", "tap e_vgmFavoriteSettingBT", "wait 30", "tap e_favoriteSetCBT", "wait 20", "tap e_choiseFavoriteBT 1", "wait 30", "tap e_side_returnBT", "wait 60", "tap e_vgmWithdrawalBT", "wait 30", "dump", "tap e_okBT", "wait 200", "dump",
			"tap e_kanyuuichiranBT", "wait 20", "dump", "tap e_agreementBT 1", "wait 200", "dump", "tap e_sideInfoBT", "wait 100", "dump");
		// The lead handed over: told on the guild top, its popup refused and then accepted, each closing it.
		Assert.Contains("text lwfObject text_information: You have been asked to lead the guild.", lines);
		int denied = lines.IndexOf("request POST /api/guild/organizer/denial/master/ 200"), declined = lines.IndexOf("text lwfObject text_notify: You declined to lead the guild.");
		int accepted = lines.IndexOf("request POST /api/guild/organizer/accept/master/ 200"), led = lines.IndexOf("text lwfObject text_notify: You are now the guild leader.");
		Assert.True(denied > lines.IndexOf("text lwfObject text_agreement: Become the guild leader?") && declined > denied && accepted > declined && led > accepted);
		Assert.DoesNotContain("popup Popup.PopUpGuildAgreement", lines.Skip(denied).Take(declined - denied).Concat(lines.Skip(accepted).Take(led - accepted)));
		// Each answer redraws the guild top from the guild fetched again, not from the one cached before it.
		int deniedIndex = lines.IndexOf("request GET /api/guild/index/ 200", denied), acceptedIndex = lines.IndexOf("request GET /api/guild/index/ 200", accepted);
		Assert.True(deniedIndex > denied && deniedIndex < accepted && acceptedIndex > accepted && acceptedIndex < lines.IndexOf("request GET /api/player/detail/1 200"));
		// The expel list's row of the player (not the leader) opens the player's own page: in the guild, at its member list's level.
		var own = lines.Skip(lines.IndexOf("request GET /api/player/detail/1 200")).ToList();
		Assert.Contains("text lwfObject text_guild_profile: Tea Club", own);
		Assert.Contains("text lwfObject text_level_profile: 10", own);
		// A favourite student set by the vice leader.
		Assert.Contains("request POST /api/guild/organizer/favorite/ 200", lines);
		Assert.Contains("text lwfObject text_traditionComment: Leave Tea Club?", lines);
		var left = lines.Skip(lines.IndexOf("request POST /api/guild/organizer/leave/voluntary/ 200")).ToList();
		Assert.Contains("request GET /api/guild/index/ 200", left);
		var joined = left.Skip(left.IndexOf("request POST /api/guild/other/invite/approve/ 200")).ToList();
		Assert.DoesNotContain("level guildTop", left.Take(left.Count - joined.Count));
		Assert.Contains("level freeGuild", left);
		Assert.Contains("level guildTop", joined);
		Assert.Contains("text lwfObject text_guildName: Study Circle", joined);
		Assert.Contains("text lwfObject text_traditionComment: We study together.", joined);
		// Its own leader and members, the player among them, where its invitation counted two.
		Assert.Contains("text lwfObject text_guildMember: 2/30 students", left.Take(left.Count - joined.Count));
		Assert.Contains("text lwfObject text_masterName: Ren", joined);
		Assert.Contains("text lwfObject text_guildMember: 3/30 students", joined);
	}
}
