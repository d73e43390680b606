/*
 * Runs the global menu overlay: a bottom menu panel that slides up by one world height to open and
 * back down to close, the return, back and help buttons, and a date label. Touch callbacks
 * arriving through the UIParts overrides go to whichever of three menu button groups contains the
 * point, and the group hit last is cancelled when the pointer moves to another target. Handlers
 * named e_* mostly call changeScene, which closes an open menu before asking SceneManager to
 * switch. awakeInit must run first, because it captures the closed menu position that opening,
 * closing, resetting and OnDisable all return to. startInit then lays out the buttons and hides
 * help, return and back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Acts as a UIParts, as the swipe detector's left/right listener and as a UIReceiver; isMenuOpen
/// and lastParts hold the state that input routing and menu open/close share.
/// </summary>
public class GlobalMenuParts : UIParts, SwipeDetector.ISwipeLeftRightListener, UIReceiver
{
    public UIParts bottomMenu;
    public UIParts closeButton;
    public UIParts returnButton;
    public UIParts back;
    public UIParts slideButtons1;
    public UIParts slideButtons2;
    public UIParts underButtons;
    public GameObject slideBackground;
    public GameObject helpObject;

    public GameObject _slideBackgroundLeft;
    public GameObject _slideBackgroundCenter;
    public GameObject _slideBackgroundRight;
    public GameObject _slideBackgroundRinko;
    public GameObject _slideBackgroundBottom;

    /// <summary>
    /// Path given to GlobalObject.Disk.LoadTexture with a ".png" extension in awakeInit; if no
    /// texture loads, createMesh returns and no background mesh is built.
    /// </summary>
    public string slideBackgroundTexturePath;

    public float slideButtons2LeftX;
    public float slideButtons2RightX;

    /// <summary>
    /// Duration in seconds of the iTween slide used by both menuOpen and menuClose.
    /// </summary>
    public float menuOpenCloseTime = 0.6f;
    public float menuSlideTime = 0.6f;

    public SwipeDetector swipeDetector;

    public UIParts menuButtonsParts1;
    public UIParts menuButtonsParts2;
    public UIParts menuButtonsParts3;

    public LWFParts baseParts;

	/// <summary>
	/// Closed resting position of the bottom menu, captured once in awakeInit before any tween
	/// moves it; open, close and reset all work relative to it.
	/// </summary>
	private Vector3 bottomMenuPosition;

    private bool isViewHeaders = true;

	/// <summary>
	/// Button group that received the previous routed event; containsParts compares against it so a
	/// group is told onCancel when the pointer leaves it.
	/// </summary>
	private UIParts lastParts = null;

    private MUser User = MUser.Get();

    /// <summary>
    /// Help list handed unchanged to the help popup; it stays null unless SetHelp is given one.
    /// </summary>
    private List<string> m_helpList = null;
    /// <summary>
    /// Remembered so that setMenuButton can reapply the pending layout of group 3 when startInit
    /// rebuilds the buttons.
    /// </summary>
    private bool m_isPending = false;

    /// <summary>
    /// Keys for the first slide button set; each key becomes the movie clip name "u_" + key + "MC".
    /// </summary>
    private List<string> slideButtons1List = new List<string>() {
        "story", "blog", "gacha", "news"
    };
    /// <summary>
    /// Keys for the second slide button set, using the same "u_" + key + "MC" naming;
    /// setEnableMenuButton checks slideButtons1List first, so a key in both would only reach set 1.
    /// </summary>
    private List<string> slideButtons2List = new List<string>() {
        "quest", "pvp", "mission",
        "treasure", "shop",
        "deck", "combine", "playerStatus",
        "playerSkill", "friend",
        "guild", "card", "album", "present",
        "userHome", "homeWork", "loginBonus",
        "ranking",
        "help", "setting", "serialCode",
        "homePage", "recommend", "invitation"
    };
    /// <summary>
    /// Frame labels for the four slots of menuButtonsParts1; the lists for groups 2 and 3 work the
    /// same way.
    /// </summary>
    private List<string> menuButtonList1 = new List<string>() {
        "playerStatus", "playerSkill", "treasure", "shop"
    };
    private List<string> menuButtonList2 = new List<string>() {
        "present", "news", "loginBonus", "help"
    };
    private List<string> menuButtonList3 = new List<string>() {
        "serialCode", "homePage", "recommend", "setting"
    };

    /// <summary>
    /// Maps a scene name to its slide button key, and several scenes may share one key: both
    /// "freeGuild" and "guildTop" map to "guild". For example setEnableMenuButton("skillTree",
    /// false) looks up "playerSkill", finds it in slideButtons2List and greys out u_playerSkillMC.
    /// </summary>
    private Dictionary<string, string> slideButtonsSceneDict = new Dictionary<string, string>
    {
        { "story", "story" },
        { "blog", "blog" },
        { "gacha", "gacha" },
        { "questSelect", "quest" },
        { "pvpTop", "pvp" },
        { "raidTop", "mission" },
        { "treasure", "treasure" },
        { "shop", "shop" },
        { "deck", "deck" },
        { "combine", "combine" },
        { "playerStatus", "playerStatus" },
        { "skillTree", "playerSkill" },
        { "friend", "friend" },
        { "freeGuild", "guild" },
        { "guildTop", "guild" },
        { "cardList", "card" },
        { "album", "album" },
        { "PresentBox", "present" },
        { "userHome", "userHome" },
        { "subject", "homeWork" },
        { "loginBonusList", "loginBonus" },
        { "ranking", "ranking" },
        { "help", "help" },
        { "option", "setting" },
        { "serialCode", "serialCode" },
        { "recommendApp", "recommend" },
        { "referral", "invitation" },
    };

    /// <summary>
    /// Filled in asynchronously by the callback registered in initRender, so it is null until
    /// RenderManager invokes that callback.
    /// </summary>
    private UpperRenderData prd;

    /// <summary>
    /// Reports the full world size, so the whole screen counts as this part's area.
    /// </summary>
    public override float getWidth()
	{
		return Seisyunhime.worldWidth;
	}

	public override float getHeight()
	{
        return Seisyunhime.worldHeight;
	}

    /**
     * @breaf 座標からヒットするパーツを探す
     */ 
    private UIParts containsParts(Vector2 pos) {
        UIParts thisParts = null;
        if (menuButtonsParts1.contains(pos)) {
            thisParts = menuButtonsParts1;
        } else if(menuButtonsParts2.contains(pos)) {
            thisParts = menuButtonsParts2;
        } else if(menuButtonsParts3.contains(pos)) {
            thisParts = menuButtonsParts3;
        }
        if (lastParts != null && lastParts != thisParts) {
            lastParts.onCancel(pos);
        }
        lastParts = thisParts;
        return thisParts;
    }

    /// <summary>
    /// A tap reaches only the group under the point; a miss returns false so the event is not
    /// treated as handled.
    /// </summary>
    public override bool onSingleTap(Vector2 pos)
    {
        UIParts parts = containsParts(pos);
        if (parts != null) {
            return parts.onSingleTap(pos);
        }
        return false;
    }

    public override bool onLongPress(Vector2 pos)
    {
        UIParts parts = containsParts(pos);
        if (parts != null) {
            return parts.onLongPress(pos);
        }
        return false;
    }

    public override void onDown(Vector2 pos)
    {
        UIParts parts = containsParts(pos);
        if (parts != null) {
            parts.onDown(pos);
        }
    }

    /// <summary>
    /// Flings skip the button groups and go to the swipe detector, which calls back into
    /// onSwipeLeft or onSwipeRight because awakeInit registered this object as its listener.
    /// </summary>
    public override bool onFling(Vector2 p1, Vector2 p2, float vx, float vy)
    {
        if (swipeDetector != null) {
            return swipeDetector.onFling(p1, p2, vx, vy);
        }
        return false;
    }

    /// <summary>
    /// The target is picked by the current end point p2, so dragging onto another group cancels the
    /// one the drag started on through containsParts.
    /// </summary>
    public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
    {
        UIParts parts = containsParts(p2);
        if (parts != null) {
            return parts.onDrag(p1, p2, dt);
        }
        return false;
    }

    public override bool onStationary(Vector2 pos)
    {
        UIParts parts = containsParts(pos);
        if (parts != null) {
            return parts.onStationary(pos);
        }
        return false;
    }

    /// <summary>
    /// containsParts may already cancel the previously hit group; the group now under the point is
    /// then cancelled as well.
    /// </summary>
    public override bool onCancel(Vector2 pos)
    {
        UIParts parts = containsParts(pos);
        if (parts != null) {
            return parts.onCancel(pos);
        }
        return false;
    }

    public override void onUp(Vector2 pos)
    {
        UIParts parts = containsParts(pos);
        if (parts != null) {
            parts.onUp(pos);
        }
    }

	/// <summary>
	/// Always returns true, so the swipe is consumed.
	/// </summary>
	public bool onSwipeLeft() {
        slideLeft();
        return true;
	}

	public bool onSwipeRight() {
        slideRight();
        return true;
    }
    
    /// <summary>
    /// Order matters: the render data is requested first, the background mesh is built from the
    /// loaded texture, and only then is the menu's closed position recorded.
    /// </summary>
    public override void awakeInit()
	{
		initRender();

        Texture2D texture = GlobalObject.Disk.LoadTexture(slideBackgroundTexturePath, ".png", false);
        createMesh(texture);

        bottomMenuPosition = bottomMenu.transform.position;

        if (swipeDetector != null) {
            swipeDetector.leftRightListener = this;
        }

        // Starts with no return callback, so the side return button falls back to
        // SceneManager.backScene.
        m_ReturenCallback = null;
	}

    /// <summary>
    /// The back button is hidden with animation off, so it snaps out of view at once instead of
    /// tweening away on start.
    /// </summary>
    public override void startInit()
    {
        base.startInit();
        setMenuButton();
        SetHelp(false);
        SetReturn(false);
        SetSceneBackReturn(false, false);
        setDate();
    }

    public RenderData getRenderData() {
        return prd;
    }
    
    public void initRender() {
        // The callback stores the upper render data and moves this whole object hierarchy onto its
        // layer; it returns true to the manager.
        Singleton<RenderManager>.instance.createUpperRenderData(gameObject, delegate(RenderData rd) {
            this.prd = rd as UpperRenderData;
            UIParts.setLayer(gameObject, prd.layer);
            return true;
        });
    }

	/// <summary>
	/// Each new scene decides whether headers are shown, and the menu is forced closed without
	/// animation.
	/// </summary>
	public void sceneChange(SceneBase scene) {
        isViewHeaders = scene.isViewGlobalMenuHeaders;
        UIReceiverReset();
	}

	private bool isMenuOpen = false;

	/// <summary>
	/// A call with the current state does nothing, so the listener is never added or removed twice.
	/// Closing cancels the group that was last touched with a zero position and forgets it; the
	/// close button is visible only while the menu is open.
	/// </summary>
	private void setIsMenuOpen(bool b) {
        if (b == isMenuOpen) {
            return;
        }
        if (b) {
            setListener();
        } else {
			if (lastParts != null) {
                lastParts.onCancel(Vector2.zero);
				lastParts = null;
			}
			removeListener();
        }
        isMenuOpen = b;
        
        closeButton.gameObject.SetActive(b);
    }

    /// <summary>
    /// Tweens back to the captured y and deactivates the panel in menuCloseComplete when the tween
    /// ends. isMenuOpen turns false at once, before the slide finishes, so a repeated call only
    /// restarts the tween.
    /// </summary>
    public void menuClose() {
        var obj = bottomMenu.getTranslateObject();
        float y = bottomMenuPosition.y;

        iTween.MoveTo(obj, iTween.Hash(
            "y", y, "time", menuOpenCloseTime,
            "oncomplete", "menuCloseComplete",
            "oncompletetarget", gameObject
            ));
        
        setIsMenuOpen(false);
	}

    /// <summary>
    /// The target is the closed y plus one world height; for example a closed y of -960 with a
    /// world height of 960 gives 0.
    /// </summary>
    private void menuOpen() {
        var obj = bottomMenu.getTranslateObject();
        float y = bottomMenuPosition.y + Seisyunhime.worldHeight;

        // Activated before the tween so the panel is visible while it slides in.
        obj.gameObject.SetActive(true);

        iTween.MoveTo(obj, iTween.Hash(
            "y", y, "time", menuOpenCloseTime
            ));

        setIsMenuOpen(true);
    }

    /// <summary>
    /// Called by iTween through the "oncomplete" name given in menuClose, so renaming it breaks the
    /// hide after closing.
    /// </summary>
    private void menuCloseComplete() {
        var obj = bottomMenu.getTranslateObject();
        obj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closing first makes sure the overlay does not stay open over the new scene.
    /// </summary>
    private void changeScene(string name, object[] args = null) {
        if (isMenuOpen) {
            menuClose();
        }
        Singleton<SceneManager>.instance.changeScene(name, args);
    }

	/// <summary>
	/// Always hides the panel; only when the menu was open is it also snapped back to the closed
	/// position and the open state cleared, with no tween involved.
	/// </summary>
	public void UIReceiverReset() {
        var obj = bottomMenu.getTranslateObject();
        obj.gameObject.SetActive(false);
		if (isMenuOpen) {
			obj.transform.position = bottomMenuPosition;
			setIsMenuOpen(false);
		}
	}
    public GameObject getDelegateUIReceiver() {
        return null;
    }

	private void slideRight() {

    }

    private void slideLeft() {

    }

    /// <summary>
    /// Toggles the menu; the menu, close and hardware menu buttons all come through here.
    /// </summary>
    public void menuButtonPush() {
        if (isMenuOpen) {
            menuClose();
        } else {
            menuOpen();
        }
    }

    public void hardMenuButtonPush() {
        menuButtonPush();
    }

    //////////////////////////////////////////////
	// Events UIButton
    //////////////////////////////////////////////
    private System.Action<UIEvent> m_ReturenCallback = null;
    public void setReturnButtonCallback(System.Action<UIEvent> callback)
    {
        m_ReturenCallback = callback;
    }
    public void clearReturnButtonCallback()
    {
    	m_ReturenCallback = null;
    }
    
    /**
     * @brief メニューボタン
     */  
    private void e_menuBT(UIEvent ev) {
        // Every handler reports the push to LWFManager before any check, so this runs for every
        // event that reaches it.
        Singleton<LWFManager>.instance.SetPushedButton();
        menuButtonPush();
    }
    
    /**
     * @brief クローズボタン
     */  
    private void e_closeBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        menuButtonPush();
    }

    /**
     * @brief リターンボタン
     */  
    private void e_returnBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        changeScene("userHome");
    }

    /**
     * @brief サイドボタンのマイクラスボタン
     */  
    private void e_side_myClassBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        // Only a single tap or a long press goes on to act; any other event type stops here.
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("userHome");
    }
    
    /**
     * @brief サイドボタンのリターンボタン
     */
    private void e_side_returnBT(UIEvent ev) {
        // Reports a cancel rather than a push to LWFManager, then either runs the registered
        // callback or goes back one scene.
        Singleton<LWFManager>.instance.SetCanceledButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
	    if(m_ReturenCallback != null)
	    {
	    	m_ReturenCallback(ev);
	    }
	    else
	    {
            Singleton<SceneManager>.instance.backScene();
        }
    }
    
    /**
     * @brief サイドボタンのクエストボタン
     */  
    private void e_u_questBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("questSelect");
    }
    
    /**
     * @brief サイドボタンのガチャボタン
     */  
    private void e_u_gachaBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("gacha");
    }
    
    /**
     * @brief サイドボタンのニュースボタン
     */  
    private void e_u_newsBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        // Opens a popup rather than a scene, so the menu is closed explicitly first; if it is
        // already closed, setIsMenuOpen does nothing and only the tween restarts.
        menuClose();
        Singleton<PopupManager>.instance.showNewsPopup("/information/index/", 1);
    }
    
    /**
     * @brief サイドボタンのミッションボタン
     */  
    private void e_u_missionBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
    }
    
    /**
     * @brief サイドボタンの宝箱ボタン
     */  
    private void e_u_treasureBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("treasure");
    }
    
    /**
     * @brief サイドボタンの編成ボタン
     */  
    private void e_u_deckBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("deck");
    }
    
    /**
     * @brief サイドボタンの合成ボタン
     */  
    private void e_u_combineBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("combine");
    }
    
    /**
     * @brief サイドボタンのプレイヤーステータスボタン
     */  
    private void e_u_playerStatusBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("playerStatus");
    }
    
    /**
     * @brief サイドボタンの友達ボタン
     */  
    private void e_u_friendBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("friend");
    }
    
    /**
     * @brief サイドボタンのショップボタン
     */  
    private void e_u_shopBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("shop");
    }
    
    /**
     * @brief サイドボタンのギルドボタン
     */  
    private void e_u_guildBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        // The guild button always opens "guildTop"; "freeGuild" exists only as a key in
        // slideButtonsSceneDict.
        changeScene("guildTop");
    }
    
    /**
     * @brief サイドボタンのカードボタン
     */  
    private void e_u_cardBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("cardList");
    }
    
    /**
     * @brief サイドボタンのアルバムボタン
     */  
    private void e_u_albumBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("album");
    }
    
    /**
     * @brief サイドボタンのブログボタン
     */  
    private void e_u_blogBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("blog");
    }
    
    /**
     * @brief サイドボタンのユーザートップボタン
     */  
    private void e_u_userHomeBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("userHome");
    }
    
    /**
     * @brief サイドボタンの課題ボタン
     */  
    private void e_u_homeWorkBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("subject");
    }
    
    /**
     * @brief サイドボタンのログインボーナスボタン
     */  
    private void e_u_loginBonusBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("loginBonusList");
    }
    
    /**
     * @brief サイドボタンの友人招待ボタン
     */  
    private void e_u_invitationBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("referral");
    }
    
    /**
     * @brief サイドボタンのランキングボタン
     */  
    private void e_u_rankingBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("ranking");
    }
    
    /**
     * @brief サイドボタンのオススメボタン
     */  
    private void e_u_recommendBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("recommendApp");
    }
    
    /**
     * @brief サイドボタンのヘルプボタン
     */  
    private void e_u_helpBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("help");
    }
    
    /**
     * @brief サイドボタンの設定ボタン
     */  
    private void e_u_settingBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("option");
    }
    
    /**
     * @brief サイドボタンのプレイヤースキルボタン
     */  
    private void e_u_playerSkillBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("skillTree");
    }
    
    /**
     * @brief サイドボタンのプレゼントボタン
     */
    private void e_u_presentBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("PresentBox");
    }
    
    /**
     * @brief サイドボタンのストーリーボタン
     */
    private void e_u_storyBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("story");
    }
    
    /**
     * @brief アンダーメニューのコネクトボタン
     */
    private void e_u_connectBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        // Both under-menu buttons open "userHome" and pass a single argument that tells the scene
        // which mode to show.
        changeScene("userHome", new object[] { "underMenuConnect" });
    }
    
    /**
     * @brief アンダーメニューの生徒ボタン
     */
    private void e_u_studentBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("userHome", new object[] { "underMenuStudent" });
    }
        
    /**
     * @brief アンダーメニューのpvpボタン
     */
    private void e_u_pvpBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("pvpTop");
    }
    
    /**
     * @brief アンダーメニューのシリアルコードボタン
     */
    private void e_u_serialCodeBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        changeScene("serialCode");
    }
    
    /**
     * @brief アンダーメニューのオフィシャル公式ボタン
     */
    private void e_u_homePageBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if ( !ev.singleTapEventp() && !ev.longPressEventp() ) {
            return;
        }
        // Hands the page address to the platform through Application.OpenURL; the menu stays as it
        // is.
        Application.OpenURL("http://studio.example/school_princess/");
    }
    
    /**
     * @brief ヘルプボタン
     */
    private void e_helpBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        // Uses the broader touchEventp test, unlike the single-tap or long-press test used by the
        // side buttons.
        if ( !ev.touchEventp() ) {
            return;
        }
        // Passes m_helpList as it is, which is null unless SetHelp supplied a list.
        Singleton<PopupManager>.instance.showHelpPopup(m_helpList);
    }

	/// <summary>
	/// Skipped while the application is quitting; otherwise a disable while open snaps the panel to
	/// its closed position and clears the open state, so the next enable starts closed.
	/// </summary>
	protected void OnDisable()
	{
        if(Singleton<GestureObserver>.isApplicationQuit == false && isMenuOpen)
        {
            var obj = bottomMenu.getTranslateObject();
            obj.transform.position = bottomMenuPosition;
            setIsMenuOpen(false);
        }
		base.OnDisable();
	}
	
    /// <summary>
    /// Works on a copy so menuButtonList3 itself stays whole. With flag true, group 3 becomes
    /// ["homePage", "setting"], which fills slots 1 and 2 and hides slots 3 and 4; with false all
    /// four are shown.
    /// </summary>
    public void SetPending(bool flag = false)
    {
        m_isPending = flag;
        List<string> buttons = new List<string>(menuButtonList3);
        if( flag )
        {
            buttons.Remove("serialCode");
            buttons.Remove("recommend");
        }
        setMenuButtons3(buttons);
    }

    /// <summary>
    /// Calling SetHelp(false) without a list also clears any earlier help list.
    /// </summary>
    public void SetHelp(bool enable, List<string> helpList = null)
    {
        helpObject.SetActive(enable);
        m_helpList = helpList;
    }

	/// <summary>
	/// Hides the close button whatever the value of enable, even while the menu is open.
	/// </summary>
	public void SetReturn(bool enable)
	{
		returnButton.gameObject.SetActive(enable);
		closeButton.gameObject.SetActive(false);
	}

	public bool CheckVisibleReturn()
	{
		return returnButton.gameObject.activeSelf;
	}

    bool isEnableBackReturn;
    /// <summary>
    /// The back button's shown x is 460 and its hidden x is 600. With animation, enabling activates
    /// it, jumps to 600 and eases to 460 in 0.2 s; disabling jumps to 460 and eases to 600,
    /// deactivating it on completion. Without animation, running tweens stop and it snaps to its
    /// end position.
    /// </summary>
    public void SetSceneBackReturn(bool enable, bool animation = true)
    {
        Vector3 pos = back.gameObject.transform.position;
        
        isEnableBackReturn = enable;

        if (animation)
        {
            if (enable)
            {
                back.gameObject.SetActive(enable);
                pos.x = 600f;
                back.gameObject.transform.position = pos;
                iTween.MoveTo(back.gameObject, iTween.Hash(
                        "easetype", iTween.EaseType.easeOutQuad,
                        "x", 460,
                        "time", 0.2f
                    ));
            }
            else
            {
                pos.x = 460f;
                back.gameObject.transform.position = pos;
                iTween.MoveTo(back.gameObject, iTween.Hash(
                        "easetype", iTween.EaseType.easeOutQuad,
                        "x", 600,
                        "time", 0.2f,
                        "oncomplete", "SceneBackReturnTweenComplete",
                        "oncompletetarget", this.gameObject
                        ));
            }
        }
        else
        {
            iTween.Stop(back.gameObject);
            if (enable)
            {
                pos.x = 460f;
                back.gameObject.transform.position = pos;
            }
            else
            {
                pos.x = 600f;
                back.gameObject.transform.position = pos;
            }
            back.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Checks the flag again because SetSceneBackReturn(true) may have been called during the hide
    /// tween; then the button stays active.
    /// </summary>
    private void SceneBackReturnTweenComplete()
    {
        if (!isEnableBackReturn)
        {
            back.gameObject.SetActive(false);
        }
    }

    public bool CheckVisibleBackReturn()
    {
        return back.gameObject.activeSelf;
    }

    /** @breaf スライドボタンを全て有効にする
     * 
     */
    public void setEnableMenuButtonAll()
    {
        LWFParts target = null;
        target = slideButtons1.GetComponent<LWFParts>();
        foreach (string str in slideButtons1List)
        {
            target.SetEnableButtonMC("u_" + str + "MC", true);
        }
        target = slideButtons2.GetComponent<LWFParts>();
        foreach (string str in slideButtons2List)
        {
            target.SetEnableButtonMC("u_" + str + "MC", true);
        }
    }

	/** @breaf スライドボタン有効,無効フラグ設定
	 *  @param sceneName Sceneのスライドボタンの名前
     *  @param flag 有効         => true
     *              無効（灰色） => false
	 */
	public void setEnableMenuButton(string sceneName, bool flag)
	{
        if (sceneName == null || sceneName.Length < 1)
        {
            return;
        }

        string sceneStr = string.Empty;
        if (slideButtonsSceneDict.ContainsKey(sceneName))
        {
            sceneStr = slideButtonsSceneDict[sceneName];
        }
        else
        {
            return;
        }

        LWFParts target = null;
        if (slideButtons1List.Contains(sceneStr))
        {
            target = slideButtons1.GetComponent<LWFParts>();
            target.SetEnableButtonMC("u_" + sceneStr + "MC", flag);           
        }
        else if (slideButtons2List.Contains(sceneStr))
        {
            target = slideButtons2.GetComponent<LWFParts>();
            target.SetEnableButtonMC("u_" + sceneStr + "MC", flag);           
        }
	}

    /**
     * @breaf メニューボタンパーツ設定
     */ 
    private void setMenuButton() {
        setMenuButtons1(menuButtonList1);
        setMenuButtons2(menuButtonList2);
        setMenuButtons3(menuButtonList3);
        SetPending(m_isPending);
    }

    private void setSlideButton1(List<string> buttonList)
    {
        for (int i = 0; i < 4; i+=1)
        {
            int o = i + 1;
            string str = "u_menuMC_stay" + o;
            LWFParts target = slideButtons1.GetComponent<LWFParts>();
            if (i < buttonList.Count)
            {
                target.lwfSearchMovieInstance(str).SetVisible(true);
                target.lwfSearchMovieInstance(str).GotoAndStop(buttonList[i]);
                target.lwfObject.lwf.ForceExec();
            }
            else
            {
                target.lwfSearchMovieInstance(str).SetVisible(false);
            }
        }
    }

    private void setSlideButton2(List<string> buttonList)
    {
        for (int i = 0; i < 26; i+=1)
        {
            int o = i + 1;
            string str = "u_menuMC" + o;
            LWFParts target = slideButtons2.GetComponent<LWFParts>();
            if (i < buttonList.Count)
            {
                target.lwfSearchMovieInstance(str).SetVisible(true);
                target.lwfSearchMovieInstance(str).GotoAndStop(buttonList[i]);
            }
            else
            {
                target.lwfSearchMovieInstance(str).SetVisible(false);
            }

            target.lwfObject.lwf.ForceExec();
            target.lwfObject.lwf.ForceExec();
        }
    }

    /// <summary>
    /// Fills slots u_menuMC1 to u_menuMC4 in list order, hides slots past the end of the list,
    /// ignores entries beyond four and skips any clip that is missing. One ForceExec at the end
    /// applies all changes.
    /// </summary>
    private void setMenuButtons1(List<string> buttons)
    {
        LWFParts parts = menuButtonsParts1.GetComponent<LWFParts>();
        for (int i = 0; i < 4; i += 1)
        {
            string str = "u_menuMC" + (i + 1);
            LWF.Movie mc = parts.lwfSearchMovieInstance(str);
            if (mc != null)
            {
                if (i < buttons.Count)
                {
                    mc.SetVisible(true);
                    mc.GotoAndStop(buttons[i]);
                }
                else
                {
                    mc.SetVisible(false);
                }
            }
        }
        parts.lwfObject.lwf.ForceExec();
    }

    private void setMenuButtons2(List<string> buttons)
    {
        LWFParts parts = menuButtonsParts2.GetComponent<LWFParts>();
        for (int i = 0; i < 4; i += 1)
        {
            string str = "u_menuMC" + (i + 1);
            LWF.Movie mc = parts.lwfSearchMovieInstance(str);
            if (mc != null)
            {
                if (i < buttons.Count)
                {
                    mc.SetVisible(true);
                    mc.GotoAndStop(buttons[i]);
                }
                else
                {
                    mc.SetVisible(false);
                }
            }
        }
        parts.lwfObject.lwf.ForceExec();
    }

    private void setMenuButtons3(List<string> buttons)
    {
        LWFParts parts = menuButtonsParts3.GetComponent<LWFParts>();
        for (int i = 0; i < 4; i += 1)
        {
            string str = "u_menuMC" + (i + 1);
            LWF.Movie mc = parts.lwfSearchMovieInstance(str);
            if (mc != null)
            {
                if (i < buttons.Count)
                {
                    mc.SetVisible(true);
                    mc.GotoAndStop(buttons[i]);
                }
                else
                {
                    mc.SetVisible(false);
                }
            }
        }
        parts.lwfObject.lwf.ForceExec();
    }


    /// <summary>
    /// Builds 60 vertical strips, each 18 units wide and as tall as Calc.LWFHeight, starting at the
    /// left edge x = -LWFWidth/2, so 60 x 18 = 1080 units wide. With uvX 0 and cw equal to cww, the
    /// UVs reduce to left 0, right 1, bottom 1, top 0, so every strip shows the whole texture.
    /// </summary>
    private void createMesh(Texture2D texture)
    {
        if (texture == null) {
            return;
        }

        int size = 60;

        Vector3[] vertices = new Vector3[size * 4];
        Vector2[] uv = new Vector2[size * 4];
        int[] indices = new int[size * 6];

        Mesh mesh = new Mesh();

        int worldWidth = Calc.LWFWidth;
        int worldHeight = Calc.LWFHeight;

        int n = 0;
        float x = -worldWidth*0.5f;
        float y = worldHeight*0.5f;

        float cww = 18;
        float chh = 708;
        float uvX=  0;
        float uvY=  0;
        float cw= cww;
        float ch= chh;

        float left = uvX / cww;
        float bottom = 1.0f - uvY / chh;
        float right = (uvX + cw)/cww;
        float top = 1.0f - (uvY + ch)/chh;
        
        // Each strip adds four vertices: top-left, bottom-left, top-right, bottom-right, using y
        // and -y as top and bottom.
        for (int i = 0; i < size; i+=1) {
            vertices[n    ] = new Vector3(x   , y  , 0);
            vertices[n + 1] = new Vector3(x   , -y , 0);
            vertices[n + 2] = new Vector3(x+cw, y  , 0);
            vertices[n + 3] = new Vector3(x+cw, -y , 0);
            
            uv[n    ] = new Vector2(left , bottom);
            uv[n + 1] = new Vector2(left , top);
            uv[n + 2] = new Vector2(right, bottom);
            uv[n + 3] = new Vector2(right, top);

            x += cw;
            n+=4;
        }
        
        n = 0;
        // Each strip is drawn as two triangles, (0,1,2) and (2,1,3), relative to its first vertex
        // i*4.
        for (int i = 0; i < size; i+=1) {
            indices[n+0] = i*4+0;
            indices[n+1] = i*4+1;
            indices[n+2] = i*4+2;
            indices[n+3] = i*4+2;
            indices[n+4] = i*4+1;
            indices[n+5] = i*4+3;
			n += 6;
        }

        mesh.vertices = vertices;
		mesh.uv = uv;
        mesh.triangles = indices;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();

        // Adds a new MeshRenderer and MeshFilter each time it runs, so building the mesh more than
        // once on the same object would add components again.
        MeshRenderer mr = _slideBackgroundCenter.AddComponent<MeshRenderer>();

        Material material = new Material(Shader.Find("LWF/Normal"));
        material.mainTexture = texture;
        // Clamping keeps the 0..1 UVs from sampling the opposite texture edge at strip borders.
        material.mainTexture.wrapMode = TextureWrapMode.Clamp;
        mr.material = material;

        MeshFilter mf = _slideBackgroundCenter.AddComponent<MeshFilter>();

        mf.mesh = mesh;

    }
    
    /// <summary>
    /// Uses the device's local date. The "%M" and "%d" patterns give the month and day without a
    /// leading zero, so March 5 shows as "3" and "5".
    /// </summary>
    private void setDate() {
        DateTime date = DateTime.Today;
        baseParts.SetText("text_month", string.Format("{0:%M}", date));
        baseParts.SetText("text_day",   string.Format("{0:%d}", date));
        baseParts.SetText("text_week",  createDayOfWeekTextShort(date.DayOfWeek));
    }

    /// <summary>
    /// DayOfWeek numbers Sunday 0 through Saturday 6, and that number as a string is the key looked
    /// up in the "week_text_short" text table.
    /// </summary>
    private string createDayOfWeekTextShort(DayOfWeek day) {
        int dow = (int)day;
        GetText gt = new GetText("week_text_short");
        return gt[dow.ToString()].ToString(null);
    }

} // class GlobalMenuParts
