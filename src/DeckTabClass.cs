/*
 * Lets the player view and edit a fixed set of named card decks, each paired with a tactics deck,
 * on a scrolling tab, and then save the edits to the server. Show loads editable MDeck and
 * MTacticsDeck objects from MUserCore's deck store into two arrays. Both arrays are indexed by
 * scroll page, and two scroll views draw them. Tapping a slot hides the tab and opens a card or
 * tactics selection list, which is seeded through DeckCardListManager; the side OK button writes
 * the selection back into the current page's deck. Pending slot edits and name edits are tracked
 * per deck as bits in _isChange and _isRename; the reset button and e_okBT read those bits to
 * restore decks or send them. Init must run before Show, and Show must run before any handler,
 * because only Show creates the scroll parts and deck arrays.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LWF;

/// <summary>
/// Receives LWF button events by the e_ method names and exposes Init, Show, Hide and IsChange to
/// the deck scene.
/// </summary>
public class DeckTabClass : UnityEngine.MonoBehaviour, UIReceiver, IDeckTabBase {
	/// <summary>
	/// Number of card slots per deck; the deck indexers are used with slot numbers 1 through 9, so
	/// loops add 1 to a zero-based counter.
	/// </summary>
	private const int QUEST_CLASS_DECK_MAX_COUNT = 9;
	/// <summary>
	/// Number of tactics slots per tactics deck, addressed as 1 through 4.
	/// </summary>
	private const int QUEST_TACTICS_DECK_MAX_COUNT = 4;

	/// <summary>
	/// Captures the trailing slot number of a card-slot movie name; for "small_cardSetMC3" the id
	/// group is "3", which int.Parse then turns into the slot index.
	/// </summary>
	const string SMALL_CARD_SET_MC_PATTERN = @"small_cardSetMC(?<id>\w+)";
	const string TACTICS_SET_MC_PATTERN = @"tacticsSetMC(?<id>\w+)";

	public GameObject _deckScrollArea;
	public GameObject _tacticsScrollArea;

	public LWFParts _deckSelectBaseParts;
	public LWFParts _deckSelectFrameParts;
	public LWFParts _deckSelectSetBtnParts;
	public LWFParts _deckSelectMarkParts;
	public LWFParts _renamePopupParts;

	private DeckScene.CommonData _data;
	private MUserDeck _userDeck;
	/// <summary>
	/// One entry per key of DECK_NAME_KEY_TABLE, with the same index as the scroll page that shows
	/// it; these objects are the ones edits are applied to before sending.
	/// </summary>
	private MUserDeck.MDeck[] _deckList;
	/// <summary>
	/// Tactics decks parallel to _deckList; the same index refers to the same named deck.
	/// </summary>
	private MUserDeck.MTacticsDeck[] _deckListTactics;
	private DeckSelectScrollParts _deckScrollParts;
	private DeckSelectScrollParts _tacticsScrollParts;
	/// <summary>
	/// True while the card scroll view is visible and false while the tactics view is;
	/// GetScrollIndex, the arrow buttons and the side buttons pick their target from it.
	/// </summary>
	private bool _isDeckActive = true;
	/// <summary>
	/// Set when the first slot is tapped or the deck is empty; e_sideOkBT then confirms a leader
	/// and e_SelectCardBT enables the decide button.
	/// </summary>
	private bool _isSelectLeader = false;

	/// <summary>
	/// Bitmask with bit n set when deck n has slot edits not yet sent, e.g. editing deck 3 sets 1
	/// &lt;&lt; 3 = 8.
	/// </summary>
	private int _isChange = 0;
	/// <summary>
	/// Same bit layout as _isChange, for deck-name edits not yet sent.
	/// </summary>
	private int _isRename = 0;

	/// <summary>
	/// Keys into the user's deck store. The position of a key is the deck index used everywhere in
	/// this class: index 0 cannot be edited, and SetParam treats 5 as the last index. The length
	/// sets the array sizes in Show and the loop in SendName.
	/// </summary>
	private string[] DECK_NAME_KEY_TABLE = new string[]{
		"RECOMMEND_DECK",
		"DECK_01",
		"DECK_02",
		"DECK_03",
		"DECK_04",
		"DECK_05",
		
	};

	private string _deckRenameText = string.Empty;
	public string _deckRenameForEditor = string.Empty;

	/// <summary>
	/// Cost and stat totals. SetParam rewrites them, e_sideOkBT replaces them with a clone of
	/// DeckCardListManager's Param, and the selection lists pass them to DeckCardListManager.Init.
	/// </summary>
	private DeckSceneParam _deckSceneParam = new DeckSceneParam();

	//--- Methods ---
	public void Init(ref DeckScene.CommonData data) {
		// Stores the scene's shared objects, which the side-button handlers use to swap the
		// selection lists and side buttons.
		this._data = data;
		LWF.Movie deckChangeMC = this._deckSelectFrameParts.lwfSearchMovieInstance("selectDeckMC");
		// Puts selectDeckMC on frame 2; ForceExec applies the frame change right away.
		deckChangeMC.GotoAndStop(2);
		this._deckSelectFrameParts.ForceExec();

		// Starts every session on the card view with no pending edits.
		this._isDeckActive = true;
		this._isChange = 0;
		this._isRename = 0;
	}

	public void Show() {
		// Rebuilds both deck arrays from the stored decks, so earlier local edits are replaced;
		// the _isChange and _isRename bits are not touched here.
		this._userDeck = Singleton<MUserCore>.instance.CardDeck;
		int length = DECK_NAME_KEY_TABLE.Length;
		_deckList = new MUserDeck.MDeck[length];
		for (int i = 0; i < length; i++) {
			_deckList[i] = new MUserDeck.MDeck(this._userDeck[DECK_NAME_KEY_TABLE[i].ToString()]);
		}
		length = DECK_NAME_KEY_TABLE.Length;
		_deckListTactics = new MUserDeck.MTacticsDeck[length];
		for (int i = 0; i < length; i++) {
			MUserDeck.MTacticsDeck tactics = this._userDeck.GetTacticsDeck(DECK_NAME_KEY_TABLE[i].ToString());
			_deckListTactics[i] = new MUserDeck.MTacticsDeck(tactics);
		}

		// When Show runs again, the user stays on the same page; on the first call no scroll parts
		// exist yet, so page 0 is used.
		int currentPageNumber = 0;
		if(this._deckScrollParts != null) {
			currentPageNumber = this._deckScrollParts.getCurrentPage();
		}
		// Both scroll views are recreated at the same page before SetParam fills the header, which
		// reads the arrays filled above.
		this.SetDeck(currentPageNumber);
		this.SetTactics(currentPageNumber);
		this.SetParam(currentPageNumber);

		{
			var deckChangeMC = this._deckSelectSetBtnParts.lwfSearchMovieInstance("dispBtnSetMC");
			if (deckChangeMC != null) {
				deckChangeMC.GotoAndStop(this._isDeckActive ? 1 : 2);
			}
		}
		{
			var selectDeckMarkMC = this._deckSelectMarkParts.lwfSearchMovieInstance("nowDeckMarkMC");
			if (selectDeckMarkMC != null) {
				selectDeckMarkMC.SetVisible(false);
			}
		}
		// Only one of the two scroll views is active at a time, matching _isDeckActive.
		this._deckScrollParts.gameObject.SetActive(this._isDeckActive);
		this._tacticsScrollParts.gameObject.SetActive(!this._isDeckActive);

		SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);

	}

	public void Hide() {

	}

	/// <summary>
	/// True while any deck has a pending slot edit or name edit.
	/// </summary>
	public bool IsChange() {
		return this._isChange != 0 || this._isRename != 0;
	}

	//--- Callbacks ---
	/// <summary>
	/// Called when Ok button is pushed.
	/// </summary>
	public void OkCallback(string name, PopupParts popup) {
		// Clears both masks without sending anything; the edited objects stay in the local arrays.
		this._isChange = 0;
		this._isRename = 0;
	}

	public void CancelCallback(string name, PopupParts popup) {

	}
	
	public void OkCallbackMyClass(string name, PopupParts popup) {
		this._isChange = 0;
		this._isRename = 0;
	}
	
	public void CancelCallbackMyClass(string name, PopupParts popup) {
		
	}
	
	/// <summary>
	/// Draws the nine card slots of one deck page. Slot n maps to the movie "small_cardSetMCn"; an
	/// empty slot hides its image, and the bonus number is hidden in every slot.
	/// </summary>
	private void SetDeckParts(MUserDeck.MDeck deck, LWFParts lwfParts) {
		for (int i = 0; i < QUEST_CLASS_DECK_MAX_COUNT; i++) {
			int cardCount = i + 1;
			var card = deck[cardCount];
			LWF.Movie smallCardSetMC = lwfParts.lwfSearchMovieInstance(string.Format("small_cardSetMC{0}", cardCount));
			LWF.Movie card0 = smallCardSetMC.SearchMovieInstance("cardImgMC", true);

			if (card != null) {
				card0.SetVisible(true);
				lwfParts.SetTexture("0_itemImg", card.GetThumbnailPath(ImageSize.Small), smallCardSetMC);
			} else {
				card0.SetVisible(false);
			}
			LWF.Movie bonusNumMC = smallCardSetMC.SearchMovieInstance("bonusNumMC", true);
			if (bonusNumMC != null) {
				bonusNumMC.SetVisible(false);
			}
		}
	}

	/// <summary>
	/// Creates the card scroll view with one page per deck, and the lambda draws each page.
	/// SetParam is registered as the scroll-start callback so the header follows the page, and
	/// SetIndex opens the requested page.
	/// </summary>
	private void SetDeck(int deckIndex) {
		this._deckScrollParts = ScrollParts.setScroll<MUserDeck.MDeck>(this._deckScrollArea, _deckList, (deck, parts) => {
			var lwfParts = parts as LWFParts;
			if (lwfParts == null) {
				return;
			}

			var movieParts = lwfParts.lwfSearchMovieInstance("deckMC");
			if (movieParts != null) {
				// Moves deckMC to frame 2 and applies it with ForceExec before the slots are
				// searched and drawn.
				movieParts.GotoAndStop(2);
				lwfParts.ForceExec();
			}
			this.SetDeckParts(deck, lwfParts);
		}) as DeckSelectScrollParts ;
		this._deckScrollParts.SetScrollStartCallback (this.SetParam);
		this._deckScrollParts.SetIndex(deckIndex);
	}

	/// <summary>
	/// Redraws only the one page whose deck changed, instead of rebuilding the whole scroll view;
	/// the UI parts list has the same order as _deckList.
	/// </summary>
	private void ChengeDeck(int deckIndex) {
		var uilist = this._deckScrollParts.getUIPartsList();
		var lwfParts = uilist[deckIndex] as LWFParts;
		if (lwfParts == null) {
			return;
		}
		this.SetDeckParts(this._deckList[deckIndex], lwfParts);
	}

	/// <summary>
	/// Draws the four tactics slots "tacticsSetMC1" to "tacticsSetMC4". A filled slot shows its
	/// number, its cost from the tactics data, its level and a large image. An empty slot blanks
	/// all three texts and hides the image, so values from an earlier draw do not stay on screen.
	/// </summary>
	private void SetTacticsParts(MUserDeck.MTacticsDeck deck, LWFParts lwfParts) {
		for (int i = 0; i < QUEST_TACTICS_DECK_MAX_COUNT; i++) {
			int tacticsSelection = i + 1;
			MPlayerTactics tactics = deck[tacticsSelection];

			if (tactics != null) {
				//プレイヤー戦術取得
				MPlayerTactics playerTactics = deck[tacticsSelection];

				var tacticsMovie = lwfParts.lwfSearchMovieInstance("tacticsSetMC" + tacticsSelection);
				lwfParts.SetText(tacticsMovie, "text_tacticsNum", tacticsSelection);
				lwfParts.SetText(tacticsMovie, "text_tacticsCost", playerTactics.Tactics.Data["cost"].ToString());
				lwfParts.SetText(tacticsMovie, "text_tacticsLv", playerTactics.Level.ToString());
				var tacticsImageMC = tacticsMovie.SearchMovieInstance("tacticsImageMC", true);
				tacticsImageMC.SetVisible(true);
				lwfParts.SetTexture("0_tacticsImage", tactics.GetImagePath(ImageSize.Large), tacticsImageMC);
				

			} else {
				var tacticsMovie = lwfParts.lwfSearchMovieInstance("tacticsSetMC" + tacticsSelection);
				lwfParts.SetText(tacticsMovie, "text_tacticsNum", string.Empty);
				lwfParts.SetText(tacticsMovie, "text_tacticsCost", string.Empty);
				lwfParts.SetText(tacticsMovie, "text_tacticsLv", string.Empty);
				var tacticsImageMC = tacticsMovie.SearchMovieInstance("tacticsImageMC", true);
				tacticsImageMC.SetVisible(false);
			}
		}
	}

	
	/// <summary>
	/// Tactics counterpart of SetDeck, built over _deckListTactics so both views have the same page
	/// count.
	/// </summary>
	private void SetTactics(int deckIndex) {
		this._tacticsScrollParts = ScrollParts.setScroll<MUserDeck.MTacticsDeck>(this._tacticsScrollArea, _deckListTactics, (deck, parts) => {
			var lwfParts = parts as LWFParts;
			if (lwfParts == null) {
				return;
			}
			this.SetTacticsParts(deck, lwfParts);
		}) as DeckSelectScrollParts;
		this._tacticsScrollParts.SetScrollStartCallback(this.SetParam);
		this._tacticsScrollParts.SetIndex(deckIndex);
		
	}
	
	/// <summary>
	/// Redraws a single tactics page after its tactics deck was replaced or edited.
	/// </summary>
	private void ChengeTactics(int deckIndex) {
		var uilist = this._tacticsScrollParts.getUIPartsList();
		var lwfParts = uilist[deckIndex] as LWFParts;
		if (lwfParts == null) {
			return;
		}
		this.SetTacticsParts(this._deckListTactics[deckIndex], lwfParts);
	}

	/// <summary>
	/// Fills the header for one deck: name, cost, stats, arrow buttons, editable buttons and reset
	/// button. It returns at once while the tab is inactive, which is the case while a selection
	/// list is open, because the list opening hides this object.
	/// </summary>
	private void SetParam(int deckIndex) {
		if (!gameObject.active) {
			return;
		}
		
		var user = MUser.Get();
		var deck = this._deckList[deckIndex];
		var deckTactics = this._deckListTactics[deckIndex];
		int cardCost = deck.Cost;
		int tacticsCost = 0;
		if (deckTactics != null) {
			tacticsCost = deckTactics.Cost;
		}
		// Example: a card cost of 30 plus a tactics cost of 8, with max_deck_point at 50, shows
		// "38/50"; a null tactics deck adds 0.
		int totalCost = cardCost + tacticsCost;
		int maxCardCost = 0;
		maxCardCost = user.Data["max_deck_point"].ToInt();
		this._deckSelectFrameParts.SetText("text_deck", deck.Name);
		var deckChangeMC = this._deckSelectFrameParts.lwfSearchMovieInstance("deckChangeMC");
		if (deckChangeMC != null) {
			deckChangeMC.GotoAndStop(deck.DeckIndex);
		}
		this._deckSelectBaseParts.SetText("text_totalCost", totalCost.ToString() + "/" + maxCardCost.ToString());
		this._deckSelectBaseParts.SetText("text_totalSports", string.Format("{0}", deck.Vit));
		this._deckSelectBaseParts.SetText("text_totalKnowledge", string.Format("{0}", deck.Int));
		this._deckSelectBaseParts.SetText("text_totalSense", string.Format("{0}", deck.Chr));
		var selectDeckMarkMC = this._deckSelectMarkParts.lwfSearchMovieInstance("selectDeckMarkMC");
		if (selectDeckMarkMC != null) {
			selectDeckMarkMC.GotoAndStop(deck.DeckIndex);
		}

		var deckChangeL2BtnMC = this._deckSelectFrameParts.lwfSearchMovieInstance("deckChangeL2BtnMC");
		if (deckChangeL2BtnMC != null) {
			// The left arrow is hidden on the first deck and the right arrow on index 5, the last
			// of the six keys.
			deckChangeL2BtnMC.SetVisible(deckIndex != 0);
		}
		var deckChangeR2BtnMC = this._deckSelectFrameParts.lwfSearchMovieInstance("deckChangeR2BtnMC");
		if (deckChangeR2BtnMC != null) {
			deckChangeR2BtnMC.SetVisible(deckIndex != 5);
		}
		// Deck 0 is read-only, so its sort, rename and auto-set buttons are disabled; the slot-tap
		// handlers also return on deck 0. The side buttons are set the same way in both branches.
		if (deckIndex == 0) {
			_data._sideOkBTObject.SetActive(true);
			_data._sideDecideBTObject.SetActive(false);
			_data._sideReleaseBTObject.SetActive(false);
			_data.SetSideOKButtonActive(true);
			
			this._deckSelectBaseParts.SetEnableButtonMC("sortBtnMC", false, 1);
			this._deckSelectBaseParts.SetEnableButtonMC("renameClassBtnMC", false, 1);
			this._deckSelectBaseParts.SetEnableButtonMC("pushBtnMC", false, 1);
			this._deckSelectFrameParts.lwfSearchMovieInstance("pushBtnMC").GotoAndStop ("deactivate");
			this._deckSelectFrameParts.lwfSearchMovieInstance("renameClassBtnMC").GotoAndStop ("deactivate");
			
		} else {
			_data._sideOkBTObject.SetActive(true);
			_data._sideDecideBTObject.SetActive(false);
			_data._sideReleaseBTObject.SetActive(false);
			_data.SetSideOKButtonActive(true);
			this._deckSelectBaseParts.SetEnableButtonMC("sortBtnMC", true, 1); 
			this._deckSelectBaseParts.SetEnableButtonMC("renameClassBtnMC", true, 1);
			this._deckSelectBaseParts.SetEnableButtonMC("pushBtnMC", true, 1); 
			this._deckSelectFrameParts.lwfSearchMovieInstance("pushBtnMC").GotoAndStop (1);
			this._deckSelectFrameParts.lwfSearchMovieInstance ("renameClassBtnMC").GotoAndStop (1);
		}
		// The reset button shows as active only when this deck has a pending bit.
		this.SetResetBtnParts(deckIndex);
		this._deckSceneParam.CurrentCost = totalCost;
		this._deckSceneParam.TotalCost = maxCardCost;
		this._deckSceneParam.TotalSports = deck.Vit;
		this._deckSceneParam.TotalKnowledge = deck.Int;
		this._deckSceneParam.TotalSense = deck.Chr;
	}

	/// <summary>
	/// Marks each owned card row with the slot it holds in the given deck (1 to 9), or 0 if it is
	/// not in the deck, and flags slot 1 as the leader. Example: card id "77" in slot 1 gets
	/// SelectIndex 1 and IsLeaderCard true. If one id sits in several slots, the highest slot is
	/// kept.
	/// </summary>
	private void ResetPlayerCardDataList(int deckIndex) {
		var deck = this._deckList[deckIndex];
		foreach (DeckCardData cardData in this._data._playerCardDataList) {
			cardData.IsLeaderCard = false;
			cardData.SelectIndex = 0;

			var cardId = cardData.PlayerCard.Data["id"].ToString();
			if (deck.isExistPlayerCard(cardId)) {
				for (int i = 1; i <= QUEST_CLASS_DECK_MAX_COUNT; i++) {
					MPlayerCard plCard = deck[i];
					if (plCard != null && cardId.Equals(plCard.Data["id"].ToString())) {
						cardData.SelectIndex = i;
						if (i == 1) {
							cardData.IsLeaderCard = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same as the card version for tactics, matching rows by the integer tactics_id.
	/// </summary>
	private void ResetPlayerTacticsDataList(int deckIndex) {
		var deck = this._deckListTactics[deckIndex];
		foreach (DeckTacticsData tacticsData in this._data._playerTacticsDataList) {
			tacticsData.SelectIndex = 0;
			var tacticsId = tacticsData.PlayerTactics.Data["tactics_id"].ToInt();
			if (deck.isExistTactics(tacticsId)) {
				for (int i = 1; i <= QUEST_TACTICS_DECK_MAX_COUNT; i++) {
					MPlayerTactics pTactics = deck[i];
					if (pTactics != null && tacticsId == pTactics.Data["tactics_id"].ToInt()) {
						tacticsData.SelectIndex = i;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the page of the visible view. Both views share page numbers because they are built
	/// over arrays of equal length and switched with SetIndex to the same page.
	/// </summary>
	private int GetScrollIndex() {
		var list = (this._isDeckActive ? this._deckScrollParts : this._tacticsScrollParts);
		return list.getCurrentPage();
	}

	/// <summary>
	/// Example: deck 2 gives flag 4. If _isChange is 4, the reset movie plays from frame 1;
	/// otherwise it goes to "deactivate". ForceExec applies the frame change at once.
	/// </summary>
	private void SetResetBtnParts(int deckIndex) {
		int flag = 1 << (deckIndex);
		if ((this._isChange & flag) != 0 ||
			(this._isRename & flag) != 0) {
			this._deckSelectBaseParts.lwfSearchMovieInstance("resetBtn2MC").GotoAndPlay(1);
		} else {
			this._deckSelectBaseParts.lwfSearchMovieInstance("resetBtn2MC").GotoAndPlay("deactivate");
		}
			
		this._deckSelectBaseParts.ForceExec();
	}

	#region Side Function

	/// <summary>
	/// 次へBT
	/// </summary>
	public void e_okBT(UIEvent ev) {
		// Events from the rename popup, events that are not a tap or long press, and states with
		// no pending edits are ignored.
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.parts.gameObject.name.Contains("deckPopUpRenameClass")) { return; }


		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		
		if (this._isChange == 0 &&
		    this._isRename == 0)
		{
			return;
		}

		// Slot edits for all decks and tactics go out in one request. Names are sent only from the
		// success callback, so the name update follows the deck update. On error the masks stay
		// set and the user can press again.
		if(this._isChange != 0)
		{
			Singleton<MUserCore>.instance.CardDeck.SendUpdateAll(this._deckList, this._deckListTactics, 
				(HTTP.ResponseMessage response) => 
				{
					this._isChange = 0;
					this.SendName();
					// By now _isChange is 0 and SendName has cleared _isRename, so the reset
					// button turns inactive.
					this.SetResetBtnParts(this.GetScrollIndex());
				},
				(HTTP.ResponseMessage response) => 
				{
					PopupManager.instance.showErrorPopup(response.json["exception_message"].ToString());
				});
		}
		else
		{
			// Only names changed, so no deck request is needed.
			this.SendName();
			this.SetResetBtnParts(this.GetScrollIndex());
		}
	}
	
	/// <summary>
	/// Copies every local deck name back into the store under its key and sends them all in one
	/// call, even if only one was renamed; it does nothing when no rename bit is set.
	/// </summary>
	private void SendName() {
		if (this._isRename != 0) {
			for (int i = 0; i < DECK_NAME_KEY_TABLE.Length; i++) {
				this._userDeck.SetName(DECK_NAME_KEY_TABLE[i], this._deckList[i].Name);
			}
			this._userDeck.SendDeckNames();
			this._isRename = 0;
		}
	}

	/// <summary>
	/// sideOK	決定BT
	/// </summary>
	public void e_sideOkBT(UIEvent ev) {
		// Confirms the open selection list and writes the chosen cards or tactics into the current
		// page's deck.
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.parts.gameObject.name.Contains("deckPopUpRenameClass")) { return; }

		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		_data._sideOkBTObject.SetActive(true);
		_data._sideDecideBTObject.SetActive(false);
		_data._sideReleaseBTObject.SetActive(false);
		_data.SetSideOKButtonActive(true);
		_data.SetSideDesideButtonActive(false);
		_data.SetSideReleaseButtonActive(false);

		int deckIndex = this.GetScrollIndex();
		// Masking with 0x1F keeps the shift in the range 0 to 31; deck 3 sets bit 8.
		this._isChange |= 1 << (deckIndex & 0x1F);

		if (this._isDeckActive) {

			if( this._isSelectLeader ) {
				var deckCardBase = _data._selectCardObject.GetComponent<DeckCardBase>();
				deckCardBase.DesideLeaderCard();
			}
			// The manager's Param carries the counts from the selection list; with no card
			// selected, the method returns before the tab is shown again.
			this._deckSceneParam = DeckSceneParam.Clone(DeckCardListManager.GetInstance().Param);
			if( this._deckSceneParam.SelectCardCount == 0 ) {
				Logger.error("Not select leader card");
				return;
			}
			var deck = this._deckList[deckIndex];
			for (int i = 0; i < QUEST_CLASS_DECK_MAX_COUNT; i++) {
				// All slots are cleared first, so slots beyond the new list become empty: with 5
				// selected cards, slots 6 to 9 end up null.
				deck[i + 1] = null;
			}
			for (int i = 0; i < DeckCardListManager.GetInstance().PlayerCard.Count; i++) {
				var card = DeckCardListManager.GetInstance().PlayerCard[i];
				if( card != null ) {
					// List position i goes to slot i + 1, so the first card in the manager's list
					// becomes slot 1, the leader slot.
					deck[i + 1] = card;
				}
			}
			this.gameObject.SetActive(true);
			this._deckScrollParts.SetIndex(deckIndex);
			_data._selectCardObject.SetActive(false);
			this.ChengeDeck(deckIndex);
			this.SetParam(deckIndex);
			SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);

		} else {

			// Tactics branch: the slots are rebuilt from the manager's TacticsList in the same
			// clear-then-fill order.
			this._deckSceneParam = DeckSceneParam.Clone(DeckCardListManager.GetInstance().Param);
			var deck = this._deckListTactics[deckIndex];
			for (int i = 0; i < QUEST_TACTICS_DECK_MAX_COUNT; i++) {
				deck[i + 1] = null;
			}
			for (int i = 0; i < DeckCardListManager.GetInstance().TacticsList.Count; i++) {
				var tactics = DeckCardListManager.GetInstance().TacticsList[i];
				if( tactics != null ) {
					deck[i + 1] = tactics;
				}
			}
			this.gameObject.SetActive(true);
			this._deckScrollParts.SetIndex(deckIndex);
			_data._selectTacticsObject.SetActive(false);
			this.ChengeTactics(deckIndex);
			this.SetParam(deckIndex);
			SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
		}
	}

	/// <summary>
	/// side_return	戻るBT
	/// </summary>
	public void e_side_returnBT(UIEvent ev) {
		// Leaves either selection list without writing to the deck or setting a change bit.
		Singleton<LWFManager>.instance.SetCanceledButton();
		int deckIndex = this.GetScrollIndex();
		_data._sideOkBTObject.SetActive(true);
		_data._sideDecideBTObject.SetActive(false);
		_data._sideReleaseBTObject.SetActive(false);
		_data.SetSideOKButtonActive(true);
		_data.SetSideDesideButtonActive(false);
		_data.SetSideReleaseButtonActive(false);

		if (this._isDeckActive) {
			_data._selectCardObject.SetActive(false);
		} else {
			_data._selectTacticsObject.SetActive(false);
		}
		this.gameObject.SetActive(true);
		this._deckScrollParts.SetIndex(deckIndex);
		SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
	}
	#endregion

	#region lwf function

	/// <summary>
	/// deckSet	編成BT
	/// </summary>
	public void e_deckSetBT(UIEvent ev) { }

	/// <summary>
	/// push	おまかせBT
	/// </summary>
	private void e_pushBT(UIEvent ev) {
		// Opens the auto-set popup; its buttons reach the e_auto handlers below, which close it
		// from the response callbacks.
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}

		var popup = PopupManager.instance.show("Popup.DeckPopUpAutoSet", this.gameObject);
	}

	/// <summary>
	/// おまかせ推奨
	/// </summary>
	private void e_autoRecommendBT(UIEvent ev) {
		// Asks the server for a recommended deck of the current deck's Type; the year variants
		// below append "1/", "2/" or "3/" to the same path.
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.get("/api/carddeck/recommend/" + (this._deckList[this.GetScrollIndex()].Type) + "/");
		request.Send(this.RecommendDeckResponceMessage, this.RecommendDeckResponceErrorMessage);
	}

	/// <summary>
	/// おまかせ１年生入門
	/// </summary>
	private void e_autoYear1BT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.get("/api/carddeck/recommend/" + (this._deckList[this.GetScrollIndex()].Type) + "/1/");
		request.Send(this.RecommendDeckResponceMessage, this.RecommendDeckResponceErrorMessage);
	}

	/// <summary>
	/// おまかせ２年生中級
	/// </summary>
	private void e_autoYear2BT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.get("/api/carddeck/recommend/" + (this._deckList[this.GetScrollIndex()].Type) + "/2/");
		request.Send(this.RecommendDeckResponceMessage, this.RecommendDeckResponceErrorMessage);
	}

	/// <summary>
	/// おまかせ３年生上級
	/// </summary>
	private void e_autoYear3BT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.get("/api/carddeck/recommend/" + (this._deckList[this.GetScrollIndex()].Type) + "/3/");
		request.Send(this.RecommendDeckResponceMessage, this.RecommendDeckResponceErrorMessage);
	}

	/// <summary>
	/// おまかせスポ
	/// </summary>
	private void e_autoExerciseBT(UIEvent ev) {
		// The parameter variants use a fixed path that does not include the current deck's Type,
		// and they share the same response handlers.
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.get("/api/carddeck/recommend/para/vit/");
		request.Send(this.RecommendDeckResponceMessage, this.RecommendDeckResponceErrorMessage);
	}

	/// <summary>
	/// おまかせ知
	/// </summary>
	private void e_autoKnowledgeBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.get("/api/carddeck/recommend/para/int/");
		request.Send(this.RecommendDeckResponceMessage, this.RecommendDeckResponceErrorMessage);
	}

	/// <summary>
	/// おまかせ感
	/// </summary>
	private void e_autoSensitivityBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.get("/api/carddeck/recommend/para/chr/");
		request.Send(this.RecommendDeckResponceMessage, this.RecommendDeckResponceErrorMessage);
	}

	/// <summary>
	/// おまかせ設定応答コールバック
	/// </summary>
	private void RecommendDeckResponceMessage( HTTP.ResponseMessage message ) {
		// Replaces the current page's deck with the server's recommendation. The page is read when
		// the reply arrives, and the deck keeps its old name and Type.
		JSON.JsonParse recommendDeckJson = message.data["recommend_deck"];
		JSON.JsonParse recommendTacticsJson = message.data["recommend_tactics_deck"];

		var deckIndex = this.GetScrollIndex();

		this._isChange |= 1 << (deckIndex & 0x1F);

		var deckName = this._deckList[deckIndex].Name;
		// Recommended cards are resolved against the player's owned card list held in the shared
		// scene data.
		this._deckList[deckIndex] = new MUserDeck.MDeck(recommendDeckJson, this._deckList[deckIndex].Type, this._data._playerCardList);
		this._deckList[deckIndex].Name = deckName;
		if( recommendTacticsJson != null ) {
			this._deckListTactics[deckIndex] = new MUserDeck.MTacticsDeck(recommendTacticsJson, this._deckList[deckIndex].Type, this._data._playerTacticsList);
		} else {
			// With no recommended tactics, the existing tactics object is emptied in place rather
			// than replaced.
			for (int i = 0; i < QUEST_TACTICS_DECK_MAX_COUNT; i++) {
				this._deckListTactics[deckIndex][i + 1] = null;
			}
		}
		// Both pages and the header are redrawn before the popup closes.
		this.ChengeDeck(deckIndex);
		this.ChengeTactics (deckIndex);
		this.SetParam(deckIndex);
		PopupManager.instance.hide("Popup.DeckPopUpAutoSet");
	}

	/// <summary>
	/// おまかせ設定応答コールバック
	/// </summary>
	private void RecommendDeckResponceErrorMessage( HTTP.ResponseMessage message ) {
		// On failure only the popup closes; no deck or change bit is touched.
		PopupManager.instance.hide("Popup.DeckPopUpAutoSet");
	}

	private void e_renameClassBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		// SetDeckRename handles the popup's okBT, and the input buffer starts from the current
		// deck name.
		var popup = PopupManager.instance.show("Popup.DeckPopUpRenameClass", null);
		popup.setHandler("okBT", new PopupParts.PopupHandler(this.SetDeckRename));
		this._deckRenameText = this._deckList[this.GetScrollIndex()].Name;
		this._renamePopupParts.SetText("text_deckNameInput", this._deckRenameText);
	}
	
	private void SetDeckRename(string name, PopupParts popup) {
		int deckIndex = this.GetScrollIndex();
		// A name is applied only if it is non-empty and differs from the current one; in either
		// case the popup is hidden.
		if (!string.IsNullOrEmpty(this._deckRenameText) &&
		    this._deckRenameText != this._deckList[deckIndex].Name) {
			this._deckSelectFrameParts.SetText("text_deck", this._deckRenameText);
			this._deckList[deckIndex].Name = this._deckRenameText;
			this._deckRenameText = string.Empty;
			// Marks the deck as renamed; the name reaches the server only through e_okBT and
			// SendName.
			this._isRename |= 1 << (deckIndex & 0x1F);
			_data.SetSideOKButtonActive(true);
			this.SetResetBtnParts(deckIndex);
		}
		popup.hide();
	}

	public void e_inputClassNameBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}

		string filterText = string.Empty;
		filterText = this._deckRenameText;
		// The keyboard opens with the current buffer, and each callback overwrites the buffer and
		// the popup text, whatever the status value.
		KeyboardManager.instance.OpenKeyboard(delegate(int status, string text) {
			this._deckRenameText = text;
			this._renamePopupParts.SetText("text_deckNameInput", text);
		}, filterText);
		KeyboardManager.instance.SetLimit(10);
	}

	/// <summary>
	/// ならぶ順	 戦術BT
	/// </summary>
	private void e_setTacticsBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		// Switches to the tactics view on the same page and sets dispBtnSetMC to frame 2, the
		// frame Show uses when the tactics view is active.
		int deckIndex = this.GetScrollIndex();
		this._isDeckActive = false;
		this._deckScrollParts.gameObject.SetActive(false);
		this._tacticsScrollParts.gameObject.SetActive(true);
		this._tacticsScrollParts.SetIndex(deckIndex);

		{
			var deckChangeMC = this._deckSelectSetBtnParts.lwfSearchMovieInstance("dispBtnSetMC");
			if (deckChangeMC != null) {
				deckChangeMC.GotoAndStop(2);
			}
		}
	}


	/// <summary>
	/// ならぶ順	 編成BT
	/// </summary>
	private void e_setDeckBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		// Switches back to the card view on the same page, with dispBtnSetMC on frame 1.
		int deckIndex = this.GetScrollIndex();
		this._isDeckActive = true;
		this._deckScrollParts.gameObject.SetActive(true);
		this._deckScrollParts.SetIndex(deckIndex);
		this._tacticsScrollParts.gameObject.SetActive(false);

		{
			var deckChangeMC = this._deckSelectSetBtnParts.lwfSearchMovieInstance("dispBtnSetMC");
			if (deckChangeMC != null) {
				deckChangeMC.GotoAndStop(1);
			}
		}
	}
	
	/// <summary>
	/// ならぶ順	デッキ選択_右BT
	/// </summary>
	private void e_deckChangeRBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		// Acts on whichever scroll view is currently visible.
		var parts = this._isDeckActive ? this._deckScrollParts : this._tacticsScrollParts;
		parts.moveLeft();
	}
	
	/// <summary>
	/// ならぶ順	デッキ選択_左BT
	/// </summary>
	private void e_deckChangeLBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		var parts = this._isDeckActive ? this._deckScrollParts : this._tacticsScrollParts;
		parts.moveRight();
	}
	
	private void e_checkLinkBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		// The chain popup receives the local deck, including edits not yet sent.
		PopupParts popup = PopupManager.instance.show("Popup.DeckCheckChain");
		DeckPopup_ChainList list = popup.gameObject.GetComponentInChildren<DeckPopup_ChainList>();
		list.setItem(_deckList[GetScrollIndex()]);
	}
	
	private void e_checkBounusBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		// The bonus popup likewise receives the local, possibly edited deck.
		PopupParts popup = PopupManager.instance.show("Popup.DeckPopUpClassBounus");
		DeckPopup_ClassBonus bonus = popup.gameObject.GetComponentInChildren<DeckPopup_ClassBonus>();
		bonus.setItem(_deckList[GetScrollIndex()]);
	}

	/// <summary>
	/// ならぶ順	 デッキリセットBT
	/// </summary>
	private void e_resetBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		StartCoroutine(this.ResetDeck());
	}

	/// <summary>
	/// Waits until the end of the frame, then restores only the current deck. Its bits are cleared
	/// and both its card and tactics decks are reloaded from the store; other decks keep their
	/// edits.
	/// </summary>
	private IEnumerator ResetDeck() {
		yield return new WaitForEndOfFrame();
		
		var index = this.GetScrollIndex();
		{
			int flag = 1 << index;
			if ((this._isChange & flag) != 0 ||
			    (this._isRename & flag) != 0) {
				this._isChange &= ~flag;
				this._isRename &= ~flag;
				this._deckList[index] = new MUserDeck.MDeck(this._userDeck[DECK_NAME_KEY_TABLE[index].ToString()]);
				this.ChengeDeck(index);

				var tactics = this._userDeck.GetTacticsDeck(DECK_NAME_KEY_TABLE[index].ToString());
				this._deckListTactics[index] = new MUserDeck.MTacticsDeck(tactics);
				this.ChengeTactics(index);

				this.SetParam(index);
			}
		}
	}
	
	/// <summary>
	/// ならぶ順	 カード編成BT
	/// </summary>
	private void e_small_cardSetBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		// A long press shows card details: the slot number is parsed from the button's grandparent
		// movie name, and nothing is shown for an empty slot.
		if (ev.longPressEventp()) {
			Button b = ev.extraData as Button;
			if (b != null && ((((b.parent as Movie).parent as Movie) as IObject).name.StartsWith ("small_cardSetMC"))) {
				Regex re = new Regex(SMALL_CARD_SET_MC_PATTERN);
				Match match = re.Match((((b.parent as Movie).parent as Movie) as IObject).name);
				int cardIndex = int.Parse(match.Groups["id"].Value);
				MPlayerCard card = null;
				card = this._deckList [GetScrollIndex ()][cardIndex];
				if (cardIndex > 0 && card != null) {
					Singleton<PopupManager>.instance.showPlayerCardPopup(card, false);
				}	
			}
		} else {
			int deckIndex = this.GetScrollIndex();
			if (deckIndex == 0) {
				//おまかせは処理なし
				return;
			}
			Button b = ev.extraData as Button;
			// A plain tap opens the card list; leader mode is used when slot 1 is tapped or the
			// deck holds no cards, so the first card chosen becomes the leader.
			string movieName = (((b.parent as Movie).parent as Movie) as IObject).name;
			this._isSelectLeader = false;
			if (movieName.Equals("small_cardSetMC1")) {
				this._isSelectLeader = true;
			}
			MUserDeck.MDeck deck = this._deckList [GetScrollIndex ()];
			if (deck.Count < 1) {
				this._isSelectLeader = true;
			}
			ShowCardListPopup(this._isSelectLeader);
		}
	}

	/// <summary>
	/// カードを選択するポップを表示する
	/// </summary>
	private void ShowCardListPopup(bool isLeader)
	{
		// Hides this tab, which makes SetParam return early until the tab returns, and shows the
		// card selection object.
		this.gameObject.SetActive (false);
		_data._selectCardObject.SetActive(true);
		_data._sideOkBTObject.SetActive(false);
		_data._sideDecideBTObject.SetActive(true);
		var cardBase = _data._selectCardObject.GetComponent<DeckCardBase>();

		int deckIndex = this.GetScrollIndex();
		//デフォルト初期化
		this._deckSceneParam.SelectCardCount = 0;
		this._deckSceneParam.MaxCardCount = QUEST_CLASS_DECK_MAX_COUNT;
		this._deckSceneParam.MaxTacticsCount = QUEST_TACTICS_DECK_MAX_COUNT;
		// The manager is initialised with the current limits before the deck's cards (slots 1 to 9
		// in order) and tactics are added to it.
		DeckCardListManager.GetInstance().Init(this._deckSceneParam);
		var deck = this._deckList[deckIndex];
		// 表示は１〜９まで
		for (int i = 1; i <= QUEST_CLASS_DECK_MAX_COUNT; i++) {
			MPlayerCard plCard = deck[i];
			if (plCard != null) {
				DeckCardListManager.GetInstance().SetPlayerCard(plCard);
			}
		}
		var deckTactics = this._deckListTactics[deckIndex];
		for (int i = 1; i <= QUEST_TACTICS_DECK_MAX_COUNT; i++) {
			MPlayerTactics pTactics = deckTactics[i];
			if (pTactics != null) {
				DeckCardListManager.GetInstance().SetPlayerTactics(pTactics);
			}
		}
		// Marks the owned-card rows with their current slots before they are handed to
		// DeckCardBase.
		this.ResetPlayerCardDataList(deckIndex);
		cardBase.SetItem(_data._playerCardDataList, isLeader);

		SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);

		int deckCardCount = DeckCardListManager.GetInstance().PlayerCard.Count;
		// In leader mode the decide button is enabled only if the deck already has a card.
		// Otherwise the release button is shown and enabled only with more than one card, e.g.
		// disabled when the deck holds 1 card.
		if(isLeader) {
			_data.SetSideDesideButtonActive(deckCardCount > 0);
		} else {
			_data._sideReleaseBTObject.SetActive(true);
			_data.SetSideReleaseButtonActive(deckCardCount > 1);
			_data.SetSideDesideButtonActive(true);
		}
	}
	/// <summary>
	/// ならぶ順	編成カードボタン
	/// </summary>
	public void e_SelectCardBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		// A long press shows card details; a tap passes the row to DeckCardBase and then updates
		// the side buttons from the manager's card count.
		var item = ev.parts.gameObject.GetComponent<DeckCardScrollItem>();
		if (ev.longPressEventp()) {
			MPlayerCard playerCard = item.myData.PlayerCard;
			Singleton<PopupManager>.instance.showPlayerCardPopup(playerCard, false);
		}
		else {
			var cardBase = _data._selectCardObject.GetComponent<DeckCardBase>();
			cardBase.SetSelectItem(item);
			int deckCardCount = DeckCardListManager.GetInstance().PlayerCard.Count;
			if( _isSelectLeader ) {
				_data.SetSideDesideButtonActive(true);
			} else {
				_data.SetSideReleaseButtonActive(deckCardCount > 1);
			}
		}
	}

	/// <summary>
	///  左横へBT
	/// </summary>
	public void e_SideReleaseBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		// Sends the release to the card or the tactics selection base, depending on which view
		// opened it.
		if (this._isDeckActive) {
			var cardBase = _data._selectCardObject.GetComponent<DeckCardBase>();
			cardBase.DeselectPlayerCard();
		} else {
			var base1 = _data._selectTacticsObject.GetComponent<DeckTacticsBase>();
			base1.DeselectPlayerTactics();
		}
	}
	
	/// <summary>
	/// 編成戦術ボタン
	/// </summary>
	private void e_tacticsSetBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();

		int deckIndex = this.GetScrollIndex();
		// A long press parses the tactics slot from the movie name and, if it is filled, shows its
		// details together with whether its condition is met.
		if (ev.longPressEventp()) {
			Button b = ev.extraData as Button;
			string movieName = (((b.parent as Movie).parent as Movie) as IObject).name;
			if (movieName.StartsWith ("tacticsSetMC")) {
				Regex re1 = new Regex(TACTICS_SET_MC_PATTERN);
				Match match1 = re1.Match(movieName);
				int tacticsIndex = int.Parse(match1.Groups["id"].Value);
				var deckTactics = this._deckListTactics[deckIndex];
				if (deckTactics[tacticsIndex] != null) {
					PopupParts popup = PopupManager.instance.show ("Popup.DeckPopUpSetTactics");
					DeckPopup_TacticsBase tacticsbase = popup.gameObject.GetComponentInChildren<DeckPopup_TacticsBase> ();
					if (tacticsbase != null) {
						tacticsbase.setItem (deckTactics[tacticsIndex], CheckTacticsIsPossible(deckTactics[tacticsIndex].Data["tactics_id"].ToInt()));
					}
				}	
			}
		} else {
			// A tap opens the tactics list, except on deck 0.
			if (deckIndex == 0) {
				//おまかせは処理なし
				return;
			}
			this.ShowTacticsListPopup();
		}
	}

	/// <summary>
	/// 戦術を選択するポップを表示する
	/// </summary>
	private void ShowTacticsListPopup() {
		// Mirrors ShowCardListPopup for tactics, but leaves SelectCardCount unchanged and always
		// shows the release button, enabled when at least one tactic is selected.
		this.gameObject.SetActive(false);
		_data._selectTacticsObject.SetActive(true);
		_data._sideOkBTObject.SetActive(false);
		_data._sideDecideBTObject.SetActive(true);
		_data._sideReleaseBTObject.SetActive(true);
		var tacticsBase = _data._selectTacticsObject.GetComponent<DeckTacticsBase>();

		int deckIndex = this.GetScrollIndex();
		//デフォルト初期化
		this._deckSceneParam.MaxCardCount = QUEST_CLASS_DECK_MAX_COUNT;
		this._deckSceneParam.MaxTacticsCount = QUEST_TACTICS_DECK_MAX_COUNT;
		DeckCardListManager.GetInstance().Init(this._deckSceneParam);
		var deck = this._deckList[deckIndex];
		for (int i = 1; i <= QUEST_CLASS_DECK_MAX_COUNT; i++) {
			MPlayerCard plCard = deck[i];
			if (plCard != null) {
				DeckCardListManager.GetInstance().SetPlayerCard(plCard);
			}
		}
		var deckTactics = this._deckListTactics[deckIndex];
		for (int i = 1; i <= QUEST_TACTICS_DECK_MAX_COUNT; i++) {
			MPlayerTactics pTactics = deckTactics[i];
			if (pTactics != null) {
				DeckCardListManager.GetInstance().SetPlayerTactics(pTactics);
			}
		}
		this.ResetPlayerTacticsDataList(deckIndex);
		tacticsBase.SetItem(_data._playerTacticsDataList);

		SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		
		_data.SetSideDesideButtonActive(true);
		int deckCardCount = DeckCardListManager.GetInstance().TacticsList.Count;
		_data.SetSideReleaseButtonActive(deckCardCount > 0);
	}

	/// <summary>
	/// 戦術条件
	/// </summary>
	private bool CheckTacticsIsPossible(int tacticsId) {
		bool isPossible = false;
		JSON.JsonParse tacticsMaster = MasterData.GetAll("tactics.tactics");
		int deckIndex = this.GetScrollIndex();
		//プレイヤーキャラクター取得
		List<PlayerCharactor> playerCharactorList = new List<PlayerCharactor>();
		MPlayerCard[] cardList = this._userDeck[DECK_NAME_KEY_TABLE[deckIndex]].CardList;
		foreach (MPlayerCard pCard in cardList) {
			// _playerCharactorList is looked up by each card's charactor_id.
			playerCharactorList.Add(_data._playerCharactorList[pCard.Data["charactor_id"].ToInt()]);
		}

		JSON.JsonParse tacticsDetail = tacticsMaster[tacticsId.ToString()];
		Dictionary<string, int> invokeConditionTargetList = new Dictionary<string, int>();
		// カウントリストを作る
		foreach (JSON.JsonParse json in tacticsDetail["invoke_condition_target_list"].ToList()) {
			// Each target starts at a count of 0; a target listed twice would make Dictionary.Add
			// throw.
			invokeConditionTargetList.Add(json.ToString(), 0);
		}

		// カウントする
		if (tacticsDetail["invoke_condition_type"].ToInt() == 1) {
			// 属性
			foreach (PlayerCharactor pChar in playerCharactorList) {
				if (invokeConditionTargetList.ContainsKey(pChar.Charactor.Data["element_id"].ToString())) {
					invokeConditionTargetList[pChar.Charactor.Data["element_id"].ToString()] ++;
				}
			}
		} else if (tacticsDetail["invoke_condition_type"].ToInt() == 2) {
			// パラメータ
			foreach (MPlayerCard plCard in this._userDeck[DECK_NAME_KEY_TABLE[deckIndex]].CardList) {
				if (invokeConditionTargetList.ContainsKey ("int")) {
					invokeConditionTargetList ["int"] += plCard.Data ["p_int"].ToInt ();
				}
				if (invokeConditionTargetList.ContainsKey ("vit")) {
					invokeConditionTargetList ["vit"] += plCard.Data ["p_vit"].ToInt ();
				}
				if (invokeConditionTargetList.ContainsKey ("chr")) {
						invokeConditionTargetList ["chr"] += plCard.Data ["p_chr"].ToInt ();
				}
			}
		} else {
			return false;
		}

		// 条件達成しているか？
		if (tacticsDetail["invoke_condition_target_operator"].ToInt() == 2) {
			// AND条件
			isPossible = true;
			foreach (KeyValuePair<string, int> item in invokeConditionTargetList) {
				if (item.Value < tacticsDetail["invoke_condition_value"].ToInt()) {
					isPossible = false;
					break;
				}
			}
		} else {
			// OR条件
			foreach (KeyValuePair<string, int> item in invokeConditionTargetList) {
				if (item.Value >= tacticsDetail["invoke_condition_value"].ToInt ()) {
					isPossible = true;
					break;
				}
			}
		}
		return isPossible;
	}

	/// <summary>
	/// ならぶ順	編成カードボタン
	/// </summary>
	public void e_selectTacticsBT(UIEvent ev) {
		// A long press shows the tactic's details and condition result; a tap selects it in
		// DeckTacticsBase and enables release when the manager holds any tactic.
		Singleton<LWFManager>.instance.SetPushedButton();
		var item = ev.parts.gameObject.GetComponent<TacticsScrollItem>();
		if (ev.longPressEventp()) {
			PopupParts popup = PopupManager.instance.show ("Popup.DeckPopUpSetTactics");
			DeckPopup_TacticsBase tacticsbase = popup.gameObject.GetComponentInChildren<DeckPopup_TacticsBase> ();
			if (tacticsbase != null) {
				MPlayerTactics pTactics = item.myData.PlayerTactics;
				tacticsbase.setItem(pTactics, CheckTacticsIsPossible(pTactics.Data["tactics_id"].ToInt()));
			}

		} else {
			var base1 = _data._selectTacticsObject.GetComponent<DeckTacticsBase>();
			base1.SetSelectScrollItem(item);

			int deckCardCount = DeckCardListManager.GetInstance().TacticsList.Count;
			_data.SetSideReleaseButtonActive(deckCardCount > 0);
		}
	}

	
	public void UIReceiverReset() { }
	
	public GameObject getDelegateUIReceiver() { return null; }
	#endregion
}
