/*
 * Guild top scene with three tabs: top, invite and board. Each GameObject in pages is paired with
 * the tab movie named after it plus "MC". changeTab activates one page, marks its tab selected and
 * calls InitScreen on that page's IGuildTopTab component, so a tab loads its data each time it is
 * chosen. The static GetSendAPI refreshes GuildData.data from the server and sends non-members to
 * freeGuild.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildTopScene : SceneBase,UIReceiver{

	//=============================================
	//variable
	//=============================================
	//タブによって表示するページ
	public List<GameObject> pages = new List<GameObject>();
	//トップのタブ
	public LWFParts			lwfTab;
	private string			defaultTab = "tabTop";

	private LWFParts		guildTabLWF;

	private GameObject 		activeTab;
	
	private GuildSideMenu	sideMenu;
	//=============================================
	//static method
	//=============================================
	//どのシーンが呼ばれた場合でも、送信データを取ります
	public static bool GetSendAPI( System.Action continueFunc, object[] args = null ){
		//末期接続で部屋情報を取る必要がある
		HTTP.RequestMessage msg = HTTP.RequestManager.API.get("/api/guild/index/");
		// This version requests on every call and overwrites GuildData.data before the join check,
		// rather than reusing cached data.
		msg.Send( (HTTP.ResponseMessage response) => {
			GuildData.data = response.data;
			bool join = response.data["joined"].ToBoolean();
			if( !join ){
				SceneManager a = Singleton<SceneManager>.instance;
				a.changeScene("freeGuild");
			}
			else{
				continueFunc();
			}
		});
		return false; //送信しない
	}
	
	//=============================================
	//method
	//=============================================
	public override void Init(){
		base.Init();

		guildTabLWF    = guildTabLWF ?? GameObject.Find("LWFParts.guildTopTab").GetComponent<LWFParts>();
		//サイドメニュー
		sideMenu = sideMenu ?? GameObject.Find("guildTop/guildSideMenu").GetComponent<GuildSideMenu>();
		activeTab          = GameObject.Find(TAB_TOP);
	}
	
	public override void startTo( object[] args ){
		resetRecivers(gameObject);
		SceneManager a = Singleton<SceneManager>.instance;
		a.setBackground("Images/Background/back_guild", backgroundType);
		a.enableBackground();
		// startTo always resets to the top tab. backTo leaves the current tab as it was and only
		// restores the background and side menu.
		changeTab(TAB_TOP);
		
		sideMenu.SetSideTop();

	}
	
	public override void backTo( object[] args ){
		
		SceneManager a = Singleton<SceneManager>.instance;
		a.setBackground("Images/Background/back_guild", backgroundType);
		a.enableBackground();
		sideMenu.SetSideTop();

	}

	//==============================================================
	// Event
	//==============================================================
	//トップ画面へ
	private void e_tabTopBT( UIEvent ev ){
		if( !ev.touchEventp() ){
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		this.changeTab(TAB_TOP);
	}
	
	//招待プレイヤー
	private void e_tabInviteBT( UIEvent ev ){
		if( ev.touchEventp() ) {
			Singleton<LWFManager>.instance.SetPushedButton();
			this.changeTab(TAB_INVITE);
		}
	}
	
	//タイムライン
	private void e_tabBoardBT( UIEvent ev ){
		if( ev.touchEventp() ) {
			Singleton<LWFManager>.instance.SetPushedButton();
			this.changeTab(TAB_BOARD);
		}
	}
	
	// 開くタブを指定して変更
	private void changeTab( string tabName ) {
		foreach(GameObject obj in pages) {
			LWF.Movie selectMc = lwfTab.lwfSearchMovieInstance( obj.name + "MC" );
			// Page names must equal the tab constants (tabTop, tabInvite, tabBoard). If no page
			// matches, activeTab keeps its earlier value and that page is initialised again.
			if(obj.name == tabName) {
				obj.SetActive(true);
				activeTab = obj;
				lwfTab.setMovieSelected(selectMc,true);
			}
			else {
				obj.SetActive(false);
				lwfTab.setMovieSelected(selectMc,false);
			}
		}
		//選択したページに応じて初期化
		IGuildTopTab initScreenObject = activeTab.GetComponent<MonoBehaviour>() as IGuildTopTab;
		initScreenObject.InitScreen();
	}
	
	
	//=============================================
	// constant
	//=============================================
	private const string TAB_INVITE = "tabInvite";
	private const string TAB_TOP    = "tabTop";
	private const string TAB_BOARD  = "tabBoard";
	private const string TAB_STRUCTURE = ""; // タブはないけどデータとして保持
	
	//ユーザー詳細を見る
	public void e_userDetailBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			//押下時の処理
			Singleton<LWFManager>.instance.SetPushedButton();
			GuildInviteList instance = ev.parts.gameObject.GetComponent<GuildInviteList>();
			SceneManager a = Singleton<SceneManager>.instance;
			// Passes the row's player_id string as the only scene argument to othersPage.
			a.changeScene("othersPage",new object[]{instance.unregistedPlayer["player_id"].ToString()});
		}
	}

	//UI接続
	public void UIReceiverReset(){
	}
	
	public GameObject getDelegateUIReceiver(){
		return null;
	}
}
