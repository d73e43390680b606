/*
 * Shows another player's profile and lets the viewer send that player a guild invite, a friend
 * request or a greeting. A static stack of player IDs is shared by every load of this scene.
 * startTo pushes the shown ID, and opening a profile from the greeting log pushes another. The
 * return button pops one ID before going back, so backTo and GetSendAPI can read the new last
 * entry. The greeting flow chains three popups through openedPopup, m_comment and
 * m_greetTargetPlayerId. m_isListView switches the screen between the profile view and the
 * greeting log list.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class OthersPageScene : SceneBase , UIReceiver
{

	/// <summary>
	/// Used as the target ID only when startTo receives null args.
	/// </summary>
	public string testPlayerId = string.Empty;

	/// <summary>
	/// メイン画面とリスト画面をそれぞれ子に持ったGameObject
	/// </summary>
	public GameObject mainScene;
	public GameObject otherList;

	public LWFParts lwfMain;
	public LWFParts lwfpopupGreet1;

	public OthersPagePopupInviteGuild popupInviteGuild;

	public FriendPopupApplyFriend applyPopup;
	public FriendPopupGreet1 greet1Popup;
	public FriendPopupGreet2 greet2Popup;
	public FriendPopupGreet3 greet3Popup;

	public ScrollParts scrollParts;
	

	public PopupParts popupPartsGreet1;
	public PopupParts popupPartsGreet2;
	public PopupParts popupPartsGreet3;

	/// <summary>
	/// ID of the profile on screen. startTo sets it from args[0] or testPlayerId, and backTo sets
	/// it from the last stack entry. The guild invite, the friend request and the greeting list URL
	/// all read it, and it is the default greeting target.
	/// </summary>
	private string m_targetPlayerID = string.Empty;

	/// <summary>
	/// The "player_status" object kept at the end of setInitialScreen, handed to the invite and
	/// friend confirmation popups.
	/// </summary>
	private JSON.JsonParse m_playerStatus; 

	//ローカルテキスト取得先
	private GetText		textDict;
	private GetText		textDictBless;
	private GetText		_unitDict;

	// 祝福
	private JSON.JsonParse  m_blessResult;

	/// <summary>
	/// Greeting text. It is seeded from the greet response's "default_comment", replaced by
	/// keyboard input and sent by popupHandlerGreet2.
	/// </summary>
	private string m_comment = string.Empty;

	/// <summary>
	/// The greeting popup now showing; each greet handler hides it before showing the next one. The
	/// guild and friend handlers declare a local of the same name, so they leave this field
	/// unchanged.
	/// </summary>
	private PopupParts openedPopup;



	/// <summary>
	/// True while the greeting log is shown. It decides where e_greetBT takes its target from and
	/// whether the return button leaves the scene.
	/// </summary>
	private bool m_isListView = false;

	/// <summary>
	/// Player the greeting is sent to. e_greetBT sets it, and popupHandlerGreet2 reads it, which
	/// may be after the list view has changed.
	/// </summary>
	private string m_greetTargetPlayerId = null;

	/// <summary>
	/// Static stack of visited profile IDs, last entry on top. Any index by Count - 1 needs at
	/// least one entry, so startTo must have pushed one first.
	/// </summary>
	static List<string> _targetPlayerIDList = null;

	//他のユーザの部屋で戻るに直らなかったので応急処置で用意
	private object backArg;

	public void		UIReceiverReset()
	{
	}

	/**
	 * UIEventの通知先を定義します.
	 * 通知先が遷移先のSceneではクラスの継承などに依存するので、
	 * delegateができる他のUIReceiverクラスを返しましょう.
	 * ここで通知先リストに登録されなかったObjectにBroadcastすると
	 * ここで登録されなかったUIReceiverの通知関数がすべて動作します.
	 * receive以下の関数を呼び出しできる、どの対象にもイベントが渡せます.
	 */
	public GameObject		getDelegateUIReceiver()
	{
	    return null;
	}

	// 初期化-1
	public override void Init()
	{
		base.Init();

		if (textDict == null) {
			textDict = new GetText("ui_otherPage");
		}

		if (textDictBless == null) {
			textDictBless = new GetText("ui_bless");
		}

		if (_unitDict == null) {
			_unitDict = new GetText("label_unit");
		}

		// Init replaces the stack with a new empty list, so IDs pushed before this call are
		// dropped.
		_targetPlayerIDList = new List<string>();

		// これ重要。バックキー押したときにどうなるかを設定してね
		returnButtonCallback = new Action<UIEvent>(	e_side_returnBT	);
		
	}

	/// <summary>
	/// args[0] is the target player ID, and the optional args[1] is kept as backArg and passed to
	/// the previous scene on return. For example, args {"123", x} shows player 123 and returns x.
	/// </summary>
	public override void startTo(object[] args)
	{
		SceneManager scene = Singleton<SceneManager>.instance;
		scene.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		scene.enableBackground();
		scene.getGlobalMenuParts().SetSceneBackReturn(true,true);

		resetRecivers(gameObject);

		mainScene.SetActive(true);
		otherList.SetActive(false);
		m_isListView = false;
		
		scrollParts.SetNoneDataText(textDictBless["NO_DATA_MESSAGE"].ToString());

		if (args != null)
		{
			if (args.Length >= 1)
			{
				m_targetPlayerID = args[0].ToString();
			}
			
			// backArg is only reset when args is non-null; with null args, any earlier backArg
			// stays in place.
			backArg = null;
			if (args.Length >= 2)
			{
				backArg = args[1];
			}
		}
		else
		{
			m_targetPlayerID = this.testPlayerId;
		}
		
		//以前のシーンがothersPageでなければリストを消去する
		if(Singleton<SceneManager>.instance.getPrevSceneName() != "othersPage") {
			_targetPlayerIDList.Clear ();
		}
		
		//初期化
		_targetPlayerIDList.Add(m_targetPlayerID);
		
		// 情報を表示する
		setInitialScreen(sceneData);
		
	}


	/// <summary>
	/// backTo ignores its args and shows the top of the stack. This works because e_side_returnBT
	/// already removed the page being left.
	/// </summary>
	public override void backTo(object[] args)
	{
		// 背景の追加・更新
		SceneManager scene = Singleton<SceneManager>.instance;
		scene.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		scene.enableBackground();
		scene.getGlobalMenuParts().SetSceneBackReturn(true,true);

		mainScene.SetActive(true);
		otherList.SetActive(false);
		m_isListView = false;
		
		//表示するステータスのIDを、戻り先のものに上書き
		m_targetPlayerID = _targetPlayerIDList[_targetPlayerIDList.Count - 1];
		
		// 情報を表示する
		setInitialScreen(sceneData);
	}

	/// <summary>
	/// Static, so it can build the request before an instance runs. With an ID in args it fetches
	/// that player; otherwise it takes the top of the stack. For example, after popping [X, Y] to
	/// [X], it requests /api/player/detail/X.
	/// </summary>
	public static HTTP.RequestMessage GetSendAPI(object[] args)
	{
			// パラメーターなければ直前にアクセスしたto参照
		string id = string.Empty;

		if (args != null && args.Length > 0)
		{
			id = args[0].ToString();
		}
		else
		{
			id = _targetPlayerIDList[_targetPlayerIDList.Count - 1];
		}
	    
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/player/detail/" + id);
	    return request;
	}

	/// <summary>
	/// Fills the profile texts and leader card image from data, then sets each button's frame:
	/// frame 1 is the usable state and "deactivate" the disabled one. Comparing player_id with
	/// request_player_id detects the viewer's own profile.
	/// </summary>
	private void setInitialScreen(JSON.JsonParse data) {
		JSON.JsonParse playerStatus = data["player_status"];

		// 所属クランの設定
		string text_guild = string.Empty;
		// A "guild" object with no keys means the player has no guild, so the not-in-guild label
		// is shown instead.
		if(playerStatus["guild"].Keys.Length > 0) {
			text_guild = playerStatus["guild"]["name"].ToString();
		} else {
			text_guild = textDict["NOT_BELONG_GUILD"].ToString();
		}
		lwfMain.SetText("text_guild_profile", text_guild);

		// リーダーカード画像の更新
		MCard card = MCard.Get(playerStatus["leadercard"]["card_id"].ToInt());
		lwfMain.SetText("text_comment_profile", playerStatus["comment"].ToString());
		lwfMain.lwfSearchMovieInstance("charaMC").SetVisible(true);
		string image_path = card.GetImagePathNF(ImageSize.Medium, playerStatus["leadercard"]["rank_id"].ToInt());
		lwfMain.SetTexture("0_charaImg", image_path);

		// ユーザ名の設定
		lwfMain.SetTextFit("text_username_profile", playerStatus["nickname"].ToString());

		// レベルの設定
		lwfMain.SetText("text_level_profile", playerStatus["level"].ToString());

		// The title name comes from master data keyed by title_id, not from the response itself.
		string text_title = MasterData.Get("player.title", playerStatus["title_id"].ToInt())["name"].ToString();
		lwfMain.SetText("text_title", text_title);

		// フレンド数の設定
		lwfMain.SetText("text_friend_profile", playerStatus["friend_count"].ToString() + "/" + playerStatus["friend_max"].ToString() + _unitDict["UNIT_HUMAN"].ToString());

		JSON.JsonParse raidPlayerSummary = data["raidboss_summary"];
		// The same WIN_LABEL template is used for raid clears and PvP wins, with "count" filled
		// in.
		string text_win_raid = textDict["WIN_LABEL"].Trans(
			new Hashtable() { 
				{ "count", raidPlayerSummary["clear_count"].ToString() },
			});;
		
		lwfMain.SetText("text_win_raid", text_win_raid);

		// PVPクリア回数の設定
		JSON.JsonParse batllePlayerSummary = data["battle_summary"];
		string text_win_pvp = textDict["WIN_LABEL"].Trans(
			new Hashtable() { 
				{ "count", batllePlayerSummary["win_count"].ToString() },
			});
		lwfMain.SetText("text_win_pvp", text_win_pvp);


		LWF.Movie mvElem;

		// クラン招待ボタン
		mvElem = lwfMain.lwfSearchMovieInstance("applyGuildBtnMC");
		// Invite is disabled if the player already has an invitation, already belongs to a guild,
		// or is the viewer.
		if ((playerStatus["has_invitation_guild"].ToBoolean())
		    || playerStatus["guild"].Keys.Length > 0 || playerStatus["player_id"].ToString() == data["request_player_id"].ToString())
		{
			mvElem.GotoAndStop("deactivate");
		} else {
			mvElem.GotoAndStop(1);
		}

		// フレンド申請ボタン
		mvElem = lwfMain.lwfSearchMovieInstance("applyFriendBtnMC");
		// Friend request is enabled only when the server allows it and the profile is not the
		// viewer's own.
		if( playerStatus["can_apply_friend"].ToBoolean()
		    && playerStatus["player_id"].ToString() != data["request_player_id"].ToString()  ) {
			mvElem.GotoAndStop(1);
		} else {
			mvElem.GotoAndStop("deactivate");
		}

		// こんにちはボタン
		mvElem = lwfMain.lwfSearchMovieInstance("greetBtnMC");
		// Greeting and greeting log are disabled only on the viewer's own profile.
		if(playerStatus["player_id"].ToString() == data["request_player_id"].ToString()) {
			mvElem.GotoAndStop("deactivate");
		} else {
			mvElem.GotoAndStop(1);
		}

		// こんにちはログボタン
		mvElem = lwfMain.lwfSearchMovieInstance("logBtnMC");
		if(playerStatus["player_id"].ToString() == data["request_player_id"].ToString()) {
			mvElem.GotoAndStop("deactivate");
		} else {
			mvElem.GotoAndStop(1);
		}


		// Stored last so the invite and friend popups get the status of the profile just drawn.
		m_playerStatus = playerStatus;
	}

	//属性に紐づくセリフリストから一つランダムで取る
	private string pickUpCharactorComment(MCharactor charactor) {
		// Builds six candidate keys, free_1 through free_5 plus the current hour key, and sorts
		// them by fresh Guids, which shuffles them. It then returns the comment under the first
		// key; at 14:00 the pool includes "afternoon".
		JSON.JsonParse comments = charactor.Comments;

		var fixedCommentList = new List<string>();

		for (int i = 0; i < 5; i++) {
			string keyName = "free_" + (i + 1);
			fixedCommentList.Add(keyName);
		}

		fixedCommentList.Add(getHourCommentKey());

		//キーをランダムで指定する
		string pickUpKey = fixedCommentList.OrderBy(i => Guid.NewGuid()).ToArray()[0];

		return comments[pickUpKey].ToString();
	}

	/// <summary>
	/// Maps local hours to keys: 6–9 morning, 10–15 afternoon, 16–19 evening, and 20–23 and 0–5
	/// night (Enumerable.Range(start, count)). Hours 0–23 are all covered, so each hour gets one of
	/// these four keys.
	/// </summary>
	private string getHourCommentKey() {
		string hourKey = string.Empty;

		DateTime dt = DateTime.Now;

		var rangeObj01 = Enumerable.Range(6, 4);
		var rangeObj02 = Enumerable.Range(10, 6);
		var rangeObj03 = Enumerable.Range(16, 4);
		var rangeObj04 = Enumerable.Range(20, 4);
		var rangeObj05 = Enumerable.Range(0, 6);

		if(rangeObj01.Contains(dt.Hour)) {
			hourKey = "morning";
		} else if(rangeObj02.Contains(dt.Hour)) {
			hourKey = "afternoon";
		} else if(rangeObj03.Contains(dt.Hour)) {
			hourKey = "evening";
		} else if(rangeObj04.Contains(dt.Hour)) {
			hourKey = "night";
		} else if(rangeObj05.Contains(dt.Hour)) {
			hourKey = "night";
		} else {
			hourKey = string.Empty;
		}

		return hourKey;
	}

	#region こんにちはログ

		/// <summary>
		/// Requests the first 10 greetings (offset 0) for the shown player. When the response
		/// arrives, it binds each entry to a row of "otherListScroll" together with the requester's
		/// ID.
		/// </summary>
		public void setGreetingList() {
			string offset = "0";
			string limit = "10";

			HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/greet/list/" + offset + "/" + limit  + "/" + m_targetPlayerID + "/");
			request.Send((HTTP.ResponseMessage response) => {

				JSON.JsonParse[] responseObjArray = response.data["greet_list"].ToArray();
				string myPlayerId = response.data["request_player_id"].ToString();

				ScrollParts.setScroll<JSON.JsonParse>("otherListScroll", responseObjArray,
				                                      (JSON.JsonParse other, UIParts parts) => {

					// This local shadows the otherList field. Rows without an OthersList component
					// are left unfilled.
					OthersList otherList = parts.gameObject.GetComponent<OthersList>();
					if(otherList == null) {
						return;
					}

					otherList.setScrollList(other, myPlayerId);
				}); //ScrollParts.setScroll

			}); //request.Send()

		}  //setGreetingList()

/// ポップアップ１でok
/// ↓
/// ポップアップ２で文章を作って、送信を押したら
/// ↓
/// ポップアップを閉じて、送信APIに文章と相手のプレイヤーIdを食わして送る
/// ↓
/// responseでポップアップ３

/// ポップアップ２でキャンセルを押したら
/// ↓
/// ポップアップ１に戻る

		private void popupHandlerGreet1(string button_name, PopupParts popup) {
			// 前のポップアップを消す
			Singleton<PopupManager>.instance.hide(openedPopup);

			// 文章作成に移動
			openedPopup = Singleton<PopupManager>.instance.show(popupPartsGreet2, gameObject);
			// OK sends the greeting and Cancel goes back to the first popup, so the user can loop
			// between the two before sending.
			openedPopup.setHandler("okBT", new PopupParts.PopupHandler(popupHandlerGreet2));
			openedPopup.setHandler("cancelBT", new PopupParts.PopupHandler(popupHandlerGreet2Cancel));

			// The composing popup starts from the current m_comment, so earlier edits carry over.
			greet2Popup.setItem (m_comment, 1);
		}

		// サーバへ語った内容を送る
		private void popupHandlerGreet2(string button_name, PopupParts popup) {
			// 前のポップアップを消す
			Singleton<PopupManager>.instance.hide(openedPopup);

			// こんにちは送信
			string sendUrl = "/api/greet/comment/" + m_greetTargetPlayerId;
			// Posts m_comment to the player chosen in e_greetBT. The result popup is shown only
			// from the response callback, and no button handler is attached to it here.
			HTTP.RequestMessage request = HTTP.RequestManager.API.post(sendUrl);
			request.SetData("comment", m_comment);
			request.Send((HTTP.ResponseMessage responce) => {
				//　こんにちは送信完了
				openedPopup = Singleton<PopupManager>.instance.show(popupPartsGreet3, gameObject);

				greet3Popup.setItem(responce.data, 1);	
			});
		}

		/// <summary>
		/// Re-opens the first popup with the saved greet response and the current m_comment, so
		/// text typed so far is kept.
		/// </summary>
		private void popupHandlerGreet2Cancel(string button_name, PopupParts popup) {
			// 前のポップアップを消す
			Singleton<PopupManager>.instance.hide(openedPopup);

			// こんにちは
			openedPopup = Singleton<PopupManager>.instance.show(popupPartsGreet1, gameObject);
			openedPopup.setHandler("okBT", new PopupParts.PopupHandler(popupHandlerGreet1));

			greet1Popup.setItem(m_blessResult, m_comment);
		}

		// 文章作成のキャンセル
		private void e_cancelvBT(UIEvent ev) {
			// Hides whatever greeting popup openedPopup holds at the moment.
			Singleton<LWFManager>.instance.SetCanceledButton();

			Singleton<PopupManager>.instance.hide(openedPopup);
		}

		// テキストフィールドタップボタン
		private void e_txtInputBT(UIEvent ev) {
			//キーボードを開いて入力を促す
			Singleton<LWFManager>.instance.SetPushedButton();

			// 文字入力クリック
			KeyboardManager keymanager = Singleton<KeyboardManager>.instance;
			// The keyboard opens with m_comment filled in. Only INPUT_OK writes the text back, and
			// the display is fitted to at most 3 lines.
			keymanager.OpenKeyboard((mode, text) =>
			{
				if (mode == KeyboardManager.INPUT_OK)
				{
					lwfpopupGreet1.SetTextFitLineCount("text_comment", 3, text);
					m_comment = text;
				}
			}, m_comment);
		}

	#endregion
	
	/// <summary>
	/// Sends a one-element ID list as "player_ids". When the response arrives, it shows the
	/// confirmation and disables the button; setInitialScreen sets the button again from
	/// has_invitation_guild on the next load.
	/// </summary>
	private void e_applyGuildBT(UIEvent ev) {
		
		Singleton<LWFManager>.instance.SetPushedButton();

		// クランの招待
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guild/index/invite/send");
		var parsePlayerId = new List<string>();
		parsePlayerId.Add(m_targetPlayerID);

		request.SetData("player_ids", parsePlayerId);
		request.Send((HTTP.ResponseMessage response) => {
			// 確認ポップアップの表示
			PopupParts openedPopup = Singleton<PopupManager>.instance.show("popupInviteGuild", gameObject);
			popupInviteGuild.setItem(m_playerStatus);
			// The closure hides its own local popup, not the openedPopup field.
			openedPopup.setHandler("okBT", (string button_name, PopupParts popup) => {
				Singleton<PopupManager>.instance.hide(openedPopup);
			});

			// 招待ボタンをプッシュできないように
			lwfMain.lwfSearchMovieInstance("applyGuildBtnMC").GotoAndStop("deactivate");
		}); //request.Send()
	} //e_applyGuildBT

	private void e_applyFriendBT(UIEvent ev) {
		
		Singleton<LWFManager>.instance.SetPushedButton();

		// Same shape as the guild invite: post, confirm popup filled from m_playerStatus, then
		// disable the button.
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/friend/request/" + m_targetPlayerID);
		request.Send((HTTP.ResponseMessage responce) => {
			// 確認ポップアップの表示
			PopupParts openedPopup = Singleton<PopupManager>.instance.show("popupApplyFriend", gameObject);

			//ポップアップを開いてSetする
			applyPopup.setItem(m_playerStatus);

			openedPopup.setHandler("okBT", (string button_name, PopupParts popup) => {

				Singleton<PopupManager>.instance.hide(openedPopup);
			});

			// 申請ボタンをプッシュできないように
			lwfMain.lwfSearchMovieInstance("applyFriendBtnMC").GotoAndStop("deactivate");

		}); //request.Send()
	} //e_applyFriendBT

	/// <summary>
	/// Starts the greeting flow. The target is the shown player, or in list view the tapped row's
	/// "from_player_id". The response fills the first popup and is kept for the Cancel path.
	/// </summary>
	private void e_greetBT(UIEvent ev) {
		
		Singleton<LWFManager>.instance.SetPushedButton();

		m_greetTargetPlayerId = m_targetPlayerID;		

		if (m_isListView) {
			OthersList othersListData = ev.parts.gameObject.GetComponent<OthersList>();
			m_greetTargetPlayerId = othersListData.data["from_player_id"].ToString();
		}

		string sendUrl = "/api/greet/greet/" + m_greetTargetPlayerId;
		HTTP.RequestMessage request = HTTP.RequestManager.API.post(sendUrl);
		request.Send((HTTP.ResponseMessage responce) => {
			// ポップアップ１を開く
			openedPopup = Singleton<PopupManager>.instance.show(popupPartsGreet1, gameObject);
			openedPopup.setHandler("okBT", new PopupParts.PopupHandler(popupHandlerGreet1));

			greet1Popup.setItem(responce.data);

			// m_comment starts as the server's default text, which the second popup and the
			// keyboard then edit.
			m_comment = responce.data["default_comment"].ToString();
			m_blessResult = responce.data;
		});
	}

	/// <summary>
	/// Switches to the log view and loads it asynchronously, so the list fills in after the
	/// response arrives.
	/// </summary>
	private void e_logBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();

		mainScene.SetActive(false);
		otherList.SetActive(true);

		// ここでログを取得してくる。
		setGreetingList();

		m_isListView = true;
	}

	/// <summary>
	/// Reloads this scene for the tapped row's sender. The previous scene is then "othersPage", so
	/// startTo keeps the stack and pushes the new ID; args has one element, so backArg becomes
	/// null.
	/// </summary>
	private void e_profileBT(UIEvent ev) {
		
		Singleton<LWFManager>.instance.SetPushedButton();
		
		OthersList othersListData = ev.parts.gameObject.GetComponent<OthersList>()	;
		var sendPlayerId = othersListData.data["from_player_id"].ToString();

		Singleton<SceneManager>.instance.changeScene("othersPage", new object[]{ sendPlayerId });
	}

	/// <summary>
	/// Bound to the back key in Init. In list view it only returns to the profile; otherwise it
	/// pops the current ID and leaves the scene.
	/// </summary>
	private void e_side_returnBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton();
		
		// リストと他ユーザー情報の切り替え
		if (m_isListView) {
			
			mainScene.SetActive(true);
			otherList.SetActive(false);
			
			m_isListView = false;
			//リストビューから戻るに、と、前の画面に戻るを出し分ける
		} else {
			
			//　表示に行く前に、最後尾の要素を削除しておく
			_targetPlayerIDList.RemoveAt(_targetPlayerIDList.Count - 1);
			
			// After the pop, the previous page's backTo or GetSendAPI reads the new top. A stored
			// backArg is wrapped as the single argument to the back scene.
			if(backArg != null)
			{
				object[] pass = new object[1];
				pass[0] = backArg;
				
				//バックシーン起動時に引数を渡す
				Singleton<SceneManager>.instance.backScene(pass);
				
			}
			else
			{
				//CAUTION 戻る遷移にする
				Singleton<SceneManager>.instance.backScene();
			}
		}
		
	} //e_side_returnBT

}
