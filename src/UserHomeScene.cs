/*
 * Builds and drives the home screen. GetData queues one bulk request, and UserHomeSceneInit reads
 * its answers from sceneData["results"] by position. Those positions follow the order in which
 * GetData adds requests. The answers select the login bonus, tutorial and ranking movies, the
 * badges, banners, feed and push settings. startTo loads the Live2D character only when its id has
 * changed. Update starts random motion once isFirstMotion is set and the model is initialized.
 * Motion callbacks turn motion file numbers, through motionDict, into character lines shown in the
 * balloon.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UserHomeScene : SceneBase, UIReceiver
{
	/// <summary>
	/// Holds the last line shown in the balloon; OnEnable reapplies it so the text returns after
	/// the object is re-enabled.
	/// </summary>
	string serif = string.Empty;

	public string[] random_start;
	
	// キャラクター台詞表示部
	public LWFParts				charaMessage;
	
	// メインメニュー
	public UserHomeMenuStory		story;
	public LWFParts				mainMenu;
	public UserHomeMainTab		mainTab;
	public LWFParts				questSelect;	// クエスト選択：実際には掲示板型になっているもの
	
	// キャラクター場面台詞表示部
	public UserHomeCharaMessage	message;

	// バナー
	public UserHomeBannerParts	bannerArea;
	
	// サイドメニュー
	public UserHomeSideMenu		sideMenu;
	
	// フィード
	public UserHomeFeed feed;
		
	// Live2D記述
	public Live2DRandomMotion	randomMotion;
	/// <summary>
	/// Filled by setHourMotionTag and handed to randomMotion as a tag.
	/// </summary>
	string						hourMotionTag;
	/// <summary>
	/// One-shot flag that Update consumes. It is set once the intro movies or the news popup are
	/// finished, so random motion does not start underneath them.
	/// </summary>
	bool						isFirstMotion=false;
	
	// 台詞で使用するため
	MCharactor					charactor;
	
	// ライブモデルデータ
	public Live2DModel			model;
	
	private JSON.JsonParse m_raidData;
	private int m_bannerIndex = 0;
	private bool isLoadEnd;

	/// <summary>
	/// Maps the number parsed from a motion file name by CalcMotionID to a key in
	/// charactor.Comments, e.g. 12 gives "morning". Numbers absent from the table, such as 4 or 16,
	/// produce no line.
	/// </summary>
	static private Dictionary<int,string> motionDict = new Dictionary<int,string>()
	{
		{1,"about_me"},
		{2,"appeal"},
		{3,"aspiration"},
		{7,"free_1"},
		{8,"free_2"},
		{9,"free_3"},
		{10,"free_4"},
		{11,"free_5"},
		{12,"morning"},
		{13,"afternoon"},
		{14,"evening"},
		{15,"night"},
		{18,"intimacy_max_ui"},
		{20,"tap_1"},
		{21,"tap_2"},
		{22,"tap_3"},
		{23,"tap_4"},
		{24,"tap_5"},
		{25,"tap_6"},
		{26,"tap_7"},
		{27,"tap_8"},
		{28,"tap_9"},
		{29,"tap_10"}
	};

	/// <summary>
	/// Returns an empty string for unknown numbers instead of throwing.
	/// </summary>
	static public string GetDictionary(int no)
	{
		if(motionDict.ContainsKey(no))
		{
			return motionDict[no];
		}

		return string.Empty;
	}

	/// <summary>
	/// Index 0 is empty because SetLessonGroup adds 1 to the weekday. The strings are used as frame
	/// labels of the calendar movie exactly as written.
	/// </summary>
	string[] weekDayLabel = { string.Empty, "monday", "tuesday", "wednesday", "thursday", "fryday", "saturday", "sunday" };

	/// <summary>
	/// Static, so the selection outlives the scene instance. Curr is the loaded character, Next is
	/// the requested one, and -1 means none.
	/// </summary>
	static int m_Live2DCharaIDCurr = -1;
	static int m_Live2DCharaIDNext = -1;
	/// <summary>
	/// Only records the request; the model switches the next time loadLive2DModel runs from
	/// startTo.
	/// </summary>
	public static void SetLive2DCharaID( int charaID )
	{
		m_Live2DCharaIDNext = charaID;
	}

	public void UIReceiverReset () {}

	public GameObject getDelegateUIReceiver () { return null;	}

	/// <summary>
	/// Clearing both ids guarantees that the first startTo after Init reloads the model.
	/// </summary>
	public override void Init()
	{
		base.Init ();
		m_Live2DCharaIDNext = -1;
		m_Live2DCharaIDCurr = -1;
		MasterData.instance.StartQuestDataLoad();
	}

	bool isFirstDispPopup = true;

	void loadLive2DModel()
	{
		// With no requested id, falls back to the character id stored in the user data.
		if( m_Live2DCharaIDNext < 0 )
		{
			m_Live2DCharaIDNext = MUser.Get().Data["live2d_cahractor_id"].ToInt();
		}
		// 再ロードの必要がなければ終了（キャラIDが変わっていたら再ロードする）
		if( m_Live2DCharaIDCurr == m_Live2DCharaIDNext ) return;
		// Example: Curr 5 and Next 5 returns early; Next 7 loads character 7 and records it as
		// current.
		m_Live2DCharaIDCurr = m_Live2DCharaIDNext;

		// モデルをロード
		charactor			= MCharactor.Get( m_Live2DCharaIDCurr );
		model.load( m_Live2DCharaIDCurr, 1 );
		// A plane size of 0 or less leaves the model's plane untouched.
		if( charactor.Data["live2d_plane_size"].ToInt() > 0 )
		{
			int size = charactor.Data["live2d_plane_size"].ToInt();
			model.setPlane(size, size);
		}
		// Runs only after a reload, so the hour tag reflects the time the character was loaded,
		// not the current time.
		setLive2DMotionTag(MUser.Get().Data["live2d_charactor_love_max"].ToBoolean());
		message.setBalloonName(charactor.Name);
	}

	/// <summary>
	/// UserHomeSceneInit indexes results by position, so reordering or inserting requests here
	/// shifts every index it reads. The last three requests are added only while user core data is
	/// uninitialized, which is why index 13 is guarded by Count &gt;= 14.
	/// </summary>
	public static HTTP.RequestMessage GetData( object[] args )
	{
		SceneManager.instance.LoadTutorialAlreadyWatched();

		HTTP.BulkRequest bulk = HTTP.RequestManager.API.bulk();
		
		// ボードへのクエスト供給
		bulk.AddGet("/api/subject/list");
		// ユーザー通知の受信
		bulk.AddGet("/api/notification/exist/");
		// ログインボーナスの受信
		bulk.AddPost("/api/loginbonus/stamp/");
		// 戦友ランキング状態通知
		bulk.AddGet("/api/ranking/status");
		// お知らせの受信
		bulk.AddGet("/api/information/latestat/");
		// ミッション発生チェック
		bulk.AddGet("/api/raid/encountlist");
		// メインストーリー、特別ストーリー、導入ストーリー、サブストーリーの更新チェック
		bulk.AddGet("/api/story/new/info/");
		// ふれあい回数残数取得
		bulk.AddGet("/api/battle/restbonuscount/");
		// フレンド追加申請チェック
		bulk.AddGet("/api/friend/existrequest/");
		// ギルド加入申請チェック
		bulk.AddGet("/api/guild/index/existrequest/");
		// バナー情報取得
		bulk.AddGet("/api/banner/list/");
		// GvGお知らせ
		bulk.AddGet("/api/guildbattle/info/");
		// フィード情報取得
		bulk.AddGet("/api/feed/list/");

		// User情報取得
		if (!MUserCore.isInit)
		{
			bulk.AddGet("/api/device/setting/index/"); // プッシュ通知開閉
			bulk.AddGet("/api/user/status"); // UserHome詳細情報
			bulk.AddGet("/api/wallet/query"); // ウォレット情報
		}

		return bulk;
	}

	public void UserHomeSceneInit()
	{
		SoundManager.instance.stopVoice();
		mainTab.InitPage();
		// Without response data everything after the tab reset is skipped, including isLoadEnd.
		if(sceneData == null) return;
		
		var config = GlobalObject.Config.userData;
		// Queued movies play in order: login bonus, then tutorial, then ranking result. The chain
		// is played only if at least one was added.
		var movieChainer = MovieManager.NewChain();
		var movieFlg = false;
		var is_ranking = false;
		// ログインボーナス操作
		var is_login_bonus = sceneData["results"][2]["is_reward"].ToBoolean();
		if (is_login_bonus)
		{
			var movie = new LoginBonusMovie(sceneData["results"][2]);
			movieChainer.Add(movie);
			movieFlg = true;
		}
        if (SceneManager.instance.IsTutorial("UserHomeScene"))
        {
            var movie = new TutorialMovie(TutorialMovie.TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_MYCLASS);
            movieChainer.Add(movie);
            movieFlg = true;
            // Marks the tutorial as watched so it is queued only once.
            SceneManager.instance.LookTutorial("UserHomeScene");
        }
		
		// 戦友ランキング報酬
		if (sceneData["results"][3]["is_succeeded"].ToBoolean() == true)
		{
			// ランキング結果情報
			var rankingResultMovie = new RankingResultMovie(sceneData["results"][3]);
			var localRankingDate = "";
			if (config.ContainsKey("ranking_begin_day"))
				localRankingDate = config["ranking_begin_day"];
			// Shows the ranking result once per ranking period by comparing the server's period
			// start with the value saved in config.
			var serverRankingDate = rankingResultMovie.begin_day.formatTo();

			if (localRankingDate != serverRankingDate)
			{
				// The movie is queued only if the user holds a PvP or guild rank above 0. The new
				// date is saved either way, so an unranked user is not checked again in the same
				// period.
				if (sceneData["results"][3]["result"]["my_ranking"]["pvp_ranking"]["ranking"].ToInt() > 0 ||
					sceneData["results"][3]["result"]["my_ranking"]["guild_ranking"]["ranking"].ToInt() > 0)
				{
					movieChainer.Add(rankingResultMovie);
					is_ranking = true;
				}
				config["ranking_begin_day"] = serverRankingDate;
				GlobalObject.Config.Save();
			}
		}

		// フィードを取得
		this.feed.SetFeed(sceneData["results"][12]);

		// Movieチェインが残っていたら開始する
		if (movieFlg || is_ranking)
		{
			// When the ranking movie played, the callback neither opens news nor sets
			// isFirstMotion.
			movieChainer.Play(null, true, () => {
					if (!is_ranking)
					{
							if (DispNewsPopup() == false)
							{
									isFirstMotion = true;
							}
					}
			});
		}
		else
		{
			// No movie was queued, so the unused chain object is destroyed.
			Destroy(movieChainer.gameObject);
			
			// 「あなたと御奉仕しているわ」モーション
			if (DispNewsPopup() == false)
			{
					isFirstMotion = true;
			}
		}
		
		UserHomeMainMenu menu = mainMenu.GetComponent<UserHomeMainMenu>();

		// The banner response at index 10 also carries the beginner guide URL. An empty value
		// switches the side menu to its three-button layout.
		if (!string.IsNullOrEmpty(sceneData["results"][10]["beginnerguide_url"].ToString()))
			sideMenu.showBeginnerGuide(sceneData["results"][10]["beginnerguide_url"].ToString());
		else
			sideMenu.hideBeginnerGuide();

		// お知らせ情報取得
		sideMenu.loadSubject(sceneData["results"][0]["has_reward"].ToBoolean());
		// A login bonus reward forces the gift badge on, even when the notification reply says
		// there is no gift.
		loadNotification(sceneData["results"][1], is_login_bonus);

		// レッスン週判定
		SetLessonGroup(sceneData["results"][2]);

		// ミッション発生チェック
		RaidCheckInit(sceneData["results"][5]);

		// ストーリー
		loadStoryNewNotification(sceneData["results"][6]);

		// バトルカウント
		loadBattleNotification(sceneData["results"][7]);
		
		// 申請
		loadFriendNotification(sceneData["results"][8]);
		loadGuildNotification(sceneData["results"][9]);

		// バナー情報取得
		bannerArea.CreateBanner(sceneData["results"][10]["myclass_banner_list"]);

		// GvG情報
		mainTab.setFesBanner(sceneData["results"][11]);

		// プッシュ通知
		if(sceneData["results"].Count >= 14) {
			// send_type values 2, 3 and 4 set the AP-max, BP-max and fes-start push flags; any
			// other type is ignored.
			foreach(var item in sceneData["results"][13]["setting_list"].ToList())
			{
				switch(item["send_type"].ToInt())
				{
					case 2:
						MobileLocalNotification.Instance.enable_push_apmax = item["is_enable"].ToBoolean();
						break;
					case 3:
						MobileLocalNotification.Instance.enable_push_bpmax = item["is_enable"].ToBoolean();
						break;
					case 4:
						MobileLocalNotification.Instance.enable_push_fesstart = item["is_enable"].ToBoolean();
						break;
				}
			}
		}
		// Set only when the whole initialization ran through.
		isLoadEnd = true;
	}

	// 「道着にいる場合」や「ログインボーナスのムービー」っを無視して、お知らせ表示
	private bool DispNewsPopup()
	{
			var config = GlobalObject.Config.userData;
			// Index 4 is the latest-information reply.
			var newest = sceneData ["results"] [4];
			string latest_info;
			// Opens news when no popup has opened this session, when no timestamp is saved, or
			// when the saved timestamp differs from the server's. Example: saved "A", server "B"
			// shows the popup and saves "B". Returning true leaves isFirstMotion to the popup's
			// close handler.
			if (GlobalObject.opendNewsInfo == false || !config.TryGetValue ("latest_information", out latest_info) || latest_info != newest ["latest_datetime"].ToString())
			{
					GlobalObject.opendNewsInfo = true;
					PopupManager.instance.showNewsPopup("/information/index/");
					PopupManager.instance.SetNewsPopupCloseHandler(setFirstAnimStart);
                config["latest_information"] = newest["latest_datetime"].ToString();
                GlobalObject.Config.Save();
								return true;
					}
					return false;
	}

	private void setFirstAnimStart()
	{
		isFirstMotion = true;
	}

	/// <summary>
	/// Resets the raid countdowns, builds the screen from the response and loads the model if the
	/// character changed. args[0], when present, names the tab to open.
	/// </summary>
	public override void startTo(object[] args)
	{			
		SceneManager.instance.resetRaidCountDownTime();
		SceneManager.instance.resetRaidComboCountdownTime();
		
		UserHomeSceneInit();

		loadLive2DModel();
		
		var scene = SceneManager.instance;
		scene.setBackground("Images/Background/back_schoolroom", backgroundType);
		scene.enableBackground();
		
		var menu = scene.getGlobalMenuParts();
		if(menu != null) menu.SetSceneBackReturn(false, false);
		
		UserHomeMainMenu um_menu = mainMenu.GetComponent<UserHomeMainMenu>();
		
		if(args != null && args.Length > 0)
		{
			var argsStr = args[0].ToString();
			mainTab.toggleTab(argsStr);
		}
	}

	/// <summary>
	/// Unlike startTo, this neither reloads the Live2D model nor switches tabs.
	/// </summary>
	public override void backTo(object[] args)
	{
		UserHomeSceneInit();

		var scene = SceneManager.instance;
		scene.setBackground("Images/Background/back_schoolroom", backgroundType);
		scene.enableBackground();
		
		var menu = scene.getGlobalMenuParts();
		if(menu != null) menu.SetSceneBackReturn(false, false);
	}

	void Update()
	{
		// The flag may be raised while the model is still loading; motion waits until
		// isInitialized reports true.
		if(isFirstMotion && model.isInitialized())
		{
			isFirstMotion = false;
			randomMotion.startRandomMotion();
		}
	}
		
	void OnEnable()
	{
		// Textures are reloaded on every enable, while OnDisable unloads them only when
		// is_enable_destroy is true.
		model.reloadTextures();

		// serif starts empty, so the balloon is set to an empty line until a motion callback fills
		// it.
		if( this.message != null && serif != null )
		{
			if(charactor != null) {
				message.setBalloonName(charactor.Name);
			}
			this.message.setBalloonSerif( serif );
		}
		
		var scene = SceneManager.instance;
		
		var menu = scene.getGlobalMenuParts();
		if(menu != null) menu.SetSceneBackReturn(false, false);
	}
	
	void OnDisable()
	{
		if (is_enable_destroy == true)
		{
			model.unloadTextures();
			// CreateBanner でロードしたテクスチャを破棄する
			this.bannerArea.UnloadTexture();
			// フィードスクロール阻止
			this.feed.StopScroll();
		}
	}
	
	private void RaidCheckInit(JSON.JsonParse data)
	{
		UserHomeMainMenu menu = mainMenu.GetComponent<UserHomeMainMenu>();

		m_raidData = data;

		// ミッション発生中ボタン
		if (m_raidData["my_encount"].Contains("id"))
		{
			menu.showMissionOccurringBT();
		}
		else
		{
			menu.hideMissionOccurringBT();
		}

		// The help button is shown only when the encounter list has at least one entry.
		if (m_raidData["encount_list"].Count <= 0)
		{
			menu.hideMissionHelpBT();
		}
		else
		{
			menu.showMissionHelpBT();
		}

		menu.setRaidJson(data);
	}

	private void setHourMotionTag()
	{
		DateTime cdt = DateTime.Now;
		
		// Ranges are start and count: 6 to 9 is morning, 10 to 15 afternoon, 16 to 19 evening, and
		// both 20 to 23 and 0 to 5 are night.
		var morningHs = Enumerable.Range(6, 4);
		var afternoonHs = Enumerable.Range(10, 6);
		var eveningHs = Enumerable.Range(16, 4);
		var nightEvenHs = Enumerable.Range(20, 4);
		var nightOddHs = Enumerable.Range(0, 6);
		
		if(morningHs.Contains(cdt.Hour))
		{
			hourMotionTag = "morning";
		}
		else if(afternoonHs.Contains(cdt.Hour))
		{
			hourMotionTag = "afternoon";
		}
		else if(eveningHs.Contains(cdt.Hour))
		{
			hourMotionTag = "evening";
		}
		else if(nightEvenHs.Contains(cdt.Hour))
		{
			hourMotionTag = "night";
		}
		else if(nightOddHs.Contains(cdt.Hour))
		{
			hourMotionTag = "night";
		}
		else
		{
			hourMotionTag = string.Empty;
		}
	}
	
	private void setLive2DMotionTag(bool loveMaxFlag)
	{
		setHourMotionTag();
		
		randomMotion.addMotionTag(hourMotionTag);
		if(loveMaxFlag)
		{
			randomMotion.addMotionTag("love_max");
		}
	}
	
	/// <summary>
	/// Splits on '_' and '.', drops empty pieces and parses the third. Example: "a_b_12.mtn" gives
	/// a, b, 12, mtn and returns 12. A name with fewer than three pieces, or a non-numeric third
	/// piece, throws.
	/// </summary>
	public static int CalcMotionID(string name)
	{
		char[] separator = {'_','.'};
		string[] split = name.Split(separator , System.StringSplitOptions.RemoveEmptyEntries);
		return int.Parse(split[2].ToString());
	}

	private void live2DMotionCallback(Live2DMotionKind data)
	{
		// Unknown ids leave the balloon unchanged. A known id needs charactor to be loaded first.
		int motionID = CalcMotionID(data.file);
		if(motionDict.ContainsKey(motionID))
		{
			this.serif = charactor.Comments[ motionDict[motionID] ].ToString();
			this.message.setBalloonSerif( this.serif );
		}
	}
	
	private void loadNotification(JSON.JsonParse responseData, bool isGift = false)
	{
		UserHomeMainMenu menu = mainMenu.GetComponent<UserHomeMainMenu>();

		// Both badges are cleared first, so a badge from a previous visit does not stay when the
		// reply no longer asks for it.
		sideMenu.hideNewsBadge();
		sideMenu.hideGiftBadge();

		if( responseData["message_exist"].ToBoolean() )
		{
			sideMenu.showNewsBadge();
		}
		if( isGift || responseData["gift_message_exist"].ToBoolean() )
		{
			sideMenu.showGiftBadge();
		}
	}

	/// <summary>
	/// ふれあい命令のお知らせ情報取得
	/// </summary>
	/// <param name="responseData"></param>
	private void loadBattleNotification(JSON.JsonParse responseData)
	{
		// The badge carries the remaining count; zero or less hides it.
		Int32 rest_count = responseData["intimacy_bonus_rest_count"].ToInt();
		UserHomeMainMenu menu = mainMenu.GetComponent<UserHomeMainMenu>();

		if (rest_count <= 0)
			menu.hideBattleBadge();
		else
			menu.showBattleBadge(rest_count);
	}
	
	/// <summary>
	/// ストーリーの発生通知
	/// </summary>
	/// <param name="responseData"></param>
	private void loadStoryNewNotification(JSON.JsonParse responseData)
	{
		Int32 cnt = responseData["count"].ToInt();
		JSON.JsonParse newFlag = responseData["new_flag"];
		UserHomeMainMenu menu = mainMenu.GetComponent<UserHomeMainMenu>();

		if (cnt <= 0)
			this.mainTab.hideStoryBadge();
		else
			this.mainTab.showStoryBadge();
		
		// メインストーリー
		if(newFlag["main_story_flag"].ToBoolean())
		{
			this.story.showNoticeNewMainMC();
		}
		else
		{
			this.story.hideNoticeNewMainMC();
		}
		
		// 特別ストーリー
		if (newFlag["special_story_flag"].ToBoolean())
		{
			this.story.showNoticeNewSpecialMC();
		}
		else
		{
			this.story.hideNoticeNewSpecialMC();
		}
		
		// 導入ストーリー
		if (newFlag["introduction_story_flag"].ToBoolean())
		{
			this.story.showNoticeNewIntroMC();
		}
		else
		{
			this.story.hideNoticeNewIntroMC();
		}
		
		// サブストーリー
		this.story.deactivateSubStoryButton();
		this.story.hideNoticeNewSubMC();
	}

	/// <summary>
	/// フレンド申請
	/// </summary>
	/// <param name="responseData"></param>
	private void loadFriendNotification(JSON.JsonParse responseData)
	{
		if(responseData["is_exist_request"].ToBoolean())
		{
			this.mainTab.showFriendBadge();
		}
		else
		{
			this.mainTab.hideFriendBadge();
		}
	}

	/// <summary>
	/// ギルド申請
	/// </summary>
	/// <param name="responseData"></param>
	private void loadGuildNotification(JSON.JsonParse responseData)
	{
		if(responseData["is_exist_request"].ToBoolean())
		{
			this.mainTab.showGuildBadge();
		}
		else
		{
			this.mainTab.hideGuildBadge();
		}
	}
	
	/// <summary>
	/// レッスン選択
	/// </summary>
	/// <param name="responseData">レッスン取得用JSON</param>
	private void SetLessonGroup(JSON.JsonParse responseData)
	{
		// レッスン取得
		int dayNumber = responseData["weekday"].ToInt() + 1;
		
		// カレンダーMC
		LWF.Movie calendarMC = questSelect.lwfSearchMovieInstance("calenderMC");
		// dayNumber is the weekday plus 1. Example: weekday 4 gives 5, selecting weekDayLabel[5]
		// on the calendar and frame 5 on the school icon. A weekday outside 0 to 6 makes the label
		// index throw.
		if (calendarMC != null)
		{
			calendarMC.GotoAndStop(weekDayLabel[dayNumber]);
		}
		
		// 学校MC
		LWF.Movie schoolMC = questSelect.lwfSearchMovieInstance("schoolIconMC");
		if (schoolMC != null)
		{
			schoolMC.GotoAndStop(dayNumber);
		}
	}

	// メインタブ「ストーリー」ボタン
	private void e_storyBT( UIEvent e )
	{
		LWFManager.instance.SetPushedButton();
		
		mainTab.showStory();
	
	}
	
	// メインタブ「クエストボード」ボタン
	private void e_menuQuestBT( UIEvent e )
	{
		LWFManager.instance.SetPushedButton();
		
		mainTab.showSelectQuest();
		
	}


	/// <summary>
	/// クエストバナーボタン処理
	/// モード選択
	/// </summary>
	/// <param name="ev">UIイベント</param>
	private void e_subBannerBT(UIEvent ev)
	{
		var data = bannerArea.getCurrentBannerData();

		// With no current banner the tap is ignored and no push sound plays.
		if (data == null)
		{
			return;
		}
		
		// A non-empty view_name opens the banner's uri in the news popup. Otherwise the banner
		// changes to scene_name with its parameters.
		LWFManager.instance.SetPushedButton();
		
		// 究極のアイドルバナーなら
		if (string.IsNullOrEmpty(data["view_name"].ToString()) == false)
		{
			//モーダルWebViewを開く
			PopupManager.instance.showNewsPopup(data["uri"].ToString());
		}
		else
		{
			//シーン遷移をする
			string sceneName = data["scene_name"].ToString();
		
			// parameter1 to parameter3 are added in order and empty ones are skipped, so later
			// values move forward. Example: "" and "x" give just ["x"].
			var passData = new List<object>{};
			for (int i = 0 ; i < 3 ; ++i)
			{
				int index = i + 1;
				if (data["parameter" + index].ToString().Length > 0)
				{
					passData.Add(data["parameter" + index].ToString());	
				}
			}
			
			SceneManager.instance.changeScene(sceneName, passData.ToArray());
		}
	}
	
	/// <summary>
	/// お知らせバナー左ボタン押下
	/// </summary>
	/// <param name="ev">UIイベント</param>
	private void e_arrowLeftBT(UIEvent ev)
	{
		bannerArea.MoveRight();
	}
	
	/// <summary>
	/// お知らせバナー右ボタン押下
	/// </summary>
	/// <param name="ev">UIイベント</param>
	private void e_arrowRightBT(UIEvent ev)
	{
		bannerArea.MoveLeft();
	}
	
	/// <summary>
	/// お知らせバナー左ボタン押下	※広告多重タップ対策用
	/// </summary>
	/// <param name="ev">UIイベント</param>
	private void e_down_arrowLeftBT(UIEvent ev)
	{
		// Press-down only registers the push; the banner moves in e_arrowLeftBT.
		LWFManager.instance.SetPushedButton();
	}
	
	/// <summary>
	/// お知らせバナー右ボタン押下	※広告多重タップ対策用
	/// </summary>
	/// <param name="ev">UIイベント</param>
	private void e_down_arrowRightBT(UIEvent ev)
	{
		LWFManager.instance.SetPushedButton();
	}

	
	private void OnApplicationPause(bool pauseStatus)
	{
		// On resume only the GvG info is fetched again and the fes banner updated; all other
		// badges keep their state.
		if (pauseStatus == false)
		{
			HTTP.RequestMessage req = HTTP.RequestManager.API.get("/api/guildbattle/info/");
			req.Send((res)=>{
				mainTab.setFesBanner(res.data);
			});
		}
	}
}
