/*
 * Runs the gacha screen: a set of tab pages, each with an AbstractGachaTab component, plus a
 * shared arrow and window and a side detail button. Init records each object's home position by
 * instance id, and every later slide targets an offset from those records, so Init must run before
 * any slide. Server data reaches ViewInitCore, which feeds the gacha index result to every page
 * and picks the opening tab. Changing tabs slides everything out, then the page tween's completion
 * calls switchedTab, which shows the chosen page and slides everything back in. Button handlers
 * pass paging, draws and the detail popup to the active page's component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaScene : SceneBase, UIReceiver{
	/// <summary>
	/// Each value must equal the name of a page GameObject, because searchActiveTab, switchTab and
	/// pageNameToTabName all find pages by name.
	/// </summary>
	public const string TAB_EVENT = "tabEventGacha";  //!< 切り替えタブ
	public const string TAB_FILM = "tabFilmGacha";    //!< 切り替えタブ
	public const string TAB_POINT = "tabPointGachaBtn";  //!< 切り替えタブ
    public const string TAB_TICKET = "tabTicketGachaBtn";    //!< 切り替えタブ
	//レイアウトとLWFタブに表示するボタンの対応表
	private Dictionary<string, string> pageNameToTabName
		= new Dictionary<string, string>()
		{
			{TAB_EVENT, "tabEventGachaBtnMC"},
			{TAB_FILM , "tabFilmGachaBtnMC"},
			{TAB_POINT, "tabPointGachaBtnMC"},
			{TAB_TICKET, "tabTicketGachaBtnMC"},
		};
	
	/// <summary>
	/// Every page name must be a key of pageNameToTabName, or the indexer throws
	/// KeyNotFoundException in switchTab and switchedTab. ViewInitCore calls setData on each page's
	/// AbstractGachaTab.
	/// </summary>
	public List<GameObject> pages = new List<GameObject>();
	public GameObject arrow;
	public GameObject window;
	public GameObject detail;
	public LWFParts lwfTab;
	/// <summary>
	/// Its isEnable picks the 4-tab or 3-tab layout and whether the event tab opens first.
	/// </summary>
	public GachaTabEvent eventTab;

	/// <summary>
	/// Set only after the first ViewInitCore, so a resume from pause refetches data only once the
	/// screen has been built.
	/// </summary>
	private bool isInit = false;
	/// <summary>
	/// Opened when no tab is requested and the event tab is not enabled.
	/// </summary>
	private string defaultTab = TAB_FILM;
	/// <summary>
	/// Null means no page has been chosen yet, and switchTab then skips the slide-out. ViewInitCore
	/// reads its name to reopen the same tab after a reload.
	/// </summary>
	private GameObject m_activeTab = null;
	/// <summary>
	/// Home positions keyed by GetInstanceID, filled by registerPosition; getPosition throws for an
	/// object never registered.
	/// </summary>
	private Dictionary<int, Vector3> defaultPositions = new Dictionary<int, Vector3>();
	/// <summary>
	/// These slide vertically together with the pages, while sideBtnObjList slides horizontally and
	/// stays out on the point tab.
	/// </summary>
	private List<GameObject> commonObjList = new List<GameObject>();
	private List<GameObject> sideBtnObjList = new List<GameObject>();
	
	public void UIReceiverReset(){
	}

	public GameObject getDelegateUIReceiver(){
		//（結果的に）UIReceiverで応答できるものをUIReceiver_Sceneからしか受け取らないことにしたので、
		//自身でUIReceiverを返す
		return null;
	}

	/// <summary>
	/// The lists are cleared before filling, so a repeated Init does not add duplicates. The
	/// positions the objects have at this moment become their home positions.
	/// </summary>
	public override void Init(){
		base.Init();
		
		commonObjList.Clear();
		commonObjList.Add(arrow);
		commonObjList.Add(window);
		
		sideBtnObjList.Clear();
		sideBtnObjList.Add(detail);
		
		foreach(GameObject page in pages) {
			this.registerPosition(page);
		}
		foreach(GameObject commonObj in commonObjList) {
			this.registerPosition(commonObj);
		}
		foreach(GameObject sideBtnObj in sideBtnObjList) {
			this.registerPosition(sideBtnObj);
		}
	}
    /// <summary>
    /// Order of AddGet fixes the result indices: ViewInitCore reads results[1] as the gacha index
    /// and startTo reads results[2] as the intro-card list.
    /// </summary>
    public static HTTP.RequestMessage GetSendAPI(params object[] args)
    {
        var bulk = HTTP.RequestManager.API.bulk();
        bulk.AddGet("/api/wallet/query");
        bulk.AddGet("/api/gacha/index");
        bulk.AddGet("/api/gacha/introcard");

        return bulk;
    }
	
	/// <summary>
	/// stopITween snaps every object home before the rebuild. Only wallet and index are fetched,
	/// keeping the gacha index at results[1], and with no intro-card request the intro movie cannot
	/// replay.
	/// </summary>
	public void ViewInit() {
		stopITween();
		
		var bulk = HTTP.RequestManager.API.bulk();
        bulk.AddGet("/api/wallet/query");
        bulk.AddGet("/api/gacha/index");
        bulk.SetLoading(LOADING_TYPE.LOADING_LARGE);
        bulk.Send((response) => {
            ViewInitCore(response.data);
        });
	}
	public void ViewInitCore(JSON.JsonParse data, string opneTabName = null) {
        // Gacha point and master data are stored before any setData, because the tabs sort their
        // lists by display_order looked up through GachaManager.GetGashapon.
        JSON.JsonParse gachaPoint = data["results"][1];

		GachaManager.User.Data.Set("gachapoint", gachaPoint["current_point"].value);
		GachaManager.SetMasterData(gachaPoint["master_data"]);
		
		foreach(GameObject page in pages) {
			AbstractGachaTab tab = page.GetComponent<AbstractGachaTab>();
			tab.setData(gachaPoint);
		}
        LWF.Movie MainBtnMC = lwfTab.lwfSearchMovieInstance("tabMC");
		
		if (eventTab.isEnable()) {
			MainBtnMC.GotoAndStop("4tab");
		} else {
			MainBtnMC.GotoAndStop("3tab");
		}

		// Applies the frame change at once, before switchTab looks up the tab button movies.
		lwfTab.ForceExec();

		// With no active tab the choice is: the requested name, else the event tab when enabled,
		// else defaultTab. With an active tab its name is kept and the field cleared, because
		// switchTab returns at once for the current name; clearing sends it down the first-time
		// path so switchedTab redraws with the new data.
		if(m_activeTab == null) {
			if(string.IsNullOrEmpty(opneTabName)) {
				//アクティブなタブを指定する
				if (eventTab.isEnable()) {
					switchTab(TAB_EVENT);
				} else {
					switchTab(defaultTab);
				}
			} else {
				switchTab(opneTabName);
			}
		} else {
			string activeTab = m_activeTab.name;
			m_activeTab = null;
			switchTab(activeTab);
		}
		isInit = true;
	}
	public override void startTo(params object[] args){
        var sm = Singleton<SceneManager>.instance;
        sm.setBackground("Images/Background/back_campus", this.backgroundType);
		sm.enableBackground();

		//ビュー初期化時にアクティブなタブを指定する対応を作る
		m_activeTab = null;
		
		// A non-string args[0] makes the cast throw InvalidCastException.
		string activeTab = null;
		if(args != null && args.Length > 0) {
			activeTab = (string)args[0];
		}
		// A card is skipped when the stored time sorts at or after its begin_at; equal strings
		// give 0 and skip. The check depends on both strings using a format whose string order
		// matches time order.
		string lastestShowDatetime = null;
		if(GlobalObject.Config.userData.ContainsKey("lastest_show_datetime")) {
			lastestShowDatetime = GlobalObject.Config.userData["lastest_show_datetime"];
		}
		
		var introCardList = new List<JSON.JsonParse>();
		foreach(JSON.JsonParse introCard in this.sceneData["results"][2]["introcard_list"]) {
			if(lastestShowDatetime != null
				&& String.Compare(lastestShowDatetime, introCard["begin_at"].ToString()) >= 0) {
				continue;
			}
			introCardList.Add(introCard);
		}
		// The view is built before the intro movie starts, so the screen is ready behind it.
		ViewInitCore(this.sceneData, activeTab);
		
		if(introCardList.Count > 0) {
			// Storing the access time and saving it before the movie plays means the next visit
			// shows only cards whose begin_at sorts after it.
			GlobalObject.Config.userData["lastest_show_datetime"] = this.sceneData["results"][2]["api_access_time"].ToString();
			GlobalObject.Config.Save();
			MovieChainer chain = MovieManager.NewChain();
			chain.Add(new NewCardIntroMovie(introCardList));
			chain.Play();
		}
	}
	/// <summary>
	/// Unlike startTo, m_activeTab is kept, so ViewInitCore reopens the tab that was showing.
	/// </summary>
	public override void backTo(params object[] args){
        var sm = Singleton<SceneManager>.instance;
        sm.setBackground("Images/Background/back_campus", this.backgroundType);
		sm.enableBackground();

		ViewInitCore(sceneData);

	}

	private void e_tabEventGachaBT(UIEvent e) {
        // The event tab reacts to touchEventp, whereas the other tabs react to single tap or long
        // press.
        if (!e.touchEventp()) return;
        Singleton<LWFManager>.instance.SetPushedButton();
        this.switchTab(TAB_EVENT);
	}
	private void e_tabFilmGachaBT(UIEvent e) {
		if(!e.singleTapEventp() && !e.longPressEventp()) {
			return;
		}
        Singleton<LWFManager>.instance.SetPushedButton();
        this.switchTab(TAB_FILM);
	}
	private void e_tabPointGachaBT(UIEvent e) {
		if(!e.singleTapEventp() && !e.longPressEventp()) {
			return;
		}
        Singleton<LWFManager>.instance.SetPushedButton();
        this.switchTab(TAB_POINT);
	}
    private void e_tabTicketGachaBT(UIEvent e)
    {
        if (!e.singleTapEventp() && !e.longPressEventp())
        {
            return;
        }
        Singleton<LWFManager>.instance.SetPushedButton();
        this.switchTab(TAB_TICKET);
    }

	
	/// <summary>
	/// Pages through the gachas of the active tab; nothing happens before a tab is chosen or when
	/// the page lacks an AbstractGachaTab.
	/// </summary>
	private void e_arrow_RBT2(UIEvent e) {
		if(!e.singleTapEventp() && !e.longPressEventp()) {
			return;
		}
		if(m_activeTab == null) {
			return;
		}
		
		AbstractGachaTab tab = m_activeTab.GetComponent<AbstractGachaTab>();
		if(tab == null) {
			return;
		}
        Singleton<LWFManager>.instance.SetPushedButton();
		tab.goNext();
	}
	private void e_arrow_LBT2(UIEvent e) {
		if(!e.singleTapEventp() && !e.longPressEventp()) {
			return;
		}
		if(m_activeTab == null) {
			return;
		}
		
		AbstractGachaTab tab = m_activeTab.GetComponent<AbstractGachaTab>();
		if(tab == null) {
			return;
		}
        Singleton<LWFManager>.instance.SetPushedButton();
		tab.goPrev();
	}
	/// <summary>
	/// Callers check m_activeTab for null first; which commodity gets drawn is up to the tab.
	/// </summary>
	private void drawGachaSingle() {
		AbstractGachaTab tab = m_activeTab.GetComponent<AbstractGachaTab>();
		if(tab == null) {
			return;
		}
        Singleton<LWFManager>.instance.SetPushedButton();
		tab.drawGachaSingle();
	}
	private void drawGachaMulti() {
		AbstractGachaTab tab = m_activeTab.GetComponent<AbstractGachaTab>();
		if(tab == null) {
			return;
		}
        Singleton<LWFManager>.instance.SetPushedButton();
		tab.drawGachaMulti();
	}
	/// <summary>
	/// On both film and point pages the large and small1 buttons draw single and small2 draws
	/// multi.
	/// </summary>
	private void e_filmGacha_largeBT(UIEvent e) {
		if(!e.touchEventp()) {
			return;
		}
		if(m_activeTab == null) {
			return;
		}
		drawGachaSingle();
    }
    private void e_filmGacha_small1BT(UIEvent e) {
		if(!e.touchEventp()) {
			return;
		}
		if(m_activeTab == null) {
			return;
		}
        drawGachaSingle();
    }
    private void e_filmGacha_small2BT(UIEvent e) {
		if(!e.touchEventp()) {
			return;
		}
		if(m_activeTab == null) {
			return;
		}
        drawGachaMulti();
    }
	
	private void e_pointGacha_largeBT(UIEvent e) {
		if(!e.touchEventp()) {
			return;
		}
		if(m_activeTab == null) {
			return;
		}
		drawGachaSingle();
    }
    private void e_pointGacha_small1BT(UIEvent e) {
		if(!e.touchEventp()) {
			return;
		}
		if(m_activeTab == null) {
			return;
		}
        drawGachaSingle();
    }
    private void e_pointGacha_small2BT(UIEvent e) {
		if(!e.touchEventp()) {
			return;
		}
		if(m_activeTab == null) {
			return;
		}
        drawGachaMulti();
    }
	
	private void e_detailBT(UIEvent e) {
		if(!e.singleTapEventp() && !e.longPressEventp()) {
			return;
		}
		if(m_activeTab == null) {
			return;
		}
		
		AbstractGachaTab tab = m_activeTab.GetComponent<AbstractGachaTab>();
		if(tab == null) {
			return;
		}
        Singleton<LWFManager>.instance.SetPushedButton();
		tab.showDetailPopup();
	}
	
	/// <summary>
	/// The tab highlight changes at once, but the page content changes only after slide-out
	/// finishes and its callback runs switchedTab.
	/// </summary>
	private void switchTab(string activeTab) {
        Singleton<LWFManager>.instance.SetPushedButton();
		if(m_activeTab == null) {
			m_activeTab = this.searchActiveTab(activeTab);
			this.switchedTab();
		} else if(m_activeTab.name == activeTab) {
			return;
		} else {
			//現在アクティブなページを取得しておく
			m_activeTab = this.searchActiveTab(activeTab);
			
			foreach(GameObject page in pages) {
				LWF.Movie tab = lwfTab.lwfSearchMovieInstance(this.pageNameToTabName[page.name]);
				if(tab == null) {
					continue;
				}
				if(page.name == m_activeTab.name) {
					lwfTab.setMovieSelected(tab, true);
				} else {
					lwfTab.setMovieSelected(tab, false);
				}
			}
			slideOut();
		}
	}
	/// <summary>
	/// Returns the first page whose name matches, or null when none does.
	/// </summary>
	private GameObject searchActiveTab(string activeTab) {
		GameObject result = null;
		foreach(GameObject page in pages) {
			if(page.name == activeTab) {
				result = page;
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// Only the active page stays enabled. stopITween halts running tweens and snaps objects home
	/// so offsets start from home. Example: a page at home y=100 starts at y=-500, and the detail
	/// button starts 200 to the right.
	/// </summary>
	private void switchedTab() {
		foreach(GameObject page in pages) {
			LWF.Movie tab = lwfTab.lwfSearchMovieInstance(this.pageNameToTabName[page.name]);
			if(page.name == m_activeTab.name) {
				page.SetActive(true);
				lwfTab.setMovieSelected(tab, true);
			} else {
				page.SetActive(false);
				lwfTab.setMovieSelected(tab, false);
			}
		}
		stopITween();
		// スライドイン開始位置へ移動
		foreach(GameObject page in pages) {
			page.transform.position = this.getPosition(page, 0, -600);
		}
		foreach(GameObject commonObj in commonObjList) {
			commonObj.transform.position = this.getPosition(commonObj, 0, -600);
		}
		foreach(GameObject sideBtnObj in sideBtnObjList) {
			sideBtnObj.transform.position = this.getPosition(sideBtnObj, 200, 0);
		}
		activeTab();
		slideIn();
	}
	/// <summary>
	/// The window jumps to the tab's frame and is executed right away, before showInitialScreen
	/// fills it.
	/// </summary>
	private void activeTab() {
        LWFParts LWF_window = window.GetComponent<LWFParts>();
		AbstractGachaTab tab = m_activeTab.GetComponent<AbstractGachaTab>();

		LWF_window.lwfSearchMovieInstance("gachaMainMC").GotoAndStop(tab.getFrameName());
		LWF_window.ForceExec();
		
		tab.showInitialScreen();
	}

	
	/// <summary>
	/// Pages get switchedTab as their completion callback; moveTo places inactive pages without a
	/// tween, so the callback can come only from an enabled page.
	/// </summary>
	private void slideOut() {
		foreach(GameObject page in pages) {
			this.moveTo(page, this.getPosition(page, 0, -600), true, "switchedTab");
		}
		foreach(GameObject commonObj in commonObjList) {
			this.moveTo(commonObj, this.getPosition(commonObj, 0, -600));
		}
		foreach(GameObject sideBtnObj in sideBtnObjList) {
			this.moveTo(sideBtnObj, this.getPosition(sideBtnObj, 200, 0));
		}
	}
	private void slideIn() {
		foreach(GameObject page in pages) {
			iTween.Stop(page);
			this.moveTo(page, this.getPosition(page, 0, 0));
		}
		foreach(GameObject commonObj in commonObjList) {
			this.moveTo(commonObj, this.getPosition(commonObj, 0, 0));
		}
		// On the point tab the side buttons are left 200 to the right, keeping the detail button
		// off screen.
		if (m_activeTab.name != TAB_POINT){
			foreach(GameObject sideBtnObj in sideBtnObjList) {
				this.moveTo(sideBtnObj, this.getPosition(sideBtnObj, 0, 0));
			}
		}
	}

	/// <summary>
	/// These move one object back to its home or 200 units to the right of it.
	/// </summary>
	private void slideInButton(GameObject go) {
		this.moveTo(go, this.getPosition(go, 0, 0));
	}
	private void slideOutButton(GameObject go) {
		this.moveTo(go, this.getPosition(go, 200, 0));
	}
	
	/// <summary>
	/// An active object tweens to the absolute position over 0.3 seconds with easeOutQuad;
	/// oncomplete is sent by name to this scene's GameObject. An inactive object jumps there when
	/// force is true and otherwise stays put.
	/// </summary>
	private void moveTo(GameObject go, Vector3 pos, bool force = true, string oncomplete = null) {
		if(go.activeSelf) {
			if(oncomplete == null) {
				iTween.MoveTo(go , iTween.Hash(
					"easetype", iTween.EaseType.easeOutQuad,
					"x", pos.x,
					"y", pos.y,
					"z", pos.z,
					"time", 0.3));
			} else {
				iTween.MoveTo(go , iTween.Hash(
					"easetype", iTween.EaseType.easeOutQuad,
					"x", pos.x,
					"y", pos.y,
					"z", pos.z,
					"time", 0.3,
					"oncomplete", oncomplete,
					"oncompletetarget", this.gameObject));
			}
		} else if(force == true) {
			go.transform.position = pos;
		}
	}
	
	/// <summary>
	/// Example: home (10,50,0) with offsets (0,-600) gives (10,-550,0).
	/// </summary>
	private Vector3 getPosition(GameObject go, int offsetx = 0, int offsety = 0) {
		Vector3 position = this.defaultPositions[go.GetInstanceID()];
		position.x += offsetx;
		position.y += offsety;
		return position;
	}
	
	private void registerPosition(GameObject go) {
		this.defaultPositions[go.GetInstanceID()] = go.transform.position;
	}
	
	/// <summary>
	/// Objects that were never registered are left where they are.
	/// </summary>
	private void resetPosition(GameObject go) {
		int instanceId = go.GetInstanceID();
		if(this.defaultPositions.ContainsKey(instanceId)) {
			go.transform.position = this.defaultPositions[instanceId];
		}
	}
	
	private void stopITween() {
		foreach(GameObject page in pages) {
			iTween.Stop(page);
			this.resetPosition(page);
		}
		foreach(GameObject commonObj in commonObjList) {
			iTween.Stop(commonObj);
			this.resetPosition(commonObj);
		}
		foreach(GameObject sideBtnObj in sideBtnObjList) {
			iTween.Stop(sideBtnObj);
			this.resetPosition(sideBtnObj);
		}
	}
	
	/// <summary>
	/// Tweens are stopped and objects reset only when is_enable_destroy is set.
	/// </summary>
	private void OnDisable() {
		if(this.is_enable_destroy) {
			stopITween();
		}
	}
	
	void OnApplicationPause (bool pauseStatus) {
		// pauseStatus is false on resume, so data is refetched when the app returns to the
		// foreground after the screen was built.
		if (isInit && !pauseStatus) {
			this.ViewInit();
		}
	}
}
