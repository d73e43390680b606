/*
 * Invite tab of the guild top. InitScreen posts an optional level filter, stores the returned
 * unregistered players and lists them with GuildInviteList rows, showing a localized message when
 * the list is empty. A player can be invited from a row, or every listed player at once, through
 * the same send endpoint. The result popup lists the nicknames the server reports as invited, and
 * OK reruns the search. The search and reload buttons both just call InitScreen with the current
 * level text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class GuildTopTabInvite : MonoBehaviour,UIReceiver,IGuildTopTab {
	public LWFParts lwfParts;
	//スクロールオブジェクト
	public GameObject inviteSrollObject;
	GetText textDict;
	
	/// <summary>
	/// Holds the last search result. e_allApplyBT builds its send list from it, so it covers only
	/// what InitScreen last loaded.
	/// </summary>
	private List<JSON.JsonParse> invitePlayerIdList = new List<JSON.JsonParse>();
	
	private System.Action okCallback = delegate() {};

	//検索用ランク
	private string searchGuildLevel = string.Empty;
	public string testSearchLevel = "1";
	
	public void Awake(){
		lwfParts = lwfParts ?? GameObject.Find("LWFParts.guildTopInviteBase").GetComponent<LWFParts>();
		textDict = new GetText("ui_guild");
	}
	
	//初期化
	public void InitScreen() {
		HTTP.RequestMessage msg = HTTP.RequestManager.API.post("/api/guild/index/invite/search/");
		// An empty level sends no filter at all.
		if( searchGuildLevel != string.Empty ){
			msg.SetData("level", searchGuildLevel);
		}
		msg.Send((HTTP.ResponseMessage response) =>{
			// The player list is read twice: once stored here and once as the array the scroll is
			// built from.
			invitePlayerIdList = response.data["unregistered_player_list"].ToList();

			ScrollParts inviteScrollParts = inviteSrollObject.GetComponent<ScrollParts>();
			inviteScrollParts.SetNoneDataText(textDict["MESSAGE_NONE_DATA_GUILD_SEARCH"].ToString());
			
			ScrollParts.setScroll<JSON.JsonParse>(inviteSrollObject, response.data["unregistered_player_list"].ToArray(), (item,parts) => {
				GuildInviteList inviteInstance = parts.gameObject.GetComponent<GuildInviteList>();
			    if ( inviteInstance == null ){
			        return;
			    }
				inviteInstance.setItem( item );
			});
		});
	}
	
	//============================================
	//イベント
	//============================================
	//検索ランク入力ボタン
	public void e_searchInputBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();

			Singleton<KeyboardManager>.instance.OpenKeyboard( (ok,text) =>{
				lwfParts.SetText("text_searchLevel", text);
				searchGuildLevel = text;
			},searchGuildLevel,TouchScreenKeyboardType.NumberPad);
			Singleton<KeyboardManager>.instance.SetLimit(3);
		}
	}
	
	//検索ボタン
	private void e_searchBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();
			SearchInvitationPlayer();
		}
	}
	
	//再検索
	private void e_reloadBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();
			SearchInvitationPlayer();
		}
	}
	
	//検索実行
	private void SearchInvitationPlayer(){
		//入力値を元に未加入者リストを再検索
		InitScreen();
	}
	
	//招待ボタン
	public void e_inviteBT( UIEvent ev ){
		
		//招待実行
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();
			
			GuildInviteList instance      = ev.parts.gameObject.GetComponent<GuildInviteList>();
			JSON.JsonParse unRegistedPlayer = instance.unregistedPlayer;
			List<String> sendList = new List<String>();
			// Sends a one-element list holding the row's player_id, the same shape e_allApplyBT
			// sends for many players.
			sendList.Add(unRegistedPlayer["player_id"].ToString());
			
			HTTP.RequestMessage msg = HTTP.RequestManager.API.post("/api/guild/index/invite/send/");
			msg.SetData("player_ids", sendList);
			msg.Send((HTTP.ResponseMessage response) =>{
				PopupParts pop = Singleton<PopupManager>.instance.show("Popup.PopUpGuildTopInvite", gameObject);
				string inviteString = string.Empty;
				//招待済み情報を整形
				foreach( JSON.JsonParse response_member in response.data["success_invitation_list"].ToList() ){
					// Each invited nickname is put into the TEXT_INVITE_NAME template. Here no
					// newline is added between entries, unlike in e_allApplyBT.
					inviteString += textDict["TEXT_INVITE_NAME"].Trans( new Hashtable(){ {"nickname" , response_member["nickname"].ToString()}} );//パース
				}
				// The combined text becomes a single white item at size 28 in the popup's
				// ScrollArea, inside a 450 by 395 rect starting at x -225.
				ScrollParts.setScroll( "ScrollArea", new string[]{inviteString.ToString()}, (item,parts) => {
					TextParts textParts = parts as TextParts;
					if ( parts == null ) {
						return;
					}
					textParts.setColor( Color.white );
					textParts.setText(item, 28, new Rect(-225 , 0, 450, 395), 1f);
				});
				// okCallback is set only after the send succeeds, so OK on the result popup reruns
				// the search.
				okCallback = () => {
					SearchInvitationPlayer();
				};
			});
		}
	}
	
	//全員に招待するボタン
	public void e_allApplyBT( UIEvent ev ){
		
		//招待実行
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();
			
			//未招待プレイヤー
			List<String> sendList = new List<String>();
			foreach( JSON.JsonParse unregistedPlayer in invitePlayerIdList ){
				sendList.Add(unregistedPlayer["player_id"].ToString());
			}
			// With no loaded players, nothing is sent and no popup appears.
			if( sendList.Count <= 0 ){
				return;
			}
			
			HTTP.RequestMessage msg = HTTP.RequestManager.API.post("/api/guild/index/invite/send/");
			msg.SetData("player_ids", sendList);
			msg.Send((HTTP.ResponseMessage response) =>{
				PopupParts pop = Singleton<PopupManager>.instance.show("Popup.PopUpGuildTopInvite", gameObject);
				// This path clears text_contribute on the popup, which the single invite does not.
				pop.lwfParts.SetText("text_contribute" , string.Empty);
				string inviteString = string.Empty;
				//招待済み情報を整形
				foreach( JSON.JsonParse response_member in response.data["success_invitation_list"].ToList() ){
					// Each nickname line ends with a newline here, so entries are split across
					// lines in the scroll.
					inviteString += textDict["TEXT_INVITE_NAME"].Trans( new Hashtable(){ {"nickname" , response_member["nickname"].ToString()}} ) + "\n";//パース
				}
				ScrollParts.setScroll( "ScrollArea", new string[]{inviteString.ToString()}, (item,parts) => {
					TextParts textParts = parts as TextParts;
					if ( parts == null ) {
						return;
					}
					textParts.setColor( Color.white );
					textParts.setText(item, 28, new Rect(-225 , 0, 450, 395), 1f);
				});
				okCallback = () => {
					SearchInvitationPlayer();
				};
			});
		}
	}
	
	//ユーザー詳細を見る
	public void e_userDetailBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();
			GuildInviteList instance = ev.parts.gameObject.GetComponent<GuildInviteList>();
			SceneManager a = Singleton<SceneManager>.instance;
			// Same as the handler in GuildTopScene: opens othersPage with the row's player_id.
			a.changeScene("othersPage",new object[]{instance.unregistedPlayer["player_id"].ToString()});
		}
	}

	private void e_okBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ) {
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();
			
			var popup = ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
			// Hides the popup first, then runs the search callback set by the last successful
			// invite.
			Singleton<PopupManager>.instance.hide(popup);
			
			if(okCallback != null)
				okCallback();
		}
	}
	
	public void UIReceiverReset(){
	}
	
	public GameObject getDelegateUIReceiver(){
		return null;
	}
}
