/*
 * Plays a scripted story scene by scene. startTo downloads a content package, ShowStory fetches
 * the script for the card and rank, StoryFrame.SetStoryText parses it into StorySceneBase scenes
 * and starts texture preloads, and ILoadTexture waits for those loads before drawing the first
 * scene. Later scenes are drawn one per tap or by the auto coroutine, and both advance the same
 * StoryFrame cursor that the backlog also reads. The StoryPerson copies stored in each scene share
 * a per-slot PersonBase, which owns any Live2D model. When the scenes run out or the user skips,
 * execStopStory stops audio, may post a read flag and leaves the scene.
 */
using UnityEngine;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

public class StoryPlayerScene :SceneBase , UIReceiver
{
    /// <summary>
    /// Number of character slots. The chara1–chara7 script commands, the LWF character movies and
    /// every Persons and personBases array are sized by it, so slot indexes run from 0 to 6.
    /// </summary>
    const int PERSON_LIMIT = 7;

    /// <summary>
    /// True while the auto-advance coroutine runs. Tapping next or menu clears it and stops the
    /// coroutine, and the screen sleep timeout is switched together with it.
    /// </summary>
    bool m_isAuto = false;
    GameObject scrollArea;
    GetText messageDict;
    GetText textDict;
    private bool finishedDlc = false;
    private bool isDebug = false;


    /// <summary>
    /// Count of texture loads started by ExecuteLoadTexture whose callbacks have not yet fired.
    /// ILoadTexture waits for it to fall back to zero before it shows the first scene.
    /// </summary>
    internal int m_textureLoadCounter = 0;
    /// <summary>
    /// One attached LWF movie per character slot. They are created in setInitialState and handed to
    /// StoryFrame, so scene rendering draws slot i into m_charaMovies[i].
    /// </summary>
    LWF.Movie[] m_charaMovies = new LWF.Movie[PERSON_LIMIT];
    /// <summary>
    /// Textures returned by the async loads, kept so UnloadTextures can release them. The path list
    /// below is checked so the same path is never requested twice.
    /// </summary>
    internal List<Texture2D> m_texture2DList = new List<Texture2D>();
    internal List<String> m_texturePathList = new List<String>();
    StoryFrame m_storyFrame = new StoryFrame();

    public string card_id = string.Empty;
    public string rank_id = string.Empty;
    public LWFParts lwfParts;
    /// <summary>
    /// Starts true and is lowered only through the third startTo argument, so a debug run with no
    /// arguments never posts a read flag in execStopStory.
    /// </summary>
    private bool alreadyRead = true;
    public bool is_tutorial = false;
    public bool is_scenarioquest = false;

    /// <summary>
    /// Optional fourth startTo argument. When set, leaving the story switches to this scene instead
    /// of going back to the previous one.
    /// </summary>
    private string changeSceneName = null;
    /// <summary>
    /// Filled lazily by createTransparentTexture and drawn over the face part when a Live2D model
    /// supplies the whole character image.
    /// </summary>
    public Texture transparentTexture = null;

    // スクロール表示時
    public void UIReceiverReset()
    {
    }
    public GameObject getDelegateUIReceiver()
    {
        return null;
    }
    
    /// <summary>
    /// The ?? keeps existing text dictionaries if Init runs again. setInitialState must come after
    /// scrollArea is found, because it deactivates the scroll area.
    /// </summary>
    public override void Init()
    {
        base.Init();

        scrollArea = GameObject.Find("ScrollArea");

        messageDict = messageDict ?? new GetText("messages");
        textDict = textDict ?? new GetText("ui_story");
        setInitialState();
        DLCManager.Init();
    }

    /// <summary>
    /// Expects the args card id, rank id, a bool already-read flag and an optional target scene
    /// name; any non-empty args array must therefore hold at least three entries. With no args the
    /// scene runs in debug mode on whatever card_id and rank_id already hold, and the global menu
    /// is disabled.
    /// </summary>
    public override void startTo(params object[] args)
    {
        resetRecivers(this.gameObject);
        Singleton<SceneManager>.instance.EnableHardKey();

        if (null != args && args.Length > 0)
        {
            card_id = args[0].ToString();
            rank_id = args[1].ToString();
            alreadyRead = (bool)args[2];
            if (args.Length >= 4)
            {
                changeSceneName = args[3].ToString();
            }
        } else {
            isDebug = true;
            Singleton<SceneManager>.instance.disableGlobalMenu();
        }
        
        // Example: card_id "101" and rank_id "2" give "story_101_02". The "_0" is literal, so a
        // two-digit rank such as "12" gives "story_101_012".
        string packageName = "story_" + card_id + "_0" + rank_id;

        // Adds the package name with an empty value only when it is absent, leaving an existing
        // entry untouched.
        if (!GlobalObject.Config.packageList.ContainsKey(packageName))
        {
            GlobalObject.Config.packageList[packageName] = string.Empty;
        }

        finishedDlc = false;
        DLCManager.Init();
        DLCManager.setPackage(packageName);
        DLCManager.LoadingColor(Color.black);
        Singleton<SceneManager>.instance.DisableHardKey();
        // The success callback runs whatever bool it receives. It marks the download finished,
        // which unlocks e_nextBT, shows the large black loading screen and calls ShowStory;
        // ILoadTexture removes that loading screen later. On failure, backTo(false) binds to the
        // private bool overload and returns to the previous scene.
        DLCManager.Start((bool sucssess) => {
            finishedDlc = true;

            Singleton<LoadingManager>.instance.StartLoading(LOADING_TYPE.LOADING_LARGE, Color.black, this);
            ShowStory();

            Singleton<SceneManager>.instance.EnableHardKey();
        }, () => {
            backTo(false);
        });

        lwfParts.setTouchPlaySE( "nextBT", false );
        is_tutorial = false;
        // Card ids that begin with "9" mark a tutorial story and those that begin with "8" a
        // scenario-quest story. These flags decide the end animation, whether the menu appears,
        // and which read API execStopStory posts.
        if (card_id.StartsWith("9"))
        {
            is_tutorial = true;
        }
        is_scenarioquest = false;
        if (card_id.StartsWith("8"))
        {
            is_scenarioquest = true;
        }
    }

    public override void backTo(params object[] args)
    {

    }

    public override void UnloadTexture()
    {
        m_storyFrame.cleanTexture();
        base.UnloadTexture();
    }

    /// <summary>
    /// Only when the inherited is_enable_destroy flag is set does disabling destroy this object and
    /// release the Live2D objects of every slot.
    /// </summary>
    public void OnDisable()
    {
        if (is_enable_destroy) {
            GameObject.Destroy(this.gameObject);
            m_storyFrame.cleanup();
        }
    }

    /// <summary>
    /// Does nothing when card_id is empty. Otherwise it fetches the script for the card and rank,
    /// parses it into scenes (which also starts the texture loads) and starts ILoadTexture by name,
    /// which waits for those loads.
    /// </summary>
    public void ShowStory()
    {
        string text = string.Empty;
        if (this.card_id == null || this.card_id.Length ==0)
        {
            return;
        }

        var request = HTTP.RequestManager.API.get("/api/story/text/" + card_id + "/" + rank_id);
        request.Send((responce) =>
        {
            // The data field of the response holds the script. Trimming removes leading and
            // trailing whitespace, so the first and last blocks carry no stray blank text lines.
            text = responce.data["data"].ToString();
            m_storyFrame.SetStoryText(this, m_charaMovies, text.Trim());
            StartCoroutine("ILoadTexture");
        });
    }

    /// <summary>
    /// Attaches one charaContainer movie per slot, named charaContainer0 to charaContainer6, and
    /// keeps each hidden until a scene draws that slot. The wrapper is moved to the horizontal
    /// centre and bottom of the LWF stage, and the 150-unit position shifts in
    /// StorySceneBase.Render are applied on top of that.
    /// </summary>
    void setInitialState()
    {
        LWF.Movie _container = MC("charaContainerWrap");
        for (int i = 0; i < m_charaMovies.Length; i++)
        {
            m_charaMovies[i] = _container.AttachMovie("charaContainer", "charaContainer" + i);
            m_charaMovies[i].SetVisible(false);

        }
        _container.Move(Calc.LWFWidth / 2, Calc.LWFHeight);
        MC("charaContainer").SetVisible(false);
        MC("menuMC").SetVisible(false);
        MC("windowContainer").SetVisible(false);
        SetTexture("background", "Images/1x1transparent", null);
        scrollArea.SetActive(false);
    }
    /// <summary>
    /// Ends playback; isRead is true when the scenes ran out and false for a skip. Only a natural
    /// end of a story not yet read posts the read flag, and leaving the scene then happens in the
    /// response callback. Otherwise, outside debug mode, it leaves at once: back when no target
    /// scene is set, else changeScene to it. Hardware keys are disabled and textures unloaded right
    /// away in every case, before any response arrives.
    /// </summary>
    void execStopStory(bool isRead = false)
    {
        SoundManager sm = Singleton<SoundManager>.instance;
        sm.playBGMWithCrossFade(string.Empty);
        sm.stopSE();
        sm.stopVoice();
        if (isRead && !alreadyRead)
        {
            if (is_scenarioquest)
            {
                var request = HTTP.RequestManager.API.post("/api/scenarioquest/setread/");
                // Drops the first character of card_id, so "812" becomes episode 12. int.Parse
                // throws if the rest is not numeric.
                var storyId = int.Parse(card_id.Substring(1));
                request.SetData("episode_id", storyId);
                request.SetData("scenario_id", rank_id);
                request.Send((responce) => {
                    Singleton<SceneManager>.instance.changeScene(changeSceneName,  null, true, false, false);
                });
            } else {
                var request = HTTP.RequestManager.API.post("/api/story/read/");
                request.SetData("card_id", card_id);
                request.SetData("rank_id", rank_id);
                request.Send((responce) =>
                {
                    // A non-empty reward list holds the return until the reward popup is closed.
                    if (responce.data["reward_list"].ToList().Count > 0)
                    {
                        StartCoroutine(IPopupGerReward(isRead, responce.data["reward_list"]));
                    }
                    else
                    {
                        backTo(isRead);
                    }
                });
            }
        }
        // 元の画面に戻る処理
        else if (!isDebug)
        {
            if (string.IsNullOrEmpty(changeSceneName))
            {
                backTo(isRead);
            }
            else if (is_scenarioquest)
            {
                m_storyFrame.cleanTexture();
                Singleton<SceneManager>.instance.changeScene(changeSceneName, null, true, true, false);
            }
            else
            {
                m_storyFrame.cleanTexture();
                Singleton<SceneManager>.instance.changeScene(changeSceneName, null, true, true, false);
            }
        }
        Singleton<SceneManager>.instance.DisableHardKey();
        UnloadTextures();
    }

    /// <summary>
    /// Private overload. Calls to backTo with a single bool bind here rather than to the empty
    /// params override, and the read flag is passed on to the previous scene.
    /// </summary>
    void backTo(bool isRead)
    {
        Singleton<SceneManager>.instance.backScene(new object[] { isRead }, false);
    }

    /// <summary>
    /// Releases every texture loaded through ExecuteLoadTexture. It also clears the path list, so a
    /// later preload would request those textures again.
    /// </summary>
    void UnloadTextures()
    {
        foreach (var texture in m_texture2DList)
        {
            GlobalObject.Disk.UnloadTexture(texture);
        }
        m_texture2DList.Clear();
        m_texturePathList.Clear();
    }

    /// <summary>
    /// Handles the skip confirmation. It passes false, so the story is not marked read, and audio
    /// is stopped before the popup is hidden.
    /// </summary>
    void popupOKHandler(string button_name, PopupParts popup)
    {
        execStopStory(false);
        Singleton<PopupManager>.instance.hidePopup();
    }

    /// <summary>
    /// Auto-mode loop. It renders a scene, waits while any slot is still loading or playing its
    /// voice or a Live2D motion, then pads so each step lasts about three seconds.
    /// ElapsedMilliseconds / 1000 is integer division: a 1,500 ms wait counts as 1 second and gives
    /// a further 2-second pause, while a wait of 3 seconds or more adds no pause.
    /// </summary>
    IEnumerator execNextRender(){
        bool hasNext = true;
        while(hasNext)
        {
            hasNext = m_storyFrame.Render();
            System.Diagnostics.Stopwatch sw=new System.Diagnostics.Stopwatch();
            sw.Start();
            // When Render reports that no scenes remain, playback ends as read and the coroutine,
            // which was started by name, is stopped by name.
            if(!hasNext){
                execStopStory(true);
                StopCoroutine("execNextRender");
            }
            // Returns the scene drawn by the Render call just above, the one at the cursor minus
            // one.
            StorySceneBase scene = m_storyFrame.getPlayingScene();
            while(scene.speakingp() || scene.motionPlayingp())
            {
                yield return null;
            }
            sw.Stop();
            float timeDel = 3 - (sw.ElapsedMilliseconds / 1000);
            if(timeDel>0){
                yield return new WaitForSeconds(3 - (sw.ElapsedMilliseconds / 1000));
            }
        }
    }

    /// <summary>
    /// Polls every 0.33 seconds until every preload started by SetStoryText has completed. It then
    /// draws the first scene, removes the loading screen and shows the window. The menu appears
    /// only outside tutorials, and for scenario quests only when the story was already read.
    /// </summary>
    IEnumerator ILoadTexture()
    {
        while (m_textureLoadCounter > 0)
        {
            yield return new WaitForSeconds(0.33f);
        }

        m_storyFrame.Render();
        Singleton<LoadingManager>.instance.RemoveLoading(this);

        if(!this.is_tutorial){
            if(!this.is_scenarioquest || alreadyRead)
            {
                MC("menuMC").SetVisible(true);
            }
        }
        MC("windowContainer").SetVisible(true);
    }

    /// <summary>
    /// Waits a quarter second before showing the reward popup. Closing the popup returns to the
    /// previous scene with the read flag.
    /// </summary>
    private IEnumerator IPopupGerReward(bool isRead, JSON.JsonParse res)
    {
        yield return new WaitForSeconds(0.25f);
        Singleton<PopupManager>.instance.showGetRewardPopup(res, textDict["GIFT_TITLE"].ToString(), (string button_name, PopupParts popup) => {
            Singleton<PopupManager>.instance.hideGetRewardPopup();
            backTo(isRead);
        }, true);
    }

    // 次を表示するボタンがタップされた
    void e_nextBT(UIEvent ev)
    {
        // Taps are ignored until the package download callback has run.
        if (!finishedDlc)
        {
            return;
        }
        Singleton<LWFManager>.instance.SetPushedButton();
        lwfParts.lwfSearchMovieInstance("windowContainer").SetVisible(true);
        Singleton<SoundManager>.instance.stopVoice();
        // While auto mode runs, a tap only stops it and restores the system sleep timeout (-2 is
        // Unity's SleepTimeout.SystemSetting); it does not advance. Otherwise ForceExec runs
        // before the next scene is drawn, and running out of scenes ends the story as read.
        if (m_isAuto)
        {
            m_isAuto = false;
            Screen.sleepTimeout = -2;
            StopCoroutine("execNextRender");
        }
        else
        {
            lwfParts.lwfObject.lwf.ForceExec(null, null);
            bool hasNext = m_storyFrame.Render();
            if(!hasNext){
                execStopStory(true);
            }
        }
    }

    /// <summary>
    /// Stops auto mode the same way e_nextBT does. It then jumps the root movie to frame 2 with the
    /// backlog scroll hidden and the text window visible.
    /// </summary>
    void e_menuBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        if (m_isAuto)
        {
            m_isAuto = false;
            Screen.sleepTimeout = -2;
            StopCoroutine("execNextRender");
        }
        lwfParts.Root().GotoFrame(2);
        scrollArea.SetActive(false);
        lwfParts.lwfSearchMovieInstance("windowContainer").SetVisible(true);
    }
    /// <summary>
    /// Starts auto-advance. -1 is SleepTimeout.NeverSleep, so the screen stays on while
    /// execNextRender runs. Root frame 0 with the scroll hidden is the same state that the close
    /// and return buttons restore.
    /// </summary>
    void e_autoBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        m_isAuto = true;
        Screen.sleepTimeout = -1;
        lwfParts.Root().GotoFrame(0);
        scrollArea.SetActive(false);
        StartCoroutine("execNextRender");
    }
    void e_closeBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetCanceledButton();
        lwfParts.Root().GotoFrame(0);
        scrollArea.SetActive(false);
    }

    /// <summary>
    /// Asks for confirmation with a select-style popup. Only popupOKHandler is supplied, and it
    /// ends the story without marking it read.
    /// </summary>
    void e_skipBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();

        Singleton<PopupManager>.instance.showPopup(messageDict["message_is_stop"].ToString()
                                                   , Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT
                                                   , string.Empty
                                                   , popupOKHandler
                                                   , null);
    }

    void e_backlogBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        // Shows frame 3 with the scroll area and fills it only from scenes already displayed, not
        // from the whole script.
        lwfParts.Root().GotoFrame(3);
        this.scrollArea.SetActive(true);

        // バックログのスクロールにストーリーを大量に(5000件強)表示すると固まったので、読み込んでいるデータを表示
        StorySceneBase[] scenes = m_storyFrame.getBackLogScenes();
        List<StoryPlayerBackLogData> backLogs = new List<StoryPlayerBackLogData>();
        foreach (StorySceneBase scene in scenes)
        {
            // Each backlog entry carries the scene's speaker name, its text, its non-empty voice
            // ids and the dir value that e_soundPlayBT needs to rebuild voice paths.
            StoryPlayerBackLogData data = new StoryPlayerBackLogData();
            data.target = scene.name;
            data.comment = scene.text;
            data.voices = scene.getVoices();
            data.is_voice = data.voices.Count > 0;
            data.dir = scene.dir;
            backLogs.Add(data);
        }

        ScrollParts.setScroll(this.scrollArea
                            , backLogs
                            , (StoryPlayerBackLogData item, UIParts parts) => {
                StoryPlayerBackLogItem data = parts.gameObject.GetComponent<StoryPlayerBackLogItem>();
                if (data == null)
                {
                    return;
                }
                data.setItem(item);
            });

        // Scrolls to the bottom so the most recent scene is visible first.
        VScrollParts vScroll = this.scrollArea.GetComponent<VScrollParts>();
        vScroll.toBottom();
    }

    void e_returnBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        lwfParts.Root().GotoFrame(0);
        scrollArea.SetActive(false);
    }
    /// <summary>
    /// Replays the voices of one backlog entry with the same path layout as StoryPerson.playVoice:
    /// card id, then characters 4–5 of dir, then "voice_" and the id. Example: dir "abcd05" and
    /// voice "3" give "Story/Voice/&lt;card&gt;/05/voice_3", so dir must be at least six
    /// characters. Each voice starts with channel -1.
    /// </summary>
    void e_soundPlayBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();

        StoryPlayerBackLogItem item = ev.parts.gameObject.GetComponent<StoryPlayerBackLogItem>();

        SoundManager sm = Singleton<SoundManager>.instance;
        sm.stopVoice();

        StoryPlayerBackLogData data = item.data;
        String pathBase = "Story/Voice/" + this.card_id + "/" + data.dir.Substring(4,2) + "/voice_";
        foreach(String voice in data.voices)
        {
            sm.playVoice(pathBase + voice, -1);
        }
    }

    /// <summary>
    /// Hides the text window; the next tap on the next button makes it visible again.
    /// </summary>
    void e_windowOffBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        lwfParts.lwfSearchMovieInstance("windowContainer").SetVisible(false);
        lwfParts.Root().GotoFrame(0);
        scrollArea.SetActive(false);
    }

    /// <summary>
    /// Loads the 1x1 transparent image on the first call only; later calls keep that texture.
    /// </summary>
    public void createTransparentTexture()
    {
        if(transparentTexture == null)
        {
            transparentTexture = Resources.Load("images/1x1transparent") as Texture;
        }
    }



    /// <summary>
    /// Owns the Live2D objects for one character slot. Every StoryPerson copy of a slot points at
    /// the same PersonBase, so a model created during parsing is reused by all scenes for that
    /// slot, and cleanup here affects them all.
    /// </summary>
    class PersonBase{
        public Live2DModel l2dModel;
        public Live2DToTextureHelper l2dTextureHelper;
        public GameObject l2dObject;
        public int charNo;
        public int voiceChannel = -1;

        /// <summary>
        /// Releases the helper and the model, drops both references and destroys the model's
        /// GameObject. Because l2dObject becomes null, a later createLive2D builds a new model.
        /// </summary>
        public void cleanup(){
            if(l2dTextureHelper!=null){
                l2dTextureHelper.cleanup();
            }
            if(l2dModel != null){
                l2dModel.release();
            }
            l2dModel = null;
            l2dTextureHelper = null;

            if(l2dObject != null){
                GameObject.Destroy(l2dObject);
                l2dObject = null;
            }
        }

        /// <summary>
        /// Unlike cleanup, this unloads only the model's textures and keeps the model and its
        /// object.
        /// </summary>
        public void UnloadTexture(){
            if(l2dModel != null){
                l2dModel.unloadTextures();
            }
        }
    }

    /// <summary>
    /// Holds the parsed scenes and a cursor. SetStoryText fills the scenes from the script text,
    /// Render shows the scene at the cursor and moves it forward, and getPlayingScene and
    /// getBackLogScenes read only scenes behind the cursor.
    /// </summary>
    class StoryFrame
    {
        public List<StorySceneBase> scenes = new List<StorySceneBase>();
        /// <summary>
        /// One PersonBase per slot, replaced with fresh instances each time SetStoryText runs.
        /// </summary>
        public PersonBase[] personBases = new PersonBase[PERSON_LIMIT];

        int m_index = 0;
        StoryPlayerScene m_page;
        LWF.Movie[] m_movies;
        static Regex lineRegexp = new Regex("^(?<prefix>(#|@))\\s*((?<command>\\S+)\\s+(?<args>.*)|(?<command>\\S+)|)");

        public void cleanup(){
            for(int i=0; i<personBases.Length; ++i){
                if(personBases[i] != null){
                    personBases[i].cleanup();
                }
            }
        }

        public void cleanTexture(){
            for(int i=0; i<personBases.Length; ++i){
                if(personBases[i] != null){
                    personBases[i].UnloadTexture();
                }
            }
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Returns "#" or "@" with command and args filled, or null for a plain text line. A bare
        /// "#" returns "#" with an empty command, which matches no switch case.
        /// </summary>
        string lineParser(string line , ref string command, ref string args)
        {

            Match match = lineRegexp.Match(line);
            if (match.Success)
            {
                command = match.Groups["command"].Value;
                args = match.Groups["args"].Value;
                return match.Groups["prefix"].Value;
            }
            else
            {
                return null;
            }
        }

        // データからシーン生成
        public void SetStoryText(StoryPlayerScene page, LWF.Movie[] movies, String text)
        {
            // Splits the text into blocks at blank lines ("\n\n") and turns each block into one
            // scene. The speaker name, the dir and each slot's person fields carry over between
            // blocks, so a character keeps its face, pos and body until a later block changes
            // them. nextPageSetup resets the per-page fields after every block.
            m_index = 0;
            m_page = page;
            m_movies = movies;
            string nextName = string.Empty;
            string nextDir = string.Empty;
            scenes.Clear();

            // Working templates for the seven slots. Each template gets a fresh PersonBase, which
            // also replaces the entry in personBases.
            StoryPerson[] persons = new StoryPerson[PERSON_LIMIT];
            for (int i = 0; i < persons.Length; i++)
            {
                personBases[i] = new PersonBase();
                personBases[i].charNo = i;
                persons[i] = new StoryPerson();
                persons[i].personBase = personBases[i];
            }

            // Declared outside the block loop, so once any block contains #ChangeCharactor, every
            // later block also takes the slot-count branch below.
            var isChangeCharactor = false;
            foreach (String block in text.Split(new String[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                StringBuilder nextText = new StringBuilder();
                // Each block starts out addressing slot 0. cc counts the slot switches, or a first
                // #id, made in this block and decides which Persons entry receives the per-line
                // snapshots.
                StoryPerson person = persons[0];
                int cc = 0;
                StorySceneBase scene = new StorySceneBase();
                scene.block = block;


                foreach (String line in block.Split('\n'))
                {
                    string args = null;
                    string command = null;
                    String prefix = lineParser(line, ref command, ref args);
                    if (prefix == "@")
                    {
                        nextName = command;
                    }
                    else if (prefix == "#")
                    {
                        switch (command)
                        {
                            // 立ち絵
                            case "id":
                                {
                                    // The first #id in a block counts as one slot in use even
                                    // without a #charaN line.
                                    if (cc == 0)
                                    {
                                        cc++;
                                    }
                                    person.card_id = args;
                                    // The first three characters of the id are parsed as the
                                    // character master id. If that character is flagged is_live2d,
                                    // the slot's Live2D model is created (once per PersonBase) and
                                    // enabled. Example: id "1010305" gives master id 101.
                                    var apprise_id = person.card_id.Substring(0, 3);
                                    var charactor = MCharactor.Get(Int32.Parse(apprise_id));
                                    if(charactor.Data["is_live2d"].ToBoolean())
                                    {
                                        person.createLive2D(apprise_id);
                                        page.createTransparentTexture();
                                        person.isLive2dEnable = true;
                                    }

                                    break;
                                }
                            // live2D
                            case "live2d":
                                {
                                    person.createLive2D(args);
                                    page.createTransparentTexture();
                                    person.isLive2dEnable = true;
                                    break;
                                }
                            case "enablelive2d":
                                {
                                    person.isLive2dEnable = true;
                                    break;
                                }
                            case "disablelive2d":
                                {
                                    person.isLive2dEnable = false;
                                    break;
                                }
                            case "startmotion":
                                {
                                    // Expects exactly two space-separated values, a motion tag and
                                    // an index. A non-numeric index is logged, motionNo stays
                                    // unchanged, and the motion is still flagged to start. Any
                                    // other count of values is only logged.
                                    string[] _a = args.Split(' ');
                                    if (_a.Length == 2)
                                    {
                                        person.isMotionStart = true;
                                        person.motionTag = _a[0];
                                        try{
                                            person.motionNo = int.Parse(_a[1]);
                                        }catch(System.Exception _e){
                                            Debug.Log(" == story # " + _e.StackTrace);
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log(" == story # live2d motion args error ==");
                                    }

                                    break;
                                }
                            case "se":
                                {
                                    scene.se = args;
                                    break;
                                }
                            case "dir":
                                {
                                    // dir and @ names go into variables that outlive the block, so
                                    // they apply to this scene and later ones until replaced. se,
                                    // bgm and background apply only to this scene.
                                    nextDir = args;
                                    break;
                                }
                            case "bgm":
                                {
                                    scene.bgm = args;
                                    break;
                                }
                            case "body":
                                {
                                    person.body = args;
                                    break;
                                }
                            case "voice":
                                {
                                    person.voice = args;
                                    break;
                                }
                            case "background":
                                {
                                    scene.background = args;
                                    break;
                                }
                            // ==================
                            // 移動演出
                            // ==================
                            case "vanish":
                                {
                                    person.moveEffect = StoryMoveEffect.Invisible;
                                    break;
                                }
                            case "stay":
                                {
                                    person.moveEffect = StoryMoveEffect.Stay;
                                    break;
                                }
                            case "rightout":
                                {
                                    person.moveEffect = StoryMoveEffect.RightOut;
                                    break;
                                }
                            case "leftout":
                                {
                                    person.moveEffect = StoryMoveEffect.LeftOut;
                                    break;
                                }
                            case "rightin":
                                {
                                    person.moveEffect = StoryMoveEffect.RightIn;
                                    break;
                                }
                            case "leftin":
                                {
                                    person.moveEffect = StoryMoveEffect.LeftIn;
                                    break;
                                }
                            case "scaleup":
                                {
                                    person.moveEffect = StoryMoveEffect.ScaleUp;
                                    break;
                                }
                            case "scaledown":
                                {
                                    person.moveEffect = StoryMoveEffect.ScaleDown;
                                    break;
                                }
                            case "jump":
                                {
                                    person.moveEffect = StoryMoveEffect.Jump;
                                    break;
                                }
                            case "right1":
                                {
                                    person.moveEffect = StoryMoveEffect.MoveR1;
                                    break;
                                }
                            case "right2":
                                {
                                    person.moveEffect = StoryMoveEffect.MoveR2;
                                    break;
                                }
                            case "left1":
                                {
                                    person.moveEffect = StoryMoveEffect.MoveL1;
                                    break;
                                }
                            case "left2":
                                {
                                    person.moveEffect = StoryMoveEffect.MoveL2;
                                    break;
                                }
                            case "shake":
                                {
                                    scene.isShakeEffect = true;
                                    break;
                                }
                            // ==================
                            // フェード
                            // ==================
                            case "eventin":
                                {
                                    scene.fadeEffect = StoryFadeEffect.EventIn;
                                    break;
                                }
                            case "eventout":
                                {
                                    scene.fadeEffect = StoryFadeEffect.EventOut;
                                    break;
                                }
                            case "blackfadein50":
                                {
                                    scene.fadeEffect = StoryFadeEffect.BrackFadeIn50;
                                    break;
                                }
                            case "whitefadein50":
                                {
                                    scene.fadeEffect = StoryFadeEffect.WhiteFadeIn50;
                                    break;
                                }
                            case "blackfadeout50":
                                {
                                    scene.fadeEffect = StoryFadeEffect.BrackFadeOut50;
                                    break;
                                }
                            case "whitefadeout50":
                                {
                                    scene.fadeEffect = StoryFadeEffect.WhiteFadeOut50;
                                    break;
                                }
                            case "blackfadein100":
                                {
                                    scene.fadeEffect = StoryFadeEffect.BrackFadeIn100;
                                    break;
                                }
                            case "whitefadein100":
                                {
                                    scene.fadeEffect = StoryFadeEffect.WhiteFadeIn100;
                                    break;
                                }
                            case "blackfadeout100":
                                {
                                    scene.fadeEffect = StoryFadeEffect.BrackFadeOut100;
                                    break;
                                }
                            case "whitefadeout100":
                                {
                                    scene.fadeEffect = StoryFadeEffect.WhiteFadeOut100;
                                    break;
                                }
                            case "blackfadeinlong":
                                {
                                    scene.fadeEffect = StoryFadeEffect.BrackFadeInLong;
                                    break;
                                }
                            case "blackfadeoutlong":
                                {
                                    scene.fadeEffect = StoryFadeEffect.BrackFadeOutLong;
                                    break;
                                }
                            case "whitefadeinlong":
                                {
                                    scene.fadeEffect = StoryFadeEffect.WhiteFadeInLong;
                                    break;
                                }
                            case "whitefadeoutlong":
                                {
                                    scene.fadeEffect = StoryFadeEffect.WhiteFadeOutLong;
                                    break;
                                }
                            case "fadein":
                                {
                                    scene.fadeEffect = StoryFadeEffect.FadeIn;
                                    break;
                                }
                            // ==================
                            // 立ち位置
                            // ==================
                            case "pos1":
                                {
                                    person.pos = 1;
                                    break;
                                }
                            case "pos2":
                                {
                                    person.pos = 2;
                                    break;
                                }
                            case "pos3":
                                {
                                    person.pos = 3;
                                    break;
                                }
                            case "pos4":
                                {
                                    person.pos = 4;
                                    break;
                                }
                            case "pos5":
                                {
                                    person.pos = 5;
                                    break;
                                }
                            // ==================
                            // キャラ切り替え
                            // ==================
                            case "chara1":
                                {
                                    // #chara1 switches to slot 0 without counting, while #chara2
                                    // to #chara7 each add one to cc, so cc follows the number of
                                    // switches, not the slot index. Example: if "#chara3" is the
                                    // block's first switch, cc becomes 1 and the snapshot goes to
                                    // Persons[0], although the template is slot 2.
                                    person = persons[0];
                                    break;
                                }
                            case "chara2":
                                {
                                    cc++;
                                    person = persons[1];
                                    break;
                                }
                            case "chara3":
                                {
                                    cc++;
                                    person = persons[2];
                                    break;
                                }
                            case "chara4":
                                {
                                    cc++;
                                    person = persons[3];
                                    break;
                                }
                            case "chara5":
                                {
                                    cc++;
                                    person = persons[4];
                                    break;
                                }
                            case "chara6":
                                {
                                    cc++;
                                    person = persons[5];
                                    break;
                                }
                            case "chara7":
                                {
                                    cc++;
                                    person = persons[6];
                                    break;
                                }
                            // ==================
                            // 表情切り替え
                            // ==================
                            case "normal":
                            case "cry":
                            case "surprised":
                            case "smile":
                            case "happy":
                            case "unhappy":
                            case "normal-c":
                            case "cry-c":
                            case "surprised-c":
                            case "smile-c":
                            case "happy-c":
                            case "unhappy-c":
                            case "normal-t":
                            case "cry-t":
                            case "surprised-t":
                            case "smile-t":
                            case "happy-t":
                            case "unhappy-t":
                                {
                                    // The command itself is stored as the face name. It builds the
                                    // face image path, and for Live2D slots changeFace uses it as
                                    // a motion tag.
                                    person.isFaceChange = true;
                                    person.face = command;
                                    break;
                                }

                            case "ChangeCharactor":
                            {
                                // Makes this block and every later block keep only the cc-based
                                // per-line snapshots.
                                isChangeCharactor = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Every line that is not a # or @ command becomes dialogue text, with a
                        // line break appended.
                        nextText.AppendLine(line);
                    }
                    // After every line the current template is copied into Persons[cc - 1], so the
                    // block's last line decides the snapshot. These snapshots survive only in the
                    // ChangeCharactor branch.
                    if (cc > 0)
                    {
                        scene.Persons[cc - 1] = person.Copy();
                    }
                }
                scene.name = nextName;
                scene.dir = nextDir;
                scene.text = nextText.ToString();

                // With ChangeCharactor set, slots from cc up to 6 get blank persons with new
                // PersonBase objects and an empty card_id, so they are not drawn. Without it,
                // every slot becomes a copy of its template, which overwrites the per-line
                // snapshots.
                if(isChangeCharactor)
                {
                    for (int i = cc; i < PERSON_LIMIT; i ++)
                    {
                        var pb = new PersonBase();
                        pb.charNo = i;

                        StoryPerson p = new StoryPerson();
                        p.personBase = pb;

                        scene.Persons[i] = p;
                    }
                }
                else
                {
                    for (int i = 0; i < PERSON_LIMIT; i++)
                    {
                        scene.Persons[i] = persons[i].Copy();
                    }
                }

                // A block with no text lines creates no scene, but its commands still update the
                // templates and the carried name and dir, so it acts as setup for the next text
                // block. Only kept scenes preload textures.
                if (scene.text != string.Empty)
                {
                    scene.PreLoadTextures(m_page);
                    scenes.Add(scene);
                }
                // Resets the per-page fields after every block, kept or not, so a voice, motion or
                // face change in a text-less block does not carry into the next scene.
                for (int i = 0; i < persons.Length; i++)
                {
                    persons[i].nextPageSetup();
                }
            }
        }

        // シーン開始
        // シーンすべて終了した場合はfalseを返す。
        public bool Render()
        {
            // Once the cursor is past the last scene, this returns false without drawing, and
            // callers treat that as the end of the story. Example with 3 scenes: the first two
            // calls draw scenes 0 and 1, the third plays the end handling for scene 2 as the last
            // one, and the fourth returns false.
            if (m_index >= scenes.Count)
            {
                return false;
            }
            if (m_index == scenes.Count - 1)
            {
                Singleton<SoundManager>.instance.stopVoice();
            }
            scenes[m_index].Render(m_page, m_movies, m_index == scenes.Count - 1);
            m_index++;
            return true;
        }

        public StorySceneBase getPlayingScene()
        {
            // Valid only after at least one Render; with the cursor at 0 this indexes -1 and
            // throws.
            return scenes[m_index - 1];
        }

        public StorySceneBase[] getBackLogScenes()
        {
            // Copies only the scenes already rendered, in order, including the last one once its
            // end handling has played.
            StorySceneBase[] ret = new StorySceneBase[m_index];
            scenes.CopyTo(0, ret, 0, m_index);
            return ret;
        }

        /// <summary>
        /// Joins the debug lines of all scenes, one per line.
        /// </summary>
        public string DebugString(){
            StringBuilder sb = new StringBuilder();
            foreach(StorySceneBase s in scenes){
                sb.AppendLine(s.DebugString());
            }
            return sb.ToString();
        }
    }
    
    /// <summary>
    /// Set per person by the move commands and reset to None by nextPageSetup.
    /// StorySceneBase.Render maps each value except None to a named label on the character movie.
    /// </summary>
    enum StoryMoveEffect
    {
        None = 0,
        Stay = 1,
        LeftIn = 2,
        RightIn = 3,
        LeftOut = 4,
        RightOut = 5,
        Invisible = 6,
        ScaleUp = 7,
        ScaleDown = 8,
        Jump = 9,
        MoveR1 = 10,
        MoveR2 = 11,
        MoveL1 = 12,
        MoveL2 = 13,
    }

    /// <summary>
    /// StorySceneBase.Render maps the 50%, 100%, long and FadeIn values to labels on the
    /// fadeContainer movie.
    /// </summary>
    enum StoryFadeEffect
    {
        None = 0,
        BrackFade = 1,
        WhiteFade = 2,
        Fade = 3,
        EventIn = 4,
        EventOut = 5,
        WhiteFadeIn50 = 6,
        WhiteFadeOut50 = 7,
        BrackFadeIn50 = 8,
        BrackFadeOut50 = 9,
        WhiteFadeIn100 = 10,
        WhiteFadeOut100 = 11,
        BrackFadeIn100 = 12,
        BrackFadeOut100 = 13,
        BrackFadeInLong = 14,
        BrackFadeOutLong = 15,
        WhiteFadeInLong = 16,
        WhiteFadeOutLong = 17,
        FadeIn = 18,
    }

    /// <summary>
    /// Per-slot character state for one scene. The parser keeps one mutable template per slot and
    /// stores copies in each scene. Copies share the slot's PersonBase, so the Live2D model and the
    /// voice channel are shared, while face, pos, body and effects belong to each scene.
    /// </summary>
    class StoryPerson
    {   
        private static int defaultMotionPriority = 2;
        public string card_id = string.Empty;
        public string face = "normal";
        public string body = string.Empty;
        /// <summary>
        /// The #pos commands set pos from 1 to 5. Both fields start at 3, so a slot's first
        /// appearance has no position shift unless a #posN changes it.
        /// </summary>
        public int pos = 3;
        public int beforePos = 3;
        public StoryMoveEffect moveEffect;
        public string voice = null;

        public bool isLive2dEnable = false;
        public bool isFaceChange = false;
        public bool isMotionStart = false;
        public string motionTag = null;
        public int motionNo = 0;
        
        public PersonBase personBase;
        /// <summary>
        /// True from the start of a voice load until its clip callback runs. speakingp reports
        /// speaking during that time, so auto mode waits for the clip.
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// Motion queue entry number delivered by the model's startMotion callback; motionPlayingp
        /// asks the model about this entry.
        /// </summary>
        private int motionQueueEntNo;
        private int charactor_id;
        private int body_type;

        /// <summary>
        /// Copies only the public fields. isLoading, motionQueueEntNo, charactor_id and body_type
        /// start at their defaults in the copy, so ChangeBody on a copy compares against body type
        /// 0 until it loads a body.
        /// </summary>
        public StoryPerson Copy()
        {
            return new StoryPerson
            {
               personBase = this.personBase,

                card_id = this.card_id,
                face = this.face,
                body = this.body,
                pos = this.pos,
                beforePos = this.beforePos,
                moveEffect = this.moveEffect,
                voice = this.voice,

                isLive2dEnable = this.isLive2dEnable,
                isFaceChange = this.isFaceChange,
                isMotionStart = this.isMotionStart,
                motionTag = this.motionTag,
                motionNo = this.motionNo,
            };
        }

        /// <summary>
        /// Called after each block. It clears one-shot effects so they fire in one scene only, and
        /// records pos as beforePos so the next scene's shift is measured from here. Example: pos 3
        /// followed by #pos5 in the next block gives a two-step shift in that scene and no shift in
        /// the one after.
        /// </summary>
        public void nextPageSetup()
        {
            this.moveEffect = StoryMoveEffect.None;
            this.beforePos = this.pos;
            this.voice = null;
            this.isFaceChange = false;
            this.isMotionStart = false;
        }

        /// <summary>
        /// Returns at once if the slot already has a model object. Otherwise it parses id as the
        /// character id, uses the master plane size when it is positive (else 720) and loads body
        /// type 1. The model renders through a 1024×1024 helper set up with "Other" plus 16 minus
        /// the slot number, e.g. slot 0 gives "Other16" and slot 6 gives "Other10". The model,
        /// helper and object are stored on PersonBase.
        /// </summary>
        public void createLive2D(string id)
        {
            // 生成済みの場合
            if( this.personBase.l2dObject != null)
            {
                return;
            }

            GameObject _live2DObj = new GameObject("live2D#"+id);
            Live2DModel _live2d = _live2DObj.AddComponent<Live2DModel>();
            this.charactor_id = Int32.Parse(id);
            int _planeSize = 720;
            var _charactor = MCharactor.Get(this.charactor_id);
            if (_charactor.Data["live2d_plane_size"].ToInt() > 0)
            {
                _planeSize = _charactor.Data["live2d_plane_size"].ToInt();
            }
            _live2d.setPlane(_planeSize, _planeSize);
            _live2d.isAcceleration = false;
            _live2d.isEyeTarget = false;
            this.body_type = 1;
            if (_live2d.isInitialized())
            {
                _live2d.release();
            }
            _live2d.load(this.charactor_id, this.body_type);
            Live2DToTextureHelper _live2dTexHelper = new Live2DToTextureHelper();
            _live2dTexHelper.setup(_live2d, 1024, 1024, "Other"+(16-this.personBase.charNo));
            this.personBase.l2dModel = _live2d;
            this.personBase.l2dTextureHelper = _live2dTexHelper;
            this.personBase.l2dObject = _live2DObj;
        }

        // ActionLive2D
        public void ChangeBody()
        {

            // Needs an enabled Live2D model and a non-empty body. Characters 3–4 of body give a
            // number that is halved upward into a body type, and characters 0–2 give the character
            // id. The model reloads only when the type differs from the stored one. Example: body
            // "12305" gives "05", (5 + 1) / 2 = 3, and id 123. A body shorter than five characters
            // throws.
            if ( ! this.live2dEnablep() || String.IsNullOrEmpty(this.body) ) {
                return;
            }

            string _sBodyType = this.body.Substring(3, 2);
            int _bodyType = int.Parse(_sBodyType);
            _bodyType = (_bodyType + 1) / 2;


            if( _bodyType != this.body_type ){
                string _sCharID = this.body.Substring(0, 3);
                this.body_type = _bodyType;
                this.personBase.l2dModel.load(int.Parse(_sCharID),this.body_type);
            }
        }

        /// <summary>
        /// Loads the clip asynchronously from "Story/Voice/" + page id + "/" + characters 4–5 of
        /// dir + "/voice_" + voice, with ".mp3" passed as the extension. It plays through the
        /// Live2D model when that model is enabled; otherwise it plays through SoundManager and
        /// stores the returned channel on PersonBase for stopVoice and speakingp.
        /// </summary>
        public void playVoice(string page_id, string dir)
        {
            if (!String.IsNullOrEmpty(this.voice))
            {
                this.isLoading = true;
                string path = "Story/Voice/" + page_id + "/" + dir.Substring(4, 2) + "/voice_" + this.voice;
                GlobalObject.Disk.LoadAudioClip(path, (AudioClip clip) =>
                    {
                        if (live2dEnablep())
                        {
                            this.personBase.l2dModel.playVoice(clip);
                        }
                        else
                        {
                            this.personBase.voiceChannel = Singleton<SoundManager>.instance.playVoice(clip, this.personBase.voiceChannel);
                        }

                        this.isLoading = false;
                    },".mp3");

            }
            else
            {
                this.isLoading = false;
            }
        }

        public bool live2dEnablep()
        {
            return this.personBase.l2dModel != null && this.isLive2dEnable;
        }

        /// <summary>
        /// A pending load counts as speaking. For voices without Live2D, a finished or missing
        /// audio source resets the channel to -1, so the next playVoice passes -1 again.
        /// </summary>
        public bool speakingp()
        {
            if (this.isLoading)
            {
                return true;
            }
            bool _r;
            if (live2dEnablep())
            {
                _r = this.personBase.l2dModel.speakingp();
            } else {
                var _a = Singleton<SoundManager>.instance.getVoiceAudioSource(this.personBase.voiceChannel);
                _r = (_a != null) ? _a.isPlaying : false;
                if (! _r)
                {
                    this.personBase.voiceChannel = -1;
                }
            }
            return _r;
        }

        /// <summary>
        /// Slots without an enabled Live2D model never report a playing motion, so auto mode waits
        /// only on their voice.
        /// </summary>
        public bool motionPlayingp()
        {
            if ( live2dEnablep() ) {
                return this.personBase.l2dModel.motionPlayingp(this.motionQueueEntNo);
            }
            return false;
        }
        /// <summary>
        /// Acts only if this scene gave the person a voice; after a SoundManager stop, the stored
        /// channel is cleared.
        /// </summary>
        public void stopVoice()
        {
            if (!String.IsNullOrEmpty(this.voice))
            {
                if (live2dEnablep())
                {
                    this.personBase.l2dModel.stopVoice();
                }
                else
                {
                    Singleton<SoundManager>.instance.stopVoice(this.personBase.voiceChannel);
                    this.personBase.voiceChannel = -1;
                }
            }
        }

        /// <summary>
        /// L2Dのモーションを再生する
        /// モーション優先度  デフォルトモーション 1 
        ///                   通常モーション     2
        ///                   特殊モーション     3
        /// モーションの再生優先度 再生中のモーション ＞ 再生モーション の場合、再生しない
        ///                        再生中のモーション ＜ 再生モーション の場合、再生する
        ///                        再生中のモーション ＝ 再生モーション の場合、再生する
        /// 
        /// </summary>
        public void startMotion(string tag = null, int no = 0)
        {
            // With no tag, the tag and index parsed from #startmotion are used. A current priority
            // of 2 or more is raised by one, and lower values become 2, so the new motion's
            // priority is never below the current one. Examples: current 0 gives 2, current 2
            // gives 3, current 3 gives 4. A Live2D model must exist on PersonBase.
            if (tag == null)
            {
                tag = this.motionTag;
                no = this.motionNo;
            }

            int currPriority = this.personBase.l2dModel.getMotionManager().getCurrentPriority();
            int newPriority = 0;

            if (currPriority >= defaultMotionPriority) {
                newPriority = currPriority + 1;
            }else {
                newPriority = defaultMotionPriority;
            }

            this.personBase.l2dModel.startMotion(tag,no, newPriority, (int mqen) => { motionQueueEntNo = mqen; }, false);
        }

        /// <summary>
        /// L2D表情切り替え
        /// </summary>
        public void changeFace(string exp = null)
        {
            // Starts the motion whose tag is the current face name, at index 0, under
            // startMotion's priority rule.
            if (exp == null)
            {
                exp = this.card_id + "-" + this.face;
            }
            Debug.Log(this.face);
            this.startMotion(this.face);
        }
    }

    /// <summary>
    /// One displayable scene: dialogue, speaker, seven person snapshots, and one-shot sound,
    /// background, shake and fade settings. StoryFrame calls Render in order, speakingp and
    /// motionPlayingp drive the auto-mode wait, and getVoices feeds the backlog.
    /// </summary>
    class StorySceneBase
    {
        private const string FACE_PATH_PREFIX = "Story/CharaParts/face_";
        private const string BODY_PATH_PREFIX = "Story/CharaParts/body_";
        private const string BACKGROUND_PATH_PREFIX = "Story/Background/";

        public string name;
        public StoryPerson[] Persons = new StoryPerson[PERSON_LIMIT];
        public string text = string.Empty;
        public string bgm = string.Empty;
        public StoryFadeEffect fadeEffect = StoryFadeEffect.None;
        public bool isShakeEffect = false;
        public string dir = string.Empty;
        public string se = string.Empty;
        public string background = string.Empty;
        public string block = string.Empty;

        public void Render(StoryPlayerScene page, LWF.Movie[] movies, bool isLast)
        {
            // ForceExec runs on the LWF both before and after drawing. The last scene draws none
            // of its own content: tutorials just return, scenario quests play "endFin" at rank 3
            // and other stories at rank 5, lower ranks play "endContinued", and the menu is
            // hidden. rank_id must parse as an integer here.
            page.lwfParts.lwfObject.lwf.ForceExec(null, null);
            LWF.Movie end = page.MC("endMC");
            LWF.Movie menu = page.MC("menuMC");

            // ラスト
            if (isLast)
            {
                if ( page.is_tutorial )
                {
                    return;
                }
                if (page.is_scenarioquest)
                {
                    if( Int32.Parse(page.rank_id) == 3)
                    {
                        end.GotoAndPlay("endFin");
                    }else {
                        end.GotoAndPlay("endContinued");
                    }
                }
                else
                {
                    if (Int32.Parse(page.rank_id) == 5)
                    {
                        end.GotoAndPlay("endFin");
                    }
                    else
                    {
                        end.GotoAndPlay("endContinued");
                    }
                }

                
                if( menu!=null){
                    menu.SetVisible(false); 
                }
                return;
            }
            // For every other scene, the end movie is sent to frame 1 before drawing.
            end.GotoAndPlay(1);

            // レンダリング
            page.SetText("text_name", name);
            page.SetText("text_serif", text);

            // If any person in this scene has a voice, all voices and sound effects are stopped
            // once before the new voices start. Scenes without voices leave earlier audio playing.
            for (int i = 0; i < this.Persons.Length; i++)
            {
                if( ! String.IsNullOrEmpty(this.Persons[i].voice))
                {
                    var _sm = Singleton<SoundManager>.instance;
                    _sm.stopVoice();
                    _sm.stopSE();
                    break;
                }
            }

            for (int i = 0; i < PERSON_LIMIT; i++)
            {
                StoryPerson person = Persons[i];
                LWF.Movie movie = movies[i];

                // ボイスの再生
                if( !String.IsNullOrEmpty(person.voice))
                {
                    // Voices play even for slots with no card_id, because this check comes before
                    // the skip below.
                    person.playVoice(page.card_id, this.dir);
                }

                // Slots never given an id stay hidden. Once a slot is shown, this method does not
                // hide it again; move effects can still animate it away.
                if (person.card_id == string.Empty)
                {
                    continue;
                }
                
                movie.SetVisible(true);
                // ポジション指定
                if (person.pos > 0)
                {
                    // Moves by 150 LWF units per position step relative to the previous scene.
                    // Example: beforePos 3 and pos 1 give moveX -2, a shift of -300, and the movie
                    // is set to its "stay" label.
                    int moveX = person.pos - person.beforePos;
                    if (moveX != 0)
                    {
                        movie.Move(150 * moveX, 0);
                        movie.GotoAndStop("stay");
                    }
                }
                // A Live2D slot shows the model's rendered texture as the body and the transparent
                // texture over the face. Other slots load face and body images by path, and the
                // body falls back to the card id when no #body was given. Example: card "101001"
                // with face "smile" gives "Story/CharaParts/face_101001-smile".
                if (person.live2dEnablep())
                {
                    page.SetTexture("face01", page.transparentTexture, null, movie);
                    page.SetTexture("body01", person.personBase.l2dTextureHelper.getTexture(), null, movie);

                    // ActionLive2D
                    person.ChangeBody();
                    
                    if (person.isFaceChange)
                    {
                        person.changeFace();
                    }
                    if (person.isMotionStart)
                    {
                        person.startMotion(null, 0);
                    }
                }
                else
                {
                    string face = FACE_PATH_PREFIX + person.card_id + "-" + person.face;
                    string body = BODY_PATH_PREFIX + (person.body == string.Empty ? person.card_id : person.body);
                    page.SetTexture("face01", face, null, movie);
                    page.SetTexture("body01", body, null, movie);
                }
                if (person.moveEffect != StoryPlayerScene.StoryMoveEffect.None)
                {
                    switch (person.moveEffect)
                    {
                        case StoryPlayerScene.StoryMoveEffect.LeftIn:
                            movie.GotoAndPlay("appearL");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.LeftOut:
                            movie.GotoAndPlay("disappearL");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.RightIn:
                            movie.GotoAndPlay("appearR");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.RightOut:
                            movie.GotoAndPlay("disappearR");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.Invisible:
                            movie.GotoAndPlay("disappearHere");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.Stay:
                            movie.GotoAndPlay("Stay");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.ScaleUp:
                            movie.GotoAndPlay("scaleUp");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.ScaleDown:
                            movie.GotoAndPlay("scaleDown");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.Jump:
                            movie.GotoAndPlay("jump");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.MoveR1:
                            movie.GotoAndPlay("moveR1");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.MoveR2:
                            movie.GotoAndPlay("moveR2");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.MoveL1:
                            movie.GotoAndPlay("moveL1");
                            break;
                        case StoryPlayerScene.StoryMoveEffect.MoveL2:
                            movie.GotoAndPlay("moveL2");
                            break;
                    }
                }
            }
            // Sound effect, BGM and background are applied only when this scene sets them; an
            // empty value leaves the earlier BGM and background in place.
            if (se != string.Empty)
            {
                var path = "Sound/SE/" + se;
                Singleton<SoundManager>.instance.playSE(path, false);
            }

            if (bgm != string.Empty)
            {
                Singleton<SoundManager>.instance.playBGMWithCrossFade("BGM/"+bgm);
            }

            if (background != string.Empty)
            {
                page.SetTexture("background", BACKGROUND_PATH_PREFIX + background, null, null);
            }

            if (isShakeEffect)
            {
                page.MC("windowContainer").GotoAndPlay("vibration");
            }

            if (fadeEffect != StoryFadeEffect.None)
            {
                LWF.Movie fade = page.MC("fadeContainer");
                switch (fadeEffect)
                {
                    // 50%
                    case StoryFadeEffect.BrackFadeIn50:
                        fade.GotoAndPlay("fadeInBlack50");
                        break;
                    case StoryFadeEffect.BrackFadeOut50:
                        fade.GotoAndPlay("fadeOutBlack50");
                        break;
                    case StoryFadeEffect.WhiteFadeIn50:
                        fade.GotoAndPlay("fadeInWhite50");
                        break;
                    case StoryFadeEffect.WhiteFadeOut50:
                        fade.GotoAndPlay("fadeOutWhite50");
                        break;

                    // 100%
                    case StoryFadeEffect.BrackFadeIn100:
                        fade.GotoAndPlay("fadeInBlack");
                        break;
                    case StoryFadeEffect.BrackFadeOut100:
                        fade.GotoAndPlay("fadeOutBlack");
                        break;
                    case StoryFadeEffect.WhiteFadeIn100:
                        fade.GotoAndPlay("fadeInWhite");
                        break;
                    case StoryFadeEffect.WhiteFadeOut100:
                        fade.GotoAndPlay("fadeOutWhite");
                        break;

                    // frame
                    case StoryFadeEffect.BrackFadeInLong:
                        fade.GotoAndPlay("fadeInBlack_long");
                        break;
                    case StoryFadeEffect.BrackFadeOutLong:
                        fade.GotoAndPlay("fadeOutBlack_long");
                        break;
                    case StoryFadeEffect.WhiteFadeInLong:
                        fade.GotoAndPlay("fadeInWhite_long");
                        break;
                    case StoryFadeEffect.WhiteFadeOutLong:
                        fade.GotoAndPlay("fadeOutWhite_long");
                        break;

                    case StoryFadeEffect.FadeIn:
                        fade.GotoAndPlay("fadeInSpecial");
                        break;
                }
            }
            page.lwfParts.lwfObject.lwf.ForceExec(null, null);
        }

        /// <summary>
        /// True if any slot is loading or playing its voice; together with motionPlayingp it holds
        /// auto mode on a scene.
        /// </summary>
        public bool speakingp()
        {
            for (int i = 0; i < Persons.Length; i++)
            {
                if (Persons[i].speakingp())
                {
                    return true;
                }
            }
            return false;
        }

        public bool motionPlayingp()
        {
            for (int i = 0; i < Persons.Length; i++)
            {
                if (Persons[i].motionPlayingp())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects this scene's voice ids in slot order, skipping empty ones. The backlog uses the
        /// count to mark entries that can be replayed.
        /// </summary>
        public List<String> getVoices()
        {
            List<String> voices = new List<String>();
            for (int i=0; i<Persons.Length; i++)
            {
                String voice = Persons[i].voice;
                if (!String.IsNullOrEmpty(voice))
                {
                    voices.Add(voice);
                }
            }
            return voices;
        }

        /// <summary>
        /// Starts loads only for the background and for slots that have an id and no enabled Live2D
        /// model, using the same paths Render uses later. The enable state is read from the copy,
        /// so a slot already enabled at parse time preloads nothing.
        /// </summary>
        public void PreLoadTextures(StoryPlayerScene page)
        {
            for (int i = 0; i < Persons.Length; i++)
            {
                StoryPerson person = Persons[i];
                if (person.card_id == string.Empty)
                {
                    continue;
                }
                if ( ! (person.live2dEnablep()) )
                {
                    string face = StorySceneBase.FACE_PATH_PREFIX + person.card_id + "-" + person.face;
                    this.ExecuteLoadTexture(page, face);
                    string body = StorySceneBase.BODY_PATH_PREFIX + (person.body == string.Empty ? person.card_id : person.body);
                    this.ExecuteLoadTexture(page, body);
                }
            }
            if (background != string.Empty)
            {
                string _background = StorySceneBase.BACKGROUND_PATH_PREFIX + background;
                this.ExecuteLoadTexture(page, _background);
            }
        }

        private void ExecuteLoadTexture(StoryPlayerScene page, string path)
        {
            // Skips paths already requested in this story. Otherwise it counts the load as pending
            // and records the path before the async call, so even a callback that runs immediately
            // finds the counter raised. The callback stores the texture for UnloadTextures and
            // lowers the counter.
            if (page.m_texturePathList.Contains(path))
            {
                return;
            }
            page.m_textureLoadCounter++;
            page.m_texturePathList.Add(path);
            GlobalObject.Disk.LoadTextureAsync((Texture2D texture) =>
            {
                page.m_texture2DList.Add(texture);
                page.m_textureLoadCounter--;
            }, path, ".png", null);
        }

        /// <summary>
        /// Formats the first slot's id, face, voice and move effect together with the scene's name,
        /// text, sound settings and raw block.
        /// </summary>
        public string DebugString(){
            StoryPerson person = Persons[0];   
            return String.Format("-- {0} {1} {2} {3} {4} {5} {6} : {7} : {8}",
                person.card_id,
                name, text, person.face, se, bgm, person.voice,
                person.moveEffect, block);
        }
    }
}
