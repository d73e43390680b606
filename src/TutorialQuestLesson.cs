/*
 * Runs a scripted tutorial version of a quest lesson. startTo loads canned quest data from a text
 * asset chosen by the character in deck slot 1, then plays the title and the guide character's
 * walk-in. When the base class calls SetQuestAnime, the timeline coroutine PlayQuest_Tutorial
 * starts: it spawns deck characters on a fixed tempo and stops at scripted moments where the guide
 * and the speech balloon ask the player to tap. Each step is advanced by LWF chain end callbacks,
 * by touchArea events that are swapped per step, or by flags (is_wait, is_pause,
 * is_kizuna_boost_start_wait) that the coroutine polls. When the timeline ends, an odd quest_index
 * leads to a boss encounter and then the raid battle scene, and an even one leads to a rest-time
 * question and then the tutorial rest-time scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JSON;

public class TutorialQuestLesson : QuestLesson
{
    /// <summary>
    /// Speech balloon used for every tutorial prompt. Its text is set by key, and the balloon is
    /// popped in and out by scaling its tween translate object.
    /// </summary>
    public TutorialBalloonScript fukidasi;
    /// <summary>
    /// Guide character. It is shown, animated with chains and hidden again (HideRinko) at each
    /// prompt.
    /// </summary>
    public LWFParts chibi_rinko;
    /// <summary>
    /// Full-screen tap receiver whose event handler is replaced at each step. Every handler first
    /// calls removeListener and setEvent(null), so a second quick tap cannot run the same step
    /// twice.
    /// </summary>
    public TouchArea touchArea;
    /// <summary>
    /// Indexed with the same value as tutorialBossBattle, taken from tutorialBossBattle_index. Both
    /// arrays need at least seven entries to cover every value in that map.
    /// </summary>
    public TextAsset[] tutorialQuestJson;
	public TextAsset[] tutorialBossBattle;
	/// <summary>
	/// Maps the character pk in deck slot 1 to an index into tutorialQuestJson and
	/// tutorialBossBattle. For example, pk 137 selects index 3, and a pk missing from the map falls
	/// back to index 0.
	/// </summary>
	private Dictionary<int, int> tutorialBossBattle_index = new Dictionary<int, int>{
		{ 102, 0 },
		{ 121, 1 },
		{ 131, 2 },
		{ 137, 3 },
		{ 145, 4 },
		{ 150, 5 },
		{ 154, 6 },
	};
    /// <summary>
    /// Set to true by PlayQuest_Tutorial before it shows the first prompt (QUEST_2). The tap
    /// handler installed by ShowTextBox clears it, which lets the coroutine continue.
    /// </summary>
    private bool is_wait;
    /// <summary>
    /// Counts spawn slots (move entries above 0) in the current timeline run, including slots whose
    /// deck entry is empty. It is reset at the start of PlayQuest_Tutorial. A value of 0 marks the
    /// first spawn, and a value of 1 enables the first-touch tutorial in DispTargetPosCallback.
    /// </summary>
    private int chibi_yell_count = 0;
    static private int[] tutorial_ref_index_list = { 10, 0, 1, 12 };
    static private int[] tutorial_ref_index_ref_list = { 1, 2 };

    void OnDisable()
    {
        // is_enable_destroy is inherited. When it is set, disabling this object destroys it
        // instead of leaving it inactive.
        if (is_enable_destroy)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Init()
    {
        // The base setup runs first, so the assignments below replace whatever the base placed in
        // goList and textDict.
        base.Init();
        // Holds three UI roots looked up by scene path. GameObject.Find returns null for any path
        // that is not active in the scene.
        goList = new GameObject[3];
        goList[0] = GameObject.Find("tutorialQuestLesson/header");
        goList[1] = GameObject.Find("tutorialQuestLesson/footer");
        goList[2] = GameObject.Find("tutorialQuestLesson/sideMenuL");
        textDict = new GetText("ui_quest_lesson");
        // Quest data is initialised here so that startTo can later overwrite it with the tutorial
        // JSON.
        Quest.QuestManager.instance.QuestDataInit();
    }

    #region とつげき リンリンタッチ処理
    /// <summary>
    /// リンリンタッチ処理
    /// </summary>
    /// <param name="pos"></param>
    private void TouchYellCharactor_Tutorial(int pos)
    {
        // Called from DispTargetPosCallback when the first spawned character's target marker
        // appears. Earlier guide chains are cleared and touchArea is detached so background taps
        // do nothing. The guide is placed at (200, 0, -1000) and mirrored by an x scale of -1. Two
        // chains are queued: one with the effect and spin animations, and one that then plays
        // chibiMC's "tutorial" label.
        chibi_rinko.ClearChain();
        touchArea.setEvent(null);
        touchArea.removeListener();
        chibi_rinko.gameObject.SetActive(true);
        chibi_rinko.gameObject.transform.position = new Vector3(200.0f, 0.0f, -1000.0f);
        chibi_rinko.gameObject.transform.localScale = new Vector3(-1, 1, 1);
        LWF.Movie chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMC");
        chibiMarkMC.GotoAndStop("spinAndJumping");
        // Runs the LWF once so the jump to "spinAndJumping" takes effect before the chains are
        // queued.
        chibi_rinko.lwfObject.lwf.ForceExec(null, null);
        List<ChainData> chain_list = new List<ChainData>();
        chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("effectMC");
        ChainData chain_data = new ChainData(chibiMarkMC, "animStart");
        chain_list.Add(chain_data);
        chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
        chain_data = new ChainData(chibiMarkMC, "animStart");
        chain_list.Add(chain_data);
        chibi_rinko.AddChain(chain_list);
        chain_list = new List<ChainData>();
        chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMC");
        chain_data = new ChainData(chibiMarkMC, "tutorial");
        chain_list.Add(chain_data);
        chibi_rinko.AddChain(chain_list);
        // The coroutine is started by name with the marker position and waits for that marker's
        // animation before pausing.
        StartCoroutine("waitAndPuase", pos);
    }

    private IEnumerator waitAndPuase(int target_pos)
    {
        // Polls the target marker's circleMC every frame. The game is paused only once its current
        // frame reaches 18, so a marker that never reaches frame 18 never pauses the game.
        LWF.Movie mc = targetPositionLWFPars[target_pos].lwfSearchMovieInstance("circleMC");
        int touch_frame = mc.currentFrame;
        while (touch_frame < 18)
        {
            yield return null;
            touch_frame = mc.currentFrame;
        }
        Pause();
        // The first lesson (quest_index 0) shows QUEST_3 and continues through
        // TouchYellCharactor_Tutorial_Touch. Any later lesson shows QUEST_9 and continues through
        // TouchYellCharactor_Tutorial_Touch2. In both cases only controller 0 gets the tutorial
        // callback.
        if (quest_index == 0)
        {
            fukidasi.SetBalloonText("QUEST_3");
            myClass_chibicharaController[0].SetTouchCallback(TouchYellCharactor_Tutorial_Touch);
        }
        else
        {
            fukidasi.SetBalloonText("QUEST_9");
            myClass_chibicharaController[0].SetTouchCallback(TouchYellCharactor_Tutorial_Touch2);
        }
        // Balloon pop-in: any running tween is stopped and the scale is reset to 1, then ScaleFrom
        // grows the balloon from half size with a 0.5 s bounce. Without the reset, a balloon left
        // at scale 0 by an earlier ScaleTo would stay invisible.
        GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
        iTween.Stop(f_to);
        f_to.transform.localScale = Vector3.one;
        iTween.ScaleFrom(f_to, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));
        myClass_chibicharaController[0].SetActionTouch();
    }

    /// <summary>
    /// タップした時の処理
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="pos"></param>
    /// <param name="dist"></param>
    /// <param name="is_touch"></param>
    private void TouchYellCharactor_Tutorial_Touch(QuestChibiCharaController controller, int pos, float dist, bool is_touch)
    {
        // Resume runs before the normal TouchCallback so the tap is scored while the game is
        // unpaused. The callback is then put back to TouchCallback so later taps take the normal
        // path.
        Resume();
        TouchCallback(controller, pos, dist, is_touch);
        controller.SetTouchCallback(TouchCallback);
        LWF.Movie chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMC");
        chibiMarkMC.GotoAndPlay("idling");
        // The next prompt (QUEST_4) waits until the tapped character has left the screen.
        StartCoroutine("waitAndPuase_TouchYellCharactor_Tutorial", controller);
    }

    /// <summary>
    /// タップした時の処理
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="pos"></param>
    /// <param name="dist"></param>
    /// <param name="is_touch"></param>
    private void TouchYellCharactor_Tutorial_Touch2(QuestChibiCharaController controller, int pos, float dist, bool is_touch)
    {
        // Later-lesson variant of the first-touch handler. There is no further prompt: the tap is
        // scored, the balloon shrinks to 0, and the guide plays its exit chain, which ends in
        // HideRinko.
        Resume();
        TouchCallback(controller, pos, dist, is_touch);

        GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
        iTween.Stop(f_to);
        iTween.ScaleTo(f_to, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));

        LWF.Movie chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMC");
        chibiMarkMC.GotoAndStop("spinAndJumping");
        chibi_rinko.lwfObject.lwf.ForceExec(null, null);
        List<ChainData> chain_list = new List<ChainData>();
        chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("effectMC");
        ChainData chain_data = new ChainData(chibiMarkMC, "animStart");
        chain_list.Add(chain_data);
        chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
        chain_data = new ChainData(chibiMarkMC, "animStart");
        chain_data.m_EndCallback = HideRinko;
        chain_list.Add(chain_data);
        chibi_rinko.AddChain(chain_list);
        // Puts the default callback back on controller 0, the controller that received the
        // tutorial callback in waitAndPuase.
        myClass_chibicharaController[0].SetTouchCallback(TouchCallback);
    }

    /// <summary>
    /// タッチするまで待つ
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    private IEnumerator waitAndPuase_TouchYellCharactor_Tutorial(QuestChibiCharaController controller)
    {
        // Waits one frame at a time until the tapped character's GameObject is inactive. Only then
        // does it pause and hand the next step to touchArea.
        while (controller.gameObject.activeSelf)
        {
            yield return null;
        }
        Pause();
        fukidasi.SetBalloonText("QUEST_4");
        touchArea.setListener();
        touchArea.setEvent(waitAndPuase_TouchYellCharactor_Tutorial_Next);
    }

    /// <summary>
    /// タッチ処理
    /// </summary>
    /// <param name="_touch"></param>
    private void waitAndPuase_TouchYellCharactor_Tutorial_Next(TouchArea _touch)
    {
        // Two-tap sequence. The first tap shows QUEST_5 and installs the handler below. The second
        // tap detaches touchArea, shrinks the balloon, plays the guide's exit chain, and resumes
        // the game that was paused in the previous coroutine.
        fukidasi.SetBalloonText("QUEST_5");
        touchArea.setEvent((TouchArea obj) =>
        {
            touchArea.removeListener();
            touchArea.setEvent(null);
            GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
            iTween.Stop(f_to);
            iTween.ScaleTo(f_to, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));
            LWF.Movie chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMC");
            chibiMarkMC.GotoAndStop("spinAndJumping");
            chibi_rinko.lwfObject.lwf.ForceExec(null, null);
            List<ChainData> chain_list = new List<ChainData>();
            chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("effectMC");
            ChainData chain_data = new ChainData(chibiMarkMC, "animStart");
            chain_list.Add(chain_data);
            chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
            chain_data = new ChainData(chibiMarkMC, "animStart");
            chain_data.m_EndCallback = HideRinko;
            chain_list.Add(chain_data);
            chibi_rinko.AddChain(chain_list);
            Resume();
        });
    }
    #endregion

    /// <summary>
    /// 指定した表示位置の処理
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="disp"></param>
    /// <param name="speed"></param>
    /// <param name="callback"></param>
    protected override void DispTargetPosCallback(int pos, bool disp, int speed, System.Action callback)
    {
        // The base handles the marker display first. The tutorial hook runs only when a marker is
        // being shown, chibi_yell_count is exactly 1 (no second spawn slot has been counted yet),
        // and kizuna boost is not active.
        base.DispTargetPosCallback(pos, disp, speed, callback);
        if (disp && chibi_yell_count == 1 && !is_kizuna_boost)
        {
            TouchYellCharactor_Tutorial(pos);
        }
    }

    #region タップ処理
    //============================================================================================================
    /// <summary>
    /// タップ処理
    /// </summary>
    void Update()
    {
        // Reads every active touch each frame but reacts only to the Began phase. Every UIParts
        // that is active in the hierarchy and contains the point receives onSingleTap, so
        // overlapping parts all get the tap.
        foreach (Touch evt in Input.touches)
        {
            switch (evt.phase)
            {
                case TouchPhase.Began:
                    foreach (UIParts parts in myClass_UIParts)
                    {
                        if (parts.gameObject.activeInHierarchy && parts.contains(evt.position))
                        {
                            parts.onSingleTap(evt.position);
                        }
                    }
                    break;
            }
        }
    }
    #endregion

	#region チュートリアル開始
	/// <summary>
	/// スタート
	/// </summary>
	public override void startTo(object[] args)
	{
		// Stops a timeline left over from an earlier start, so a restart never runs two
		// PlayQuest_Tutorial coroutines at once.
		StopCoroutine("PlayQuest_Tutorial");
		//チュートリアルクエストJSON読み込み
		int tutorialBossBattleIndex = 0;
		// The character in deck slot 1 selects the tutorial data set through
		// tutorialBossBattle_index, the same lookup that e_areaBossNextBT uses for the battle
		// data.
		int bossID = Quest.QuestManager.instance.GetCurrentDeck()[1].Charactor.pk;
		if( tutorialBossBattle_index.ContainsKey(bossID) )
		{
			tutorialBossBattleIndex = tutorialBossBattle_index[bossID];
		}
		JsonParse json = new JsonParse(tutorialQuestJson[tutorialBossBattleIndex].text); 
		Quest.QuestManager questMng = Quest.QuestManager.instance;
		// Loads the canned quest status, theme character, chain skills, relations and rank
		// conditions into the shared QuestManager. The rest of the lesson reads them from there.
		questMng.SetQuestData(json["quest_status"]);
		questMng.ThemeCharactor = new PlayerCharactor(json["theme_charactor"]);
		questMng.SetDeckChainSkillList(json["chain_skill_list"]);
		questMng.SetDeckRelationList(json["relation_list"]);
		questMng.SetCurrentQuestRankToConditions(json["quest_score_reward_condition"]);
		// The hardware keys stay disabled for the whole tutorial. They are re-enabled only just
		// before the scene changes in GoTutorialRestTime and e_areaBossNextBT.
		SceneManager.instance.DisableHardKey();
		
		chibi_rinko.SetTexture("chibi_base_tex", "LWF/chibiChara/tex/chibi_rinko_tex");
		// The guide is drawn at double scale and moved by its own width and by its height plus 50,
		// both negative.
		chibi_rinko.lwfObject.ScaleTo(2.0f, 2.0f);
		chibi_rinko.lwfObject.MoveTo(-chibi_rinko.lwfObject.lwf.width, -chibi_rinko.lwfObject.lwf.height - 50);
		
		LWF.Movie chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMarkMC");
		if (chibiMarkMC != null)
		{
			chibiMarkMC.SetVisible(false);
		}
		// The balloon and the guide stay hidden until the start animation brings them in.
		fukidasi.gameObject.SetActive(false);
		chibi_rinko.gameObject.SetActive(false);
		QuestLessonInit();
		// args[0] must be a boxed int. Without arguments, quest_index keeps its current value,
		// which PlayQuest_Tutorial increments at the end of each lesson.
		if (args != null && args.Length >= 1)
		{
			quest_index = (int)args[0];
		}
		// The first lesson has no kizuna boost. Later lessons enable it and start from the chain
		// one below the manager's kizuna chain count.
		if (quest_index == 0)
		{
			is_kizuna_boost_enable = false;
		}
		else
		{
			is_kizuna_boost_enable = true;
			m_nowChain = questMng.GetKizunaChainCount() - 1;
			SetChain(m_nowChain);
		}
		// With tempo_time at 1.0, each TimingMap entry in PlayQuest_Tutorial waits one second of
		// unpaused time. The fixed tempo string is consumed by ReadTempoData.
		tempo_time = 1.0f;
		m_tempoStr = "13,0,0,12288,0,0,10485760,0,288,0,327680";

		ReadTempoData();

		LWFParts lwfParts = GetLWFParts("LessonBoard");
		// The lesson board shows a 1-based number, so quest_index 0 is shown as 1.
		lwfParts.SetText("text_lessonNum", textDict["PERIODOFTIME"].Trans(new Hashtable{ {"count", quest_index + 1} }));
		// Only the title sequence starts here. The timeline itself is started from SetQuestAnime.
		StartCoroutine("SetStartAnimetion_Tutorial");
	}
	/// <summary>
	/// クエストのアニメーションを設定する
	/// </summary>
	/// <param name="json"></param>
	protected override void SetQuestAnime(JsonParse json)
	{
		// Stores the data, resets the nine indicators paramUpDownMC1 to paramUpDownMC9 to frame 1,
		// and writes the nine subject results with one decimal place (7.26 becomes "7.3"). Text
		// ids are 1-based while subject_result is 0-based.
		data = json;

		int i = 0;
		for (i = 1; i < 10; i++)
		{
			LWF.Movie point_MC = MC("paramUpDownMC" + i);
			point_MC.GotoAndStop(1);
		}
		for (i = 0; i < 9; i++)
		{
			int subject_id = i + 1;
			SetText("text_subjectNum" + subject_id.ToString(), string.Format("{0:f1}", subject_result[i]));
		}

		// Stop followed by start guarantees that only one timeline runs, even if this method is
		// called again.
		StopCoroutine("PlayQuest_Tutorial");
		StartCoroutine("PlayQuest_Tutorial");
	}

	/// <summary>
	/// スタートアニメを設定する
	/// </summary>
	private IEnumerator SetStartAnimetion_Tutorial()
	{
		// The title stays hidden while the map title is set up. Its number frame is quest_index +
		// 1, and its subject frame and large subject image use current_subject_id.
		LWFParts title = GetLWFParts("TitleMC");
		//背景表示
		LWFParts lessonMapTitle = GetLWFParts("LessonMapTitle");
		title.gameObject.SetActive(false);
		LWF.Movie titleNumMC = lessonMapTitle.lwfSearchMovieInstance("mapTextNumMC");
		titleNumMC.GotoAndStop(quest_index + 1);
		LWF.Movie titleSubjectMC = lessonMapTitle.lwfSearchMovieInstance("mapTextSubjectMC");
		titleSubjectMC.GotoAndStop(current_subject_id);

		lessonMapTitle.SetTexture("0_kamokuImg", "Images/Subject/Large/" + current_subject_id);

		background.gameObject.SetActive(false);
		lessonMapTitle.gameObject.SetActive(true);
		// The map title is placed at local (0, 200) and slides in from local x -1080 over one
		// second.
		lessonMapTitle.gameObject.transform.localPosition = new Vector3(0.0f, 200.0f, 0.0f);
		iTween.MoveFrom(lessonMapTitle.gameObject, iTween.Hash("x", -1080, "time", 1.0f, "islocal", true));

		// The title's message is forced to "hide" before the "start" chain runs. TitleMCStart
		// receives "start", and the chain's end calls SetTouchArea_Tutorial, which shows the first
		// balloon.
		title.ClearChain();
		title.gameObject.SetActive(true);
		title.lwfSearchMovieInstance("titleMC").SearchMovieInstance("message", true).GotoAndStop("hide");
		title.lwfObject.lwf.ForceExec(null, null);
		ChainData chain = new ChainData(title.lwfSearchMovieInstance("titleMC"), "start");
		chain.m_StartCallback = TitleMCStart;
		chain.m_StartCallbackArgs = new object[] {
            "start"
        };
		chain.m_EndCallback = SetTouchArea_Tutorial;
		title.AddChain(new ChainData[]
		{
			chain
		});

		//Sound
		SoundManager.instance.playSE("Sound/SE/s_chime");

		// The guide is placed at x -440 and tweened from -640, so it walks in from the left over
		// 0.4 s. After the matching 0.4 s wait it switches to idling.
		chibi_rinko.gameObject.SetActive(true);
		chibi_rinko.lwfSearchMovieInstance("chibiMC").GotoAndPlay("walkingR");
		chibi_rinko.gameObject.transform.position = new Vector3(-440.0f, chibi_rinko.gameObject.transform.position.y, chibi_rinko.gameObject.transform.position.z);
		iTween.MoveFrom(chibi_rinko.gameObject, iTween.Hash("x", -640, "time", 0.4f, "EaseType", iTween.EaseType.linear));

		yield return new WaitForSeconds(0.4f);
		chibi_rinko.lwfSearchMovieInstance("chibiMC").GotoAndPlay("idling");
	}
	#endregion

	#region QuestのタップエリアをSetする
	/// <summary>
	/// QuestのタップエリアをSetする
	/// </summary>
	/// <param name="target"></param>
	/// <param name="playLabel"></param>
	/// <param name="args"></param>
	private void SetTouchArea_Tutorial(LWF.Movie target, string playLabel, object[] args)
	{
		// Shown after the title animation. The first lesson uses QUEST_1 and later lessons use
		// QUEST_7.
		fukidasi.gameObject.SetActive(true);

		if (quest_index == 0)
		{
			fukidasi.SetBalloonText("QUEST_1");
		}
		else
		{
			fukidasi.SetBalloonText("QUEST_7");
		}

		GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
		iTween.Stop(f_to);
		f_to.transform.localScale = Vector3.one;
		iTween.ScaleFrom(f_to, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));

		// This local variable hides the field of the same name. The QuestManager creates a
		// separate touch area whose tap leads to GotoNext_Tutorial.
		TouchArea touchArea = Quest.QuestManager.instance.CreateTouchArea();
		touchArea.setEvent(GotoNext_Tutorial);
	}
    /// <summary>
    /// 次の画面に遷移するタッチ処理
    /// </summary>
    /// <param name="touchArea"></param>
    protected void GotoNext_Tutorial(TouchArea touchArea)
    {
        // Detaching first means further taps on this area do nothing. The balloon shrinks, the
        // guide walks back to x -640, the title plays "end" with StartTitleAnimeEnd, and the map
        // title slides out to local x 1080.
        touchArea.removeListener();
        touchArea.setEvent(null);
        GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
        iTween.Stop(f_to);
        iTween.ScaleTo(f_to, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));

        iTween.MoveTo(chibi_rinko.gameObject, iTween.Hash("x", -640, "time", 0.4f, "EaseType", iTween.EaseType.linear));

        LWFParts title = GetLWFParts("TitleMC");
        title.gameObject.SetActive(true);

        ChainData chain = new ChainData(title.lwfSearchMovieInstance("titleMC"), "end");
        chain.m_EndCallback = StartTitleAnimeEnd;
        title.AddChain(new ChainData[]
        {
            chain
        });

        LWFParts lessonMapTitle = GetLWFParts("LessonMapTitle");

        iTween.MoveTo(lessonMapTitle.gameObject, iTween.Hash("x", 1080, "time", 1.0f, "islocal", true));

        startAnimeSet();

        // Hides the touch area that delivered this tap.
        touchArea.gameObject.SetActive(false);
    }
    #endregion

    #region リンリンオープン
    /// <summary>
    /// リンリンオープン
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="dir"></param>
    /// <param name="key_text"></param>
    /// <param name="is_tap"></param>
    private void ShowRinko(Vector3 pos, int dir, string key_text, bool is_tap, bool is_tutorial = true)
    {
        // Shows the guide at pos. A dir of 1 keeps the normal facing, and any other value mirrors
        // it. After the spin, ShowTextBox receives { dir, key_text, is_tap }. chibiMC then plays
        // "tutorial" when is_tutorial is true and "idling" otherwise.
        chibi_rinko.gameObject.SetActive(true);
        chibi_rinko.gameObject.transform.position = pos;
        if (dir == 1)
        {
            chibi_rinko.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            chibi_rinko.gameObject.transform.localScale = new Vector3(-1, 1, 1);
        }
        LWF.Movie chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMC");
        chibiMarkMC.GotoAndStop("spinAndJumping");
        chibi_rinko.lwfObject.lwf.ForceExec(null, null);
        List<ChainData> chain_list = new List<ChainData>();
        chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("effectMC");
        ChainData chain_data = new ChainData(chibiMarkMC, "animStart");
        chain_list.Add(chain_data);
        chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
        chain_data = new ChainData(chibiMarkMC, "animStart");
        chain_data.m_EndCallback = ShowTextBox;
        // ShowTextBox reads the balloon key from index 1 and the tap flag from index 2, so this
        // array order must stay as it is.
        chain_data.m_EndCallbackArgs = new object[] { dir, key_text, is_tap };
        chain_list.Add(chain_data);
        chibi_rinko.AddChain(chain_list);
        chain_list = new List<ChainData>();
        chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMC");
        if (is_tutorial)
        {
            chain_data = new ChainData(chibiMarkMC, "tutorial");
        }
        else
        {
            chain_data = new ChainData(chibiMarkMC, "idling");
        }
        chain_list.Add(chain_data);
        chibi_rinko.AddChain(chain_list);
    }
    /// <summary>
    /// リンリンオープンの後の処理
    /// </summary>
    /// <param name="target"></param>
    /// <param name="playLabel"></param>
    /// <param name="args"></param>
    private void ShowTextBox(LWF.Movie target, string playLabel, object[] args)
    {
        // Sets the balloon text and pops the balloon in. When args[2] is false (QUEST_6, QUEST_8),
        // no tap handler is installed, and the balloon and guide stay until other code removes
        // them.
        fukidasi.SetBalloonText((string)args[1]);
        GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
        iTween.Stop(f_to);
        f_to.transform.localScale = Vector3.one;
        iTween.ScaleFrom(f_to, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));

        // With the tap flag set, the next tap on touchArea shrinks the balloon, plays the guide's
        // exit chain ending in HideRinko, and clears is_wait, which releases the waiting loop in
        // PlayQuest_Tutorial.
        if ((bool)args[2])
        {
            touchArea.setListener();
            touchArea.setEvent((TouchArea obj) =>
            {
                touchArea.removeListener();
                touchArea.setEvent(null);
                iTween.Stop(f_to);
                iTween.ScaleTo(f_to, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));
                LWF.Movie chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMC");
                chibiMarkMC.GotoAndStop("spinAndJumping");
                chibi_rinko.lwfObject.lwf.ForceExec(null, null);
                List<ChainData> chain_list = new List<ChainData>();
                chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("effectMC");
                ChainData chain_data = new ChainData(chibiMarkMC, "animStart");
                chain_list.Add(chain_data);
                chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
                chain_data = new ChainData(chibiMarkMC, "animStart");
                chain_data.m_EndCallback = HideRinko;
                chain_list.Add(chain_data);
                chibi_rinko.AddChain(chain_list);
                is_wait = false;
            });
        }
    }

    /// <summary>
    /// リンリンを非表示にする処理
    /// </summary>
    /// <param name="target"></param>
    /// <param name="playLabel"></param>
    /// <param name="args"></param>
    private void HideRinko(LWF.Movie target, string playLabel, object[] args)
    {
        // Uses the chain-callback signature so it can be given directly as m_EndCallback. It
        // ignores its arguments.
        chibi_rinko.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// チュートリアルのクエスト進行
    /// </summary>
    private IEnumerator PlayQuest_Tutorial()
    {
        // Walks TimingMap twice. The first pass counts the taps expected in each judgment term.
        // The second pass plays the timeline, waiting tempo_time of unpaused time per entry,
        // spawning characters, running kizuna boost and scoring each term.
        Quest.QuestManager manager = Quest.QuestManager.instance;
        MUserDeck.MDeck deck = manager.GetCurrentDeck();
        // Reused below as scratch for "is anyone still on screen" checks. Each check overwrites
        // all nine entries before reading them.
        bool[] active_chara_list = new bool[9];
        for (int i = 0; i < 9; i++)
        {
            active_chara_list[i] = deck[i + 1] == null;
        }
        // deck_index cycles through deck slots 1 to 9. Every spawn slot advances it, even when the
        // slot is empty, so an empty slot skips that spawn.
        int deck_index = 1;
        int term = 0;
        all_timing_count = TimingMap.Count;
        now_count = 0;
        now_point = 0;
        now_judgment_count = 0;
        int determination_count = manager.GetNumberOfDeterminations();
        TermTouchCount = new int[determination_count];
        Action_TermTouchCount = new int[determination_count];
        Action_TermScore = new int[determination_count];
        // Terms use a rounded-up size. For example, 25 entries with 3 determinations give (25 + 2)
        // / 3 = 9, so terms close after entries 9, 18 and 25.
        judgment_count = (all_timing_count + determination_count - 1) / determination_count;

        //判定区間ごとのタッチ数を数える
        foreach (QuestLesson.TimingData timing_data in TimingMap)
        {
            // Entries whose data is 0 spawn nothing but still count toward the term boundaries.
            if (timing_data.data != 0)
            {
                int[] move_list = timing_data.move;
                for (int pos = 0; pos < move_list.Length; pos++)
                {
                    if (move_list[pos] > 0)
                    {
                        if (deck[deck_index] != null)
                        {
                            TermTouchCount[term]++;
                        }
                        deck_index++;
                        if (deck_index >= 10)
                        {
                            deck_index = 1;
                        }
                    }
                }
            }
            now_count++;
            // A term closes every judgment_count entries and also at the last entry. When both are
            // true at once, term still advances only once.
            if ((now_count > 0 && now_count % judgment_count == 0) || all_timing_count == now_count)
            {
                term++;
            }
        }

        // The counters are reset so that playback walks the deck and terms from the same starting
        // point as the counting pass.
        deck_index = 1;
        term = 0;
        now_count = 0;
        is_enable_stop = true;
        is_pause = false;
        chibi_yell_count = 0;
        float wait_time = 0.0f;
        foreach (QuestLesson.TimingData timing_data in TimingMap)
        {
            // When is_kizuna_boost is set as an entry begins, three things happen. First, all
            // normal deck characters are allowed to leave. Then the cut-in runs and waits for the
            // player's tap. Finally, GetKizunaBoostCount rounds follow, each placing up to three
            // characters at free random positions.
            if (is_kizuna_boost)
            {
                //キャラが全員いなくなるまで待つ
                while (true)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        active_chara_list[i] = deck[i + 1] != null && myClass_chibicharaController[i].gameObject.activeSelf;
                    }
                    if (System.Array.IndexOf(active_chara_list, true) < 0)
                    {
                        break;
                    }
                    yield return null;
                }
                // Cleared only by the tap handler that ShowKBTextBox installs, so the boost rounds
                // wait for that tap.
                is_kizuna_boost_start_wait = true;
                KizunaBoostStart();
                while (is_kizuna_boost_start_wait)
                {
                    yield return null;
                }
                for (int cnt = 0; cnt < manager.GetKizunaBoostCount(); cnt++)
                {
                    // Builds every start/target pair (6 × 4 = 24) whose encoded position is not
                    // yet taken. The encoding is start / 2 * 5 + target - 1. For example, start 3
                    // with target 4 gives 8. Starts 0 and 1 both encode 0 / 2 = 0, so start 0 and
                    // start 1 with target 2 both give 1.
                    List<int> pos_list = new List<int> { 0, 1, 2, 3, 4, 5 };
                    List<int> target_list = new List<int> { 1, 2, 4, 5 };
                    List<List<int>> random_map = new List<List<int>>();
                    foreach (int start_pos in pos_list)
                    {
                        foreach (int target_pos in target_list)
                        {
                            int pos = start_pos / 2 * 5 + target_pos - 1;
                            if (!kizuna_boost_target_pos.Contains(pos))
                            {
                                random_map.Add(new List<int> { start_pos, target_pos });
                            }
                        }
                    }
                    List<int> randomindex_list = new List<int>();
                    for (int i = 0; i < random_map.Count; i++)
                    {
                        randomindex_list.Add(i);
                    }
                    // Pairs are taken in shuffled order without repeats. randomindex_pos keeps
                    // advancing across the three spawns of a round.
                    Shuffle(randomindex_list);
                    int randomindex_pos = 0;
                    for (int pos = 0; pos < 3; pos++)
                    {
                        int index = deck_index - 1;
                        if (deck[deck_index] != null)
                        {
                            int randomindex = randomindex_list[randomindex_pos++];
                            // Positions recorded earlier in this round can make a pre-built pair
                            // clash, so the loop skips ahead to the next shuffled pair that is
                            // still free.
                            while (kizuna_boost_target_pos.Contains(random_map[randomindex][0] / 2 * 5 + random_map[randomindex][1] - 1))
                            {
                                randomindex = randomindex_list[randomindex_pos++];
                            }
                            myClass_chibicharaController[index].gameObject.SetActive(true);
                            myClass_chibicharaController[index].SetKizunaBoost(is_kizuna_boost);
                            // Random.Range with int arguments excludes the maximum, so the speed
                            // is 1 or 2.
                            myClass_chibicharaController[index].FrameIn(random_map[randomindex][0], random_map[randomindex][1], Random.Range(1, 3), term);
                            // Records the target the controller actually displays, so later picks
                            // avoid it.
                            kizuna_boost_target_pos.Add(myClass_chibicharaController[index].GetDispTargetPosition());
                        }
                        deck_index++;
                        if (deck_index >= 10)
                        {
                            deck_index = 1;
                        }
                    }
                    // Time is added only while the game is not paused, so a pause lengthens the
                    // wait instead of shortening the round.
                    wait_time = 0.0f;
                    while (tempo_time > wait_time)
                    {
                        yield return null;
                        if (!is_pause)
                        {
                            wait_time += Time.deltaTime;
                        }
                    }
                    // The gauge drops by one per round. For example, if kizun_boost_count equals a
                    // manager count of 3, it shows 2, 1 and then 0.
                    SetBar("gaugeMC", kizun_boost_count - cnt - 1, manager.GetKizunaBoostCount(), "KizunaGauge");
                    while (is_pause)
                    {
                        yield return null;
                    }
                }
                //きずなブーストのキャラが全員いなくなるまで待つ
                while (true)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        // Only characters flagged as kizuna boost are waited for here.
                        active_chara_list[i] = myClass_chibicharaController[i].GetKizunaBoost() && deck[i + 1] != null && myClass_chibicharaController[i].gameObject.activeSelf;
                    }
                    if (System.Array.IndexOf(active_chara_list, true) < 0)
                    {
                        break;
                    }
                    yield return null;
                }
                KizunaBoostEnd();
                // Cleared so the boost block runs once for each time the flag is set.
                is_kizuna_boost = false;
            }
            if (timing_data.data != 0)
            {
                int[] move_list = timing_data.move;
                for (int pos = 0; pos < move_list.Length; pos++)
                {
                    if (move_list[pos] > 0)
                    {
                        if (deck[deck_index] != null)
                        {
                            int index = deck_index - 1;
                            myClass_chibicharaController[index].gameObject.SetActive(true);
                            myClass_chibicharaController[index].SetKizunaBoost(false);
                            // Each move entry packs the target into its low three bits and the
                            // speed into the next two. For example, 10 gives target 10 & 7 = 2 and
                            // speed (10 >> 3) & 3 = 1.
                            myClass_chibicharaController[index].FrameIn(pos, move_list[pos] & 7, (move_list[pos] >> 3) & 3, term);
                            // The very first spawn of the run has its listener removed, so normal
                            // tapping does not handle it. The tutorial later installs its own
                            // callback on controller 0.
                            if (chibi_yell_count == 0)
                            {
                                myClass_chibicharaController[index].RemoveListener();
                            }
                        }
                        deck_index++;
                        if (deck_index >= 10)
                        {
                            deck_index = 1;
                        }
                        chibi_yell_count++;
                        // On the first spawn slot of lesson 0, the coroutine waits 0.4 s, pauses,
                        // stops the guide's tween and shows QUEST_2 with a tap wait. It resumes
                        // only after ShowTextBox's tap handler clears is_wait.
                        if (quest_index == 0 && chibi_yell_count == 1)
                        {
                            yield return new WaitForSeconds(0.4f);
                            is_wait = true;
                            Pause();
                            iTween.Stop(chibi_rinko.gameObject);
                            ShowRinko(new Vector3(-220.0f, 0.0f, -440.0f), 1, "QUEST_2", true, true);
                            while (is_wait)
                            {
                                yield return null;
                            }
                            Resume();
                        }
                    }
                }
            }
            wait_time = 0.0f;
            while (tempo_time > wait_time)
            {
                yield return null;
                if (!is_pause)
                {
                    wait_time += Time.deltaTime;
                }
            }
            // Holds while a tutorial step keeps the game paused, for example after waitAndPuase,
            // so the timeline does not advance underneath the prompt.
            while (is_pause)
            {
                yield return null;
            }
            now_count++;
            if ((now_count > 0 && now_count % judgment_count == 0) || all_timing_count == now_count)
            {
                term++;
                // The term's average point is now_point over now_judgment_count. It is mapped to
                // an action result and then to a lesson result for the current subject, whose
                // 1-based id indexes subject_result after subtracting one.
                float point = (float)now_point / (float)now_judgment_count;
                int result_action = manager.GetActionResult(point);
                int result_index = manager.GetThemeCharactorSubjectResult(current_subject_id, result_action, (int)subject_result[current_subject_id - 1]);
                manager.SetLessonResult(result_index);
                // The central controller plays the subject result, and result_index is passed on
                // to SubjectResultAnimeStartCallback.
                chibicharaController.SetSubjectAction(current_subject_id, result_action, null, null, SubjectResultAnimeStartCallback, null, new object[] { result_index });
            }
            SetProgressBar(now_count, all_timing_count, true);
        }
        is_pause = false;
        is_enable_stop = false;
        // After the last entry, the coroutine waits until every deck character has left before
        // storing the score.
        while (true)
        {
            for (int i = 0; i < 9; i++)
            {
                active_chara_list[i] = deck[i + 1] != null && myClass_chibicharaController[i].gameObject.activeSelf;
            }
            if (System.Array.IndexOf(active_chara_list, true) < 0)
            {
                break;
            }
            yield return null;
        }
        // The term score is stored under the 1-based lesson number.
        manager.SetTermScore(quest_index + 1, term_score[quest_index]);
        // quest_index 0 goes to rest time and quest_index 1 to the boss encounter. The increment
        // comes after this choice.
        if (quest_index % 2 == 1)
        {
            EncountMisson_Tutorial();
        }
        else
        {
            PlayRestTimeSelect_Tutorial();
        }
        quest_index++;
    }

    #region 休み時間セレクト呼び出し

    /// <summary>
    /// 休み時間の問題を選ぶ
    /// </summary>
    protected void PlayRestTimeSelect_Tutorial()
    {
        // The parameter total sums GetParam over categories 1 to 9 of the current subject. The
        // question is chosen only for deck slot 1's character, and only the left slot is filled,
        // so right and center stay null with id 0.
        Quest.QuestManager questMng = Quest.QuestManager.instance;
        int param_total = 0;
        for (int category = 1; category < 10; category++)
        {
            param_total += GetParam(current_subject_id, category);
        }
        int subject_category = GetSubjectCategory(current_subject_id);
        questionDataLeft_ID = 0;
        questionDataRight_ID = 0;
        questionDataCenter_ID = 0;
        questionDataLeft = null;
        questionDataRight = null;
        questionDataCenter = null;
        List<int> charactor_list = new List<int> { questMng.GetCurrentDeck()[1].Charactor.pk };
        int question_id = questMng.ChoiceQuestion(charactor_list, subject_category, param_total);
        questionDataLeft = questMng.GetQuestionData(question_id);
        questionDataLeft_ID = question_id;
        StartCoroutine("QuestionCharaAnime_Tutorial");
        execute_count = 0;
    }

    /// <summary>
    /// 問題キャラのアニメーション
    /// </summary>
    protected IEnumerator QuestionCharaAnime_Tutorial()
    {
        // selectIndex stays -1 until a shown character is picked.
        selectIndex = -1;
        bool left_disp = false;
        bool right_disp = false;
        bool center_disp = false;
        bool left_rare = false;
        bool right_rare = false;
        bool center_rare = false;
        QuestChibiCharaController chibicharaController_Left = null;
        QuestChibiCharaController chibicharaController_Right = null;
        if (questionDataLeft != null)
        {
            // Finds the first of the nine controllers whose character id matches the question's
            // character.
            int charactor_id = questionDataLeft["charactor_id"].ToInt();
            for (int i = 0; i < 9; i++)
            {
                if (myClass_chibicharaController[i].GetCharactorID() == charactor_id)
                {
                    chibicharaController_Left = myClass_chibicharaController[i];
                    break;
                }
            }
            chibicharaController_Left.gameObject.SetActive(true);
            left_rare = questionDataLeft["is_rare"].ToBoolean();
            left_disp = true;
        }
        if (questionDataRight != null)
        {
            int charactor_id = questionDataRight["charactor_id"].ToInt();
            for (int i = 0; i < 9; i++)
            {
                if (myClass_chibicharaController[i].GetCharactorID() == charactor_id)
                {
                    chibicharaController_Right = myClass_chibicharaController[i];
                    break;
                }
            }
            chibicharaController_Right.gameObject.SetActive(true);
            right_rare = questionDataRight["is_rare"].ToBoolean();
            right_disp = true;
        }
        if (questionDataCenter != null)
        {
            center_rare = questionDataCenter["is_rare"].ToBoolean();
            center_disp = true;
        }
        if (left_disp && chibicharaController_Left != null)
        {
            chibicharaController_Left.FrameIn_Left();
        }
        if (right_disp && chibicharaController_Right != null)
        {
            chibicharaController_Right.FrameIn_Right();
        }
        // The center controller idles only when a side character is also shown.
        if (center_disp && (right_disp || left_disp))
        {
            chibicharaController.SetIdleAction();
        }
        // Gives the side characters one second to frame in before they ask their questions.
        if (right_disp || left_disp)
        {
            yield return new WaitForSeconds(1.0f);
        }
        if (left_disp && chibicharaController_Left != null)
        {
            chibicharaController_Left.SetQuestionAction(left_rare);
        }
        if (right_disp && chibicharaController_Right != null)
        {
            chibicharaController_Right.SetQuestionAction(right_rare);
        }
        if (center_disp)
        {
            chibicharaController.SetQuestionAction(center_rare);
        }
        // QUEST_6 is shown without a tap handler. This loop itself waits until the left character
        // reports a touch, then closes the balloon and the guide.
        ShowRinko(new Vector3(-20.0f, -70.0f, -440.0f), 1, "QUEST_6", false, true);
        while (!chibicharaController_Left.isTouch)
        {
            yield return null;
        }
        GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
        iTween.Stop(f_to);
        iTween.ScaleTo(f_to, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));
        LWF.Movie mc = chibi_rinko.lwfSearchMovieInstance("chibiMC");
        mc.GotoAndStop("spinAndJumping");
        chibi_rinko.lwfObject.lwf.ForceExec(null, null);
        List<ChainData> chain_list = new List<ChainData>();
        mc = chibi_rinko.lwfSearchMovieInstance("effectMC");
        ChainData chain_data = new ChainData(mc, "animStart");
        chain_list.Add(chain_data);
        mc = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
        chain_data = new ChainData(mc, "animStart");
        chain_data.m_EndCallback = HideRinko;
        chain_list.Add(chain_data);
        chibi_rinko.AddChain(chain_list);

        // The first touched character in the order left, right, center is selected, and the others
        // frame out or idle. Because the wait above ends only on a left touch, the left question
        // is normally the one chosen.
        bool is_touch = false;
        if (left_disp && chibicharaController_Left != null)
        {
            if (chibicharaController_Left.isTouch && !is_touch)
            {
                is_touch = true;
                selectIndex = questionDataLeft_ID;
                chibicharaController_Left.SetQuestionSuccessAction(left_rare);
            }
            else
            {
                chibicharaController_Left.FrameOut_Left();
            }
        }
        if (right_disp && chibicharaController_Right != null)
        {
            if (chibicharaController_Right.isTouch && !is_touch)
            {
                is_touch = true;
                selectIndex = questionDataRight_ID;
                chibicharaController_Right.SetQuestionSuccessAction(right_rare);
            }
            else
            {
                chibicharaController_Right.FrameOut_Right();
            }
        }
        if (center_disp)
        {
            if (chibicharaController.isTouch && !is_touch)
            {
                is_touch = true;
                selectIndex = questionDataCenter_ID;
                chibicharaController.SetQuestionSuccessAction(center_rare);
            }
            else
            {
                chibicharaController.SetIdleAction();
            }
        }
        // After one second, a selected question leads to the rest-time title. Without a selection,
        // the next lesson starts.
        yield return new WaitForSeconds(1.0f);
        if (is_touch)
        {
            PlayEndTitleAnime_TutorialGoRestTime(selectIndex);
        }
        else
        {
            PlayEndTitleAnime_GoNextLesson();
        }
    }

    /// <summary>
    /// エリアボス遭遇
    /// </summary>
    private void EncountMisson_Tutorial()
    {
        // Shows the boss image at frame 1, runs the LWF once so that frame is applied, and makes
        // the object visible. The "in" label plays only after image loading finishes. The guide
        // shows QUEST_8 without a tap wait and idles. The next step is driven by e_areaBossNextBT.
        is_firstEncount = true;
        SoundManager.instance.playSE("Sound/SE/l_start");
        MCharactor boss = MCharactor.Get(Quest.QuestManager.instance.GetQuestCharactorID());
        LWFParts encountAreaBoss = GetLWFParts("EncountAreaBoss");
        encountAreaBoss.SetTexture("0_charaImg", boss.GetImagePath(ImageSize.Large));
        encountAreaBoss.lwfSearchMovieInstance("encountAreaBoss").GotoAndStop(1);
        encountAreaBoss.lwfObject.lwf.ForceExec(null, null);
        encountAreaBoss.gameObject.SetActive(true);
        StartCoroutine(waitImageLoadAndPlay_Tutorial("encountAreaBoss", "in", "BGM/battle04"));
        ShowRinko(new Vector3(-440.0f, -200.0f, -1000.0f), 1, "QUEST_8", false, false);
    }

    /// <summary>
    /// 画像の読み込みを待ってから再生する
    /// </summary>
    /// <param name="nameMC"></param>
    /// <param name="label"></param>
    /// <param name="bgm"></param>
    protected IEnumerator waitImageLoadAndPlay_Tutorial(string nameMC, string label, string bgm)
    {
        // Polls LWFManager every frame so the animation does not start before the texture set just
        // above has loaded. A null or empty bgm skips the music change.
        while (!LWFManager.instance.isAllLoadingEnd())
        {
            yield return null;
        }
        if (!string.IsNullOrEmpty(bgm))
        {
            SoundManager.instance.playBGMWithCrossFade(bgm);
        }
        MC(nameMC).GotoAndPlay(label);
    }

    /// <summary>
    /// 終了タイトルを再生して休み時間へ
    /// </summary>
    /// <param name="question_id"></param>
    protected void PlayEndTitleAnime_TutorialGoRestTime(int question_id)
    {
        // Same title sequence as at the start of the lesson, except that TitleMCStart receives
        // "end" and the chain's end passes the question id to GoTutorialRestTime.
        LWFParts title = GetLWFParts("TitleMC");
        title.gameObject.SetActive(true);
        title.lwfSearchMovieInstance("titleMC").SearchMovieInstance("message", true).GotoAndStop("hide");
        title.lwfObject.lwf.ForceExec(null, null);
        ChainData chain = new ChainData(title.lwfSearchMovieInstance("titleMC"), "start");
        chain.m_StartCallback = TitleMCStart;
        chain.m_StartCallbackArgs = new object[] {
            "end"
        };
        chain.m_EndCallback = GoTutorialRestTime;
        chain.m_EndCallbackArgs = new object[] {
            question_id
        };
        title.AddChain(new ChainData[]
        {
            chain
        });
    }

    /// <summary>
    /// 休み時間へ遷移する
    /// </summary>
    /// <param name="target"></param>
    /// <param name="playLabel"></param>
    /// <param name="args"></param>
    private void GoTutorialRestTime(LWF.Movie target, string playLabel, object[] args)
    {
        // args[0] must be the boxed question id. Textures of inactive characters are released,
        // unused assets are unloaded, and the hardware keys disabled in startTo are restored
        // before the scene change.
        int question_id = (int)args[0];
        foreach (QuestChibiCharaController chara in myClass_chibicharaController)
        {
            if (!chara.gameObject.activeSelf)
            {
                chara.UnloadTexture();
            }
        }
        Resources.UnloadUnusedAssets();
        SceneManager.instance.EnableHardKey();
        SceneManager.instance.changeScene("tutorialQuestRestTime", new object[] { question_id }, true, true, false);
    }

    /// <summary>
    /// エリアボスの次へボタン処理
    /// </summary>
    /// <param name="e"></param>
    private void e_areaBossNextBT(UIEvent e)
    {
        // Only single-tap and long-press events continue; any other UI event is ignored.
        if (!e.singleTapEventp() && !e.longPressEventp())
        {
            return;
        }
        LWFParts encountAreaBoss = GetLWFParts("EncountAreaBoss");
        encountAreaBoss.ClearChain();
        // Uses the same deck-slot-1 lookup as startTo, so the battle data matches the quest data
        // that was loaded.
        int tutorialBossBattleIndex = 0;
        int bossID = Quest.QuestManager.instance.GetCurrentDeck()[1].Charactor.pk;
        if (tutorialBossBattle_index.ContainsKey(bossID))
        {
            tutorialBossBattleIndex = tutorialBossBattle_index[bossID];
        }
        SceneManager.instance.EnableHardKey();
        Dictionary<string, object> start_param = new Dictionary<string, object>();
        start_param.Add("TUTORIAL_PHASE", "tutorialEndScene");
        start_param.Add("USAGE_AGREEMENT", "YES");
        // Stores the tutorial phase as user data on the server. The response handler is empty, so
        // the scene change below does not wait for the reply.
        HTTP.UserData.Set("START_PARAM", start_param, (HTTP.ResponseMessage response) => { }, null);
        foreach (QuestChibiCharaController chara in myClass_chibicharaController)
        {
            if (!chara.gameObject.activeSelf)
            {
                chara.UnloadTexture();
            }
        }
        Resources.UnloadUnusedAssets();
        // The raid battle scene receives the parsed battle JSON and the phase name twice.
        // quest_index is set to -1 only after the change is requested.
        SceneManager.instance.changeScene("raidBattle", new object[] { new JsonParse(tutorialBossBattle[tutorialBossBattleIndex].text), "tutorialEndScene", "tutorialEndScene" }, true, true, false);
        quest_index = -1;
    }

    /// <summary>
    /// きずなブーストスタート
    /// </summary>
    protected override void KizunaBoostStart()
    {
        // Set here as well as by the caller. Only the tap handler in ShowKBTextBox clears it.
        is_kizuna_boost_start_wait = true;

        LWFParts CutInLWF = GetLWFParts("CutIn");
        List<ChainData> chain_list = new List<ChainData>();

		CutInLWF.ClearSoundData();
		CutInLWF.SetVoice("cutInMC", Quest.QuestManager.instance.ThemeCharactor.Charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_BUILD_UP), 8, false);

        CutInLWF.gameObject.SetActive(true);
        CutInLWF.SetTexture("0_cutInImg", Quest.QuestManager.instance.ThemeCharactor.Charactor.GetImagePath(ImageSize.Medium));
        CutInLWF.lwfSearchMovieInstance("cutInMC").GotoAndStop(1);
        CutInLWF.lwfObject.lwf.ForceExec(null, null);

        ChainData chain_data = new ChainData(CutInLWF.lwfSearchMovieInstance("cutInMC"), "start");
        // After the cut-in, the guide appears at (-440, -200, -1000) and shows QUEST_10 with a tap
        // wait. The chain_list and chain_data reassigned in this lambda are the captured locals,
        // so the list already queued on CutInLWF is not changed.
        chain_data.m_EndCallback = (LWF.Movie target, string playLabel, object[] args) =>
        {
            CutInLWF.gameObject.SetActive(false);
            chibi_rinko.gameObject.SetActive(true);
            chibi_rinko.gameObject.transform.position = new Vector3(-440.0f, -200.0f, -1000.0f);
            chibi_rinko.gameObject.transform.localScale = new Vector3(1, 1, 1);
            LWF.Movie mc = chibi_rinko.lwfSearchMovieInstance("chibiMC");
            mc.GotoAndStop("spinAndJumping");
            chibi_rinko.lwfObject.lwf.ForceExec(null, null);
            chain_list = new List<ChainData>();
            mc = chibi_rinko.lwfSearchMovieInstance("effectMC");
            chain_data = new ChainData(mc, "animStart");
            chain_list.Add(chain_data);
            mc = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
            chain_data = new ChainData(mc, "animStart");
            chain_data.m_EndCallback = ShowKBTextBox;
            chain_data.m_EndCallbackArgs = new object[] { 1, "QUEST_10", true };
            chain_list.Add(chain_data);
            chibi_rinko.AddChain(chain_list);
            chain_list = new List<ChainData>();
            mc = chibi_rinko.lwfSearchMovieInstance("chibiMC");
            chain_data = new ChainData(mc, "idling");
            chain_list.Add(chain_data);
            chibi_rinko.AddChain(chain_list);
        };
        chain_list.Add(chain_data);
        CutInLWF.AddChain(chain_list);
        // Cleared so the boost is not offered again in this lesson. startTo enables it for lessons
        // after the first.
        is_kizuna_boost_enable = false;
    }

    /// <summary>
    /// きずなブースト吹き出し
    /// </summary>
    /// <param name="target"></param>
    /// <param name="playLabel"></param>
    /// <param name="args"></param>
	private void ShowKBTextBox(LWF.Movie target, string playLabel, object[] args)
	{
		// Same balloon pop-in as ShowTextBox. The tap handler clears is_kizuna_boost_start_wait,
		// which lets PlayQuest_Tutorial start the boost rounds.
		fukidasi.SetBalloonText((string)args[1]);
		GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
		iTween.Stop(f_to);
		f_to.transform.localScale = Vector3.one;
		iTween.ScaleFrom(f_to, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));

		if ((bool)args[2])
		{
			touchArea.setListener();
			touchArea.setEvent((TouchArea obj) =>
				{
					touchArea.removeListener();
					touchArea.setEvent(null);
					iTween.Stop(f_to);
					iTween.ScaleTo(f_to, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));
					LWF.Movie chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("chibiMC");
					chibiMarkMC.GotoAndStop("spinAndJumping");
					chibi_rinko.lwfObject.lwf.ForceExec(null, null);
					List<ChainData> chain_list = new List<ChainData>();
					chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("effectMC");
					ChainData chain_data = new ChainData(chibiMarkMC, "animStart");
					chain_list.Add(chain_data);
					chibiMarkMC = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
					chain_data = new ChainData(chibiMarkMC, "animStart");
					chain_data.m_EndCallback = HideRinko;
					chain_list.Add(chain_data);
					chibi_rinko.AddChain(chain_list);
					is_kizuna_boost_start_wait = false;
					// Switches the screen into boost mode: the boost background and line are
					// shown, every controller receives the current is_kizuna_boost, the gauges
					// jump to max and light up, and the music crossfades. Nested movies are
					// null-checked and skipped when missing.
					GetLWFParts("KizunaBoostBG").gameObject.SetActive(true);
					GetLWFParts("KizunaBoostLine").gameObject.SetActive(true);
					foreach (QuestChibiCharaController controller in myClass_chibicharaController)
					{
						controller.SetKizunaBoost(is_kizuna_boost);
					}
					LWF.Movie gaugeMC = MC("gaugeKizunaMC");
					LWF.Movie gaugeParmMC = gaugeMC.SearchMovieInstance("gaugeMC", true);
					if (gaugeParmMC != null)
					{
						gaugeParmMC.GotoAndStop("max");
					}
					LWF.Movie gaugeLightParmMC = gaugeMC.SearchMovieInstance("gaugeKizunaLightMC", true);
					if (gaugeLightParmMC != null)
					{
						gaugeLightParmMC.GotoAndPlay("start");
					}
					LWF.Movie scoreMc = MC("scoreGaugeMC");
					if (scoreMc != null)
					{
						scoreMc.GotoAndStop("kizunaBoost");
					}
					SoundManager.instance.playBGMWithCrossFade("BGM/battle01");
				});
		}
    }
    #endregion
}
