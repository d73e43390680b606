/*
 * Runs the card list scene. It builds MPlayerCard objects from the scene's card_list data, filters
 * and sorts them into a display list, and shows that list in a horizontal scroll, with the
 * selected card's details on CardListBase. m_currentIdx indexes m_displayCardList and is changed
 * by the scroll's drag callback or by a rebuild, which selects index 0. Every sort change, whether
 * from the popup or the order buttons, rebuilds the display list, redraws the scroll, returns it
 * to the first cell and refreshes the sort text and order button. Other buttons pass the selected
 * card, or its character id, to the combine or blog scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using HTTP;

public class CardListScene : SceneBase, UIReceiver {
	/// <summary>
	/// 現在表示中のカードのインデックス
	/// </summary>
	private int m_currentIdx;
	private CardListBase m_cardListBase;
	
	public DramRollScrollHorizontalParts_light m_cardScrollArea;
	SceneManager m_sm;
	private List<MPlayerCard> m_playerCardList = new List<MPlayerCard>();
	private List<MPlayerCard> m_displayCardList = new List<MPlayerCard>();
	private GetText messageDict = null;
	private GetText _unitDict;
	
	private PlayerCardFilterParameter _cardSortParam;
	/// <summary>
	/// 初期表示の為のフラグ
	/// </summary>
	/// 初期表示時にスクロールエリアを先頭に移動する
	private bool m_initialScreen = true;

	public static HTTP.RequestMessage GetSendAPI(object[] args) {
		HTTP.RequestMessage msg = HTTP.RequestManager.API.get("/api/card/list");
		return msg;
	}
	
	
	private void OnDisable()
	{
		// Scroll children are cleared on disable only when the scene is marked destroyable.
		if (is_enable_destroy){
			ScrollPartsChildClear();
		}
	}
	
	#region Scene
	public override void Init() {
		base.Init ();
		
		m_cardListBase = m_cardListBase ?? gameObject.GetComponentInChildren<CardListBase>();
		m_sm = Singleton<SceneManager>.instance;
		messageDict = messageDict ?? new GetText("messages");
		_unitDict = new GetText("label_unit");

		//フィルター初期化
		SortFilterPopup popup = SortFilterPopup.Instance();
		// setBoostParameter receives the current parameter, which is null on the first Init, and
		// its result replaces it.
		_cardSortParam = popup.setBoostParameter(_cardSortParam);
		
		//カードのスクロール領域のコールバSETUP
		m_cardScrollArea.OnDragCallback = (rowIndex) => {
			if(m_currentIdx == rowIndex){
				return;
			}
			selectCard(rowIndex);
		};
	}
	
	public override void startTo(object[] args) {
		resetRecivers(gameObject);
		m_sm.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		m_sm.enableBackground();
		
		m_cardListBase.clearScreen();
		m_initialScreen = true;

		playerCardListDownload();
	}
	

	
	public override void backTo(object[] args) {
		m_sm.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		m_sm.enableBackground();
		
	}
	#endregion
	
	#region Event Handler
	/// <summary>
	/// ソートボタン タッチイベント
	/// </summary>
	private void e_sortBT(UIEvent ev) {
		if (!ev.touchEventp()) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		//フィルターポップアップを表示(完了イベント時にコールバックが呼び出されます)
		SortFilterPopup popup = SortFilterPopup.Instance();
		_cardSortParam = popup.setBoostParameter(_cardSortParam);
		
		popup.Show(SortFilterPopup.SORT_KIND.SORT_KIND_ALL);
		
		//OKボタンが押された時のイベント
		popup.okCallback = ( PlayerCardFilterParameter retrun_para ) => {
			PlayerCardFilterParameter param = retrun_para;
			
			//カードリストを更新
			updateCardList(ref param);
			
			//リストスクロール位置リセット
			setScreen();
			this.m_cardScrollArea.setIndex(0);
			
			//表示しているフィルター情報を更新
			this.m_cardListBase.setFilterStatus(param);
			
			//ソートタイプを記憶しておく
			this._cardSortParam = param;
			this.m_cardListBase.SetSortBtn(_cardSortParam.sortOrderType);
		};
		
	}
	
	private void e_order_upBT(UIEvent ev) {
		if (ev.touchEventp() == false) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// The up button switches the order to down and the down button switches it to up, so each
		// button sets the opposite order.
		this._cardSortParam.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
		//カードリストを更新
		updateCardList(ref _cardSortParam);
		
		//リストスクロール位置リセット
		setScreen();
		this.m_cardScrollArea.setIndex(0);
		
		//表示しているフィルター情報を更新
		this.m_cardListBase.setFilterStatus(this._cardSortParam);
		this.m_cardListBase.SetSortBtn(_cardSortParam.sortOrderType);

	}
	
	private void e_order_downBT(UIEvent ev) {
		if (ev.touchEventp() == false) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		this._cardSortParam.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP;
		//カードリストを更新
		updateCardList(ref _cardSortParam);
		
		//リストスクロール位置リセット
		setScreen();
		this.m_cardScrollArea.setIndex(0);
		
		//表示しているフィルター情報を更新
		this.m_cardListBase.setFilterStatus(this._cardSortParam);
		this.m_cardListBase.SetSortBtn(_cardSortParam.sortOrderType);
		
	}
	
	/// <summary>
	/// 矢印-L タッチイベント
	/// </summary>
	private void e_arrowLBT(UIEvent ev) {
		if (ev.touchEventp() == false) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		
		//カード一覧を戻す
		m_cardScrollArea.previousIndex(0.5f);
	}

	/// <summary>
	/// 矢印-R タッチイベント
	/// </summary>
	private void e_arrowRBT(UIEvent ev) {
		if (ev.touchEventp() == false) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		
		//カード一覧を進める
		m_cardScrollArea.nextIndex(0.5f);
	}




	private void e_tokkunBT(UIEvent ev) {
		if (ev.touchEventp() == false) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// The combine scene receives a tab button name and the selected card; the school-change
		// handler below differs only in that name.
		MPlayerCard playerCard = m_displayCardList[m_currentIdx];
		
		Singleton<SceneManager>.instance.changeScene("combine", new object[] { "tabCombineBtn", playerCard }, false, false, false);
	}
	
	private void e_side_changeSchoolBT(UIEvent ev) {
		if (ev.touchEventp() == false) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		MPlayerCard playerCard = m_displayCardList[m_currentIdx];
		
		// スクール交換画面へ遷移
		Singleton<SceneManager>.instance.changeScene("combine", new object[] { "tabSellBtn", playerCard }, false, false, false);
	}	
	
	private void e_studentListBT(UIEvent ev) {
		if (ev.touchEventp() == false) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// The blog scene is opened with the id of the selected card's character.
		int charactorId = m_displayCardList[m_currentIdx].Card.Charactor.pk;
		
		//プロフィール
		Singleton<SceneManager>.instance.changeScene("blog", new object[]{ charactorId}, false, false, false);
	}	
	
	private void e_cardListBT(UIEvent ev) {
	}
	#endregion
	
	/// <summary>
	/// カード一覧の選択処理
	/// </summary>
	private void selectCard(int selectedIndex) {
		// An empty display list clears the detail view and shows the no-data popup, and
		// m_currentIdx is left unchanged.
		if (m_displayCardList.Count <= 0) {
			m_cardListBase.clearScreen();
			Singleton<PopupManager>.instance.showPopup(
				messageDict["message_no_data"].ToString(),
				Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
				"",
				null,
				null
				);
			return;
		}
		
		m_currentIdx = selectedIndex;

		MUser user = new MUser();
		MPlayerCard playerCard = m_displayCardList[m_currentIdx];
		m_cardListBase.setItem(false, playerCard);
		
		// 矢印の表示有無
		if(m_displayCardList.Count == 1){
			m_cardListBase.setVisibleArrowRMC(false);
			m_cardListBase.setVisibleArrowLMC(false);
		}else{
			if( m_currentIdx == 0 ){//先頭
				m_cardListBase.setVisibleArrowRMC(true);
				m_cardListBase.setVisibleArrowLMC(false);
			}else if( m_currentIdx == (m_displayCardList.Count-1) ){//最後
				m_cardListBase.setVisibleArrowRMC(false);
				m_cardListBase.setVisibleArrowLMC(true);
			}else{
				m_cardListBase.setVisibleArrowRMC(true);
				m_cardListBase.setVisibleArrowLMC(true);
			}
		}
	}
	
	/// <summary>
	/// プレイヤーカード一覧データのダウンロード
	/// </summary>
	private void playerCardListDownload() {
		
		// Both lists are emptied before being refilled from sceneData, so repeated startTo calls
		// do not duplicate cards.
		m_playerCardList.Clear();
		m_displayCardList.Clear();
		
		for (int index = 0; index < sceneData["card_list"].Count; index++) {
			MPlayerCard playerCard = new MPlayerCard (sceneData["card_list"][index]);
			m_playerCardList.Add (playerCard);
		}
		
		SortFilterPopup popup = SortFilterPopup.Instance();
		// The order button and the filter text are set from the parameter before the list is
		// filtered with it.
		_cardSortParam = popup.setBoostParameter(_cardSortParam);
		
		m_cardListBase.SetSortBtn(_cardSortParam.sortOrderType);
		m_cardListBase.setFilterStatus(_cardSortParam);
		
		updateCardList(ref _cardSortParam);
		
		setScreen();
	}

	private void setScreen() {
		
		//スクロール領域を初期化
		ScrollParts_light.setScroll(
			this.m_cardScrollArea.gameObject,
			m_displayCardList.Count,
			(index, parts) => {
				CardListBaseList card = parts.gameObject.GetComponent<CardListBaseList>();
				if (card == null) {
					return;
				}
				card.setItem(m_displayCardList[index],index);
			}
		);
		
		//一番目のアイテムを選択状態にする
		selectCard(0);
		
		//初期表示時にスクロールエリアを先頭に移動する
		if(this.m_initialScreen) {
			// Only the first setScreen after startTo calls the two-argument setIndex here; the
			// sort handlers call setIndex(0) themselves after their rebuild.
			this.m_cardScrollArea.setIndex(0, 0);
			this.m_initialScreen = false;
		}
		
		//カード枚数
		MUser user = new MUser();
		// The count text joins card_count, a slash, max_card and the unit label, for example
		// 12/100 followed by the unit.
		m_cardListBase.setCount( user.Data["card_count"].ToInt() + "/" + user.Data["max_card"].ToInt() + this._unitDict["UNIT_HUMAN"].ToString());
	}
	
	/// <summary>
	/// ユーザーカードリストをフィルタ/ソートして表示
	/// </summary>
	private void updateCardList(ref PlayerCardFilterParameter parameter) {
		
		// The display list is replaced by the result of filterAndSortCardList; m_playerCardList is
		// not reassigned here.
		m_displayCardList = PlayerCardSort.filterAndSortCardList(ref parameter, this.m_playerCardList);
		
	}
	
	public void UIReceiverReset()
	{}
	public GameObject getDelegateUIReceiver()
	{return null;}
}
