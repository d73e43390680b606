/*
 * Drives the title scene from boot until the first game scene. Awake and Start set up cameras,
 * downloads, caching, device verification, the opening movie and music. The start button runs
 * startGame, whose device registration callback loads or creates the saved START_PARAM (tutorial
 * phase plus agreement flag) and then either shows the agreement popup or starts the download;
 * agreeing saves the flag and starts the download too. Update waits for the download to finish,
 * picks the next scene from tutorail_phase, then destroys this object. The remaining buttons
 * handle code-based device migration and show the usage agreement or privacy policy in a scrolling
 * popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HTTP;
using JSON;
using System;

//*********************************************************
public class StartScript : SceneBase , UIReceiver {
    /// <summary>
    /// Minimum migration code length that e_registBT accepts.
    /// </summary>
    private const int MIGRATECODE_LENGTH = 6;

    /// <summary>
    /// Scene loaded when no tutorial step is pending.
    /// </summary>
    public string firstScene = "userHome";
    public LWFObjectEx title;
    public LWFObjectEx popup_s;
    public LWFObjectEx popup_l;
    public LWFObjectEx popup_f;
    public LWFParts popupFirstLWF;

    public GameObject go_popup_s;
    public GameObject go_popup_l;
    public GameObject go_popup_f;
    public GameObject scrollGameObject;

    private bool isPushStart;
    private bool isInitStartScene;
    private float deltaTime;
    private LWF.ColorTransform colorTrans = new LWF.ColorTransform(1.0f, 1.0f, 1.0f, 1.0f);
    private GetText textDict;

    private Vector2 scrollPosition;
    /// <summary>
    /// Migration code typed in through the keyboard in e_editBT.
    /// </summary>
    private string code = string.Empty;
    /// <summary>
    /// Cached texts; empty means not fetched yet, so the popup buttons request them.
    /// </summary>
    private string usage_agreement = string.Empty;
    private string privacy_policy = string.Empty;
    private int selected;
    private bool showCharaParts;
    /// <summary>
    /// Saved tutorial step: "END" means none pending, "tutorial" is the opening story, and other
    /// values name a scene, optionally followed by ":number".
    /// </summary>
    private string tutorail_phase = "END";
    /// <summary>
    /// "YES" once the usage agreement is accepted, "NO" while it is pending; saved together with
    /// the phase under START_PARAM.
    /// </summary>
    private string usage_areement_yes = "YES";
    /// <summary>
    /// Guards CheckDeviceResponse so its setup runs once.
    /// </summary>
    bool isPartyTrackInit = false;

    //**********************************************

    //********************
    private void Awake() {
        Camera.main.rect = RenderManager.instance.GetViewPortRect();
        RenderManager.instance.createTopCamera();

        init();

        // Initが終了であればstartする
        isInitStartScene = true;

        // Unity cache settings: expiration is in seconds, so 432000 is five days, and the disk
        // limit is in bytes, so 104857600 is 100 MiB.
        Caching.expirationDelay = 432000;
        Caching.maximumAvailableDiskSpace = 104857600L;
    }

    private void Start() {
        // Verify answers asynchronously through CheckDeviceResponse; the movie plays with
        // CancelOnInput, so a touch skips it.
        AuthManager.Verify(CheckDeviceResponse, StartSceneErrorResponse);
        Handheld.PlayFullScreenMovie( Seisyunhime.opMovieFile, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit );
        SoundManager.instance.playBGM("BGM/OPinst");
        SceneManager.instance.switchBackground(backgroundType);
    }
    private IEnumerator LunchD2C()
    {
        // Requests the application server's status endpoint, parses the JSON reply into a
        // dictionary and logs one field of it.
        WWW www = new WWW(ServerManager.instance.getApplicationServer() + "/status");
        yield return www;

        Dictionary<string, object> status = (Dictionary<string, object>)MiniJSON.Json.Deserialize(www.text);
        Logger.debug("**** d2c status: " + status["d2c"], new object[0]);
    }
    // Update is called once per frame
    void Update() {
        // Polled each frame; nothing happens until downloads finish, and the Destroy at the end
        // makes this routing run once.
        if( DLCManager.isDone() == true ) {
            // Starterパック更新
            string currentVersion = string.Empty;
            // Records the downloaded starter package version when the config lists one.
            if (GlobalObject.Config.packageList.TryGetValue("starter", out currentVersion))
            {
                Environ.DLCVersion = currentVersion;
            }

            SceneManager.instance.isSceneChangeLoadAdditive = true;

            if (tutorail_phase != "END")
            {
                if (tutorail_phase.Equals("tutorial"))
                {
                    // The opening tutorial plays as a story with fixed arguments that include the
                    // phase.
                    SceneManager.instance.changeScene("storyPlayer", new object[] { 9999999, 1, true, tutorail_phase }, true, true, false);
                }
                else if (tutorail_phase.Equals("tutorialQuestSelect") || tutorail_phase.Equals("tutorialEndScene"))
                {
                    SceneManager.instance.changeScene(tutorail_phase, null, true, true, false);
                }
                else
                {
                    // Other phases need the player's deck first. One bulk request gets the card
                    // list and deck detail, then a second gets character data and pose lists for
                    // the deck's characters before the scene changes.
                    BulkRequest bulk = RequestManager.API.bulk();
                    bulk.AddGet("/api/card/list/");
                    bulk.AddGet("/api/carddeck/detail/");
                    bulk.Send((r) =>
                    {
                        Dictionary<string, MPlayerCard> cardList = new Dictionary<string, MPlayerCard>();
                        // Cards are indexed by their id string and passed with the deck JSON to
                        // SetData.
                        JsonParse jp = r.data["results"][0];
                        cardList.Clear();
                        for (int i = 0; i < jp["card_list"].Count; i++)
                        {
                            MPlayerCard card = new MPlayerCard(jp["card_list"][i]);
                            cardList.Add(card.Data["id"].ToString(), card);
                        }

                        JsonParse deck = r.data["results"][1];
                        MUserCore.instance.CardDeck.SetData(deck, cardList);
                        Quest.QuestManager.instance.SetDecks();


                        var charaDeck = Quest.QuestManager.instance.GetCurrentDeck();

                        List<string> charaIdList = new List<string>();

                        // Character ids of the current deck are joined with commas into both
                        // request paths; for example, ids 3 and 7 give "/api/charactor/list/3,7".
                        foreach (var m in charaDeck.CardList)
                        {
                            charaIdList.Add(m.Charactor.pk.ToString());
                        }

                        bulk = RequestManager.API.bulk();
                        bulk.AddGet("/api/charactor/list/" + string.Join(",", charaIdList.ToArray()));
                        bulk.AddGet("/api/charactor/poselist/" + string.Join(",", charaIdList.ToArray()));
                        bulk.Send( ( responce ) => {

                            //posedata 取得
                            var poseData = new Dictionary<int, int[]>();
                            // Pose lists keyed by character id: key "12" with [1,4] becomes
                            // poseData[12] = {1,4} and is later attached to the character whose
                            // charactor_id is 12.
                            foreach (var posePair in responce.data["results"][1]["charactor_pose"].Items)
                            {
                                poseData[int.Parse(posePair.Key)] = posePair.Value.ToList().ConvertAll<int>(j => j.ToInt()).ToArray();
                            }

                            //charactorデータ取得
                            var charaDataJson = responce.data["results"][0];
                            JsonParse[] charaJsonList = charaDataJson["charactor_list"].ToArray();
                            // When no characters are returned, the callback ends without changing
                            // scene.
                            if (charaJsonList.Length == 0)
                            {
                                return;
                            }

                            var charaList = new List<PlayerCharactor>();

                            foreach (var json in charaJsonList)
                            {
                                PlayerCharactor c = new PlayerCharactor(json);
                                c.poseList = poseData[json["charactor_id"].ToInt()];
                                charaList.Add(c);
                            }

                            Quest.QuestManager.instance.DeckCharactorList = charaList.ToArray();
                            // "tutorialQuestLesson:3" loads the scene named before the colon, with
                            // the parsed number 3 as its argument.
                            if (tutorail_phase.StartsWith("tutorialQuestLesson"))
                            {
                                var para = tutorail_phase.Split(':');
                                SceneManager.instance.changeScene(para[0], new object[] { int.Parse(para[1]) }, true, true, false);
                            }
                            else
                            {
                                SceneManager.instance.changeScene(tutorail_phase, null, true, true, false);
                            }
                        });
                    });


                }
            }
            else
            {
                SceneManager.instance.changeScene(firstScene, null, false, false, false);
            }
            Destroy(gameObject);
        }
    }

    //***********************************************************

    //********************************
    void init() {
        DLCManager.Init();
        go_popup_s.SetActive(false);
        go_popup_l.SetActive(false);
        go_popup_f.SetActive(false);
    }

    //********************************
    // レスポンス
    public void CheckDeviceResponse(ResponseMessage response)
    {
        // Re-entry guard, which is also what the pending-mode re-verification below reaches when
        // it calls back into this method.
        if (isPartyTrackInit)
        {
            return;
        }
        isPartyTrackInit = true;
        // The server's vendor_id becomes the tracking client id before tracking starts.
        Partytrack.setConfigure("client_id", response.data["vendor_id"].ToString());
        Partytrack.start(0, "YOUR_PARTYTRACK_APP_KEY");



        if (ServerManager.instance.isPendingMode())
        {
            AuthManager.Verify(CheckDeviceResponse, StartSceneErrorResponse);
        }
    }   // CheckDeviceResponse

    // ダミー
    public void CheckDeviceResponse_Dummy( ResponseMessage response ) {
    }

    public void GetTutorialDataAndAgreement(ResponseMessage response)
    {
        // A fresh start without continuation begins the tutorial: phase "tutorial" and agreement
        // "NO" are saved at once, then the agreement popup is shown.
        if (AuthManager.Start && !AuthManager.Continue)
        {
            tutorail_phase = "tutorial";
            usage_areement_yes = "NO";
            string key = "START_PARAM";
            GetText gt;
            var val = new Dictionary<string, object>();
            val.Add("TUTORIAL_PHASE", tutorail_phase);
            val.Add("USAGE_AGREEMENT", usage_areement_yes);

            UserData.Set(key, val, (res) => { }, null);
            Singleton<PopupManager>.instance.show("Popup.StartStartPopUp_First");
            gt = new GetText("ui_start");
            popupFirstLWF.SetText("text_title", gt["TITLE"].ToString());
            popupFirstLWF.SetText("text_notify", gt["MESSAGE"].ToString());

        }
        else
        {
            // Otherwise the saved values are read back. With no saved phase, the field defaults
            // "END" and "YES" are kept and the download starts directly; an empty saved phase is
            // treated the same way.
            UserData.Get("START_PARAM", (res) => {
                if (res.Contains("TUTORIAL_PHASE"))
                {
                    tutorail_phase = res["TUTORIAL_PHASE"].ToString();
                    usage_areement_yes = res["USAGE_AGREEMENT"].ToString();
                }
                if (string.IsNullOrEmpty(tutorail_phase))
                {
                    tutorail_phase = "END";
                    usage_areement_yes = "YES";
                }
                if (usage_areement_yes.Equals("YES"))
                {
                    DLCStart();
                }
                else
                {
                    Singleton<PopupManager>.instance.show("Popup.StartStartPopUp_First");
                    GetText gt = new GetText("ui_start");
                    popupFirstLWF.SetText("text_title", gt["TITLE"].ToString());
                    popupFirstLWF.SetText("text_notify", gt["MESSAGE"].ToString());
                }
            }, null);
        }
    }   // GetTutorialDataAndAgreement

    // ダミー
    public void StartSceneErrorResponse(ResponseMessage response) {
    }

    //*******************************
    void startGame()
    {
        // GlobalObject.Init precedes AddDevice; the response path later reads GlobalObject.Config
        // in DLCStart.
        GlobalObject.Init();
        // Random.Range with int bounds excludes the upper one, so a voice folder from 101 to 153
        // is picked, e.g. "Sound/Voice/120/title".
        SoundManager.instance.playVoice("Sound/Voice/" + UnityEngine.Random.Range(101, 154) + "/title");
        AuthManager.AddDevice(GetTutorialDataAndAgreement);
    }
    void DLCStart()
    {
        // The starter package is always queued; for the tutorial, the story package is added too,
        // with an empty-version config entry created when none exists. Update then watches for
        // completion.
        DLCManager.setPackage("starter");
        if (tutorail_phase == "tutorial")
        {
            DLCManager.setPackage("story_9999999_01");
            if (GlobalObject.Config.packageList.ContainsKey("story_9999999_01") == false)
            {
                GlobalObject.Config.packageList["story_9999999_01"] = string.Empty;
            }
        }
        DLCManager.Start(null, null);
    }
    void e_startBT(UIEvent ev) {
        LWFManager.instance.SetPushedButton();
        startGame();
    }
    void e_inheritingBT(UIEvent ev) {
        LWFManager.instance.SetPushedButton();

        PopupManager.instance.show("Popup.StartStartPopUp_S", gameObject);
        popup_s.lwf.SearchMovieInstance("popupSMC").GotoAndStop(1);
        GetText gt = new GetText("ui_start");
        popup_s.SetText("text_notify", gt["MIGRATE_NOTIFY"].ToString());
    }

    void e_registBT(UIEvent ev) {
        LWFManager.instance.SetPushedButton();

        // An empty code or one shorter than six characters gets an error popup instead of a
        // request; for example "12345" is rejected and "123456" is sent.
        if (string.IsNullOrEmpty(code) || (code != null && code.Length < MIGRATECODE_LENGTH)){
            textDict = new GetText("error_messages");
            PopupManager.instance.hide("Popup.StartStartPopUp_S");
            PopupManager.instance.showErrorPopup(textDict["error_migratecode_length"].ToString());
        } else {
            AuthManager.MigrateDevice(code, MigrateResponse, MigrateErrorResponse);
        }
    }

    public void MigrateResponse() {
        PopupManager.instance.hide("Popup.StartStartPopUp_S");
        // After migration the device is verified again, and success leads to startGame, the same
        // path the start button takes.
        AuthManager.Verify(MigrateDeviceVerifyResponse, StartSceneErrorResponse);
    }

    public void MigrateDeviceVerifyResponse(ResponseMessage response) {
        startGame();
    }

    public void MigrateErrorResponse(ResponseMessage response) {
        PopupManager.instance.hide("Popup.StartStartPopUp_S");
        // Shows the server's exception_message text as the error.
        PopupManager.instance.showErrorPopup(response.json["exception_message"].ToString());
    }


    void e_editBT(UIEvent ev) {
        LWFManager.instance.SetPushedButton();

        // Switches the popup movie to frame 2 before the keyboard opens; the keyboard callback's
        // second argument becomes code and is shown in the input field.
        popup_s.lwf.SearchMovieInstance("popupSMC").GotoAndStop(2);
        KeyboardManager.instance.OpenKeyboard((arg1, arg2) => {
            code = arg2;
            popup_s.SetText("text_input", arg2);
        }, string.Empty, TouchScreenKeyboardType.Default, false, false, false, false);
    }


    void setText_PopupL(string text , int size )
    {
        // The whole text is one scroll item, drawn by TextParts inside a fixed rect 865 wide
        // starting at x -435; resetScrollSize recomputes the scroll extent once the content is
        // set.
        List<string> textParts = new List<string>();
        textParts.Add(text);
        var script = ScrollParts.setScroll(scrollGameObject, textParts, (item, uiParts) => {
            TextParts textUiParts = uiParts as TextParts;
            textUiParts.setText(item, size, new Rect(-435, 0, 865, 0), 1f);
        });

        script.resetScrollSize();
    }

    public void FailedCallback(ResponseMessage response) {
    }

    void e_rulesBT(UIEvent ev) {
        LWFManager.instance.SetPushedButton();

        Singleton<PopupManager>.instance.show("Popup.StartStartPopUp_L");
        popup_l.lwf.SearchMovieInstance("popupLMC").GotoAndStop(1);
        // The first open shows blank text and fetches it, and UsageAreementResponse then caches
        // and redraws it; later opens reuse the cache.
        if (string.IsNullOrEmpty(usage_agreement))
        {
            setText_PopupL(string.Empty, 24);
            HTTP.RequestMessage bulk = RequestManager.API.get("/data/usage_agreement");
            bulk.Send(UsageAreementResponse, FailedCallback);
        }
        else
        {
            setText_PopupL(usage_agreement, 24);
        }
    }

    public void UsageAreementResponse(HTTP.ResponseMessage response) {
        usage_agreement = response.data["usage_agreement"].ToString();
        setText_PopupL(usage_agreement, 24);
    }

    void e_privacyPolicyBT(UIEvent ev) {
        LWFManager.instance.SetPushedButton();
        Logger.debug("in e_privacyPolicyBT", new object[0]);
        Singleton<PopupManager>.instance.show("Popup.StartStartPopUp_L");
        popup_l.lwf.SearchMovieInstance("popupLMC").GotoAndStop(2);
        // Unlike the rules popup, no blank text is set before the fetch and no failure callback is
        // given.
        if (string.IsNullOrEmpty(privacy_policy))
        {
            HTTP.RequestMessage bulk = RequestManager.API.get("/data/privacy_policy");
            bulk.Send(PrivacyPolicytResponse, null);
        }
        else
        {
            setText_PopupL(privacy_policy, 24);
        }
    }

    public void PrivacyPolicytResponse(HTTP.ResponseMessage response) {
        privacy_policy = response.data["privacy_policy"].ToString();
        setText_PopupL(privacy_policy, 24);
    }
  	public void UIReceiverReset() 
  	{
	}

  	public GameObject getDelegateUIReceiver() 
  	{
        return null;
  	}
    void e_notAgreementBT(UIEvent ev)
    {
        // Only tap or long-press events act; any other event type returns here.
        if (!ev.singleTapEventp() && !ev.longPressEventp()) return;

        LWFManager.instance.SetPushedButton();
        // Declining only hides the popup; nothing is saved and the download does not start.
        Singleton<PopupManager>.instance.hide("Popup.StartStartPopUp_First");
    }
    void e_agreementBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp()) return;

        LWFManager.instance.SetPushedButton();
        usage_areement_yes = "YES";
        string key = "START_PARAM";
        var val = new Dictionary<string, object>();
        val.Add("TUTORIAL_PHASE", tutorail_phase);
        val.Add("USAGE_AGREEMENT", usage_areement_yes);

        // DLCStart waits for the save callback, so the agreement is stored before downloading
        // begins.
        UserData.Set(key, val,(res)=> {
            DLCStart();
        }, null);
        
    }
    void e_readBT(UIEvent ev)
    {
        // Same event filter, followed by the same steps as e_rulesBT.
        if (!ev.singleTapEventp() && !ev.longPressEventp()) return;

        LWFManager.instance.SetPushedButton();
        Singleton<PopupManager>.instance.show("Popup.StartStartPopUp_L");
        popup_l.lwf.SearchMovieInstance("popupLMC").GotoAndStop(1);
        if (string.IsNullOrEmpty(usage_agreement))
        {
            setText_PopupL(string.Empty, 24);
            HTTP.RequestMessage bulk = RequestManager.API.get("/data/usage_agreement");
            bulk.Send(UsageAreementResponse, FailedCallback);
        }
        else
        {
            setText_PopupL(usage_agreement, 24);
        }
    }
}
//EOF
