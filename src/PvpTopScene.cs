/*
 * Shows the PvP top screen: one bulk request loads the battle list, the owned cards, the deck and
 * the player summary, and the init code reads those answers by index from sceneData["results"].
 * startTo and backTo both run the same init, which can wait for a tutorial movie to finish first.
 * SetList fills the win-streak bonus panel and the rival scroll list. Update counts the bonus time
 * down each frame, and OnApplicationPause reloads it on resume. Button handlers change scenes,
 * passing on the rival data, the deck and the card dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using JSON;
using Utils;

public class PvpTopScene : SceneBase, UIReceiver
{

	/// <summary>
	/// Hidden while the rival list is being reloaded and shown again by SetList just before the
	/// list is filled.
	/// </summary>
	private GameObject scrollObj;

	/* デッキデータ */
	private MUserDeck deckData;

	/* 所持カードリスト */
	private Dictionary<string, MPlayerCard> playerCardList = new Dictionary<string, MPlayerCard>();

	/** ユニット点単位テキスト */
	private GetText _unitDict;

	/* ランキングに参加しているか */
	private bool is_rankin;

	/// <summary>
	/// Win and lose counts are kept as strings from results[0] so they can be put straight into the
	/// RECORD text.
	/// </summary>
	private string win;
	private string lose;

	/* 残り時間 */
	private float rest_successive_victories_time = 0;

	public override void Init ()
	{
		base.Init ();

		_unitDict = new GetText("label_unit");
		scrollObj = GameObject.Find("pvpTop/pvpRivalScrollArea");
	}

	/// <summary>
	/// The order of the AddGet calls sets the indices read later: results[0] is the battle list,
	/// [1] the card list, [2] the deck detail and [3] the player detail. Only the first call is
	/// given a key.
	/// </summary>
	public static HTTP.RequestMessage GetSendAPI(object[] args)
	{
		var bulk = HTTP.RequestManager.API.bulk();
		bulk.AddGet("/api/battle/list/", null, "battle_list");
		bulk.AddGet("/api/card/list/", null, null);
		bulk.AddGet("/api/carddeck/detail/", null, null);
		bulk.AddGet("/api/player/detail/", null, null);

		return bulk;
	}

	public override void startTo (object[] args)
	{
		base.startTo (args);

		PvpTopSceneInit();
	}

	public override void backTo (object[] args)
	{
		base.backTo(args);

		PvpTopSceneInit();
	}

	/// <summary>
	/// In the tutorial case the base init runs only in the movie chain's callback. LookTutorial is
	/// called as soon as Play has started, not when the movie ends.
	/// </summary>
	private void PvpTopSceneInit(){
		if (Singleton<SceneManager>.instance.IsTutorial("PvpTopScene")) {
			MovieChainer chain = MovieManager.NewChain();

			TutorialMovie movie = new TutorialMovie (TutorialMovie.TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_PVP);
			chain.Add (movie);
			chain.Play (null, true, () => {
				PvpTopSceneInitBase();
			});
			Singleton<SceneManager>.instance.LookTutorial("PvpTopScene");
		} else {
			PvpTopSceneInitBase();
		}
	}

	private void PvpTopSceneInitBase ()
	{
		Singleton<SceneManager>.instance.switchBackground(backgroundType);

		MUser Data = MUser.Get ();

		// The list stays hidden until SetList below makes it active and fills it.
		scrollObj.SetActive(false);

		/* バトルポイント情報をセットします */
		SetText ("text_bp", Data.Data ["battle_point"].ToString () + "/" + Data.Data ["max_battle_point"].ToString ());
		// The gauge is filled with battle_point out of max_battle_point, the same two values shown
		// in text_bp.
		SetBar ("gaugeMC", Data.Data ["battle_point"].ToLong (), Data.Data ["max_battle_point"].ToLong ());

		/* 戦闘力 */
		SetText ("text_nowPt", string.Empty);

		/* 獲得戦闘力 */
		LWFParts gainBaseParts = GetLWFParts ("PvpPtInfo");

		/* リストをセットします */
		SetList (sceneData["results"][0]);

		/* 所持カードをセットします */
		JSON.JsonParse carddata = sceneData ["results"] [1];
		// The clear is needed because backTo runs this init again, and Dictionary.Add throws on a
		// key that is already there. A duplicate card id within one response would throw as well.
		playerCardList.Clear ();
		for (int i = 0; i < carddata ["card_list"].Count; ++i) {
			MPlayerCard playerCard = new MPlayerCard (carddata ["card_list"] [i]);
			playerCardList.Add (playerCard.Data ["id"].ToString (), playerCard);
		}

		/* 出撃デッキ */
		JSON.JsonParse deckdata = sceneData["results"][2];

		/* result取得 */
		win = sceneData ["results"] [0] ["win_count"].ToString ();
		lose = sceneData ["results"] [0] ["lose_count"].ToString ();

		/* デッキにパーティデータをセット */
		var cardDeck = Singleton<MUserCore>.instance.CardDeck;
		// The deck is matched against playerCardList, so the card loop above has to run first.
		cardDeck.SetData(deckdata, playerCardList);

		/* 最近の獲得戦闘力 */
		SetTextFit("text_nowPt",sceneData ["results"] [3] ["battle_summary"] ["valid_point"].ToString () + "pt");

		/* ランキング */
		GetText ui_pvp = new GetText ("ui_pvp");
		SetTextFit ("text_nowRecord", ui_pvp ["RECORD"].Trans(new Hashtable(){{"win", win},{"lose", lose}}));
		GetText ui_ranking = new GetText ("ui_ranking");
		LWF.Movie rankingMC = gainBaseParts.lwfSearchMovieInstance ("rankingMC");
		// Ranks 1 to 3 have their own frames. Any other rank, for example 7, uses the ranking4
		// frame and writes the number into text_ranking.
		if (sceneData ["results"] [0] ["ranking"].Contains ("ranking")) {
			int rank = sceneData ["results"] [0] ["ranking"] ["ranking"].ToInt ();
			int score = sceneData ["results"] [0] ["ranking"] ["score"].ToInt ();

			if (rank >= 1 && rank <= 3) {
				rankingMC.GotoAndStop ("ranking" + rank);
			} else {
				rankingMC.GotoAndStop ("ranking4");
				SetTextFit (rankingMC, "text_ranking", ui_ranking.Trans("RANK", new Hashtable(){{"rank", rank}}));
			}

			SetTextFit (rankingMC, "text_rankingPt", score + _unitDict ["UNIT_POINT"].ToString());
			is_rankin = true;

		} else {
			// With no ranking entry the screen shows OUTOFRANK and 0 points, and is_rankin becomes
			// false, which e_toRankingBT passes on.
			rankingMC.GotoAndStop("ranking4");
			gainBaseParts.ForceExec();
			SetTextFit (rankingMC, "text_ranking", ui_ranking["OUTOFRANK"].ToString());
			SetTextFit (rankingMC, "text_rankingPt", "0" + _unitDict ["UNIT_POINT"].ToString());
			is_rankin = false;
		}
	}

	/// <summary>
	/// The streak panel is shown only when both the streak and its remaining time are above zero.
	/// Streaks of 3 or more show the count, capped at 10. Smaller streaks show the wins still
	/// needed: a streak of 1 shows 3 - 1 = 2. The time left is cut down to whole seconds before it
	/// is formatted.
	/// </summary>
	private void SetList (JsonParse data)
	{
		/* 連勝ボーナスの情報 */
		LWFParts keepWinNumBase = GetLWFParts ("PvpPtInfo_keepWinNum");
		rest_successive_victories_time = data["rest_successive_victories_time"].ToFloat();

		if(data["successive_victories"].ToInt() > 0 && rest_successive_victories_time > 0){
			LWF.Movie keepWinNumMC = keepWinNumBase.lwfSearchMovieInstance("keepWinNumMC");
			LWF.Movie keepWinLimitTimeMC = keepWinNumBase.lwfSearchMovieInstance("keepWinLimitTimeMC");

			keepWinNumBase.gameObject.SetActive(true);

			int dataSuccessiveVictories = data["successive_victories"].ToInt();

			// serverとlwfのインスタンスネームが被っているので苦肉の策
			if(dataSuccessiveVictories > 10){
				dataSuccessiveVictories = 10;
			}

			// 3 <= の場合
			if(dataSuccessiveVictories > 2){
				keepWinNumMC.GotoAndStop(1);
				keepWinNumBase.SetTextFit (keepWinNumMC, "text_keepWinNum", dataSuccessiveVictories);

			// 3 > の場合
			}else{
				keepWinNumMC.GotoAndStop(2);
				keepWinNumBase.SetTextFit (keepWinNumMC, "text_toBonusNum", 3 - dataSuccessiveVictories );
			}

			keepWinNumBase.SetTextFit (keepWinLimitTimeMC, "text_limitTime",  StringUtils.StringForSeconds((int)rest_successive_victories_time));

		}else{
			keepWinNumBase.gameObject.SetActive(false);
		}
		scrollObj.SetActive(true);
		// Each player_list entry goes to the PvpRivalListItem on its row. Rows without that
		// component are left as they are.
		ScrollParts.setScroll<JsonParse> (scrollObj, data["player_list"].ToArray (), (item, parts) => {
			PvpRivalListItem unit = parts.gameObject.GetComponent<PvpRivalListItem>();
			if (unit == null) {
				return;
			}
			unit.SetItem (item);
		});
	}

	/// <summary>
	/// Counts down once per frame. When the time reaches zero it is clamped to 0 and the panel is
	/// hidden; otherwise the label is redrawn, for example 65.7 seconds is shown as 65.
	/// </summary>
	void Update(){
		if(rest_successive_victories_time > 0){
			rest_successive_victories_time -= Time.deltaTime;

			LWFParts keepWinNumBase = GetLWFParts ("PvpPtInfo_keepWinNum");

			if(rest_successive_victories_time <= 0){
				rest_successive_victories_time = 0;
				keepWinNumBase.gameObject.SetActive(false);
			}else{

				LWF.Movie keepWinLimitTimeMC = keepWinNumBase.lwfSearchMovieInstance("keepWinLimitTimeMC");
				keepWinNumBase.SetTextFit (keepWinLimitTimeMC, "text_limitTime",  StringUtils.StringForSeconds((int)rest_successive_victories_time));
			}
		}
	}
		
	public GameObject getDelegateUIReceiver ()
	{
		return null;
	}

	public void UIReceiverReset ()
	{
	}

	/* 対戦相手検索ボタンを押したときのコールバック */
	void e_searchRivalBT (UIEvent ev)
	{
		// Only single taps and long presses get through; every handler below uses the same check.
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton ();

		// The list is hidden until the response comes back. SetList then also resets the streak
		// timer from the new data.
		var req = HTTP.RequestManager.API.get("/api/battle/list/");
		scrollObj.SetActive(false);
		req.Send(response => {
			SetList(response.data);
		});
	}

	/* バトル報酬ボタンを押したときのコールバック */
	void e_lostItemBT (UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton ();

		Singleton<SceneManager>.instance.changeScene("treasure");
	}

	/* 対戦成績ボタンを押したときのコールバック */
	void e_fightRecordBT (UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton ();

		// The popup is shown first and then initialised through the PvpPopupFightRecord component
		// in its children.
		var PopInfo = Singleton<PopupManager>.instance.show ("Popup.pvpPopUpFightRecord", null);
		var obj = PopInfo.gameObject.GetComponentInChildren<PvpPopupFightRecord>();
		obj.PvpPopupFightRecordInit();

	}

	/* 対戦が押されたときのコールバック */
	void e_fightBT (UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton ();
		// The rival's JSON comes from the list row that was tapped and is handed to pvpPrepare
		// together with deckData and the card dictionary.
		PvpRivalListItem obj = ev.parts.gameObject.GetComponent<PvpRivalListItem>();
		Singleton<SceneManager>.instance.changeScene ("pvpPrepare", new object[]{obj.jsonData, deckData, playerCardList});
	}

	/* メトロン戦ランキングフッターボタン */
	void e_toRankingBT (UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton ();

		// The ranking scene gets 2 and a 1/0 flag built from is_rankin.
		Singleton<SceneManager>.instance.changeScene ("ranking", new object[]{2, is_rankin == true ? 1 : 0});
	}

	/**
	 * アプリがバックグラウンドになった時と戻ってきた時にコールされます
	 */
	void OnApplicationPause(bool pauseStatus) {
		// Runs only on resume. The remaining time is fetched again from the server so the
		// countdown includes the time spent in the background.
		if (pauseStatus == false) {
			HTTP.RequestMessage req = HTTP.RequestManager.API.get ("/api/battle/restbonustime/");
			req.Send (response => {
				LWFParts keepWinNumBase = GetLWFParts ("PvpPtInfo_keepWinNum");
				rest_successive_victories_time = response.data["rest_successive_victories_time"].ToFloat();

				// Same panel logic as SetList, but the rival list is left alone.
				if(response.data["successive_victories"].ToInt() > 0 && rest_successive_victories_time > 0){
					LWF.Movie keepWinNumMC = keepWinNumBase.lwfSearchMovieInstance("keepWinNumMC");
					LWF.Movie keepWinLimitTimeMC = keepWinNumBase.lwfSearchMovieInstance("keepWinLimitTimeMC");

					keepWinNumBase.gameObject.SetActive(true);

					int dataSuccessiveVictories = response.data["successive_victories"].ToInt();

					// serverとlwfのインスタンスネームが被っているので苦肉の策
					if(dataSuccessiveVictories > 10){
						dataSuccessiveVictories = 10;
					}

					// 3 <= の場合
					if(dataSuccessiveVictories > 2){
						keepWinNumMC.GotoAndStop(1);
						keepWinNumBase.SetTextFit (keepWinNumMC, "text_keepWinNum", dataSuccessiveVictories);

						// 3 > の場合
					}else{
						keepWinNumMC.GotoAndStop(2);
						keepWinNumBase.SetTextFit (keepWinNumMC, "text_toBonusNum", 3 - dataSuccessiveVictories );
					}

					keepWinNumBase.SetTextFit (keepWinLimitTimeMC, "text_limitTime",  StringUtils.StringForSeconds((int)rest_successive_victories_time));

				}else{
					keepWinNumBase.gameObject.SetActive(false);
				}
			});
		}
	}
}
