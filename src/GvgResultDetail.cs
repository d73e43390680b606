/*
 * Match detail popup with a reward tab and a member tab. setItems writes a header of start date
 * and opponent name, both scores and a win or lose mark. It builds a GvgBattleData from the
 * response for the member rows and fills both scroll lists. The tab buttons switch tabs, a
 * member's face opens that player's page, and the history button requests the action history for
 * MatchingId and shows it in popupActiveHistory. MatchingId must be assigned before the history
 * button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JSON;

/// <summary>
/// ギルド戦:リザルト詳細
/// </summary>	
public class GvgResultDetail : MonoBehaviour {
	public 	LWFParts 		resultDetailBaseLwf;
	public 	GameObject 		rewardScrollArea;
	public 	GameObject 		memberScrollArea;
	public 	TabParts 		tabParts;
	public 	PopupParts 		popupActiveHistory; // 戦歴履歴ポップアップ
	private GetText 		_textDict;
	/// <summary>
	/// Write-only from outside; it is used to build the history request.
	/// </summary>
	public string MatchingId
	{
		private get;
		set;
	}

	// Use this for initialization
	void Awake () {
		if ( this.resultDetailBaseLwf == null ) {
			this.resultDetailBaseLwf = this.gameObject.GetComponent<LWFParts>();
		}

		// テキスト
		_textDict 	= new GetText("ui_gvg");

		// 報奨なし
		ScrollParts scroll_rewardList = rewardScrollArea.GetComponent<ScrollParts>();
		if(scroll_rewardList != null)
		{
			scroll_rewardList.SetNoneDataText(_textDict["MESSAGE_REWARD_NO_DATA"].ToString());	// 報奨無し
		}

		// リザルトなし
		ScrollParts scroll_member = memberScrollArea.GetComponent<ScrollParts>();
		if(scroll_member != null)
		{
			scroll_member.SetNoneDataText(_textDict["MESSAGE_RESULT_NO_DATA"].ToString());	// リザルト無し
		}
	}

	/// <summary>
	/// 報奨明細ボタンを押した時
	/// </summary>
	/// <param name="e"><see cref="UIEvent"/></param>
	private void e_rewardListBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		tabParts.setTab("rewardListTab");

	}

	/// <summary>
	/// リザルト明細ボタンを押した時
	/// </summary>
	/// <param name="e"><see cref="UIEvent"/></param>
	private void e_memberListBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		tabParts.setTab("memberListTab");
	}

	/// <summary>
	/// 顏からの選手詳細ボタン押下イベント
	/// </summary>
	/// <param name="ev"></param>
	private void e_detailTeacherBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// The tapped row's PlayerId is passed as the only scene parameter to othersPage.
		GvgResultDetailItem item		= ev.parts.gameObject.GetComponent<GvgResultDetailItem>();
		object[]		sceneParams	= new object[] { item.PlayerId };
		Singleton<SceneManager>.instance.changeScene("othersPage", sceneParams, false, false, false);
	}

	/// <summary>
	/// 戦歴履歴ボタンを押した時
	/// </summary>
	/// <param name="ev"></param>
	private void e_actionRecordBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// APIで情報取得
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/history/" + MatchingId + "/0/" + GvgBattleActiveHistory.LIMIT_ITEM_COUNT.ToString());	// 0オフセット
		request.Send( (response) => {
			// A fresh GvgBattleData built from my_guild and target_guild in the response, separate
			// from the one used by setItems.
			GvgBattleData battleData = new GvgBattleData();
			battleData.setMyGuildInfo(response.data["my_guild"]);
			battleData.setEnemyGuildInfo(response.data["target_guild"]);

			PopupParts popupParts 		= Singleton<PopupManager>.instance.show(this.popupActiveHistory, null );	// 戦歴履歴ポップアップ
			GvgBattleActiveHistory active = popupParts.gameObject.GetComponent<GvgBattleActiveHistory>();
			// 準備した情報を描画
			active.BattleData = battleData;
			active.MatchingId = MatchingId;
			active.InitScreen();
			active.SetItem(response.data);
		}, null);
	}

	/// <summary>
	/// アイテムの表示
	/// </summary>
	/// <param name="jsonData">データ</param>
	public void setItems(JsonParse jsonData)
	{
		GetText 	unitDict	= new GetText("label_unit");
		
		// Each call resets the view to the reward tab.
		tabParts.setTab("rewardListTab");

		Utils.DateTime	startDate	= jsonData["start_at"].ToDateTime();
		string			listHeader		= _textDict["YYMMDDHHmm"].Trans(new Hashtable(){
			{"year"	, startDate.Year.ToString()},
			{"month", startDate.Month.ToString()},
			{"day"	, startDate.Day.ToString()},
			{"hour"	, startDate.Hour.ToString()},
			{"minute", startDate.Minute.ToString("D2")},
		});

		// base
		resultDetailBaseLwf.SetTextFit("text_popUpTitle", 		listHeader 												+ " " + jsonData["target_guild_name"].ToString());		// ギルド名

		// result
		int enemyPoint = jsonData["target_point"].ToInt();
		int playerPoint = jsonData["point"].ToInt();
		resultDetailBaseLwf.SetTextFit("text_playerTotalScore", 	playerPoint.ToString() + " " + unitDict["UNIT_SCORE"].ToString());	// 自ギルドポイント
		resultDetailBaseLwf.SetTextFit("text_enemyTotalScore", 		enemyPoint.ToString() + " " + unitDict["UNIT_SCORE"].ToString());	// 対戦ギルドポイント
		LWF.Movie resultMarkMC = resultDetailBaseLwf.lwfSearchMovieInstance("resultMarkMC");
		// A tie shows the lose mark.
		if(playerPoint > enemyPoint)
		{
			resultMarkMC.GotoAndStop("win");	// WIN
		}
		else
		{
			resultMarkMC.GotoAndStop("lose");	// LOSE
		}

		JsonParse				rewardList		= jsonData["reward_list"];
		JsonParse				playerList		= jsonData["player_list"];

		// Built from the whole response; the rows compare MyGuildId with each player's guild_id to
		// choose the guild band.
		GvgBattleData battleData = new GvgBattleData();
		battleData.setPlayerList( jsonData );
		battleData.MyGuildId = jsonData["guild_id"].ToString();

		// 報奨明細
		if(rewardList != null){
			List<JsonParse>	rewardListArray	= rewardList["win"].ToList();
			rewardListArray.AddRange(rewardList["enter"].ToList());
			ScrollParts.setScroll ( rewardScrollArea, rewardListArray, new Action<JsonParse, UIParts>( (item, parts) => {
				GvgRewardItem item_ 	= parts.gameObject.GetComponent<GvgRewardItem>();
				if(item_ == null){return;}
				
				item_.setItem(item);	// 報奨アイテムの表示
			}));
		}

		// リザルト明細

		List<JsonParse>	playerListArray	= playerList.ToList();

		// The counter lives in this closure and rises once per callback, so ranks follow the order
		// in which setScroll fills rows. For example, the third callback gets 2.
		int ranking = 0;
		// The player's own id is passed so that their row hides the detail button.
		string myPlayerId = jsonData["player_id"].ToString();
		ScrollParts.setScroll( memberScrollArea, playerListArray, new Action<JsonParse, UIParts>( (item, parts ) => {
			GvgResultDetailItem item_ 	= parts.gameObject.GetComponent<GvgResultDetailItem>();
			if(item_ == null){return;}

			item_.BattleData = battleData;
			item_.setItem(item, ranking, myPlayerId);	// 選手のアイテムの表示
			ranking++;
		}));
	}
}
