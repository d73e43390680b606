/*
 * Shows the result of a PvP battle from a parsed JSON response, which startTo passes in with the
 * player's deck name. PvpResultSceneInit fills the screen in one pass: win or lose, favorite
 * characters, win-streak bonus, rewards, both players' names and nine card slots. It then builds
 * skill lists for each side and, when an intimacy bonus applies, growth data for each card, which
 * it shows in a popup. The lists are kept in fields so the tap handlers can reopen the skill and
 * growth popups later. Init must run before startTo, because it finds the favorite character
 * parts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvpResultScene : SceneBase, UIReceiver
{
	/// <summary>
	/// Index 0 is the center slot, 1 the left and 2 the right; PvpResultSceneInit maps favorite
	/// numbers 1–3 onto these indexes.
	/// </summary>
	private CharactorParts[] favoriteParts = new CharactorParts[3];
	private GetText _unitDict;

	public override void Init(){
		base.Init ();
		// Unit labels here are appended to the point and money amounts.
		_unitDict = new GetText ("label_unit");

		//お気に入り表示
		favoriteParts [0] = GameObject.Find ("pvpResult/favorite_center").GetComponent<CharactorParts> ();
		favoriteParts [1] = GameObject.Find ("pvpResult/favorite_left").GetComponent<CharactorParts> ();
		favoriteParts [2] = GameObject.Find ("pvpResult/favorite_right").GetComponent<CharactorParts> ();
	}

	public override void startTo(object[] args)
	{
		base.startTo( args );
		// args[0] must be the JSON result and args[1] the deck name; any other types make these
		// casts throw InvalidCastException.
		PvpResultSceneInit ((JSON.JsonParse)args [0], (string)args [1]);
	}

	public override void backTo(object[] args){
		base.backTo (args);
		Singleton<SceneManager>.instance.switchBackground(this.backgroundType);
		// Going back skips this screen and returns straight to "pvpTop".
		Singleton<SceneManager>.instance.changeScene ("pvpTop", null, false, false, false);
	}

	// 必殺技リスト表示用構造体
	public struct ChainListData
	{
		public string name;			// 必殺技名称
		public string description;	// 効果説明
		public string condition;	// 条件説明

		// コンストラクタ
		public ChainListData( string skill_name, string skill_description, string skill_condition) {
			name			= skill_name;
			description		= skill_description;
			condition		= skill_condition;
		}
	}

	// リザルト画面参照用ファイルから取得した必殺技情報リスト
	// 1つの要素は1枠分、つまり必殺技ボーナスがあるものだけリストに格納
	private List<ChainListData> mySkillList;
	private List<ChainListData> enemySkillList;

	// 成長カード情報リスト
	private List<GrowUpListData> m_growUpCharaList;

	/// <summary>
	/// Before and after gauge values for one card, so the growth popup can show the change; the
	/// *_grow_per values are worked out in PvpResultSceneInit.
	/// </summary>
	public struct GrowUpListData
	{
		public string name;								// 名称
		public int level_id;							// レベル
		public int level_gauge_rate_before;				// レベルゲージ前
		public int level_gauge_rate;					// レベルゲージ
		public int level_grow_per;						// レベル成長割合
		public bool isLevelUp;							// レベルアップしたか
		public int rank_id;								// ランク
		public int rank_gauge_rate_bofore;				// ランクゲージ割合前
		public int rank_gauge_rate;						// ランクゲージ割合
		public int rank_grow_per;						// ランク上昇割合
		public bool isRankUp;							// ランクアップしたか
		public string chara_thumbnail_img_path;			// サムネ画像パス

		// コンストラクタ
		public GrowUpListData(
			string			grow_name,						// 名称
			int				grow_level,						// レベル
			int				grow_level_gauge_rate_before,	// レベルゲージ前
			int				grow_level_gauge_rate,			// レベルゲージ
			int				grow_level_grow_per,			// レベル成長割合
			bool			isGrowLevelUp,					// レベルアップしたか
			int				grow_rank,						// ランク
			int				grow_rank_gauge_rate_before,	// ランクゲージ割合前
			int				grow_rank_gauge_rate,			// ランクゲージ割合
			int				grow_rank_per,					// ランク上昇割合
			bool			isGrowRankUp,					// ランクアップしたか
			string			grow_thumbnail_path					// サムネ画像パス
		)
		{
			name								= grow_name;
			level_id							= grow_level;
			level_gauge_rate_before				= grow_level_gauge_rate_before;
			level_gauge_rate					= grow_level_gauge_rate;
			level_grow_per						= grow_level_grow_per;
			isLevelUp							= isGrowLevelUp;
			rank_id								= grow_rank;
			rank_gauge_rate_bofore				= grow_rank_gauge_rate_before;
			rank_gauge_rate						= grow_rank_gauge_rate;
			rank_grow_per						= grow_rank_per;
			isRankUp							= isGrowRankUp;
			chara_thumbnail_img_path			= grow_thumbnail_path;
		}
	}



	private JSON.JsonParse chainBonus;
	private JSON.JsonParse actorSkill;
	private void PvpResultSceneInit(JSON.JsonParse data, string deck_name){
		chainBonus = data ["chain_bonus"];
		actorSkill = data ["actor_skill_list"];

		Singleton<SceneManager>.instance.switchBackground(this.backgroundType);

		LWF.Movie resultTxtMC = MC ("resultTxtMC", null);
		// Picks the "win" or "lose" frame of the result text movie from battle_result.is_win.
		if( data["battle_result"]["is_win"].ToBoolean() ){
			resultTxtMC.GotoAndStop ("win");
		}else{
			resultTxtMC.GotoAndStop ("lose");
		}

		//パフォーマンス画面
		MUserDeck.MFavorite favoriteData =
			Singleton<MUserCore> .instance.CardDeck.Favorite;
		// Favorites are numbered 1–3, so index i−1 selects the part. An empty favorite leaves its
		// part unchanged, and every shown favorite gets pose "11".
		for (int i = 1; i <= 3; i++) {
			MCharactor favoCharData = favoriteData [i];
			if (favoCharData != null) {
				int id = favoCharData.pk;
				favoriteParts [i - 1].changeId (id.ToString (), false);
				favoriteParts [i - 1].changePoseId ("11", true);
			}
		}

		LWF.Movie keepWinNumMC2 = MC ("keepWinNumMC2", null);
		if (keepWinNumMC2 != null) {
			// The streak panel is shown only when bonus_point is above zero.
			if( data["bonus_point"].ToInt() > 0 ){
				keepWinNumMC2.SetVisible( true );
				int num = data["successive_victories"].ToInt();
				// The streak count is capped for display: 14 straight wins shows as 10.
				if( num > 10 ){
					num = 10;
				}
				this.SetTextFit (keepWinNumMC2, "text_keepWinNum", num);
				this.SetTextFit (keepWinNumMC2, "text_bonusPoint", "+" + data["bonus_point"].ToString());
			}else{
				keepWinNumMC2.SetVisible( false );
			}
		}
	
		// The amount and the unit are joined as text, e.g. 1200 followed by the UNIT_POINT label.
		this.SetText("text_pt", data ["battle_result"] ["reward"] ["battle_point"].ToInt () + _unitDict ["UNIT_POINT"].ToString ());
		this.SetText ("text_yen", data ["battle_result"] ["reward"] ["money"].ToInt () + _unitDict["UNIT_YEN"].ToString ());

		GetText textDict = new GetText ("ui_pvp");

		//自分の情報
		this.SetText("text_playerClassName", deck_name);
		this.SetTextFit("text_playerName", data["attacker"]["name"].ToString());
		this.SetText("text_playerLv", textDict["LEVEL"].Trans(new Hashtable{
			{"level", data["attacker"]["level"].ToString()}
		}));

		Dictionary<int, MPlayerCard> attackCardList = new Dictionary<int, MPlayerCard> ();
		foreach (KeyValuePair<string, JSON.JsonParse> kv in data["attacker"] ["deck_card_list"].Items) {
			// Keys of deck_card_list are slot numbers as strings; a key that is not numeric makes
			// int.Parse throw FormatException.
			attackCardList.Add (int.Parse (kv.Key), new MPlayerCard (kv.Value));
		}
		// Card slots 1–9 match the movies p_cardImg1..9; a slot with no card is hidden.
		for (int i = 1; i <= 9; i++) {
			LWF.Movie cardImgMC = MC ("p_cardImg"+i, null);
			if (attackCardList.ContainsKey(i)) {
				cardImgMC.SetVisible (true);
				this.SetTexture("0_itemImg", attackCardList[i].GetThumbnailPath(ImageSize.Small), "PvpResult",cardImgMC);
			} else {
				cardImgMC.SetVisible (false);
			}
		}

		//敵の情報
		this.SetText("text_rivalClassName", data["defender"]["deck_name"].ToString());
		this.SetTextFit("text_rivalName", data["defender"]["name"].ToString());
		this.SetText("text_rivalLv", textDict["LEVEL"].Trans(new Hashtable{
			{"level", data["defender"]["level"].ToString()}
		}));

		Dictionary<int, MPlayerCard> defenceCardList= new Dictionary<int, MPlayerCard> ();
		foreach (KeyValuePair<string, JSON.JsonParse> kv in data["defender"] ["deck_card_list"].Items) {
			defenceCardList.Add (int.Parse (kv.Key), new MPlayerCard (kv.Value));
		}
		// The rival's cards fill e_cardImg1..9 in the same way.
		for (int i = 1; i <= 9; i++) {
			LWF.Movie cardImgMC = MC ("e_cardImg"+i, null);
			if (defenceCardList.ContainsKey(i)) {
				cardImgMC.SetVisible (true);
				this.SetTexture("0_itemImg", defenceCardList[i].GetThumbnailPath(ImageSize.Small), "PvpResult",cardImgMC);
			} else {
				cardImgMC.SetVisible (false);
			}
		}

		// 必殺表示生成
		mySkillList			= new List<ChainListData>();
		enemySkillList		= new List<ChainListData>();

		// Each chain bonus entry holds its bonuses at index 0. A bonus goes to the player's list
		// when the side of its first target is 1, and to the rival's list for any other side.
		// Bonuses with no targets are left out.
		foreach( JSON.JsonParse param in chainBonus )
		{
			for( int i=0; i<param[0].Count; ++i )
			{
				JSON.JsonParse json = param[0][i];

				ChainBonus chain = new ChainBonus( json );
				if( chain.targetList.Count > 0 )
				{
					int side = BattleSkillCommon.GetTargetSide( chain.targetList[0] );
					if( side == 1 )
					{
						mySkillList.Add( new ChainListData(json["name"].ToString(), json["description"].ToString(), json["condition"].ToString()));
					}
					else
					{
						enemySkillList.Add( new ChainListData(json["name"].ToString(), json["description"].ToString(), json["condition"].ToString()));
					}
				}
			}
		}
		
		// The side and slot come from the skill's first invoker. Skills with an empty effect list
		// are skipped.
		foreach( JSON.JsonParse json in actorSkill )
		{
			int side = json[1].ToInt ();
			int pos = json[2].ToInt ();
			ActorSkill skill = new ActorSkill( json[0] );
			if(skill.effectList.Count > 0 ){
				int targetSide = BattleSkillCommon.GetTargetSide( skill.invocaterList[0] );
				int targetPosition = BattleSkillCommon.GetTargetPosition( skill.invocaterList[0] );
				if( targetSide == 1 ){
					// The invoker's position is used as the slot key into the deck dictionary
					// built above, and the skill text comes from master data by the card's pk. The
					// condition line is the CARDSKILL_RULE text with the card's name filled in.
					JSON.JsonParse item = MasterData.Get ("cardskill.cardskill", attackCardList [targetPosition].Card.pk);
					mySkillList.Add( new ChainListData( item["name"].ToString(), item["n_text"].ToString(), textDict["CARDSKILL_RULE"].Trans(new Hashtable{
						{"chara", attackCardList[targetPosition].Name},
					})));
				}else {
					JSON.JsonParse item = MasterData.Get ("cardskill.cardskill", defenceCardList [targetPosition].Card.pk);
					
					enemySkillList.Add( new ChainListData( item["name"].ToString(), item["n_text"].ToString(), textDict["CARDSKILL_RULE"].Trans(new Hashtable{
						{"chara", defenceCardList[targetPosition].Name},
					})));
				}
			}
		}

		// Created even when there is no intimacy bonus, so e_resultLoveBT always has a list to
		// pass, which may be empty.
		m_growUpCharaList = new List<GrowUpListData>();

		// 愛着度上昇
		bool isGrowBonus = data["is_intimacy_bonus"].ToBoolean();
		LWF.Movie resultLoveBtnMC = MC( "resultLoveBtnMC", null );
		resultLoveBtnMC.SetVisible( isGrowBonus );
		if( isGrowBonus ){
			// ポップアップ用文言設定（タイトル）
			LWFParts parts = GetLWFParts( "PopUpBase_GrowUp" );
			if(parts != null){
				parts.SetText( "text_popUpTitle", textDict ["GROW_POPUP_TITLE"].ToString());
			}

			// With bonuses left, the note shows the remaining count; at zero or below, it shows
			// the end text.
			if( data["intimacy_bonus_rest_count"].ToInt() > 0 ){
				// ボタン上NOTE文言設定（残り何枚）
				this.SetText ("text_note",
				              textDict["GROW_NOTE_REST_COUNT"].Trans(new Hashtable{
					{ "count", data["intimacy_bonus_rest_count"].ToString() }
				}));
			}else{
				// ボタン上NOTE文言設定（これ以上成長の余地なし）
				this.SetText ("text_note",
				              textDict["GROW_NOTE_END"].ToString());
			}

			// ポップアップ用文言設定（カード成長情報）
			JSON.JsonParse beforeCardList = data["attacker"]["deck_card_list"];
			JSON.JsonParse beforeTargetCardList = data["attacker"]["after_deck_card_list"];
			for( int i = 0; i < 9; ++i ){
				if(beforeCardList.Contains((i + 1).ToString())){
					JSON.JsonParse beforeCardData = beforeCardList[(i + 1).ToString()];
					JSON.JsonParse afterCardData   = beforeTargetCardList[(i + 1).ToString()];
					MCard cardMaster = MCard.Get (beforeCardData ["card_id"].ToInt ());

					string grow_name = cardMaster.Name;
					// The thumbnail uses the rank from before the growth.
					string grow_thumbnail_path = cardMaster.GetThumbnailPath (ImageSize.Small, beforeCardData ["rank_id"].ToInt ()); 

					int grow_level							= afterCardData ["level"].ToInt();
					int grow_level_up_num					= grow_level - beforeCardData["level"].ToInt();
					int grow_level_gauge_rate_before		= beforeCardData ["exp_progress"].ToInt ();
					int grow_level_gauge_rate				= afterCardData["exp_progress"].ToInt();
					// This is the level gauge gain in percent, counting 100 for each level gained.
					// Example: level 5 at 80% becomes level 6 at 30%, giving 30 − 80 + 1×100 = 50.
					int grow_level_grow_per					= grow_level_gauge_rate - beforeCardData ["exp_progress"].ToInt () + grow_level_up_num * 100 ;

					int grow_rank							= afterCardData ["rank_id"].ToInt();
					int grow_rank_up_num					= grow_rank - beforeCardData["rank_id"].ToInt();
					int grow_rank_gauge_rate_before			= beforeCardData ["rank_progress"].ToInt ();
					int grow_rank_gauge_rate				= afterCardData ["rank_progress"].ToInt();
					// Rank growth is the change in rank_experience_constant, not in the rank
					// progress gauge.
					int grow_rank_per						= afterCardData["rank_experience_constant"].ToInt() - beforeCardData ["rank_experience_constant"].ToInt ();

					GrowUpListData item = new GrowUpListData( grow_name,
					                                         grow_level,
					                                         grow_level_gauge_rate_before,
					                                         grow_level_gauge_rate,
					                                         grow_level_grow_per,
					                                         grow_level_up_num > 0,
					                                         grow_rank,
					                                         grow_rank_gauge_rate_before,
					                                         grow_rank_gauge_rate,
					                                         grow_rank_per,
					                                         grow_rank_up_num > 0,
					                                         grow_thumbnail_path
					                                         );


					m_growUpCharaList.Add( item );
				}
			}

			// The growth popup opens on its own only when at least one card was processed; after
			// that, the button reopens it.
			if(m_growUpCharaList.Count > 0){
				PopupParts popup = Singleton<PopupManager>.instance.show ("Popup.pvpPopUpBase_GrowUp", null);
				
				PvpPopupGrowUp skill = popup.gameObject.GetComponentInChildren<PvpPopupGrowUp> ();
				if(skill != null){
					skill.setList (m_growUpCharaList);
				}
			}
		}
	}


	public GameObject getDelegateUIReceiver() {return null;}
	public void UIReceiverReset(){}
	void e_playerCheckSkillBT(UIEvent ev)
	{
		// Only a single tap or a long press opens the popup; other event kinds return at once.
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) {
			return;
		}

		// The button is marked as pushed before the popup is shown; every button handler below
		// does the same.
		Singleton<LWFManager>.instance.SetPushedButton();
		PopupParts popup = Singleton<PopupManager>.instance.show ("Popup.pvpPopUpPvpSkill", null);

		PvpPopupSkill skill = popup.gameObject.GetComponentInChildren<PvpPopupSkill> ();
		if(skill != null){
			// Passes the list built in PvpResultSceneInit, so Init's data must already be loaded.
			skill.setList (mySkillList);
			
		}
	}

	void e_rivalCheckSkillBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		PopupParts popup = Singleton<PopupManager>.instance.show ("Popup.pvpPopUpPvpSkill", null);

		PvpPopupSkill skill = popup.gameObject.GetComponentInChildren<PvpPopupSkill> ();
		if( skill != null) {
			// The rival's button uses the same popup but fills it with enemySkillList.
			skill.setList (enemySkillList);
		}
	}

	void e_fightRecordBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		PopupParts popup = Singleton<PopupManager>.instance.show ("Popup.pvpResultPopUpFightRecord", null);

		PvpPopupFightRecord record = popup.gameObject.GetComponentInChildren<PvpPopupFightRecord> ();
		if(record != null){
			// The record popup fills itself; no data from this scene is passed to it.
			record.PvpPopupFightRecordInit();
			
		}
	}

	void e_lostItemBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		// Goes to the "treasure" scene.
		Singleton<SceneManager>.instance.changeScene ("treasure", null, false, false, false);
	}

	void e_searchRivalBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		// Searching for a new rival returns to "pvpTop", the same target as backTo.
		Singleton<SceneManager>.instance.changeScene ("pvpTop", null, false, false, false);
	}

	void e_resultLoveBT( UIEvent ev )
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() ) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton();
		PopupParts popup = Singleton<PopupManager>.instance.show ("Popup.pvpPopUpBase_GrowUp", null);
		PvpPopupGrowUp growUp = popup.gameObject.GetComponentInChildren<PvpPopupGrowUp> ();
		if(growUp != null){
			// Reopens the growth popup with the list from the last PvpResultSceneInit.
			growUp.setList (m_growUpCharaList);
		}
	}
}
