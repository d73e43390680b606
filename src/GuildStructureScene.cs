/*
 * Guild facilities scene. On display it fetches the artifact list and writes each known artifact's
 * level into the top view. Tapping a facility asks GuildStructureInfo to load it, and that call's
 * callback swaps the top view for the detail object. isDetailActive records which view is showing,
 * so the return button goes back to the top only while the detail is open. The static GetSendAPI
 * sends players who have not joined a guild to freeGuild and otherwise continues.
 */
using UnityEngine;

public class GuildStructureScene : SceneBase,UIReceiver{
	private GuildSideMenu	sideMenu;
	private LWFParts		topLWF;			//トップ用LWF
	private GameObject		structureObject;//詳細情報用オブジェクト
	private GetText			textDict;
	private bool 			isDetailActive; //詳細情報表示中

	private JSON.JsonParse data;
	
	private System.Action okCallback = delegate() {};

	//送信種別を安全に受け取る
	public static bool GetSendAPI( System.Action continueFunc, object[] args = null )
	{
		// Guild index data is cached in GuildData.data. A request is made only when it is null,
		// and the join check then runs inside the response callback, so continueFunc runs later.
		// With cached data, the same check runs at once.
		if ( GuildData.data == null ){
			//末期接続で部屋情報を取る必要がある
			HTTP.RequestMessage msg = HTTP.RequestManager.API.get("/api/guild/index/");
			msg.Send( (HTTP.ResponseMessage response) => {
				GuildData.data = response.data;
				bool join = GuildData.data["joined"].ToBoolean();
				if( !join ){
					SceneManager a = Singleton<SceneManager>.instance;
					a.changeScene("freeGuild");
				}
				else{
					continueFunc();
				}
			});
		}else{
			bool join = GuildData.data["joined"].ToBoolean();
			if( !join ){
				SceneManager a = Singleton<SceneManager>.instance;
				a.changeScene("freeGuild");
			}
			else{
				continueFunc();
			}
		}
		// Returns false on both paths. Progress happens through continueFunc or the scene change,
		// not through the return value.
		return false; //送信しない
	}
	
	public override void Init(){
		base.Init();
		topLWF              = topLWF ?? GameObject.Find("LWFParts.guildStructureTop").GetComponent<LWFParts>();
		structureObject     = GameObject.Find("structure");
		sideMenu            = sideMenu ?? GameObject.Find("guildStructure/guildSideMenu").GetComponent<GuildSideMenu>();
		// Routes the side return button to e_side_returnBT, which is how the detail view gets
		// closed.
		returnButtonCallback = e_side_returnBT;
		//トップでコンテンツ表示
		isDetailActive = false;
		textDict = new GetText("ui_guild");
	}
	
	public override void startTo( object[] args ){
		resetRecivers(gameObject);
		SceneManager a = Singleton<SceneManager>.instance;
		a.setBackground("Images/Background/back_guild", backgroundType);
		a.enableBackground();
		
		sideMenu.SetSideStructure();

		//表示
		InitDisplay();
	}
	
	public override void backTo( object[] args ){
		
		SceneManager a = Singleton<SceneManager>.instance;
		a.setBackground("Images/Background/back_guild", backgroundType);
		a.enableBackground();
		sideMenu.SetSideStructure();

	}
	
	private void InitDisplay(){
		topLWF.gameObject.SetActive(true);
		// Top view on, detail off and the global back-return flag cleared. The level labels are
		// set only when the response arrives.
		structureObject.SetActive(false);

		SceneManager manager = Singleton<SceneManager>.instance;
		manager.getGlobalMenuParts().SetSceneBackReturn(false);
		//データ取得
		HTTP.RequestMessage msg = HTTP.RequestManager.API.get("/api/guild/artifact/list");
		msg.Send((HTTP.ResponseMessage response) =>{
			// The whole response is kept in data. Artifact ids outside 1 to 6 match no branch and
			// are ignored.
			data = response.data;
			//情報表示
			foreach ( JSON.JsonParse item in response.data["artifact_list"].ToList() ){
				if( item["artifact_id"].ToInt() == 4 ){
					SetText("text_gymnasiumLevel","Lv."+item["level"].ToString());				//体育館
				}else if( item["artifact_id"].ToInt() == 3 ){
					SetText("text_schoolRoom3Level","Lv."+item["level"].ToString());			//学習教室（薄いパープル）
				}else if( item["artifact_id"].ToInt() == 1 ){
					SetText("text_schoolRoom1Level","Lv."+item["level"].ToString());			//学習教室（薄いブルー）
				}else if( item["artifact_id"].ToInt() == 2 ){
					SetText("text_schoolRoom2Level","Lv."+item["level"].ToString());			//学習教室（薄いピンク）
				}else if( item["artifact_id"].ToInt() == 6 ){
					SetText("text_scienceRoomLevel","Lv."+item["level"].ToString());			//理科室
				}else if( item["artifact_id"].ToInt() == 5 ){
					SetText("text_artRoomLevel","Lv."+item["level"].ToString());				//美術室
				}
			}
		});
	}
	
	//===============================================================================
	//イベント
	//詳細からトップへ戻る
	//===============================================================================
	private void e_side_returnBT( UIEvent ev ){
		Singleton<LWFManager>.instance.SetCanceledButton();
		// When the top view is already showing, only SetCanceledButton runs. Closing the detail
		// reruns InitDisplay, which fetches the artifact list again.
		if( isDetailActive ){
			InitDisplay();
			isDetailActive = false;
		}
	}
	
	//建物詳細表示
	private void setStructureInfo( int structure_type ){
		//初期状態では非表示、クリックされた際にアクティベート
		GuildStructureInfo s = structureObject.GetComponent<GuildStructureInfo>();
		// The view switch lives in the callback handed to SetStructureInfo, so the detail appears
		// only when that call invokes it. SetSceneBackReturn(true,true) enables back-return while
		// the detail is open.
		s.SetStructureInfo( structure_type, () => {
			structureObject.SetActive(true);
			topLWF.gameObject.SetActive(false);

			isDetailActive = true;
			Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true,true);
		});
	}
	
	private void e_structureSchoolRoom1BT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			Singleton<LWFManager>.instance.SetPushedButton();
			setStructureInfo(1);
		}
	}
	private void e_structureSchoolRoom2BT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			Singleton<LWFManager>.instance.SetPushedButton();
			setStructureInfo(2);
		}
	}
	private void e_structureSchoolRoom3BT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			Singleton<LWFManager>.instance.SetPushedButton();
			setStructureInfo(3);
		}
	}
	private void e_structureGymnasiumBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			Singleton<LWFManager>.instance.SetPushedButton();
			setStructureInfo(4);
		}
	}
	private void e_structureScienceRoomBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			Singleton<LWFManager>.instance.SetPushedButton();
			setStructureInfo(6);
		}
	}
	private void e_structureArtRoomBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			Singleton<LWFManager>.instance.SetPushedButton();
			// Art room passes 5 and science room 6, matching the artifact ids InitDisplay uses for
			// their level labels.
			setStructureInfo(5);
		}
	}

	public void UIReceiverReset(){
	}
	
	public GameObject getDelegateUIReceiver(){
		return null;
	}
}
