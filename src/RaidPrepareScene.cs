/*
 * Runs the preparation screen shown before attacking a raid boss. A single bulk request fetches
 * the card list, the deck details and, when arguments are given, a recommended deck for this boss.
 * startTo loads those results into the shared user deck store and then builds the screen from the
 * battle JSON. That JSON is kept in m_battleData, which backTo reuses and which the damage
 * estimate, the deck pages and every attack or history request read. A deck popup browses
 * deck_list, and OK commits the page to current_deck_index, which is the deck the attack buttons
 * send. Update refreshes the battle points and both countdowns every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidPrepareScene : SceneBase, UIReceiver {
	/// <summary>
	/// Arguments for GetSendAPI and startTo; data is the battle JSON and must carry at least
	/// raidboss_id and param_type, since both are read before the scene starts.
	/// </summary>
	public class ARGS {
		public JSON.JsonParse data = null;
		public bool isMyEncount = false;
		
		public JSON.JsonParse encountList = null;
		public bool isBackScenarioQuest = false;
		public bool isBackHelp = false;
		/// <summary>
		/// Defaults to true, so the deck popup opens on entry unless the caller turns it off.
		/// </summary>
		public bool isSelectDeckPopup = true;
	}
	
	public static new HTTP.RequestMessage GetSendAPI(object[] args)
	{
		// Builds the bulk request the scene needs before startTo runs; returns null when the first
		// argument is a null ARGS.
		HTTP.RequestMessage result = null;
		
		bool flag = false;
		
		// The order of AddGet calls sets the order of sceneData["results"], which startTo reads by
		// a running index: 0 card list, 1 deck detail, 2 recommended deck.
		HTTP.BulkRequest api = HTTP.RequestManager.API.bulk();
		api.AddGet("/api/card/list/");
		api.AddGet("/api/carddeck/detail/");
		flag = true;
		
		// The recommend call is added only when arguments exist, which matches startTo reading
		// results[2] only in the same case.
		if(args != null && args.Length >= 1)
		{
			ARGS arg = (ARGS)args[0];
			if(arg == null)
			{
				Debug.Log("error! RaidPrepareScene args...");
				return null;
			}
			// For example raidboss_id 12 and param_type 3 give
			// "/api/carddeck/recommend/raidboss/12/3/".
			api.AddGet("/api/carddeck/recommend/raidboss/" + arg.data["raidboss_id"].ToInt() + "/" +
				arg.data["param_type"].ToInt() + "/");
			flag = true;
		}
		
		if(flag)
		{
			result = api;
		}

		return result;
	}
	
	/// <summary>
	/// Last battle JSON handed to RaidPrepareSceneInitBase; SetData, SetDeck, the deck page
	/// renderer, the attack posts and backTo all read it.
	/// </summary>
	private int battleId;
	private bool m_isMyEncount = false;
	private JSON.JsonParse m_encountList = null;
	
	private bool m_isBackScenarioQuest = false;
	private bool m_isBackHelp = false;
	private bool m_isSelectDeckPopup = true;
	private CharactorParts bossImage;
	private JSON.JsonParse m_battleData = null;
	/// <summary>
	/// Master card of the boss, set in SetData; its character's element, bad subject and good
	/// subject drive the damage bonuses and bonus marks.
	/// </summary>
	private MCard boss_card = null;
	/// <summary>
	/// Deck choices in scroll order: slot 0 is the recommended deck, later slots are copies of the
	/// player's PvP decks.
	/// </summary>
	private MUserDeck.MDeck[] deck_list;
	/// <summary>
	/// Committed deck index; only e_okBT changes it, and it survives backTo, so a return keeps the
	/// chosen deck.
	/// </summary>
	private int current_deck_index = 0;
	private float combo_countdown_time = 0f;
	/// <summary>
	/// Visibility of the bonus balloon; reset to hidden by SetData and flipped by e_checkBonusBT.
	/// </summary>
	private bool m_balloonFlag = false;
	/// <summary>
	/// Recommended deck from results[2], built in startTo and copied into deck_list slot 0 by
	/// SetData.
	/// </summary>
	private MUserDeck.MDeck m_recommendDeck = null;
	
	public LWFParts m_BaseParts; 
	public LWFParts m_BtnParts;
	public LWFParts m_LeftBtnParts;
	public LWFParts m_DeckChangeBtnParts;
	public LWFParts m_DeckSelectBaseParts;
	public LWFParts m_DeckSelectFrameParts;	
	public GameObject deckScrollArea;
	/// <summary>
	/// Scroll component returned by ScrollParts.setScroll in SetDeckSelect; the deck buttons, the
	/// popup and e_okBT all go through it.
	/// </summary>
	private RaidPrepareScrollParts deckScrollParts;	
	public LWFParts _deckSelectMarkParts;
	

	public override void Init()
	{
		base.Init();

		// The boss portrait is the first CharactorParts found under this object; SetData changes
		// its character and pose.
		bossImage = gameObject.GetComponentInChildren<CharactorParts>();
	}

	public override void startTo(object[] args)
	{
		base.startTo(args);

		///////////////////////////////////////
		// APIレスポンス受け取り
		// 
		int i = 0;

		// プレイヤーデッキ情報
		Dictionary<string, MPlayerCard> card_cache = new Dictionary<string, MPlayerCard>();

		//プレイヤーカードリスト
		JSON.JsonParse card_list = sceneData["results"][i++];
		// Each player card is keyed by its id string; a repeated id makes Dictionary.Add throw.
		card_cache.Clear();
		for(int j = 0; j < card_list["card_list"].Count; ++j)
		{
			MPlayerCard playerCard = new MPlayerCard(card_list["card_list"][j]);
			card_cache.Add(playerCard.Data["id"].ToString(), playerCard);
		}

		// プレイヤーデッキデータ情報
		JSON.JsonParse carddeck_detail = sceneData["results"][i++];

		// セレクト
		Singleton<MUserCore>.instance.CardDeck.SetData(carddeck_detail, card_cache);
		///////////////////////////////////////

		// パラメータ取得
		m_isBackScenarioQuest = false;
		// Return flags are reset before reading args, so a start without arguments always behaves
		// as a plain visit.
		m_isBackHelp = false;
		m_isSelectDeckPopup = true;
		// Deck data is loaded even without args, but the recommended deck and the screen build
		// happen only with a valid ARGS.
		if(args != null && args.Length >= 1)
		{
			ARGS arg = (ARGS)args[0];
			if(arg == null)
			{
				Debug.Log("error! RaidPrepareScene args...");
				return;
			}
			
			// results[2] exists only because GetSendAPI added the recommend call for the same
			// args; its cards are resolved from the card list just loaded by SetData.
			m_recommendDeck = new MUserDeck.MDeck(sceneData["results"][i++]["recommend_deck"],
				"RECOMMEND_DECK", Singleton<MUserCore>.instance.CardDeck.cardList);
			
			m_isMyEncount = arg.isMyEncount;
			m_encountList = arg.encountList;
			m_isBackScenarioQuest = arg.isBackScenarioQuest;
			m_isBackHelp = arg.isBackHelp;
			m_isSelectDeckPopup = arg.isSelectDeckPopup;
			// Runs last so every flag and the recommended deck are in place before SetData reads
			// them.
			RaidPrepareSceneInit(arg.data);
		}
	}

	public override void backTo(object[] args)
	{
		base.backTo(args);

		// パラメータ取得
		m_isSelectDeckPopup = true;

		// This rebuilds the screen from the last battle data on return. The return flags keep what
		// startTo was given.
		if(m_battleData != null)
		{
			// Skipped when no battle data was ever stored, for example after a start without
			// arguments.
			RaidPrepareSceneInit(m_battleData);
		}
	}

	protected void RaidPrepareSceneInit( JSON.JsonParse data )
	{
		// On the first visit a tutorial movie plays and the screen build is deferred to the
		// movie's completion callback.
		if(Singleton<SceneManager>.instance.IsTutorial("RaidPrepareScene"))
		{
			MovieChainer mm = MovieManager.NewChain();
			TutorialMovie cutIn = new TutorialMovie(TutorialMovie.TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_MISSION);
			mm.Add(cutIn);
			mm.Play(null, true, delegate()
			{
				RaidPrepareSceneInitBase(data);
			});

			// Called right after Play starts, before the callback runs, so the tutorial is marked
			// as seen even while the movie is still playing.
			Singleton<SceneManager>.instance.LookTutorial("RaidPrepareScene");
		}
		else
		{
			RaidPrepareSceneInitBase(data);
		}
	}
	
	protected void RaidPrepareSceneInitBase( JSON.JsonParse data )
	{
		// Stored first because SetData and SetDeck read m_battleData rather than their argument.
		m_battleData = data;

		// init time-stamp
		float carcTime = data["countdown_time"].ToFloat();
		Singleton<SceneManager>.instance.saveRaidCountdownTime(carcTime);

		// combo_countdown_time is optional; when missing, 0 is saved.
		float ccarcTime = data.Contains("combo_countdown_time")?data["combo_countdown_time"].ToFloat():0f;
		Singleton<SceneManager>.instance.saveRaidComboCountdownTime(ccarcTime);

		// set data
		SetData(m_battleData);
	}
	
	/// <summary>
	/// Fills the whole screen from the battle JSON: background, boss art and stats, deck list,
	/// button modes, combo counts and notices, then opens the deck popup if asked.
	/// </summary>
	private void SetData(JSON.JsonParse data)
	{
		//背景更新
		JSON.JsonParse raidBossMaster = MasterData.Get("raid.raidboss", m_battleData["raidboss_id"].ToInt());
		// A boss with no background always gets the fixed classroom image, even when rare; a rare
		// boss uses rare_background only when that field is set.
		if(string.IsNullOrEmpty(raidBossMaster["background"].ToString()))
		{
			Singleton<SceneManager>.instance.setBackground("Images/Background/back_schoolroom", backgroundType);
		}
		else if(m_battleData["is_rare"].ToBoolean() && !string.IsNullOrEmpty(raidBossMaster["rare_background"].ToString()))
		{
			Singleton<SceneManager>.instance.setBackground(raidBossMaster["rare_background"].ToString(), backgroundType);
		}
		else
		{
			Singleton<SceneManager>.instance.setBackground(raidBossMaster["background"].ToString(), backgroundType);
		}
		
		MCard main_card = MCard.Get(raidBossMaster["card_id"].ToInt());
		boss_card = main_card;
		bossImage.changeId(main_card.Data["charactor_id"].ToString(), false);
		// The pose id is the card's pose times ten plus one, for example pose_id 3 gives "31".
		int pose_id = main_card.Data["pose_id"].ToInt()*10 + 1;
		bossImage.changePoseId(pose_id.ToString(), true);
		
		m_BaseParts.SetText("text_limitTime", Utils.StringUtils.StringForSeconds((int) Singleton<SceneManager>.instance.getRaidTimeLimit()));
		m_BaseParts.SetText("text_bossName", raidBossMaster["name"].ToString());
		m_BaseParts.SetText("text_bossLevel", "Lv." + data["level"].ToString());
		// These fixed labels match the 1.5 parameter factor and 2.0 subject factor used in
		// SetDeck.
		m_BaseParts.SetTextFit("text_attributeBonus", "x1.5");
		m_BaseParts.SetTextFit("text_kamokuBonus", "x2.0");
		
		m_BaseParts.SetText("text_bossHpDefault", data["hp"].ToString() + "/" + data["max_hp"].ToString());
		m_BaseParts.SetBar("bossBar", data["hp"].ToInt(), data["max_hp"].ToInt());
		
		//科目
		m_BaseParts.SetTexture("0_kamokuImg", "Images/Subject/Small/" + boss_card.Charactor.Data["bad_subject_id"].ToInt(), null);
		//属性
		m_BaseParts.SetTexture("0_attributeImg", "Images/ParamType/Large/" + data["param_type"].ToInt(), null);
		
		m_DeckSelectBaseParts.SetTexture("0_kamokuImg", "Images/Subject/Small/" + boss_card.Charactor.Data["bad_subject_id"].ToInt(), null);
		m_DeckSelectBaseParts.SetTexture("0_attributeImg", "Images/ParamType/Large/" + m_battleData["param_type"].ToInt(), null);
		m_DeckSelectBaseParts.SetTextFit("text_attributeBonus", "x1.5");
		m_DeckSelectBaseParts.SetTextFit("text_kamokuBonus", "x2.0");
		
		LWF.Movie nowDeckMarkMC = _deckSelectMarkParts.lwfSearchMovieInstance("nowDeckMarkMC");
		if (nowDeckMarkMC != null){
			nowDeckMarkMC.SetVisible(false);
		}
		
		//デッキ生成.
		int deCnt = Singleton<MUserCore>.instance.CardDeck.PvpDeck.Length;
		// deck_list has one slot per PvP deck; slot 0 takes the recommended cards but keeps the
		// first PvP deck's name.
		deck_list = new MUserDeck.MDeck[deCnt];
		this.deck_list[0] = new MUserDeck.MDeck(m_recommendDeck);
		this.deck_list[0].Name = Singleton<MUserCore>.instance.CardDeck.PvpDeck[0].Name;
		
		// Each deck is built from its source with new MUserDeck.MDeck(...), so later edits to
		// deck_list go through these instances, not the store's entries.
		for(int i=1; i<deCnt; i++){
			deck_list[i] = new MUserDeck.MDeck(Singleton<MUserCore>.instance.CardDeck.PvpDeck[i]);
		}
		
		//行動pt設定.
		MUser user = MUser.Get();
		SetText("text_bp", user.Data["battle_point"].ToInt() + "/" + user.Data["max_battle_point"].ToString());
		SetBar("gaugeMC", user.Data["battle_point"].ToLong(), user.Data["max_battle_point"].ToLong());
		
		//攻撃可能かどうか
		if (!data["is_attacked"].ToBoolean()){	//未戦闘可能.
			m_BtnParts.lwfSearchMovieInstance("startBtnContainer").GotoAndStop("freePt");
			m_BtnParts.ForceExec();
			m_BaseParts.lwfSearchMovieInstance("callHelpBtnMC").SetVisible(false);
			
		}else{
			m_BtnParts.lwfSearchMovieInstance("startBtnContainer").GotoAndStop("normalPt");
			m_BtnParts.ForceExec();
			
			//自分が救助形式か
			if (m_isMyEncount){
				m_BaseParts.lwfSearchMovieInstance("callHelpBtnMC").SetVisible(true);
			}else{
				m_BaseParts.lwfSearchMovieInstance("callHelpBtnMC").SetVisible(false);
			}
		}
		
		//会話バルーン非表示.
		LWF.Movie bonusBalloonMC = m_BaseParts.lwfSearchMovieInstance("bonusBalloonMC");
		// Hidden on every rebuild, with the flag reset so the next bonus tap shows it.
		if (bonusBalloonMC != null){
			bonusBalloonMC.SetVisible(false);
		}
		m_balloonFlag = false;
		
		//コンボ表記
		this.combo_countdown_time = 0f;
		LWF.Movie comboMC = m_BaseParts.lwfSearchMovieInstance("comboMC");
		if (comboMC != null){
			int chain_num = 0;
			// Sized to the history count so it holds every id even if none repeat.
			string[] player_ids = new string[data["histories"].ToList().Count];
			foreach(JSON.JsonParse h in data["histories"].ToList()) {
				string player_id = h["player_id"].ToString();
				bool dup_flag = false;
				// Linear scan over the ids seen so far; for players A, B, A chain_num ends at 2.
				for(int j = 0 ; j < chain_num ; j ++) {
					if(player_ids[j] == player_id) {
						dup_flag = true;
						break;
					}
				}
				if(!dup_flag) {
					player_ids[chain_num++] = player_id;
				}
			}
			GetText errMessage = new GetText("ui_raid_prepare");
			m_BaseParts.SetText("text_comboNum", data["combo_count"].ToString());
			m_BaseParts.SetText("text_chainNum", chain_num + errMessage["MESSAGE_CHAIN_NUM"].ToString());
			
		}
		
		// Uses the committed index, so after backTo the damage shows for the deck chosen before
		// leaving.
		SetDeck(deck_list[current_deck_index]);
		
		
		SetDeckSelect();
		// Pages are built first so the popup opens on a filled list.
		if (m_isSelectDeckPopup){
			ShowDeckSelect();
		}

		// シーン開始時にポップアップを表示
		if (m_encountList == null){
			MC("goHelpBtnMC2").SetVisible(false);
			MC("noticeNewMC").SetVisible(false);
			MC("noticeComboMC").SetVisible(false);
		}else if (m_encountList.Count <= 0){
			MC("goHelpBtnMC2").SetVisible(false);
			MC("noticeNewMC").SetVisible(false);
			MC("noticeComboMC").SetVisible(false);
		}else{
			bool nohelpchk = false;
			bool nocombochk = false;
			// New notice shows if any encounter is not yet attacked; combo notice shows if any has
			// combo_count above zero with combo enabled; the loop stops once both are found.
			foreach(JSON.JsonParse eList in m_encountList){
				if (!nohelpchk){ //救援未実行存在チェック
					if (!eList["is_attacked"].ToBoolean()){
						nohelpchk = true;
					}
				}
				if (!nocombochk){ //コンボ可能チェック
					if (eList["combo_count"].ToInt() > 0 && eList["is_enable_combo"].ToBoolean()) {
						nocombochk = true;
					}
				}
				if (nocombochk && nohelpchk) break;
			}
			
			MC("noticeNewMC").SetVisible(nohelpchk);
			MC("noticeComboMC").SetVisible(nocombochk);
			MC("goHelpBtnMC2").SetVisible(true);
		}
	}
	
	//デッキ設定.
	private void SetDeck(MUserDeck.MDeck deck){
		//デッキ名設定.
		m_DeckChangeBtnParts.SetText("text_deck", deck.Name);
		
		//与ダメ設定.バトルボタン,登場ボタンに設定.
		LWF.Movie battleBtnLmc = m_BtnParts.lwfSearchMovieInstance("startBtnFreePtMC");
		LWF.Movie battleBtnRmc = m_BtnParts.lwfSearchMovieInstance("startBtn20PtMC");
		LWF.Movie battleBtnCmc = m_BtnParts.lwfSearchMovieInstance("startBtn50PtMC");
		
		//ダメージ計算.
		int battle_damage = 0;
		int battle_bonus = 0;

		//補正値参照.
		JSON.JsonParse raidbossMst = MasterData.Get("raid.raidboss", m_battleData["raidboss_id"].ToInt());
		foreach (MPlayerCard card in deck.CardList){
			// Base power is Vit plus half of Chr rounded up, for example Vit 100 and Chr 41 give
			// 121.
			int vit = card.Vit + (int) Mathf.Ceil(card.Chr/2f);
			
			float attrCorrect = 1.0f;
			// A card whose param_type differs from the battle's gets 0.8; a matching one gets 1.5.
			float params_correct = 0.8f;
			float kamoku_correct = 1.0f;
			
			//属性補正.
			if (boss_card.Charactor.Data["element_id"].ToInt() == card.Charactor.Data["element_id"].ToInt()) {
				attrCorrect = 1.1f;
			}
			if (boss_card.Charactor.Data["bad_subject_id"].ToInt() == card.Charactor.Data["good_subject_id"].ToInt()) {
				kamoku_correct = 2.0f;
			}
			if (m_battleData["param_type"].ToInt() == card.Card.Data["param_type"].ToInt()) {
				params_correct = 1.5f;
			}
			
			float defense_correct = 1.0f;
			if(m_battleData["is_rare"].ToBoolean()) {
				// Defense is stored in ten-thousandths, so 10000 gives a factor of 1.0; rare
				// bosses use rare_defense.
				defense_correct = raidbossMst["rare_defense"].ToFloat()/10000f;
			} else {
				defense_correct = raidbossMst["defense"].ToFloat()/10000f;
			}
			// Worked case: base 121, defense 1.0, same element 1.1, other param 0.8, no subject
			// match 1.0 gives 106.48, raised to 107.
			int damage = (int) Mathf.Ceil(vit * defense_correct * attrCorrect * params_correct * kamoku_correct);
			battle_damage += damage;
			// Bonus per card can be negative (107 - 121 = -14 above); cards offset one another and
			// only the total is clamped at zero.
			battle_bonus += damage - vit;
		}
		if(battle_bonus < 0) battle_bonus = 0;

		if(battleBtnLmc != null){
			SetText(battleBtnLmc, "text_damage", battle_damage);
			SetText(battleBtnLmc, "text_bonus", battle_bonus);
			float scale = 1.0f;
			battleBtnLmc.ScaleTo(scale, scale);
		}
		if(battleBtnRmc != null){
			SetText(battleBtnRmc, "text_damage", battle_damage);
			SetText(battleBtnRmc, "text_bonus", battle_bonus);
			float scale = 1.0f;
			battleBtnRmc.ScaleTo(scale, scale);
		}
		if(battleBtnCmc != null){
			// The 50 point button shows three times the damage and bonus of the other two.
			SetText(battleBtnCmc, "text_damage", (battle_damage*3).ToString());
			SetText(battleBtnCmc, "text_bonus", battle_bonus*3);
			float scale = 1.0f;
			battleBtnCmc.ScaleTo(scale, scale);
		}
		
		//救援ボタン設定.
		if (MC("callHelpBtnMC") != null){
			float scale = 1.0f;
			MC("callHelpBtnMC").ScaleTo(scale, scale);
		}
		
		//履歴ボタン設定
		if ( MC("recoredBtnMC") != null){
			float scale = 1.0f;
			MC("recoredBtnMC").ScaleTo(scale, scale);
		}
	}
	
	
	//デッキ選択設定.
	private void SetDeckSelect(){
		
		// The callback renders one page per deck: slot j shows deck[j + 1], slots 1 to 9, and
		// empty slots are hidden.
		this.deckScrollParts = ScrollParts.setScroll(this.deckScrollArea, this.deck_list, delegate(MUserDeck.MDeck deck, UIParts parts) {
			LWFParts lwfParts = parts as LWFParts;
			if(lwfParts == null)
				return;
			
			//ユーザーデッキ情報更新.
			m_DeckSelectFrameParts.SetText("text_deck", deck.Name);
			for(int j = 0; j < 9; j++) {
				int i = j + 1;
				MPlayerCard playerCard = deck[i];
				LWF.Movie card_mc = lwfParts.lwfSearchMovieInstance(string.Format("small_cardSetMC{0}", i));
				if(playerCard != null) {
					card_mc.SetVisible(true);
					lwfParts.SetTexture("0_itemImg", playerCard.GetThumbnailPath(ImageSize.Small), card_mc);
					LWF.Movie bonusMc = card_mc.SearchMovieInstance("bonusNumMC", true);
					if(bonusMc != null) {
						bool paramChk = playerCard.Card.Data["param_type"].ToInt() == m_battleData["param_type"].ToInt();
						bool kamokuChk = playerCard.Charactor.Data["good_subject_id"].ToInt() == boss_card.Charactor.Data["bad_subject_id"].ToInt();
						bonusMc.SetVisible(true);
						// Bonus mark frames: 3 when both param type and subject match, 1 for param
						// type only, 2 for subject only; hidden otherwise.
						if(paramChk && kamokuChk) {
							bonusMc.GotoAndStop(3);
						} else if(paramChk) {
							bonusMc.GotoAndStop(1);
						} else if(kamokuChk) {
							bonusMc.GotoAndStop(2);
						} else {
							bonusMc.SetVisible(false);
						}
					}
				} else {
					card_mc.SetVisible(false);
				}
			}
		}) as RaidPrepareScrollParts;
		
		// UI_swipeイベント拾うため
		this.deckScrollParts.SetScrollStartCallback(SelectDeck);
		
		//デッキ番号をセット
		this.deckScrollParts.SetIndex(this.current_deck_index);
	}
	
	//デッキ選択可能.
	private void SelectDeck(int index) {
		// Refreshes the popup header, marks, stat totals and arrow visibility for the given page;
		// it does not change current_deck_index.
		MUserDeck.MDeck deck = this.deck_list[index];
		
		//選択デッキ名設定.
		m_DeckSelectFrameParts.SetText("text_deck", deck.Name);
		
		//デッキ切り替え用MC.
		LWF.Movie deckChangeMc = m_DeckSelectFrameParts.lwfSearchMovieInstance("deckChangeMC");
		if(deckChangeMc != null){
			deckChangeMc.GotoAndStop(deck.DeckIndex);
		}
		
		//デッキ切り替えセレクトMC.
		LWF.Movie selectDeckMarkMc = _deckSelectMarkParts.lwfSearchMovieInstance("selectDeckMarkMC");
		if (selectDeckMarkMc != null){
			selectDeckMarkMc.GotoAndStop(deck.DeckIndex);
		}
		
		//合計ステータス計算.
		m_DeckSelectBaseParts.SetText("text_totalSports", string.Format("{0}", deck.Vit));
		m_DeckSelectBaseParts.SetText("text_totalKnowledge", string.Format("{0}", deck.Int));
		m_DeckSelectBaseParts.SetText("text_totalSense",  string.Format("{0}", deck.Chr));
		
		LWF.Movie deckChangeL2Btn = m_DeckSelectFrameParts.lwfSearchMovieInstance("deckChangeL2BtnMC");
		if(deckChangeL2Btn != null){
			// The left arrow shows on any page but the first, the right arrow on any page but the
			// last; with one deck both stay hidden.
			deckChangeL2Btn.SetVisible(index > 0);
		}	
		LWF.Movie deckChangeR2Btn = m_DeckSelectFrameParts.lwfSearchMovieInstance("deckChangeR2BtnMC");
		if(deckChangeR2Btn != null){
			deckChangeR2Btn.SetVisible(index < this.deck_list.Length - 1);
		}
	}
	
	//デッキ選択表示.
	private void ShowDeckSelect(){
		// Moves the scroll and header back to the committed deck before opening, so pages browsed
		// and not confirmed are dropped.
		this.deckScrollParts.SetIndex(this.current_deck_index);
		this.SelectDeck(this.current_deck_index);
		Singleton<PopupManager>.instance.show("Popup.deckSelect");
	}

	/// <summary>
	/// UIReceiver members; this scene supplies no delegate receiver and nothing to reset.
	/// </summary>
	public GameObject getDelegateUIReceiver(){
		return null;
	}
	
	private void Update()
	{
		// ユーザ情報を取得
		MUser user = MUser.Get();
		// The BP text and bar are redrawn only when the user data reports a change; both timers
		// are redrawn every frame.
		if(user.IsModified())
		{
			// バープログレスバー更新
			SetText("text_bp", user.Data["battle_point"].ToString() + "/" + user.Data["max_battle_point"].ToString());
			SetBar("gaugeMC", user.Data["battle_point"].ToLong(), user.Data["max_battle_point"].ToLong());
		}

		// 残り時間
		SetText("text_limitTime", Utils.StringUtils.StringForSeconds((int) Singleton<SceneManager>.instance.getRaidTimeLimit()));
		SetText("text_comboChanceTime", Utils.StringUtils.StringForSeconds((int) Singleton<SceneManager>.instance.getRaidComboTimeLimit()));
	}

	public void UIReceiverReset(){}
	
	//頑張るボタン処理.
	private void e_startFreePtBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) return;
		
		// Only single taps and long presses get past the check above.
		Singleton<LWFManager>.instance.SetPushedButton();
		
		LWF.Movie battleBtnLmc = MC("startBtnFreePtMC");
		battleBtnLmc.ScaleTo(1.05f, 1.05f);
		
		//ボタン処理.
		//バトル前認証
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.post(string.Format("/api/raid/attack/{0}/{1}/", m_battleData["encounter_id"].ToString(), m_battleData["id"].ToString()));
		request.SetData("consume", 0);
		request.SetData("deck_name", this.deck_list[ this.current_deck_index ].Type);

		MovieChainer mm = MovieManager.NewChain();
		// Cut-in movies delivered with the response are queued in this chainer for the battle
		// scene.
		request.CutinReceiver(delegate (string key, AbstractMovie movie)
		                      {
			mm.Add(movie);
		});

		request.Send((response) => {

			MC("startBtnFreePtMC").ScaleTo(1.0f, 1.0f);
			
			JSON.JsonParse data = response.data;
			// Checks run in order and the first true flag wins: is_timeout, already_downed,
			// already_timeup; this handler has no empty_bp branch, unlike the 20 and 50 point
			// ones.
			if(data["is_timeout"].ToBoolean())
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				var mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_TIMEOUT"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					// After the popup closes, a start that came through the help list returns
					// there and any other start goes home.
					if(m_isBackHelp) // 救援依頼経由での開始の場合は救援依頼画面へ
						Singleton<SceneManager>.instance.changeScene("raidGoHelp");
					else // それ以外はホームへ
						Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
			}
			else if(data["already_downed"].ToBoolean())
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				var mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_DOWNED"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					if(m_isBackHelp) // 救援依頼経由での開始の場合は救援依頼画面へ
						Singleton<SceneManager>.instance.changeScene("raidGoHelp");
					else // それ以外はホームへ
						Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
			}
			else if(data["already_timeup"].ToBoolean())
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				var mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_TIMEUP"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					if(m_isBackHelp) // 救援依頼経由での開始の場合は救援依頼画面へ
						Singleton<SceneManager>.instance.changeScene("raidGoHelp");
					else // それ以外はホームへ
						Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
			}
			else
			{
				// The battle scene gets the response data, two empty strings, the chainer only
				// when it holds movies, and both return flags.
				Singleton<SceneManager>.instance.changeScene("raidBattle", new object[]{ response.data, "", "", mm.MovieListCount > 0 ? mm : null, m_isBackScenarioQuest, m_isBackHelp }, true, true);
				// An empty chainer is not passed on, so it is destroyed here.
				if(mm.MovieListCount == 0)
				{
					GameObject.Destroy(mm.gameObject);
					mm = null;
				}
			}
		}, null);
	}
	
	//頑張るボタン処理.
	private void e_start20PtBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		LWF.Movie battleBtnLmc = MC("startBtn20PtMC");
		battleBtnLmc.ScaleTo(1.05f, 1.05f);
		
		//ボタン処理.
		//バトル前認証
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.post(string.Format("/api/raid/attack/{0}/{1}/", m_battleData["encounter_id"].ToString(), m_battleData["id"].ToString()));
		request.SetData("consume", 20);
		request.SetData("deck_name", this.deck_list[ this.current_deck_index ].Type);

		MovieChainer mm = MovieManager.NewChain();
		request.CutinReceiver(delegate (string key, AbstractMovie movie)
		                      {
			mm.Add(movie);
		});
		
		request.Send((response) => {
			LWF.Movie battleBtnCmc = MC("startBtn20PtMC");
			battleBtnCmc.ScaleTo(1.0f, 1.0f);
			
			JSON.JsonParse data = response.data;
			if(data["is_timeout"].ToBoolean())
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				var mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_TIMEOUT"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					if(m_isBackHelp) // 救援依頼経由での開始の場合は救援依頼画面へ
						Singleton<SceneManager>.instance.changeScene("raidGoHelp");
					else // それ以外はホームへ
						Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
			}
			else if(data["already_downed"].ToBoolean())
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				var mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_DOWNED"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					if(m_isBackHelp) // 救援依頼経由での開始の場合は救援依頼画面へ
						Singleton<SceneManager>.instance.changeScene("raidGoHelp");
					else // それ以外はホームへ
						Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
			}
			else if(data["already_timeup"].ToBoolean())
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				var mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_TIMEUP"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					if(m_isBackHelp) // 救援依頼経由での開始の場合は救援依頼画面へ
						Singleton<SceneManager>.instance.changeScene("raidGoHelp");
					else // それ以外はホームへ
						Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
			}
			//BP不足.
			else if(data["empty_bp"].ToBoolean() )
			{
				// The queued cut-ins are destroyed because the battle is not entered.
				GameObject.Destroy(mm.gameObject);
				mm = null;
				Singleton<PopupManager>.instance.showRecoveryBpPopup();
			}
			else
			{						
				Singleton<SceneManager>.instance.changeScene("raidBattle", new object[]{ response.data, "", "", mm.MovieListCount > 0 ? mm : null, m_isBackScenarioQuest, m_isBackHelp }, true, true);
				if(mm.MovieListCount == 0)
				{
					GameObject.Destroy(mm.gameObject);
					mm = null;
				}
			}
			
		}, null);
	}
	
	//頑張るボタン処理.
	private void e_start50PtBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		LWF.Movie battleBtnCmc = MC("startBtn50PtMC");
		battleBtnCmc.ScaleTo(1.05f, 1.05f);
		
		//ボタン処理.
		//バトル前認証
		HTTP.RequestMessage request = null;
		request = HTTP.RequestManager.API.post(string.Format("/api/raid/attack/{0}/{1}/", m_battleData["encounter_id"].ToString(), m_battleData["id"].ToString()));
		request.SetData("consume", 50);
		request.SetData("deck_name", this.deck_list[ this.current_deck_index ].Type);

		MovieChainer mm = MovieManager.NewChain();
		request.CutinReceiver(delegate (string key, AbstractMovie movie)
		                      {
			mm.Add(movie);
		});
		
		request.Send((response) => {
			MC("startBtn50PtMC").ScaleTo(1.0f, 1.0f);
			
			JSON.JsonParse data = response.data;
			if(data["is_timeout"].ToBoolean())
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				var mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_TIMEOUT"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					if(m_isBackHelp) // 救援依頼経由での開始の場合は救援依頼画面へ
						Singleton<SceneManager>.instance.changeScene("raidGoHelp");
					else // それ以外はホームへ
						Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
			}
			else if(data["already_downed"].ToBoolean())
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				var mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_DOWNED"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					if(m_isBackHelp) // 救援依頼経由での開始の場合は救援依頼画面へ
						Singleton<SceneManager>.instance.changeScene("raidGoHelp");
					else // それ以外はホームへ
						Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
			}
			else if(data["already_timeup"].ToBoolean())
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				var mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_TIMEUP"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					if(m_isBackHelp) // 救援依頼経由での開始の場合は救援依頼画面へ
						Singleton<SceneManager>.instance.changeScene("raidGoHelp");
					else // それ以外はホームへ
						Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
			}
			//BP不足.
			else if(data["empty_bp"].ToBoolean() )
			{
				GameObject.Destroy(mm.gameObject);
				mm = null;
				Singleton<PopupManager>.instance.showRecoveryBpPopup();
			}
			else
			{						
				Singleton<SceneManager>.instance.changeScene("raidBattle", new object[]{ response.data, "", "", mm.MovieListCount > 0 ? mm : null, m_isBackScenarioQuest, m_isBackHelp }, true, true);
				if(mm.MovieListCount == 0)
				{
					GameObject.Destroy(mm.gameObject);
					mm = null;
				}
			}
			
		}, null);
	}
	
	//救援要請ボタン押下.
	private void e_callHelpBT(UIEvent ev){
		// Requests help for this battle and moves to the help screen with all results of the bulk
		// request.
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) return;
		
		LWF.Movie helpBtnMc = MC("callHelpBtnMC");
		helpBtnMc.ScaleTo(1.1f, 1.1f);
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		HTTP.BulkRequest api = HTTP.RequestManager.API.bulk();
		// The "callrescue" tag on this post matches the first segment of the path given as
		// player_list to the status call below.
		api.AddPost(string.Format("/api/raid/callrescue/{0}/", m_battleData["id"].ToString()), null, null, "callrescue");
		api.AddPost("/api/player/status/", new Hashtable{
			{"player_list", "$.callrescue.rescue_player_list.*"}
		}, null, null);
		
		api.Send((response) => {
			// A timed-out battle always goes home after the popup, whatever m_isBackHelp says, and
			// the button keeps its enlarged scale.
			if(response.data["results"][0]["is_timeout"].ToBoolean()) {
				GetText mes = new GetText("ui_raid_prepare");
				Singleton<PopupManager>.instance.showPopup(mes["MESSAGE_ALREADY_TIMEOUT"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, delegate(string name, PopupParts popup){
					popup.hide();
					Singleton<SceneManager>.instance.changeScene("userHome", null, true);
				}, null);
				return;
			}
			MC("callHelpBtnMC").ScaleTo(1.0f, 1.0f);
			Singleton<SceneManager>.instance.changeScene("raidCallHelp", new object[]{ response.data["results"] });
			
		}, null);
	}
	
	//引き続きクエストで有効秘石選択へ進む.
	private void e_continueQuestBT(UIEvent ev){
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// Leaves to the scenario selection scene with no arguments.
		Singleton<SceneManager>.instance.changeScene("scenarioSelect");
	}
	
	//履歴ボタン.
	private void e_recoredBT(UIEvent ev){
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) return;
		
		LWF.Movie recoredBtn = MC("recoredBtnMC");
		
		recoredBtn.ScaleTo(1.1f, 1.1f);
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		//バトル参加者を抽出.
		List<string> player_list = new List<string>();
		// Every history entry is added, so a player who attacked twice appears twice in the
		// request.
		foreach (JSON.JsonParse he in m_battleData["histories"])	{
			player_list.Add(he["player_id"].ToString());
		}
		
		HTTP.RequestMessage send_data = HTTP.RequestManager.API.post("/api/player/status/");
		send_data.SetData("player_list", player_list);
		send_data.Send((response) => {
			MC("recoredBtnMC").ScaleTo(1.0f, 1.0f);
			
			// The record scene gets the battle JSON and the player status response.
			Singleton<SceneManager>.instance.changeScene("raidRecordDetail", new object[]{ m_battleData, response.data });
		}, null);
	}
	
	//デッキチェンジ右ボタン.
	private void e_deckChangeRBT(UIEvent ev){
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		// The right button calls moveLeft and the left one calls moveRight on the scroll; either
		// way SelectDeck runs through the scroll start callback.
		this.deckScrollParts.moveLeft();
	}
	//デッキチェンジ左ボタン
	private void e_deckChangeLBT(UIEvent ev){
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		this.deckScrollParts.moveRight();
	}
	
	//救援要請ページへ
	private void e_goHelpBT(UIEvent ev){
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("raidGoHelp");
	}
	
	//ボーナスチェック.
	private void e_checkBonusBT(UIEvent ev){
		// Unlike the other handlers there is no tap type check, so any event on this button flips
		// the balloon.
		Singleton<LWFManager>.instance.SetPushedButton();
		
		LWF.Movie bonusBalloonMC = m_BaseParts.lwfSearchMovieInstance("bonusBalloonMC");
		if (bonusBalloonMC != null){
			if (m_balloonFlag){
				m_balloonFlag = false;
			}else{
				m_balloonFlag = true;
			}
			bonusBalloonMC.SetVisible(m_balloonFlag);
		}
	}
	
	//デッキ変更.
	private void e_changeDeckBT(UIEvent ev){
		// Reopens the popup on the committed deck.
		Singleton<LWFManager>.instance.SetPushedButton();
		ShowDeckSelect();
	}
	
	//デッキ選択キャンセルボタン.
	private void e_cancelBT(UIEvent ev){
		
	}
	
	/**
	 * デッキ選択OKボタン.
	 * @param ev
	 */
	private void e_okBT(UIEvent ev){
		// Commits the page in view and recomputes the start button damage for it; later attacks
		// send this deck's Type.
		this.current_deck_index = this.deckScrollParts.getCurrentPage();
		SetDeck(deck_list[ this.current_deck_index ]);
	}
}
