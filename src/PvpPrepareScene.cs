/*
 * Prepares a PVP challenge against a chosen opponent. startTo passes the opponent's JSON to
 * PvpPrepareSceneInit, which shows the player's BP, the opponent's details and favorites, the
 * selected deck and the win-streak bonus timer from sceneData. Update redraws BP whenever the user
 * model is modified and counts the streak timer down each frame. Deck choice goes through a popup,
 * where arrows move tmpCurrentDeck and only OK copies it to currentDeck. The start button locks
 * touch, posts /api/battle/execute/ and then either opens pvpBattle with any cut-in movies or
 * shows the BP recovery popup, and resuming the app refetches the streak timer.
 */
using UnityEngine;
using System.Collections;

using JSON;
using HTTP;

/// <summary>
/// PVP挑戦準備画面
/// </summary>
public class PvpPrepareScene : SceneBase, UIReceiver {
	/// <summary>
	/// Three opponent favorite characters in the order center, left and right, filled in Init.
	/// </summary>
	private CharactorParts[] favorites = new CharactorParts[3];

	/// <summary>
	/// Cleared while a battle request is pending so repeated start presses are ignored.
	/// </summary>
	private bool m_isEnableTouch = true;
	/// <summary>
	/// Index into PvpDeck of the deck used for battle; it starts at 0.
	/// </summary>
	private int currentDeck; //選択したデッキ
	private int tmpCurrentDeck; //選択し中デッキ変更中
	/// <summary>
	/// Point value copied from the opponent data and sent with the battle request.
	/// </summary>
	private int pt = 0;

	private JsonParse enemy_data;

	/// <summary>
	/// Seconds left on the win-streak bonus; 0 means no timer is shown or counted.
	/// </summary>
	private float rest_successive_victories_time = 0;

	public override void Init()
	{
		base.Init();

		favorites[0] = UnityEngine.GameObject.Find("pvpPrepare/emeny_favorite_center").GetComponent<CharactorParts>();
		favorites[1] = UnityEngine.GameObject.Find("pvpPrepare/emeny_favorite_left").GetComponent<CharactorParts>();
		favorites[2] = UnityEngine.GameObject.Find("pvpPrepare/emeny_favorite_right").GetComponent<CharactorParts>();
	}

	public static HTTP.RequestMessage GetSendAPI( object[] args )
	{
		// Builds the rest-bonus-time request; the args are not read.
		return HTTP.RequestManager.API.get("/api/battle/restbonustime/" );
	}


	void Update()
	{
		MUser myStatus = MUser.Get();
		//BPに変化があればUIに表示
		if( myStatus.IsModified() ){
			// Shows BP as "current/max", for example "35/50", with the bar filled 35 of 50.
			this.SetText("text_bp", myStatus.Data["battle_point"].ToString() + "/" + myStatus.Data["max_battle_point"].ToString());
			this.SetBar("gaugeMC", myStatus.Data["battle_point"].ToLong(), myStatus.Data["max_battle_point"].ToLong());
		}

		// 連勝フォーカス時間があれば時間を減らし、表示を反映させる
		if( rest_successive_victories_time > 0 ){
			// Time.deltaTime is subtracted every frame; reaching zero clamps the value to 0 and
			// hides both movies, so this branch stops running.
			rest_successive_victories_time -= Time.deltaTime;
			LWFParts lwfparts = GetLWFParts( "PvpMain" );
			LWF.Movie keepWinNumMC = lwfparts.lwfSearchMovieInstance( "keepWinNumMC" );
			LWF.Movie keepWinLimitTimeMC = lwfparts.lwfSearchMovieInstance( "keepWinLimitTimeMC" );

			if( rest_successive_victories_time <= 0 ){
				rest_successive_victories_time = 0;
				keepWinNumMC.SetVisible( false );
				keepWinLimitTimeMC.SetVisible( false );
			}else{
				// The remaining time is truncated to whole seconds, so 59.7 shows as 59.
				lwfparts.SetTextFit( keepWinLimitTimeMC, "text_limitTime",  Utils.StringUtils.StringForSeconds( (int)rest_successive_victories_time ) );
			}
		}
	}
	/// <summary>
	/// startTo. ここでデータを表示
	/// </summary>
	public override void startTo(object[] args)
	{
		base.startTo(args);

		// args[0] must be the opponent's JsonParse, otherwise the cast throws
		// InvalidCastException.
		PvpPrepareSceneInit( (JsonParse)args[0]);
	}
	/// <summary>
	/// backTo. "pvpTop"に戻る
	/// </summary>
	public override void backTo(object[] args)
	{
		base.backTo(args);
		SceneManager.instance.changeScene("pvpTop");
	}
	/// <summary>
	/// 選んだデータを表示
	/// </summary>
	private void PvpPrepareSceneInit( JsonParse data)
	{
		m_isEnableTouch = true;
		SceneManager.instance.switchBackground( backgroundType );
        SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn( true );
		enemy_data = data;
		//必要なデータを用意しておく
		MUserDeck.MDeck[] decks = MUserCore.instance.CardDeck.PvpDeck;
		MUser myStatus = MUser.Get();
		
		//プレイヤーのべースにあるデータを入力する
		//BP(BattlePoint,Bethel : ベテル)
		this.SetText( "text_bp", myStatus.Data["battle_point"].ToString() + "/" + myStatus.Data["max_battle_point"].ToString());
		this.SetBar("gaugeMC", myStatus.Data["battle_point"].ToLong(), myStatus.Data["max_battle_point"].ToLong());

		SceneManager.instance.switchBackground( backgroundType );
		
		//敵のデータ入力
		SetText("text_enemyClassName", data["deckname"].ToString());

		SetText("text_rivalLv", data["level"].ToString());
		SetTextFit("text_rivalName", data["nickname"].ToString());

		var uiPvpText = new GetText( "ui_pvp" );
		SetTextFit("text_rivalRecord", uiPvpText["RECORD"].Trans(new System.Collections.Hashtable(){
			{"win" , data["attack_win_count"].ToInt()},
			{"lose", data["attack_lose_count"].ToInt()}
		}));

		// The frame name is "plus" followed by pt, so a pt of 3 selects "plus3".
		MC("ptMC").GotoAndStop( "plus" + data["pt"].ToString() );

		pt = data["pt"].ToInt();

		//仲間をはめ込む
		if( data["favorite_list"] != null ){
			MUserDeck.MFavorite favorite = new MUserDeck.MFavorite( data["favorite_list"] );

			favorites[0].changeId( favorite[1].pk.ToString(),false);
			favorites[0].changePoseId("11", true);

			favorites[1].changeId( favorite[2].pk.ToString(),false);
			favorites[1].changePoseId("11", true);

			favorites[2].changeId( favorite[3].pk.ToString(),false);
			favorites[2].changePoseId("11", true);
		}

		//enemyThumb入力
		MPlayerCard enemyPlayerCard = new MPlayerCard(data["leadercard_json"]);
		SetTexture("0_itemImg", enemyPlayerCard.GetThumbnailPath(ImageSize.Small),"PvpMain",MC("enemyThumbMC"));

		//player右の立ち絵,playermyItemCardThumbMC.png
		MPlayerCard playerPlayerCard = new MPlayerCard(myStatus.Data["leadercard"]);
		// The player's thumbnail comes from slot 1 of the currently selected PVP deck.
		SetTexture("0_itemImg", decks[currentDeck][1].GetThumbnailPath(ImageSize.Small),"PvpMain",MC("playerThumbMC"));

		SetText("text_playerClassName", decks[currentDeck].Name);

		SetText("text_cost", "-20");

		LWFParts lwfparts = GetLWFParts( "PvpMain" );
		LWF.Movie keepWinNumMC = lwfparts.lwfSearchMovieInstance( "keepWinNumMC" );
		LWF.Movie keepWinLimitTimeMC = lwfparts.lwfSearchMovieInstance( "keepWinLimitTimeMC" );

		// The streak display shows only when both the streak count and the remaining time are
		// positive.
		rest_successive_victories_time = sceneData["rest_successive_victories_time"].ToFloat();
		if( sceneData["successive_victories"].ToInt() > 0 && rest_successive_victories_time > 0 ){
			keepWinNumMC.SetVisible( true );
			keepWinLimitTimeMC.SetVisible( true );
			int successive_victories = sceneData["successive_victories"].ToInt();
			// The streak is capped at 10 for display.
			if( successive_victories > 10 ){
				successive_victories = 10;
			}
			// Frame 1 shows the streak and frame 2 shows the wins left before the bonus. Example:
			// a streak of 5 shows 5, while a streak of 1 shows 3 - 1 = 2.
			if( successive_victories > 2 ){
				keepWinNumMC.GotoAndStop( 1 );
				lwfparts.SetTextFit( keepWinNumMC, "text_keepWinNum", successive_victories );
			}else {
				keepWinNumMC.GotoAndStop( 2 );
				lwfparts.SetTextFit( keepWinNumMC, "text_toBonusNum", 3 - successive_victories );
			}
			lwfparts.SetTextFit( keepWinLimitTimeMC, "text_limitTime",  Utils.StringUtils.StringForSeconds( (int)rest_successive_victories_time ) );
		}else {
			keepWinNumMC.SetVisible( false );
			keepWinLimitTimeMC.SetVisible( false );
		}
	}

	//UIReceiver必須関数
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
	//UIReceiver必須関数

	public void UIReceiverReset()
	{
	}

	/// <summary>
	/// デッキ変更ボタン. PvpPopupChangeClassを使用
	/// </summary>
	private void e_changeClassBT(UIEvent ev)
	{
		// Only a single tap or a long press goes on; other events are ignored.
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		LWFManager.instance.SetPushedButton();

		// The popup opens with this scene's GameObject, and the arrow and OK handlers below
		// operate on it.
		PopupParts popup = PopupManager.instance.show("Popup.pvpPopUpChangeClass", gameObject);
        var script = popup.gameObject.GetComponentInChildren<PvpPopupChangeClass>();
		script.SetDeck(currentDeck,MUserCore.instance.CardDeck.PvpDeck[currentDeck]);

		//まだ変更されない
		tmpCurrentDeck = currentDeck;
	}

	/// <summary>
	/// バトルスタートボタン
	/// </summary>
	private void e_startBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		if( !m_isEnableTouch ) {
			return;
		}

		// Touch is locked before the request goes out and unlocked when a response arrives.
		m_isEnableTouch = false;

		LWFManager.instance.SetPushedButton();

		MUserDeck.MDeck[] decks = MUserCore.instance.CardDeck.PvpDeck;
		HTTP.RequestMessage requestMessage = HTTP.RequestManager.API.post("/api/battle/execute/");
		// The request sends the opponent, the selected deck's Type and the pt copied from the
		// opponent data.
		requestMessage.SetData("target_player_id", enemy_data["player_id"].ToString());
		requestMessage.SetData("select_deck_type", decks[currentDeck].Type);
		requestMessage.SetData("pt", pt);

		// カットイン受け取り
		var mm = MovieManager.NewChain();
		// Cut-in movies delivered with the response are collected into one chain for the battle
		// scene.
		requestMessage.CutinReceiver((string name, AbstractMovie movie) => {
			mm.Add(movie);
		});

		requestMessage.Send((ResponseMessage response) => {
			m_isEnableTouch = true;
			var status = response.data;
			// With no BP left, the recovery popup opens and the scene stays put.
			if (status["empty_bp"].ToBoolean()) {
                PopupManager.instance.showRecoveryBpPopup();
				return;
			}

			// シーン遷移
			SceneManager.instance.changeScene("pvpBattle",
				new object[] {response.data, decks[currentDeck].Name, string.Empty, (mm.MovieListCount > 0 ? mm : null)}, true);

			// ムービーが見つからなかった場合
			if (mm.MovieListCount == 0) {
				// An unused chain's GameObject is destroyed so it does not linger.
				Destroy(mm.gameObject);
				mm = null;
			}
		});	
	} //e_startBT()

	/// <summary>
	/// デッキ変更ボタン 左矢印
	/// </summary>
	private void e_deckChangeLBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		LWFManager.instance.SetPushedButton();
		//デッキを左矢印で変更
		var script = ev.parts.gameObject.GetComponentInChildren<PvpPopupChangeClass>();
		tmpCurrentDeck -= 1;
		// Wraps backward; with 3 decks, moving left from 0 goes to 2.
		if (tmpCurrentDeck < 0) { tmpCurrentDeck = MUserCore.instance.CardDeck.PvpDeck.Length - 1; }
		script.SetDeck(tmpCurrentDeck,MUserCore.instance.CardDeck.PvpDeck[tmpCurrentDeck]);
	}

	/// <summary>
	/// デッキ変更ボタン 右矢印
	/// </summary>
	private void e_deckChangeRBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		LWFManager.instance.SetPushedButton();

		//了解を押したらデッキが変更される
		var script = ev.parts.gameObject.GetComponentInChildren<PvpPopupChangeClass>();
		tmpCurrentDeck += 1;
		// Wraps forward; with 3 decks, moving right from 2 goes to 0.
		if (tmpCurrentDeck >= MUserCore.instance.CardDeck.PvpDeck.Length) { tmpCurrentDeck = 0; }
		script.SetDeck(tmpCurrentDeck,MUserCore.instance.CardDeck.PvpDeck[tmpCurrentDeck]);
	}

	/// <summary>
	/// PvpChangeClassポップアップ　OKボタン
	/// </summary>
	private void e_okBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		//選ばれたデッキを決定する
		currentDeck = tmpCurrentDeck;
		//選ばれたデッキ情報
		SetTexture("0_itemImg", MUserCore.instance.CardDeck.PvpDeck[currentDeck][1].GetThumbnailPath(ImageSize.Small),"PvpMain",MC("playerThumbMC"));
		SetText("text_playerClassName", MUserCore.instance.CardDeck.PvpDeck[currentDeck].Name);
	}

	/// <summary>
	/// ApplicationPause
	/// 復帰してきた最に、現在連勝数の時間が更新されているか確認する
	/// </summary>
	void OnApplicationPause(bool pauseStatus){
		// Update does not run while the app is paused, so on resume the streak time is refetched
		// from the server instead of trusting the local countdown.
		if( !pauseStatus ){
			RequestMessage requestMessage = HTTP.RequestManager.API.get("/api/battle/restbonustime/");

			requestMessage.Send( (ResponseMessage response) => {
				LWFParts lwfparts = GetLWFParts( "PvpMain" );
				LWF.Movie keepWinNumMC = lwfparts.lwfSearchMovieInstance( "keepWinNumMC" );
				LWF.Movie keepWinLimitTimeMC = lwfparts.lwfSearchMovieInstance( "keepWinLimitTimeMC" );


				rest_successive_victories_time = response.data["rest_successive_victories_time"].ToFloat();
				// The same display rules apply as in PvpPrepareSceneInit, including the cap of 10
				// and the three-win bonus threshold.
				if( response.data["successive_victories"].ToInt() > 0 && rest_successive_victories_time > 0 ){
					keepWinNumMC.SetVisible( true );
					keepWinLimitTimeMC.SetVisible( true );
					int successive_victories = response.data["successive_victories"].ToInt();
					if( successive_victories > 10 ){
						successive_victories = 10;
					}
					if( successive_victories > 2 ){
						keepWinNumMC.GotoAndStop( 1 );
						lwfparts.SetTextFit( keepWinNumMC, "text_keepWinNum", successive_victories );
					}else {
						keepWinNumMC.GotoAndStop( 2 );
						lwfparts.SetTextFit( keepWinNumMC, "text_toBonusNum", 3 - successive_victories );
					}
					lwfparts.SetTextFit( keepWinLimitTimeMC, "text_limitTime",  Utils.StringUtils.StringForSeconds( (int)rest_successive_victories_time ) );
				}else {
					keepWinNumMC.SetVisible( false );
					keepWinLimitTimeMC.SetVisible( false );
				}
			});	
		}
	}
}
