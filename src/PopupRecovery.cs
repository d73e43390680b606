/*
 * Controls the popups for restoring activity points (AP) and battle points (BP), raising the
 * student capacity, and buying stones. Each Show method first resets every sub-object with
 * Initial, opens one popup through PopupManager and keeps its LWFParts in currentLWFParts, which
 * the timer text, gauges, Update and the countdown coroutine all write into. A recovery button
 * asks for confirmation. Its OK handler then either posts an item id to /api/shop/use/ or, when
 * the wallet balance is zero, offers the stone purchase flow. That flow runs buyStone, then the
 * product data wait, the buy popup, chargeSet and executePayment, with an agreement popup for
 * unagreed purchases of 3000 or more.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PopupRecovery : MonoBehaviour, UIReceiver {

	//--------------------------------
	// ゲームオブジェクト.

	public GameObject apObject;
	public GameObject bpObject;
	public GameObject bothObject;
	public GameObject resultObject;

	public GameObject upcapacityObject;
	public GameObject upcapacityResultObject;

	public PopupParts agreementPopup;
	public GameObject agreementScroll;
	public PopupParts  buyPopup;


	//--------------------------------

	private PopupParts openedPopUp;
	/// <summary>
	/// Set by every Show method. RecoveryTimeCountDown and SetRecoveryDetail write into it without
	/// a null check, so a Show method must run before either.
	/// </summary>
	private LWFParts currentLWFParts;
	/// <summary>
	/// Fetched once, when the component is created; every handler reads user values through this
	/// reference.
	/// </summary>
	MUser User = MUser.Get();

	/// <summary>
	/// Confirmation popup handed to an OK handler. Success handlers hide it and set it to null, and
	/// error handlers only set it to null.
	/// </summary>
	private PopupParts confirmPopup;

	private GameObject currentGameObject;

	private int activity_point_seconds = 0;
	private int battle_point_seconds = 0;

	private GetText m_uitext;
	private GetText popupText;
	/// <summary>
	/// Product chosen by chargeSet; executePayment and e_agreementBT buy it.
	/// </summary>
	private PaymentProduct m_product;

	//--------------------------------

	#region  UnityMethod

	void Awake() {
		m_uitext = new GetText("ui_shop");
		popupText = new GetText("ui_scenarioquest_popuptitle");
	}

	// Update is called once per frame
	void Update () {
		// ユーザ情報に変更が加えられた.
		if(User.IsModified())
		{
			StopCoroutine("RecoveryTimeCountDown");
			StartCoroutine("RecoveryTimeCountDown", new object[]{"text_timeAp", ((User.Data["max_activity_point"].ToDouble() - User.Data["activity_point"].ToDouble()) * User.Data["activity_point_per_seconds"].ToDouble())});
			StartCoroutine("RecoveryTimeCountDown", new object[]{"text_timeBp", ((User.Data["max_battle_point"].ToDouble() - User.Data["battle_point"].ToDouble()) * User.Data["battle_point_per_seconds"].ToDouble())});

			if(currentLWFParts != null)
			{
				// Keeps the shown balance in step with the changed user data.
				currentLWFParts.SetText("text_haveNum", User.Data["wallet"]["balance"].ToInt() + "" + m_uitext["LABEL_UNIT"].ToString(null));
			}
		}
	}

	void OnDisable()
	{
		// Stops the countdowns so they do not keep writing into popup text while this object is
		// inactive.
		StopCoroutine("RecoveryTimeCountDown");
	}
  #endregion

	#region public func
	// 全てOFF
	public void Initial()
	{ 
		apObject.SetActive(false);
		bpObject.SetActive(false);
		bothObject.SetActive(false);
		upcapacityObject.SetActive(false);
		resultObject.SetActive(false);
		upcapacityResultObject.SetActive(false);
		buyPopup.gameObject.SetActive(false);
		agreementPopup.gameObject.SetActive(false);

	}

	/// <summary>
	/// args[0] is the text name and args[1] the remaining seconds as a double. The loop redraws the
	/// text, counts down one second per wait, and shows the full label once the count reaches zero.
	/// </summary>
	private IEnumerator RecoveryTimeCountDown(object[] args)
	{
		var label = (string)args[0];
		//ひとまず切り上げ
		var restTimeSeconds = (int)Math.Ceiling((double)args[1]);
		while(restTimeSeconds > 0)
		{

			// Example: 3725 seconds gives hour 1 and minutes 2, shown in the hour format with
			// "02". 125 seconds gives hour 0, minutes 2 and seconds 5, shown in the minute format
			// with "05". Hours wrap at 24, so 90000 seconds shows hour 1.
			int hour = restTimeSeconds / 3600 % 24;	  // 全体の秒数を60 * 60(1時間)で割って、24で割ったあまり
			int minutes = restTimeSeconds / 60 % 60;	  // 全体の秒数を60(1分)で割って、60で割ったあまり
			int seconds = restTimeSeconds % 60;	  // 全体の秒数を60で割ったあまり
			if(hour > 0)
			{
				currentLWFParts.SetTextFit(label, m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_HOUR"].Trans(new Hashtable{{"hour", hour}, {"min", (string.Format("{0:D2}", minutes))}}));
			}
			else
			{
				currentLWFParts.SetTextFit(label, m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_MIN"].Trans(new Hashtable{{"min", minutes}, {"sec", string.Format("{0:D2}", seconds)}}));
			}
			restTimeSeconds--;
			yield return new WaitForSeconds(1f);	// 1秒待つ
		}
		currentLWFParts.SetText(label, m_uitext["LABEL_FULL_AP_BP"].ToString(null));
	}
	#endregion

	#region json method

	/// <summary>
	/// アクティビティポイント回復
	/// </summary>
	public void ShowRecoveryAp()
	{
		Initial();

		openedPopUp = PopupManager.instance.show(apObject.name, this.gameObject);
		currentLWFParts = openedPopUp.lwfParts;
		currentLWFParts.SetText("text_comment", m_uitext["MESSAGE_RECOVERY_AP"].ToString(null));

		// The int cast truncates toward zero, unlike the countdown's Ceiling, so 539.7 seconds
		// shows 539. Zero or a negative value falls to the full label.
		int restTimeSeconds = (int)((User.Data["max_activity_point"].ToDouble() - User.Data["activity_point"].ToDouble()) * User.Data["activity_point_per_seconds"].ToDouble());

		if (restTimeSeconds > 0) {
			int hour = restTimeSeconds / 3600 % 24;	  // 全体の秒数を60 * 60(1時間)で割って、24で割ったあまり
			int minutes = restTimeSeconds / 60 % 60;	  // 全体の秒数を60(1分)で割って、60で割ったあまり
			int seconds = restTimeSeconds % 60;	  // 全体の秒数を60で割ったあまり
			if(hour > 0)
			{
				currentLWFParts.SetTextFit("text_timeAp", m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_HOUR"].Trans(new Hashtable{{"hour", hour}, {"min", (string.Format("{0:D2}", minutes))}}));
			}
			else
			{
				currentLWFParts.SetTextFit("text_timeAp", m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_MIN"].Trans(new Hashtable{{"min", minutes}, {"sec", string.Format("{0:D2}", seconds)}}));
			}
		} else {
			currentLWFParts.SetText("text_timeAp", m_uitext["LABEL_FULL_AP_BP"].ToString(null));
		}

		// Fills the shared need/have, capacity and gauge fields after the timer text.
		SetRecoveryDetail();
	}

	/// <summary>
	/// バトルポイント回復
	/// </summary>
	public void ShowRecoveryBp()
	{
		Initial();

		openedPopUp = PopupManager.instance.show(bpObject.name, this.gameObject);
		currentLWFParts = openedPopUp.lwfParts;
		currentLWFParts.SetText("text_comment", m_uitext["MESSAGE_RECOVERY_BP"].ToString(null));
		
		// Same steps as ShowRecoveryAp, using the battle point fields and the text_timeBp label.
		int restTimeSeconds = (int)((User.Data["max_battle_point"].ToDouble() - User.Data["battle_point"].ToDouble()) * User.Data["battle_point_per_seconds"].ToDouble());
		
		if (restTimeSeconds > 0)
        {
			int hour = restTimeSeconds / 3600 % 24;	  // 全体の秒数を60 * 60(1時間)で割って、24で割ったあまり
			int minutes = restTimeSeconds / 60 % 60;	  // 全体の秒数を60(1分)で割って、60で割ったあまり
			int seconds = restTimeSeconds % 60;	  // 全体の秒数を60で割ったあまり
			if(hour > 0)
			{
				currentLWFParts.SetTextFit("text_timeBp", m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_HOUR"].Trans(new Hashtable{{"hour", hour}, {"min", (string.Format("{0:D2}", minutes))}}));
			}
			else
            {
				currentLWFParts.SetTextFit("text_timeBp", m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_MIN"].Trans(new Hashtable{{"min", minutes}, {"sec", string.Format("{0:D2}", seconds)}}));
			}
		} else {
			currentLWFParts.SetText("text_timeBp", m_uitext["LABEL_FULL_AP_BP"].ToString(null));
		}
		SetRecoveryDetail();
	}

	/// <summary>
	/// 両方回復
	/// </summary>
	public void ShowRecoveryBoth()
	{
		Initial();

		openedPopUp = PopupManager.instance.show(bothObject.name, this.gameObject);
		currentLWFParts = openedPopUp.lwfParts;
		currentLWFParts.SetText("text_comment", m_uitext["MESSAGE_RECOVERY_AP_BP"].ToString(null));

		// Both timers go into the same popup: BP first into text_timeBp, then AP, reusing
		// restTimeSeconds, into text_timeAp.
		int restTimeSeconds = (int)((User.Data["max_battle_point"].ToDouble() - User.Data["battle_point"].ToDouble()) * User.Data["battle_point_per_seconds"].ToDouble());
		
		if (restTimeSeconds > 0) {
			int hour = restTimeSeconds / 3600 % 24;	  // 全体の秒数を60 * 60(1時間)で割って、24で割ったあまり
			int minutes = restTimeSeconds / 60 % 60;	  // 全体の秒数を60(1分)で割って、60で割ったあまり
			int seconds = restTimeSeconds % 60;	  // 全体の秒数を60で割ったあまり

			if(hour > 0)
            {
				currentLWFParts.SetTextFit("text_timeBp", m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_HOUR"].Trans(new Hashtable{{"hour", hour}, {"min", (string.Format("{0:D2}", minutes))}}));
			}
			else
            {
				currentLWFParts.SetTextFit("text_timeBp", m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_MIN"].Trans(new Hashtable{{"min", minutes}, {"sec", string.Format("{0:D2}", seconds)}}));
			}
		} else {
			currentLWFParts.SetText("text_timeBp", m_uitext["LABEL_FULL_AP_BP"].ToString(null));
		}
		
		restTimeSeconds = (int)((User.Data["max_activity_point"].ToDouble() - User.Data["activity_point"].ToDouble()) * User.Data["activity_point_per_seconds"].ToDouble());
		
		if (restTimeSeconds > 0) {
			int hour = restTimeSeconds / 3600 % 24;	  // 全体の秒数を60 * 60(1時間)で割って、24で割ったあまり
			int minutes = restTimeSeconds / 60 % 60;	  // 全体の秒数を60(1分)で割って、60で割ったあまり
			int seconds = restTimeSeconds % 60;	  // 全体の秒数を60で割ったあまり

			if(hour > 0)
			{
				currentLWFParts.SetTextFit("text_timeAp", m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_HOUR"].Trans(new Hashtable{{"hour", hour}, {"min", (string.Format("{0:D2}", minutes))}}));
			}
			else
			{
				currentLWFParts.SetTextFit("text_timeAp", m_uitext["LABEL_RECOVERY"].ToString(null) +
					m_uitext["LABEL_RECOVERY_MIN"].Trans(new Hashtable{{"min", minutes}, {"sec", string.Format("{0:D2}", seconds)}}));
			}
		} else {
			currentLWFParts.SetText("text_timeAp", m_uitext["LABEL_FULL_AP_BP"].ToString(null));
		}

		SetRecoveryDetail();
	}
	/// <summary>
	/// 生徒数増加
	/// </summary>
	public void ShowUpCapacity()
	{
		Initial();


		// No timer text here; only the comment and the shared details are filled.
		openedPopUp = PopupManager.instance.show(upcapacityObject.name, this.gameObject);
		currentLWFParts = openedPopUp.lwfParts;
		currentLWFParts.SetText("text_comment", m_uitext["MESSAGE_UPCAPACITY_STONE"].ToString(null));

		SetRecoveryDetail();
	}

	/// <summary>
	/// Writes the labels shared by all four popups. The need amount is the fixed "1" plus the unit,
	/// the have amount is the wallet balance, and the capacity is max_card. The AP and BP gauges
	/// are drawn from current over max.
	/// </summary>
	private void SetRecoveryDetail()
	{
		var ap = User.Data["activity_point"].ToInt();
		var max_ap = User.Data["max_activity_point"].ToInt();

        var bp = User.Data["battle_point"].ToInt();
		var max_bp = User.Data["max_battle_point"].ToInt();

		currentLWFParts.SetText("text_needText",m_uitext["LABEL_NEED"].ToString(null));
		currentLWFParts.SetText("text_haveText",m_uitext["LABEL_HAVE"].ToString(null));
		currentLWFParts.SetText("text_needNum", "1" +m_uitext["LABEL_UNIT"].ToString(null));
		currentLWFParts.SetText("text_haveNum", User.Data["wallet"]["balance"].ToInt() +"" +m_uitext["LABEL_UNIT"].ToString(null));
		currentLWFParts.SetText("text_capacityText",m_uitext["LABEL_NUMBER_OF_STUDENT"].ToString(null));
		currentLWFParts.SetText("text_capacityNum",User.Data["max_card"].ToInt() +m_uitext["LABEL_STUDENT_UNIT"].ToString(null));
		currentLWFParts.SetBar("gaugeApMC", ap, max_ap);
		currentLWFParts.SetBar("gaugeBpMC", bp, max_bp);
	}

	#endregion
	#region Action

	/// <summary>
	/// アクティビティポイント回復
	/// </summary>
	private void e_apRecoveryBT(UIEvent ev)
	{
		// Recovery is refused only when the point value equals its maximum exactly; otherwise the
		// confirmation popup opens with apRecoveryOkHandlar as its OK callback.
		var max_ap = User.Data["max_activity_point"].ToInt();
		var ap = User.Data["activity_point"].ToInt();

		LWFManager.instance.SetPushedButton();

		if (max_ap == ap) {
			PopupManager.instance.showErrorPopup(m_uitext["MESSAGE_AP_FAIL_RESULT"].ToString(null));
		} else {
			PopupManager.instance.showPopup(m_uitext["MESSAGE_RECOVERY_AP_CONFIRM"].ToString(null), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, null,
				apRecoveryOkHandlar, null);
		}
	}
	/// <summary>
	/// 回復処理
	/// </summary>
	public void apRecoveryOkHandlar(string button_name, PopupParts popup) {
		confirmPopup = popup;

		// A zero balance hides the confirmation and opens a second popup whose OK callback is
		// buyStone. Any other balance posts item_id 1, the activity point recovery.
		if (User.Data["wallet"]["balance"].ToInt () == 0) {			// ジェム0の場合
			// 回復ポップアップを閉じる
			if (confirmPopup != null) {
				PopupManager.instance.hide (confirmPopup);
			}
			confirmPopup = null;

			// ジェムか回復かを選択するポップアップを表示
			GetText popupText = new GetText ("ui_scenarioquest_popup");
			string message = popupText ["CONTINUEBUY_POPUP_TITLE"].ToString (null);
			PopupManager.instance.showPopup (message, Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, null,
				buyStone, null);
		} else {
			var apirequest = HTTP.RequestManager.API.post ("/api/shop/use/");
			apirequest.SetData("item_id", 1);

			apirequest.Send (RecoveryActivityPointResponse, RecoveryActivityPointErrorResponse);
		}
	}
	/// <summary>
	/// BP回復
	/// </summary>
	private void e_charge1BT(UIEvent ev)
	{
		// The six charge buttons map to product indices 0 to 5, matching the charge1MC to
		// charge6MC movies filled by processPaymentOfItem.
		chargeSet(ev, 0);
	}
	/// <summary>
	/// BP回復
	/// </summary>
	private void e_charge2BT(UIEvent ev)
	{
		chargeSet(ev, 1);
	}
	/// <summary>
	/// BP回復
	/// </summary>
	private void e_charge3BT(UIEvent ev)
	{
		chargeSet(ev, 2);
	}
	/// <summary>
	/// BP回復
	/// </summary>
	private void e_charge4BT(UIEvent ev)
	{
		chargeSet(ev, 3);
	}
	/// <summary>
	/// BP回復
	/// </summary>
	private void e_charge5BT(UIEvent ev)
	{
		chargeSet(ev, 4);
	}
	/// <summary>
	/// BP回復
	/// </summary>
	private void e_charge6BT(UIEvent ev)
	{
		chargeSet(ev, 5);
	}

	private void chargeSet(UIEvent ev, int productNo)
	{
		// Only a single tap or a long press goes on.
		if(!(ev.singleTapEventp() || ev.longPressEventp())) { return; }

		LWFManager.instance.SetPushedButton();
		// Returns quietly when products are not loaded or the index is out of range, for example
		// button 5 (index 4) with three products.
		if (PaymentProductManager.products == null || productNo >= PaymentProductManager.products.Count) { return; }
		m_product = PaymentProductManager.products[productNo];

		this.executePayment();
	}

	private void e_cancelBT(UIEvent ev)
	{
		if(!(ev.singleTapEventp() || ev.longPressEventp())) { return; }
		LWFManager.instance.SetPushedButton();
		PopupManager.instance.hide(buyPopup);
	}

	private void executePayment()
	{
		// The presence of the shop_agree key alone counts as agreement; its value is not read.
		var userData = GlobalObject.Config.userData;

		bool is_after_test = false;
		if (userData.ContainsKey ("shop_agree")) {
			is_after_test = true;
		}

		// 3000円未満の場合はダイレクトで決済処理へ.
		if(!is_after_test && m_product.PriceInt >= 3000)
		{
			var messages = new List<string>();
			var agreementMessageJson = MasterData.GetAll("shop.agreement_message");
			messages.Add(agreementMessageJson["MESSAGE"]["text"].ToString());
			var popup = PopupManager.instance.show(agreementPopup, this.gameObject);

			var scroll = ScrollParts.setScroll(agreementScroll, messages, delegate(string item, UIParts uiParts){
				var itemParts = uiParts as TextParts;
				itemParts.setText(item , 24  , new Rect(-435, 0, 865, 0), 1f);
			});
			scroll.resetScrollSize();

		} else {
			PaymentManager.instance.purchaseProduct(m_product.ProductId);
		}
		// The buy popup is hidden in both branches. e_agreementBT and e_notAgreementBT show it
		// again.
		PopupManager.instance.hide(buyPopup);
	}

	/// <summary>
	/// ジェムかBP回復かを選択する処理
	/// </summary>
	public void buyStone(string button_name, PopupParts popup) {
		var is_payment = true;

		// 回復ポップアップを閉じる
		if (popup != null) {
			PopupManager.instance.hide (popup);
		}
		confirmPopup = null;

		// Loaded fresh on each call; only the branch for an unavailable payment reads it.
		GetText messageText = new GetText ("ui_scenarioquest_popup");

		//ペイメント使用可能か
		if (!is_payment) {
			PopupManager.instance.showPopup (messageText["MESSAGE_CANNOT_APPPAYMENT"].ToString(null), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_CLOSE, string.Empty,
				null, (string name, PopupParts app_popup) => {
					app_popup.hide();
				}
			);
		}
		else{
			// プロダクトデータの生成と読み込み.
			PaymentProductManager.CreateProductData();

			// プロダクトデータ生成中なら待つ.
			if(PaymentProductManager.is_wait) {
				LoadingManager.instance.StartLoading(LOADING_TYPE.LOADING, null);
				StartCoroutine("WaitPaymentProductManagerInit");
			}
			else {
				PopupManager.instance.show(buyPopup, this.gameObject);

				var parts = buyPopup.gameObject.GetComponentsInChildren<LWFParts>(true);
				// Takes the first LWFParts under the buy popup, inactive children included, as the
				// popup whose texts are set.
				var newpopup = parts [0];

				newpopup.SetText ("text_title", popupText ["BUYPOPUP_TITLE"].ToString(null));
				newpopup.SetTexture ("stoneImg", "Images/Item/Large/3", null);
				processPaymentOfItem (newpopup);
			}
		}

	}

	/// <summary>
	/// プロダクトデータ生成中なら待つ.
	/// </summary>
	private IEnumerator WaitPaymentProductManagerInit()
	{
		// Polls once per frame until the product data is ready, then removes the loading screen
		// and runs the same setup as buyStone's immediate branch.
		while(PaymentProductManager.is_wait) { yield return null; }

		LoadingManager.instance.RemoveLoading(null);

		// 購入ポップアップを開く.
		PopupManager.instance.show(buyPopup, this.gameObject);

		var parts = buyPopup.gameObject.GetComponentsInChildren<LWFParts>(true);
		var newpopup = parts [0];

		newpopup.SetText ("text_title", popupText ["BUYPOPUP_TITLE"].ToString(null));
		newpopup.SetTexture ("stoneImg", "Images/Item/Large/3", null);
		processPaymentOfItem (newpopup);	
	}

	private void processPaymentOfItem(LWFParts newpopup){
		// The counter starts at 1, so the product at list index 0 fills charge1MC, which
		// e_charge1BT buys through chargeSet(ev, 0). A null product list fills nothing.
		var i = 1;
		foreach (var product in PaymentProductManager.products ?? new List<PaymentProduct>())
		{
			// Movieの取得.
			var popUp = newpopup.lwfSearchMovieInstance("charge" + i.ToString() + "MC");
			newpopup.SetTextFit(popUp, "text_chargeNum", product.Title);
			newpopup.SetTextFit(popUp, "text_price", product.Price);
			++i;
		}
	
	}

		
	/// <summary>
	/// Same steps as e_apRecoveryBT with the battle point fields; its OK callback is
	/// bpRecoveryOkHandlar.
	/// </summary>
	private void e_bpRecoveryBT(UIEvent ev)
	{
		LWFManager.instance.SetPushedButton();

		var max_bp = User.Data["max_battle_point"].ToInt();
		var bp = User.Data["battle_point"].ToInt();
		if (max_bp == bp) {
			PopupManager.instance.showErrorPopup(m_uitext["MESSAGE_BP_FAIL_RESULT"].ToString(null));
		} else {
			PopupManager.instance.showPopup(m_uitext["MESSAGE_RECOVERY_BP_CONFIRM"].ToString(null), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, null,
				bpRecoveryOkHandlar, null);
		}
	}
	/// <summary>
	/// 回復処理
	/// </summary>
	public void bpRecoveryOkHandlar(string button_name, PopupParts popup) {
		confirmPopup = popup;

		// A zero balance leads to the stone purchase flow as for AP; otherwise item_id 2, the
		// battle point recovery, is posted.
		if (User.Data["wallet"]["balance"].ToInt () == 0) {			// ジェム0の場合
			// 回復ポップアップを閉じる
			if (confirmPopup != null) {
				PopupManager.instance.hide (confirmPopup);
			}
			confirmPopup = null;

			// ジェムか回復かを選択するポップアップを表示
			GetText popupText = new GetText ("ui_scenarioquest_popup");
			string message = popupText ["CONTINUEBUY_POPUP_TITLE"].ToString (null);
			PopupManager.instance.showPopup (message, Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, null,
				buyStone, null);
		} else {
			var apirequest = HTTP.RequestManager.API.post ("/api/shop/use/");
			apirequest.SetData("item_id", 2);

			apirequest.Send (AddBattlePointResponse, RecoveryBattlePointErrorResponse);
		}
	}

	/// <summary>
	/// 生徒数アップ
	/// </summary>
	private void e_upCapacityBT(UIEvent ev)
	{
		// Unlike the AP and BP buttons, there is no limit check before asking for confirmation.
		LWFManager.instance.SetPushedButton();

			PopupManager.instance.showPopup(m_uitext["MESSAGE_UPCAPACITY_CONFIRM"].ToString(null), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, null,
			upCapacityOkHandlar, null);
	}
	/// <summary>
	/// 回復処理
	/// </summary>
	public void upCapacityOkHandlar(string button_name, PopupParts popup) {
		// Ignores a second OK from the same confirmation popup, so one request is sent until a
		// response handler clears confirmPopup.
		if(confirmPopup == popup) { return; }
		confirmPopup = popup;

		var apirequest = HTTP.RequestManager.API.post ("/api/shop/use/");
		// item_id 3 raises the capacity; AddCapacityResponse shows the result.
		apirequest.SetData("item_id", 3);
		
		apirequest.Send (AddCapacityResponse, AddCapacityErrorResponse);
	}

	#endregion
	#region Http
	/// <summary>
	/// On success, both the confirmation and the recovery popup are hidden and the result popup
	/// shows the message and the balance from User.Data.
	/// </summary>
	private void RecoveryActivityPointResponse(HTTP.ResponseMessage response)
	{
		if (confirmPopup != null) {
			PopupManager.instance.hide (confirmPopup);
		}
		confirmPopup = null;

		PopupManager.instance.hide(openedPopUp);

		openedPopUp = PopupManager.instance.show(resultObject.name, this.gameObject);
		var lwfParts = openedPopUp.lwfParts;
		lwfParts.SetText("text_comment", m_uitext["MESSAGE_AP_SUCCESS_RESULT"].ToString(null));
		lwfParts.SetText("text_haveText",m_uitext["LABEL_HAVE"].ToString(null));
		lwfParts.SetText("text_haveNum", User.Data["wallet"]["balance"].ToInt());
	}

	/// <summary>
	/// On error, only the recovery popup is hidden; confirmPopup is cleared without hiding it.
	/// </summary>
	private void RecoveryActivityPointErrorResponse(HTTP.ResponseMessage response)
	{
		PopupManager.instance.hide(openedPopUp);
		confirmPopup = null;
	}

	/// <summary>
	/// ガチャのジェム売ってる場所が複数アルからBPの設定も
	/// </summary>
	public void AddBattlePointResponse(HTTP.ResponseMessage response)
	{
		// Same result flow as for AP, with the BP success message.
		if (confirmPopup != null) {
			PopupManager.instance.hide (confirmPopup);
		}
		confirmPopup = null;

		PopupManager.instance.hide(openedPopUp);

		openedPopUp = PopupManager.instance.show(resultObject.name, this.gameObject);
		var lwfParts = openedPopUp.lwfParts;
		lwfParts.SetText("text_comment", m_uitext["MESSAGE_BP_SUCCESS_RESULT"].ToString(null));
		lwfParts.SetText("text_haveText",m_uitext["LABEL_HAVE"].ToString(null));
		lwfParts.SetText("text_haveNum", User.Data["wallet"]["balance"].ToInt());
	}

	private void RecoveryBattlePointErrorResponse(HTTP.ResponseMessage response)
	{
		PopupManager.instance.hide(openedPopUp);
		confirmPopup = null;
	}
	public void AddCapacityErrorResponse(HTTP.ResponseMessage response)
	{
		PopupManager.instance.hide(openedPopUp);
		confirmPopup = null;
	}

	/// <summary>
	/// Same result flow, using the capacity result popup, which also shows max_card with its unit.
	/// </summary>
	public void AddCapacityResponse(HTTP.ResponseMessage response)
	{
		if (confirmPopup != null) {
			PopupManager.instance.hide (confirmPopup);
		}
		confirmPopup = null;

		var userCardCount = response.data["result"]["result"].ToInt();

		PopupManager.instance.hide(openedPopUp);

		openedPopUp = PopupManager.instance.show(upcapacityResultObject.name, this.gameObject);
		var lwfParts = openedPopUp.lwfParts;
		lwfParts.SetText("text_comment", m_uitext["MESSAGE_CAPACITY_SUCCESS_RESULT"].ToString(null));
		lwfParts.SetText("text_haveText", m_uitext["LABEL_HAVE"].ToString(null));
		lwfParts.SetText("text_haveNum", User.Data["wallet"]["balance"].ToInt());
		lwfParts.SetText("text_capacityText", m_uitext["LABEL_NUMBER_OF_STUDENT"].ToString(null));
		lwfParts.SetText("text_capacityNum", User.Data["max_card"].ToInt() + m_uitext["LABEL_STUDENT_UNIT"].ToString(null));

	}
	#endregion
	#region 終了処理

	#region Action
	private void e_okBT(UIEvent ev)
	{
		if(!(ev.singleTapEventp() || ev.longPressEventp())) { return; }

		LWFManager.instance.SetPushedButton();

		// Closes the whole recovery popup through PopupManager rather than one sub-popup.
		PopupManager.instance.hideRecoveryPopup();
	}

	private void e_closeBT(UIEvent ev)
	{
		if(!(ev.singleTapEventp() || ev.longPressEventp())) { return; }

		PopupManager.instance.hideRecoveryPopup();
	}

	/// <summary>
	/// Declining returns to the buy popup without buying and without recording agreement.
	/// </summary>
	private void e_notAgreementBT(UIEvent ev)
	{
		if(!(ev.singleTapEventp() || ev.longPressEventp())) { return; }

		LWFManager.instance.SetPushedButton();
		PopupManager.instance.hide(agreementPopup);
		PopupManager.instance.show(buyPopup, this.gameObject);
	}

	private void e_agreementBT(UIEvent ev)
	{
		if(!(ev.singleTapEventp() || ev.longPressEventp())) { return; }

		LWFManager.instance.SetPushedButton();
		PopupManager.instance.hide(agreementPopup);
		var userData = GlobalObject.Config.userData;
		// Records the agreement and saves the config, so later purchases of 3000 or more skip this
		// popup in executePayment.
		userData ["shop_agree"] = "true";
		GlobalObject.Config.Save ();

		PaymentManager.instance.purchaseProduct(m_product.ProductId);
		PopupManager.instance.show(buyPopup, this.gameObject);
	}

	#endregion
	#region UIReceiver
	/// <summary>
	/// No reset work and no delegate receiver; button events are handled by the e_ methods of this
	/// class.
	/// </summary>
	public void UIReceiverReset(){
	}
	public GameObject getDelegateUIReceiver()
	{
	  return null;
	}
	#endregion
	#endregion private
}
