/*
 * Runs the guild-versus-guild top screen. It stores the server's guild battle index JSON
 * (sceneData) in the shared GuildData.gvgData, builds a GvgBattleData from it, and lays out the
 * main, schedule and deck-select LWF panels according to the battle status the server reports.
 * Update then adds frame time to a counter and subtracts it from the server's remaining-seconds
 * values to draw countdowns; it also moves the status locally from WAITING to ON_GOING, and from
 * ON_GOING to RESULT, which triggers a refetch. Entry submission, resuming the app, backTo and
 * battle end all refetch the index and rebuild through gvgTopSceneInitBase. When a finished
 * battle's result has not been viewed yet, a staged result sequence plays; coroutines drive it,
 * and skip() moves it forward one stage per tap using _eResultDispType.
 */
using System.Collections;

using UnityEngine;

using System;
using System.Collections.Generic;

using JSON;
using HTTP;

/// <summary>
/// Holds two views that share state: the top-screen layout and the result sequence. Both read
/// GuildData.gvgData and the GvgBattleData in data. Button handlers follow the e_xxxBT naming with
/// a UIEvent parameter.
/// </summary>
public class GvgTopScene : SceneBase, UIReceiver
{
	// GVG状態
	public enum GvgStatus {
		/// <summary>
		/// Member order matters. gvgTopSceneInitBase casts the server's battle_status integer
		/// straight to this enum, so under C#'s default numbering MATCHING=0, WAITING=1, RESULT=2
		/// and ON_GOING=3. Reordering or inserting members changes how server values map to
		/// screens.
		/// </summary>
		MATCHING,		// 試合開始待ち（受付中、かつ試合時刻前）
		WAITING,		// 開始待ち
		RESULT,			// 試合終了（試合終了済み）
		ON_GOING,		// 戦闘中（試合開始、終了含む）
	}

    /// <summary>
    /// Used by the score digit setters to blank leading digit slots, so a score like 42 does not
    /// show eight leading zeros.
    /// </summary>
    private const string _transImagePath = "Images/1x1transparent";
    private const string _baseImageDirectory = "LWF/gvgBattle/images/";
    /// <summary>
    /// A digit 0–9 fills {0}, and the result is appended to _baseImageDirectory. For example, digit
    /// 7 in blue gives "LWF/gvgBattle/images/_7_blue".
    /// </summary>
    private const string _pinkImageFileName = "_{0}_pink";
    private const string _blueImageFileName = "_{0}_blue";
    private const string _yellowImageFileName = "_{0}_yellow";

    /* Object */
    public LWFParts gvgMainLwf = null;
    /// <summary>
    /// Deck-select panel. Each top-screen branch sets whether it is visible and whether its button
    /// is enabled.
    /// </summary>
    public LWFParts gvgSelectDeckLwf = null;
    public LWFParts gvgScheduleLwf = null;
    /// <summary>
    /// Popup controllers. Each is filled with data just before or just after its popup is shown by
    /// name through PopupManager.
    /// </summary>
    public GvgEntry entry = null;
    public GvgMember member = null;
    public GvgRecord record = null;
    public GvgReward reward = null;
    public GvgResultDetail resultDetail = null;

    /// <summary>
    /// Result-sequence panels. They start hidden, are activated by startResultAnimation, and are
    /// slid between their captured base positions and on-screen x positions (50 for the exp panels,
    /// 0 for popularity and reward).
    /// </summary>
    public GameObject _resultScoreObject = null;
    public GameObject _resultGuildExpObject = null;
    public GameObject _resultGvgExpObject = null;
    public GameObject _resultSpecialSkillExpObject = null;
    public GameObject _resultRewardHeaderObject = null;
    public GameObject _resultRewardNextBtn = null;
    public ScrollParts _resultRewardScrollParts = null;
    public LWFParts _resultRewardHeaderLwf = null;

    /// <summary>
    /// Built by startResultAnimation. initResult, the result coroutines and skip() all read it, so
    /// none of them may run before it is set.
    /// </summary>
    private GvgBattleResultData _gvgBattleResultData = null;

    /* 変数 */
    private string selectedDeck = "RECOMMEND_DECK"; // 現在選択中のデッキ。
    /// <summary>
    /// Rebuilt from scratch on every gvgTopSceneInitBase, so it always reflects the most recently
    /// loaded sceneData.
    /// </summary>
    private GvgBattleData data;
    /// <summary>
    /// Set from the server on each load. Update then advances it without a fetch: WAITING becomes
    /// ON_GOING when the start countdown runs out, and ON_GOING becomes RESULT when the end
    /// countdown runs out.
    /// </summary>
    private GvgStatus gvgStatus;
    private GetText textDict;
    /// <summary>
    /// Seconds of frame time since the last load. Update subtracts it from the server's rest_second
    /// values. Resetting it to zero on every load re-anchors all countdowns to the fresh server
    /// numbers.
    /// </summary>
    private double secFromCountdownStarted;

    /* Result変数 */
    private GvgBattle.eResultDispType _eResultDispType;
    private Vector3 _baseResultGuildPosition;
    private Vector3 _baseResultGvgPosition;
    private Vector3 _baseResultSpecialSkillPosition;
    private Vector3 _baseResultRewardPosition;

    /// <summary>
    /// Stored as an int and cast to PopupGvgDeck.Position when displayed. setSelectDeck normalizes
    /// any value outside the named positions to 0.
    /// </summary>
    private int selectedPosition = 0; // 現在選択中のポジション。

	/// <summary>
	/// Builds the same GET on the guild battle index that reloadGvgBattleData sends, but returns it
	/// unsent for the caller to issue.
	/// </summary>
	public static HTTP.RequestMessage GetSendAPI(object[] args)
    {
	    Logger.debug("GvgTopScene GetSendAPI");
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/index/");
		return request;
    }
	
    /// <summary>
    /// The four base positions are captured here, before anything moves the panels. Every
    /// slide-back and every re-init returns to these values, so this must run before any result
    /// sequence starts.
    /// </summary>
    public override void Init()
    {
		base.Init();
        
        textDict = new GetText("ui_gvg");
        
        // Result初期化
        _baseResultGuildPosition = _resultGuildExpObject.transform.position;
        _baseResultGvgPosition = _resultGvgExpObject.transform.position;
        _baseResultSpecialSkillPosition = _resultSpecialSkillExpObject.transform.position;
        _baseResultRewardPosition = _resultRewardHeaderObject.transform.position;

        // Adds a plane twice the world width and height as a child of the score panel. Because it
        // is parented there, it is shown and hidden together with the result sequence.
        createMask(Seisyunhime.worldWidth * 2, Seisyunhime.worldHeight * 2, _resultScoreObject);

        // The result panels stay hidden until startResultAnimation activates them. The reward
        // header is hidden later, in gvgTopSceneInitBase.
        _resultScoreObject.SetActive(false);
        _resultGvgExpObject.SetActive(false);
        _resultGuildExpObject.SetActive(false);
        _resultSpecialSkillExpObject.SetActive(false);
        _resultRewardNextBtn.SetActive(false);
    }

    /// <summary>
    /// Update does not run while the app is paused, so the elapsed-seconds counter would lag behind
    /// real time. On resume (pauseStatus false) the index is refetched so countdowns restart from
    /// current server values.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            reloadGvgBattleData();
        }
    }

	/// <summary>
	/// Returning from another scene always refetches instead of reusing the old sceneData, because
	/// the battle status or entry may have changed meanwhile.
	/// </summary>
	public override void backTo(object[] args)
    {
        SceneManager seimanager = Singleton<SceneManager>.instance;
        seimanager.setBackground("Images/Background/back_gvg", backgroundType);
        seimanager.enableBackground();

		reloadGvgBattleData();
    }
	
	/// <summary>
	/// A fresh entry uses the sceneData already delivered with the scene change, so no extra
	/// request is made here.
	/// </summary>
	public override void startTo(object[] args)
    {
		resetRecivers(gameObject);

        SceneManager seimanager = Singleton<SceneManager>.instance;
        seimanager.setBackground("Images/Background/back_gvg", backgroundType);
        seimanager.enableBackground();

		gvgTopSceneInit();
    }

	// グローバル初期化
	private void gvgTopSceneInit() {
		// On the first visit, the tutorial movie plays and the layout is built only in the chain's
		// completion delegate. The early return keeps the layout from being built twice.
		if (Singleton<SceneManager>.instance.IsTutorial("GvgTopScene")) {
			MovieChainer chain = MovieManager.NewChain();

			TutorialMovie tutorial = new TutorialMovie(TutorialMovie.TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_GVG);
			chain.Add(tutorial);

			chain.Play(null, true, delegate() { gvgTopSceneInitBase(); });

			Singleton<SceneManager>.instance.LookTutorial("GvgTopScene");

			return;
		}

		gvgTopSceneInitBase();
	}

	// グローバル初期化
	private void gvgTopSceneInitBase() {
	    // Rebuilds all top-screen state from sceneData in a fixed order. gvgData is published
	    // first because showTop and Update read it. The counter is reset, the entry time ids are
	    // stored for schedule text, guild and player info go into data, and member gets data
	    // before any member popup can open. Finally the result panels are put back to their base
	    // positions and hidden, so a reload in the middle of a sequence starts clean.
	    data = null;
        data = new GvgBattleData();

        // Stores a reference to sceneData itself. From here on, GuildData.gvgData and sceneData
        // are the same object until the next reload replaces sceneData. Update returns early while
        // this is still null.
        GuildData.gvgData = sceneData; // JSON をそのまま入れる場合

        // 経過時間をリセットする。
        secFromCountdownStarted = 0.0f;

        // スケジュールの時刻指定オフセットを作る。
        int id1 = GuildData.gvgData["guild_entry"]["entry_time_id1"].ToInt();
        int id2 = GuildData.gvgData["guild_entry"]["entry_time_id2"].ToInt();
        GuildData.setGvgEntryTimeId(id1, id2);

        // ギルドの情報を設定する。
        data.setEnemyGuildInfo(sceneData["battle_info"]["target_guild"]);
        data.setMyGuildInfo(sceneData["guild"]);
        
        // プレイヤーの情報を設定する。
        data.setPlayerInfo(sceneData["gvg_player"]);

        // member を必ず初期化しておく。
        member.BattleData = data;

        // A guild master or submaster counts as admin, which decides whether edit buttons are
        // shown.
        bool isAdmin = GuildData.gvgData["is_master"].ToBoolean() || GuildData.gvgData["is_submaster"].ToBoolean();
        bool isEntry = GuildData.gvgData["is_entry"].ToBoolean();

        // A direct cast with no range check, relying on the enum's numbering (see GvgStatus).
        gvgStatus = (GvgStatus)GuildData.gvgData["battle_status"].ToInt();

        // Resultを初期化状態にしておく
        _resultGuildExpObject.transform.position = _baseResultGuildPosition;
        _resultGvgExpObject.transform.position = _baseResultGvgPosition;
        _resultSpecialSkillExpObject.transform.position = _baseResultSpecialSkillPosition;
        _resultRewardHeaderObject.transform.position = _baseResultRewardPosition;

       _resultScoreObject.SetActive(false);
       _resultGvgExpObject.SetActive(false);
       _resultGuildExpObject.SetActive(false);
       _resultSpecialSkillExpObject.SetActive(false);
       _resultRewardHeaderObject.SetActive(false);

        // トップ画面を表示させる。
        showTop(isAdmin, isEntry, gvgStatus);
	}

    // バックボタンの時に必要
    void reloadGvgBattleData()
    {
        // Nothing changes on screen until the response arrives; the old layout stays meanwhile.
        // The callback replaces sceneData and runs the same rebuild as a fresh startTo. Callers
        // are resume, backTo, entry submission and the end-of-battle transition in Update.
        HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/index/");
        request.Send((ev) => {
            // API レスポンスを GvgTopScene の sceneData に設定する。
            sceneData = ev.data;
            gvgTopSceneInitBase(); // reload の最後にやることは、通常の gvg top scene の start to と同じ
        });
    }

    // 最初の起点の表示
    void showTop(bool isAdmin, bool isEntry, GvgStatus status)
    {
        // 時刻スケジュールタイトルを設定する。。
        gvgScheduleLwf.SetText("text_footerInfoTitle", textDict["LABEL_SCHEDULE_TITLE"].ToString());

        // 今すぐギルド対抗戦ボタンの中身変更MC読み込み
        LWF.Movie gvgMainMovie = gvgMainLwf.lwfSearchMovieInstance("gvgInfoContentsMC");

        // 編集ボタンMC読み込み
        LWF.Movie scheduleMovie = gvgScheduleLwf.lwfSearchMovieInstance("editTimeSetMC");

        // GVGバトルに使用するデッキを選択する
        // 何も選択されていなければデフォルトで「おすすめ」を表示する。
        string deckKey = "RECOMMEND_DECK";
        // A saved deck type is an index mapped to a key through deckIndexToType. If no type is
        // saved, the "おすすめ" key RECOMMEND_DECK stays. Position defaults to 0 when select_position
        // is absent.
        if (GuildData.gvgData["guildbattle_selected_deck"].Contains("type"))
        {
            int deck_type = GuildData.gvgData["guildbattle_selected_deck"]["type"].ToInt();
            deckKey = MUserDeck.MGVGDeck.deckIndexToType[deck_type];
        }

        int pos = 0; // 0は全角意なポジション。
        if(GuildData.gvgData["guildbattle_selected_deck"].Contains("select_position")){

            pos = GuildData.gvgData["guildbattle_selected_deck"]["select_position"].ToInt();

        }
        // Runs before the entry check, so the deck label and position are set even for a guild
        // that has not entered.
        setSelectDeck(deckKey, pos);
    
        
        
        // Admins get the "btn" frame of the schedule movie (with the edit button); everyone else
        // gets the "rinko" frame.
        if (isAdmin) {
            scheduleMovie.GotoAndStop("btn");
        } else {
            scheduleMovie.GotoAndStop("rinko");
        }

        // エントリーしていない場合はここで終了
        if (!isEntry)
        {
            // Not entered: show the not-joined messages and hide the schedule. Return before the
            // status switch, so the deck panel's active state is left as it was. Admins get the
            // frame with the entry button.
            gvgMainLwf.SetText ("text_gvgComment", textDict["MESSAGE_NOT_JOIN"].ToString());
            gvgMainLwf.SetText ("text_gvgComment_caution", textDict["MESSAGE_NOT_JOIN_CAUTION"].ToString());
            gvgScheduleLwf.gameObject.SetActive(false);
            
            if (isAdmin) {
                gvgMainMovie.GotoAndStop("noGvg_withBtn");
            } else {
                gvgMainMovie.GotoAndStop("noGvg_withoutBtn");
            }
            
            return;
        }

        gvgScheduleLwf.gameObject.SetActive(true);
        // Each schedule line is produced from one stored entry time id through
        // GvgEntry.createScheduleStr.
        gvgScheduleLwf.SetText("text_1stBattleTime", GvgEntry.createScheduleStr(GuildData.gvgEntryTimeId1));
        gvgScheduleLwf.SetText("text_2ndBattleTime", GvgEntry.createScheduleStr(GuildData.gvgEntryTimeId2));

        // Each status has a layout. MATCHING, WAITING and RESULT have their own methods. ON_GOING
        // is handled inline and matches the layout Update switches to when the start countdown
        // reaches zero.
        switch (status)
        {
            case GvgStatus.MATCHING: showTopMatching(); break;
            case GvgStatus.WAITING:  showTopWaiting(); break;
            case GvgStatus.RESULT:   showTopResult();  break;

            case GvgStatus.ON_GOING: // 戦闘中
    	        // ForceExec runs the LWF after the frame jump, so the nested movies of the "now"
    	        // frame, such as roundIconMC, exist before they are searched.
    	        gvgMainMovie.GotoAndStop("now");
                gvgMainLwf.lwfObject.lwf.ForceExec();

			    LWF.Movie rendIconMovie = gvgMainLwf.lwfSearchMovieInstance("roundIconMC");
				// The round icon shows "first" only when the current battle id equals the first
				// entry slot id. For example, with slots 3 and 7 and battle id 7, it shows
				// "second".
				if (GuildData.gvgData["guild_entry"]["entry_time_id1"].ToInt() == GuildData.gvgData["battle_info"]["id"].ToInt()) {
				    rendIconMovie.GotoAndStop("first");
				} else {
				    rendIconMovie.GotoAndStop("second");
				}

                // Trans substitutes the "entry" and "end" keys of this table into the
                // TEXT_SCHEDULE_TIME template.
                Hashtable table2 = new Hashtable(){
									{"entry", GuildData.gvgData["battle_info"]["entry_time_str"].ToString()}, 
									{"end", GuildData.gvgData["battle_info"]["end_time_str"].ToString()}};

                gvgMainLwf.SetText("text_gvgInfo1_board", textDict["TEXT_SCHEDULE_TIME"].Trans(table2));
                gvgMainLwf.SetText("text_gvgInfo2_board", textDict["LABEL_JOIN"].ToString());

                gvgMainLwf.SetTextFit("text_playerGuildName", GuildData.gvgData["guild"]["name"].ToString());
                gvgMainLwf.SetTextFit("text_enemyGuildName", GuildData.gvgData["battle_info"]["target_guild"]["name"].ToString());

				// The deck panel is hidden during battle, so the deck cannot be changed once
				// fighting has started.
				gvgSelectDeckLwf.gameObject.SetActive(false);
				break;
            default:
                break;
        }
    }

    // マッチング中の表示
    void showTopMatching()
    {
        // Matching layout ("ready1" frame). Guild names are not set here, and the deck button is
        // enabled so the deck can still be changed before the battle.
        LWF.Movie gvgMainMovie = gvgMainLwf.lwfSearchMovieInstance("gvgInfoContentsMC");
	    gvgMainMovie.GotoAndStop("ready1");
        gvgMainLwf.lwfObject.lwf.ForceExec();

	    LWF.Movie rendIconMovie = gvgMainLwf.lwfSearchMovieInstance("roundIconMC");
		if (GuildData.gvgData["guild_entry"]["entry_time_id1"].ToInt() == GuildData.gvgData["battle_info"]["id"].ToInt()) {
		    rendIconMovie.GotoAndStop("first");
		} else {
		    rendIconMovie.GotoAndStop("second");
		}

        Hashtable table = new Hashtable(){
									{"entry", GuildData.gvgData["battle_info"]["entry_time_str"].ToString()}, 
									{"end", GuildData.gvgData["battle_info"]["end_time_str"].ToString()}};
		
        gvgMainLwf.SetText("text_gvgInfo1_board", textDict["TEXT_SCHEDULE_TIME"].Trans(table));
        // The start countdown in text_gvgTimeInfo2 is filled in every frame by Update's MATCHING
        // case.
        gvgMainLwf.SetText("text_gvgInfo2_board", textDict["LABEL_WAIT"].ToString());

		gvgSelectDeckLwf.gameObject.SetActive(true);
        // Enables setDeckBtnMC, with 1 passed as the third argument.
        gvgSelectDeckLwf.SetEnableButtonMC("setDeckBtnMC", true, 1);
    }

    // 開始待機中の表示
    void showTopWaiting()
    {
        // Waiting layout ("ready2" frame). It shows both guild names like the battle layout, but
        // disables the deck button so the deck is locked from here on.
        LWF.Movie gvgMainMovie = gvgMainLwf.lwfSearchMovieInstance("gvgInfoContentsMC");
	    gvgMainMovie.GotoAndStop("ready2");
        gvgMainLwf.lwfObject.lwf.ForceExec();

	    LWF.Movie rendIconMovie = gvgMainLwf.lwfSearchMovieInstance("roundIconMC");
		if (GuildData.gvgData["guild_entry"]["entry_time_id1"].ToInt() == GuildData.gvgData["battle_info"]["id"].ToInt()) {
		    rendIconMovie.GotoAndStop("first");
		} else {
		    rendIconMovie.GotoAndStop("second");
		}

        Hashtable table = new Hashtable(){
									{"entry", GuildData.gvgData["battle_info"]["entry_time_str"].ToString()}, 
									{"end", GuildData.gvgData["battle_info"]["end_time_str"].ToString()}};
		
        gvgMainLwf.SetText("text_gvgInfo1_board", textDict["TEXT_SCHEDULE_TIME"].Trans(table));
        gvgMainLwf.SetText("text_gvgInfo2_board", textDict["LABEL_WAIT"].ToString());
        gvgMainLwf.SetTextFit("text_playerGuildName", GuildData.gvgData["guild"]["name"].ToString());
        gvgMainLwf.SetTextFit("text_enemyGuildName", GuildData.gvgData["battle_info"]["target_guild"]["name"].ToString());

		gvgSelectDeckLwf.gameObject.SetActive(true);
        // Disables setDeckBtnMC, passing "deactivate" as the third argument.
        gvgSelectDeckLwf.SetEnableButtonMC("setDeckBtnMC", false, "deactivate");
    }

    // Result結果表示
    void showTopResult()
    {
        // Result layout. It shows the battle window, both totals and a win or lose label,
        // re-enables deck selection for the next battle, and may auto-start the result sequence
        // once.
        LWF.Movie gvgMainMovie = gvgMainLwf.lwfSearchMovieInstance("gvgInfoContentsMC");
	    gvgMainMovie.GotoAndStop("result");
        gvgMainLwf.lwfObject.lwf.ForceExec();
        
	    LWF.Movie rendIconMovie = gvgMainLwf.lwfSearchMovieInstance("roundIconMC");
		if (GuildData.gvgData["guild_entry"]["entry_time_id1"].ToInt() == GuildData.gvgData["battle_info"]["id"].ToInt()) {
		    rendIconMovie.GotoAndStop("first");
		} else {
		    rendIconMovie.GotoAndStop("second");
		}

        Hashtable table2 = new Hashtable(){
									{"entry", GuildData.gvgData["battle_info"]["entry_time_str"].ToString()}, 
									{"end", GuildData.gvgData["battle_info"]["end_time_str"].ToString()}};
		gvgMainLwf.SetText("text_gvgInfo1_board", textDict["LABEL_RESULT_TITLE"].Trans(table2));
        gvgMainLwf.SetTextFit("text_playerGuildName", GuildData.gvgData["guild"]["name"].ToString());
        gvgMainLwf.SetTextFit("text_enemyGuildName", GuildData.gvgData["battle_info"]["target_guild"]["name"].ToString());
        

        // A local result object built from sceneData, used only for the two totals on the board.
        // The animated sequence builds its own copy in startResultAnimation.
        GvgBattleResultData gvgBattleResultData = new GvgBattleResultData(sceneData);
        
		long myScore = gvgBattleResultData.MyPoint;
		long junScore = gvgBattleResultData.TargetPoint;
		gvgMainLwf.SetTextFit("text_playerTotalScore", myScore.ToString());
		gvgMainLwf.SetTextFit("text_enemyTotalScore", junScore.ToString());

        LWF.Movie resultMovie1 = gvgMainLwf.lwfSearchMovieInstance("resultTxtMC");
        // Uses a strict comparison, so a tie shows the "lose" frame. For example, 5200 against
        // 5200 gives "lose".
        if (myScore > junScore)
        {
            resultMovie1.GotoAndStop("win");
        } else {
            resultMovie1.GotoAndStop("lose");
        }

		gvgSelectDeckLwf.gameObject.SetActive(true);
        gvgSelectDeckLwf.SetEnableButtonMC("setDeckBtnMC", true, 1);

        // ログインボーナス的に初回のみ表示。
        if (data.PlayerInfo.isEntered)
        {
            // The sequence plays automatically only once per battle. All three conditions must
            // hold: the locally saved matching id equals the current one, the server reports
            // play_result, and check_result is still false. initResult saves check_result = true,
            // so the next load skips it.
            GvgBattleUserData userData = GvgBattleUserData.Load();
            string matchingId = GuildData.gvgData["battle_info"]["matching_id"].ToString();
            if (userData.matching_id.Equals(matchingId) && GuildData.gvgData["play_result"].ToBoolean() && userData.check_result == false)
            {
                // Starts the result state machine at its first stage; skip() branches on this
                // value.
                _eResultDispType = GvgBattle.eResultDispType.ResultStart;
                startResultAnimation(sceneData);
            }
        }
    }

    // 選択中のデッキ情報をセットする
    void setSelectDeck(string key, int pos) {
        // 選択中のデッキ情報を保持する。
        selectedDeck = key;

    	// Updates both the shown labels and the stored selection, so a later deck popup opens on
    	// what is displayed.
    	LWFParts selectDeckWindow = gvgSelectDeckLwf;

		// The deck name comes from the user's card deck data, looked up by key.
		string deckName = Singleton<MUserCore>.instance.CardDeck.GetGVGDeckName(key);
        selectDeckWindow.SetText("text_selectedClass", deckName);

		// ポジション名も変更する。
        selectedPosition = pos;

        // The ANY text is the fallback. A value outside the three named positions keeps that text
        // and also resets selectedPosition to 0.
        string positionText = textDict["POSITION_ANY"].ToString();
		switch((PopupGvgDeck.Position)pos) {
            case PopupGvgDeck.Position.Front:
                positionText = textDict["POSITION_FRONT"].ToString();
			    break;
            case PopupGvgDeck.Position.Back:
                positionText = textDict["POSITION_BACK"].ToString();
			    break;
            case PopupGvgDeck.Position.Any:
                positionText = textDict["POSITION_ANY"].ToString();
			    break;
			default:
				selectedPosition = 0;
			    break;
		}

        selectDeckWindow.SetText("text_position", positionText);
    }

    // 日時選択POPUPを表示させる。
    void showPopUpEntry()
    {
        // The popup is shown first, then the entry controller is initialized with the currently
        // stored slot ids so they start preselected.
        PopupParts popup = Singleton<PopupManager>.instance.show("popUpGvgEntry");
        entry.InitScreen(GuildData.gvgEntryTimeId1, GuildData.gvgEntryTimeId2);
    }

    // 参加編集ボタン
    private void e_entryBT(UIEvent e)
    {
        // Both the entry button and the edit-time button open the same entry popup.
        Singleton<LWFManager>.instance.SetPushedButton();
        showPopUpEntry();
    }

    // 参加編集ボタン↓
    private void e_editTimeBT(UIEvent e)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        showPopUpEntry();
    }

    // Player側ギルドメンバ一覧ボタン
    private void e_playerGuildBT(UIEvent e)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        // Fills the member popup from the cached player list. The boolean is true for the player's
        // own guild and false for the enemy guild.
        member.setItems(GuildData.gvgData["guild"]["player_list"], GvgMember.Mode.STANDBY, true);
        PopupParts popup = Singleton<PopupManager>.instance.show("popUpMember");
    }
    
    // Enemy側ギルドメンバ一覧ボタン
    private void e_enemyGuildBT(UIEvent e)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        // Same popup as the own-guild button, filled with the enemy guild's player list.
        member.setItems(GuildData.gvgData["battle_info"]["target_guild"]["player_list"], GvgMember.Mode.STANDBY, false);
        PopupParts popup = Singleton<PopupManager>.instance.show("popUpMember");
    }

    // デッキ編集ボタン
    private void e_setDeckBT(UIEvent e)
    {
        // Collects the deck keys listed in the cached data and opens the deck popup on the current
        // deck and position. Any change returns through deckSetPopupCallback.
        Singleton<LWFManager>.instance.SetPushedButton();
        // ギルドバトルで使用しているデッキ名一覧。
        List<string> deckNameList = new List<string>();
        foreach(JsonParse deckJson in GuildData.gvgData["guildbattle_set_deck_keys"].ToList()){
            deckNameList.Add(deckJson.ToString());

        }

        Singleton<PopupManager>.instance.showGvgDeckPopup(deckNameList,
                                                          selectedDeck, 
														  selectedPosition, 
                                                          deckSetPopupCallback);
    }

    // GVG戦績ボタン
    private void e_gvgRecordBT(UIEvent e)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        // The record list is fetched fresh on each tap, and the popup is shown only in the
        // response callback, after the items are set.
        HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/result/list/");
        request.Send((ev) => {
            record.setItems(ev.data);
			PopupParts popup = Singleton<PopupManager>.instance.show("popUpRecord");
        });
    }

    // GVG報酬ボタン
    private void e_gvgRewardBT(UIEvent e)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
		// The reward list comes from the cached index data, so no request is made.
		reward.setItems(GuildData.gvgData["reward_list"]);
        PopupParts popup = Singleton<PopupManager>.instance.show("popUpReward");
    }

    // GVG結果ボタン
    private void e_gvgResultBT(UIEvent e)
    {
        // Uses the matching id from sceneData in the URL path. The id is also stored on the
        // controller, and the popup opens only after the detail response has been applied.
        Singleton<LWFManager>.instance.SetPushedButton();

        // GVG試合結果を取得して polUpResultDetail にセットする。

        // /api/guildbattle/result/detail/$matching_id/ （matching_id は文字列。xxxx_yyyy という形式だった。）
		string matchingId = sceneData["battle_info"]["matching_id"].ToString();
        HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/result/detail/" + matchingId + "/");
        request.Send((ev) => {
            resultDetail.setItems(ev.data);
			resultDetail.MatchingId = matchingId;
			PopupParts popup = Singleton<PopupManager>.instance.show("popUpResultDetail");
        });
    }

    // 日時選択決定
    private void e_setBT(UIEvent ev)
    {
        // Gets the already open entry popup, posts the two chosen slot indices, and after the
        // response hides the popup and reloads, so the schedule shows the new slots.
        Singleton<LWFManager>.instance.SetPushedButton();
        PopupParts popup = Singleton<PopupManager>.instance.get("popUpGvgEntry");
        HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guildbattle/entry");
        request.SetData ("entry_time_id1", entry._selectIndex1st);
        request.SetData ("entry_time_id2", entry._selectIndex2nd);
        request.Send((response) => {
            Singleton<PopupManager>.instance.hide(popup);
            reloadGvgBattleData();
        });
    }

    // 今すぐギルド対抗戦ボタンタップ
    private void e_goGvgBattleBT(UIEvent e)
    {
        // サーバーと端末の時刻ズレによっては、隣の「待機中」に遷移してしまうことを防止するため、「少なくとも3秒前」以下の場合は遷移しません。
        double remainTimeFromStart = GuildData.gvgData["battle_info"]["rest_second_until_battle_end"].ToDouble();
        // The cast to int truncates before comparing. For example, 125.8 s remaining with 123.0 s
        // elapsed gives (int)2.8 = 2, which is below 3, so the tap is ignored with no
        // pushed-button effect.
        double typeSecond = (int)(remainTimeFromStart - secFromCountdownStarted); // 残り秒数（必ず表示用に切り捨てになる。）
        if (typeSecond >= 3)
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            Singleton<SceneManager>.instance.changeScene("GvgBattle", null, false, true);
        }
    }

    // ギルドトップへ戻る
    private void e_guildTopBT(UIEvent e) {
        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<SceneManager>.instance.changeScene ("guildTop");
    }

    // 先生スキルツリー
    private void e_teacherSkillBT(UIEvent e)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<SceneManager>.instance.changeScene ("skillTree");
    }


    // デッキ編集ポップアップからのコールバック
    private void deckSetPopupCallback(string deckKey, int position) {
        // The server stores deck type and position first. Only the response callback updates the
        // label and the stored selection and closes the deck popup.
        HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/carddeck/guildbattle/setup/");
        request.SetData ("deck_type", deckKey);
        request.SetData ("select_position", position);
        request.Send((ev) => {
            // UIの見た目を切り替える。
            setSelectDeck(deckKey, position);

			Singleton<PopupManager>.instance.hideGvgDeckPopup();
        });
    }

    /* トップ画面時刻表示 */
    void Update ()
	{
        // gvgData is null until the first gvgTopSceneInitBase, and countdowns need it.
        if (GuildData.gvgData == null) {
            return;
        }

        // Without an entry nothing is counted, so secFromCountdownStarted stays at the value from
        // the last load.
        bool isEntry = GuildData.gvgData["is_entry"].ToBoolean();

        // ギルド戦に参加しない場合はカウントダウンを実行しない。
        if (!isEntry)
        {
            return;
        }

        // 時間をカウントする(表示の仕方は switch 内部に作る)
        secFromCountdownStarted += Time.deltaTime;

        // Only MATCHING, WAITING and ON_GOING have countdowns. RESULT falls through with no case,
        // so the counter keeps growing but nothing is drawn.
        switch (gvgStatus) {
            case GvgStatus.MATCHING:
                // マッチング
                double remainTimeFromMatchingStart = GuildData.gvgData["battle_info"]["rest_second_until_battle_start"].ToDouble();
                // Whole seconds until start, split into h/m/s, with the template chosen by the
                // largest non-zero unit. For example, 3725 gives 1 h 2 m 5 s and the HOUR text,
                // 125 gives 2 m 5 s and the MINUTE text, and 59 gives the SECOND text. At zero or
                // below the text is cleared and the status stays MATCHING.
                int typeSecondMatching = (int) (remainTimeFromMatchingStart - secFromCountdownStarted);
                if (typeSecondMatching > 0) {
                    int hourMatching = typeSecondMatching / 3600;
			        int minuteMatching = (typeSecondMatching - 3600 * hourMatching) / 60;
			        int secondMatching = typeSecondMatching - 3600 * hourMatching - 60 * minuteMatching;

                    // ハッシュテーブルを作る。
                    Hashtable tableMatching = new Hashtable(){
                                        {"hour", hourMatching.ToString()},
                                        {"minute", minuteMatching.ToString()},
                                        {"second", secondMatching.ToString()}};
                    if (hourMatching > 0) {
		                gvgMainLwf.SetText("text_gvgTimeInfo2", textDict["MESSAGE_START_COUNT_DOWN_HOUR"].Trans(tableMatching));
                    } else if (minuteMatching > 0) {
		                gvgMainLwf.SetText("text_gvgTimeInfo2", textDict["MESSAGE_START_COUNT_DOWN_MINUTE"].Trans(tableMatching));
                    } else {
		                gvgMainLwf.SetText("text_gvgTimeInfo2", textDict["MESSAGE_START_COUNT_DOWN_SECOND"].Trans(tableMatching));
                    }
                    
                } else {
                    gvgMainLwf.SetText ("text_gvgTimeInfo2", string.Empty);
                }

                break;

            case GvgStatus.WAITING:
                // 時間の差分を求める。
                // finish_time - 現在時刻。
                // 現在時刻は、分かりやすいように「ロード開始時刻（ + ロード終了 ） + 経過時間」で算出する。
                double remainTimeFromStart = GuildData.gvgData["battle_info"]["rest_second_until_battle_start"].ToDouble();
                // Same split as MATCHING. When the count reaches zero or below, the screen
                // switches locally to the battle layout without a reload.
                int typeSecond = (int) (remainTimeFromStart - secFromCountdownStarted); // 残り秒数（必ず表示用に切り捨てになる。）
                if (typeSecond > 0) {
                    int hour        = typeSecond / 3600;
			        int minute      = (typeSecond - 3600 * hour) / 60;
			        int second      = typeSecond - 3600 * hour - 60 * minute;

                    // ハッシュテーブルを作る。
                    Hashtable table = new Hashtable(){
                                        {"hour", hour.ToString()},
                                        {"minute", minute.ToString()},
                                        {"second", second.ToString()}};
                    if (hour > 0) {
		                gvgMainLwf.SetText("text_gvgTimeInfo2", textDict["MESSAGE_START_COUNT_DOWN_HOUR"].Trans(table));
                    } else if (minute > 0) {
		                gvgMainLwf.SetText("text_gvgTimeInfo2", textDict["MESSAGE_START_COUNT_DOWN_MINUTE"].Trans(table));
                    } else {
		                gvgMainLwf.SetText("text_gvgTimeInfo2", textDict["MESSAGE_START_COUNT_DOWN_SECOND"].Trans(table));
                    }
                    
                } else {
                    // Changing the status here makes the next frame take the ON_GOING case, so
                    // this switch runs only once. Only the main frame, the board texts and the
                    // deck panel change; the round icon and guild names set during WAITING remain.
                    gvgStatus = GvgStatus.ON_GOING;
                    gvgMainLwf.lwfSearchMovieInstance("gvgInfoContentsMC").GotoAndStop("now");
                    
                    Hashtable table2 = new Hashtable(){
									        {"entry", GuildData.gvgData["battle_info"]["entry_time_str"].ToString()}, 
									        {"end", GuildData.gvgData["battle_info"]["end_time_str"].ToString()}};
                    gvgMainLwf.SetText("text_gvgInfo1_board", textDict["TEXT_SCHEDULE_TIME"].Trans(table2));
                    gvgMainLwf.SetText("text_gvgInfo2_board", textDict["LABEL_JOIN"].ToString());
					gvgSelectDeckLwf.gameObject.SetActive(false);
                }

                break;

            case GvgStatus.ON_GOING:
                // 時間の差分を求める。
                // finish_time - 現在時刻。
                // 現在時刻は、分かりやすいように「ロード開始時刻（ + ロード終了 ） + 経過時間」で算出する。
                double remainTimeFromWaitToEnd = GuildData.gvgData["battle_info"]["rest_second_until_battle_end"].ToDouble();
                // Always draws the end countdown, even at zero or below. Because the cast
                // truncates toward zero, the count reaches 0 when under one second remains; the 0
                // s text is drawn and then the reload is issued in the same frame.
                int typeSecondWaitToEnd = (int) (remainTimeFromWaitToEnd - secFromCountdownStarted); // 残り秒数（必ず表示用に切り捨てになる。）
                {
                    // For example, 5400 gives 1 h 30 m 0 s and the END HOUR text.
                    int hourWaitToEnd        = typeSecondWaitToEnd / 3600;
			        int minuteWaitToEnd      = (typeSecondWaitToEnd - 3600 * hourWaitToEnd) / 60;
			        int secondWaitToEnd      = typeSecondWaitToEnd - 3600 * hourWaitToEnd - 60 * minuteWaitToEnd;

                    // ハッシュテーブルを作る。
                    Hashtable table = new Hashtable(){
                                        {"hour", hourWaitToEnd.ToString()},
                                        {"minute", minuteWaitToEnd.ToString()},
                                        {"second", secondWaitToEnd.ToString()}};
                    
                    if (hourWaitToEnd > 0) {
		                gvgMainLwf.SetText("text_gvgTimeInfo2", textDict["MESSAGE_END_COUNT_DOWN_HOUR"].Trans(table));
                    } else if (minuteWaitToEnd > 0) {
		                gvgMainLwf.SetText("text_gvgTimeInfo2", textDict["MESSAGE_END_COUNT_DOWN_MINUTE"].Trans(table));
                    } else {
		                gvgMainLwf.SetText("text_gvgTimeInfo2", textDict["MESSAGE_END_COUNT_DOWN_SECOND"].Trans(table));
                    }
                    
                    // もし 0.0秒以下（1秒以下が）になったらシーンをリロードする。
                    if (typeSecondWaitToEnd <= 0) {
                        // ギルド対抗戦終了。
                        gvgStatus = GvgStatus.RESULT;
                        // Setting RESULT before the request means later frames no longer enter
                        // this case, so only one reload is sent. The reload then replaces
                        // gvgStatus with the server's value.
                        reloadGvgBattleData();
                    }
                }

                break;

        }
	}
	
    /* Result用 */
    void e_skipBT(UIEvent ev)
    {
        // Only touch events count. In the two reward stages the skip button is ignored, so only
        // the next button (e_nextBT) advances the sequence there.
        if (!ev.touchEventp())
        {
            return;
        }
        if (_eResultDispType == GvgBattle.eResultDispType.ResultRewardAnimStart || _eResultDispType == GvgBattle.eResultDispType.ResultRewardAnimEnd) 
        {
            return;
        }
        Singleton<LWFManager>.instance.SetPushedButton();
        skip();
    }

    /// <summary>
    /// Has no stage filter. The next button is only activated by the reward stages, so in practice
    /// it advances from there.
    /// </summary>
    void e_nextBT(UIEvent ev)
    {
        if (!ev.touchEventp())
        {
            return;
        }
        Singleton<LWFManager>.instance.SetPushedButton();
        skip();
    }

    void createMask(float w, float h, GameObject parentObject) 
    {
        // A PlaneParts plane of the given size, placed under the parent at local (0, 0, 50), with
        // a LoadingBackGround component added.
        GameObject maskObject = new GameObject("PopupMaskObject");
		PlaneParts parts = maskObject.AddComponent<PlaneParts>();
		parts.width = w;
		parts.height = h;
		maskObject.transform.parent = parentObject.transform;
		maskObject.transform.localPosition = new Vector3(0f, 0f, 50f);
        maskObject.AddComponent<LoadingBackGround>();
    }

    #region UIReceiver
    /// <summary>
    /// Empty; nothing is cleared when receivers are reset.
    /// </summary>
    public void UIReceiverReset() 
    {
    }
    #endregion
    #region DelegateUIReceiver
    public GameObject getDelegateUIReceiver() 
    {
        // Returns null, so no other object is named as the delegate receiver.
        return null;
    }
    #endregion

    /* ResultAnimation */
    /* 初期処理 */
    void initResult()
    {
        // The result is marked as viewed when the sequence starts, so leaving or skipping part way
        // still prevents the next automatic replay.
        GvgBattleUserData userData = GvgBattleUserData.Load();
        userData.check_result = true;
        userData.Save();

        LWFParts resultScoreLwf = _resultScoreObject.GetComponent<LWFParts>();
        // The score panel shows names from data and digit images from the result object.
        // "Result_Txt" is passed through to the digit setters.
        resultScoreLwf.SetTextFit("text_playerGuildName", data.MyGuildInfo.GuildName);
        resultScoreLwf.SetTextFit("text_enemyGuildName", data.TargetGuildInfo.GuildName);
        SetPlayerScore(_gvgBattleResultData.MyPoint, "Result_Txt");
        SetEnemyScore(_gvgBattleResultData.TargetPoint, "Result_Txt");


        // The gain label is after minus before exp. For example, 1200 to 1350 shows "+150". Level
        // text and bar start at the before values, and the coroutine animates them upward.
        Int32 guildGetExp = _gvgBattleResultData.GuildExpData.afterExp - _gvgBattleResultData.GuildExpData.beforExp;
        LWFParts guildExpLwf = _resultGuildExpObject.GetComponent<LWFParts>();
        guildExpLwf.SetText("text_lv", _gvgBattleResultData.GuildExpData.beforLevel);
        guildExpLwf.SetText("text_exp", "+" + guildGetExp.ToString());
        guildExpLwf.SetBar("lvGaugeMC", _gvgBattleResultData.GuildExpData.beforExpProgress, 100);

        // Level-up text, speech bubble and arrow start hidden. The coroutine or skip() reveals
        // them when the stage is shown.
        LWF.Movie guildLevelUpMovie = guildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
        guildLevelUpMovie.SetVisible(false);
        LWF.Movie guildExpMovie = guildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
        guildExpMovie.SetVisible(false);
        LWF.Movie guildExpUpMovie = guildExpLwf.lwfSearchMovieInstance("upArrowMC");
        guildExpUpMovie.SetVisible(false);


        Int32 gvgGetExp = _gvgBattleResultData.GvgExpData.afterExp - _gvgBattleResultData.GvgExpData.beforExp;
        LWFParts gvgExpLwf = _resultGvgExpObject.GetComponent<LWFParts>();
        gvgExpLwf.SetText("text_lv", _gvgBattleResultData.GvgExpData.beforLevel);
        gvgExpLwf.SetText("text_exp", "+" + gvgGetExp.ToString());
        gvgExpLwf.SetBar("lvGaugeMC", _gvgBattleResultData.GvgExpData.beforExpProgress, 100);

        LWF.Movie gvgLevelUpMovie = gvgExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
        gvgLevelUpMovie.SetVisible(false);
        LWF.Movie gvgExpMovie = gvgExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
        gvgExpMovie.SetVisible(false);
        LWF.Movie gvgExpUpMovie = gvgExpLwf.lwfSearchMovieInstance("upArrowMC");
        gvgExpUpMovie.SetVisible(false);


        // Title names are looked up in master data by the title id's string. An id that is missing
        // from master leaves that name empty.
        JsonParse master = MasterData.GetAll("charactor.title");
        Int32 specialSkillExp = _gvgBattleResultData.GvgPopularityData.afterPop - _gvgBattleResultData.GvgPopularityData.beforPop;
        LWFParts specialSkillExpLwf = _resultSpecialSkillExpObject.GetComponent<LWFParts>();
        specialSkillExpLwf.SetText("text_lv", _gvgBattleResultData.GvgPopularityData.beforLevel);
        specialSkillExpLwf.SetText("text_exp", "+" + specialSkillExp.ToString());
        specialSkillExpLwf.SetBar("lvGaugeMC", _gvgBattleResultData.GvgPopularityData.beforPopProgress, 100);
        string nowName = string.Empty;
        string afterName = string.Empty;
        if (master.Contains(_gvgBattleResultData.GvgPopularityData.beforTitleId.ToString()))
        {
            nowName = master[_gvgBattleResultData.GvgPopularityData.beforTitleId.ToString()]["name"].ToString();
        }
        if (master.Contains(_gvgBattleResultData.GvgPopularityData.afterTitleId.ToString()))
        {
            afterName = master[_gvgBattleResultData.GvgPopularityData.afterTitleId.ToString()]["name"].ToString();
        }
        specialSkillExpLwf.SetText("text_anotherName_now", nowName);
        specialSkillExpLwf.SetText("text_anotherName_after", afterName);
        // The leader image is set only for a positive character id; otherwise the panel keeps its
        // current texture.
        if (data.PlayerInfo.LeaderCardCharaId > 0)
        {
            MCharactor charactor = MCharactor.Get(data.PlayerInfo.LeaderCardCharaId);
            specialSkillExpLwf.SetTexture("0_charaImg", charactor.GetImagePath(ImageSize.Medium));
        }

        LWF.Movie specialSkillLevelUpMovie = specialSkillExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
        specialSkillLevelUpMovie.SetVisible(false);
        LWF.Movie specialSkillExpMovie = specialSkillExpLwf.lwfSearchMovieInstance("fukidashi_popularityMC");
        specialSkillExpMovie.SetVisible(false);
        LWF.Movie specialSkillExpUpMovie = specialSkillExpLwf.lwfSearchMovieInstance("upArrowMC");
        specialSkillExpUpMovie.SetVisible(false);
        LWF.Movie anotherNameMC = specialSkillExpLwf.lwfSearchMovieInstance("anotherNameMC");
        // anotherNameMC is put on frame 1 and the LWF is executed, so the nested anotherName movie
        // exists before it is searched and set to "now".
        anotherNameMC.GotoAndStop(1);
        specialSkillExpLwf.ForceExec();
        LWF.Movie anotherName = anotherNameMC.SearchMovieInstance("anotherName");
        anotherName.GotoAndStop("now");

        _resultRewardScrollParts.SetNoneDataText(textDict["MESSAGE_REWARD_NO_DATA"].ToString());
        _resultRewardHeaderLwf.SetText("text_attention", textDict["RESULT_HEADER_TEXT"].ToString());
        // Binds each reward JSON item to a scroll cell. Cells without a GvgRewardItem component
        // are left untouched.
        ScrollParts.setScroll<JsonParse>(_resultRewardScrollParts.gameObject, _gvgBattleResultData.RewardListData, (JsonParse item, UIParts parts) => {
            GvgRewardItem rewardItem = parts.gameObject.GetComponent<GvgRewardItem>();
            if (rewardItem == null)
            {
                return;
            }
            rewardItem.setItem(item);
        });
    }

    /* リザルト処理開始 */
    void startResultAnimation(JsonParse jsonData)
    {
        // Resultのアニメーションをリセットする
        iTween.Stop(_resultGvgExpObject);
        // Stops any slide left from an earlier run. Otherwise a tween could still pull a panel
        // away after it has been reset.
        iTween.Stop(_resultGuildExpObject);
        iTween.Stop(_resultSpecialSkillExpObject);
        iTween.Stop(_resultRewardHeaderObject);

        // Parsed from the given JSON. showTopResult passes the whole sceneData.
        _gvgBattleResultData = new GvgBattleResultData(jsonData);
        
        // Panels must be active before the coroutine runs, because moveTo only tweens active
        // objects. Inactive ones are moved only when force is true, and the stage calls pass
        // false.
        _resultScoreObject.SetActive(true);
        _resultGvgExpObject.SetActive(true);
        _resultGuildExpObject.SetActive(true);
        _resultSpecialSkillExpObject.SetActive(true);
        _resultRewardHeaderObject.SetActive(true);

        // initResult fills in the before-values. Then resultAnimation is started by its string
        // name, which lets skip() stop it with StopCoroutine using the same name.
        initResult();

        // Resultのアニメーションを開始する
        StartCoroutine("resultAnimation");
    }

    /* リザルト処理開始 */
    void startResultAnimation()
    {
        // Resultのアニメーションをリセットする
        iTween.Stop(_resultGvgExpObject);
        iTween.Stop(_resultGuildExpObject);
        iTween.Stop(_resultSpecialSkillExpObject);
        iTween.Stop(_resultRewardHeaderObject);

        _gvgBattleResultData = new GvgBattleResultData();
        
        _resultScoreObject.SetActive(true);
        _resultGvgExpObject.SetActive(true);
        _resultGuildExpObject.SetActive(true);
        _resultSpecialSkillExpObject.SetActive(true);
        _resultRewardHeaderObject.SetActive(true);

        initResult();

        // Resultのアニメーションを開始する
        StartCoroutine("resultAnimation");
    }

    /* リザルト表示処理 */
    IEnumerator resultAnimation()
    {
        // First stage: score reveal, then the guild exp panel, then the gvg exp panel. The waits
        // of frameInSeconds match the tween time, so each reveal starts when its slide finishes.
        float frameInSeconds = 0.3f;

        // 得点表示
        LWFParts resultScoreLwf = _resultScoreObject.GetComponent<LWFParts>();
        LWF.Movie scoreMC = resultScoreLwf.lwfSearchMovieInstance("scoreMC");
        // scoreMC is played from frame 1 and executed, so resultTxtMC exists. After the win or
        // lose jump it is executed again, so the matching winTxtMC or loseTxtMC child can be found
        // and played.
        scoreMC.GotoAndPlay(1);
        resultScoreLwf.ForceExec();
        LWF.Movie resultTxtMC = scoreMC.SearchMovieInstance("resultTxtMC");
        string mcName = "loseTxtMC";
        if (_gvgBattleResultData.IsPlayerGuildWin())
        {
            resultTxtMC.GotoAndStop("win");
            mcName = "winTxtMC";
        } else {
            resultTxtMC.GotoAndStop("lose");
            mcName = "loseTxtMC";
        }
        resultScoreLwf.ForceExec();
        LWF.Movie coreResultMC = resultTxtMC.SearchMovieInstance(mcName);
        coreResultMC.GotoAndPlay(1);
        yield return new WaitForSeconds(1);
        // 得点表示終わり

        // ギルド経験値表示
        LWFParts guildExpLwf = _resultGuildExpObject.GetComponent<LWFParts>();
        LWF.Movie statusUpTxtMC = guildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
        LWF.Movie fukidashi_expMC = guildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
        LWF.Movie upArrowMC = guildExpLwf.lwfSearchMovieInstance("upArrowMC");
        // Slides the guild panel to world x = 50 while keeping its base y and z.
        moveTo(_resultGuildExpObject, new Vector3(50, _baseResultGuildPosition.y, _baseResultGuildPosition.z), false, frameInSeconds);
        yield return new WaitForSeconds(frameInSeconds);
        fukidashi_expMC.SetVisible(true);
        fukidashi_expMC.GotoAndPlay("in");

        bool isLevelUp = false;
        // Level and progress are packed as level * 100 + progress. Progress is on a 0–100 scale,
        // as the SetBar maximum of 100 shows. For example, level 3 at 40 gives 340 and level 5 at
        // 20 gives 520, so anime_time = (520 - 340) * 0.01 = 1.8 s.
        Int64 beforExpProg = _gvgBattleResultData.GuildExpData.beforLevel * 100L + _gvgBattleResultData.GuildExpData.beforExpProgress;
        Int64 afterExpProg = _gvgBattleResultData.GuildExpData.afterLevel * 100L + _gvgBattleResultData.GuildExpData.afterExpProgress;
        Int64 set_value = beforExpProg;
        float anime_time = (afterExpProg - beforExpProg) * 0.01f;
        float current_time = 0.0f;
        Int64 beforLevel = _gvgBattleResultData.GuildExpData.beforLevel;
        // A zero or negative change skips the loop, leaving the bar and level at their before
        // values.
        if (afterExpProg > beforExpProg)
        {
            do {
                // Each frame lerps by elapsed/anime_time, so the bar shows value % 100 and the
                // level value / 100. On a level crossing the bar is filled, the level-up text
                // plays for 1 s, and the value snaps to level * 100. current_time does not advance
                // during that pause, so the climb resumes where it stopped. For example, with 340
                // to 520, crossings occur at 400 and 500.
                set_value = (Int64)Mathf.Lerp(beforExpProg, afterExpProg, current_time / anime_time);
                Int64 set_bar = set_value % 100L;
                Int64 set_level = set_value / 100L;
                guildExpLwf.SetBar("lvGaugeMC", set_bar, 100);

                if (beforLevel < set_level)
                {
                    isLevelUp = true;
                    guildExpLwf.SetText("text_lv", set_level.ToString());
                    guildExpLwf.SetBar("lvGaugeMC", 100, 100);
                    statusUpTxtMC.SetVisible(true);
                    statusUpTxtMC.GotoAndPlay("start");
                    yield return new WaitForSeconds(1);
                    statusUpTxtMC.SetVisible(false);
                    statusUpTxtMC.GotoAndStop(1);
                    set_value = set_level * 100L;
                } else {
                    yield return null;
                    current_time += Time.deltaTime;
                }

                // Tracking the last shown level means each crossing is shown exactly once. The
                // loop ends when the value reaches afterExpProg, which Lerp reaches once elapsed
                // time covers anime_time.
                beforLevel = set_level;
            } while (set_value < afterExpProg);
        }
        
        // The up arrow appears if at least one level was crossed during the climb.
        if (isLevelUp)
        {
            upArrowMC.SetVisible(true);
            upArrowMC.GotoAndPlay("animStart");
        }
        yield return null;
        // ギルド経験値表示終わり
        
        // 先生経験値表示
        LWFParts expLwf = _resultGvgExpObject.GetComponent<LWFParts>();
        // Same climb for the gvg exp panel, reusing the same locals with this panel's data and
        // movies.
        statusUpTxtMC = expLwf.lwfSearchMovieInstance("statusUpTxtMC");
        fukidashi_expMC = expLwf.lwfSearchMovieInstance("fukidashi_expMC");
        upArrowMC = expLwf.lwfSearchMovieInstance("upArrowMC");
        moveTo(_resultGvgExpObject, new Vector3(50, _baseResultGvgPosition.y, _baseResultGvgPosition.z), false, frameInSeconds);
        yield return new WaitForSeconds(frameInSeconds);
        fukidashi_expMC.SetVisible(true);
        fukidashi_expMC.GotoAndPlay("in");

        isLevelUp = false;
        beforExpProg = _gvgBattleResultData.GvgExpData.beforLevel * 100L + _gvgBattleResultData.GvgExpData.beforExpProgress;
        afterExpProg = _gvgBattleResultData.GvgExpData.afterLevel * 100L + _gvgBattleResultData.GvgExpData.afterExpProgress;
        set_value = beforExpProg;
        anime_time = (afterExpProg - beforExpProg) * 0.01f;
        current_time = 0.0f;
        beforLevel = _gvgBattleResultData.GvgExpData.beforLevel;
        if (afterExpProg > beforExpProg)
        {
            do {
                set_value = (Int64)Mathf.Lerp(beforExpProg, afterExpProg, current_time / anime_time);
                Int64 set_bar = set_value % 100L;
                Int64 set_level = set_value / 100L;
                expLwf.SetBar("lvGaugeMC", set_bar, 100);

                if (beforLevel < set_level)
                {
                    isLevelUp = true;
                    expLwf.SetText("text_lv", set_level.ToString());
                    expLwf.SetBar("lvGaugeMC", 100, 100);
                    statusUpTxtMC.SetVisible(true);
                    // Here the level-up text plays from frame 2; the guild panel uses the "start"
                    // label.
                    statusUpTxtMC.GotoAndPlay(2);
                    yield return new WaitForSeconds(1);
                    statusUpTxtMC.SetVisible(false);
                    statusUpTxtMC.GotoAndStop(1);
                    set_value = set_level * 100L;
                } else {
                    yield return null;
                    current_time += Time.deltaTime;
                }

                beforLevel = set_level;
            } while (set_value < afterExpProg);
        }

        if (isLevelUp)
        {
            upArrowMC.SetVisible(true);
            upArrowMC.GotoAndPlay("animStart");
        }

        // After a 1 s hold the stage is marked finished. The next tap in skip() then starts the
        // popularity stage.
        yield return new WaitForSeconds(1);
        // 先生経験値終わり

        _eResultDispType = GvgBattle.eResultDispType.ResultGvgExpAnimEnd;
    }

    IEnumerator resultSpecialSkillAnimation()
    {
        // Second stage, started from skip(). The score board plays "out", the two exp panels hide
        // their overlays and slide back to base (staggered by 0.1 s and 0.5 s), and the popularity
        // panel slides to x = 0 and climbs.
        float frameInSeconds = 0.3f;

        // 先生人気値始まり
        LWFParts resultScoreLwf = _resultScoreObject.GetComponent<LWFParts>();
        LWF.Movie scoreMC = resultScoreLwf.lwfSearchMovieInstance("scoreMC");
        scoreMC.GotoAndPlay("out");

        // ギルド経験値終わり
        LWFParts guildExpLwf = _resultGuildExpObject.GetComponent<LWFParts>();
        // ギルド経験値終わり
        LWF.Movie statusUpTxtMC = guildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
        statusUpTxtMC.SetVisible(false);
        LWF.Movie fukidashi_expMC = guildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
        fukidashi_expMC.SetVisible(false);
        LWF.Movie upArrowMC = guildExpLwf.lwfSearchMovieInstance("upArrowMC");
        upArrowMC.SetVisible(false);

        moveTo(_resultGuildExpObject, _baseResultGuildPosition, false, frameInSeconds);
        yield return new WaitForSeconds(0.1f);

        // 先生経験値終わり
        LWFParts expLwf = _resultGvgExpObject.GetComponent<LWFParts>();
        statusUpTxtMC = expLwf.lwfSearchMovieInstance("statusUpTxtMC");
        statusUpTxtMC.SetVisible(false);
        fukidashi_expMC = expLwf.lwfSearchMovieInstance("fukidashi_expMC");
        fukidashi_expMC.SetVisible(false);
        upArrowMC = expLwf.lwfSearchMovieInstance("upArrowMC");
        upArrowMC.SetVisible(false);

        moveTo(_resultGvgExpObject, _baseResultGvgPosition, false, frameInSeconds);
        yield return new WaitForSeconds(0.5f);
        // 先生人気値
        LWFParts specialExpLwf = _resultSpecialSkillExpObject.GetComponent<LWFParts>();
        statusUpTxtMC = specialExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
        fukidashi_expMC = specialExpLwf.lwfSearchMovieInstance("fukidashi_popularityMC");
        upArrowMC = specialExpLwf.lwfSearchMovieInstance("upArrowMC");
        LWF.Movie anotherNameMC = specialExpLwf.lwfSearchMovieInstance("anotherNameMC");
        LWF.Movie anotherName = anotherNameMC.SearchMovieInstance("anotherName");

        moveTo(_resultSpecialSkillExpObject, new Vector3(0, _baseResultSpecialSkillPosition.y, _baseResultSpecialSkillPosition.z), false, frameInSeconds);
        yield return new WaitForSeconds(frameInSeconds);
        
        fukidashi_expMC.SetVisible(true);
        fukidashi_expMC.GotoAndPlay("in");

        bool isLevelUp = false;
        // Uses the same level * 100 + progress packing and lerp loop as the exp panels, applied to
        // popularity values.
        Int64 beforExpProg = _gvgBattleResultData.GvgPopularityData.beforLevel * 100L + _gvgBattleResultData.GvgPopularityData.beforPopProgress;
        Int64 afterExpProg = _gvgBattleResultData.GvgPopularityData.afterLevel * 100L + _gvgBattleResultData.GvgPopularityData.afterPopProgress;
        Int64 set_value = beforExpProg;
        float anime_time = (afterExpProg - beforExpProg) * 0.01f;
        float current_time = 0.0f;
        Int64 beforLevel = _gvgBattleResultData.GvgPopularityData.beforLevel;
        if (afterExpProg > beforExpProg)
        {
            do {
                set_value = (Int64)Mathf.Lerp(beforExpProg, afterExpProg, current_time / anime_time);
                Int64 set_bar = set_value % 100L;
                Int64 set_level = set_value / 100L;
                specialExpLwf.SetBar("lvGaugeMC", set_bar, 100);

                if (beforLevel < set_level)
                {
                    isLevelUp = true;
                    specialExpLwf.SetText("text_lv", set_level.ToString());
                    specialExpLwf.SetBar("lvGaugeMC", 100, 100);
                    statusUpTxtMC.SetVisible(true);
                    statusUpTxtMC.GotoAndPlay(2);
                    yield return new WaitForSeconds(1);
                    statusUpTxtMC.SetVisible(false);
                    statusUpTxtMC.GotoAndStop(1);
                    set_value = set_level * 100L;
                } else {
                    yield return null;
                    current_time += Time.deltaTime;
                }

                beforLevel = set_level;
            } while (set_value < afterExpProg);
        }

        // On a level-up, the title movie plays "animStart" together with the arrow.
        if (isLevelUp)
        {
            upArrowMC.SetVisible(true);
            upArrowMC.GotoAndPlay("animStart");
            anotherNameMC.GotoAndPlay("animStart");
        }

        // Marks the stage as finished after a 1 s hold; the next tap starts the reward stage.
        yield return new WaitForSeconds(1);

        // 先生人気値終わり

        _eResultDispType = GvgBattle.eResultDispType.ResultLeaderExpAnimEnd;
    }

    IEnumerator resultRewardAnimation()
    {
        // Third stage: the popularity panel slides back, then the reward header slides in over 0.4
        // s with force true, so it still lands in place if inactive. The next button appears with
        // it.
        float frameInSeconds = 0.3f;
        moveTo(_resultSpecialSkillExpObject, _baseResultSpecialSkillPosition, false, frameInSeconds);
        yield return new WaitForSeconds(frameInSeconds);

        moveTo(_resultRewardHeaderObject, new Vector3(0, _baseResultRewardPosition.y, _baseResultRewardPosition.z), true, 0.4);
        _resultRewardNextBtn.SetActive(true);
        yield return new WaitForSeconds(frameInSeconds);

        _eResultDispType = GvgBattle.eResultDispType.ResultRewardAnimEnd;
    }

    IEnumerator resultRewardEndAnimation()
    {
        // Final stage: the header slides back and the next button hides. After the slide time all
        // result panels are deactivated, ending the sequence.
        float frameInSeconds = 0.3f;

        moveTo(_resultRewardHeaderObject, _baseResultRewardPosition, false, frameInSeconds);
        _resultRewardNextBtn.SetActive(false);
        yield return new WaitForSeconds(frameInSeconds);

        _resultScoreObject.SetActive(false);
        _resultGvgExpObject.SetActive(false);
        _resultGuildExpObject.SetActive(false);
        _resultSpecialSkillExpObject.SetActive(false);
        _resultRewardHeaderObject.SetActive(false);
    }

    void skip()
    {
        // Each tap either finishes a running stage instantly or starts the next one. The path is
        // ResultStart → GvgExpAnimEnd → LeaderExpAnimStart → LeaderExpAnimEnd → RewardAnimStart →
        // RewardAnimEnd → end animation. Jump branches stop the named coroutine and its tweens,
        // then place panels and values at their end state.
        if (_eResultDispType == GvgBattle.eResultDispType.ResultRewardAnimEnd)
        {
            // GVGバトルリザルト終わり
            StartCoroutine("resultRewardEndAnimation");
        }else if(_eResultDispType == GvgBattle.eResultDispType.ResultRewardAnimStart)
        {
            // GVGバトルリザルト報酬会えしょん
            StopCoroutine("resultRewardAnimation");
            // Places the header exactly where resultRewardAnimation was sending it.
            iTween.Stop(_resultRewardHeaderObject);
            _resultRewardHeaderObject.transform.position = new Vector3(0, _baseResultRewardPosition.y, _baseResultRewardPosition.z);
            _resultRewardNextBtn.SetActive(true);
            _eResultDispType = GvgBattle.eResultDispType.ResultRewardAnimEnd;
        }else if(_eResultDispType == GvgBattle.eResultDispType.ResultLeaderExpAnimEnd)
        {
            // GVGバトルリザルト人気報酬
            StartCoroutine("resultRewardAnimation");
            _eResultDispType = GvgBattle.eResultDispType.ResultRewardAnimStart;
        }else if (_eResultDispType == GvgBattle.eResultDispType.ResultLeaderExpAnimStart)
        {
            // ギルド内GVG人気報酬
            StopCoroutine("resultSpecialSkillAnimation");
            // The exp panels are put back at base, which is where resultSpecialSkillAnimation was
            // sliding them, and their overlays are hidden.
            iTween.Stop(_resultGuildExpObject);
            _resultGuildExpObject.transform.position = _baseResultGuildPosition;

            LWFParts guildExpLwf = _resultGuildExpObject.GetComponent<LWFParts>();
            LWF.Movie guildLevelUpMovie = guildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
            guildLevelUpMovie.SetVisible(false);
            LWF.Movie guildExpMovie = guildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
            guildExpMovie.SetVisible(false);
            LWF.Movie guildExpUpMovie = guildExpLwf.lwfSearchMovieInstance("upArrowMC");
            guildExpUpMovie.SetVisible(false);

            // ギルド報酬
            iTween.Stop(_resultGvgExpObject);
            _resultGvgExpObject.transform.position = _baseResultGvgPosition;
            LWFParts gvgExpLwf = _resultGvgExpObject.GetComponent<LWFParts>();
            LWF.Movie gvgLevelUpMovie = gvgExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
            gvgLevelUpMovie.SetVisible(false);
            LWF.Movie gvgExpMovie = gvgExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
            gvgExpMovie.SetVisible(false);
            LWF.Movie gvgExpUpMovie = gvgExpLwf.lwfSearchMovieInstance("upArrowMC");
            gvgExpUpMovie.SetVisible(false);

            // GVG先生報酬
            JsonParse master = MasterData.GetAll("charactor.title");
            // Fills the popularity panel with final values, using the same master lookups and
            // empty-name fallback as initResult.
            Int32 specialSkillExp = _gvgBattleResultData.GvgPopularityData.afterPop - _gvgBattleResultData.GvgPopularityData.beforPop;
            LWFParts specialSkillExpLwf = _resultSpecialSkillExpObject.GetComponent<LWFParts>();
            specialSkillExpLwf.SetText("text_lv", _gvgBattleResultData.GvgPopularityData.afterLevel);
            specialSkillExpLwf.SetText("text_exp", "+" + specialSkillExp.ToString());
            Int32 afterPopProgress = _gvgBattleResultData.GvgPopularityData.afterPopProgress;
            // A progress of 0 after a level change is drawn as a full bar. For example, level 4 to
            // 5 landing at exactly 0 shows 100 instead of an empty bar.
            if (afterPopProgress == 0 && _gvgBattleResultData.GvgPopularityData.afterLevel != _gvgBattleResultData.GvgPopularityData.beforLevel)
            {
                afterPopProgress = 100;
            }
            specialSkillExpLwf.SetBar("lvGaugeMC", afterPopProgress, 100);
            string nowName = string.Empty;
            string afterName = string.Empty;
            if (master.Contains(_gvgBattleResultData.GvgPopularityData.beforTitleId.ToString()))
            {
                nowName = master[_gvgBattleResultData.GvgPopularityData.beforTitleId.ToString()]["name"].ToString();
            }
            if (master.Contains(_gvgBattleResultData.GvgPopularityData.afterTitleId.ToString()))
            {
                afterName = master[_gvgBattleResultData.GvgPopularityData.afterTitleId.ToString()]["name"].ToString();
            }

            specialSkillExpLwf.SetText("text_anotherName_now", nowName);
            specialSkillExpLwf.SetText("text_anotherName_after", afterName);
            if (data.PlayerInfo.LeaderCardCharaId > 0)
            {
            	MCharactor charactor = MCharactor.Get(data.PlayerInfo.LeaderCardCharaId);
                // This jump path uses the large character image; initResult uses the medium size.
                string path_image = charactor.GetImagePath(ImageSize.Large);
            	specialSkillExpLwf.SetTexture("0_charaImg", path_image );
            }

            LWF.Movie specialSkillLevelUpMovie = specialSkillExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
            specialSkillLevelUpMovie.SetVisible(false);
            LWF.Movie specialSkillExpMovie = specialSkillExpLwf.lwfSearchMovieInstance("fukidashi_popularityMC");
            specialSkillExpMovie.SetVisible(true);
            specialSkillExpMovie.GotoAndPlay("in");
            LWF.Movie specialSkillExpUpMovie = specialSkillExpLwf.lwfSearchMovieInstance("upArrowMC");
            LWF.Movie anotherNameMC = specialSkillExpLwf.lwfSearchMovieInstance("anotherNameMC");
            LWF.Movie anotherName = anotherNameMC.SearchMovieInstance("anotherName");
            // Stops the slide-in and places the panel at x = 0, its end position in
            // resultSpecialSkillAnimation.
            iTween.Stop(_resultSpecialSkillExpObject);
            _resultSpecialSkillExpObject.transform.position = new Vector3(0, _baseResultSpecialSkillPosition.y, _baseResultSpecialSkillPosition.z);

            // The arrow and title animation play only when the level changed.
            if (_gvgBattleResultData.GvgPopularityData.afterLevel != _gvgBattleResultData.GvgPopularityData.beforLevel)
            {
                specialSkillExpUpMovie.SetVisible(true);
                specialSkillExpUpMovie.GotoAndPlay("animStart");
                anotherNameMC.GotoAndPlay("animStart");
            }else
            {
                specialSkillExpUpMovie.SetVisible(false);
            }
            _eResultDispType = GvgBattle.eResultDispType.ResultLeaderExpAnimEnd;
        }else if(_eResultDispType == GvgBattle.eResultDispType.ResultGvgExpAnimEnd)
        {
            // ギルド内GVG人気値
            StartCoroutine("resultSpecialSkillAnimation");
            _eResultDispType = GvgBattle.eResultDispType.ResultLeaderExpAnimStart;
        }else if(_eResultDispType == GvgBattle.eResultDispType.ResultStart)
        {
            // GVGバトル結果
            StopCoroutine("resultAnimation");

            // ギルド内GVG経験値
            Int32 guildGetExp = _gvgBattleResultData.GuildExpData.afterExp - _gvgBattleResultData.GuildExpData.beforExp;
            // Stops resultAnimation, then sets both exp panels to their after-level, full gain
            // text and final bar, at x = 50, where that coroutine was sliding them.
            LWFParts guildExpLwf = _resultGuildExpObject.GetComponent<LWFParts>();
            guildExpLwf.SetText("text_lv", _gvgBattleResultData.GuildExpData.afterLevel);
            guildExpLwf.SetText("text_exp", "+" + guildGetExp.ToString());
            Int32 afterExpProg = _gvgBattleResultData.GuildExpData.afterExpProgress;
            // Same full-bar rule as for popularity: 0 progress after a level change shows as 100.
            if (afterExpProg == 0 && _gvgBattleResultData.GuildExpData.afterLevel != _gvgBattleResultData.GuildExpData.beforLevel)
            {
                afterExpProg = 100;
            }
            guildExpLwf.SetBar("lvGaugeMC", afterExpProg, 100);

            LWF.Movie guildLevelUpMovie = guildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
            guildLevelUpMovie.SetVisible(false);
            LWF.Movie guildExpMovie = guildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
            guildExpMovie.SetVisible(true);
            guildExpMovie.GotoAndPlay("in");
            LWF.Movie guildExpUpMovie = guildExpLwf.lwfSearchMovieInstance("upArrowMC");
            if (_gvgBattleResultData.GuildExpData.afterLevel != _gvgBattleResultData.GuildExpData.beforLevel)
            {
                guildExpUpMovie.SetVisible(true);
            }else{
                guildExpUpMovie.SetVisible(false);
            }
            // "animStart" plays either way; visibility alone decides whether the arrow is seen.
            guildExpUpMovie.GotoAndPlay("animStart");
            iTween.Stop(_resultGuildExpObject);
            _resultGuildExpObject.transform.position = new Vector3(50, _baseResultGuildPosition.y, _baseResultGuildPosition.z);

            // ギルド内GVG経験値
            Int32 gvgGetExp = _gvgBattleResultData.GvgExpData.afterExp - _gvgBattleResultData.GvgExpData.beforExp;
            LWFParts gvgExpLwf = _resultGvgExpObject.GetComponent<LWFParts>();
            gvgExpLwf.SetText("text_lv", _gvgBattleResultData.GvgExpData.afterLevel);
            gvgExpLwf.SetText("text_exp", "+" + gvgGetExp.ToString());
            afterExpProg = _gvgBattleResultData.GvgExpData.afterExpProgress;
            if (afterExpProg == 0 && _gvgBattleResultData.GvgExpData.afterLevel != _gvgBattleResultData.GvgExpData.beforLevel)
            {
                afterExpProg = 100;
            }
            gvgExpLwf.SetBar("lvGaugeMC", afterExpProg, 100);

            LWF.Movie gvgLevelUpMovie = gvgExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
            gvgLevelUpMovie.SetVisible(false);
            LWF.Movie gvgExpMovie = gvgExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
            gvgExpMovie.SetVisible(true);
            gvgExpMovie.GotoAndPlay("in");
            LWF.Movie gvgExpUpMovie = gvgExpLwf.lwfSearchMovieInstance("upArrowMC");
            if (_gvgBattleResultData.GvgExpData.afterLevel != _gvgBattleResultData.GvgExpData.beforLevel)
            {
                gvgExpUpMovie.SetVisible(true);
            }else{
                gvgExpUpMovie.SetVisible(false);
            }
            gvgExpUpMovie.GotoAndPlay("animStart");
            iTween.Stop(_resultGvgExpObject);
            _resultGvgExpObject.transform.position = new Vector3(50, _baseResultGvgPosition.y, _baseResultGvgPosition.z);
            // Marks the exp stage as finished, so the next tap starts the popularity stage.
            _eResultDispType = GvgBattle.eResultDispType.ResultGvgExpAnimEnd;
        }
    }

    /* 対象オブジェクトを対象の位置以動かすメソッド。 force オプションで位置ずれの場合も強制で移動させます。 */
    void moveTo(GameObject go, Vector3 pos, bool force = true, double sec = 0.4, string oncomplete = null)
    {
        // Active objects are tweened with easeInOutQuad for sec seconds, and oncomplete, if given,
        // is sent to this scene's gameObject. Inactive objects are placed instantly only when
        // force is true, and otherwise left where they are.
        if (go.activeSelf)
        {
            if (oncomplete == null)
            {
                iTween.MoveTo(go, iTween.Hash("easetype", iTween.EaseType.easeInOutQuad, "x", pos.x, "y", pos.y, "z", pos.z, "time", sec));
            }
            else
            {
                iTween.MoveTo(go, iTween.Hash("easetype", iTween.EaseType.easeInOutQuad, "x", pos.x, "y", pos.y, "z", pos.z, "time", sec, "oncomplete", oncomplete, "oncompletetarget", this.gameObject));
            }
        }
        else if (force)
        {
            go.transform.position = pos;
        }
    }

    // 得点テキストセットプレイヤー
    void SetPlayerScore(long score,string LwfPartsName) 
    {
        // The score is clamped to 0..9999999999, which fits the ten digit slots. Slot _0 holds the
        // most significant digit and _9 the units. A slot shows its digit only when the score is
        // large enough to reach it; otherwise it gets the transparent image. For example, 4070
        // fills _6.._9 with 4, 0, 7, 0 and blanks _0.._5, and 0 shows a single "0" in _9.
        if (score > 9999999999L)
        {
            score = 9999999999L;
        }else if (score < 0L)
        {
            score = 0;
        }
        // Each digit is (score / 10^k) % 10. For example, for 4070 with k = 2: 4070 / 100 = 40,
        // and 40 % 10 = 0.
        Int32 num9 = (Int32)(score / 1000000000L % 10L);
        Int32 num8 = (Int32)(score / 100000000L % 10L);
        Int32 num7 = (Int32)(score / 10000000L % 10L);
        Int32 num6 = (Int32)(score / 1000000L % 10L);
        Int32 num5 = (Int32)(score / 100000L % 10L);
        Int32 num4 = (Int32)(score / 10000L % 10L);
        Int32 num3 = (Int32)(score / 1000L % 10L);
        Int32 num2 = (Int32)(score / 100L % 10L);
        Int32 num1 = (Int32)(score / 10L % 10L);
        Int32 num0 = (Int32)(score / 1L % 10L);
        SetTexture("_0_blue", score >= 1000000000L ? GetBlueNumberImagePath(num9) : _transImagePath, LwfPartsName);
        SetTexture("_1_blue", score >= 100000000L ? GetBlueNumberImagePath(num8) : _transImagePath, LwfPartsName);
        SetTexture("_2_blue", score >= 10000000L ? GetBlueNumberImagePath(num7) : _transImagePath, LwfPartsName);
        SetTexture("_3_blue", score >= 1000000L ? GetBlueNumberImagePath(num6) : _transImagePath, LwfPartsName);
        SetTexture("_4_blue", score >= 100000L ? GetBlueNumberImagePath(num5) : _transImagePath, LwfPartsName);
        SetTexture("_5_blue", score >= 10000L ? GetBlueNumberImagePath(num4) : _transImagePath, LwfPartsName);
        SetTexture("_6_blue", score >= 1000L ? GetBlueNumberImagePath(num3) : _transImagePath, LwfPartsName);
        SetTexture("_7_blue", score >= 100L ? GetBlueNumberImagePath(num2) : _transImagePath, LwfPartsName);
        SetTexture("_8_blue", score >= 10L ? GetBlueNumberImagePath(num1) : _transImagePath, LwfPartsName);
        // The units slot has no threshold, so at least one digit is always drawn.
        SetTexture("_9_blue", GetBlueNumberImagePath(num0), LwfPartsName);
    }

    // 得点テキストセットギルド
    void SetEnemyScore(long score,string LwfPartsName) 
    {
        // Same clamp, digit split and leading-blank rule as SetPlayerScore, but using the
        // "_n_pink" slots and pink digit images for the enemy total.
        if (score > 9999999999L)
        {
            score = 9999999999L;
        }else if (score < 0L)
        {
            score = 0;
        }
        Int32 num9 = (Int32)(score / 1000000000L % 10L);
        Int32 num8 = (Int32)(score / 100000000L % 10L);
        Int32 num7 = (Int32)(score / 10000000L % 10L);
        Int32 num6 = (Int32)(score / 1000000L % 10L);
        Int32 num5 = (Int32)(score / 100000L % 10L);
        Int32 num4 = (Int32)(score / 10000L % 10L);
        Int32 num3 = (Int32)(score / 1000L % 10L);
        Int32 num2 = (Int32)(score / 100L % 10L);
        Int32 num1 = (Int32)(score / 10L % 10L);
        Int32 num0 = (Int32)(score / 1L % 10L);
        SetTexture("_0_pink", score >= 1000000000L ? GetPinkNumberImagePath(num9) : _transImagePath, LwfPartsName);
        SetTexture("_1_pink", score >= 100000000L ? GetPinkNumberImagePath(num8) : _transImagePath, LwfPartsName);
        SetTexture("_2_pink", score >= 10000000L ? GetPinkNumberImagePath(num7) : _transImagePath, LwfPartsName);
        SetTexture("_3_pink", score >= 1000000L ? GetPinkNumberImagePath(num6) : _transImagePath, LwfPartsName);
        SetTexture("_4_pink", score >= 100000L ? GetPinkNumberImagePath(num5) : _transImagePath, LwfPartsName);
        SetTexture("_5_pink", score >= 10000L ? GetPinkNumberImagePath(num4) : _transImagePath, LwfPartsName);
        SetTexture("_6_pink", score >= 1000L ? GetPinkNumberImagePath(num3) : _transImagePath, LwfPartsName);
        SetTexture("_7_pink", score >= 100L ? GetPinkNumberImagePath(num2) : _transImagePath, LwfPartsName);
        SetTexture("_8_pink", score >= 10L ? GetPinkNumberImagePath(num1) : _transImagePath, LwfPartsName);
        SetTexture("_9_pink", GetPinkNumberImagePath(num0), LwfPartsName);
    }

    private string GetPinkNumberImagePath(int val) 
    {
        // For example, 3 gives "LWF/gvgBattle/images/_3_pink".
        return _baseImageDirectory + string.Format(_pinkImageFileName, val);
    }
    
    private string GetBlueNumberImagePath(int val) 
    {
        // For example, 8 gives "LWF/gvgBattle/images/_8_blue".
        return _baseImageDirectory + string.Format(_blueImageFileName, val);
    }

    private string GetYellowNumberImagePath(int val) 
    {
        return _baseImageDirectory + string.Format(_yellowImageFileName, val);
    }

}
