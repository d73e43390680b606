/*
 * Shows a scrollable card list for deck editing in one of two modes chosen by SetItem: picking a
 * leader, or picking the other deck members. SetItem stores the given cards, dropping the leader
 * in member mode. It then filters and sorts them through PlayerCardSort with the shared para and
 * binds the result to the scroll. In leader mode, SetSelectItem only previews a swap, checking
 * cost and writing totals into the local _param, and DesideLeaderCard later writes the chosen
 * leader into DeckCardListManager; in member mode each tap goes straight to the manager. Awake
 * must run before SetItem, since it creates the lists and para.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckCardBase : MonoBehaviour,UIReceiver
{
	public GameObject _scrollObject;
	
	public LWFParts _lwfParts;
	
	/// <summary>
	/// True while choosing the leader; SetItem sets it and the tap handler and every rebind branch
	/// on it.
	/// </summary>
	private bool _isLeader = true;
	
	/// <summary>
	/// Counts and totals shown by SetText; leader mode writes previewed values here without
	/// touching the manager's own param.
	/// </summary>
	private DeckSceneParam _param;
	
	public DeckSceneParam UpdateParam { get { return _param; } }
	
	/// <summary>
	/// Cards as passed to SetItem, minus the leader in member mode; UpdateData always rebuilds the
	/// visible list from this, so filtering never loses cards from it.
	/// </summary>
	List<DeckCardData> _deckCardRowData;
	
	List<DeckCardData> _deckDisplayCardData;
	
	DeckCardData _leaderPlayerCardData;
	
	/// <summary>
	/// Leader currently previewed in leader mode; SetSelectItem replaces it and DesideLeaderCard
	/// commits it, so it must be non-null before that commit.
	/// </summary>
	DeckCardData _tmpLeaderPlayerCardData;
	
	/// <summary>
	/// Rows registered by the scroll callback; status refreshes and GetSelectDeckCardCount see only
	/// these rows.
	/// </summary>
	List<DeckCardScrollItem> _cardScrollItemList;
	
	GetText _textDict;
	
	GetText _unitDict;
	
	
	private void Awake()
	{
		if(_lwfParts == null)
			_lwfParts = gameObject.GetComponent<LWFParts>();
		_textDict = new GetText("ui_deck");
		_unitDict = new GetText("label_unit");
		_isLeader = true;
		_deckCardRowData = new List<DeckCardData>();
		_deckDisplayCardData = new List<DeckCardData>();
		_cardScrollItemList = new List<DeckCardScrollItem>();
		// para starts from the popup's setBoostParameter(null); SetItem, the sort popup and the
		// order buttons all read or replace it.
		para = SortFilterPopup.Instance().setBoostParameter(null);
	}
	
	private void OnDisable()
	{
	}
	
	public void SetItem(List<DeckCardData> cardData, bool isLeader)
	{
		_lwfParts.SetText("text_tacticsCostTxt", _textDict["LABEL_TOTAL_COST"].ToString());
		_lwfParts.SetText("text_totalSportsTxt", _textDict["LABEL_TOTAL_EXERCISE"].ToString());
		_lwfParts.SetText("text_totalKnowledgeTxt", _textDict["LABEL_TOTAL_KNOWLEDGE"].ToString());
		_lwfParts.SetText("text_totalSenseTxt", _textDict["LABEL_TOTAL_SENSIBILITY"].ToString());
		_isLeader = isLeader;
		_deckCardRowData.Clear();
		_deckDisplayCardData.Clear();
		_leaderPlayerCardData = null;
		// If several cards carry the leader flag the last one wins; with none, the leader stays
		// null.
		foreach (DeckCardData row in cardData)
		{
			if (row.IsLeaderCard)
			{
				_leaderPlayerCardData = row;
			}
		}
		foreach (DeckCardData row in cardData)
		{
			// In member mode the leader card is left out so it cannot be toggled like a normal
			// member.
			if (_isLeader == false && row.IsLeaderCard == true)
			{
				continue;
			}
			_deckCardRowData.Add(row);
		}
		_deckDisplayCardData = new List<DeckCardData>(_deckCardRowData);
		_lwfParts.SetText("text_sortElement1", SortFilterPopup.Instance().GetSortText(para));
		// Takes a fresh DeckSceneParam from the manager's through Clone each time the list is set,
		// dropping any earlier preview totals.
		_param = DeckSceneParam.Clone(DeckCardListManager.GetInstance().Param);
		if (isLeader)
		{
			// Only leader mode seeds the preview with the current leader; member mode leaves this
			// field as it was.
			_tmpLeaderPlayerCardData = _leaderPlayerCardData;
		}
		SetText();
		var orderMov = _lwfParts.lwfSearchMovieInstance("orderBtnMC");
		if (orderMov != null)
		{
			if (para.sortOrderType == PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP)
			{
				orderMov.GotoAndStop("down");
			}else{
				orderMov.GotoAndStop("up");
			}
		}
		// Must come before SetScrollItem, which binds rows to the _deckDisplayCardData built here.
		UpdateData(ref para);
		SetScrollItem(_deckDisplayCardData, isLeader);
	}
	
	public void SetSelectItem(DeckCardScrollItem cardItem)
	{
		// Works on a copy of the manager's card list, so a refused or previewed swap leaves the
		// manager unchanged.
		if (_isLeader)
		{
			var playerCardList = new List<MPlayerCard>(DeckCardListManager.GetInstance().PlayerCard);
			if (_tmpLeaderPlayerCardData != null)
			{
				string leaderPlayerCardDataId = _tmpLeaderPlayerCardData.PlayerCard.Data["id"].ToString();
				string selectPlayerCardDataId = cardItem.myData.PlayerCard.Data["id"].ToString();
				// Tapping the card already previewed as leader does nothing.
				if( leaderPlayerCardDataId.Equals(selectPlayerCardDataId) )
				{
					return;
				}
				_tmpLeaderPlayerCardData.IsLeaderCard = false;
				if (playerCardList.Count > 0 && _leaderPlayerCardData != null)
				{
					// A card outside the deck (SelectIndex 0) replaces the old leader, which is
					// dropped; a card already in the deck is removed from its old slot so it is
					// not counted twice. Example: [A, B, C] with leader A; tapping B gives [B, A,
					// C], tapping outside card D gives [D, B, C].
					if (cardItem.myData.SelectIndex <= 0)
					{
						playerCardList.Remove(_leaderPlayerCardData.PlayerCard);
					}
					else
					{
						playerCardList.Remove(cardItem.myData.PlayerCard);
					}
				}
			}
			playerCardList.Insert(0, cardItem.myData.PlayerCard);
			// Cost covers the cards plus every tactic; the three stat totals and the count cover
			// only the cards.
			int currentCost = 0;
			int totalSports = 0;
			int totalKnowledge = 0;
			int totalSense = 0;
			int selectCardCount = 0;
			foreach (var card in playerCardList)
			{
				currentCost += card.Data["cost"].ToInt();
				totalSports += card.Vit;
				totalKnowledge += card.Int;
				totalSense += card.Chr;
				selectCardCount ++;
			}
			var tacticsList = DeckCardListManager.GetInstance().TacticsList;
			foreach (var tactics in tacticsList)
			{
				currentCost += tactics.Tactics.Data["cost"].ToInt();
			}
			// Over budget the preview is refused and the popup gets the excess, e.g. 105 against a
			// cap of 100 passes cost 5.
			if (currentCost > _param.TotalCost)
			{
				Singleton<PopupManager>.instance.showErrorPopup(_textDict["ERROR_COSTOVER"].Trans(
					new Hashtable(){
						{"cost", currentCost - _param.TotalCost}
					}
				));
				return;
			}
			cardItem.myData.IsLeaderCard = true;
			_tmpLeaderPlayerCardData = cardItem.myData;
			_param.CurrentCost = currentCost;
			_param.TotalSports = totalSports;
			_param.TotalKnowledge = totalKnowledge;
			_param.TotalSense = totalSense;
			_param.SelectCardCount = selectCardCount;
			// Every row is refreshed so the old leader loses its mark and the new one gains it.
			foreach (var row in _cardScrollItemList)
			{
				row.UpdateStatus();
			}
			SetText();
		}else{
			// Member mode: false from SetPlayerCard means the change was refused and nothing here
			// is updated.
			if (DeckCardListManager.GetInstance().SetPlayerCard(cardItem.myData.PlayerCard))
			{
				int selectCardCount = DeckCardListManager.GetInstance().PlayerCard.Count;
				_param = DeckSceneParam.Clone(DeckCardListManager.GetInstance().Param);
				SetText();
				foreach (var row in _cardScrollItemList)
				{
					// IndexOf gives -1 for cards outside the deck, so index is 0 there and
					// otherwise the 1-based slot; removing B from [A, B, C] moves C from 3 to 2,
					// and only rows whose number changed are redrawn.
					int index = DeckCardListManager.GetInstance().PlayerCard.IndexOf(row.myData.PlayerCard) + 1;
					if (row.myData.SelectIndex != index)
					{
						if (index > 0)
						{
							row.myData.SelectIndex = index;
						}else{
							row.myData.SelectIndex = 0;
						}
						row.UpdateStatus();
					}
				}
			}else{
				// Only a cost overflow gets a popup; other refusals are silent.
				if (DeckCardListManager.GetInstance().IsConstOverError)
				{
					Singleton<PopupManager>.instance.showErrorPopup(_textDict["ERROR_COSTOVER"].Trans(
						new Hashtable(){
							{"cost", DeckCardListManager.GetInstance().GetOverCost()}
						}
					));
				}
			}
		}
	}
	
	/// <summary>
	/// Commits the previewed leader by rebuilding the manager list with it first and the other
	/// cards after in their old order. The old leader takes the new one's former SelectIndex; if
	/// the new leader was outside the deck the old one is removed, otherwise the new leader's card
	/// is removed from its old slot before the rebuild. Example: [A, B, C] with new leader C gives
	/// [C, A, B].
	/// </summary>
	public void DesideLeaderCard()
	{
		if (_leaderPlayerCardData != null)
		{
			_leaderPlayerCardData.SelectIndex = _tmpLeaderPlayerCardData.SelectIndex;
			_leaderPlayerCardData.IsLeaderCard = false;
			if (_tmpLeaderPlayerCardData.SelectIndex <= 0)
			{
				DeckCardListManager.GetInstance().SetRemovePlayerCard(_leaderPlayerCardData.PlayerCard);
			}
			else
			{
				DeckCardListManager.GetInstance().SetRemovePlayerCard(_tmpLeaderPlayerCardData.PlayerCard);
			}
		}
		_tmpLeaderPlayerCardData.SelectIndex = 1;
		_tmpLeaderPlayerCardData.IsLeaderCard = true;
		// The copy is taken before ResetPlayerCard so the remaining cards can be re-added after
		// the leader.
		var playerCardList = new List<MPlayerCard>(DeckCardListManager.GetInstance().PlayerCard);
		DeckCardListManager.GetInstance().ResetPlayerCard();
		DeckCardListManager.GetInstance().SetPlayerCard(_tmpLeaderPlayerCardData.PlayerCard);
		foreach (var playerCard in playerCardList)
		{
			DeckCardListManager.GetInstance().SetPlayerCard(playerCard);
		}
		_leaderPlayerCardData = _tmpLeaderPlayerCardData;
	}
	
	/// <summary>
	/// Counts rows with SelectIndex above 0, leader included; rows the scroll never registered are
	/// not counted.
	/// </summary>
	public int GetSelectDeckCardCount()
	{
		int count = 0;
		foreach( var row in _cardScrollItemList )
		{
			if( row.myData.SelectIndex > 0 )
			{
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Clears every selected member except the leader slot (SelectIndex 1), walking the unfiltered
	/// data so hidden cards are cleared too, then re-reads totals from the manager.
	/// </summary>
	public void DeselectPlayerCard()
	{
		foreach (var row in _deckCardRowData)
		{
			if (row.SelectIndex > 1)
			{
				DeckCardListManager.GetInstance().SetPlayerCard(row.PlayerCard);
				row.SelectIndex = 0;
			}
		}
		foreach (var row in _cardScrollItemList)
		{
			row.UpdateStatus();
		}
		_param = DeckSceneParam.Clone(DeckCardListManager.GetInstance().Param);
		SetText();
	}
	
	// ソート後表示用の情報を作成し直す
	private void UpdateData( ref PlayerCardFilterParameter para )
	{
		//ソートと同時にフィルター
        System.Collections.Generic.Dictionary<MPlayerCard, DeckCardData> dic = new System.Collections.Generic.Dictionary<MPlayerCard, DeckCardData>();
		//表示されているものをクリア
        _deckDisplayCardData.Clear();
		// Cards are the keys, so a card appearing twice in the raw list makes Add throw.
		foreach(var row in _deckCardRowData){
			dic.Add(row.PlayerCard,row);
		}
		// The result decides both order and membership; cards dropped by the filter are not shown.
		System.Collections.Generic.List<MPlayerCard> res = PlayerCardSort.filterAndSortCardList(ref para, new System.Collections.Generic.List<MPlayerCard>(dic.Keys));
		//　辞書からキーをつかってソート済みのものを見つけて下に入れる
		foreach(var matched in res){
			_deckDisplayCardData.Add(dic[matched]);
		}
	}
	
	private void SetScrollItem(List<DeckCardData> cardData, bool isLeader)
	{
		// Cleared before rebinding so rows from the old binding are not refreshed; rows are added
		// as the scroll calls back for each index.
		_cardScrollItemList.Clear();
		ScrollParts_light.setScroll(
			_scrollObject,
			cardData.Count,
			new Action<int, UIParts>((index, parts) =>
			{
				var item = parts.gameObject.GetComponent<DeckCardScrollItem>();
				if (item == null)
				{
					// A row without DeckCardScrollItem is skipped and never registered.
					return;
				}
				item.SetItem(cardData[index], isLeader);
				_cardScrollItemList.Add(item);
			})
		);
	}

	private void SetText()
	{
		// E.g. "3/5" followed by the unit label, and cost as "80/100" with the cap from
		// _param.TotalCost.
		_lwfParts.SetText("text_cardNum", _param.SelectCardCount + "/" + _param.MaxCardCount + _unitDict["UNIT_HUMAN"].ToString());
		_lwfParts.SetText("text_tacticsCost", _param.CurrentCost + "/" + _param.TotalCost);
		_lwfParts.SetText("text_totalSports", _param.TotalSports);
		_lwfParts.SetText("text_totalKnowledge", _param.TotalKnowledge);
		_lwfParts.SetText("text_totalSense", _param.TotalSense);
	}

	#region
	
	public void UIReceiverReset()
	{	
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
	
	void e_sortBT(UIEvent ev)
	{
		// Acts on single taps and long presses only; the same check opens each handler below.
		if (!ev.singleTapEventp() && !ev.longPressEventp()) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		// The global menu stays off while the popup is open; both the cancel and OK callbacks turn
		// it back on.
		Singleton<SceneManager>.instance.disableGlobalMenu();

		var popup = SortFilterPopup.Instance();
		para = SortFilterPopup.Instance().setBoostParameter(para);
		popup.Show(SortFilterPopup.SORT_KIND.SORT_KIND_ALL);
		popup.cancelCallback = (() =>
		{
			Singleton<SceneManager>.instance.enableGlobalMenu();
		});
		popup.okCallback = (resultParam =>
		{
			PlayerCardFilterParameter temp = resultParam;
			_lwfParts.SetText("text_sortElement1", SortFilterPopup.Instance().GetSortText(temp));

			Singleton<SceneManager>.instance.enableGlobalMenu();
			// The OK result becomes the stored para, then the list is filtered and rebound with
			// it.
			para = temp;
			var orderMov = _lwfParts.lwfSearchMovieInstance("orderBtnMC");
			if (orderMov != null)
			{
				if (para.sortOrderType == PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP)
				{
					orderMov.GotoAndStop("down");
				}
				else
				{
					orderMov.GotoAndStop("up");
				}
			}
			UpdateData(ref temp);
			SetScrollItem(_deckDisplayCardData, _isLeader);
		});
	}

	void e_order_upBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		// Only the sort direction changes; the rest of para is kept and the list is rebuilt with
		// it.
		para.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
		UpdateData(ref para);
		SetScrollItem(_deckDisplayCardData, _isLeader);
		var orderMov = _lwfParts.lwfSearchMovieInstance("orderBtnMC");
		if (orderMov != null)
		{
			orderMov.GotoAndStop("down");
		}
	}

	void e_order_downBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		para.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP;
		UpdateData(ref para);		
		SetScrollItem(_deckDisplayCardData, _isLeader);
		var orderMov = _lwfParts.lwfSearchMovieInstance("orderBtnMC");
		if (orderMov != null)
		{
			orderMov.GotoAndStop("up");
		}
	}
	
	/// <summary>
	/// Current filter and sort settings, shared by SetItem, the sort popup and the order buttons.
	/// </summary>
	PlayerCardFilterParameter para ;
	
	#endregion
}
