/*
 * Shows the signed-in player's own status and records, and handles claiming a rank-up reward and
 * editing the profile comment. startTo and backTo copy sections of sceneData into fields, then
 * SetMain and SetRecords draw them. The next-goal popup compares popularity with the first
 * next_rank entry and lists its rewards. A successful reward claim clears the alert mark. Comment
 * editing runs edit popup → keyboard → confirm popup → /api/user/update, with the comment field
 * carrying the text between steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

// 状態遷移とか制御するガワ
public class PlayerStatusScene : SceneBase , UIReceiver
{
	/// <summary>
	/// These sections are filled in startTo and backTo and must be set before SetMain, SetRecords
	/// or showPopupNextGoal read them.
	/// </summary>
	private JSON.JsonParse playerStatus;
	private JSON.JsonParse playerRaidSummary;
	private JSON.JsonParse playerQuestSummary;
	private JSON.JsonParse playerBattleSummary;
	/// <summary>
	/// "next_rank" from player_status, read as a list of reward entries. Entry 0 also gives the
	/// target popularity.
	/// </summary>
	private JSON.JsonParse nextRank;

    /// <summary>
    /// The next-goal popup, kept so e_rewardGetBT can hide it.
    /// </summary>
    private PopupParts popupParts;
	/// <summary>
	/// Drives both the alert mark and the popup's reward button. It is cleared only after a claim
	/// returns a non-empty reward_list.
	/// </summary>
	private bool is_rankup_reward;

	//ローカルテキスト取得先
	private GetText		textDict;
	private GetText		_unitDict;

	/// <summary>
	/// Working copy of the comment during editing; showPopupEditComment resets it from
	/// playerStatus.
	/// </summary>
	public string comment = string.Empty;

	/**
	 * UIEventの通知先を定義します.
	 * 通知先が遷移先のSceneではクラスの継承などに依存するので、
	 * delegateができる他のUIReceiverクラスを返しましょう.
	 * ここで通知先リストに登録されなかったObjectにBroadcastすると
	 * ここで登録されなかったUIReceiverの通知関数がすべて動作します.
	 * receive以下の関数を呼び出しできる、どの対象にもイベントが渡せます.
	 * 
	 */
	public void		UIReceiverReset()
	{
	}

	public GameObject		getDelegateUIReceiver()
	{
	    return null;
	}

	// 初期化-1
	public override void Init()
	{
		base.Init();

		//通知マークは最初隠す
		MC("alertMC").SetVisible(false);

		// Text sources for template strings and unit suffixes used by SetMain and SetRecords.
		textDict = new GetText("ui_playerstatus");
		_unitDict = new GetText("label_unit");
	}


	public static HTTP.RequestMessage GetSendAPI(object[] args)
	{
		// Takes no ID, unlike OthersPageScene.GetSendAPI, and ignores args.
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/player/detail/");
		return request;
	}

	/// <summary>
	/// Re-reads every section and redraws both panels; backTo repeats this without resetRecivers.
	/// </summary>
	public override void startTo(object[] args)
	{
		resetRecivers(gameObject);

		SceneManager scene = Singleton<SceneManager>.instance;
		scene.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		scene.enableBackground();

		playerStatus = sceneData["player_status"];
		playerRaidSummary = sceneData["raidboss_summary"];
		playerQuestSummary = sceneData["quest_summary"];
		playerBattleSummary = sceneData["battle_summary"];
		nextRank = sceneData["player_status"]["next_rank"];
		is_rankup_reward = playerStatus["is_rankup_reward"].ToBoolean();

		SetMain();
		SetRecords();

	}

	public override void backTo(object[] args)
	{
		SceneManager scene = Singleton<SceneManager>.instance;
		scene.setBackground("Images/Background/back_campus",SceneManager.BackgroundType.PATTERN_RAND);
		scene.enableBackground();

		playerStatus = sceneData["player_status"];
		playerRaidSummary = sceneData["raidboss_summary"];
		playerQuestSummary = sceneData["quest_summary"];
		playerBattleSummary = sceneData["battle_summary"];
		
		nextRank = sceneData["player_status"]["next_rank"];
	    is_rankup_reward = playerStatus["is_rankup_reward"].ToBoolean();
		
		SetMain();
		SetRecords();
	}


	/// <summary>
	/// Writes the header fields. The gem balance is read from a fresh MUser rather than from
	/// playerStatus, and the alert mark shows when a rank-up reward is pending.
	/// </summary>
	public void SetMain()
	{
		//コメント
		comment = playerStatus["comment"].ToString();
		SetText("text_comment", comment);
		
		//ユーザー名
		SetTextFit("text_name", playerStatus["nickname"].ToString());
		
		//レベル
		SetTextFit("text_level", playerStatus["level"].ToString());

		// 肩書き
		JSON.JsonParse  json = MasterData.Get("player.title", playerStatus["title_id"].ToInt());
		SetTextFit("text_title", json["name"].ToString());

		//ap
		SetTextFit("text_ap", playerStatus["activity_point"].ToString() + "/" + playerStatus["max_activity_point"].ToString());
		
		//bp
		SetTextFit("text_bp", playerStatus["battle_point"].ToString() + "/" + playerStatus["max_battle_point"].ToString());
		
		//dp
		SetTextFit("text_dp", playerStatus["max_deck_point"].ToString());
		
		//友達人数
		SetTextFit("text_friend", playerStatus["friend_count"].ToString() + "/" + playerStatus["friend_max"].ToString() + _unitDict["UNIT_HUMAN"].ToString());
		
		//石
		SetTextFit("text_stone", new MUser().Data["wallet"]["balance"].ToString() + _unitDict["UNIT_ITEM"].ToString());
		
		//お金
		SetTextFit("text_money", playerStatus["money"].ToString() + _unitDict["UNIT_YEN"].ToString());
		
		//ガチャポイント
		SetTextFit("text_gachaPoint", playerStatus["gachapoint"].ToString() + _unitDict["UNIT_POINT"].ToString());
		
		//人気度
		SetTextFit("text_popularity", playerStatus["popularity"].ToString());


		// The mark hidden in Init is shown here only when is_rankup_reward is true.
		MC("alertMC").SetVisible(is_rankup_reward);
		
	}

	/// <summary>
	/// Writes quest, mission and PvP records with unit suffixes. Total duels are computed as win +
	/// lose + draw, so 5, 3 and 1 show as 9.
	/// </summary>
	public void SetRecords()
	{
		//クエスト
		
		//レベル
		SetText("text_level_header", playerStatus["level"].ToString());
		
		//レベル
		SetText("text_questLevel", playerQuestSummary["level"].ToString());
		
		//Exp
		SetTextFit("text_questExp", textDict.Trans("NEXT_LEVEL_EXP",
		                                           new Hashtable() { 
			{ "exp", playerQuestSummary["next_experience"].ToString() },
		}));
		
		//クエストエリアクリア数
		SetText("text_questStageClearNum", playerQuestSummary["clear_area_count"].ToString() +  _unitDict["UNIT_COUNT"].ToString());
		
		//クエストクリア数
		SetText("text_questClearNum", playerQuestSummary["clear_count"].ToString() +  _unitDict["UNIT_COUNT"].ToString());

		//ミッション
		//レベル
		SetText("text_missionLevel", playerRaidSummary["level"].ToString());
		
		//Exp
		SetTextFit("text_missionExp", textDict.Trans("NEXT_LEVEL_EXP",
		                                             new Hashtable() { 
			{ "exp", playerRaidSummary["next_experience"].ToString() },
		}));
		
		//ミッション発生数
		SetText("text_missionRequestNum", playerRaidSummary["call_count"].ToString() +  _unitDict["UNIT_COUNT"].ToString());
		
		//ミッション救援数
		SetText("text_missionHelpNum", playerRaidSummary["rescue_count"].ToString() +  _unitDict["UNIT_COUNT"].ToString());
		
		//ミッションクリア数
		SetText("text_missionClearNum", playerRaidSummary["clear_count"].ToString() +  _unitDict["UNIT_COUNT"].ToString());
		
		//ミッションMVP数
		SetText("text_missionMVPNum", playerRaidSummary["mvp_count"].ToString() +  _unitDict["UNIT_COUNT"].ToString());
		
		//PVP
		//ポイント
		SetText("text_pvpPoint", playerBattleSummary["valid_point"].ToInt() +  _unitDict["UNIT_POINT"].ToString());
		
		//総決闘数
		SetText("text_pvpTotalNum", (playerBattleSummary["win_count"].ToInt() + playerBattleSummary["lose_count"].ToInt() + playerBattleSummary["draw_count"].ToInt()) +  _unitDict["UNIT_COUNT"].ToString());
		
		//攻撃 WIN
		SetText("text_pvpAttackScore",
		        textDict["LABEL_WIN_COUNT"].Trans (new Hashtable() {
			{ "count", playerBattleSummary["attack_win_count"].ToInt () },
		})
		        );
		
		//防御WIN
		SetText("text_pvpDeffenseScore",
		        textDict["LABEL_WIN_COUNT"].Trans (new Hashtable() {
			{ "count", playerBattleSummary["defense_win_count"].ToInt () },
		})
		        );
		
		//総決闘 WIN
		SetText("text_pvpTotalScore",
		        textDict["LABEL_WIN_COUNT"].Trans (new Hashtable() {
			{ "count", playerBattleSummary["win_count"].ToInt () },
		})
		        );
	}



	/*
	 * NEXTボタンプッシュ
	 */
	public void e_nextBT(UIEvent ev)
	{
		// Only single taps and long presses act; any other event type returns early.
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		showPopupNextGoal();
	}
	
	/// <summary>
	/// Builds the next-goal popup. With no next_rank entries it shows the NON_TARGET text, a dash
	/// and no reward. Otherwise it shows the target popularity, the gap (500 target − 320 current =
	/// 180), the next title and the rewards.
	/// </summary>
	public void showPopupNextGoal()
	{
		//次の目標！を表示
		popupParts = Singleton<PopupManager>.instance.show("Popup.popupNextGoal", gameObject);
		
		if (is_rankup_reward == false) {
			//マークを出さない
			popupParts.lwfParts.lwfSearchMovieInstance("rewardGetMC").GotoAndStop("deactivate");
		} else {
			popupParts.lwfParts.lwfSearchMovieInstance("rewardGetMC").GotoAndStop(1);
		}
		
		if (nextRank.ToList().Count < 1) {
			popupParts.lwfParts.SetText("text_nextPopularity", textDict["NON_TARGET"].ToString());
			popupParts.lwfParts.SetText("text_nextTitle", "-");
			popupParts.lwfParts.SetText("text_nextReward", string.Empty);
		} else {
			
			
			//数値計算
			int more_popularity = nextRank[0]["popularity"].ToInt() - playerStatus["popularity"].ToInt();
			
			// The next title is looked up by player_status "next_title" rather than by title_id.
			JSON.JsonParse title = MasterData.Get("player.title", playerStatus["next_title"].ToString());
			
			
			
			//人気度
			popupParts.lwfParts.SetText("text_nextPopularity", 
		                            textDict["LABEL_CLASS_POPULARITY"].Trans(
				new Hashtable() { 
					{ "value", nextRank[0]["popularity"].ToInt() },
					{ "more_value", more_popularity },
				})
		                            );
		
		
			//次の肩書
			popupParts.lwfParts.SetText("text_nextTitle", title["name"].ToString());
		
		// One line per next_rank entry, name with quantity, each ending in a newline.
		string text_next_reward = string.Empty;
		foreach (JSON.JsonParse reward in nextRank) {
			IEntityModel rewardModel = MEntity.Get(reward["entity_type"].ToInt(), reward["entity_id"].ToInt());

			text_next_reward += rewardModel.GetNameWithQuantity(reward["quantity"].ToInt()) + "\n";
		}
			//次の報酬
			popupParts.lwfParts.SetText("text_nextReward", text_next_reward);
		}
	}

	//rewardボタンプッシュ
	public void e_rewardGetBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// The popup closes before the request, so it is gone whatever the response is. An empty
		// reward_list leaves the alert and flag unchanged.
		Singleton<PopupManager>.instance.hide(popupParts);
		
		//報酬をapiから受け取る
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/rank/pick/");

		request.Send((HTTP.ResponseMessage response) => {

			if (response.data["reward_list"].ToList().Count > 0) {
				//通知マーク消します
				MC("alertMC").SetVisible(false);
				is_rankup_reward = false;
			}
			
		});

	}

	//コメント編集ポップアップを表示
	public void showPopupEditComment()
	{
		// Resets the working comment from playerStatus, so text from an earlier edit that was
		// never confirmed is dropped.
		Singleton<PopupManager>.instance.show("Popup.popupEditComment", gameObject);
		
		comment = playerStatus["comment"].ToString();
		SetText("text_commentInput", comment);
	}

	//編集押しました
	public void e_editCommentBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false) return;
		Singleton<LWFManager>.instance.SetPushedButton();
		
		showPopupEditComment();
	}
	
	//入力欄が押されました
	public void e_commentInputBT()
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		KeyboardManager keymanager = Singleton<KeyboardManager>.instance;

		// The callback ignores the mode argument, so every keyboard result replaces both the input
		// text and the working comment.
		keymanager.OpenKeyboard((int arg1, string arg2) => {

			SetText("text_commentInput", arg2);
			comment = arg2;
		}, comment );
		
		keymanager.SetLimit(30);

	}
	
	//編集okです
	public void e_okBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false) return;
		Singleton<LWFManager>.instance.SetPushedButton();

		// Closes the popup that contains the tapped button, then opens confirmation with the
		// working comment.
		PopupParts a = (object)ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
		Singleton<PopupManager>.instance.hide(a);
		
		showPopupCommentConfirm();
	}
	
	//コメント確認ポップアップを開く
	public void showPopupCommentConfirm()
	{
		Singleton<PopupManager>.instance.show("Popup.popupCommentConfirm", gameObject);
		SetText("text_commentConfirm", comment);
	}
	//name 押した
	private void e_nameChangeBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false) return;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// Name changes are handled by the option scene, opened with "renameBtn".
		Singleton<SceneManager>.instance.changeScene("option", new object[]{ "renameBtn" });
	}
	
	
	//修正押した
	public void e_modifyBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false) return;
		
		Singleton<LWFManager>.instance.SetCanceledButton();
		
		// Closes the confirm popup and reopens editing.
		PopupParts a = (object)ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
		Singleton<PopupManager>.instance.hide(a);
		
		showPopupEditComment();
		
	}
	
	
	//確定ok押した
	public void e_commentOkBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false) return;
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// Sends the working comment. On response the main label and playerStatus are updated, so a
		// later showPopupEditComment or SetMain reads the new text; the confirm popup stays open
		// until then.
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/user/update");
		request.SetData("comment", comment);
		
		request.Send((HTTP.ResponseMessage response) => {
			
			SetText("text_comment", comment);
			
			//Dict参照で書き換えっていうより、playerStatus.valueに直接上書きしてね
			((Dictionary<string,object>)playerStatus.value)["comment"] = comment;
			
			PopupParts parentParts = (object)ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
			Singleton<PopupManager>.instance.hide(parentParts);
		});
		
	}
}
