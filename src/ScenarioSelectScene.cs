/*
 * Runs the scenario select screen, which has an episode list panel and an area list panel side by
 * side. Choosing an episode slides the area panel in, and choosing an area moves on to the quest
 * or story scene. GetAPI requests three lists, and InitScenarioSelectBase reads their results by
 * position; it also sets up the raid buttons, the header and the stamina recovery countdown.
 * SetAreaList sets select_episode_id, which decides what the reward popups show. Update restarts
 * the countdown whenever the user data changes.
 */
using UnityEngine;
using System.Collections;

public class ScenarioSelectScene : SceneBase, UIReceiver
{
    public GameObject episodeScrollObj;
    public GameObject areaScrollObj;
    public PopupScenarioSelectClearReward areaClearRewardPopup;
    public GameObject episodeRoot;
    public GameObject areaRoot;
    public LWFParts goMyRaid;
    public LWFParts goRaidHelp;
    public LWFParts headerParts;
    public LWFParts teacherSkillBtn;
    public LWFParts episodeRewardParts;

    System.Collections.Generic.List<JSON.JsonParse> episodeList;
    JSON.JsonParse areaInfo;
    JSON.JsonParse raidData;

    private MUser User = MUser.Get();
    private int select_episode_id;

    /// <summary>
    /// Keep these three GETs in this order, because InitScenarioSelectBase reads results[0] as the
    /// quest list, results[1] as the card list and results[2] as the deck.
    /// </summary>
    public static HTTP.RequestMessage GetAPI(object[] args)
    {
        HTTP.BulkRequest request = HTTP.RequestManager.API.bulk();
        request.AddGet("/api/scenarioquest/list/");
        request.AddGet("/api/card/list/");
        request.AddGet("/api/carddeck/detail/");

        return request;
    }

    public override void Init()
    {
        base.Init();
        // The return action slides from the area panel back to the episode list.
        returnButtonCallback = returnCallback;
    }

    public override void startTo(object[] args)
    {
        base.startTo(args);
        InitScenarioSelect(args);
    }

    public override void backTo(object[] args)
    {
        base.backTo(args);
        InitScenarioSelect(args);
    }

    /// <summary>
    /// チュートリアルチェック
    /// </summary>
    /// <param name="args"></param>
    public void InitScenarioSelect(object[] args)
    {
        Singleton<SceneManager>.instance.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.IMAGE);

        // If the tutorial has not been seen, setup waits until the tutorial movie chain finishes.
        // The tutorial is marked as seen right after the chain starts.
        if (Singleton<SceneManager>.instance.IsTutorial("ScenarioSelectScene"))
        {
            MovieChainer chain = MovieManager.NewChain();
            TutorialMovie tm = new TutorialMovie(TutorialMovie.TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_SELECT);
            chain.Add(tm);
            chain.Play(null, true, delegate()
            {
                InitScenarioSelectBase(args);
            });

            Singleton<SceneManager>.instance.LookTutorial("ScenarioSelectScene");
        }
        else
        {
            InitScenarioSelectBase(args);
        }
    }

    public void InitScenarioSelectBase(object[] args)
    {
        int area_id = 0;
        // An int first argument is matched against episode ids below and opens that episode's area
        // list directly. Any other argument leaves the episode list shown.
        if (args != null && args.Length >= 1 && args[0] is int)
        {
            area_id = (int)args[0];
        }

        episodeList = sceneData["results"][0]["episode_list"].ToList();
        areaInfo = sceneData["results"][0]["area_info"];
        raidData = sceneData["results"][0]["encount_data"];

        // デッキ情報を登録
        var _partnerCardList = new System.Collections.Generic.Dictionary<string, MPlayerCard>();
        JSON.JsonParse jsonCardList = sceneData["results"][1];

        _partnerCardList.Clear();
        for (int i = 0; i < jsonCardList["card_list"].Count; i++)
        {
            MPlayerCard card = new MPlayerCard(jsonCardList["card_list"][i]);
            // Cards are keyed by their id string, and Dictionary.Add throws on a repeated id.
            _partnerCardList.Add(card.Data["id"].ToString(), card);
        }


        JSON.JsonParse jsonDeck = sceneData["results"][2];
        // Stores the deck in the shared user core, using the card dictionary just built.
        Singleton<MUserCore>.instance.CardDeck.SetData(jsonDeck, _partnerCardList);

        // 位置情報リセット
        episodeRoot.transform.position = Vector3.zero;
        // The area panel waits off screen at x -1080 until an episode is picked; opening it swaps
        // the two panels' positions.
        areaRoot.transform.position = new Vector3(-1080, 0, 0);

        // 右下メニューをリセット
        Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, false);

        ScrollParts.setScroll(episodeScrollObj, episodeList, delegate(JSON.JsonParse item, UIParts parts)
        {
            ScenarioSelectEpisodeItem itemParts = parts.GetComponent<ScenarioSelectEpisodeItem>();
            if (itemParts == null)
            {
                return;
            }

            // Each episode row also gets its area_info entry, looked up by the episode id as a
            // string. SetAreaList later reads player_area_list and area_list from that entry.
            itemParts.setItem(item, areaInfo[item["id"].ToString()], item["event_flag"].ToBoolean());
        });

        // 苦戦中ボス戦挑戦中処理
        if (raidData["my_encount"].Contains("id"))
        {
            // The retry button for the player's own raid shows only when my_encount carries an id.
            goMyRaid.gameObject.SetActive(true);
        }
        else
        {
            goMyRaid.gameObject.SetActive(false);
        }

        // 救援要請ボス戦
        if (raidData["is_rescue"].ToBoolean())
        {
            goRaidHelp.gameObject.SetActive(true);
            LWF.Movie noticeComboMC = goRaidHelp.lwfSearchMovieInstance("noticeComboMC");
            if (noticeComboMC != null)
            {
                noticeComboMC.SetVisible(raidData["is_combo"].ToBoolean());
            }

            LWF.Movie noticeNewMC = goRaidHelp.lwfSearchMovieInstance("noticeNewMC");
            if (noticeNewMC != null)
            {
                // The new notice stays visible until the rescue boss has been attacked.
                noticeNewMC.SetVisible(!raidData["is_attacked"].ToBoolean());
            }
        }
        else
        {
            goRaidHelp.gameObject.SetActive(false);
        }

        if (area_id > 0)
        {
            // エリアIDがあり
            episodeRoot.transform.position = new Vector3(-1080, 0, 0);
            areaRoot.transform.position = Vector3.zero;

            JSON.JsonParse episode = null;
            // Compares each episode id with area_id and keeps the first match.
            foreach (JSON.JsonParse tmp_eprisode in episodeList)
            {
                if (tmp_eprisode["id"].ToInt() == area_id)
                {
                    episode = tmp_eprisode;
                    break;
                }
            }

            SetAreaList(episode, areaInfo[area_id.ToString()]);
        }

        // 教師Skill表示
        if (sceneData["results"][0]["available_point"].ToInt() > 0)
        {
            this.teacherSkillBtn.gameObject.SetActive(true);
        }
        else
        {
            this.teacherSkillBtn.gameObject.SetActive(false);
        }

        // ヘッダー設定
        GetText uitext = new GetText("ui_quest_deckselect");
        headerParts.SetText("text_level", User.Data["level"].ToString());
        headerParts.SetText("text_exp", uitext["LABEL_EXP"].Trans(new System.Collections.Hashtable() { { "exp", User.Data["next_experience"].ToString() } }));
        // exp_progress is drawn against a fixed maximum of 100.
        headerParts.SetBar("lvGaugeMC", User.Data["exp_progress"].ToLong(), 100);
        headerParts.SetText("text_ap", User.Data["activity_point"].ToString() + "/" + User.Data["max_activity_point"].ToString());
        headerParts.SetBar("apGaugeMC", User.Data["activity_point"].ToLong(), User.Data["max_activity_point"].ToLong());

        // 回復時間更新
        StopCoroutine("RecoveryTimeCountDown");

        //　最大値との差分から残り時間を求める
        double rest_recovery_seconds = (User.Data["max_activity_point"].ToDouble() - User.Data["activity_point"].ToDouble()) * User.Data["activity_point_per_seconds"].ToDouble();
        // Stopping the countdown before starting it keeps only one coroutine writing text_apTime.
        // With 90 of 100 points and activity_point_per_seconds 180, the countdown starts at (100 -
        // 90) * 180 = 1800 seconds.
        StartCoroutine("RecoveryTimeCountDown", new object[] { "text_apTime", rest_recovery_seconds });
    }

    /// <summary>
    /// Lists the areas of one episode. It indexes the player's area records by area_id, fills the
    /// area scroll, and records the episode id for the reward popups.
    /// </summary>
    private void SetAreaList(JSON.JsonParse episodeData, JSON.JsonParse areaInfoData)
    {
        select_episode_id = episodeData["id"].ToInt();
        System.Collections.Generic.Dictionary<int, JSON.JsonParse> playerAreaData = new System.Collections.Generic.Dictionary<int, JSON.JsonParse>();
        foreach (JSON.JsonParse data in areaInfoData["player_area_list"])
        {
            // A repeated area_id in player_area_list makes Dictionary.Add throw.
            playerAreaData.Add(data["area_id"].ToInt(), data);
        }

        string img_path = "Images/ScenarioQuest/EpisodeReward/" + select_episode_id;
        episodeRewardParts.SetTexture("0_episodeRewardImg", img_path);

        // Players at or below ScenarioQuestScene.BEGINNER_LEVEL get the beginner label on unlocked
        // areas.
        bool isBiginner = User.Data["level"].ToInt() <= ScenarioQuestScene.BEGINNER_LEVEL ? true : false;

        ScrollParts.setScroll(areaScrollObj, areaInfoData["area_list"].ToList(), delegate(JSON.JsonParse item, UIParts parts)
        {
            ScenarioSelectAreaItem itemParts = parts.GetComponent<ScenarioSelectAreaItem>();
            if (itemParts == null)
            {
                return;
            }

            int areaID = item["id"].ToInt();
            JSON.JsonParse player_area = null;
            // Areas without a player record get null, which setItem draws as locked.
            if (playerAreaData.ContainsKey(areaID))
            {
                player_area = playerAreaData[areaID];
            }


            itemParts.setItem(episodeData, item, player_area, isBiginner, episodeData["event_flag"].ToBoolean());
        });

        // 右下メニューをセット
        Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
    }

    public void UIReceiverReset()
    {
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    /// <summary>
    /// Undoes e_episodeListBT: both panels tween back over 0.4 seconds. The menu flags become
    /// (false, true), not the (false, false) used at setup.
    /// </summary>
    private void returnCallback(UIEvent ev)
    {
        // 呼び出し時の注意 : 
        //   right menu -> setSceneBackReturn(true); のようにしないと ondelegate が来ることがない
        iTween.MoveTo(episodeRoot, iTween.Hash("x", 0.0f, "time", 0.4f));
        iTween.MoveTo(areaRoot, iTween.Hash("x", -1080.0f, "time", 0.4f));

        Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
    }

    private void e_episodeListBT(UIEvent ev)
    {
        // Only a single tap or a long press gets past this check; the other handlers below use the
        // same check.
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        ScenarioSelectEpisodeItem itemParts = ev.parts.GetComponent<ScenarioSelectEpisodeItem>();
        if (itemParts == null)
        {
            return;
        }

        // These tweens mirror returnCallback, moving the episode panel to x -1080 and the area
        // panel to 0 over 0.4 seconds.
        iTween.MoveTo(episodeRoot, iTween.Hash("x", -1080.0f, "time", 0.4f));
        iTween.MoveTo(areaRoot, iTween.Hash("x", 0.0f, "time", 0.4f));

        Singleton<LWFManager>.instance.SetPushedButton();
        SetAreaList(itemParts.episodeData, itemParts.areaInfoData);
    }

    private void e_areaListBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        ScenarioSelectAreaItem itemParts = ev.parts.GetComponent<ScenarioSelectAreaItem>();
        if (itemParts == null)
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
        // Hands the row's JSON and the raid data to ScenarioQuestScene through static members
        // before the scene change.
        ScenarioQuestScene.SetData(itemParts.episodeData, itemParts.areaData, itemParts.playerAreaData, this.raidData);

        ScenarioQuestScene.available_point = sceneData["results"][0]["available_point"].ToInt();

        // If an area has a start story that was not read, storyPlayer plays it first, with
        // "scenarioQuest" passed as the last argument; otherwise the quest scene opens at once.
        // The story's first argument is the episode id added to 8000000, as in e_readScenarioBT.
        if (!itemParts.playerAreaData["is_read_startscenario"].ToBoolean() && itemParts.areaData["start_scenario_id"].ToInt() > 0)
        {
            Singleton<SceneManager>.instance.changeScene(
                "storyPlayer",
                new object[] { 
                    8000000 + itemParts.episodeData["id"].ToInt(), 
                    itemParts.areaData["start_scenario_id"].ToInt(),
                    false,
                    "scenarioQuest" }, false, true, false);
        }
        else
        {
            Singleton<SceneManager>.instance.changeScene("scenarioQuest");
        }
    }

    private void e_readScenarioBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        ScenarioSelectAreaItem itemParts = ev.parts.GetComponent<ScenarioSelectAreaItem>();
        if (itemParts == null)
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
        // Replays the start story when the area has one, otherwise the clear story; an area with
        // neither story leaves the scene unchanged. The third argument is true here, where
        // e_areaListBT passes false.
        if (itemParts.areaData["start_scenario_id"].ToInt() > 0)
        {
            Singleton<SceneManager>.instance.changeScene(
                "storyPlayer",
                new object[] { 
                    8000000 + itemParts.episodeData["id"].ToInt(), 
                    itemParts.areaData["start_scenario_id"].ToInt(),
                    true }, false, true, false);
        }
        else if (itemParts.areaData["clear_scenario_id"].ToInt() > 0)
        {
            Singleton<SceneManager>.instance.changeScene(
                "storyPlayer",
                new object[] { 
                    8000000 + itemParts.episodeData["id"].ToInt(), 
                    itemParts.areaData["clear_scenario_id"].ToInt(),
                    true }, false, true, false);
        }
    }

    private void e_solveRewardBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<PopupManager>.instance.show("Popup.PopUpAreaClearRewardBase");

        // areaInfo is indexed here with the int select_episode_id from the last SetAreaList call.
        // This popup gets the raid boss subdue reward list and false.
        areaClearRewardPopup.setItem(areaInfo[select_episode_id]["raid_boss_subdue_count_reward_list"], false);
    }

    private void e_areaClearRewardBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<PopupManager>.instance.show("Popup.PopUpAreaClearRewardBase");

        // Shows the same popup, filled with the area arrival reward list and true.
        areaClearRewardPopup.setItem(areaInfo[select_episode_id]["area_arrival_reward_list"], true);
    }

    private void e_retryBattleBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();

        // Reopens the player's own raid encounter, with isMyEncount true and no encounter list.
        RaidPrepareScene.ARGS args = new RaidPrepareScene.ARGS();
        args.data = raidData["my_encount"];
        args.isMyEncount = true;
        args.encountList = null;

        Singleton<SceneManager>.instance.changeScene("raidPrepare", new object[] { args });
    }

    private void e_goHelpBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();

        Singleton<SceneManager>.instance.changeScene("raidGoHelp");
    }

    private void e_solveRecordBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();

        Singleton<SceneManager>.instance.changeScene("raidRecordList");
    }

    private void e_teacherSkillBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<SceneManager>.instance.changeScene("skillTree");
    }

    private void e_eventDetailBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<SceneManager>.instance.changeScene("scenarioQuestEvent");
    }

    private void Update()
    {
        // Repeats the header stamina refresh and countdown restart of InitScenarioSelectBase
        // whenever the user data is marked modified, so the two formulas must stay in step.
        if (User.IsModified())
        {
            // 更新
            headerParts.SetText("text_ap", User.Data["activity_point"].ToString() + "/" + User.Data["max_activity_point"].ToString());
            headerParts.SetBar("apGaugeMC", User.Data["activity_point"].ToLong(), User.Data["max_activity_point"].ToLong());

            // 回復時間更新
            StopCoroutine("RecoveryTimeCountDown");

            //　最大値との差分から残り時間を求める
            double rest_recovery_seconds = (User.Data["max_activity_point"].ToDouble() - User.Data["activity_point"].ToDouble()) * User.Data["activity_point_per_seconds"].ToDouble();
            StartCoroutine("RecoveryTimeCountDown", new object[] { "text_apTime", rest_recovery_seconds });
        }
    }

    /// <summary>
    /// Writes the remaining stamina recovery time into the header label once a second until it
    /// reaches zero, then clears the label. args[1] must be a boxed double, because it is unboxed
    /// with a double cast. The value is rounded up, so 1799.2 starts at 1800.
    /// </summary>
    private IEnumerator RecoveryTimeCountDown(object[] args)
    {
        string label = (string)args[0];
        int restTimeSeconds = (int)System.Math.Ceiling((double)args[1]);

        GetText uitext = new GetText("ui_quest_deckselect");

        while (restTimeSeconds > 0)
        {
            // 1800 seconds gives hour 0, minutes 30 and seconds 0, so the minute label shows 30
            // and "00". 3725 seconds gives hour 1 and minutes "02".
            int hour = (restTimeSeconds / 60 / 60) % 24;
            int minutes = (restTimeSeconds / 60) % 60;
            int seconds = restTimeSeconds % 60;

            if (hour > 0)
            {
                headerParts.SetText(label, uitext["LABEL_RECOVERY_HOUR"].Trans(new System.Collections.Hashtable() { { "hour", hour }, { "min", string.Format("{0:D2}", minutes) } }));
            }
            else
            {
                headerParts.SetText(label, uitext["LABEL_RECOVERY_MIN"].Trans(new System.Collections.Hashtable() { { "min", minutes }, { "sec", string.Format("{0:D2}", seconds) } }));
            }

            restTimeSeconds--;
            yield return new WaitForSeconds(1f);
        }

        // A start value of zero or below skips the loop and clears the label at once.
        headerParts.SetText(label, string.Empty);
    }
}
