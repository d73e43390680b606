using System.Linq;
using Xunit;

// J27: a guild member's festival button opens the guild festival screen; its leader enters the
// festival and looks at the guild's record (a match's battle log, a player's page).
public class GvgTests : PlayerRun
{
	public GvgTests() : base("guild")
	{
		Play(ToHome);
	}

	[Fact]
	public void FestivalButtonShowsTheFestivalEntryAndRecord()
	{
		Play("tap e_underMenuGuildBT", "wait 20", "tap e_guildFestivalBT", "wait 60", "dump", "tap e_gvgRewardBT", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_entryBT", "wait 20", "tap e_timeSet_1stBT", "wait 20", "tap e_entryTimeBT 1", "wait 20",
			"tap e_timeSet_2ndBT", "wait 20", "tap e_entryTimeBT 2", "wait 20", "dump", "tap e_setBT", "wait 30", "tap e_gvgRecordBT", "wait 30", "dump",
			"tap e_entryMenberBT 0", "wait 30", "dump", "tap e_closeBT", "wait 10", "tap e_entryMenberBT 1", "wait 30", "dump", "tap e_closeBT", "wait 10");
		// The deck setup: the festival's decks listed, the second chosen in the drop-down, the back row chosen and set.
		Play("tap e_closeBT", "wait 10", "tap e_setDeckBT", "wait 20", "tap e_deckSetBT", "wait 10", "dump", "tap list2BT", "wait 10", "tap e_backBT", "wait 10", "dump", "tap e_set_deckBT", "wait 30", "dump");
		// A match's battle log; its player opens that player's page.
		Play("tap e_gvgRecordBT", "wait 30", "tap e_entryMenberBT 0", "wait 30", "tap e_actionRecordBT", "wait 30", "dump", "tap e_closeBT", "wait 10", "tap e_detailTeacherBT 1", "wait 60", "dump");
		Assert.Contains("level gvgTop", lines);
		Assert.Contains("text lwfObject text_gvgComment: Your guild has not entered the festival.", lines);
		// The entry's texts show in its popup, not on the top before it opens.
		Assert.DoesNotContain(lines.TakeWhile(l => l != "popup popUpReward"), l => l.Contains(" text_gvgEntryPopUpComment: "));
		Assert.Contains("text lwfObject text_gvgEntryPopUpComment: Win twice to reach the final.", lines);
		Assert.Contains("text lwfObject text_1ndBattleTimeList: 12:00 - 13:00", lines);
		Assert.Contains("text lwfObject text_2ndBattleTimeList: 19:00 - 20:00", lines);
		// The rewards' popup lists the win and entry rewards; its close button closes it (the entry's dump shows it no more).
		var reward = lines.SkipWhile(l => l != "popup popUpReward").TakeWhile(l => l != "request POST /api/guildbattle/entry 200").ToList();
		Assert.Contains("text lwfObject text_popUpTitle: Rewards", reward);
		Assert.Contains("text lwfObject text_rewardName: Star Orb x100", reward);
		Assert.Contains("list scrollArea: 2 rows of LWFParts", reward);
		Assert.Equal(2, reward.Count(l => l == "popup popUpReward"));
		Assert.Contains("request POST /api/guildbattle/entry 200", lines);
		Assert.Contains("popup popUpRecord", lines);
		Assert.Contains("text lwfObject text_winNum: 4 wins", lines);
		Assert.Contains("text lwfObject text_enemyGuildName_list: Chess Club", lines);
		// Each of the record's rows opens its match's detail: the match, its rewards and its players.
		Assert.Contains("request GET /api/guildbattle/result/detail/3_9/ 200", lines);
		Assert.Contains("popup popUpResultDetail", lines);
		Assert.Contains("text lwfObject text_popUpTitle: 2015/4/2 19:00 Chess Club", lines);
		Assert.Contains("text lwfObject text_rewardName: Star Orb x300", lines);
		Assert.Contains("text lwfObject text_name_list: Ren", lines);
		Assert.Contains("text lwfObject text_popUpTitle: 2015/3/26 12:00 Go Club", lines);
		Assert.Contains("text lwfObject text_name_list: Kai", lines);
		Assert.Contains("text lwfObject text_memberNum: 2/30 students", lines);
		// The past match's battle log: its own guilds' moves.
		var log = lines.Skip(lines.IndexOf("request GET /api/guildbattle/history/3_9/0/20 200")).ToList();
		Assert.Contains("text lwfObject text_name: [front]Ren", log);
		Assert.Contains("text lwfObject text_ap: 1 hit: <color=red>40</color> damage", log);
		Assert.Contains("list _scrollArea: 2 rows of GvgBattleActiveHistoryDetail", log);
		Assert.Contains("request GET /api/player/detail/5 200", lines);
		Assert.Contains("text lwfObject text_username_profile: Ren", lines);
		Assert.Contains("text lwfObject text_guild_profile: Chess Club", lines);
		Assert.Contains("popup PopUpGvgDeck(Clone)", lines);
		Assert.Contains("text lwfObject text_list2: Festival deck 1", lines);
		Assert.Contains("request POST /api/carddeck/guildbattle/setup/ 200", lines);
		Assert.Contains("text PopUpGvgDeck(Clone) text_deck: Festival deck 1", lines);
		Assert.Contains("text lwfObject text_selectedClass: Festival deck 1", lines);
		Assert.Contains("text lwfObject text_position: Back", lines);
	}
}

// J27: while the festival battle runs, the festival screen's battle button opens the battle, which
// shows both guilds (the enemy's members listed) and polls for the battle's news; a front heal
// chosen from its commands is sent, a performance run and a member shifted; the AP recovery's speak
// sent, the action record listed.
public class GvgBattleTests : PlayerRun
{
	public GvgBattleTests() : base("gvgbattle")
	{
		Play(ToHome);
	}

	[Fact]
	public void BattleButtonOpensTheRunningBattleAndPollsIt()
	{
		Play("dump", "wait 60", "dump", "tap e_underMenuGuildBT", "wait 20", "tap e_guildFestivalBT", "wait 200", "dump", "tap e_setDeckBT", "wait 30", "dump",
			"tap e_gvgRewardBT", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_playerGuildBT", "wait 30", "dump", "tap e_closeBT", "wait 30", "tap e_enemyGuildBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap e_goGvgBattleBT", "wait 450", "dump", "tap e_enemyGuildBT", "wait 30", "dump", "tap e_closeBT", "wait 30",
			"tap e_commentBT", "wait 30", "dump", "tap e_writeBT", "wait 20", "tap e_inputBT", "wait 5", "type Meet at the gate", "wait 10", "tap e_writeBT", "wait 30", "dump",
			"tap e_closeBT", "wait 30", "dump");
		// The festival quest: two taps counted, sent on leaving, and counted in its next entry.
		Play("tap e_recoveryQuestBT", "wait 100", "tap live2DTouchArea", "wait 60", "tap SerifTouchArea", "wait 60", "tap live2DTouchArea", "wait 60", "tap SerifTouchArea", "wait 60", "dump",
			"tap e_side_returnBT", "wait 200", "tap e_recoveryQuestBT", "wait 100", "dump", "tap e_side_returnBT", "wait 200");
		// The AP recovery opened (a performance refused while it is) and closed, then a performance.
		Play("tap e_recoveryApBT", "dump", "wait 30", "tap e_specialSkillBT", "wait 30", "tap e_commandCloseBT", "dump", "wait 30",
			"tap e_specialSkillBT", "wait 30", "dump", "tap e_commandBT 0", "wait 120", "dump",
			"tap e_changeBT", "wait 30", "tap e_memverListlBT 0", "wait 20", "dump", "tap e_okBT", "dump", "wait 200");
		// The home's festival timer counts down (two seconds between the dumps); the festival top names both guilds.
		Assert.True(lines.Contains("text lwfObject text_GvGTime: 0:29:37") && lines.Contains("text lwfObject text_GvGTime: 0:29:35"));
		Assert.Contains("text lwfObject text_playerGuildName: Tea Club", lines);
		// The entry's popups stay shut (their texts unseen), and the deck window hidden during the
		// battle holds its deck button: a tap on it opens nothing.
		var top = lines.Skip(lines.IndexOf("level gvgTop")).TakeWhile(l => l != "level GvgBattle").ToList();
		Assert.DoesNotContain(top, l => l.Contains(" text_gvgEntryPopUpComment: ") || l.StartsWith("list _entryTimeScroll"));
		Assert.DoesNotContain("popup PopUpGvgDeck(Clone)", top);
		// The festival top's rewards and both guilds' members during the battle.
		Assert.Contains("text lwfObject text_rewardName: Star Orb x300", top);
		Assert.Contains("text lwfObject text_name: Mio", top);
		Assert.Contains("text lwfObject text_name: Ren", top);
		Assert.Equal(new[] { "list scrollArea: 2 rows of LWFParts", "list scrollArea: 2 rows of LWFParts", "list scrollArea: 1 rows of LWFParts" }, top.Where(l => l.StartsWith("list scrollArea: ")));
		Assert.Contains("request GET /api/guildbattle/battle/index 200", lines);
		// The screens left behind (kept by the scene changes) gave their render layers back.
		Assert.DoesNotContain("[Error] RenderManager: no free layer", errors);
		Assert.Contains("level GvgBattle", lines);
		Assert.Contains("text lwfObject text_enemyGuildName: Chess Club", lines);
		// It opens with its guild's front and back counts.
		Assert.Equal(new[] { "text lwfObject text_entryMemberNum_front: 1 members", "text lwfObject text_entryMemberNum_back: 1 members" }, lines.Skip(lines.IndexOf("level GvgBattle")).Where(l => l.Contains(" text_entryMemberNum_")).Take(2));
		Assert.Contains("request GET /api/guildbattle/battle/update/data/0/0 200", lines);
		// The enemy guild's member list: its own members, and the enemy guild stays.
		var enemy = lines.Skip(lines.IndexOf("request GET /api/guildbattle/player/list/2/ 200")).TakeWhile(l => !l.StartsWith("list scrollArea")).ToList();
		Assert.Contains("text lwfObject text_popUpTitle: Chess Club", enemy);
		Assert.Equal(new[] { "text lwfObject text_name: Ren" }, enemy.Where(l => l.StartsWith("text lwfObject text_name: ")));
		Assert.DoesNotContain(lines.Skip(lines.IndexOf("request GET /api/guildbattle/player/list/2/ 200")), l => l == "text lwfObject text_enemyGuildName: Tea Club");
		// The comments: the list in its popup, an empty one refused, a typed one written (the list
		// shows it, the input is cleared), the popup closed.
		Assert.Contains("popup Popup.GvgBattlePopUpComment", lines);
		Assert.Contains("text lwfObject text_popUpTitle: Messages", lines);
		Assert.Contains("text lwfObject text_comment: Good luck!", lines);
		int write = lines.IndexOf("request POST /api/guildbattle/battle/comment/write/ 200");
		Assert.Single(lines, "request POST /api/guildbattle/battle/comment/write/ 200");
		Assert.Equal("text lwfObject text_comment: ", lines.Skip(write).First(l => l.Contains(" text_comment: ")));
		Assert.Contains("list _scrollArea: 2 rows of LWFParts", lines.Skip(write));
		Assert.Contains("text lwfObject text_comment: Meet at the gate", lines.Skip(write));
		Assert.DoesNotContain("popup Popup.GvgBattlePopUpComment", lines.Skip(lines.IndexOf("list _scrollArea: 2 rows of LWFParts")));
		Assert.Contains("text lwfObject text_area: Festival practice", lines);
		Assert.Equal("request POST /api/gvgquest/execute/ 200", lines.Single(l => l.StartsWith("request POST /api/gvgquest/")));
		Assert.Equal("text lwfObject text_areaPer: 20%", lines.Skip(lines.LastIndexOf("level gvgQuest")).First(l => l.StartsWith("text lwfObject text_areaPer: ")));
		// The AP recovery slid in and, closed, out again.
		Assert.Equal(2, lines.Count(l => l == "tween iTweenTranslate recoveryAp"));
		// A performance: the guild's skill listed, run and shown counting down to its start.
		Assert.Contains("text lwfObject text_title: Festival Spirit", lines);
		Assert.Contains("request POST /api/guildbattle/battle/performance/execute/ 200", lines);
		Assert.Contains("text lwfObject text_playerSkillName: Festival Spirit", lines);
		Assert.Contains(lines, l => l.StartsWith("text lwfObject text_playerSkillTime: 0:5"));
		// A shift: the back row's member listed, the swap and its cost confirmed, and sent.
		Assert.Contains("request GET /api/guildbattle/player/list/1/ 200", lines);
		Assert.Contains("popup Popup.GuildChangeMember", lines);
		Assert.Contains("text lwfObject text_notify: Swap in Mio for 10 AP? AP: 20 -> 10", lines);
		Assert.Contains("request POST /api/guildbattle/battle/shift/ 200", lines);
		// The performance's countdown goes on through the shift.
		int shifted = lines.IndexOf("request POST /api/guildbattle/battle/shift/ 200");
		Assert.Equal(lines.Take(shifted).Last(l => l.Contains(" text_playerSkillTime: ")), lines.Skip(shifted).First(l => l.Contains(" text_playerSkillTime: ")));
	}

	[Fact]
	public void HealCommandIsSent()
	{
		Play("tap e_underMenuGuildBT", "wait 20", "tap e_guildFestivalBT", "wait 200", "tap e_goGvgBattleBT", "wait 1800", "tap e_healBT", "wait 30", "tap e_commandBT", "wait 60", "dump",
			"tap e_healBT", "wait 30", "tap e_commandBT", "wait 60", "tap e_commandCloseBT", "wait 30",
			"tap e_recoveryMiniGameBT", "wait 10", "dump", "wait 50", "tap touchBT", "wait 150", "dump",
			"tap e_specialSkillBT", "wait 30", "tap e_commandBT 0", "wait 120", "dump", "tap e_changeBT", "wait 30", "tap e_memverListlBT 0", "wait 20", "tap e_okBT", "wait 200", "dump",
			"tap e_recoveryApBT", "wait 30", "tap e_recoveryMiniGameBT", "wait 10", "dump", "tap e_specialSkillBT", "wait 30", "tap e_commandBT 0", "wait 60", "dump", "wait 300");
		// The AP recovery's speak, first opened: its three messages listed, a second chosen and sent; then the action record.
		Play("tap e_recoveryTubuyakiBT", "wait 20", "tap e_selectBT", "wait 10", "dump", "tap list2BT", "wait 10", "dump", "tap e_setBT", "wait 150", "dump",
			"tap e_actionRecordBT", "wait 30", "dump");
		// After a minute of polling, the heal's answer (a newer history) is applied on screen, and
		// the polls, a performance and a shift after it keep it.
		int heal = lines.IndexOf("request POST /api/guildbattle/battle/attack/execute/ 200");
		// The heal list opened again with the party's HP full: its greyed-out row, tapped, sends nothing.
		Assert.Single(lines, "request POST /api/guildbattle/battle/attack/execute/ 200");
		Assert.True(heal > 0 && lines.Take(heal).Count(l => l.StartsWith("request GET /api/guildbattle/battle/update/data/")) >= 5);
		Assert.True(lines.IndexOf("text lwfObject text_life: 100/100", heal) > heal);
		int shift = lines.IndexOf("request POST /api/guildbattle/battle/shift/ 200");
		Assert.True(shift > heal);
		Assert.Equal("text lwfObject text_life: 100/100", lines.Last(l => l.StartsWith("text lwfObject text_life: ")));
		Assert.Equal("level GvgBattle", lines.Last(l => l.StartsWith("level ")));
		// The recovery roulette comes in (its frame slides to the middle).
		Assert.Contains("tween _rouletteFrameLwf lwfObject", lines);
		// Its stop, tapped, sends the result; the answer's status shows the AP recovered, the battle
		// polls on, and the roulette, once used, does not come in again.
		int roulette = lines.IndexOf("request POST /api/guildbattle/battle/recovery/roulette/ 200");
		Assert.True(roulette > 0 && lines.IndexOf("text lwfObject text_ap:  30/ 30", roulette) > roulette);
		Assert.Contains(lines.Skip(roulette), l => l.StartsWith("request GET /api/guildbattle/battle/update/data/"));
		Assert.DoesNotContain("tween _rouletteFrameLwf lwfObject", lines.Skip(lines.LastIndexOf("level GvgBattle")));
		// A performance after the roulette is run; with the AP recovery open again it is refused,
		// and a tap on the hidden command list reaches none.
		Assert.True(lines.IndexOf("request POST /api/guildbattle/battle/performance/execute/ 200") > roulette);
		Assert.Single(lines, "request POST /api/guildbattle/battle/performance/execute/ 200");
		// The shift's answer carries the AP it cost (AP: 30 -> 20).
		Assert.True(lines.IndexOf("text lwfObject text_ap:  20/ 30", shift) > shift);
		// The speak's message list (master guildbattle.push_notification), its answer's AP recovered, the speak popup closed.
		Assert.Equal(new[] { "text lwfObject text_list1: Please send AP!", "text lwfObject text_list2: We can win this!", "text lwfObject text_list3: Cheer for us!" },
			lines.Where(l => l.StartsWith("text lwfObject text_list")));
		Assert.Contains("text lwfObject text_comment_speak: Send a message to your guild to recover AP!", lines);
		Assert.Contains("text lwfObject text_1ndBattleTimeList: We can win this!", lines);
		int speak = lines.IndexOf("request POST /api/guildbattle/battle/recovery/push/message/ 200");
		Assert.True(speak > 0 && lines.IndexOf("text lwfObject text_ap:  30/ 30", speak) > speak);
		Assert.DoesNotContain("popup PopupRecoveryAPSpeak", lines.Skip(speak));
		// The action record lists the rival's special move and its damage.
		int record = lines.IndexOf("request GET /api/guildbattle/battle/history/0/20 200");
		Assert.True(record > speak && lines.IndexOf("text lwfObject text_name: [front]Ren", record) > record);
		Assert.Contains("text lwfObject text_ap: 1 hit: <color=red>20</color> damage", lines.Skip(record));
	}
}
