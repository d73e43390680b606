/*
 * Drives the ranking screen. It shows one of three ranking pages (player, guild, student) or one
 * of two reward pages, and each page is a GameObject whose name doubles as its tab key. Init
 * records each page's starting position and builds the sort dropdown list from UI text master
 * data. startTo then calls setInitialScreen, which picks the mode and tab from the optional scene
 * arguments. A tab switch slides the pages down with iTween; the named completion callback
 * (tabSwitched or rewardTabSwitched) activates the chosen page, asks its IRankingTab or
 * IRankingRewardTab component to load data, and slides pages back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


/// <summary>
/// ランキングシーン
/// </summary>
public class RankingScene : SceneBase, UIReceiver
{
	/// <summary>
	/// 個人成績タブ.
	/// </summary>
	private const string TAB_RANKING_PLAYER = "tabPlayerRanking";

	/// <summary>
	/// ギルド成績タブ.
	/// </summary>
	private const string TAB_RANKING_GUILD = "tabGuildRanking";

	/// <summary>
	/// 生徒人気タブ.
	/// </summary>
	private const string TAB_RANKING_STUDENT = "tabStudentRanking";

	/// <summary>
	/// 個人報酬確認タブ.
	/// </summary>
	private const string TAB_REWARD_PLAYER = "tabPlayerReward";

	/// <summary>
	/// ギルド報酬確認タブ.
	/// </summary>
	private const string TAB_REWARD_GUILD = "tabGuildReward";


	/// <summary>
	/// シーンマネージャー.
	/// </summary>
	private SceneManager m_sm;

	/// <summary>
	/// ソートのプルダウンにプルダウンのインデックスを紐付ける辞書.
	/// </summary>
	private Dictionary<string, int> m_selectRankingIndex = new Dictionary<string, int>();

	/// <summary>
	/// ソートのプルダウンに表示するリスト.
	/// </summary>
	List<string> m_selectRankingList = new List<string>();

	/// <summary>
	/// 本週・前週のフラグ.
	/// </summary>
	private bool m_isLastWeek = false;

	/// <summary>
	/// UIテキストマスターデータ.
	/// </summary>
	private JSON.JsonParse m_uiTexts;

	/// <summary>
	/// 表示中のランキングタブを保持
	/// </summary>
	private GameObject m_activeTab = null;

	/// <summary>
	/// 表示中の報酬タブを保持
	/// </summary>
	private GameObject m_activeRewardTab = null;

	/// <summary>
	/// 開いたポップアップ.
	/// </summary>
	private PopupParts openedPopup;


	/// <summary>
	/// 引数.
	/// </summary>
	private object[] m_args;



	/// <summary>
	/// ランキング種別切り替えドロップダウンメニュー.
	/// </summary>
	public GameObject selectRankingDropdown;

	/// <summary>
	/// 今週ボタン.
	/// </summary>
	public GameObject sideThisWeek;

	/// <summary>
	/// 前週ボタン.
	/// </summary>
	public GameObject sideLastWeek;

	/// <summary>
	/// 次20ボタン.
	/// </summary>
	public GameObject sideNext20;

	/// <summary>
	/// 前20ボタン.
	/// </summary>
	public GameObject sidePrev20;

	/// <summary>
	/// ランキングページLWFオブジェクト.
	/// </summary>
	public LWFParts lwfTab;

	/// <summary>
	/// 報酬ページLWFオブジェクト.
	/// </summary>
	public LWFParts lwfRewardTab;



	/// <summary>
	/// ランキング切り替えメニュー.
	/// </summary>
	public GameObject tabMenu;

	/// <summary>
	/// 報酬切り替えメニュー.
	/// </summary>
	public GameObject tabRewardMenu;


	/// <summary>
	/// ページ一覧.
	/// </summary>
	public List<GameObject> pages = new List<GameObject>();

	/// <summary>
	/// 報酬ページ一覧.
	/// </summary>
	public List<GameObject> rewardPages = new List<GameObject>();


	/// <summary>
	/// Rankingンリワードポップアップ.
	/// </summary>
	public RankingPopupRankingReward popupReward;


	/// <summary>
	/// デフォルトタブ.
	/// </summary>
	private string defaultTab = TAB_RANKING_PLAYER;

	/// <summary>
	/// 連続槌あなどることを防ぐためのフラグ
	/// </summary>
	private string nextTabName;

	/// <summary>
	/// パーツのデフォルトポジション
	/// </summary>
	private Dictionary<int,Vector3> defaultPositions = new Dictionary<int,Vector3>();

	public void UIReceiverReset(){}

	/// <summary>
	/// Returns null, so no delegate receiver is supplied for UI events.
	/// </summary>
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Init()
	{
		base.Init();

		m_sm = Singleton<SceneManager>.instance;

		// Positions are recorded per instance ID before any animation runs. getPosition later
		// indexes this dictionary directly, so a page missing from these lists would throw
		// KeyNotFoundException on a tab switch.
		foreach (var i in pages)
		{
			registerPosition(i);
		}

		foreach (var i in rewardPages)
		{
			registerPosition(i);
		}

		// Master data loads only once. The dropdown entries are the values whose keys start with
		// DROP_RANKING, sorted by key, so each dropdown index stays stable: index 0 is the entry
		// with the lowest key.
		if (m_uiTexts == null)
		{
			m_uiTexts = MasterData.GetAll("ui.ui_ranking");

			var items = m_uiTexts.Items;
			var itemsList = new List<KeyValuePair<string, JSON.JsonParse>>(items);
			itemsList.Sort((kvs1, kvs2) => String.Compare(kvs1.Key, kvs2.Key));

			foreach (var kvs in itemsList)
			{
				if (kvs.Key.StartsWith("DROP_RANKING"))
				{
					m_selectRankingList.Add(kvs.Value.ToString());
				}
			}
		}

		// Each ranking page starts at dropdown index 0, which showRanking maps to MODE_TOP. This
		// runs on every Init, so a repeated Init resets every page's chosen sort.
		foreach (var i in pages)
		{
			m_selectRankingIndex[i.name] = 0;
		}
	}

	/// <summary>
	/// シーンが呼び出された時の更新処理.
	/// </summary>
	public override void startTo(object[] args)
	{
		// stopITween cancels any leftover slide and snaps every page back to its registered
		// position, so the tab switch below starts from known coordinates.
		resetRecivers(gameObject);
		m_sm.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		m_sm.enableBackground();
		stopITween();

		// Only a non-empty argument array is kept. setInitialScreen reads m_args[0] as the tab
		// index and, for ranking tabs, m_args[1] as the dropdown index.
		if (args != null && args.Length > 0)
		{
			m_args = args;
		}
		else
		{
			m_args = null;
		}

		setInitialScreen();
	}

	/// <summary>
	/// このシーンから次のシーンに遷移する前の実行処理.
	/// 戻ってくるシーン
	/// </summary>
	public override void backTo(object[] args)
	{
		// Returning to this scene only restores the background; the tab, paging and week state are
		// left as they were.
		m_sm.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		m_sm.enableBackground();
	}

	void OnDisable()
	{
		// Animations are stopped only when is_enable_destroy is set; otherwise pages keep their
		// current positions while disabled.
		if (is_enable_destroy)
		{
			stopITween();
		}
	}

	/// <summary>
	/// ドロップダウンパーツを作る
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="selectedIndex">Selected index.</param>
	/// <param name="list">List.</param>
	/// <param name="callback">Callback.</param>
	public GameObject createDropDownParts(string name, int selectedIndex, List<string> list, DropDownListParts.SetIndexCallback callback)
	{
		// The returned object is left inactive and must be activated to appear, as e_sortBT does
		// for selectRankingDropdown.
		DropDownListParts parts = DropDownListParts.SetList(name, list);

		parts.setSelectedIndex(selectedIndex);
		parts.setCallback(callback);
		GameObject go = parts.gameObject;
		go.SetActive(false);

		return go;
	}

	/// <summary>
	/// ランキング切り替えドロップダウンのボタンが押されたときのCallback
	/// </summary>
	/// <param name="index">Index.</param>
	public void setRankingDropCallback(int index, string text)
	{
		// Choosing the entry already selected does nothing, so no request is repeated. Otherwise
		// the index is stored under the active page's name, the sort label changes, and the list
		// reloads from its first page. m_activeTab must already be set.
		if (m_selectRankingIndex[m_activeTab.name] != index)
		{
			m_selectRankingIndex[m_activeTab.name] = index;

			SetText("text_sort", text);

			showRanking(RANKING_PAGE.PAGE_DEFAULT);
		}
	}

	/// <summary>
	/// ドロップダウンパーツを作る
	/// </summary>
	private void createDropDownParts(GameObject go, int selectedIndex, List<string> list, DropDownListParts.SetIndexCallback callback)
	{
		// Reuses the existing dropdown object and hides it until the sort button opens it. It is
		// rebuilt after each tab switch so its selected index follows the newly active page.
		DropDownListParts parts = DropDownListParts.SetList(go, list);

		parts.setSelectedIndex(selectedIndex);
		parts.setCallback(callback);

		go.SetActive(false);
	}






	/// <summary>
	/// 初期画面にランキングを表示する
	/// </summary>
	private void setInitialScreen()
	{
		if (m_args == null)
		{
			// 引数がない場合はデフォルトタブ
			selectScene(SHOW_MODE.MODE_RANKING);
			switchTab(defaultTab);
		}
		else
		{
			// 引数でタブ設定
			int tabIndex = (int)m_args[0];
			switch (tabIndex)
			{
				case 0:
					selectScene(SHOW_MODE.MODE_REWARD);
					switchRewardTab(TAB_REWARD_PLAYER);
					break;
				case 1:
					selectScene(SHOW_MODE.MODE_REWARD);
					switchRewardTab(TAB_REWARD_PLAYER);
					break;
				case 2:
					selectScene(SHOW_MODE.MODE_RANKING);
					switchTab(TAB_RANKING_PLAYER);

					// ランキングタイプも引数できた場合
					if(m_args.Length >= 2) 
					{
						// The optional second argument presets the dropdown index and also indexes
						// m_selectRankingList, so it must be within that list's range. m_activeTab
						// is already valid because switchTab assigns it synchronously, before its
						// slide finishes.
						m_selectRankingIndex[m_activeTab.name] = (int)m_args[1];
						showRanking(RANKING_PAGE.PAGE_DEFAULT);

						SetText("text_sort", m_selectRankingList[m_selectRankingIndex[m_activeTab.name]]);
					}
					break;
				case 3:
					selectScene(SHOW_MODE.MODE_RANKING);
					switchTab(TAB_RANKING_GUILD);

					// ランキングタイプも引数できた場合
					if(m_args.Length >= 2) 
					{
						m_selectRankingIndex[m_activeTab.name] = (int)m_args[1];
						showRanking(RANKING_PAGE.PAGE_DEFAULT);

						SetText("text_sort", m_selectRankingList[m_selectRankingIndex[m_activeTab.name]]);
					}
					break;
				case 4:
					selectScene(SHOW_MODE.MODE_RANKING);
					switchTab(TAB_RANKING_STUDENT);
					break;
			}

			// A reward tab is chosen in every argument case, even in ranking mode. Argument 0
			// selects the player reward tab and every other value the guild one, so for argument 1
			// this replaces the player reward tab chosen above.
			if (tabIndex == 0)
			{
				switchRewardTab(TAB_REWARD_PLAYER);
			}
			else
			{
				switchRewardTab(TAB_REWARD_GUILD);
			}
		}

		// m_activeTab stays null only while no ranking tab has been switched to since the object
		// was created; in that case the dropdown is built later by tabSwitched.
		if (m_activeTab != null)
		{
			createDropDownParts(
								selectRankingDropdown,
								m_selectRankingIndex[m_activeTab.name],
								m_selectRankingList,
								setRankingDropCallback);
		}
	}

	/// <summary>
	/// 指定したタブを表示
	/// </summary>
	/// <param name="activeTab">Active tab.</param>
	private void switchTab(string activeTab)
	{

		// Every page's tab movie is deselected, and only the page whose name equals activeTab is
		// selected and recorded; with no match, m_activeTab keeps its previous value. moveTo
		// animates only active pages, so tabSwitched runs once for each active page that finishes
		// sliding 600 units down.
		foreach (var page in pages)
		{
			LWF.Movie movie = lwfTab.lwfSearchMovieInstance(page.name + "MC");
			lwfTab.setMovieSelected(movie, false);

			if (page.name == activeTab)
			{
				m_activeTab = page;
				lwfTab.setMovieSelected(movie, true);
			}

			moveTo(page, getPosition(page, 0, -600), true, "tabSwitched");
		}
	}

	/// <summary>
	/// タブ切り替えのアニメーションが終了した時点でランキング表示を切り替える
	/// </summary>
	private void tabSwitched()
	{
		// Only m_activeTab is left active, so the slide-in below moves just that page.
		foreach (var page in pages)
		{
			LWF.Movie movie = lwfTab.lwfSearchMovieInstance(page.name + "MC");

			if (page == m_activeTab)
			{
				page.SetActive(true);
			}
			else
			{
				page.SetActive(false);
			}
		}

		// The sort label is refreshed from the stored index of the newly active page, and
		// showRanking asks that page's IRankingTab for data.
		SetText("text_sort", m_selectRankingList[m_selectRankingIndex[m_activeTab.name]]);
		showRanking();

		// The student page hides both week buttons. The player and guild pages show the last-week
		// button, which opens the announcement scene instead of toggling m_isLastWeek.
		if (m_activeTab.name == TAB_RANKING_STUDENT)
		{
			sideThisWeek.SetActive(false);
			sideLastWeek.SetActive(false);
		}
		else
		{
			// 個人成績・ギルド成績
			sideThisWeek.SetActive(false);
			sideLastWeek.SetActive(true);
		}

		createDropDownParts(
				selectRankingDropdown,
				m_selectRankingIndex[m_activeTab.name],
				m_selectRankingList,
				setRankingDropCallback);

		// The flag is cleared so that later paging and sort requests ask for the current week.
		m_isLastWeek = false;

		foreach (var page in pages)
		{
			// Each active page is placed 600 units below its home position and slid back over 0.2
			// seconds without a callback, so this slide does not trigger tabSwitched again.
			transformTo(page, getPosition(page, 0, -600));
			moveTo(page, getPosition(page, 0, 0), true);
		}
	}

	/// <summary>
	/// 指定した報酬タブを表示
	/// </summary>
	/// <param name="activeTab">Active tab.</param>
	private void switchRewardTab(string activeTab)
	{
		// Same selection rule as switchTab, applied to the reward pages and their menu movies;
		// rewardTabSwitched is the completion callback.
		foreach (var page in rewardPages)
		{
			LWF.Movie movie = lwfRewardTab.lwfSearchMovieInstance(page.name + "MC");
			lwfRewardTab.setMovieSelected(movie, false);

			if (page.name == activeTab)
			{
				lwfRewardTab.setMovieSelected(movie, true);
				m_activeRewardTab = page;
			}

			moveTo(page, getPosition(page, 0, -600), true, "rewardTabSwitched");
		}
	}

	/// <summary>
	/// 報酬タブの切り替え完了後ランキング表示を切り替える
	/// </summary>
	private void rewardTabSwitched()
	{
		// Each page's active state is set before it is moved, so only the chosen reward page is
		// animated back into place. showRewardList then loads that page's list.
		foreach (var page in rewardPages)
		{
			if (page == m_activeRewardTab)
			{
				page.SetActive(true);
			}
			else
			{
				page.SetActive(false);
			}

			transformTo(page, getPosition(page, 0, -600));
			moveTo(page, getPosition(page, 0, 0), true);
		}

		showRewardList();
	}

	/// <summary>
	/// ランキング表示切り替え.
	/// </summary>
	/// <param name="page">Page.</param>
	private void showRanking(RANKING_PAGE page = RANKING_PAGE.PAGE_DEFAULT)
	{
		// GetComponent<MonoBehaviour> returns the first MonoBehaviour on the page, so that
		// component must implement IRankingTab; otherwise the cast yields null and the call below
		// throws.
		IRankingTab tab = m_activeTab.GetComponent<MonoBehaviour>() as IRankingTab;

		// Dropdown index 0 maps to MODE_TOP and any other index to MODE_OWN. For example, index 2
		// requests MODE_OWN with the same page direction and week flag.
		if (m_selectRankingIndex[m_activeTab.name] == 0)
		{
			// 合計
			tab.showRanking(RANKING_MODE.MODE_TOP, m_isLastWeek, page);
		}
		else
		{
			// 本日と週間を含む
			tab.showRanking(RANKING_MODE.MODE_OWN, m_isLastWeek, page);
		}
	}

	/// <summary>
	/// 報酬の切り替え.
	/// </summary>
	private void showRewardList()
	{
		// Same rule as showRanking: the first MonoBehaviour on the active reward page must
		// implement IRankingRewardTab.
		IRankingRewardTab tab = m_activeRewardTab.GetComponent<MonoBehaviour>() as IRankingRewardTab;
		tab.showRewardList();
		return;
	}

	/// <summary>
	/// シーン切り替え.
	/// </summary>
	/// <param name="mode">Mode.</param>
	private void selectScene(SHOW_MODE mode = SHOW_MODE.MODE_RANKING)
	{
		// All four side buttons are hidden first, so buttons from the previous mode never stay
		// visible. In ranking mode, the active tab's updateSideBtn then sets the paging buttons
		// from its own offsets, and one week button is shown according to m_isLastWeek.
		sideThisWeek.SetActive(false);
		sideLastWeek.SetActive(false);
		sideNext20.SetActive(false);
		sidePrev20.SetActive(false);

		if (mode == SHOW_MODE.MODE_RANKING)
		{
			tabMenu.SetActive(true);
			tabRewardMenu.SetActive(false);

			if (m_activeTab != null)
			{
				IRankingTab tab = m_activeTab.GetComponent<MonoBehaviour>() as IRankingTab;
				tab.updateSideBtn();
			}

			if (m_isLastWeek)
			{
				sideThisWeek.SetActive(true);
				sideLastWeek.SetActive(false);
			}
			else
			{
				sideThisWeek.SetActive(false);
				sideLastWeek.SetActive(true);
			}
		}
		else
		{
			tabMenu.SetActive(false);
			tabRewardMenu.SetActive(true);
		}
	}



	/// <summary>
	/// 個人成績を表示.
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_tabPlayerRankingBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		switchTab(TAB_RANKING_PLAYER);
	}

	/// <summary>
	/// ギルド成績を表示.
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_tabGuildRankingBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		switchTab(TAB_RANKING_GUILD);
	}

	/// <summary>
	/// 生徒人気を表示.
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_tabStudentRankingBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		switchTab(TAB_RANKING_STUDENT);
	}

	/// <summary>
	/// ソートのドロップダウンメニューを開く.
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_sortBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		selectRankingDropdown.SetActive(true);
	}

	/// <summary>
	/// 相手のプレイヤー詳細ページへ
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_playerDetailBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// The pressed part must carry RankingPlayerRankingItem with data at player.player_id; that
		// id is the only argument passed to othersPage.
		var item = ev.parts.gameObject.GetComponent<RankingPlayerRankingItem>();

		object[] args = new object[1];
		args[0] = item.data["player"]["player_id"].ToString();

		Singleton<SceneManager>.instance.changeScene("othersPage", args, false, false, false);
	}

	/// <summary>
	/// ギルド詳細へ
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_guildDetailBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		var item = ev.parts.gameObject.GetComponent<RankingGuildRankingItem>();

		object[] args = new object[1];
		// Reads guild.id, the guild object that RankingTabGuild.showRanking attaches to each
		// ranking entry before the list is drawn.
		args[0] = item.data["guild"]["id"].ToString();

		Singleton<SceneManager>.instance.changeScene("otherGuild", args, false, false, false);
	}

	/// <summary>
	/// 今週の結果に切り替え.
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_side_goThisWeekBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		sideThisWeek.SetActive(false);
		sideLastWeek.SetActive(true);

		m_isLastWeek = false;

		showRanking();
	}

	/// <summary>
	/// 結果確認へ遷移
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_side_goLastWeekBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// 前週成績シーンへ遷移
		object[] args = new object[1];
		// Passes 0 as the only argument to rankingAnnounce; this scene's m_isLastWeek is not
		// changed.
		args[0] = 0;
		Singleton<SceneManager>.instance.changeScene("rankingAnnounce", args, false, false, false);
	}

	/// <summary>
	/// 次20件を表示.
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_next20BT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// Paging keeps the current sort mode and week flag; the active tab works out the offset
		// from its last response.
		showRanking(RANKING_PAGE.PAGE_NEXT);
	}

	/// <summary>
	/// 前20件を表示.
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_prev20BT( UIEvent ev )
	{

		Singleton<LWFManager>.instance.SetPushedButton();

		showRanking(RANKING_PAGE.PAGE_PREV);
	}

	/// <summary>
	/// 報酬ボタン
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_rewardBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		selectScene(SHOW_MODE.MODE_REWARD);

		// Only the player and guild pages have reward tabs. From the student page, the reward menu
		// appears but the reward tab is neither switched nor reloaded.
		if (m_activeTab.name == TAB_RANKING_PLAYER)
		{
			switchRewardTab(TAB_REWARD_PLAYER);
		}
		else if (m_activeTab.name == TAB_RANKING_GUILD)
		{
			switchRewardTab(TAB_REWARD_GUILD);
		}
	}

	/// <summary>
	/// ランキング表示に戻る
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_returnRankingBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		selectScene(SHOW_MODE.MODE_RANKING);

		// Falls back to the player tab when no ranking tab has been active yet, as after entering
		// with argument 0 or 1.
		string tab = TAB_RANKING_PLAYER;

		if (m_activeTab != null)
		{
			tab = m_activeTab.name;
		}

		switchTab(tab);
	}

	/// <summary>
	/// 報酬タブ　個人成績
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_tabPlayerRewardBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		switchRewardTab(TAB_REWARD_PLAYER);
	}

	/// <summary>
	/// 報酬タブ　ギルド成績
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_tabGuildRewardBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		switchRewardTab(TAB_REWARD_GUILD);
	}

	/// <summary>
	/// ギルド報酬画面の報酬ボタンのイベント
	/// </summary>
	/// <param name="ev">ボタンイベント</param>
	private void e_guildRewardDetailBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// ポップアップ画面を出す
		openedPopup = Singleton<PopupManager>.instance.show(
					  "popup", gameObject);

		// The popup is shown before its contents are filled. The pressed part's reward_list array
		// goes to popupReward, the one popup component shared by both reward detail handlers.
		RankingGuildRewardItem item = ev.parts.gameObject.GetComponent<RankingGuildRewardItem>();

		popupReward.setItem(item.data["reward_list"].ToArray());
	}

	/// <summary>
	/// 個人報酬リストのポップアップを呼び出す
	/// </summary>
	/// <param name="ev">Ev.</param>
	private void e_playerRewardDetailBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// ポップアップ画面を出す
		openedPopup = Singleton<PopupManager>.instance.show(
					  "popup", gameObject);

		RankingPlayerRewardItem item = ev.parts.gameObject.GetComponent<RankingPlayerRewardItem>();

		popupReward.setItem(item.data["reward_list"].ToArray());
	}

	/// <summary>
	/// 指定したオブジェクトを現在のdefaultPosを無視して指定した位置に移動しなおす
	/// </summary>
	/// <param name="go">GameObject</param>
	/// <param name="pos">指定位置</param>
	private void transformTo(GameObject go, Vector3 pos)
	{
		// The running tween is stopped first so it cannot overwrite the position set here.
		iTween.Stop(go);
		// 非表示のオブジェクトを移動しても意味がないので、表示時のみ
		if (go.activeSelf)
		{
			go.transform.position = pos;
		}
	}

	/// <summary>
	/// 指定したオブジェクトにアニメーションをかける
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="pos">指定位置</param>
	/// <param name="force">非表示の場合も位置を直接設定するか</param>
	/// <param name="oncomplete">完了時呼び戻し</param>
	private void moveTo(GameObject go, Vector3 pos, bool force = true, string oncomplete = null)
	{
		// 非表示のオブジェクトを移動しても意味がないので、表示時のみ
		if (go.activeSelf)
		{
			// With a callback name, iTween sends that message to this scene's gameObject when the
			// 0.2-second easeOutQuad slide ends. Inactive objects are never animated, so they
			// never trigger the callback; with force they jump straight to pos.
			if (oncomplete == null)
			{
				iTween.MoveTo(go, iTween.Hash(
					"easetype", iTween.EaseType.easeOutQuad, "x", pos.x, "y", pos.y, "z", pos.z, "time", 0.2));
			}
			else
			{
				iTween.MoveTo(go, iTween.Hash(
					"easetype", iTween.EaseType.easeOutQuad, "x", pos.x, "y", pos.y, "z", pos.z, "time", 0.2, "oncomplete", oncomplete, "oncompletetarget", gameObject));
			}
		}
		else if (force)
		{
			go.transform.position = pos;
		}
	}

	/// <summary>
	/// 保存しているデフォルトポジションから指定オフセットを加えたポジションを返す
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="go">GameObject</param>
	/// <param name="offsetx">オフセットx</param>
	/// <param name="offsety">オフセットy</param>
	private Vector3 getPosition(GameObject go, int offsetx = 0, int offsety = 0)
	{
		// Offsets are added to the registered home position rather than the current one, so
		// repeated slides do not drift. A page registered at (0, 100, 0) with offset y -600 gives
		// (0, -500, 0). Throws if go was never registered.
		Vector3 pos = defaultPositions [go.GetInstanceID ()];
		pos.x += offsetx;
		pos.y += offsety;

		return pos;
	}

	/// <summary>
	/// 指定したオブジェクトのデフォルトポジションを登録()
	/// </summary>
	/// <param name="go">Go.</param>
	private void registerPosition(GameObject go)
	{
		// Only the first registration counts, so a later Init while a page is mid-slide does not
		// record the displaced position.
		if (!defaultPositions.ContainsKey (go.GetInstanceID ()))
		{
			defaultPositions [go.GetInstanceID ()] = go.transform.position;
		}
	}

	/// <summary>
	/// 指定したオブジェクトの位置をデフォルトポジションに戻す
	/// </summary>
	/// <param name="go">GameObject</param>
	private void resetPosition(GameObject go)
	{
		// Objects that were never registered are left where they are.
		if (defaultPositions.ContainsKey (go.GetInstanceID ()))
		{
			go.transform.position = defaultPositions [go.GetInstanceID ()];
		}
	}

	/// <summary>
	/// 移動系のアニメーションをキャンセルし、デフォルトポジションに戻す
	/// </summary>
	private void stopITween()
	{
		// Runs on scene start and, when allowed, on disable, so no half-finished slide leaves a
		// page offset from home.
		foreach (var go in pages)
		{
			iTween.Stop (go);
			resetPosition (go);
		}

		foreach (var go in rewardPages)
		{
			iTween.Stop (go);
			resetPosition (go);
		}
	}

}
