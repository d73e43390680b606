/*
 * Board tab of the guild top. InitScreen fetches up to 100 posts, sorts them newest id first and
 * fills the scroll with GuildBoardList rows, passing in the viewer's role. Posting opens a popup;
 * the keyboard fills inputContribute, and OK runs okCallback, which sends the text and reloads.
 * Deleting stores the tapped row's post in targetBoard and shows a confirmation popup; the delete
 * button then sends that post's id and reloads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GuildTopTabBoard : MonoBehaviour,UIReceiver,IGuildTopTab {

	public LWFParts lwfParts;
	public LWFParts contributeLwfParts;
	GetText textDict;
	
	//コメントスクロールオブジェクト
	private GameObject boardSrollObject;
	//あなたの権限
	GuildRole role;
	
	//削除対象の掲示板
	JSON.JsonParse targetBoard;
	
	/// <summary>
	/// Starts as a no-op, so OK does nothing until e_contributeBT assigns the posting action.
	/// </summary>
	private System.Action okCallback = delegate() {};
	
	//コンテンツ本文格納用
	private string inputContribute = string.Empty;

	public void Awake(){
		boardSrollObject = GameObject.Find("boardScroll");
		lwfParts = lwfParts ?? GameObject.Find("LWFParts.guildTopBoardBase").GetComponent<LWFParts>();
		textDict = new GetText("ui_guild");
	}
	
	/// <summary>
	/// 掲示板情報を利用して初期化
	/// </summary>
	public void InitScreen() {
		HTTP.RequestMessage msg = HTTP.RequestManager.API.get("/api/guild/bbs/list/0/100");
		msg.Send((HTTP.ResponseMessage response) =>{
			//掲示板
			//あなたの権限
			role = new GuildRole(response.data["role"].ToInt());
			List<JSON.JsonParse> list = response.data["message_list"].ToList();

			//ソート（掲示板ID降順）
			list.Sort(delegate(JSON.JsonParse j1, JSON.JsonParse j2) {
				int i1 = j1["id"].ToInt();
				int i2 = j2["id"].ToInt();
				// Sorts in descending order of id: comparing ids 5 and 9 returns 4, which is
				// positive, so 9 is placed before 5.
				return (i2 - i1);
			});


			ScrollParts.setScroll<JSON.JsonParse>(boardSrollObject, list, (item,parts) => {
				GuildBoardList boardInstance = parts.gameObject.GetComponent<GuildBoardList>();
			    // Rows without a GuildBoardList component are left unfilled.
			    if ( boardInstance == null ){
			        return;
			    }
				boardInstance.setItem( item , role);
			});
		});
	}
	

	// OK
	private void e_okBT(UIEvent ev) {
		if(ev.singleTapEventp() || ev.longPressEventp()) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();

			var popup = ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
			Singleton<PopupManager>.instance.hide(popup);
			
			// The popup is hidden before the callback runs.
			if(okCallback != null)
				okCallback();
		}
	}
	
	//投稿
	private void e_contributeBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();

			// The popup is prefilled with any earlier unsent text, because inputContribute is
			// cleared only after a successful post.
			Singleton<PopupManager>.instance.show("Popup.PopUpGuildTopContribute",gameObject);
			//データの受け渡し
			contributeLwfParts.SetText("text_inputContribute",inputContribute);
			//OKでコールバック処理
			okCallback = () => {
				//入力値チェック
				if( inputContribute == string.Empty ){
					//入力が無ければエラー
					Singleton<PopupManager>.instance.showErrorPopup( textDict["ERROR_MESSAGE_COMMENT"].ToString() );
					// Empty text shows an error and sends nothing.
					return;
				}

				HTTP.RequestMessage msg = HTTP.RequestManager.API.post("/api/guild/bbs/post/");
				msg.SetData("message",inputContribute);
				// The stored text is cleared only inside this success callback, after the list
				// reload starts.
				msg.Send((HTTP.ResponseMessage response) =>{
					//投稿成功（APIはデータ空です）
					//リストを再度表示
					InitScreen();
					
					//入力初期化
					inputContribute = string.Empty;
				});
			};
		}
	}
	
	//投稿文章を入力
	private void e_inputContributeBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();
			
			Singleton<KeyboardManager>.instance.OpenKeyboard( (ok,text) =>{
				//キーボード表示
				contributeLwfParts.SetTextFitLineCount("text_inputContribute", 4, text);
				inputContribute = text;
			},inputContribute);
			// The keyboard gets a limit of 54, and the popup shows the text over up to four lines.
			Singleton<KeyboardManager>.instance.SetLimit(54);
		}
	}
	
	//削除ボタン
	private void e_dustBoxBT( UIEvent ev ){
		
		//削除確認
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();

			GuildBoardList boardInstance      = ev.parts.gameObject.GetComponent<GuildBoardList>();
			// targetBoard holds the post until e_deleteBT sends it. The popup repeats the row's
			// nickname, date, message and card.
			targetBoard = boardInstance.board;
			
			PopupParts pop = Singleton<PopupManager>.instance.show("Popup.PopUpGuildTopDelete", gameObject);
			//popupにあとから値を入れる
			pop.lwfParts.SetText("text_contributeUser", targetBoard["nickname"].ToString());
			Utils.DateTime boardDate = new Utils.DateTime(targetBoard["created_at"].ToString());
			pop.lwfParts.SetText("text_contributeDate", boardDate.formatTo());
			pop.lwfParts.SetText("text_contribute", targetBoard["message"].ToString());
			MPlayerCard card = new MPlayerCard(targetBoard["leadercard"]);
			pop.lwfParts.SetTexture("0_cardThumbImg",card.GetThumbnailPath(  ImageSize.Small ));
			
		}
	}
	
	private void e_deleteBT( UIEvent ev ){
		//削除実行
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();

			HTTP.RequestMessage msg = HTTP.RequestManager.API.post("/api/guild/bbs/delete/");
				// The post id is sent under the "message" key.
				msg.SetData("message"   , targetBoard["id"].ToInt() );
			msg.Send((HTTP.ResponseMessage response) =>{
				//削除
				var popup = ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
				Singleton<PopupManager>.instance.hide(popup);
				//先に変数の中身を削除
				targetBoard = null;
				//リロード
				InitScreen();
			});
		}
	}
	
	public void UIReceiverReset(){
	}
	
	public GameObject getDelegateUIReceiver(){
		return null;
	}
}
