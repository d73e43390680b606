/*
 * Hosts the guild information screen: it switches between the basic info, member and situation tab
 * pages and frames them with a guild background, side menu and title. GetSendAPI runs before the
 * scene opens. It loads the shared GuildData.data from /api/guild/index/ when that is empty, and
 * it sends a player who has not joined to the freeGuild scene or otherwise continues. startTo then
 * shows the default tab, whose page implements IGuildInfoTab and loads its own data in InitScreen.
 * The ranking flag copied from the basic info tab goes with the player to the ranking scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JSON;
using Utils;

using HTTP;

// ギルド情報シーン
public class GuildInfoScene : SceneBase, UIReceiver
{
    // タブのIDリスト
    private const string TAB_TOP = "tabInfo";
    /// <summary>
    /// Tab IDs must equal the names of the page GameObjects in pages, because ChangeTab matches
    /// them against page.name.
    /// </summary>
    private const string TAB_MEMBER = "tabMember";
    private const string TAB_SITUATION = "tabSituation";

    // LWFパーツ
    public LWFParts lwfTab = null;		// 右上のタブ
    private LWFParts guildTabLWF = null;
    /// <summary>
    /// Set by ChangeTab to the page it activated.
    /// </summary>
    private GameObject activeTab;	// 現在開いているタブ
    // ギルドのサイドメニューのゲームObject
    private GuildSideMenu sideMenu;
    // ギルドのタイトルのゲームObject
    private GuildTitle title;

    // ランキング可否
    private Boolean is_ranking;

    // タブ一覧
    public List<GameObject> pages = new List<GameObject>();
    // 現在開いているタブのデフォルト値
    private String defaultTab = TAB_TOP;

    // 遷移前の呼び出し
    public new static bool GetSendAPI(System.Action continueFunc, object[] args)
    {

        // With no cached data the request is asynchronous: continueFunc runs, or the scene changes
        // to freeGuild, only from the response callback, while false is returned at once.
        if (GuildData.data == null)
        {
            HTTP.RequestMessage reqmsg = HTTP.RequestManager.API.get("/api/guild/index/");

            reqmsg.Send(response =>
            {
                GuildData.data = response.data;

                // ギルド参加が確認できたら次へ
                Boolean joined = GuildData.data["joined"].ToBoolean();
                if (!joined)
                {
                    SceneManager sceneManager = Singleton<SceneManager>.instance;
                    sceneManager.changeScene(
                            "freeGuild",
                            null, false, false);
                }
                else
                {
                    continueFunc();
                }
            });

            return false;
        }

        // With cached data the joined flag is checked straight away and the cache is not
        // refreshed.
        Boolean joinedTop = GuildData.data["joined"].ToBoolean();
        if (!joinedTop)
        {
            SceneManager sceneManager = Singleton<SceneManager>.instance;
            sceneManager.changeScene(
                    "freeGuild",
                    null, false, false);
        }
        else
        {
            continueFunc();
        }

        // Returns false on both paths and relies on continueFunc to move on.
        return false;
    }


    // 初期化
    public override void Init()
    {
        // Each lookup uses ?? so a repeated Init keeps the references already found.
        base.Init();
        // LWFパーツ
        guildTabLWF = guildTabLWF ?? GameObject.Find("LWFParts.guildInfoTab").GetComponent<LWFParts>();
        // ギルドのサイドメニューのゲームObject
        sideMenu = sideMenu ?? GameObject.Find("guildInfo/guildSideMenu").GetComponent<GuildSideMenu>();
        // ギルドのタイトルのゲームObject
        title = title ?? GameObject.Find("guildInfo/guildTitle").GetComponent<GuildTitle>();
    }

    // 起動
    public override void startTo(object[] args)
    {

        resetRecivers(gameObject);

        // 背景セット
        SceneManager sceneManager = Singleton<SceneManager>.instance;
        sceneManager.setBackground("Images/Background/back_guild", backgroundType);
        sceneManager.enableBackground();

        // Only sets the title; startTo goes on to switch tabs without waiting for this request.
        initInfo();
        // defaultTab starts as TAB_TOP, so a fresh start opens the basic info page, which is also
        // where is_ranking comes from.
        ChangeTab(defaultTab);
        sideMenu.SetSideInfo();
    }

    // 再起動
    public override void backTo(object[] args)
    {

        // 背景セット
        SceneManager sceneManager = Singleton<SceneManager>.instance;
        sceneManager.setBackground("Images/Background/back_guild", backgroundType);
        sceneManager.enableBackground();

        // Returning to this scene keeps the tab that was open and only restores the background and
        // side menu.
        sideMenu.SetSideInfo();
    }

    // 最初に必要なギルドのデータを取得し、init
    private void initInfo()
    {
        // データ取得
        if (GuildData.data == null)
        {
            // The response both fills the shared cache for the tabs and sets the title.
            HTTP.RequestMessage reqmsg = HTTP.RequestManager.API.get("/api/guild/index/");

            reqmsg.Send(response =>
            {
                GuildData.data = response.data;
                title.SetGuildName(GuildData.data["guild"]["name"].ToString());
            });
        }
        else
        {
            title.SetGuildName(GuildData.data["guild"]["name"].ToString());
        }
    }

    // 基本情報タブ_イベント
    private void e_tabInfoBT(UIEvent ev)
    {
        // Single taps and long presses both count as a press; other events are ignored.
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            ChangeTab(TAB_TOP);
        }
    }

    // ギルド状況タブ_イベント
    private void e_tabSituationBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            ChangeTab(TAB_SITUATION);
        }
    }

    // メンバータブ_イベント
    private void e_tabMemberBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            ChangeTab(TAB_MEMBER);
        }
    }

    // ギルドランキングへ_イベント
    private void e_toRankingBT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
            Singleton<LWFManager>.instance.SetPushedButton();

            SceneManager sceneManager = Singleton<SceneManager>.instance;
            // Passes 3 and is_ranking converted to 1 or 0 as the scene arguments.
            sceneManager.changeScene(
                    "ranking",
                    new object[] { 3, is_ranking ? 1 : 0 },
                    false, false);
        }

    }

    // タブを切り替える
    private void ChangeTab(string tabName)
    {
        // The page whose name matches is shown and its tab button selected; every other page is
        // hidden and deselected.
        foreach (var page in pages)
        {
            // Tab button movies are named after their page plus MC, for example tabMemberMC.
            var movie = lwfTab.lwfSearchMovieInstance(page.name + "MC");
            if (page.name == tabName)
            {
                page.SetActive(true);
                activeTab = page;
                lwfTab.setMovieSelected(movie, true, string.Empty);
            }
            else
            {
                page.SetActive(false);
                lwfTab.setMovieSelected(movie, false, string.Empty);
            }
        }
        // 切り替えたタブの初期化
		IGuildInfoTab guildInfoTab = activeTab.GetComponent<MonoBehaviour>() as IGuildInfoTab;
		// InitScreen runs on every switch; the member and situation tabs send a new request each
		// time.
		guildInfoTab.InitScreen();

		// ギルドランキング確認用
        if (activeTab.name == TAB_TOP)
        {
            // Only the basic info tab carries the ranking flag; if the cast fails, is_ranking
            // keeps its last value.
            GuildInfoTabTop gitt = guildInfoTab as GuildInfoTabTop;
            if (gitt != null)
            {
                is_ranking = gitt.is_ranking;
            }
        }
    }

    // UIReceiverの処理
    public void UIReceiverReset()
    {
        // Refreshes the side menu whenever the UI receivers are reset.
        sideMenu.SetSideInfo();
    }

    // UIReceiverの処理
    public GameObject getDelegateUIReceiver()
    {

        return null;
    }
}
