/*
 * Runs the present box screen. It takes the gift and history lists fetched by GetSendAPI, filters
 * the gifts by tab, shows them twenty per page and sends pick requests. Tab handlers call
 * switchTab, which either re-renders the current tab or slides the panels out and lets the tween's
 * oncomplete call startSlideIn. startSlideIn lays out the panels for the tab, slides them back in
 * and renders the page. entityList holds all remaining gifts and currentGiftList the filtered or
 * sorted view; both are trimmed after a successful pick, and a history entry is prepended for each
 * gift.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Utils;

#pragma warning disable 0219

/**
 * @brief プレゼントボックス
 */
public class PresentBoxScene : SceneBase, UIReceiver
{
	// 定数
	private const int PAGE_SIZE = 20;

	// アイテム数が多い場合は20個毎にページを分けて表示
	// プレゼントボックス:プレゼント1ページの最大数
	public GameObject nextBT;
	public GameObject prevBT;

	//// 並び順変更ボタン
	public GameObject tabSort;

	// その他（&メダルタブ）
	public GameObject tabNoSort;

	// 受取履歴
	public GameObject tabHistory;
	public LWFParts lwfTab;

	public LWFParts lwfSort;
	public LWFParts lwfReceiveBT;
	public LWFParts lwfHeader;
	public ScrollParts presentScroll;
	public ScrollParts presentScrollSort;
	public ScrollParts historyScroll;
	public ScrollParts receiveHistoryScroll;

	/// <summary>
	/// All gifts loaded in startTo or backTo, minus those removed after a pick; tab filters,
	/// sorting and the header count are built from it.
	/// </summary>
	private List<JSON.JsonParse> entityList;

	/// <summary>
	/// The list that pages are cut from; on tabAll it is the same list object as entityList, and on
	/// other tabs it is a filtered copy.
	/// </summary>
	private List<JSON.JsonParse> currentGiftList;

	/// <summary>
	/// Pick history, newest first, because executePick inserts at index 0.
	/// </summary>
	private List<JSON.JsonParse> currentHistoryList;

	/// <summary>
	/// Zero-based page indices; the render methods clamp them before slicing, so the next and prev
	/// handlers may step past either end.
	/// </summary>
	private int currentGiftPage;

	private int currentHistoryPage;

	/// <summary>
	/// Null until the first switchTab; compared against the names in tabNameList.
	/// </summary>
	private string activeTabName;

	private GetText textDict;

	/// <summary>
	/// Stays null until the card tab slides in and setBoostParameter fills it; the sort popup and
	/// the order buttons read it.
	/// </summary>
	private PlayerCardFilterParameter m_param = null;

	private GetText _unitDict;

	/** 送信中フラグ */
	private bool is_sending = false;

	/// <summary>
	/// switchedTab marks each name's "&lt;name&gt;MC" movie in lwfTab as selected or not.
	/// </summary>
	private List<string> tabNameList = new List<string>();

	/// <summary>
	/// Slice of currentGiftList shown on the current page.
	/// </summary>
	private List<JSON.JsonParse> m_currentPageDataList = new List<JSON.JsonParse>();

	// 取得可能なプレゼントリスト
	private List<JSON.JsonParse> m_canPickDataList = new List<JSON.JsonParse>();

	/// <summary>
	/// Positions recorded by registerPosition, keyed by GameObject instance ID; getPosition offsets
	/// from them and resetPosition snaps back to them.
	/// </summary>
	private Dictionary<int, Vector3> defaultPositions = new Dictionary<int, Vector3>();

	public void UIReceiverReset()
	{
	}

	/**
	*    ビューワーを返す
	*    BleParts のメッセージを受け取る
	*/
	public GameObject getDelegateUIReceiver()
	{
		// 基本は SceneXxxx が UIReceiver になる
		return null;
	}

	public override void Init()
	{
		base.Init();

		// An existing dictionary is kept if one was already set.
		textDict = textDict ?? new GetText("ui_presentBox");

		this._unitDict = new GetText("label_unit");

		tabNameList.Add("tabAll");
		tabNameList.Add("tabCard");
		tabNameList.Add("tabTeacher");
		tabNameList.Add("tabOther");
		tabNameList.Add("tabHistory");

		// Records the resting positions that every slide, offset and reset is measured from, so
		// this must happen before any tween or getPosition call.
		registerPosition( tabSort ); //ソート
		registerPosition( tabNoSort );
		registerPosition( tabHistory );

		registerPosition(nextBT); //次ページ
		registerPosition(prevBT); //前ページ

		// ボタン
		registerPosition(lwfReceiveBT.getGameObject());
	}

	public static HTTP.RequestMessage GetSendAPI( object[] args )
	{
		// The order of the two GETs matters: startTo and backTo read results[0] as the gift list
		// and results[1] as the history list.
		HTTP.BulkRequest bulk = HTTP.RequestManager.API.bulk();
		bulk.AddGet( "/api/gift/list", null, null );
		bulk.AddGet( "/api/gift/history", null, null );
		return bulk;
	}

	/**
	*    シーン開始
	*
	*/
	override public void startTo(object[] args)
	{
		resetRecivers(this.gameObject);

		SceneManager sceneMgr = Singleton<SceneManager>.instance;
		sceneMgr.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		sceneMgr.enableBackground();

		sceneMgr.enableGlobalMenu();

		// Only the non-sorting panel starts visible; startSlideIn later sets visibility from the
		// active tab.
		this.tabSort.SetActive(false);
		this.tabNoSort.SetActive(true);
		this.tabHistory.SetActive(false);
		lwfHeader.SetText("text_presentNumComment", textDict["HEADER_TEXT"].ToString(null));
		this.presentScroll.SetNoneDataText(this.textDict["MESSAGE_NO_DATA"].ToString());
		this.presentScrollSort.SetNoneDataText(this.textDict["MESSAGE_NO_DATA"].ToString());
		this.historyScroll.SetNoneDataText(this.textDict["MESSAGE_NO_DATA_HISTORY"].ToString());

		// プレゼント一覧取得
		this.entityList = this.currentGiftList = this.sceneData["results"][0]["gift_list"].ToList();

		this.currentGiftPage = 0;

		// タブ初期化
		this.switchTab("tabAll");
		// On the first call switchTab only marks the tab, so startSlideIn is called here to lay
		// out and render the page.
		startSlideIn();

		// 受取履歴取得
		this.currentHistoryList = this.sceneData["results"][1]["history_list"].ToList();
		this.currentHistoryPage = 0;
	}

	/**
	*    シーン戻る
	*
	*/
	override public void backTo(object[] args)
	{
		// Reloads the lists like startTo, without the receiver reset, the global menu or the
		// initial panel setup.
		SceneManager sceneMgr = Singleton<SceneManager>.instance;
		sceneMgr.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		sceneMgr.enableBackground();

		// プレゼント一覧取得
		this.entityList = this.currentGiftList = this.sceneData["results"][0]["gift_list"].ToList();

		this.currentGiftPage = 0;

		// タブ初期化
		this.switchTab("tabAll");
		startSlideIn();

		// 受取履歴取得
		this.currentHistoryList = this.sceneData["results"][1]["history_list"].ToList();
		this.currentHistoryPage = 0;

	}

	/**
	*    破棄に入るとき
	*
	*/
	void OnDisable()
	{
		// On teardown, running tweens are stopped and the panels are snapped back to their
		// registered positions.
		if (is_enable_destroy)
		{
			stopITween();
		}
	}

	/**
	*    リストの表示中ページを表示する
	*/
	private void renderCurrentPage()
	{
		// 表示中ページの計算
		int pageMax = (int)Math.Ceiling(this.currentGiftList.Count / (double)PAGE_SIZE);
		// Converts the page count to the last page index: 45 gifts give ceil(45/20) = 3 pages and
		// a pageMax of 2; an empty list gives 0.
		pageMax = pageMax > 0 ? pageMax - 1 : 0;

		this.prevBT.SetActive( true );
		this.nextBT.SetActive( true );

		// Clamping here keeps start inside the list; with an empty list both buttons are hidden
		// and page 0 yields an empty range.
		if (this.currentGiftPage >= pageMax)
		{
			this.nextBT.SetActive( false );
			this.currentGiftPage = pageMax;
		}

		if (this.currentGiftPage <= 0)
		{
			this.prevBT.SetActive( false );
			this.currentGiftPage = 0;
		}

		int nowPage = this.currentGiftPage;

		int start = nowPage * PAGE_SIZE;
		int len = this.currentGiftList.Count - start;

		// The last page holds the remainder: on page 2 of 45 gifts, start is 40 and len is 5.
		len = PAGE_SIZE < len ? PAGE_SIZE : len;

		m_currentPageDataList = new List<JSON.JsonParse>(this.currentGiftList.GetRange(start, len));

		// The card tab renders into its own scroll area.
		string @object = "ScrollArea";
		if (this.activeTabName == "tabCard")
		{
			@object = "ScrollAreaCard";
		}

		// The total gift count is right-aligned to three characters before a fixed 500; for
		// example, 7 gifts give "  7/500" followed by the unit.
		lwfHeader.SetText( "text_presentNum", String.Format( "{0, 3}/500{1}", entityList.Count, _unitDict["UNIT_PRESENT"].ToString() ) );

		// 受け取れるか
		bool enableAllBtn = false;
		m_canPickDataList.Clear();

		//受け取りカード数
		MUser user = MUser.Get();
		// Running card total, used to test the card limit while pickable items are collected.
		int cardCount = user.Data["card_count"].ToInt();

		// 表示
		ScrollParts.setScroll<JSON.JsonParse>(
			@object,
			m_currentPageDataList,
			(item, parts) =>
			{
				PresentBoxGiftItem itemParts = parts.gameObject.GetComponent<PresentBoxGiftItem>();
				if (itemParts == null)
				{
					return;
				}
				itemParts.setItem(item);

				//　カード受け取り可能数
				if (itemParts.canPick)
				{
					// Cards count against max_card in page order: with card_count 98 and max_card
					// 100, quantities 1, 2 and 1 admit the first (99), skip the second (101) and
					// admit the third (100).
					if (itemParts.entity.IsCard)
					{
						int nextCount = cardCount + item["quantity"].ToInt();
						if (user.Data["max_card"].ToInt() >= nextCount)
						{
							m_canPickDataList.Add(item);
							cardCount = nextCount;
						}
					}
					else
					{
						m_canPickDataList.Add(item);
					}

					// Any pickable item enables the bulk button, even a card that did not fit
					// under the limit.
					enableAllBtn = true;
				}
			}
		);

		// These values are read right after setScroll returns, so they reflect only the items
		// whose callback has already run.
		if (enableAllBtn)
		{
			lwfReceiveBT.lwfSearchMovieInstance("side_allReceiveBtnMC").GotoAndStop(1);
		}
		else
		{
			lwfReceiveBT.lwfSearchMovieInstance("side_allReceiveBtnMC").GotoAndStop("deactivate");
		}
	}//renderPage

	/**
	*    リストの表示中ページを表示する　受取履歴
	*/
	private void renderCurrentHistoryPage()
	{
		// 表示中ページの計算
		int pageMax = (int)Math.Ceiling(this.currentHistoryList.Count / (double)PAGE_SIZE);
		pageMax = pageMax > 0 ? pageMax - 1 : 0;

		this.prevBT.SetActive( true );
		this.nextBT.SetActive( true );

		// Clamps the page like renderCurrentPage but checks the lower bound first; an empty
		// history hides both buttons.
		if (this.currentHistoryPage <= 0)
		{
			this.prevBT.SetActive(false);
			this.currentHistoryPage = 0;
		}

		if (this.currentHistoryPage >= pageMax)
		{
			this.nextBT.SetActive(false);
			this.currentHistoryPage = pageMax;
		}

		int nowPage = this.currentHistoryPage;

		int start = nowPage * PAGE_SIZE;
		int len = this.currentHistoryList.Count - start;

		len = PAGE_SIZE < len ? PAGE_SIZE : len;

		List<JSON.JsonParse> dispDataList = this.currentHistoryList.GetRange(start, len);
		// History pages show no count in the header.
		lwfHeader.SetText("text_presentNum", string.Empty );

		ScrollParts.setScroll<JSON.JsonParse>(
			"ScrollAreaHistory",
			dispDataList,
			(item, parts) =>
			{
				PresentBoxGiftHistoryItem itemParts = parts.gameObject.
					GetComponent<PresentBoxGiftHistoryItem>();
				if (itemParts == null)
				{
					return;
				}
				itemParts.setItem(item);
			}
		);
	}

	/**
	*    全プレゼント表示
	*/
	private void e_tabAllBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		this.switchTab("tabAll");
		// On a change of tab, rendering happens later, when the slide-out tween calls
		// startSlideIn, so the list assigned here is already in place.
		this.currentGiftList = this.entityList;
		this.currentGiftPage = 0;
	}

	/**
	*    カードプレゼント表示
	*/
	private void e_tabCardBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		this.switchTab("tabCard");
		List<JSON.JsonParse> cardList = new List<JSON.JsonParse>();
		foreach (JSON.JsonParse item in this.entityList)
		{
			// Keeps only card entities, in entityList order.
			if (item["entity_type"].ToInt() == (int)ENTITY_TYPE.ENTITY_TYPE_CARD)
			{
				cardList.Add(item);
			}
		}
		this.currentGiftList = cardList;
		this.currentGiftPage = 0;
	}

	/**
	*    先生プレゼント表示
	*/
	private void e_tabTeacherBT( UIEvent e )
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		this.switchTab("tabTeacher");
		List<JSON.JsonParse> teacherList = new List<JSON.JsonParse>();
		foreach (JSON.JsonParse item in this.entityList)
		{
			if (item["entity_type"].ToInt() == (int)ENTITY_TYPE.ENTITY_TYPE_BUILDUPMATERIAL)
			{
				teacherList.Add(item);
			}
		}
		this.currentGiftList = teacherList;
		this.currentGiftPage = 0;
	}

	/**
	*    その他プレゼント表示（課金通貨、コイン）
	*/
	private void e_tabOtherBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		this.switchTab("tabOther");

		List<JSON.JsonParse> otherList = new List<JSON.JsonParse>();
		foreach (JSON.JsonParse item in this.entityList)
		{
			// Everything that is neither ENTITY_TYPE_CARD nor ENTITY_TYPE_BUILDUPMATERIAL goes to
			// this tab.
			switch ((ENTITY_TYPE)item["entity_type"].ToInt())
			{
			case ENTITY_TYPE.ENTITY_TYPE_CARD:
			case ENTITY_TYPE.ENTITY_TYPE_BUILDUPMATERIAL:  //先生アイテム
				break;
			default:
				otherList.Add(item);
				break;
			}
		}
		this.currentGiftList = otherList;
		this.currentGiftPage = 0;
	}

	/**
	*    受け取りボタン
	*/
	private void e_receiveBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// The pressed row's PresentBoxGiftItem supplies the single gift to pick.
		PresentBoxGiftItem item = e.parts.gameObject.GetComponent<PresentBoxGiftItem>();

		List<JSON.JsonParse> dataList = new List<JSON.JsonParse>();
		dataList.Add( item.data );

		executePick( dataList );
	}

	/**
	*    次ページボタン
	*/
	private void e_next20BT( UIEvent e )
	{
		// Scrolling stops before the page changes; the index may step out of range here because
		// the render call clamps it.
		stopScroll();
		Singleton<LWFManager>.instance.SetPushedButton();

		// 受取履歴の場合は、別処理
		if (this.activeTabName == "tabHistory")
		{
			this.currentHistoryPage++;
			this.renderCurrentHistoryPage();
		}
		else
		{
			this.currentGiftPage++;
			this.renderCurrentPage();
		}

	}//e_next20BT

	/**
	*    前ページボタン
	*/
	private void e_prev20BT(UIEvent e)
	{
		stopScroll();
		Singleton<LWFManager>.instance.SetPushedButton();

		// 受取履歴の場合は、別処理
		if (this.activeTabName == "tabHistory")
		{
			this.currentHistoryPage--;
			this.renderCurrentHistoryPage();
		}
		else
		{
			this.currentGiftPage--;
			this.renderCurrentPage();
		}
	}//e_prev20BT

	/**
	*    ソートボタンクリック
	*/
	private void e_sortBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SortFilterPopup popup = SortFilterPopup.Instance();
		popup.setBoostParameter(m_param);
		popup.Show(SortFilterPopup.SORT_KIND.SORT_KIND_PRESENT);

		// On OK, the card list is rebuilt from entityList and then filtered and sorted with the
		// new parameters, so earlier filters do not pile up; cancel changes nothing.
		popup.okCallback = (retrun_para) =>
		{
			m_param = retrun_para;
			LWF.Movie movieSort = lwfSort.lwfSearchMovieInstance("orderBtnMC");
			if (m_param.sortOrderType == PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP)
			{
				movieSort.GotoAndStop("up");
			}
			else
			{
				movieSort.GotoAndStop("down");
			}
			setSortArea();

			List<JSON.JsonParse> cardList = new List<JSON.JsonParse>();
			foreach (JSON.JsonParse item in this.entityList)
			{
				if (item["entity_type"].ToInt() == (int)ENTITY_TYPE.ENTITY_TYPE_CARD)
				{
					cardList.Add(item);
				}
			}
			this.currentGiftList = cardList;

			this.currentGiftList = PlayerCardSort.filterAndSortCardList(ref m_param, this.currentGiftList);
			this.currentGiftPage = 0;
			this.renderCurrentPage();
		};
		popup.cancelCallback = ()=>
		{
		};
	}

	/**
	*    昇順ボタン
	*/
	private void e_order_upBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// Rebuilds the card list from entityList, re-sorts it with the stored order and shows page
		// 0; m_param is expected to exist here because it is set when the card tab slides in.
		m_param.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
		setSortArea();

		List<JSON.JsonParse> cardList = new List<JSON.JsonParse>();
		foreach (JSON.JsonParse item in this.entityList)
		{
			if (item["entity_type"].ToInt() == (int)ENTITY_TYPE.ENTITY_TYPE_CARD)
			{
				cardList.Add(item);
			}
		}
		this.currentGiftList = cardList;

		this.currentGiftList = PlayerCardSort.filterAndSortCardList(ref m_param, this.currentGiftList);

		this.currentGiftPage = 0;
		this.renderCurrentPage();

		LWF.Movie movie = lwfSort.lwfSearchMovieInstance("orderBtnMC");
		if (movie != null)
		{
			movie.GotoAndStop("down");
		}
	}

	/**
	*    降順ボタン
	*/
	private void e_order_downBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		m_param.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP;
		setSortArea();

		List<JSON.JsonParse> cardList = new List<JSON.JsonParse>();
		foreach (JSON.JsonParse item in this.entityList)
		{
			if (item["entity_type"].ToInt() == (int)ENTITY_TYPE.ENTITY_TYPE_CARD)
			{
				cardList.Add(item);
			}
		}
		this.currentGiftList = cardList;

		this.currentGiftList = PlayerCardSort.filterAndSortCardList(ref m_param, this.currentGiftList);

		this.currentGiftPage = 0;
		this.renderCurrentPage();

		LWF.Movie movie = lwfSort.lwfSearchMovieInstance("orderBtnMC");
		if (movie != null)
		{
			movie.GotoAndStop("up");
		}
	}

	/**
	*    受取履歴
	*/
	private void e_tabHistoryBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		this.switchTab("tabHistory");
		// Starts history at its first page and renders at once; if the tab changed, the
		// slide-out's startSlideIn renders again.
		this.currentHistoryPage = 0;
		this.renderCurrentHistoryPage();
	}

	/**
	*    一括受取
	*/
	private void e_side_allReceiveBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// 一括受取
		executePick( new List<JSON.JsonParse>(m_canPickDataList) );

	}

	/**
	*    ソートエリアのテキストをセットする
	*/
	private void setSortArea()
	{
		this.lwfSort.SetText("text_sortElement1", SortFilterPopup.Instance().GetSortText(m_param));
	}

	private void switchTab( string activeTab )
	{
		// The first call only records the tab and its highlight; the caller runs startSlideIn
		// itself.
		if (this.activeTabName == null)
		{
			this.activeTabName = activeTab;
			this.switchedTab();
			return;
		}
		else if (this.activeTabName == activeTab)
		{
			// Choosing the tab that is already shown re-renders it in place, with no slide.
			if (this.activeTabName == "tabHistory")
			{
				this.renderCurrentHistoryPage();
			}
			else
			{
				this.renderCurrentPage();
			}
			return;
		}

		// A new tab updates the highlight and slides the panels out; each active panel's tween
		// then calls startSlideIn, which renders the new tab.
		this.activeTabName = activeTab;

		this.switchedTab();

		this.slideOut();

	}

	private void switchedTab()
	{
		foreach (string name in this.tabNameList)
		{
			LWF.Movie movie = this.lwfTab.lwfSearchMovieInstance(String.Format("{0}MC", name));

			if (name == this.activeTabName)
			{
				this.lwfTab.setMovieSelected(movie, true);
			}
			else {
				this.lwfTab.setMovieSelected(movie, false);
			}
		}
	}

	/**
	*    スライドイン開始
	*/
	private void startSlideIn()
	{
		// Panel visibility follows the active tab: the card tab shows the sort panel and resets
		// the sort settings, and the history tab hides the receive button.
		foreach (string name in this.tabNameList)
		{
			if (this.activeTabName == "tabCard")
			{
				this.tabSort.SetActive(true);
				this.tabNoSort.SetActive(false);
				this.tabHistory.SetActive(false);

				//ソート初期化
				SortFilterPopup popup = SortFilterPopup.Instance();
				// m_param is replaced by the value setBoostParameter(null) returns each time the
				// card tab slides in.
				m_param = popup.setBoostParameter(null);
				LWF.Movie movieSort = lwfSort.lwfSearchMovieInstance("orderBtnMC");
				if (m_param.sortOrderType == PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP)
				{
					movieSort.GotoAndStop("up");
				}
				else
				{
					movieSort.GotoAndStop("down");
				}
				setSortArea();
			}
			else if (this.activeTabName == "tabHistory")
			{
				this.tabSort.SetActive(false);
				this.tabNoSort.SetActive(false);
				this.tabHistory.SetActive(true);
				this.lwfReceiveBT.gameObject.SetActive(false);
			}
			else
			{
				this.tabSort.SetActive(false);
				this.tabNoSort.SetActive(true);//ソート以外タブ
				this.tabHistory.SetActive(false);//受取履歴
				this.lwfReceiveBT.gameObject.SetActive(true);
			}
		}
		// Stopping the tweens snaps every panel to its registered position; active panels are then
		// placed 600 units lower and tweened back up over 0.3 seconds.
		stopITween();

		transformTo(this.tabSort, this.getPosition(this.tabSort, 0, -600)); //ソート
		transformTo(this.tabNoSort, this.getPosition(this.tabNoSort, 0, -600));
		transformTo(this.tabHistory, this.getPosition(this.tabHistory, 0, -600));


		slideIn();

		if (this.activeTabName == "tabHistory")
		{
			this.renderCurrentHistoryPage();
		}
		else
		{
			this.renderCurrentPage();
		}
	}//startSlideIn

	/**
	*    カードをすべて受け取る
	*/
	private void executePick(List<JSON.JsonParse> dataList)
	{
		// Only one pick request runs at a time: presses while a request is sending are ignored,
		// and an empty list sends nothing.
		if (is_sending)
		{
			return;
		}

		if (dataList == null || dataList.Count < 1)
		{
			return;
		}

		HTTP.RequestMessage api = HTTP.RequestManager.API.post( "/api/gift/pick" );

		List<int> list = new List<int>();
		foreach (JSON.JsonParse item in dataList)
		{
			list.Add( item["id"].ToInt() );
		}
		api.SetData( "pick_inside_ids", list );

		MovieChainer mm = null;
		// Movies delivered with the response are collected into one MovieChainer, created when the
		// first one arrives.
		api.CutinReceiver( ( string name, AbstractMovie movie ) =>
		{
			if( mm == null )
			{
				mm = MovieManager.NewChain();
			}
			mm.Add( movie );
		} );

		is_sending = true;
		api.Send( (response) =>
		{
			is_sending = false;

			foreach (JSON.JsonParse item in dataList)
			{
				// (仮)受け取ったプレゼントを削除してから画面を再描画する
				// 全件送らないので受け取ったプレゼントIDがどこに入っているか分からない
				this.currentGiftList.Remove(item);

				// On tabAll, currentGiftList and entityList are the same object, so this second
				// Remove finds nothing.
				this.entityList.Remove(item);

				//パラメータ作成
				Dictionary<string, object> pic = new Dictionary<string, object>();
				// Each history entry takes its time from the response's pick_at and the rest from
				// the gift; inserting at 0 puts the last gift of a batch first.
				pic.Add("pick_at", response.data["pick_at"].ToString());
				pic.Add("entity_value", item["entity_value"].ToLong());
				pic.Add("quantity", item["quantity"].ToLong());
				pic.Add("entity_type", item["entity_type"].ToLong());
				pic.Add("message", item["message"].ToString());

				// 追加
				this.currentHistoryList.Insert(0, new JSON.JsonParse(pic));
			}

			// Re-rendering recomputes the pages and the pickable list from the trimmed lists.
			this.renderCurrentPage();

			if( mm != null )
			{
				// The chained movies play after the page is redrawn, and the chain is dropped when
				// they finish.
				mm.Play( () =>
				{
					mm.showStoryPopup( false );
					mm = null;
				} );
			}
		},
		(error) =>
		{
			// Failure only clears the sending flag; the lists are left unchanged.
			this.is_sending = false;
			// タイムアウトと分ける場合はerrorを見て判断
		});
	}//executePick

	private void transformTo(GameObject go, Vector3 pos)
	{
		if(go.activeSelf) {
			go.transform.position = pos ;
		}
	}//transformTo

	private void moveToDefaultPos(GameObject go)
	{
		moveTo(go, getPosition(go), false ) ;
	}//moveToDefaultPos

	private void moveTo(GameObject go, Vector3 pos, bool force=true, string oncomplete=null)
	{
		// Active objects tween over 0.3 seconds with easeOutQuad, and the oncomplete method, if
		// given, is invoked on this scene's GameObject. Inactive objects jump straight to pos, and
		// only when force is true.
		if(go.activeSelf) {
			if(oncomplete == null) {
				iTween.MoveTo(go, iTween.Hash(
					"easetype", iTween.EaseType.easeOutQuad,
					"x", pos.x, "y", pos.y, "z", pos.z,
					"time", 0.3f
					));
			}
			else {
				iTween.MoveTo(go, iTween.Hash(
					"easetype", iTween.EaseType.easeOutQuad,
					"x", pos.x, "y", pos.y, "z", pos.z,
					"time", 0.3f,
					"oncomplete", oncomplete,
					"oncompletetarget", this.gameObject
					));
			}
		}
		else if(force){
			go.transform.position = pos ;
		}
	}//moveTo

	private void slideOut()
	{
		// Each active panel calls startSlideIn when its tween ends, so a slide-in for the new tab
		// follows the slide-out.
		moveTo(tabSort, getPosition(tabSort, 0, -600), true, "startSlideIn");
		moveTo(tabNoSort, getPosition(tabNoSort, 0, -600), true, "startSlideIn");
		moveTo(tabHistory, getPosition(tabHistory, 0, -600), true, "startSlideIn");
	}//slideOut

	private void slideIn()
	{
		moveTo(tabSort, getPosition(tabSort, 0, 0));
		moveTo(tabNoSort, getPosition(tabNoSort, 0, 0));
		moveTo(tabHistory, getPosition(tabHistory, 0, 0));
	}//slideIn

	private void slideInButton(GameObject go)
	{
		moveTo(go, getPosition(go, 0, 0));
	}//slideInButton

	private void slideOutButton(GameObject go)
	{
		// The offset of 200 moves the button to the right of its registered position.
		moveTo(go, getPosition(go, 200, 0));
	}//slideOutButton

	private Vector3 getPosition(GameObject go, int offsetx = 0, int offsety = 0)
	{
		// Throws KeyNotFoundException for an object that was never passed to registerPosition.
		Vector3 pos = defaultPositions[go.GetInstanceID()];

		pos.x += offsetx;
		pos.y += offsety;
		return pos;
	}//getDefaultPosition

	private	void registerPosition(GameObject go)
	{
		defaultPositions[go.GetInstanceID()] = go.transform.position;
	}//registerPosition

	private	void resetPosition(GameObject go)
	{
		int key = go.GetInstanceID();

		if( this.defaultPositions.ContainsKey(key) ) {
			go.transform.position = defaultPositions[key];
		}
	}//resetPosition

	private void stopITween()
	{
		// Without the reset below, a stopped tween could leave a panel mid-slide; each object is
		// returned to its registered position.
		iTween.Stop(tabSort);
		iTween.Stop(tabNoSort);
		iTween.Stop(tabHistory);
		iTween.Stop(nextBT);
		iTween.Stop(prevBT);
		iTween.Stop(lwfReceiveBT.getGameObject());

		resetPosition(tabSort);
		resetPosition(tabNoSort);
		resetPosition(tabHistory);
		resetPosition(nextBT);
		resetPosition(prevBT);
		resetPosition(lwfReceiveBT.getGameObject());
	}//stopTween

	/*
	*    全てのスクロール停止
	*/
	private void stopScroll()
	{
		this.presentScroll.stopScroll();
		this.presentScrollSort.stopScroll();
		this.historyScroll.stopScroll();
	}
}//PresentBoxScene
