/*
 * Keeps the player's regular, tactics and guild-battle decks, favourites and deck names, and posts
 * edits to the server. SetData builds deck objects from a server JSON response plus the caller's
 * card and tactics dictionaries, and decks resolve their slot ids against those dictionaries
 * whenever cards or stats are read. Names start from localized text, are overridden by values
 * stored under user-data keys and are pushed back by SendDeckNames and SendGVGDeckName.
 * SendUpdateAll and SendUpdateAllGvg replace the stored decks with copies only after the server
 * reports success.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using HTTP;
using JSON;


public class MUserDeck {

	private const string DECKNAMES_KEY = "DECKNAMES";
	private const string GVGDECKNAMES_KEY = "GVGDECKNAMES";

	/// <summary>
	/// Stores only slot numbers mapped to player card id strings; cards are looked up on every
	/// read, so stats follow the current card dictionary.
	/// </summary>
	public class MDeck {
		public string Name { get; set; }
		public string Type { get; set; }
		public bool isDefault { get; set; }

		public int DeckIndex{ get; set; }

		/// <summary>
		/// Gives each deck type its DeckIndex and decides which decks SetData creates; a type
		/// missing here makes the constructors throw KeyNotFoundException.
		/// </summary>
		public static Dictionary<string, int> deckTypeToIndex = new Dictionary<string, int> (){
			{"RECOMMEND_DECK",1},
			{"DECK_01",2},
			{"DECK_02",3},
			{"DECK_03",4},
			{"DECK_04",5},
			{"DECK_05",6},
		};

		protected Dictionary<string, MPlayerCard> playercard;

		/// <summary>
		/// JSON keys become slot numbers through int.Parse and values become card ids, so a
		/// non-numeric key throws FormatException; null data gives an empty deck. Name stays Sample
		/// until SetData assigns one.
		/// </summary>
		public MDeck(JsonParse data, string deck_type, Dictionary<string, MPlayerCard> playerCardList) {
			Name = "Sample";
			Type = deck_type;
			isDefault = false;
			playercard = playerCardList;
			position = new Dictionary<int, string>();
			DeckIndex = deckTypeToIndex [Type];

			if(data != null) {
				foreach (KeyValuePair<string, JsonParse> p in data.Items) {
					position[int.Parse(p.Key)] = p.Value.ToString();
				}
			}
		}

		/// <summary>
		/// Copies the slot map into a new dictionary, so slot edits on the copy leave the source
		/// untouched, while the card dictionary is shared by reference.
		/// </summary>
		public MDeck(MDeck data) {
			Name = data.Name;
			Type = data.Type;
			isDefault = data.isDefault;
			playercard = data.playercard;
			position = new Dictionary<int, string>();
			DeckIndex = data.DeckIndex;

			foreach (KeyValuePair<int, string> p in data.position) {
				position[p.Key] = p.Value;
			}
		}

		/// <summary>
		/// Skips slots whose id cannot be resolved, so its length can be less than Count; order
		/// follows the dictionary's key enumeration.
		/// </summary>
		public MPlayerCard[] CardList {
			get {
				List<MPlayerCard> cardList = new List<MPlayerCard> ();
				foreach (int pos in position.Keys) {
					MPlayerCard card = this [pos];
					if (card != null) {
						cardList.Add (card);
					}
				}
				return cardList.ToArray ();
			}
		}

		public bool isExistPlayerCard(string pk) {
			return position.ContainsValue (pk);
		}

		/// <summary>
		/// All stat sums below walk CardList, so unresolved slots add nothing; the Element, Group
		/// and Guild variants read raw keys from each card's Data instead of card properties.
		/// </summary>
		public int Vit { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Vit; 
				} 
				return vit;
			} 
		}
		public int Int { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Int; 
				} 
				return vit; 
			} 
		}
		public int Chr { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Chr; 
				} 
				return vit; 
			} 
		}

		public int BaseVit { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.BaseVit; 
				} 
				return vit; 
			} 
		}
		public int BaseInt { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.BaseInt; 
				} 
				return vit; 
			} 
		}
		public int BaseChr { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.BaseChr; 
				} 
				return vit; 
			} 
		}

		public int BonusVit { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.BonusVit; 
				} 
				return vit; 
			} 
		}
		public int BonusInt { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.BonusInt; 
				} 
				return vit; 
			} 
		}
		public int BonusChr { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.BonusChr; 
				} 
				return vit; 
			} 
		}

		public int ElementBonusVit { get { 
				int vit = 0;
				foreach (MPlayerCard card in CardList) {
					vit += card.Data ["element_bonus_vit"].ToInt ();
				}
				return vit;
			} 
		}
		
		public int ElementBonusInt { get { 
				int vit = 0; 
				foreach (MPlayerCard card in CardList) {
					vit += card.Data ["element_bonus_int"].ToInt ();
				}
				return vit;
			} 
		}
		
		public int ElementBonusChr { get { 
				int vit = 0;
				foreach (MPlayerCard card in CardList) {
					vit += card.Data ["element_bonus_chr"].ToInt ();
				}
				return vit;
			} 
		}

		public int GroupBonusVit { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Data["group_bonus_vit"].ToInt(); 
				} 
				return vit; 
			} 
		}
		public int GroupBonusInt { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Data["group_bonus_int"].ToInt(); 
				} 
				return vit; 
			} 
		}
		public int GroupBonusChr { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Data["group_bonus_chr"].ToInt(); 
				} 
				return vit; 
			} 
		}

		public int GuildBonusVit{ get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Data["guild_artifact_bonus_vit"].ToInt(); 
				} 
				return vit; 
			} 
		}
		public int GuildBonusInt{ get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Data["guild_artifact_bonus_int"].ToInt(); 
				} 
				return vit; 
			} 
		}
		public int GuildBonusChr{ get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Data["guild_artifact_bonus_chr"].ToInt(); 
				} 
				return vit; 
			} 
		}

		/// <summary>
		/// Total cost of resolvable cards, e.g. cards costing 4, 5 and 7 give 16.
		/// </summary>
		public int Cost { get { 
				int vit = 0; 
				foreach(MPlayerCard card in CardList) { 
					vit += card.Data["cost"].ToInt(); 
				} 
				return vit; 
			} 
		}
		/// <summary>
		/// Counts slots, including any whose card id no longer resolves.
		/// </summary>
		public int Count { get { 
				return position.Count; 
			} 
		}

		protected Dictionary<int, string> position;

		/// <summary>
		/// With a non-empty card dictionary the id is resolved there; with an empty one the lookup
		/// falls back to MUserCore's PlayerCard. A missing slot or unknown id yields null instead
		/// of throwing.
		/// </summary>
		public MPlayerCard this[int idx] {
			get {
				try {
					if (playercard.Count > 0) {
						return playercard [position [idx]];
					} else {
						return Singleton<MUserCore>.instance.PlayerCard [position [idx]];
					}
				} catch (KeyNotFoundException) {
					return null;
				}
			}
			// Null clears the slot; otherwise the card's Data id string is stored, replacing any
			// card already there.
			set {
				if (value == null) {
					position.Remove (idx);
				} else {
					position [idx] = value.Data["id"].ToString();
				}
			}
		}

		/// <summary>
		/// Returns the live slot map, so changes through it alter this deck.
		/// </summary>
		public Dictionary<int, string> CardDict{ get { 
				return position; 
			}
		}

		/// <summary>
		/// Posts the slot map and the given tactics map to the update endpoint for this deck's Type
		/// and hands the response to the matching callback.
		/// </summary>
		public virtual void SendUpdate(Dictionary<int,int> tacticsDict, Action<ResponseMessage> succesCallback, Action<ResponseMessage> failedCallback) {
			RequestMessage request = RequestManager.API.post ("/api/carddeck/update/" + Type);
			request.SetData ("card_list", position);
			request.SetData ("tactics_list", tacticsDict);
			request.Send (
				(response) => {
					succesCallback (response);
				},
				(response) => {
					failedCallback (response);
				}
				);
		}
	}

	public class MGVGDeck : MDeck {
		/// <summary>
		/// Hides MDeck's table; the base constructor first sets DeckIndex from MDeck's 1 to 6
		/// values and the derived constructors overwrite it from here, so a type must appear in
		/// both tables.
		/// </summary>
		private static Dictionary<string, int> deckTypeToIndex = new Dictionary<string, int> (){
			{"RECOMMEND_DECK",10},
			{"DECK_01",11},
			{"DECK_02",12},
			{"DECK_03",13},
			{"DECK_04",14},
			{"DECK_05",15},
		};

		/// <summary>
		/// Inverse of the table above, e.g. 12 maps back to DECK_02.
		/// </summary>
		public static Dictionary<int, string> deckIndexToType = new Dictionary<int, string> (){
			{10,"RECOMMEND_DECK"},
			{11,"DECK_01"},
			{12,"DECK_02"},
			{13,"DECK_03"},
			{14,"DECK_04"},
			{15,"DECK_05"},
		};

		public MGVGDeck(JsonParse data, string type, Dictionary<string, MPlayerCard> playerCardList) : base(data, type, playerCardList) {
			DeckIndex = deckTypeToIndex [Type];
		}

		/// <summary>
		/// Takes the base copy constructor, then recomputes DeckIndex in the 10 to 15 range.
		/// </summary>
		public MGVGDeck(MDeck deck): base(deck) {
			DeckIndex = deckTypeToIndex [Type];
		}

		public override void SendUpdate(Dictionary<int,int> tacticsDict, Action<ResponseMessage> succesCallback, Action<ResponseMessage> failedCallback) {
			RequestMessage request = RequestManager.API.post ("/api/carddeck/guildbattle/update/" + Type);
			request.SetData ("card_list", position);
			request.SetData ("tactics_list", tacticsDict);
			request.Send (
				(response) => {
					succesCallback (response);
				},
				(response) => {
					failedCallback (response);
				}
			);
		}
	}

	public class MFavorite {
		private Dictionary<int, int> position;

		/// <summary>
		/// Each element supplies a position and a character id; Add throws ArgumentException if two
		/// elements share a position.
		/// </summary>
		public MFavorite(JsonParse data) {
			position = new Dictionary<int, int> ();

			foreach (JsonParse favorite_data in data) {
				int key = favorite_data ["position"].ToInt();
				int value = favorite_data["charactor_id"].ToInt();
				position.Add (key, value);
			}
		}

		/// <summary>
		/// Returns 0 for a position with no favourite.
		/// </summary>
		public int GetCharactorID(int idx) {
			int charactor_id = 0;
			if (position.TryGetValue (idx, out charactor_id)) {
				return charactor_id;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Reading resolves the id through MCharactor.Get or returns null for an empty position;
		/// writing stores value.pk, so a null value throws NullReferenceException.
		/// </summary>
		public MCharactor this[int idx] {
			get {
				int charactor_id = 0;
				if (position.TryGetValue (idx, out charactor_id)) {
					return MCharactor.Get(charactor_id);
				} else {
					return null;
				}
			}
			set {
				position [idx] = value.pk;
			}
		}

		/// <summary>
		/// Character ids only, in dictionary enumeration order, in a fresh list each call.
		/// </summary>
		public List<int> list{
			get{ 
				List<int> questList = new List<int> ();
				foreach (int i in position.Values) {
					questList.Add (i);
				}
				return questList;
			}
		}

		public void Update() {
		}
	}

	/// <summary>
	/// Slot numbers mapped to tactics ids, resolved against the tactics dictionary given on
	/// construction.
	/// </summary>
	public class MTacticsDeck {
		public string Type { get; set; }
		private Dictionary<int, MPlayerTactics> tacticsList;

		private Dictionary<int, int> position;

		/// <summary>
		/// Unlike MDeck this uses Add, so a repeated slot key throws ArgumentException; null data
		/// gives an empty deck.
		/// </summary>
		public MTacticsDeck(JsonParse data, string deck_type, Dictionary<int, MPlayerTactics> tactics) {
			Type = deck_type;
			tacticsList = tactics;
			position = new Dictionary<int, int>();

			if (data != null) {
				foreach (KeyValuePair<string, JsonParse> p in data.Items) {
					position.Add (int.Parse(p.Key), p.Value.ToInt());
				}
			}
		}

		public MTacticsDeck(MTacticsDeck data) {
			Type = data.Type;
			tacticsList = data.tacticsList;
			position = new Dictionary<int, int>();

			foreach (KeyValuePair<int, int> p in data.position) {
				position.Add (p.Key, p.Value);
			}
		}

		public MPlayerTactics[] TacticsList {
			get {
				List<MPlayerTactics> tacticsList = new List<MPlayerTactics> ();
				foreach (int pos in position.Keys) {
					MPlayerTactics tactics = this [pos];
					if (tactics != null) {
						tacticsList.Add (tactics);
					}
				}
				return tacticsList.ToArray ();
			}
		}

		public bool isExistTactics(int tactics_id) {
			return position.ContainsValue (tactics_id);
		}

		/// <summary>
		/// Sums each resolvable tactics item's cost from its Tactics Data.
		/// </summary>
		public int Cost { get { 
			int vit = 0; 
			foreach(MPlayerTactics tactics in TacticsList) { 
				vit += tactics.Tactics.Data["cost"].ToInt(); 
			} 
			return vit; 
			} 
		}

		public int Count { get { 
			return position.Count; 
			} 
		}

		/// <summary>
		/// A missing slot or unknown tactics id yields null.
		/// </summary>
		public MPlayerTactics this[int idx] {
			get {
				try {
					return tacticsList[position[idx]];
				} catch (KeyNotFoundException) {
					return null;
				}
			}
			// Null clears the slot; otherwise the item's tactics_id is stored.
			set {
				if (value == null) {
					position.Remove (idx);
				} else {
					position [idx] = value.Data["tactics_id"].ToInt();
				}
			}
		}

		public Dictionary<int, int> TacticsDict{ get { 
				return position; 
			}
		}

		/// <summary>
		/// Posts to the same endpoint as MDeck.SendUpdate, taking the card map from the caller and
		/// sending this deck's slots as tactics_list.
		/// </summary>
		public void SendUpdate(Dictionary<int,string> cardDict, Action<ResponseMessage> succesCallback, Action<ResponseMessage> failedCallback) {
			RequestMessage request = RequestManager.API.post ("/api/carddeck/update/" + Type);
			request.SetData ("card_list", cardDict);
			request.SetData ("tactics_list", position);
			request.Send (
				(response) => {
					succesCallback (response);
				},
				(response) => {
					failedCallback (response);
				}
			);
		}

		/// <summary>
		/// Builds a new map with ids as strings, e.g. {1: 5} becomes {1: "5"}, the form
		/// SendUpdateAll nests in its payload.
		/// </summary>
		public Dictionary<int, string> TacticsStringDict {
			get {
				Dictionary<int, string> dict = new Dictionary<int, string> ();

				foreach (KeyValuePair<int, int> pair in position) {
					dict.Add (pair.Key, pair.Value.ToString());
				}

				return dict;
			}
		}
	}

	private Dictionary<string, MDeck> deckList;
	private Dictionary<int, MPlayerTactics> tactics;
	private Dictionary<string, MTacticsDeck> tacticsDeckList;
	private Dictionary<string, MGVGDeck> gvgDeckList;

	public Dictionary<string, string> DeckNames;
	public Dictionary<string, string> GVGDeckNames;

	private MFavorite favorite;

	/// <summary>
	/// Card dictionary handed to every deck built in SetData; null until SetData runs.
	/// </summary>
	public Dictionary<string, MPlayerCard> cardList { get; private set; }

	/// <summary>
	/// Default names come from two localized text tables, and the UserData.Get callbacks then
	/// replace them with stored names. SetName updates an existing deck and SetData copies from
	/// DeckNames, so a stored name reaches its deck whichever runs first.
	/// </summary>
	public MUserDeck() {
		DeckNames = new Dictionary<string, string> ();
		GVGDeckNames = new Dictionary<string, string> ();

		deckList = new Dictionary<string, MDeck> ();
		tacticsDeckList = new Dictionary<string, MTacticsDeck> ();
		gvgDeckList = new Dictionary<string, MGVGDeck> ();

		cardList = null;

		favorite = null;

		GetText text = new GetText ("ui_deck_defalutname");
		DeckNames ["RECOMMEND_DECK"] = text ["RECOMMEND_DECK"].ToString();
		DeckNames ["DECK_01"] = text ["DECK_01"].ToString();
		DeckNames ["DECK_02"] = text ["DECK_02"].ToString();
		DeckNames ["DECK_03"] = text ["DECK_03"].ToString();
		DeckNames ["DECK_04"] = text ["DECK_04"].ToString();
		DeckNames ["DECK_05"] = text ["DECK_05"].ToString();

		GetText gvgText = new GetText ("ui_deck_defalutname_for_gvg");
		GVGDeckNames ["RECOMMEND_DECK"] = gvgText ["RECOMMEND_DECK"].ToString ();
		GVGDeckNames ["DECK_01"] = gvgText ["DECK_01"].ToString ();
		GVGDeckNames ["DECK_02"] = gvgText ["DECK_02"].ToString ();
		GVGDeckNames ["DECK_03"] = gvgText ["DECK_03"].ToString ();
		GVGDeckNames ["DECK_04"] = gvgText ["DECK_04"].ToString ();
		GVGDeckNames ["DECK_05"] = gvgText ["DECK_05"].ToString ();

		HTTP.UserData.Get (DECKNAMES_KEY,
			(obj) => {
				foreach(KeyValuePair<string, JsonParse> p in obj.Items) {
					SetName(p.Key, p.Value.ToString());
				}
			},
			null);

		HTTP.UserData.Get (GVGDECKNAMES_KEY,
			(obj) => {
				foreach(KeyValuePair<string, JsonParse> p in obj.Items) {
					SetGVGDeckName(p.Key, p.Value.ToString());
				}
			},
			null);
	}

	/// <summary>
	/// Rebuilds the six regular decks; a type absent from decklist gets an empty deck rather than
	/// none. Tactics and guild-battle decks are left as they were.
	/// </summary>
	public void SetData(JsonParse data, Dictionary<string, MPlayerCard> playercard) {
		cardList = playercard;
		deckList.Clear();
		foreach (KeyValuePair<string, int> deck_pair in MDeck.deckTypeToIndex) {
			JsonParse cardData = null;

			if (data ["decklist"].Contains (deck_pair.Key)) {
				cardData = data["decklist"][deck_pair.Key];
			}

			MDeck deck = new MDeck (cardData, deck_pair.Key, cardList);
			deckList [deck_pair.Key] = deck;

			deckList [deck_pair.Key].Name = DeckNames [deck_pair.Key];
		}

		favorite = new MFavorite (data ["favorite_list"]);
	}

	/// <summary>
	/// Each of the six types gets a regular and a tactics deck even when absent from the response.
	/// </summary>
	public void SetData(JsonParse data, Dictionary<string, MPlayerCard> playercard, Dictionary<int, MPlayerTactics> tacticsList) {
		cardList = playercard;
		deckList.Clear();
		tactics = tacticsList;
		tacticsDeckList.Clear();

		foreach (KeyValuePair<string, int> deck_pair in MDeck.deckTypeToIndex) {
			JsonParse cardData = null;
			JsonParse tacticsData = null;

			if (data ["decklist"].Contains (deck_pair.Key)) {
				cardData = data["decklist"][deck_pair.Key];
			}

			if (data ["tactics_list"].Contains (deck_pair.Key)) {
				tacticsData = data ["tactics_list"][deck_pair.Key];
			}

			MDeck deck = new MDeck (cardData, deck_pair.Key, cardList);
			deckList [deck_pair.Key] = deck;

			deckList [deck_pair.Key].Name = DeckNames [deck_pair.Key];

			MTacticsDeck tacticsDeck = new MTacticsDeck (tacticsData, deck_pair.Key, tactics);
			tacticsDeckList [deck_pair.Key] = tacticsDeck;
		}

		// Rebuilds each deck present in decklist from the same data; a key outside the six known
		// types throws KeyNotFoundException.
		foreach (KeyValuePair<string, JsonParse> p in data["decklist"].Items) {
			MDeck deck = new MDeck (p.Value, p.Key, cardList);
			deckList [p.Key] = deck;

			deckList [p.Key].Name = DeckNames [p.Key];
		}

		favorite = new MFavorite (data ["favorite_list"]);

		gvgDeckList.Clear ();
		// Compared with each deck's DeckIndex, so a selected type of 12 marks DECK_02 as default.
		// Only decks listed in guildbattle_decklist are created.
		int defaultIndex = data ["guildbattle_selected_deck"] ["type"].ToInt ();
		foreach (KeyValuePair<string, JsonParse> p in data["guildbattle_decklist"].Items) {
			MGVGDeck deck = new MGVGDeck (p.Value, p.Key, cardList);

			if (defaultIndex == deck.DeckIndex) {
				deck.isDefault = true;
			} else {
				deck.isDefault = false;
			}

			gvgDeckList [p.Key] = deck;

			gvgDeckList [p.Key].Name = GVGDeckNames [p.Key];
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException for a type with no deck.
	/// </summary>
	public MDeck this[string type] {
		get {
			return deckList [type];
		}
		set {
			deckList [type] = value;
		}
	}

	public MDeck[] QuestDeck {
		get {
			List<MDeck> deckList = new List<MDeck>();
			foreach(MDeck deck in this.deckList.Values) {
				if (deck.Count > 0 && deck.Type.StartsWith("QUEST_")) {
					deckList.Add (deck);
				}
			}
			return deckList.ToArray ();
		}
	}

	/// <summary>
	/// Non-empty decks by ascending DeckIndex, e.g. RECOMMEND_DECK (1), then DECK_02 (3), then
	/// DECK_04 (5).
	/// </summary>
	public MDeck[] PvpDeck {
		get {
			List<MDeck> deckList = new List<MDeck>();
			foreach (MDeck deck in this.deckList.Values) {
				if (deck.Count > 0) {
					deckList.Add (deck);
				}
			}
			deckList.Sort (
				(x, y) => { return x.DeckIndex - y.DeckIndex; }
			);
			return deckList.ToArray ();
		}
	}

	public MFavorite Favorite {
		get {
			return favorite;
		}
	}

	public MTacticsDeck GetTacticsDeck(string deck_type) {
		return tacticsDeckList[deck_type];
	}

	public void SetTacticsDeck(string deck_type, MTacticsDeck deck) {
		tacticsDeckList [deck_type] = deck;
	}
		
	public MGVGDeck GetGvgDeck(string type) {
		return gvgDeckList [type];
	}

	public void SetGvgDeck(string type, MGVGDeck deck) {
		gvgDeckList [type] = deck;
	}

	/// <summary>
	/// Records the name even when no deck of that type exists yet, so SetData can apply it later.
	/// </summary>
	public void SetName(string deck_type, string name) {
		if (deckList.ContainsKey (deck_type)) {
			deckList [deck_type].Name = name;
		}
		DeckNames [deck_type] = name;
	}

	public string GetName(string deck_type) {
		return DeckNames [deck_type];
	}

	/// <summary>
	/// Copies names into an object-valued map for UserData.Set; the result is ignored and no
	/// failure handler is given.
	/// </summary>
	public void SendDeckNames() {
		Dictionary<string, object> dict = new Dictionary<string, object> ();
		foreach (KeyValuePair<string, string> pair in DeckNames) {
			dict.Add (pair.Key, pair.Value);
		}
		HTTP.UserData.Set (DECKNAMES_KEY, dict,
			(obj) => {
				// do nothing
				return;
			},
			null
		);
	}

	public void SetGVGDeckName(string deck_type, string name) {
		if (gvgDeckList.ContainsKey (deck_type)) {
			gvgDeckList [deck_type].Name = name;
		}
		GVGDeckNames [deck_type] = name;
	}

	public string GetGVGDeckName(string deck_type) {
		return GVGDeckNames [deck_type];
	}

	public void SendGVGDeckName() {
		Dictionary<string, object> dict = new Dictionary<string, object> ();
		foreach (KeyValuePair<string, string> pair in GVGDeckNames) {
			dict.Add (pair.Key, pair.Value);
		}
		HTTP.UserData.Set (GVGDECKNAMES_KEY, dict,
			(obj) => {
				// do nothing.
				return;
			},
			null
		);
	}

	/// <summary>
	/// RECOMMEND_DECK is left out of the payload. Each other deck needs a tactics deck of the same
	/// Type in tactics_list, or tacDeck stays null and the call throws NullReferenceException; a
	/// repeated Type makes Add throw ArgumentException.
	/// </summary>
	public void SendUpdateAll(MDeck[] deck_list, MTacticsDeck[] tactics_list, Action<ResponseMessage> succesCallback, Action<ResponseMessage> failedCallback) {
		Dictionary<string, Dictionary<string, Dictionary<int, string>>> dk_list = new Dictionary<string, Dictionary<string, Dictionary<int, string>>>();
		foreach (MDeck deck in deck_list) {
			if (deck.Type == "RECOMMEND_DECK") {
				continue;
			}

			Dictionary<string, Dictionary<int, string>> deck_data = new Dictionary<string, Dictionary<int, string>>();
			MTacticsDeck tacDeck = null;
			foreach (MTacticsDeck etacDeck in tactics_list) {
				if (etacDeck.Type == deck.Type) {
					tacDeck = etacDeck;
					break;
				}
			}
			// The payload nests per type, e.g. {DECK_01: {card_list: {1: id}, tactics_list: {1:
			// "5"}}}; card_list is the deck's live map.
			deck_data.Add ("card_list", deck.CardDict);
			deck_data.Add ("tactics_list", tacDeck.TacticsStringDict);
			dk_list.Add (deck.Type, deck_data);
		}
		RequestMessage request = RequestManager.API.post ("/api/carddeck/updateall/");
		request.SetData ("deck_list", dk_list);
		request.Send (
			(response) => {
				// On success every passed deck is stored as a copy, recommend deck included, so
				// later edits to the passed objects leave stored state untouched.
				foreach (MDeck deck in deck_list) {
					deckList[deck.Type] = new MDeck(deck);
				}
				foreach (MTacticsDeck tacDeck in tactics_list) {
					tacticsDeckList[tacDeck.Type] = new MTacticsDeck(tacDeck);
				}

				succesCallback (response);
			},
			(response) => {
				failedCallback (response);
			}
		);
	}
		
	/// <summary>
	/// Sends only card maps keyed by type, skipping RECOMMEND_DECK; a repeated Type makes Add
	/// throw.
	/// </summary>
	public void SendUpdateAllGvg(MGVGDeck[] deck_list, Action<ResponseMessage> succesCallback, Action<ResponseMessage> failedCallback) {
		Dictionary<string, Dictionary<int, string>> dk_list = new Dictionary<string, Dictionary<int, string>>();
		foreach (MGVGDeck deck in deck_list) {
			if (deck.Type == "RECOMMEND_DECK") {
				continue;
			}

			dk_list.Add (deck.Type, deck.CardDict);
		}
		RequestMessage request = RequestManager.API.post ("/api/carddeck/guildbattle/updateall/");
		request.SetData ("deck_list", dk_list);
		request.Send (
			(response) => {
				foreach (MGVGDeck gDeck in deck_list) {
					// The copy keeps Name, isDefault and slots and recomputes DeckIndex.
					gvgDeckList[gDeck.Type] = new MGVGDeck((MUserDeck.MDeck)gDeck);
				}
				succesCallback (response);
			},
			(response) => {
				failedCallback (response);
			}
		);
	}
}
