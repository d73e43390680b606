/*
 * Runs scene changes for a Unity game. A change or back request covers the screen with a change
 * effect, may send a per-scene HTTP request, hides the old scene's root object, and loads the next
 * scene or reactivates one already loaded. It then refreshes the global menu, calls the caller's
 * start callback and plays the reveal effect. Loaded scenes are kept as wrappers so an additive
 * revisit reuses the existing root, and a stack of earlier wrappers serves back navigation.
 * isSceneChageRunning blocks overlapping requests from the start of a change until
 * secondEffectEnd, ErrorResponseEffectEnd or the restart path clears it. The class also switches
 * backgrounds, tracks watched tutorials in user data, and times raid countdowns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class SceneManager : Singleton<SceneManager> {
	/// <summary>
	/// Pairs a scene name with its root object and its menu-hiding flag. loadedScenes.Contains and
	/// currentScene == newScene compare wrappers by reference, so a revisit is recognised only when
	/// the same wrapper instance is reused.
	/// </summary>
	private class SceneWrapper {
		public string name;
		public UnityEngine.GameObject topObject;
		public bool dontDispGlobalMenu;
		public SceneWrapper(string n, UnityEngine.GameObject o, bool dontGlobalMenu) {
			this.name = n;
			this.topObject = o;
			this.dontDispGlobalMenu = dontGlobalMenu;
		}
		public override string ToString() {
			return string.Format("SceneWrapper {0} : {1}", this.name, this.topObject);
		}
	}
	/// <summary>
	/// When true, levels are loaded additively and earlier scenes stay loaded but inactive. When
	/// false, LoadLevelAsync replaces the whole level and the current wrapper is dropped from
	/// loadedScenes.
	/// </summary>
	public bool isSceneChangeLoadAdditive = true;	// シーン間をAdditiveLoadするか
	public UnityEngine.GameObject globalMenuPrefab;	// グローバルメニューサーブ
	
	/// <summary>
	/// changeScene pushes the scene just left onto this stack and backScene pops it. Arriving at
	/// userHome clears the stack first.
	/// </summary>
	private Stack<SceneWrapper> sceneStack = new Stack<SceneWrapper>();
	/// <summary>
	/// Wrappers whose root objects may still exist, searched by name in getLoadedSceneWrapper so a
	/// scene already loaded is reactivated instead of loaded again.
	/// </summary>
	private List<SceneWrapper> loadedScenes = new List<SceneWrapper>();
    /// <summary>
    /// Maps a scene name to the help category ids for the global menu. createHelpData builds it
    /// once, and it is read after each transition.
    /// </summary>
    private Dictionary<string, List<string>> m_helpDict;
    /// <summary>
    /// Arguments of the transition in progress, returned by getArgs.
    /// </summary>
    private object[] args;
	private SceneWrapper currentScene;
	private SceneWrapper prevScene;
	private UnityEngine.GameObject maskObject;			// シーン切替時画面を隠すための奴
	private ChangeEffect effect;
	public delegate bool _CheckChangeNextScene(Action continueFunc, object[] args);
	/// <summary>
	/// Set by RestartGame after it has already covered the screen. While it is true,
	/// changeScenePrepare skips the cover effect and continues at once. changeScene's arrival
	/// callback and the error path reset it.
	/// </summary>
	private bool alreadytInEffect = false;
	private UnityEngine.GameObject globalMenu;
	private bool isEnableHardKeys = true;
	private List<string> tutorialAlreadyWatched = new List<string>();
	private bool isEnableGlobalMenu = true;

	/// <summary>
	/// Target of the transition in progress. prepareEffectEnd, UnloadScene and LoadScene read it
	/// after the cover effect has finished.
	/// </summary>
	private string nextSceneName = string.Empty;

	/// <summary>
	/// Shared yield instruction of 0.0666 s, created in init and used to poll asynchronous loads.
	/// </summary>
	private UnityEngine.WaitForSeconds waitForSeconds;
	private UnityEngine.AsyncOperation loadAsync;
	/// <summary>
	/// Transition state handed from the starting call to the coroutine that finishes it. Each field
	/// is cleared once the new scene becomes current.
	/// </summary>
	private UnityEngine.GameObject oldSceneObject;
	private SceneWrapper newScene;
	private Action<SceneBase> sceneStartFunc;
	private bool dontGlobalMenu;
	
	/// <summary>
	/// Transition lock. Both starting paths refuse to run while it is set, and Update ignores hard
	/// keys.
	/// </summary>
	private bool isSceneChageRunning;
	/// <summary>
	/// True while a per-scene HTTP request is pending. changeScene returns early while it is set.
	/// </summary>
	private bool isHTTPRequestRunning;
	
	// 背景
	public UnityEngine.GameObject backPattern;
	public UnityEngine.GameObject background;
	
	/// <summary>
	/// Pattern values double as frame indices of the pattern movie clip. PATTERN_RAND picks one of
	/// frames 1 to 4.
	/// </summary>
	public enum BackgroundType {
		NONE           = -1,	// 非表示
		IMAGE		   = 0,		// 背景
		PATTERN_RED    = 1,
		PATTERN_GREEN  = 2,
		PATTERN_BLUE   = 3,
		PATTERN_YELLOW = 4,
		PATTERN_RAND   = 5,	
	};
	public LWFParts backPatternParts;
	private UnityEngine.Material m_baseMat;
	private UnityEngine.Texture2D m_tex;
	
	// MenuBar Pending Animation
	private bool isPending = false;

	//RaidCountDown
	private float raidCountdownTime;
	/// <summary>
	/// Seconds since the last reset, advanced every frame in Update. The remaining raid time is the
	/// saved time minus this value.
	/// </summary>
	private float timeFromRaidCountdownStarted = 0.0f;

	//RaidComboCountDown
	private float raidComboCountdownTime;
	private float timeFromRaidComboCountdownStarted = 0.0f;

	//Async Scene Change
	private Action<SceneBase, HTTP.ResponseMessage> sceneStartFunc2;

    private bool is_disptips = false;
    private float start_time;
    /// <summary>
    /// Scenes that show a tips popup while they load. Each value is passed to showTipsPopup.
    /// </summary>
    private static Dictionary<string, string> DispTipsScenes;

    /// <summary>
    /// Fills the tips table once per process. Seven scenes are listed, and each maps to "all".
    /// </summary>
    static SceneManager()
    {
        Dictionary<string, string> tmp = new Dictionary<string, string>();
        tmp.Add("questSelect", "all");
        tmp.Add("scenarioSelect", "all");
        tmp.Add("pvpTop", "all");

        tmp.Add("userHome", "all");
        tmp.Add("guildTop", "all");
        tmp.Add("deck", "all");
        tmp.Add("freeGuild", "all");
        DispTipsScenes = tmp;
    }

	public UnityEngine.GameObject GetCurrentScene()
    {
        return getCurrentSceneObject();
	}

	public UnityEngine.GameObject GetGlobalMenu()
    {
		return globalMenu;
	}

	/// <summary>
	/// Must run before any transition, because both starting paths use maskObject and effect
	/// without a null check and LoadScene reads m_helpDict.
	/// </summary>
	public override void init() {
		this.createEffectMesh();
		this.waitForSeconds = new UnityEngine.WaitForSeconds(0.0666f);

        this.createHelpData();
	}

    /// <summary>
    /// Groups the master-data rows by scene_name and keeps every category_id, including repeats.
    /// The early return makes later calls no-ops.
    /// </summary>
    private void createHelpData()
    {
        if (m_helpDict != null)
            return;
        m_helpDict = new Dictionary<string, List<string>>();
        JSON.JsonParse[] data = MasterData.GetAll("help.globalmenuhelp").Values;
        foreach (JSON.JsonParse val in data)
        {
            string scene_name = val["scene_name"].ToString();
            if (!m_helpDict.ContainsKey(scene_name))
                m_helpDict[scene_name] = new List<string>();
            m_helpDict[scene_name].Add(val["category_id"].ToString());
        }
    }
	
	/// <summary>
	/// Builds a plane the size of the world, placed 200 units along z from the main camera and
	/// parented under this manager. It stays inactive until a transition shows it. MoveInOutEffect
	/// becomes the default effect.
	/// </summary>
	private void createEffectMesh() {
		float worldWidth = Seisyunhime.worldWidth;
		float worldHeight = Seisyunhime.worldHeight;
		
		UnityEngine.Vector3 pos = new UnityEngine.Vector3(0.0f, 0.0f, UnityEngine.Camera.main.gameObject.transform.position.z + 200.0f);
		
		this.maskObject = new UnityEngine.GameObject("SceneMaskObject");
		PlaneParts pp = this.maskObject.AddComponent<PlaneParts>();
		pp.width = worldWidth;
		pp.height = worldHeight;
		
		this.maskObject.transform.position = pos;
		this.maskObject.transform.parent = base.gameObject.transform;
		
		this.setChangeEffect(new MoveInOutEffect());
		this.maskObject.SetActive(false);
		
		this.effect.effectParts.isNotAutoSetListener = true;
	}
	
	/// <summary>
	/// Acts only when given a different instance. The effect object is placed at the mask's depth,
	/// parented under the mask so toggling the mask also shows or hides it, and moved to the "Top"
	/// layer.
	/// </summary>
	public void setChangeEffect(ChangeEffect ce) {
		if (this.effect != ce) {
			this.effect = ce;
			var chaneEffect = this.effect.getObject();
			chaneEffect.transform.position = new UnityEngine.Vector3(0.0f, 0.0f, UnityEngine.Camera.main.gameObject.transform.position.z + 200.0f);
			chaneEffect.transform.parent = this.maskObject.transform;
			chaneEffect.layer = UnityEngine.LayerMask.NameToLayer("Top");
		}
	}

	public ChangeEffect getChangeEffect() {
		return this.effect;
	}
	
	public void EnableHardKey()
	{
		this.isEnableHardKeys = true;
	}
	
	public void DisableHardKey()
	{
		this.isEnableHardKeys = false;
	}

	public bool CheckEnableHardKey()
	{
		return this.isEnableHardKeys;
	}

	/// <summary>
	/// Hard keys are handled only when no transition is running, keys are enabled and no loading
	/// screen is up.
	/// </summary>
	private void Update() {
		GlobalObject.UpdateUV(UnityEngine.Time.deltaTime);
		if (!this.isSceneChageRunning && this.isEnableHardKeys)
		{
			if (!Singleton<LoadingManager>.instance.isLoading())
			{
				if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape))
				{
					if (this.globalMenu != null)
					{
						// On userHome, Escape does nothing. Elsewhere it goes back if the
						// back-return button is visible, otherwise home if the return button is
						// visible.
						if (getCurrentSceneName().Equals("userHome"))
						{					
						}else if (this.getGlobalMenuParts().CheckVisibleBackReturn()) {
							this.backScene(null);
						} else if (this.getGlobalMenuParts().CheckVisibleReturn()) {
							this.changeScene("userHome");
						}
					}
				}else if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Menu))
				{
					// The Menu key is forwarded to the global menu only on userHome.
					if (this.globalMenu != null && getCurrentSceneName().Equals("userHome"))
					{			
						getGlobalMenuParts().hardMenuButtonPush();
					}
				}
			}
		}

		//カウントダウン
		timeFromRaidCountdownStarted += UnityEngine.Time.deltaTime;
		timeFromRaidComboCountdownStarted += UnityEngine.Time.deltaTime;

	}
	
	/// <summary>
	/// Fallback lookup that returns the first SceneBase Unity finds among active objects, or null
	/// when there is none.
	/// </summary>
	private UnityEngine.GameObject currentTopObject() {
		UnityEngine.GameObject o = null;
		SceneBase sb = FindObjectOfType(typeof(SceneBase)) as SceneBase;
		if (sb != null) {
			o = sb.gameObject;
		}
		return o;
	}

	/// <summary>
	/// Wrappers created during loading start with a null root. The root is filled here on first
	/// access, after the new scene's SceneBase exists.
	/// </summary>
	public UnityEngine.GameObject getCurrentSceneObject() {
		if (this.currentScene == null)
			return null;

		if (this.currentScene.topObject == null) {
			this.currentScene.topObject = this.currentTopObject();
		}
		return this.currentScene.topObject;
	}
	
	// 既にローディング済みのシーンかチェック
	private SceneWrapper getLoadedSceneWrapper(string name) {
		foreach(SceneWrapper sw in this.loadedScenes) {
			if (sw.name == name) {
				return sw;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Loading with allowSceneActivation set to false holds the level just short of completion
	/// until loadUpdate allows activation.
	/// </summary>
	private IEnumerator createLoadLevelAdditiveAsync(string sceneName) {
		this.loadAsync = UnityEngine.Application.LoadLevelAdditiveAsync(sceneName);
		this.loadAsync.allowSceneActivation = false;
		yield return this.loadAsync;
	}
	
	private IEnumerator createLoadLevelAsync(string sceneName) {
		this.loadAsync = UnityEngine.Application.LoadLevelAsync(sceneName);
		this.loadAsync.allowSceneActivation = false;
		yield return this.loadAsync;
	}
	
	/// <summary>
	/// Reuses a wrapper already loaded and sets loadAsync to null, which tells loadUpdate there is
	/// no load to wait for. Otherwise it starts an additive load and returns a fresh wrapper with
	/// no root yet.
	/// </summary>
	private SceneWrapper changeLevel(string sceneName) {
		SceneWrapper sw = this.getLoadedSceneWrapper(sceneName);
		if (sw == null) {
			StartCoroutine(this.createLoadLevelAdditiveAsync(sceneName));
			sw = new SceneWrapper(sceneName, null, dontGlobalMenu);
		} else {
			this.loadAsync = null;
		}
		
		return sw;
	}

	/// <summary>
	/// In a non-additive load the current scene is replaced, so its wrapper is removed from
	/// loadedScenes before the new level starts loading.
	/// </summary>
	private SceneWrapper loadLevel(string sceneName) {
		Singleton<RenderManager>.instance.reset();
		this.loadedScenes.Remove(this.currentScene);
		
		StartCoroutine(this.createLoadLevelAsync(sceneName));
		return new SceneWrapper(sceneName, null, dontGlobalMenu);
	}

	/// <summary>
	/// Starts a transition with a single callback: it takes the lock, covers the screen, starts the
	/// BGM and starts the load, then returns. It returns false without side effects if a transition
	/// is already running.
	/// </summary>
	private bool changeSceneCore(string sceneName, object[] args = null, Action<SceneBase> func = null, bool dontGlobalMenu = false) {
		if (this.isSceneChageRunning)
			return false;

		this.isSceneChageRunning = true;
		this.dontGlobalMenu = dontGlobalMenu;
		
		this.args = args;
		this.sceneStartFunc = func;
		
		this.maskObject.SetActive(true);
		this.oldSceneObject = this.getCurrentSceneObject();
		
		// The effect is given this object and the name of the method to continue with. When the
		// screen is already covered, the loadUpdate step runs after a fixed 2 s wait instead.
		if(!alreadytInEffect) this.effect.inEffectFunc(base.gameObject, "firstEffectEnd", this.oldSceneObject);
		else StartCoroutine("waitLoadUpdate");

		//シーンにBGMが設定されていたらフェード後に流す
		if(!string.IsNullOrEmpty(sceneName) && Seisyunhime.SceneBGMList.ContainsKey(sceneName))
		{
			Singleton<SoundManager>.instance.playBGMWithCrossFade(Seisyunhime.SceneBGMList[sceneName]);
		}

		if (this.isSceneChangeLoadAdditive) {
			this.newScene = this.changeLevel(sceneName);
		} else {
			this.newScene = this.loadLevel(sceneName);
		}
		// A reused wrapper is already in the list, so only a new wrapper is appended.
		if (!this.loadedScenes.Contains(this.newScene)) {
			this.loadedScenes.Add(this.newScene);
		}
		return true;
	}
	
	private IEnumerator waitLoadUpdate() {
		yield return new UnityEngine.WaitForSeconds(2.0f);
		StartCoroutine("loadUpdate");
		yield break;
	}

	private void firstEffectEnd() {
		StartCoroutine("loadUpdate");
	}
	/// <summary>
	/// Merges the server's watched-tutorial list into the local one without duplicates. The merge
	/// happens when the asynchronous response arrives.
	/// </summary>
	public void LoadTutorialAlreadyWatched()
	{
		HTTP.UserData.Get("TUTORIAL_ALREADY_WATCHED", (JSON.JsonParse obj) => {
			foreach(JSON.JsonParse scene in obj["scene_name_list"].ToList())
			{
				if(!this.tutorialAlreadyWatched.Contains(scene.ToString()))
				{
					this.tutorialAlreadyWatched.Add(scene.ToString());
				}
			}
		});
	}
	
	/// <summary>
	/// A subtutorial entry's scene_name may list several scenes separated by '|'. The break leaves
	/// only the inner loop, so a later matching entry replaces an earlier one. For example,
	/// "deck|guildTop" matches the current scene "deck".
	/// </summary>
	private void showSubTutorial()
	{
		JSON.JsonParse data = MasterData.GetAll("help.subtutorial");
		if(data != null)
		{
			string currentScene = this.getCurrentSceneName();
			JSON.JsonParse targetScene = null;
			foreach(KeyValuePair<string, JSON.JsonParse> sceneData in data.Items)
			{
				string[] sceneNameList= sceneData.Value["scene_name"].ToString().Split('|');
				foreach(string sceneName in sceneNameList)
				{
					if(sceneName.Equals(currentScene))
					{
						targetScene = sceneData.Value;
						break;
					}
				}
			}
			if(targetScene != null)
			{
				// The watched key is the entry's whole scene_name string, such as "deck|guildTop",
				// not the current scene name. Each subtutorial entry is therefore shown once.
				if(!this.tutorialAlreadyWatched.Contains(targetScene["scene_name"].ToString()))
				{
					Singleton<PopupManager>.instance.showSubTutorial(targetScene);
					this.tutorialAlreadyWatched.Add(targetScene["scene_name"].ToString());

					string name = "TUTORIAL_ALREADY_WATCHED";
					Dictionary<string, object> dic = new Dictionary<string, object>();
					dic.Add("scene_name_list", this.tutorialAlreadyWatched);
					// Saves the whole watched list under the same user-data key. The response is
					// ignored.
					HTTP.UserData.Set(name, dic, (HTTP.ResponseMessage obj) => { });
				}
			}
		}
	}

	/// <summary>
	/// True when the given name has not been recorded as watched.
	/// </summary>
	public bool IsTutorial(string scenename){
		return !this.tutorialAlreadyWatched.Contains(scenename);
	}

    /// <summary>
    /// Records the name and saves the whole list only if it is new, so repeated calls send nothing.
    /// </summary>
    public void LookTutorial(string scenename) {
        if (!this.tutorialAlreadyWatched.Contains(scenename)) {
            this.tutorialAlreadyWatched.Add(scenename);
            string name = "TUTORIAL_ALREADY_WATCHED";
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("scene_name_list", this.tutorialAlreadyWatched);
            HTTP.UserData.Set(name, dic, (HTTP.ResponseMessage obj) => { });
        }
    }

	/// <summary>
	/// Final step of a transition, called when the reveal effect ends. The lock is released only
	/// here, so input stays blocked until the reveal is complete. Afterwards the texture cache and
	/// unused assets are freed.
	/// </summary>
	private void secondEffectEnd() {
		this.maskObject.SetActive(false);
		this.effect.finishEffect();
		this.isSceneChageRunning = false;
		GlobalObject.Disk.TextureCacheClear();
		UnityEngine.Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	/// <summary>
	/// Second half of changeSceneCore's transition. It deactivates the old root when switching to a
	/// different scene, lets the held load activate, then makes the new wrapper current.
	/// </summary>
	private IEnumerator loadUpdate() {
		if (this.isSceneChangeLoadAdditive && this.currentScene != this.newScene && this.oldSceneObject != null) {
			this.oldSceneObject.GetComponent<SceneBase>().UnloadTexture();
			this.oldSceneObject.GetComponent<SceneBase>().is_enable_destroy = true;
			this.oldSceneObject.SetActive(false);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}

		if (this.loadAsync != null) {
			if (!this.loadAsync.allowSceneActivation) {
				this.loadAsync.allowSceneActivation = true;
				yield return waitForSeconds;
			}
			
			// Waits a single 0.0666 s tick here, not a loop, before clearing loadAsync.
			if (!this.loadAsync.isDone) {
				UnityEngine.Debug.Log("Loading..." + this.loadAsync.progress.ToString("F"));
				yield return waitForSeconds;
			}
			this.loadAsync = null;
		}
		
		// The same wrapper means the current scene was requested again. It stays current and also
		// becomes prevScene.
		if (this.currentScene == this.newScene) {
			this.oldSceneObject = null;
			this.newScene = null;
			this.prevScene = this.currentScene;
		} else {
			if (this.newScene.topObject != null) {
				this.newScene.topObject.SetActive(true);
			}
			this.prevScene = this.currentScene;
			this.currentScene = this.newScene;
	
			this.oldSceneObject = null;
			this.newScene = null;
		}
		
		// The global menu is created on the first completed transition.
		if (this.globalMenu == null) {
			this.createGlobalMenu();
		}
		
		if (this.currentScene.dontDispGlobalMenu) {
			this.disableGlobalMenu();
		} else {
			this.enableGlobalMenu();
			var gmParts = this.getGlobalMenuParts();
			var go = this.getCurrentSceneObject();
            if (this.m_helpDict.ContainsKey(this.getCurrentSceneName()))
                gmParts.SetHelp(true, this.m_helpDict[this.getCurrentSceneName()]);
            else
                gmParts.SetHelp(false,null);

            SceneBase sb = go.GetComponent<SceneBase>();
            gmParts.sceneChange(sb);
		}
		
		// ReloadTexture and clearing is_enable_destroy undo what was done when this root was
		// hidden, before the caller's start callback runs.
		if (this.sceneStartFunc != null){
			var go = this.getCurrentSceneObject();
			if (go != null) {
				go.GetComponent<SceneBase>().ReloadTexture();
				go.GetComponent<SceneBase>().is_enable_destroy = false;
				this.sceneStartFunc(go.GetComponent<SceneBase>());
			}
		}
		
		this.showSubTutorial(); 
		this.effect.outEffectFunc(base.gameObject, "secondEffectEnd", this.getCurrentSceneObject());
		yield return 0;
	}
	
	// ステートチェック
	public bool isSceneChanging() {
		return this.isSceneChageRunning;
	}
	
	/// <summary>
	/// Idempotent. A new menu receives the pending flag stored by SetPending.
	/// </summary>
	public UnityEngine.GameObject createGlobalMenu() {
		if (this.globalMenu != null)
			return this.globalMenu;
		
		this.globalMenu = GlobalMenu.createGlobalMenu(this.globalMenuPrefab);
		this.getGlobalMenuParts().SetPending (isPending);
		return this.globalMenu;
	}
	
	public GlobalMenuParts getGlobalMenuParts() {
		if (this.globalMenu == null)
			return null;
		
		return this.globalMenu.GetComponent<GlobalMenuParts>();
	}
	
	public RenderData getGlobalMenuRenderData() {
		var menuParts = this.getGlobalMenuParts();
		if (menuParts == null)
			return null;
		
		return menuParts.getRenderData();
	}

	public object[] getArgs() {
		return args;
	}
	
	/// <summary>
	/// Returns the same value as getPrevSceneName.
	/// </summary>
	public string getPrevScene() {
		return (this.prevScene != null) ? this.prevScene.name : null;
	}
	
	// 前のシーンを取得
	public string getPrevSceneName() {
		return (this.prevScene != null) ? this.prevScene.name : null;
	}
	
	// シーン遷移できるか問い合わせ
	private bool checkSceneChangep(Action continueFunc) {
		if (this.currentScene == null)
			return true;
		
		SceneBase sb = this.currentScene.topObject.GetComponent<SceneBase>();
		if (sb == null)
			return true;
		
		return sb.onSceneChange(continueFunc);
	}
	
	public delegate HTTP.RequestMessage _GetSendAPIFunction(object[] args);

	/// <summary>
	/// Two gates run first: the current scene's consent, then the target's entry in
	/// CheckNextSceneList. Each gate can defer by returning false and later calling the
	/// continuation, which passes noCheck=true to skip both gates. A change refused by the lock in
	/// changeScenePrepare is dropped silently.
	/// </summary>
	public void changeScene(string sceneName, object[] args = null, bool dontStack = false, bool dontGlobalMenu = false, bool noCheck = false) {
		if (!noCheck) {
			if (!this.checkSceneChangep(() => {
				this.changeScene(sceneName, args, dontStack, dontGlobalMenu, true);
			})) {
				return;
			}
		}

		if(Seisyunhime.CheckNextSceneList.ContainsKey(sceneName) && !noCheck)
		{
			//次のシーンに遷移可能か確認する
			if(!Seisyunhime.CheckNextSceneList[sceneName]( () => {
				this.changeScene(sceneName, args, dontStack, dontGlobalMenu, true);
			}, args))
			{
				return;
			}
		}

		if (this.isHTTPRequestRunning)
			return;

		// Runs inside LoadScene after currentScene has become the target, so prevScene here is the
		// scene just left.
		changeScenePrepare (sceneName, args, (SceneBase scene, HTTP.ResponseMessage response) => {
			CheckGlobalMenuButton(sceneName);

			if(response != null){
				scene.SetSceneData(response);
			}
			scene.SetReturenCallback();
			scene.startTo(args);
				
			this.alreadytInEffect = false;

			// Pushes the scene left unless dontStack is set. From home, going to A pushes home,
			// and then going to B gives the stack [home, A]. backScene to A pops A and pushes
			// nothing, leaving [home].
			if (!dontStack && this.currentScene != null) {
				if(sceneName == "userHome")
					this.sceneStack.Clear();

				if (this.prevScene != null)
					this.sceneStack.Push(this.prevScene);

			}
		}, dontGlobalMenu);
	}

	/// <summary>
	/// Returns false when the current scene defers or the stack is empty. Otherwise it pops the
	/// previous wrapper before the transition starts and reuses that wrapper's menu-hiding flag.
	/// </summary>
	public bool backScene(object[] args = null, bool noCheck = false) {
		if (!noCheck) {
			if (!this.checkSceneChangep(() => {
				this.backScene(args, true);
			})) {
				return false;
			}
		}
		
		if (this.topLevelp())
			return false;

		SceneWrapper back_scene = this.sceneStack.Pop();

		changeScenePrepare (back_scene.name, args, (SceneBase scene, HTTP.ResponseMessage response) => {
			CheckGlobalMenuButton(back_scene.name);

			if(response != null){
				scene.SetSceneData(response);
			}
			scene.SetReturenCallback();
			scene.backTo(args);
		}, back_scene.dontDispGlobalMenu);

		return true;
	}
	
	/// <summary>
	/// Removes the first wrapper whose root is the given object, compared by reference. Nothing
	/// happens when none matches.
	/// </summary>
	public void removeScene(UnityEngine.GameObject go) {
		SceneWrapper sw = null;
		foreach(SceneWrapper s in this.loadedScenes) {	
			if (s.topObject == go) {				
				sw = s;
				break;
			}
		}

		if (sw != null) {
			this.loadedScenes.Remove(sw);
		}
	}

	/// <summary>
	/// An empty back stack means there is nowhere to go back to.
	/// </summary>
	public bool topLevelp() {
		return this.sceneStack.Count == 0;
	}
	
	// 現在のシーンを取得
	public string getCurrentSceneName() {
		return (this.currentScene != null) ? this.currentScene.name : null;
	}

	/// <summary>
	/// Registers a wrapper named after Application.loadedLevelName with the pending menu flag, and
	/// appends it without a duplicate check.
	/// </summary>
	public void setCurrentScene(SceneBase scene) {
		this.currentScene = new SceneWrapper(UnityEngine.Application.loadedLevelName, scene.gameObject, this.dontGlobalMenu);
		this.loadedScenes.Add(this.currentScene);
	}
	
	// 背景テクスチャの設定
	public void setBackground(UnityEngine.Texture2D tex, BackgroundType type = BackgroundType.PATTERN_RAND) {
		if (type == 0) {
			if (background == null)
				return;
			
			if (m_baseMat == null) {
				m_baseMat = background.renderer.material;
			}
			m_baseMat.mainTexture = tex;
			
			if (m_tex != null) {
				GlobalObject.Disk.UnloadTexture (m_tex);
			}
			m_tex = tex;
		}
		switchBackground (type);
	}

	public void setBackground(string texPath, BackgroundType type = BackgroundType.PATTERN_RAND) {
        UnityEngine.Texture2D tex = GlobalObject.Disk.LoadTexture(texPath, ".png", false);
        setBackground(tex, type);
	}

	/// <summary>
	/// Does nothing unless both objects are set. NONE hides both, and IMAGE shows only the image.
	/// Any pattern shows the pattern clip stopped at the frame equal to the enum value, for example
	/// PATTERN_BLUE at frame 3.
	/// </summary>
	public void switchBackground(BackgroundType type) {
		if (background == null || backPattern == null) 
			return;
		
		if (type == BackgroundType.NONE) {
			background.SetActive(false);
			backPattern.SetActive(false);
		} else if (type == BackgroundType.IMAGE) {
			background.SetActive(true);
			backPattern.SetActive(false);
		} else {
			int patternIndex = (int)type;
			if (type == BackgroundType.PATTERN_RAND) {
				// Random.Range with integers excludes the upper bound, so Range(1, 5) gives a
				// frame from 1 to 4.
				patternIndex = UnityEngine.Random.Range((int)BackgroundType.PATTERN_RED, (int)BackgroundType.PATTERN_YELLOW + 1);
			}
			
			var pattern = this.backPatternParts.MC ("patternMC");
			pattern.GotoAndStop (patternIndex);
		
			background.SetActive(false);
			backPattern.SetActive(true);
		}
	}
	
	// 背景を表示
	public void enableBackground() {
	}
	
	// 背景を非表示
	public void disableBackground() {
	}
	
	// メニューを表示
	public void enableGlobalMenu() {
		if (this.globalMenu != null) {
			this.globalMenu.SetActive(true);
		}

		this.isEnableGlobalMenu = true;
	}

	// メニューを非表示
	public void disableGlobalMenu() {
		if (this.globalMenu != null) {
			this.globalMenu.SetActive(false);
		}
		this.isEnableGlobalMenu = false;
	}

	public bool CheckEnableGlobalMenu()
	{
		return this.isEnableGlobalMenu;
	}

	/// <summary>
	/// Returns null when the scene has no request builder, and LoadScene then runs without a
	/// response.
	/// </summary>
	public HTTP.RequestMessage GetSceneRequestAPI(string sceneName, object[] args) {
		if (Seisyunhime.SceneSendAPIList.ContainsKey(sceneName)) {
			return Seisyunhime.SceneSendAPIList[sceneName](args);
		}
		return null;
	}

	#region Global Menu Option
	//ペンディング中のアニメーション
	public void SetPending (bool flag){
		this.isPending = flag;
	}

    /// <summary>
    /// Shows the return button everywhere except userHome, and calls SetSceneBackReturn with
    /// (false, true) on every arrival.
    /// </summary>
    private void CheckGlobalMenuButton(string sceneName) {
        GlobalMenuParts target_object = getGlobalMenuParts();
        // Unity's bool conversion is false for both a null and a destroyed component.
        if (target_object) {
            target_object.SetReturn(!sceneName.Equals("userHome"));
            target_object.SetSceneBackReturn(false, true);
        }
    }

	//レイド戦カウントダウン値の保存
	public void saveRaidCountdownTime(float time){
		this.raidCountdownTime = time;
	}
	public void resetRaidCountDownTime(){
		this.timeFromRaidCountdownStarted = 0.0f;
	}
	//レイド戦カウントダウンの残り秒数を計算して取得
	public float getRaidTimeLimit() {
		float timeLimit = this.raidCountdownTime - this.timeFromRaidCountdownStarted;
		if(timeLimit < 0.0f) timeLimit = 0.0f;
		return timeLimit;
	}

	//レイド戦コンボ中カウントダウン値の保存
	public void saveRaidComboCountdownTime(float time){
		this.raidComboCountdownTime = time;
	}
	public void resetRaidComboCountdownTime(){
		this.timeFromRaidComboCountdownStarted = 0.0f;
	}
	//レイド戦コンボ中カウントダウンの残り秒数を計算して取得
	public float getRaidComboTimeLimit() {
		float timeLimit = this.raidComboCountdownTime - this.timeFromRaidComboCountdownStarted;
		if(timeLimit < 0.0f) timeLimit = 0.0f;
		return timeLimit;
	}

	#endregion

	#region Restart Game
	/// <summary>
	/// Covers the screen, and StartRestartGame runs when the effect ends. alreadytInEffect makes
	/// the final changeScene skip a second cover effect. currentScene must be set here.
	/// </summary>
	public void RestartGame()
	{
		maskObject.SetActive(true);
		effect.inEffectFunc(base.gameObject, "StartRestartGame", currentScene.topObject);
		this.alreadytInEffect = true;
	}
	/// <summary>
	/// Shows the large loading overlay, clears quest data and restarts the DLC download for the
	/// "starter" package before WaitDLCEnd continues.
	/// </summary>
	private void StartRestartGame()
	{
		Singleton<LoadingManager>.instance.RemoveLoading();
		Singleton<LoadingManager>.instance.StartLoading(LOADING_TYPE.LOADING_LARGE,UnityEngine.Color.black);

		//クエストマネージャクリア
		Singleton<Quest.QuestManager>.instance.DataClear();
		
		DLCManager.Init();
		DLCManager.setPackage("starter");
		DLCManager.Start();

		StartCoroutine("WaitDLCEnd");
	}

	/// <summary>
	/// Destroys every loaded root and empties both lists while the DLC download runs. When the
	/// download is done, it applies the starter version, reloads master and quest data and resets
	/// the transition flags.
	/// </summary>
	private IEnumerator WaitDLCEnd()
	{
		yield return new UnityEngine.WaitForSeconds(1f);

		iTween.Stop();

		//キャラクタークラスからキャッシュクリア
		MCharactor.CacheClear();
		MCard.CacheClear();

		//もろもろのtopObjectをDestroy
		foreach (SceneWrapper scene in loadedScenes){
			Destroy(scene.topObject);
		}
		loadedScenes.Clear();
		sceneStack.Clear();

		while(!DLCManager.isDone()) yield return null;
		
		string starter_version = string.Empty;
		if(GlobalObject.Config.packageList.TryGetValue("starter", out starter_version))
		{
			Environ.DLCVersion = starter_version;
		}
		MasterData.RestartGame();

		//ポップアップ殺す
		Singleton<PopupManager>.instance.RestartGame();

		System.GC.Collect();

		yield return null;
		
		//クエストサーバからデータ取ってくる
		Quest.QuestManager tmp = Singleton<Quest.QuestManager>.instance;
		yield return StartCoroutine(tmp.QuestDataLoader());
		
		yield return null;

		// With currentScene null, the consent gate passes and there is no old root to unload or to
		// trigger a tips popup.
		currentScene = null;
		Singleton<LoadingManager>.instance.RemoveLoading();
		isHTTPRequestRunning = false;
		isSceneChageRunning = false;
		dontGlobalMenu = true;
		enableGlobalMenu();
		// dontStack keeps the back stack empty after the restart.
		changeScene("userHome",null,true);

	}
	#endregion

	#region Async Scene Change

	/// <summary>
	/// First half of the response-driven transition. It takes the lock, records the target and
	/// covers the screen. prepareEffectEnd runs when the cover effect ends, or at once if the
	/// screen is already covered. Returns false if a transition is running.
	/// </summary>
	private bool changeScenePrepare(string sceneName, object[] args = null, Action<SceneBase, HTTP.ResponseMessage> func = null, bool dontGlobalMenu = false) 
	{
		if (this.isSceneChageRunning)
			return false;
		
		this.isSceneChageRunning = true;
		this.dontGlobalMenu = dontGlobalMenu;
		this.args = args;
		this.sceneStartFunc2 = func;
		this.nextSceneName = sceneName;
		
		this.maskObject.SetActive(true);
		this.oldSceneObject = this.getCurrentSceneObject();
		
		if(!alreadytInEffect) this.effect.inEffectFunc(base.gameObject, "prepareEffectEnd", this.oldSceneObject);
		else prepareEffectEnd();
		
		return true;
	}

	/// <summary>
	/// Sends the target scene's request if it has one. The old scene is unloaded and the new one
	/// loaded only after a successful response. Without a request, both happen at once.
	/// </summary>
	private void prepareEffectEnd()
	{
		HTTP.RequestMessage req = GetSceneRequestAPI(nextSceneName, args);

		if (req != null) {
			isHTTPRequestRunning = true;
			req.Send(
				(HTTP.ResponseMessage response) => {
					isHTTPRequestRunning = false;

					UnloadScene(oldSceneObject);
					StartCoroutine(LoadScene(response));

				},
				(HTTP.ResponseMessage error_response) => {
					// Only a non-null error response reveals the old scene again, leading to
					// ErrorResponseEffectEnd, which releases the lock and keeps the current scene.
					if(error_response != null)
					{
						this.isHTTPRequestRunning = false;
						this.alreadytInEffect = false;
						this.effect.outEffectFunc(base.gameObject, "ErrorResponseEffectEnd", this.getCurrentSceneObject());
					}
					if(is_disptips)
					{
						Singleton<PopupManager>.instance.hideTipsPopup();
						is_disptips = false;
						Singleton<LoadingManager>.instance.RemoveLoading();
					}
				}
			);
		} else {
			UnloadScene(oldSceneObject);
			StartCoroutine(LoadScene(null));
		}

        // Runs right after Send returns, before any response. Leaving an existing scene for a
        // listed target starts the tips popup and records start_time for its minimum display time.
        if (oldSceneObject != null && DispTipsScenes.ContainsKey(nextSceneName))
        {
            Singleton<PopupManager>.instance.showTipsPopup(DispTipsScenes[nextSceneName], true);
            is_disptips = true;
            start_time = UnityEngine.Time.time;
            Singleton<LoadingManager>.instance.StartLoading(LOADING_TYPE.LOADING);
        }
	}

	public void RemoveTipsPopup()
	{
		if(is_disptips)
		{
			Singleton<PopupManager>.instance.hideTipsPopup();
			is_disptips = false;
			Singleton<LoadingManager>.instance.RemoveLoading();
		}
	}

	/// <summary>
	/// Error counterpart of secondEffectEnd. It releases the lock without clearing caches, and the
	/// current scene stays as it was.
	/// </summary>
	private void ErrorResponseEffectEnd()
	{
		this.maskObject.SetActive(false);
		this.effect.finishEffect();
		this.isSceneChageRunning = false;
	}


	/// <summary>
	/// Skipped in non-additive mode, where the whole level is replaced, and when the target is the
	/// current scene, whose root must stay active. The wrapper stays in loadedScenes, so a later
	/// visit reactivates this root.
	/// </summary>
	private void UnloadScene(UnityEngine.GameObject scene)
	{
		if (!this.isSceneChangeLoadAdditive || (this.currentScene != null && this.currentScene.name == this.nextSceneName))
			return;

		if (scene == null)
			return;

		SceneBase sb = scene.GetComponent<SceneBase>();
		if (sb == null)
			return;
		
		sb.UnloadTexture();
		sb.is_enable_destroy = true;
		scene.SetActive(false);
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
	}
	
	/// <summary>
	/// Waits one frame and starts the BGM. It reuses a loaded wrapper or loads the level with
	/// activation allowed at below-normal priority, polling every 0.0666 s until it is done.
	/// </summary>
	private IEnumerator LoadScene(HTTP.ResponseMessage response)
	{
		yield return null;

		if(!string.IsNullOrEmpty(nextSceneName) && Seisyunhime.SceneBGMList.ContainsKey(nextSceneName))
		{
			Singleton<SoundManager>.instance.playBGMWithCrossFade(Seisyunhime.SceneBGMList[nextSceneName]);
		}

		var newScene = this.getLoadedSceneWrapper(nextSceneName);
		this.loadAsync = null;

		if (newScene == null)
		{
			if (this.isSceneChangeLoadAdditive) {
				this.loadAsync = UnityEngine.Application.LoadLevelAdditiveAsync(nextSceneName);
				this.loadAsync.allowSceneActivation = true;
				this.loadAsync.priority = (int)UnityEngine.ThreadPriority.BelowNormal;
			} else {
				Singleton<RenderManager>.instance.reset();
				this.loadedScenes.Remove(this.currentScene);
				
				this.loadAsync = UnityEngine.Application.LoadLevelAsync(nextSceneName);
				this.loadAsync.allowSceneActivation = true;
				this.loadAsync.priority = (int)UnityEngine.ThreadPriority.BelowNormal;
			}
			
			// The new wrapper has no root yet. getCurrentSceneObject finds it later, once the
			// level is active.
			newScene = new SceneWrapper(nextSceneName, null, dontGlobalMenu);

			while(!this.loadAsync.isDone){
				yield return waitForSeconds;
			}
		}


		if (!this.loadedScenes.Contains(newScene)) {
			this.loadedScenes.Add(newScene);
		}

		// Activation was already allowed above, so in this path the block normally only clears
		// loadAsync.
		if (this.loadAsync != null) {
			if (!this.loadAsync.allowSceneActivation) {
				this.loadAsync.allowSceneActivation = true;
				yield return waitForSeconds;
			}
			this.loadAsync = null;
		}
		
		if (this.currentScene == newScene) {
			this.oldSceneObject = null;
			this.newScene = null;
			this.prevScene = this.currentScene;
		} else {
			if (newScene.topObject != null) {
				newScene.topObject.SetActive(true);
			}
			this.prevScene = this.currentScene;
			this.currentScene = newScene;
	
			this.oldSceneObject = null;
			this.newScene = null;
		}
		
		if (this.globalMenu == null) {
			this.createGlobalMenu();
		}
		
		if (this.currentScene.dontDispGlobalMenu) {
			this.disableGlobalMenu();
		} else {
			this.enableGlobalMenu();
			var gmParts = this.getGlobalMenuParts();
			var go = this.getCurrentSceneObject();

            if (this.m_helpDict.ContainsKey(this.getCurrentSceneName()))
                gmParts.SetHelp(true, this.m_helpDict[this.getCurrentSceneName()]);
            else
                gmParts.SetHelp(false, null);


            SceneBase sb = go.GetComponent<SceneBase>();
            gmParts.sceneChange(sb);
		}
		
		if (this.sceneStartFunc2 != null)
		{
			var go = this.getCurrentSceneObject();
			if (go != null) {
				go.GetComponent<SceneBase>().ReloadTexture();
				go.GetComponent<SceneBase>().is_enable_destroy = false;
				this.sceneStartFunc2(go.GetComponent<SceneBase>(), response);
			}
		}
		

        // Keeps the tips popup up for at least 2 s. Shown at 10.0 with a load finished at 10.8, it
        // waits until 12.0. A 3 s load does not wait at all.
        if (is_disptips)
        {
            float time_count = UnityEngine.Time.time - start_time;
            while (time_count < 2.0f)
            {
                yield return null;
                time_count = UnityEngine.Time.time - start_time;
            }
			Singleton<PopupManager>.instance.hideTipsPopup();
			is_disptips= false;
			Singleton<LoadingManager>.instance.RemoveLoading();
		}

		this.showSubTutorial(); 
		// The reveal effect calls secondEffectEnd, which ends the transition and releases the
		// lock.
		this.effect.outEffectFunc(base.gameObject, "secondEffectEnd", this.getCurrentSceneObject());
	}
	#endregion
}
