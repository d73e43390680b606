/*
 * Runs the event ranking screen. GetAPI stores the entry mode in a static field and builds a bulk
 * request for one ranking page plus player statuses. startTo and backTo call InitUI, which reads
 * both results from sceneData. InitUI then either closes the screen on timeout or initialises the
 * ranking and reward tabs. The tabs slide between saved positions and a lowered hidden spot, while
 * animActive holds bit flags during slides. Every e_ handler returns early while any flag is set,
 * and the tab-specific ones forward to the active tab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScenarioQuestEventScene : SceneBase,UIReceiver {

	/// <summary>
	/// This is added to a tab's saved y to park it out of view, so a saved y of 0 becomes -650.
	/// </summary>
	public const float TAB_HIDE_MOVE_Y = -650.0f;
	public const float SIDE_HIDE_MOVE_X = 200.0f;
	/// <summary>
	/// The ranking page size is sent in the request path.
	/// </summary>
	public const int   LIMIT = 20;
	/// <summary>
	/// These bit flags are combined in animActive. A show and a hide can run together, giving 0x03.
	/// </summary>
	private const int ANIM_KIND_SHOW = 0x01;
	private const int ANIM_KIND_HIDE = 0x02;
	public enum	ARG_KIND {
		ARG_KIND_TOP	,	// 通常
		ARG_KIND_MYRANK	,	// 自分のRANK中心
		ARG_KIND_KEEP	,	// 維持
	}

	public LWFParts hearerParts;
	public LWFParts sideScenarioQuestParts;
	public GameObject rankingObj;
	public GameObject rewardObj;
	public PopupParts rulePopupParts;

	private GameObject m_activeTab;
	//アクティブ表示アニメ
	private int animActive;
	private GameObject hideObj;

	private Dictionary<int, Vector3> defaultPositions;
	private GetText textDict;

	/// <summary>
	/// The field is static so the mode parsed in GetAPI is still available to InitUI on the scene
	/// instance.
	/// </summary>
	private static ARG_KIND kindFirst = ARG_KIND.ARG_KIND_TOP;
	// API
	public static HTTP.RequestMessage GetAPI(object[] args){
		kindFirst = ARG_KIND.ARG_KIND_TOP;
		// args[0] is unboxed as an int and cast to the enum. Null or empty args keep TOP.
		if(args != null && (args).Length >= 1){
			kindFirst = (ARG_KIND)((int)args[0]);
		}
		// KEEP sends no request, and InitUI returns at once, leaving the screen as it was.
		if(kindFirst == ARG_KIND.ARG_KIND_KEEP){ return null; }
		string offset = "0";
		// TOP requests /event_ranking/0/20, while MYRANK puts "-" in place of the offset:
		// /event_ranking/-/20.
		if(kindFirst == ARG_KIND.ARG_KIND_MYRANK){ offset = "-"; }

		HTTP.BulkRequest request = HTTP.RequestManager.API.bulk();
		request.AddGet("/api/scenarioquest/event_ranking/" + offset + "/" + LIMIT, null, "ranking");
		//上限を越えているのでtmpkeyに入れる
		request.AddPost("/api/player/status", new Hashtable(){{"player_list", "$.ranking.ranking_list[*].value"}});

		return request;
	}

	public override void Init()
	{
		base.Init ();

		// Positions are recorded only once, so the tabs must sit at their shown positions at the
		// first Init.
		if(defaultPositions == null){
			defaultPositions = new Dictionary<int, Vector3>();
			registerPosition(rankingObj);
			registerPosition(rewardObj);
		}
	}

	public override void startTo(object[] args){
		base.startTo(args);
		InitUI();
	}

	public override void backTo(object[] args)
	{
		base.backTo(args);
		InitUI();
	}

	private void InitUI()
	{
		if(kindFirst == ARG_KIND.ARG_KIND_KEEP){ return; }
		// results[0] and results[1] follow the order in which GetAPI added the ranking and status
		// requests.
		var data = sceneData["results"][0];
		var playerList = sceneData["results"][1]["player_list"];
		textDict = new GetText("ui_scenarioquest");

		//終了していたら閉じる
		if(data["is_timeout"].ToBoolean()){
			rankingObj.SetActive(false);
			rewardObj.SetActive(false);
			Singleton<PopupManager>.instance.showPopup(
				textDict["EVENT_TIME_OUT_RANKING"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, null, (name, popup) =>
			{
				popup.hide();
				Singleton<SceneManager>.instance.changeScene("userHome", null, true);
			});
			return ;
		}
		
		rankingObj.SetActive(true);
		rewardObj.SetActive(true);

		SceneManager gm = Singleton<SceneManager>.instance;
		gm.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		gm.enableBackground();
		
		//rankingを表示
		var ranking = rankingObj.GetComponent<MonoBehaviour>() as ISQEventTabBase;
		ranking.Init(ref data, ref playerList, kindFirst);
		// Forced moves snap without a tween, so their completion callbacks never run. That is why
		// animActive is reset to 0 below.
		ShowTab(rankingObj, true);

		//rewardを初期化
		var reward = rewardObj.GetComponent<MonoBehaviour>() as ISQEventTabBase;
		reward.Init(ref data, ref playerList, kindFirst);
		// The forced hide parks rewardObj below view but leaves it active, because HideAnimEndCB
		// is not called.
		HideTab(rewardObj, true);

		//初期表示はrankのみ
		m_activeTab = rankingObj;
		animActive = 0;
	}

	private void registerPosition(GameObject go){
		// The key is the instance ID. ShowTab and HideTab index this dictionary, so they only
		// accept registered objects.
		defaultPositions[go.GetInstanceID()] = go.transform.position;
	}

	private void ShowTab(GameObject target, bool fouce)
	{
		target.SetActive(true);
		// Activating first matters because moveTo tweens only active objects.
		moveTo(target, defaultPositions[target.GetInstanceID()], fouce, "AnimEndCB");
		animActive |= ANIM_KIND_SHOW;
	}

	private void HideTab(GameObject target, bool fouce)
	{
		//一度defaultpositionからyを足した座標をstart_posに設定する
		Vector3 start_pos = defaultPositions[target.GetInstanceID()];
		start_pos.y += TAB_HIDE_MOVE_Y;
		moveTo (target, start_pos, fouce, "HideAnimEndCB");
		//非表示予定のタブを登録
		hideObj = target;
		animActive |= ANIM_KIND_HIDE;
	}
	
	private void AnimEndCB()
	{
		// This clears just the show bit, so 0x03 becomes 0x02 while a hide is still running.
		animActive &= ~ANIM_KIND_SHOW;
	}
	
	private void HideAnimEndCB()
	{
		animActive &= ~ANIM_KIND_HIDE;
		if(hideObj != null){
			hideObj.SetActive(false);
		}
	}

	private bool IsAnim()
	{
		return animActive != 0;
	}

	private void moveTo(GameObject target, Vector3 pos, bool force = true, string oncomplete = null) {
		if(force) {
			target.transform.position = pos;
		}else if(target.activeSelf) {
			if(oncomplete == null) {
				iTween.MoveTo(target, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "x", pos.x, "y", pos.y, "z", pos.z
				                                  ,  "time", 0.3f));
			}else {
				iTween.MoveTo(target, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "x", pos.x, "y", pos.y, "z", pos.z
				                                  ,  "time", 0.3f, "oncomplete", oncomplete, "oncompletetarget", this.gameObject));
			}
		}
	}

	//ページ内
	public void e_ruleBT(UIEvent ev){
		if(IsAnim()){return;}
		if( !ev.singleTapEventp() && !ev.longPressEventp() ){ return ;}
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<PopupManager>.instance.showNewsPopup("/scenarioquest/detail/", 2);
	}

	//報酬ページ移動
	public void e_rewardBT(UIEvent ev){
		if(IsAnim()){return;}
		if( !ev.singleTapEventp() && !ev.longPressEventp() ){ return ;}
		Singleton<LWFManager>.instance.SetPushedButton();

		// The switch happens only from the ranking tab, so tapping again on the reward tab does
		// nothing.
		if(m_activeTab == rankingObj)
		{
			HideTab(rankingObj, false);
			ShowTab(rewardObj, false);
			//各タブを横方向に表示する物をアクティブに
			var ranking = rankingObj.GetComponent<MonoBehaviour>() as ISQEventTabBase;
			ranking.HideSide();
			var reward = rewardObj.GetComponent<MonoBehaviour>() as ISQEventTabBase;
			reward.ShowSide();

			m_activeTab = rewardObj;
		}
	}

	//ランキングに戻る
	public void e_returnRankingBT(UIEvent ev){
		if(IsAnim()){return;}
		if( !ev.singleTapEventp() && !ev.longPressEventp() ){ return ;}
		Singleton<LWFManager>.instance.SetPushedButton();

		if(m_activeTab == rewardObj)
		{
			ShowTab(rankingObj, false);
			HideTab(rewardObj, false);
			//各タブを横方向に表示する物をアクティブに
			var ranking = rankingObj.GetComponent<MonoBehaviour>() as ISQEventTabBase;
			ranking.ShowSide();
			var reward = rewardObj.GetComponent<MonoBehaviour>() as ISQEventTabBase;
			reward.HideSide();
			
			m_activeTab = rankingObj;
		}
	}

	//シナリオクエスト画面に戻る
	public void e_scenarioQuestBT(UIEvent ev){
		if(IsAnim()){return;}
		if( !ev.singleTapEventp() && !ev.longPressEventp() ){ return ;}
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("scenarioSelect");
	}

	//タブの各処理
	//詳細報酬表示
	public void e_playerRewardDetailBT(UIEvent ev){
		if(IsAnim()){return;}
		// The event goes to whichever tab m_activeTab currently points at.
		var currentTabParam = m_activeTab.GetComponent<MonoBehaviour>() as ISQEventTabBase;
		currentTabParam.e_playerRewardDetailBT(ev);
	}
	//RANKING順序
	public void e_sortBT(UIEvent ev){
		if(IsAnim()){return;}
		var currentTabParam = m_activeTab.GetComponent<MonoBehaviour>() as ISQEventTabBase;
		currentTabParam.e_sortBT(ev);
	}
	//20人次へ
	public void e_next20BT(UIEvent ev){
		if(IsAnim()){return;}
		var currentTabParam = m_activeTab.GetComponent<MonoBehaviour>() as ISQEventTabBase;
		currentTabParam.e_next20BT(ev);
	}	
	//20人前へ
	public void e_prev20BT(UIEvent ev){
		if(IsAnim()){return;}
		var currentTabParam = m_activeTab.GetComponent<MonoBehaviour>() as ISQEventTabBase;
		currentTabParam.e_prev20BT(ev);
	}	
	//プレイヤーの詳細表示（リーダーカードタップ)
	private void e_playerDetailBT(UIEvent ev){
		if(IsAnim()){return;}
		var currentTabParam = m_activeTab.GetComponent<MonoBehaviour>() as ISQEventTabBase;
		currentTabParam.e_playerDetailBT(ev);
	}
	
	//UIreceiver関連
	public void UIReceiverReset(){}
	public GameObject getDelegateUIReceiver(){return null;}
}
