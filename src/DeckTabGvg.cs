/*
 * Runs a Unity tab for viewing and editing six guild-battle decks in a horizontally scrolling
 * list, choosing which one is the active guild-battle deck, and sending edits to the server. Show
 * wraps each stored deck from MUserCore's card deck in a new MGVGDeck, builds one scroll page per
 * deck, and reads the current selection from the shared scene data. Card picks made through the
 * shared card-selection object, server recommendations and renames change only _deckList and set
 * that deck's bit in _isChange or _isRename. e_okBT sends changed decks and then names, and
 * ResetDeck reloads one deck from storage and clears its bits. The scroll page index is also the
 * index into _deckList, DECK_NAME_KEY_TABLE and the bit masks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using JSON;
using HTTP;

public class DeckTabGvg : UnityEngine.MonoBehaviour, UIReceiver, IDeckTabBase
{
	/// <summary>
	/// Card slots per deck. Slots are addressed 1..20 through the deck indexer, slot 1 holds the
	/// leader, and they match the movies small_cardSetMC1..small_cardSetMC20.
	/// </summary>
	const int GVG_CLASS_DECK_MAX_COUNT = 20;
	/// <summary>
	/// Passed to DeckCardListManager as MaxTacticsCount when the card list opens; no other use
	/// here.
	/// </summary>
	const int QUEST_TACTICS_DECK_MAX_COUNT = 4;
	/// <summary>
	/// Captures the slot number from a card movie name, e.g. "small_cardSetMC7" yields id "7".
	/// </summary>
	const string SMALL_CARD_SET_MC_PATTERN = "small_cardSetMC(?<id>\\w+)";
	const string TACTICS_SET_MC_PATTERN = "tacticsSetMC(?<id>\\w+)";

	/// <summary>
	/// Parent object that ScrollParts.setScroll fills with one page per deck.
	/// </summary>
	public GameObject _deckScrollArea;
	public LWFParts _deckSelectBaseParts;
	public LWFParts _deckSelectFrameParts;
	public LWFParts _deckSelectMarkParts;
	/// <summary>
	/// Holds the name input text of the rename popup; it is written when the popup opens and on
	/// each keyboard result.
	/// </summary>
	public LWFParts _renamePopupParts;

	/// <summary>
	/// Keys of the six decks. The position of a key is the deck index used by the scroll page,
	/// _deckList, both bit masks and the frame number (index + 1) of deckChangeMC and
	/// selectDeckMarkMC. SetParam disables editing buttons for index 0 and hides the arrows at
	/// indexes 0 and 5.
	/// </summary>
	private string[] DECK_NAME_KEY_TABLE = new string[] {
		"RECOMMEND_DECK",
		"DECK_01",
		"DECK_02",
		"DECK_03",
		"DECK_04",
		"DECK_05",
	};

	private DeckScene.CommonData _data;
	private MUserDeck _userDeck;
	/// <summary>
	/// Working decks shown on screen, one per key in table order; entries are replaced whole by
	/// recommendations and by ResetDeck.
	/// </summary>
	private MUserDeck.MGVGDeck[] _deckList;

	private DeckSelectScrollParts _deckScrollParts;
	/// <summary>
	/// Set when the card list was opened from slot 1 or for a deck with no cards. e_sideOkBT then
	/// has the card component decide the leader, and e_SelectCardBT enables the decide button
	/// instead of the release button.
	/// </summary>
	private bool _isSelectLeader;
	/// <summary>
	/// Rename buffer: seeded with the current name when the rename popup opens, replaced by each
	/// keyboard result, and cleared only after an accepted rename.
	/// </summary>
	private string _deckRenameText = string.Empty;
	public string _deckRenameForEditor = string.Empty;
	/// <summary>
	/// Server-side selected position and deck type from "guildbattle_selected_deck". The type is
	/// used modulo 10 as a key index, e.g. type 13 maps to key 3 and mark frame 4.
	/// </summary>
	private int _gvgPosition;
	private int _gvgSelectDeckIndex;

	/// <summary>
	/// Cost and stat totals of the shown deck. ShowCardListPopup passes it to DeckCardListManager,
	/// and e_sideOkBT replaces it with a clone of the manager's result.
	/// </summary>
	private DeckSceneParam _deckSceneParam = new DeckSceneParam();
	/// <summary>
	/// Bit masks with bit n set when deck n has unsent card edits (_isChange) or an unsent name
	/// (_isRename). Editing deck 2 and renaming deck 4 gives _isChange 4 and _isRename 16.
	/// </summary>
	int _isChange = 0;
	int _isRename = 0;

	/// <summary>
	/// Shows frame 3 of selectDeckMC and forces the parts to run so the frame takes effect at once,
	/// then clears both masks so no deck counts as edited.
	/// </summary>
	public void Init(ref DeckScene.CommonData data)
	{
		_data = data;
		
		LWF.Movie lwfObject = this._deckSelectFrameParts.lwfSearchMovieInstance("selectDeckMC");
		lwfObject.GotoAndStop(3);
		this._deckSelectFrameParts.ForceExec();
		
		this._isChange = 0;
		this._isRename = 0;
	}

	/// <summary>
	/// Rebuilds _deckList from storage each time it is called. If the scroll already exists, its
	/// current page is kept, otherwise page 0 is shown.
	/// </summary>
	public void Show()
	{
		_userDeck = Singleton<MUserCore>.instance.CardDeck;
		
		int deckIndex = DECK_NAME_KEY_TABLE.Length;
		_deckList = new MUserDeck.MGVGDeck[deckIndex];
		for (int i = 0; i < deckIndex; i++) {
			_deckList[i] = new MUserDeck.MGVGDeck(_userDeck.GetGvgDeck(DECK_NAME_KEY_TABLE[i].ToString()));
		}

		_gvgPosition = _data._playerDeckList["guildbattle_selected_deck"]["select_position"].ToInt();
		_gvgSelectDeckIndex = _data._playerDeckList["guildbattle_selected_deck"]["type"].ToInt();

		// SetDeck recreates the scroll, and SetParam fills the labels for the same page, so both
		// must receive the same index.
		int index = 0;
		if (_deckScrollParts != null) {
			index = _deckScrollParts.getCurrentPage();
		}
		SetDeck(index);
		SetParam(index);

		SetGvgMark();
		
		LWF.Movie mv = this._deckSelectBaseParts.lwfSearchMovieInstance("checkBtnSetMC");
		if (mv != null) {
			mv.GotoAndStop(2);
		}

		// Moves the mark parts onto the layer of the upper render data that the callback receives.
		Singleton<RenderManager>.instance.createUpperRenderData(_deckSelectMarkParts.gameObject, delegate(RenderData rd){
			UpperRenderData urd = rd as UpperRenderData;
			UIParts.setLayer(_deckSelectMarkParts.gameObject, urd.layer);
			return true;
		}, null);

		_data._sideDeckSelectBTObject.SetActive(true);

		// The global back button is given (false, true) while the deck list is shown and (true,
		// true) while the card list is open.
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
	}

	public void Hide()
	{
	}

	/// <summary>
	/// True when any deck has an unsent card edit or name.
	/// </summary>
	public bool IsChange()
	{
		return (this._isChange != 0 || this._isRename != 0);
	}
	
	/// <summary>
	/// Tests deck index's bit in both masks; e.g. index 3 tests mask 8.
	/// </summary>
	private bool IsChange(int index)
    {
        int m = 1 << (index);
        return ((this._isChange & m) != 0 || (this._isRename & m) != 0);
    }
	
	/// <summary>
	/// Clears both masks without sending anything or reloading _deckList; CancelCallback leaves
	/// them as they are.
	/// </summary>
	public void OkCallback(string name, PopupParts popup)
	{
		this._isChange = 0;
		this._isRename = 0;
	}
	
	public void CancelCallback(string name, PopupParts popup)
	{
	}
	
	public void OkCallbackMyClass(string name, PopupParts popup)
	{
		this._isChange = 0;
		this._isRename = 0;
	}
	
	public void CancelCallbackMyClass(string name, PopupParts popup)
	{
	}
	#region private method

	/// <summary>
	/// Draws deck slots 1..20 into the movies small_cardSetMC1..20. An empty slot hides its
	/// cardImgMC, a filled slot gets the card's small thumbnail, and every bonusNumMC is hidden.
	/// </summary>
	void SetDeckParts(MUserDeck.MGVGDeck deck, LWFParts lwfParts)
	{
		for (int i = 0; i < GVG_CLASS_DECK_MAX_COUNT; i++) {
			int index = i + 1;
			MPlayerCard card = deck[index];
			
			var movie = lwfParts.lwfSearchMovieInstance("small_cardSetMC" + index);
			LWF.Movie cardImageMovie = movie.SearchMovieInstance("cardImgMC", true);

			if (card != null) {
				cardImageMovie.SetVisible(true);
				lwfParts.SetTexture("0_itemImg", card.GetThumbnailPath(ImageSize.Small), movie);
			} else {
				cardImageMovie.SetVisible(false);
			}

			LWF.Movie bonusNumMovie = movie.SearchMovieInstance("bonusNumMC", true);
			if (bonusNumMovie != null) {
				bonusNumMovie.SetVisible(false);
			}
		}
	}

	/// <summary>
	/// Builds one page per entry of _deckList and registers SetParam as the scroll-start callback,
	/// so labels and buttons follow each page change.
	/// </summary>
	void SetDeck(int deckIndex)
	{
		_deckScrollParts = ScrollParts.setScroll(_deckScrollArea, _deckList, delegate(MUserDeck.MGVGDeck deck, UIParts parts) {
			LWFParts lwfParts = parts as LWFParts;
			if (lwfParts == null) {
				return;
			}
			SetDeckParts(deck, lwfParts);
		}) as DeckSelectScrollParts;
		_deckScrollParts.SetScrollStartCallback(SetParam);
		_deckScrollParts.SetIndex(deckIndex);
	}

	/// <summary>
	/// Redraws only the given page. It assumes the scroll's UI parts list has the same order as
	/// _deckList.
	/// </summary>
	void ChengeDeck(int deckIndex)
	{
		var uiPartsList = _deckScrollParts.getUIPartsList();
		LWFParts lwfParts = uiPartsList[deckIndex] as LWFParts;
		if (lwfParts == null) {
			return;
		}
		SetDeckParts(_deckList[deckIndex], lwfParts);
	}

	/// <summary>
	/// Refreshes labels, buttons and _deckSceneParam for one deck and does nothing while this
	/// object is inactive. Cost is shown against the user's max_guildbattle_deck_point, e.g. cost
	/// 35 with max 50 shows "35/50".
	/// </summary>
	void SetParam(int deckIndex)
	{
		if (!gameObject.active) {
			return;
		}
		MUser user = MUser.Get();
		MUserDeck.MGVGDeck deck = _deckList[deckIndex];
		int cost = deck.Cost;
		int maxCost = user.Data["max_guildbattle_deck_point"].ToInt();

		_deckSelectFrameParts.SetText("text_deck", deck.Name);
		LWF.Movie deckChangeMovie = _deckSelectFrameParts.lwfSearchMovieInstance("deckChangeMC");
		if (deckChangeMovie != null) {
			deckChangeMovie.GotoAndStop(deckIndex+1);
		}
		_deckSelectBaseParts.SetText("text_totalCost", cost.ToString() + "/" + maxCost.ToString());
		_deckSelectBaseParts.SetText("text_totalSports", string.Format("{0}", deck.Vit));
		_deckSelectBaseParts.SetText("text_totalKnowledge", string.Format("{0}", deck.Int));
		_deckSelectBaseParts.SetText("text_totalSense", string.Format("{0}", deck.Chr));
		
		LWF.Movie gvgMarkMovie = _deckSelectMarkParts.lwfSearchMovieInstance("selectDeckMarkMC");
		if (gvgMarkMovie != null) {
			gvgMarkMovie.GotoAndStop(deckIndex+1);
		}

		LWF.Movie deckChangeL2BtnMovie = _deckSelectFrameParts.lwfSearchMovieInstance("deckChangeL2BtnMC");
		if (deckChangeL2BtnMovie != null) {
			// The left arrow is hidden on the first page and the right arrow on the last page,
			// index 5, which is the last of the six keys.
			deckChangeL2BtnMovie.SetVisible(deckIndex != 0);
		}
		LWF.Movie deckChangeR2BtnMovie = _deckSelectFrameParts.lwfSearchMovieInstance("deckChangeR2BtnMC");
		if (deckChangeR2BtnMovie != null) {
			deckChangeR2BtnMovie.SetVisible(deckIndex != 5);
		}

		// Index 0 disables the sort, rename and push buttons; both branches set the side buttons
		// the same way.
		if (deckIndex == 0) {
			_data._sideOkBTObject.SetActive(true);
			_data._sideDecideBTObject.SetActive(false);
			_data._sideReleaseBTObject.SetActive(false);
			_data.SetSideOKButtonActive(true);
			this._deckSelectBaseParts.SetEnableButtonMC("sortBtnMC", false, 1);
			this._deckSelectBaseParts.SetEnableButtonMC("renameClassBtnMC", false, 1);
			this._deckSelectBaseParts.SetEnableButtonMC("pushBtnMC", false, 1);
			this._deckSelectFrameParts.lwfSearchMovieInstance("pushBtnMC").GotoAndStop("deactivate");
			this._deckSelectFrameParts.lwfSearchMovieInstance("renameClassBtnMC").GotoAndStop("deactivate");
		} else {
			_data._sideOkBTObject.SetActive(true);
			_data._sideDecideBTObject.SetActive(false);
			_data._sideReleaseBTObject.SetActive(false);
			_data.SetSideOKButtonActive(true);
			this._deckSelectBaseParts.SetEnableButtonMC("sortBtnMC", true, 1);
			this._deckSelectBaseParts.SetEnableButtonMC("renameClassBtnMC", true, 1);
			this._deckSelectBaseParts.SetEnableButtonMC("pushBtnMC", true, 1);
			this._deckSelectFrameParts.lwfSearchMovieInstance("pushBtnMC").GotoAndStop(1);
			this._deckSelectFrameParts.lwfSearchMovieInstance("renameClassBtnMC").GotoAndStop(1);
		}

		// Updates the reset button here as well, because the page may have changed to a deck with
		// different flags.
		SetResetBtnParts(deckIndex);

		_deckSceneParam.CurrentCost = cost;
		_deckSceneParam.TotalCost = maxCost;
		_deckSceneParam.TotalSports = deck.Vit;
		_deckSceneParam.TotalKnowledge = deck.Int;
		_deckSceneParam.TotalSense = deck.Chr;
	}

	/// <summary>
	/// Shows the active guild-battle deck's mark; e.g. deck type 2 gives frame 3.
	/// </summary>
	private void SetGvgMark()
	{
		LWF.Movie mv = this._deckSelectMarkParts.lwfSearchMovieInstance("nowDeckMarkMC");
		if (mv != null) {
			int frame = _gvgSelectDeckIndex%10+1;
			mv.GotoAndStop(frame);
		}
	}

	/// <summary>
	/// Marks the owned cards to match one deck. Each card's leader flag and SelectIndex are
	/// cleared. A card whose id is found in the deck gets the number of the slot (1..20) that holds
	/// it, and slot 1 also sets the leader flag. If an id sits in more than one slot, the last slot
	/// wins.
	/// </summary>
	void ResetPlayerCardDataList(int deckIndex)
	{
		MUserDeck.MGVGDeck deck = _deckList[deckIndex];
		foreach (DeckCardData data in _data._playerCardDataList) {
			data.IsLeaderCard = false;
			data.SelectIndex = 0;
			string cardId = data.PlayerCard.Data["id"].ToString();
			if (deck.isExistPlayerCard(cardId)) {
				for (int j = 1; j <= GVG_CLASS_DECK_MAX_COUNT; j++) {
					MPlayerCard playerCard = deck[j];
					if (playerCard != null && cardId.Equals(playerCard.Data["id"].ToString())) {
						data.SelectIndex = j;
						if (j == 1) {
							data.IsLeaderCard = true;
						}
					}
				}
			}
		}
	}

	int GetScrollIndex()
	{
		return _deckScrollParts.getCurrentPage();
	}

	/// <summary>
	/// Plays the active state of resetBtn2MC when this deck has a pending bit, or its "deactivate"
	/// label otherwise, then forces the parts to run so the state shows at once.
	/// </summary>
	void SetResetBtnParts(int deckIndex)
	{
		var bit = 1 << deckIndex;
		if((this._isChange & bit) != 0 || (this._isRename & bit) != 0)
		{
			this._deckSelectBaseParts.lwfSearchMovieInstance("resetBtn2MC").GotoAndPlay(1);
		}
		else
		{
			this._deckSelectBaseParts.lwfSearchMovieInstance("resetBtn2MC").GotoAndPlay("deactivate");
		}	
		this._deckSelectBaseParts.ForceExec();
	}

	#endregion

	#region private event
	/// <summary>
	/// Ignores events from the rename popup, events that are neither a tap nor a long press, and
	/// the case where nothing is pending. With card edits, all decks are sent first. On success the
	/// change bits are cleared and names are sent. On failure the server message is shown and the
	/// bits stay set.
	/// </summary>
	public void e_okBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		if (ev.parts.gameObject.name.Contains("deckPopUpRenameClass")) {
			return;
		}
		
		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}
		if ((this._isChange == 0) && (this._isRename == 0))
		{
			return;
		}
		if (this._isChange != 0)
		{
			Singleton<MUserCore>.instance.CardDeck.SendUpdateAllGvg(this._deckList, delegate(ResponseMessage response)
			{
				this._isChange = 0;
				SendName();
				SetResetBtnParts(GetScrollIndex());
			}, delegate(ResponseMessage response)
			{
				Singleton<PopupManager>.instance.showErrorPopup(response.json["exception_message"].ToString());
			});
		}
		else {
			SendName();
			SetResetBtnParts(GetScrollIndex());
		}
	}
	/// <summary>
	/// Writes all six names into _userDeck, not only the renamed ones, sends them together, then
	/// clears every rename bit.
	/// </summary>
	private void SendName()
	{
		if (this._isRename != 0)
		{
			for (int i = 0; i < DECK_NAME_KEY_TABLE.Length; ++i)
			{
				this._userDeck.SetGVGDeckName(this.DECK_NAME_KEY_TABLE[i], this._deckList[i].Name);
			}
			this._userDeck.SendGVGDeckName();
			this._isRename = 0;
		}
	}

	/// <summary>
	/// Applies the card list's selection to the current deck. The change bit is set before the
	/// selection count is checked. With zero cards, it logs and returns while the card list is
	/// still open.
	/// </summary>
	public void e_sideOkBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		if (ev.parts.gameObject.name.Contains("deckPopUpRenameClass")) {
			return;
		}
		
		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}
		
		_data._sideOkBTObject.SetActive(true);
		_data._sideDecideBTObject.SetActive(false);
		_data._sideReleaseBTObject.SetActive(false);
		_data.SetSideOKButtonActive(true);
		
		_data.SetSideDesideButtonActive(false);
		_data.SetSideReleaseButtonActive(false);

		int deckIndex = GetScrollIndex();
		
		// Masking with 0x1F keeps the shift in 0..31, the bit width of the int masks.
		this._isChange |= 1 << (deckIndex & 0x1F);
		
		if (_isSelectLeader) {
			// コンポーネントから自分自身を返す関数もあるが、今回はGetComponentでする。
			DeckCardBase comp = _data._selectCardObject.GetComponent<DeckCardBase>();
			comp.DesideLeaderCard();
		}
		
		_deckSceneParam = DeckSceneParam.Clone(DeckCardListManager.GetInstance().Param);
		
		if (_deckSceneParam.SelectCardCount == 0) {
			Logger.error("Not select leader card");
			return;
		}
		
		MUserDeck.MDeck deck = _deckList[deckIndex];
		// Clearing every slot first drops cards that were deselected in the list.
		for (int i = 0; i < GVG_CLASS_DECK_MAX_COUNT; ++i) {
			deck[i+1] = null;
		}
		// List position i goes to slot i+1, so the first selected card becomes the leader in slot
		// 1, and null entries leave their slot empty.
		for (int i = 0; i < DeckCardListManager.GetInstance().PlayerCard.Count; ++i) {
			MPlayerCard card = DeckCardListManager.GetInstance().PlayerCard[i];
			if (card != null) {
				deck[i+1] = card;
			}
		}

		gameObject.SetActive(true);

		_deckScrollParts.SetIndex(deckIndex);
		
		_data._selectCardObject.SetActive(false);
		_data._sideDeckSelectBTObject.SetActive(true);

		ChengeDeck(deckIndex);

		SetParam(deckIndex);
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
	}

	/// <summary>
	/// Closes the card list without applying it; the deck, the masks and _deckSceneParam stay
	/// unchanged.
	/// </summary>
	public void e_side_returnBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton();
		
		int deckIndex = GetScrollIndex();

		_data._sideOkBTObject.SetActive(true);
		_data._sideDecideBTObject.SetActive(false);
		_data._sideReleaseBTObject.SetActive(false);
		_data.SetSideOKButtonActive(true);
		
		_data.SetSideDesideButtonActive(false);
		_data.SetSideReleaseButtonActive(false);
		
		gameObject.SetActive(true);

		_deckScrollParts.SetIndex(deckIndex);
		
		_data._selectCardObject.SetActive(false);
		_data._sideDeckSelectBTObject.SetActive(true);
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
	}
	
	/// <summary>
	/// Collects the keys of decks that have cards and no unsent edit or name. It opens the
	/// guild-battle deck popup with those keys, the current selection's key (type modulo 10) and
	/// the current position.
	/// </summary>
	public void e_deckSetBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		List<string> removeClassNames = new List<string>();
		
		int l = this._deckList.Length;
        for (int i = 0; i < l; i++)
        {
            MUserDeck.MGVGDeck deck = this._deckList[i];

            if (deck.Count > 0 && !this.IsChange(i))
            {
                removeClassNames.Add(this.DECK_NAME_KEY_TABLE[i].ToString());
            }
        }
		
		Singleton<PopupManager>.instance.showGvgDeckPopup(removeClassNames, DECK_NAME_KEY_TABLE[_gvgSelectDeckIndex%10].ToString(), _gvgPosition, deckSetPopupCallback);
	}
	
	/// <summary>
	/// Posts the chosen key and position. On success, it stores the position and the deck_type
	/// returned by the server, redraws the mark and hides the popup.
	/// </summary>
	private void deckSetPopupCallback(string deckKey, int position)
	{
		RequestMessage request = RequestManager.API.post("/api/carddeck/guildbattle/setup/");
		request.SetData("deck_type", deckKey);
		request.SetData("select_position", position);
		request.Send(delegate(ResponseMessage response) {
			_gvgPosition = position;
			_gvgSelectDeckIndex = response.data["deck_type"].ToInt();
			SetGvgMark();
			Singleton<PopupManager>.instance.hideGvgDeckPopup();
		}, null);
	}
	
	/// <summary>
	/// Opens the auto-set popup, whose buttons lead to the e_auto handlers below.
	/// </summary>
	void e_pushBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		PopupParts parts = Singleton<PopupManager>.instance.show("Popup.DeckPopUpAutoSet", gameObject);
	}

	/// <summary>
	/// Each e_auto handler differs only in its recommendation endpoint, and all of them share the
	/// two response handlers.
	/// </summary>
	void e_autoRecommendBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		RequestMessage req = null;
		req = RequestManager.API.get("/api/carddeck/guildbattle/recommend");
		req.Send(RecommendDeckResponceMessage, RecommendDeckResponceErrorMessage);
	}

	void e_autoYear1BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		RequestMessage req = null;
		req = RequestManager.API.get("/api/carddeck/guildbattle/recommend/1/");
		req.Send(RecommendDeckResponceMessage, RecommendDeckResponceErrorMessage);
	}

	void e_autoYear2BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		RequestMessage req = null;
		req = RequestManager.API.get("/api/carddeck/guildbattle/recommend/2/");
		req.Send(RecommendDeckResponceMessage, RecommendDeckResponceErrorMessage);
	}

	void e_autoYear3BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		RequestMessage req = null;
		req = RequestManager.API.get("/api/carddeck/guildbattle/recommend/3/");
		req.Send(RecommendDeckResponceMessage, RecommendDeckResponceErrorMessage);
	}

	void e_autoExerciseBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		RequestMessage req = null;
		req = RequestManager.API.get("/api/carddeck/guildbattle/recommend/para/vit/");
		req.Send(RecommendDeckResponceMessage, RecommendDeckResponceErrorMessage);
	}

	void e_autoKnowledgeBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		RequestMessage req = null;
		req = RequestManager.API.get("/api/carddeck/guildbattle/recommend/para/int/");
		req.Send(RecommendDeckResponceMessage, RecommendDeckResponceErrorMessage);
	}

	void e_autoSensitivityBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		RequestMessage req = null;
		req = RequestManager.API.get("/api/carddeck/guildbattle/recommend/para/chr/");
		req.Send(RecommendDeckResponceMessage, RecommendDeckResponceErrorMessage);
	}


	/// <summary>
	/// Replaces the current deck with one built from recommend_deck and the player's cards, keeping
	/// the old Type and name. It marks the deck changed; nothing is saved until e_okBT.
	/// </summary>
	void RecommendDeckResponceMessage(ResponseMessage message)
	{
		JsonParse currentDeck = message.data["recommend_deck"];

		int deckIndex = GetScrollIndex();

		_isChange |= 1 << (deckIndex & 0x1F);

		string deckName = this._deckList[deckIndex].Name;
		this._deckList[deckIndex] = new MUserDeck.MGVGDeck(currentDeck, this._deckList[deckIndex].Type, _data._playerCardList);
		this._deckList[deckIndex].Name = deckName;
		ChengeDeck(deckIndex);

		SetParam(deckIndex);

		Singleton<PopupManager>.instance.hide("Popup.DeckPopUpAutoSet");
	}

	/// <summary>
	/// On error, only the auto-set popup is closed; the deck is left as it was.
	/// </summary>
	void RecommendDeckResponceErrorMessage(ResponseMessage message)
	{
		Singleton<PopupManager>.instance.hide("Popup.DeckPopUpAutoSet");
	}

	/// <summary>
	/// Opens the rename popup, routes its okBT to SetDeckRename, and seeds the buffer and the input
	/// text with the current page's name.
	/// </summary>
	void e_renameClassBT(UIEvent ev)
    {
		Singleton<LWFManager>.instance.SetPushedButton();

		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}
		
		PopupParts parts = Singleton<PopupManager>.instance.show("Popup.DeckPopUpRenameClass");
		parts.setHandler("okBT", SetDeckRename);
		
		this._deckRenameText = this._deckList[this.GetScrollIndex()].Name;
		
		this._renamePopupParts.SetText("text_deckNameInput", this._deckRenameText);
    }

	/// <summary>
	/// Accepts the buffer only if it is non-empty and differs from the current name. It then
	/// updates the label and deck name, sets the rename bit and refreshes the reset button. The
	/// popup closes in either case.
	/// </summary>
	void SetDeckRename(string name, PopupParts popup)
	{
		var index = this.GetScrollIndex();
		if (!string.IsNullOrEmpty(this._deckRenameText) && this._deckRenameText != this._deckList[index].Name)
        {
			this._deckSelectFrameParts.SetText("text_deck", this._deckRenameText);
			
			this._deckList[index].Name = this._deckRenameText;
			this._deckRenameText = string.Empty;

            this._isRename |= 1 << (index & 0x1F);
            this._data.SetSideOKButtonActive(true);
            this.SetResetBtnParts(index);
        }
        popup.hide();
	}
	
	/// <summary>
	/// Opens the keyboard with the buffer as default text and then sets a 10-character limit. Each
	/// result is stored whatever its status.
	/// </summary>
	public void e_inputClassNameBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		string defaultText = string.Empty;
		defaultText = _deckRenameText;
		
		Singleton<KeyboardManager>.instance.OpenKeyboard(delegate(int status, string text) {
			_deckRenameText = text;
			_renamePopupParts.SetText("text_deckNameInput", text);
		}, defaultText, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
		Singleton<KeyboardManager>.instance.SetLimit(10);
		
	}

	void e_setTacticsBT(UIEvent ev)
	{
	}

	/// <summary>
	/// The page change reaches SetParam through the scroll-start callback registered in SetDeck.
	/// </summary>
	void e_deckChangeRBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}
		_deckScrollParts.moveLeft();
	}

	void e_deckChangeLBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}
		_deckScrollParts.moveRight();
	}

	void e_checkLinkBT(UIEvent ev)
	{
	}

	/// <summary>
	/// Opens the skill popup and fills it from the deck on the current page.
	/// </summary>
	void e_checkSkillBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		if (!(ev.singleTapEventp() || ev.longPressEventp())) {
			return;
		}
		
		PopupParts parts = Singleton<PopupManager>.instance.show("Popup.DeckPopUpCheckSkill");
		DeckPopup_SkillList skillList = parts.gameObject.GetComponentInChildren<DeckPopup_SkillList>();

		skillList.setItem(_deckList[GetScrollIndex()]);
	}

	/// <summary>
	/// Opens the class bonus popup and fills it from the deck on the current page.
	/// </summary>
	void e_checkBounusBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		if (!(ev.singleTapEventp() || ev.longPressEventp())) {
			return;
		}

		PopupParts parts = Singleton<PopupManager>.instance.show("Popup.DeckPopUpClassBounus");
		DeckPopup_ClassBonus classbouns = parts.gameObject.GetComponentInChildren<DeckPopup_ClassBonus>();

		classbouns.setItem(_deckList[GetScrollIndex()]);
	}

	void e_resetBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		if (!(ev.singleTapEventp() || ev.longPressEventp()))
		{
			return;
		}

		// Runs as a coroutine so the page index is read only after the frame ends.
		StartCoroutine(ResetDeck());
	}

	/// <summary>
	/// Does nothing unless the current deck has a pending bit. Otherwise it clears both bits and
	/// reloads that deck from _userDeck, which also brings back its stored name, then redraws.
	/// </summary>
	IEnumerator ResetDeck()
	{
		yield return new WaitForEndOfFrame();

		int index = GetScrollIndex();
		var bit = 1 << (index);
		if((this._isChange & bit) != 0 || (this._isRename & bit) != 0)
		{
			this._isChange &= ~bit;
			this._isRename &= ~bit;

			this._deckList[index] = new MUserDeck.MGVGDeck(_userDeck.GetGvgDeck(DECK_NAME_KEY_TABLE[index].ToString()));
			ChengeDeck(index);
			SetParam(index);
		}
	}

	/// <summary>
	/// A long press on a filled slot shows that card's details, with the slot number parsed from
	/// the button's grandparent movie name; e.g. "small_cardSetMC12" gives slot 12. A tap is
	/// ignored on page 0. Otherwise it opens the card list in leader mode if slot 1 was tapped or
	/// the deck has no cards.
	/// </summary>
	private void e_small_cardSetBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		if (ev.longPressEventp()) {
			LWF.Button lwfParts = ev.extraData as LWF.Button;
			if (lwfParts != null && lwfParts.parent.parent.name.StartsWith("small_cardSetMC")) {
				Regex old = new Regex(SMALL_CARD_SET_MC_PATTERN);
				Match m = old.Match(lwfParts.parent.parent.name);
				int index = int.Parse(m.Groups["id"].Value);
				MPlayerCard card = null;
				card = _deckList[GetScrollIndex()][index];
				if (index > 0 && card != null) {
					Singleton<PopupManager>.instance.showPlayerCardPopup(card, false);
				}
			}
		} else {
			int index = GetScrollIndex();
			if (index == 0) {
				return;
			}

			LWF.Button lwfParts = ev.extraData as LWF.Button;
			string name = lwfParts.parent.parent.name;
			_isSelectLeader = false;
			if (name.Equals("small_cardSetMC1")) {
				_isSelectLeader = true;
			}
			if (_deckList[index].Count < 1) {
				_isSelectLeader = true;
			}
			ShowCardListPopup(_isSelectLeader);
		}
	}

	/// <summary>
	/// Swaps this tab for the card-selection object. It resets the count and limits in
	/// _deckSceneParam, initializes DeckCardListManager, loads the current deck's cards into it in
	/// slot order, and marks the owned cards before passing them to the component.
	/// </summary>
	void ShowCardListPopup(bool isLeader)
	{
		gameObject.SetActive(false);
		_data._selectCardObject.SetActive(true);
		_data._sideOkBTObject.SetActive(false);
		_data._sideDecideBTObject.SetActive(true);
		_data._sideDeckSelectBTObject.SetActive(false);

		// コンポーネントから自分自身を返す関数もあるが、今回はGetComponentでする。
		DeckCardBase comp = _data._selectCardObject.GetComponent<DeckCardBase>();
		
		int deckIndex = GetScrollIndex();

		_deckSceneParam.SelectCardCount = 0;
		_deckSceneParam.MaxCardCount = GVG_CLASS_DECK_MAX_COUNT;
		_deckSceneParam.MaxTacticsCount = QUEST_TACTICS_DECK_MAX_COUNT;

		DeckCardListManager.GetInstance().Init(_deckSceneParam);

		MUserDeck.MGVGDeck deck = _deckList[deckIndex];
		for (int i = 1; i <= GVG_CLASS_DECK_MAX_COUNT; i++) {
			MPlayerCard card = deck[i];
			if (card != null) {
				DeckCardListManager.GetInstance().SetPlayerCard(card);
			}
		}

		ResetPlayerCardDataList(deckIndex);

		comp.SetItem(_data._playerCardDataList, isLeader);
		
		// 戻るボタンの処理を設定する。
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		
		// In leader mode, decide is enabled only when a card is already selected. Otherwise
		// release is shown, enabled only when more than one card is selected, and decide is
		// enabled.
		int selectCount = DeckCardListManager.GetInstance().PlayerCard.Count;
		if (isLeader) {
			_data.SetSideDesideButtonActive(selectCount > 0);
		} else {
			_data._sideReleaseBTObject.SetActive(true);
			_data.SetSideReleaseButtonActive(selectCount > 1);
			_data.SetSideDesideButtonActive(true);
		}
	}

	/// <summary>
	/// A long press shows the card's details. A tap passes the item to the selection component and
	/// then refreshes the side button for the current mode.
	/// </summary>
	public void e_SelectCardBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		var item = ev.parts.gameObject.GetComponent<DeckCardScrollItem>();
		
		if(ev.longPressEventp()) {
			MPlayerCard playerCard = item.myData.PlayerCard;
			Singleton<PopupManager>.instance.showPlayerCardPopup(playerCard, false);
		} else {
			DeckCardBase comp = _data._selectCardObject.GetComponent<DeckCardBase>();
			comp.SetSelectItem(item);
			
			int selectCount = DeckCardListManager.GetInstance().PlayerCard.Count;
			if (_isSelectLeader) {
				_data.SetSideDesideButtonActive(true);
			} else {
				_data.SetSideReleaseButtonActive(selectCount > 1);
			}
		}
	}

	public void e_selectTacticsBT(UIEvent ev)
	{
	}

	/// <summary>
	/// Asks the selection component to deselect a card.
	/// </summary>
	public void e_SideReleaseBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// コンポーネントから自分自身を返す関数もあるが、今回はGetComponentでする。
		DeckCardBase comp = _data._selectCardObject.GetComponent<DeckCardBase>();
		comp.DeselectPlayerCard();
	}

	#endregion

	#region UIReceiver

	public void UIReceiverReset()
	{
	}

	/// <summary>
	/// Returns null; this tab provides no delegate receiver.
	/// </summary>
	public GameObject getDelegateUIReceiver() 
	{
		return null;
	}
	
	#endregion
}
