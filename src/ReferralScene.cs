/*
 * Runs the referral screen: it shows the player's own referral code and the completed count, takes
 * a friend's code to submit, lists players on both sides of a referral, and offers detail and
 * review buttons. loadIndexData runs on both start and return, and rebuilds everything from
 * sceneData, including m_listData, which the success-list popup draws from. Submitting a code
 * posts it, inserts the returned player at the front of the list and shows the reward popup.
 * Popups are opened first and then filled.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReferralScene : SceneBase, UIReceiver {
	// 开发用De
	public string testReferralCode = string.Empty;
	public LWFParts lwfParts;
	public LWFParts lwfPopupBase;
	public ReferralPopupScrollParts detailScroll;
	public ScrollParts m_scrollArea;

	/// <summary>
	/// The referral texts come from ui_referral. copy_textDict supplies only the copy-done message
	/// from ui_option.
	/// </summary>
	private GetText m_textDict;
	private GetText copy_textDict;
	//返信Itemデータ
	private List<ReferralListData> m_listData = new List<ReferralListData>();
	//入力Referral Code
	private string m_inputedReferralCode = string.Empty;
	//MyCode
	private string m_myCode;
	/// <summary>
	/// loadIndexData fills this and e_bannerBT shows it in the detail popup.
	/// </summary>
	private string m_detailStr = string.Empty;
	/// <summary>
	/// This is read from sceneData. While it is false, the review button first posts the reward
	/// claim before opening the review page.
	/// </summary>
	private bool is_accept_review_reward;
	public void UIReceiverReset(){
	}
	private GetText _unitDict;
	public GameObject getDelegateUIReceiver(){return null;}

	// Initialization
	public override void Init(){
		base.Init();
		copy_textDict = new GetText("ui_option");
		// The ?? keeps an existing dictionary when Init runs again.
		m_textDict = m_textDict ?? new GetText("ui_referral");

		//banner
		lwfParts.lwfSearchMovieInstance("bannerMC").SetVisible(false);
		lwfParts.lwfSearchMovieInstance("checkMC").Move(0.0f, 70.0f);
		_unitDict = new GetText("label_unit");
		//list
		if(m_scrollArea != null){
			// The no-data text is set only when a scroll area is assigned.
			m_scrollArea.SetNoneDataText(m_textDict["MESSAGE_NONE_REFERRAL_MENBER"].ToString());
		}
	}

	//データURL
	public static HTTP.RequestMessage GetSendAPI(object[] args){
			// The args are not used. Every call builds the same GET for the referral index.
			HTTP.RequestMessage request  = HTTP.RequestManager.API.get("/api/referral/index");
			return request;
		}
	//enter
	public override void startTo(object[] args){
		resetRecivers(gameObject);

		SceneManager gm = Singleton<SceneManager>.instance;
		gm.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		gm.enableBackground();
		// Entering the scene drops any code typed before.
		m_inputedReferralCode = string.Empty;
		lwfParts.lwfSearchMovieInstance("bannerMC").SetVisible(true);
		lwfParts.SetTexture("_bannerImg", "/Images/Referral/banner");
		//データシーン
		loadIndexData();
	}

	//backTo
	public override void backTo(object[] args){
		SceneManager gm = Singleton<SceneManager>.instance;
		gm.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		gm.enableBackground();
		m_inputedReferralCode = string.Empty;
		//シーンデータ取得
		loadIndexData();
	}

	//successNumBT
	private void e_successNumBT(UIEvent ev){
		//判断
		if(!ev.singleTapEventp()&& !ev.longPressEventp()){ return ;}
		Singleton<LWFManager>.instance.SetPushedButton();

		//popupオープン
		Singleton<PopupManager>.instance.show("Popup.successListPopup", base.gameObject);
		// The scroll is filled after the popup is shown, from the m_listData built by
		// loadIndexData.
		setScroll();
	}

	//inputTxtBT
	private void e_inputTxtBT(UIEvent ev){
		Singleton<LWFManager>.instance.SetPushedButton();

		//キーボード表示
		Singleton<KeyboardManager>.instance.OpenKeyboard(
			(mode, text) => {
				// Only the OK result updates anything. The label shows the code wrapped in a
				// colour tag, while the raw text is kept for submitting.
				if(mode == KeyboardManager.INPUT_OK){
					lwfParts.SetText("text_friendCode", colorTagString(text));
					m_inputedReferralCode = text;
				}
			},m_inputedReferralCode);
		// The input limit of 4 is set after the keyboard has been opened.
		Singleton<KeyboardManager>.instance.SetLimit(4);
	}

	//inputOkBT
	private void e_inputOkBT(UIEvent ev){
		Singleton<LWFManager>.instance.SetPushedButton();

		//コードが空でないかチェック
		if(m_inputedReferralCode == null || m_inputedReferralCode.Length == 0){
			// An empty or null code is rejected here, without sending a request.
			Singleton<PopupManager>.instance.showErrorPopup(m_textDict["MESSAGE_NOT_INPUT_REFERRAL"].ToString());
			return;
		}

		//APISend
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/referral/accept");
		request.SetData("referral_code", m_inputedReferralCode);
		request.Send((responce) => {

			//返信リスト更新
			var listData = new ReferralListData(responce.data["referral_player"]);
			listData.type = 1;
			m_listData.Insert(0, listData);

			//入力済みで表示
			LWF.Movie movie = lwfParts.lwfSearchMovieInstance("inputIdMC");
			// Frame 2 is the "code already entered" state, the same frame loadIndexData picks when
			// from_player_list is not empty.
			movie.GotoAndStop(2);

			//ポップアップ
			Singleton<PopupManager>.instance.showGetRewardPopup(
				responce.data["accept_reward_list"],
				m_textDict["POPUP_TITLE_COMPLETE_REFERRAL"].ToString());
		});
	}

	//profileBT
	private void e_profileBT(UIEvent ev){
		Singleton<LWFManager>.instance.SetPushedButton();

		// The row component's data supplies the player id passed to othersPage.
		var comp = ev.parts.gameObject.GetComponent<ReferralSuccessList>();

		//playerPage移動
		object[] ids = {comp.data.Data["player_id"].ToString()};
		Singleton<SceneManager>.instance.changeScene("othersPage", ids);
	}

	//bannerBT
	private void e_bannerBT(UIEvent ev){
		Singleton<LWFManager>.instance.SetPushedButton();

		//popupオープン
		Singleton<PopupManager>.instance.show("Popup.detailPopup", base.gameObject);
		// The scroll is reset before its two parts are added, so repeated taps do not stack
		// duplicates.
		detailScroll.Reset();
		detailScroll.setImageParts();
		detailScroll.setTextParts(m_detailStr);
	}
	//copyIdBT
	private void e_copyIdBT(UIEvent ev){
		// Copying does nothing until loadIndexData has set the code.
		if(m_myCode != null){
			Singleton<LWFManager>.instance.SetPushedButton();
			Pasteboard.setPasteboard(m_myCode);
			Singleton<PopupManager>.instance.showPopup(copy_textDict["MESSAGE_COPY"].ToString());
		}
	}

	private void e_reviewBT(UIEvent ev) {
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			Singleton<LWFManager>.instance.SetPushedButton();			
			// The first time, the review page opens only after the claim request gets a response.
			// After that it opens directly.
			if (is_accept_review_reward == false) {
				HTTP.RequestMessage request  = HTTP.RequestManager.API.post("/api/referral/acquire/review_reward");
				request.Send( (obj)=>{
					Device.OpenReviewPage();
				});
			}else {
				Device.OpenReviewPage();
			}
		}
	}

	//データシーン
	private void loadIndexData(){
		// The list is cleared so that reloading on return does not duplicate entries.
		m_listData.Clear();
		lwfParts.SetText("text_friendCode", string.Empty);

		//myCode
		m_myCode = sceneData["referral_code"].ToString();
		lwfParts.SetText("text_myCode", m_myCode);

		//人数
		lwfParts.SetText("text_peapleNum", sceneData["complete_count"].ToString() + _unitDict["UNIT_HUMAN"].ToString());

		//入力済み判断
		LWF.Movie movie = lwfParts.lwfSearchMovieInstance("inputIdMC");
		// Any from_player entry means the player already entered a code, so frame 2 is shown.
		if(sceneData["from_player_list"].ToArray().Length > 0){
			movie.GotoAndStop(2);
		}else{
			movie.GotoAndStop(1);
		}

		//データまとめ
		foreach(JSON.JsonParse obj in sceneData["from_player_list"]) {
			ReferralListData listData = new ReferralListData(obj);
			listData.type = 1;
			m_listData.Add(listData);
		}
		foreach(JSON.JsonParse obj in sceneData["to_player_list"]) {
			ReferralListData listData = new ReferralListData(obj);
			listData.type = 0;
			m_listData.Add(listData);
		}

		// ポップアップ
		var title = m_textDict["POPUP_DETAIL_TITLE"].ToString();
		lwfPopupBase.SetText("text_title", title);
		m_detailStr = sceneData["detail_text"].ToString();

		is_accept_review_reward  = sceneData["is_accept_review_reward"].ToBoolean();
	}

	private void setScroll() {
		// This fills the scroll named "ScrollArea" by name, not through m_scrollArea. Rows without
		// ReferralSuccessList are skipped.
		ScrollParts.setScroll("ScrollArea", m_listData,
		                      (ReferralListData item, UIParts parts) => {
			var comp = parts.gameObject.GetComponent<ReferralSuccessList>();
			if(comp == null){ return; }
			comp.setItem(item);
		});
	}

	/// <summary>
	/// For example, "AB12" becomes "&lt;color=#666666&gt;AB12&lt;/color&gt;".
	/// </summary>
	private string colorTagString(string str, string colorStr = "#666666"){
		return "<color=" + colorStr + ">" + str + "</color>";
	}
}
