/*
 * Shows last week's guild and PvP ranking result, either as the player's own entries or as the
 * top-ranked entries. startTo reads the mode from its arguments, then loadRankingData sends one
 * bulk request for the ranking result plus the player and guild details for the ids in it. The
 * callback stores the five JSON pieces and calls showRanking, which redraws the whole LWF layout
 * from them for the current m_showMode. The mode-switch and return handlers only change m_showMode
 * and call showRanking again, so they expect the stored JSON to be loaded already. The reward
 * buttons post a pick request and set the rewarded flags, which switch the gift buttons to their
 * deactivated frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

/// <summary>
/// ランキングModeクラス
/// </summary>
public class RankingAnnounceMode
{
	/// 個人
	public const int MODE_OWN = 0;

	/// TOP
	public const int MODE_TOP = 1;
}

/// <summary>
/// ランキング振り返りシーン
/// </summary>
public class RankingAnnounceScene : SceneBase,UIReceiver
{
	/// <summary>
	/// ランキング振り返りLWFシーン
	/// </summary>
	public LWFParts lwfParts;
	/// <summary>
	/// ランクイン記録(ボタン)
	/// </summary>
	public GameObject lastWeekObj;
	
	/// <summary>
	/// 集計期間
	/// </summary>
	private JSON.JsonParse m_totalizeTarm;
	/// <summary>
	/// 自分ぶんのランキング
	/// </summary>
	private JSON.JsonParse m_myRankingData;
	/// <summary>
	/// TOPのランキング
	/// </summary>
	private JSON.JsonParse m_topRankingData;
	/// <summary>
	/// プレイヤー一覧
	/// </summary>
	private JSON.JsonParse m_playerList;
	/// <summary>
	/// ギルド一覧
	/// </summary>
	private JSON.JsonParse m_guildList;
	
	/// <summary>
	/// 集計期間の表示モード
	/// </summary>
	private int m_showMode;
	
	/// <summary>
	/// 直接ランキング表示モードか
	/// </summary>
	private bool m_isDirect;
	
	/// <summary>
	/// 辞書
	/// </summary>
	private GetText textDict;
	
	/// <summary>
	/// pvp報酬受け取り済みか
	/// </summary>
	private bool m_pvpRewarded;
	/// <summary>
	/// ギルド報酬受け取り済みか
	/// </summary>
	private bool m_guildRewarded;

	/// <summary>
	/// シーンマネージャー
	/// </summary>
	SceneManager m_sm;

	/// <summary>
	/// Cached in startTo from topLevelp(); it decides whether switching between the own and top
	/// views also changes the global menu's back-return state.
	/// </summary>
	private bool _isTopLevelScene;

	/// <summary>
	/// UIReceiverリセット
	/// </summary>
	public void UIReceiverReset ()
	{

	}
	
	/// <summary>
	/// delegateオブジェクト取得。
	/// </summary>
	/// <returns>delegate。</returns>
	public GameObject getDelegateUIReceiver ()
	{
		return null;
	}
	
	/// <summary>
	/// 初期化。
	/// </summary>
	public override void Init ()
	{
		// 基底クラス呼び出し
		base.Init ();
		// Cached here because startTo and backTo both use it to set the background.
		m_sm = Singleton<SceneManager>.instance;

		// The ?? keeps a dictionary that already exists, so repeated Init calls do not build a new
		// one.
		textDict = textDict ?? new GetText("ui_ranking");

		// Routes the shared return button to e_side_returnBT, so from the top view it first steps
		// back to the own view instead of leaving the scene.
		base.returnButtonCallback = new Action<UIEvent> (e_side_returnBT);
	}

	/// <summary>
	/// シーンを開始します。
	/// </summary>
	/// <param name="args">引数</param>
	public override void startTo (object[] args)
	{
		resetRecivers (gameObject);
		m_sm.setBackground ("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);	
		m_sm.enableBackground ();
		
		m_isDirect = false;
		// The mode comes from args[0]. With no arguments the scene opens in the player's own view.
		if (args != null && args.Length > 0) {
			// Unboxing only works when args[0] is a boxed int. Any other type throws
			// InvalidCastException and falls through to parsing its text, so a string "1" still
			// gives MODE_TOP. Text that is not an integer makes int.Parse throw FormatException.
			try {
				m_showMode = (int)args[0];
			} catch (InvalidCastException) {
				m_showMode = int.Parse(args[0].ToString());
			}
			// Opening straight into the top view sets m_isDirect, so the return button leaves the
			// scene instead of falling back to an own view that was never shown.
			if (m_showMode == RankingAnnounceMode.MODE_TOP) {
				m_isDirect = true;
			}
		} else {
			m_showMode = RankingAnnounceMode.MODE_OWN;
		}
		
		_isTopLevelScene = Singleton<SceneManager>.instance.topLevelp();
		if (!_isTopLevelScene) {
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		}
		// The request is asynchronous, so the screen is only filled once its response arrives.
		loadRankingData();
	}

	/// <summary>
	/// シーンバック
	/// </summary>
	/// <param name="args">シーン引数</param>
	public override void backTo (object[] args)
	{
		// No reload happens here. The loaded data and the current m_showMode are kept, and only
		// the background and the back-return state are restored.
		m_sm.setBackground ("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		m_sm.enableBackground ();
		// In the own view the back-return state is set only when the scene is not top level. In
		// the top view it is always set.
		if (m_showMode == RankingAnnounceMode.MODE_OWN) {
			if (!_isTopLevelScene)
			{
				Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
			}		
		} else {
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		}
	}

	/// <summary>
	/// ランキングの情報を取得
	/// </summary>
	private void loadRankingData()
	{
		// The results are read back by position in the order they are added: 0 is the ranking, 1
		// is the player status and 2 is the guild list.
		HTTP.BulkRequest bulk = HTTP.RequestManager.API.bulk ();
		bulk.AddGet ("/api/ranking/weekly/result", null, "ranking");
		// The "$.ranking..player_id" value uses JSONPath recursive descent over the result
		// labelled "ranking". It collects every player_id at any depth, both own and top, so the
		// status call returns each of those players.
		bulk.AddPost ("/api/player/status", new Hashtable () { { "player_list", "$.ranking..player_id" } });
		// This works the same way for guild_id, so m_guildList holds every guild named in either
		// ranking, keyed by guild id.
		bulk.AddPost ("/api/guild/list", new Hashtable () { { "guild_list", "$.ranking..guild_id" } });

		bulk.Send (response => {
			JSON.JsonParse resRanking = response.data["results"][0];
			m_totalizeTarm = resRanking["totalize_term"];
			m_myRankingData = resRanking["my_ranking"];
			m_topRankingData = resRanking["top_ranking"];
			m_playerList = response.data["results"][1]["player_list"];
			m_guildList = response.data["results"][2]["guild_list"];

			// This runs only after all five fields are set, because showRanking reads all of them.
			showRanking();
		}
		);
	}
	
	/// <summary>
	/// ランキング表示
	/// </summary>
	private void showRanking()
	{
		// This is set to the own or the top ranking below. Everything after the gift-button setup
		// reads from it, so one drawing path serves both views.
		JSON.JsonParse rankingData = null;
		// 自分ぶん
		bool isGuildRankingTop = m_myRankingData["guild_ranking"]["guild_id"].ToString() == m_topRankingData["guild_ranking"]["guild_id"].ToString();
		bool isPVPRankingTop = m_myRankingData["pvp_ranking"]["player_id"].ToString() == m_topRankingData["pvp_ranking"]["player_id"].ToString();

		// Two of these movies are gift-claim buttons and two are visit buttons. The own view shows
		// the gift buttons and the top view shows the visit buttons.
		LWF.Movie movieGuildGift = lwfParts.lwfSearchMovieInstance("getRewardGuildMC");
		LWF.Movie moviePVPGift = lwfParts.lwfSearchMovieInstance("getRewardPlayerMC");
		LWF.Movie movieGuild = lwfParts.lwfSearchMovieInstance("visitGuildMC");
		LWF.Movie moviePVP = lwfParts.lwfSearchMovieInstance("visitPlayerMC");

		if (m_showMode == RankingAnnounceMode.MODE_OWN) {
			rankingData = m_myRankingData;
			lastWeekObj.SetActive(true);
			movieGuildGift.SetVisible(true);
			moviePVPGift.SetVisible(true);
			movieGuild.SetVisible(false);
			moviePVP.SetVisible(false);
			// An empty reward list counts as already received, so there is nothing to claim and
			// the button is deactivated.
			m_guildRewarded = m_myRankingData["guild_rewarded"].ToBoolean();
			if (m_myRankingData["guild_ranking"]["reward_list"].ToArray().Length < 1) {
				m_guildRewarded = true;
			}
			if (m_guildRewarded) {
				// The "deactivate" label shows the claimed state and frame 1 shows the claimable
				// state. getReward uses the same pair.
				movieGuildGift.GotoAndStop("deactivate");
			} else {
				movieGuildGift.GotoAndStop(1);
			}
			// This works like the guild case. An empty pvp reward_list also forces the rewarded
			// state.
			m_pvpRewarded = m_myRankingData["pvp_rewarded"].ToBoolean();
			if (m_myRankingData["pvp_ranking"]["reward_list"].ToArray().Length < 1) {
				m_pvpRewarded = true;
			}
			if (m_pvpRewarded) {
				moviePVPGift.GotoAndStop("deactivate");
			} else {
				moviePVPGift.GotoAndStop(1);
			}
		} else {
			// The top view hides the "last week" button and the gift buttons, and shows the visit
			// buttons. The rewarded flags are left as they were.
			rankingData = m_topRankingData;
			lastWeekObj.SetActive(false);
			movieGuildGift.SetVisible(false);
			moviePVPGift.SetVisible(false);
			movieGuild.SetVisible(true);
			moviePVP.SetVisible(true);
		}

		// 日付
	    String begin = formatDateTimeLong(m_totalizeTarm["begin"].ToDateTime ());
	    // The begin date uses the long format with the year and the end date uses the short
	    // month/day format. CONNECT joins them, for example begin text + CONNECT + end text.
	    String end =  formatDateTimeShort(m_totalizeTarm["end"].ToDateTime ());

	    lwfParts.SetText("text_date", begin + textDict["CONNECT"].ToString(null) + end);
	    // ギルド
	    JSON.JsonParse myGuildData = rankingData["guild_ranking"];
	    LWF.Movie guildImgMovie = lwfParts.lwfSearchMovieInstance("guildImgMC");
	    String guildId = myGuildData["guild_id"].ToString();
	    // If the ranking's guild id is not in the fetched list, no guild data exists. The image is
	    // then hidden, the text depends on the view, and the visit button is hidden because there
	    // is nowhere to visit.
	    if (m_guildList.Contains(guildId)) {		// ギルドに参加していたら
	        guildImgMovie.SetVisible(true);
	        JSON.JsonParse guildData = m_guildList[guildId];
	        MCard guildLeaderCard = MCard.Get(guildData["master"]["leadercard"]["card_id"].ToInt());
	        // The guild leader card's thumbnail at its rank goes into the "playerImg" texture
	        // inside guildImgMovie, which keeps it apart from the player image of the same name.
	        lwfParts.SetTexture("playerImg", guildLeaderCard.GetThumbnailPath(ImageSize.Small, guildData ["master"]["leadercard"]["rank_id"].ToInt ()), guildImgMovie);
	        lwfParts.SetTextFit("text_guildName", guildData ["name"].ToString());
	    } else {
	        guildImgMovie.SetVisible(false);
	        if (m_showMode == RankingAnnounceMode.MODE_OWN) {
	            lwfParts.SetText("text_guildName", textDict["NOT_BELONG_GUILD"].ToString(null));
	        } else {
	            lwfParts.SetText("text_guildName", textDict["NONE_GUILD"].ToString(null));
	        }
	        movieGuild.SetVisible(false);
	    }
	    lwfParts.SetText("text_guildExp", myGuildData["score"].ToString());
	    int guildRanking = myGuildData["ranking"].ToInt();
	    // A ranking of 0 or below shows "-" instead of a RANK text. For example, 3 gives RANK
	    // filled with rank "3".
	    if (guildRanking > 0) {
			lwfParts.SetText("text_guildRanking", textDict["RANK"].Trans(new Hashtable(){ { "rank", guildRanking.ToString() } }));
	    } else {
	        lwfParts.SetText("text_guildRanking", "-");
	    }
	    // 1位が自分かどうか
	    if (guildRanking == 1 && isGuildRankingTop) {
	        movieGuild.SetVisible(false);
	    }
	    
	    JSON.JsonParse[] guildRewardList = myGuildData["reward_list"].ToArray();
	    // There are exactly five reward slots, named rewardGuil1MC to rewardGuil5MC. With 2
	    // rewards, slots 1–2 are shown and 3–5 hidden. Rewards past the fifth are not drawn.
	    for (int n = 0; n < 5; n++) {
	        LWF.Movie movieReward = lwfParts.lwfSearchMovieInstance("rewardGuil" + (n + 1) + "MC");
	        if (n < guildRewardList.Length) {
	            JSON.JsonParse item = guildRewardList[n];
	            movieReward.SetVisible(true);
	            IGiftEntityModel gift = (IGiftEntityModel)MEntity.Get(item["entity_type"].ToInt(), item["entity_id"].ToInt());
	            // When no entity is found, the slot stays visible but its texture is not replaced.
	            if (gift != null)
				{
					lwfParts.SetTexture("rewardGuildImg" + (n + 1), gift.GetThumbnailPath(ImageSize.Small));
				}
	        } else {
	            movieReward.SetVisible(false);
	        }
	    }
	    
	    // 個人(resultを使ってるが個人だけ使う)
	    JSON.JsonParse myPersonData = rankingData["pvp_ranking"];
	    LWF.Movie playerImgMovie = lwfParts.lwfSearchMovieInstance("playerImgMC");
	    
	    // The player entry's id is looked up in m_playerList. When it is missing, the image and
	    // visit button are hidden and the NONE_PLAYER text is shown.
	    if (m_playerList.Contains(myPersonData["player_id"].ToString())) {
	        JSON.JsonParse reqPlayerData = m_playerList[myPersonData["player_id"].ToString()];
	        playerImgMovie.SetVisible(true);
	        MCard leaderCard = MCard.Get(reqPlayerData["leadercard"]["card_id"].ToInt());
	        lwfParts.SetTexture("playerImg", leaderCard.GetThumbnailPath(ImageSize.Small, reqPlayerData["leadercard"]["rank_id"].ToInt()), playerImgMovie);
	        lwfParts.SetTextFit("text_playerName", reqPlayerData["nickname"].ToString());
	    } else {
	        playerImgMovie.SetVisible(false);
	        lwfParts.SetTextFit("text_playerName", textDict["NONE_PLAYER"].ToString(null));
	        moviePVP.SetVisible(false);
	    }
	    lwfParts.SetText("text_point", myPersonData["score"].ToString());
	    int pvpRanking = myPersonData["ranking"].ToInt();
	    // This uses the same rule as the guild ranking: a ranking of 0 or less displays "-".
	    if (pvpRanking > 0) {
			lwfParts.SetText("text_playerRanking", textDict["RANK"].Trans(new Hashtable(){ { "rank", pvpRanking.ToString() } }));
	    } else {
	        lwfParts.SetText("text_playerRanking", "-");
	    }
	    // The visit button is hidden when the top PvP player is the current player.
	    if (pvpRanking == 1 && isPVPRankingTop) {
	        moviePVP.SetVisible(false);
	    }
	    JSON.JsonParse[] pvpRewardList = myPersonData["reward_list"].ToArray();
	    // There are five slots, rewardPlayer1MC to rewardPlayer5MC, filled and hidden the same way
	    // as the guild slots.
	    for (int n = 0; n < 5; n++) {
	        LWF.Movie movieReward = lwfParts.lwfSearchMovieInstance("rewardPlayer" + (n + 1) + "MC");
	        if (n < pvpRewardList.Length) {
	            JSON.JsonParse item = pvpRewardList[n];
	            movieReward.SetVisible(true);
	            IGiftEntityModel gift = (IGiftEntityModel)MEntity.Get(item["entity_type"].ToInt(), item["entity_id"].ToInt());
	            if (gift != null)
				{
					lwfParts.SetTexture("rewardPlayerImg" + (n + 1), gift.GetThumbnailPath(ImageSize.Small));
				}
	        } else {
	            movieReward.SetVisible(false);
	        }
	    }
	}

	/// <summary>
	/// 日付文字列取得処理
	/// </summary>
	/// <param name="date">基本データ</param>
	private string formatDateTimeLong(Utils.DateTime date)
	{
		// A null date gives an empty string, so the date line can show only the CONNECT text.
		if (date == null) {
			return string.Empty;
		}
		// The YYMMDD template is filled with the year, month and day. formatDateTimeShort does the
		// same with month and day only.
		return textDict["YYMMDD"].Trans(new Hashtable(){ { "year", date.Year }, { "month", date.Month }, { "day", date.Day } });
	}

	/// <summary>
	/// 日付文字列取得処理
	/// </summary>
	/// <param name="date">基本データ</param>
	private string formatDateTimeShort(Utils.DateTime date)
	{
		if (date == null) {
			return string.Empty;
		}
		return textDict["MMDD"].Trans(new Hashtable(){ {"month", date.Month }, { "day", date.Day } });
	}
	
	/// <summary>
	/// 報酬を受け取る
	/// </summary>
	/// <param name="type">タイプ</param>
	private void getReward(string type)
	{
		// The movies are looked up before sending so the callback can redraw both buttons.
		LWF.Movie rewardGuildMC = lwfParts.lwfSearchMovieInstance("getRewardGuildMC");
		LWF.Movie rewardPlayerMC = lwfParts.lwfSearchMovieInstance("getRewardPlayerMC");

		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/ranking/weekly/pick");
		// The target is "guild" or "pvp", coming from the two reward button handlers.
		request.SetData("target", type);
		// This runs only on a successful response. Any type other than "pvp" marks the guild side
		// as rewarded. Both buttons are then redrawn from both flags.
		request.Send(response => {
			Singleton<PopupManager>.instance.showGetRewardPopup(response.data["reward_list"]);
			if (type == "pvp") {
				m_pvpRewarded = true;
			} else {
				m_guildRewarded = true;
			}
			if (m_guildRewarded) {
				rewardGuildMC.GotoAndStop("deactivate");
			} else {
				rewardGuildMC.GotoAndStop(1);
			}
			if (m_pvpRewarded) {
				rewardPlayerMC.GotoAndStop("deactivate");
			} else {
				rewardPlayerMC.GotoAndStop(1);
			}
		});
	}
	
	/// <summary>
	/// ラストウィーク行きボタン押下
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_goLastWeekRankerBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// This switches to the top view using the data already loaded, with no new request.
		m_showMode = RankingAnnounceMode.MODE_TOP;
		showRanking ();
		
		// This is the opposite condition of startTo. Here the back-return state is turned on only
		// for a top-level scene, so the return button can step back to the own view.
		if (_isTopLevelScene)
		{
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		}
	}
	
	/// <summary>
	/// back
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_side_returnBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton();
		
		// From a top view reached through the button, return goes back to the own view. From a
		// direct top view or from the own view, it leaves the scene.
		if (m_showMode == RankingAnnounceMode.MODE_TOP && !m_isDirect) {
			m_showMode = RankingAnnounceMode.MODE_OWN;
			showRanking ();
			if (_isTopLevelScene) {
				// This undoes the back-return state that e_goLastWeekRankerBT set for a top-level
				// scene.
				Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
			}
		} else
		{
			Singleton<SceneManager>.instance.backScene(null, false);
		}
	}
	
	/// <summary>
	/// 個人ランキング行きボタン押下
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_playerRankingBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// The argument 0 is handed to the "ranking" scene; e_guildRankingBT passes 1.
		Singleton<SceneManager>.instance.changeScene("ranking", new object[] { 0 });
	}
	
	/// <summary>
	/// ギルドランキング行きボタン押下
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_guildRankingBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("ranking", new object[] { 1 });
	}
	
	/// <summary>
	/// ギルド報酬受け取りボタン押下
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_getRewardGuildBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// This string is the target sent to the pick API.
		getReward("guild");
	}
	
	/// <summary>
	/// 個人報酬受け取りボタン押下
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_getRewardPlayerBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		getReward("pvp");
	}

	/// <summary>
	// そのプレイヤーの部屋に行くボタン
	// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_visitPlayerBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// This always uses the top ranking's player, since the visit button is only shown in the
		// top view.
		string player_id = m_topRankingData["pvp_ranking"]["player_id"].ToString();
		Singleton<SceneManager>.instance.changeScene("othersPage", new object[] { player_id });
	}
	
	/// <summary>
	/// ギルドに主訴願いするボタン
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_visitGuildBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		string guildId = m_topRankingData["guild_ranking"]["guild_id"].ToString();
		// This uses the top guild's id, which matches the visit button shown only in the top view.
		Singleton<SceneManager>.instance.changeScene("otherGuild", new object[] { guildId });
	}
}
