/*
 * Drives the guild battle AP recovery command panel and its message (tubuyaki) popup. Awake
 * records the panel's resting position and loads the message master data into two parallel lists.
 * show slides the panel in to that position and enables the minigame and message buttons according
 * to remaining battle time and the recovery kinds already used; hide slides it 600 units down. The
 * message flow opens a popup with a dropdown, keeps the chosen index, and on confirm passes the
 * matching master id to callback once per opening. SetCountdown, SetHp and SetAp only refresh
 * displayed values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LWF;

public class GvgRecoveryAp : MonoBehaviour, UIReceiver {

	// UI処理用データ
	private MUser User;
	private GetText textDict;
	private GvgBattleData gvgBattleData;
	/// <summary>
	/// Set by show and invoked with true once the slide-in tween finishes.
	/// </summary>
	private Action<bool> recoveryApCallback;

	// パーツ
	public LWFParts baseParts;
	public LWFParts recoveryApParts;
	/// <summary>
	/// Receives the master id of the chosen message when the set button is confirmed.
	/// </summary>
	public Action<int> callback;

	// AP回復用コマンドポップアップ
	private bool _isShowPopup;
	/// <summary>
	/// Resting on-screen position captured in Awake; show returns the panel here and hide measures
	/// its off-screen target from it.
	/// </summary>
	private Vector3 showPos;

	// AP回復（つぶやき）ポップアップ
	public LWFParts recoveryApSpeakParts;
	public GameObject messageDropDown;
	private JSON.JsonParse messageDict;
	private List<string> messageList;
	private List<int> messageIdList;
	private int selectedMessageIndex;

	/// <summary>
	/// Allows one message send per popup opening; e_setBT clears it and opening the popup sets it
	/// again, and the public property lets outside code re-arm it.
	/// </summary>
	private bool _canRecoveryApSpeak = true;

	public bool CanRecoveryApSpeak {
		get { return this._canRecoveryApSpeak; }
		set { this._canRecoveryApSpeak = value; }
	}

	/// <summary>
	/// ポップアップが表示中かどうかを返す
	/// </summary>
	/// <returns><c>ture</c>表示中 / <c>false</c>表示されていない</returns>
	public bool IsShowPopup() {
		return this._isShowPopup;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake() {
		// Read before any tween moves the panel, so the position in the scene at startup is
		// treated as the shown position.
		showPos = gameObject.transform.position;

		User = MUser.Get();
		textDict = new GetText("ui_gvg_battle");

		// つぶやきマスターデータ解析
		messageDict = MasterData.GetAll("guildbattle.push_notification");
		messageList = new List<string>();
		messageIdList = new List<int>();
		// Both lists are filled in the same pass, so index n in messageList always pairs with
		// index n in messageIdList; int.Parse throws if a master key is not numeric.
		foreach (var kvp in messageDict.Items)
		{
			messageList.Add(kvp.Value["message"].ToString());
			messageIdList.Add(int.Parse(kvp.Key));
		}

		this._isShowPopup = false;
	}

	/// <summary>
	/// 表示処理
	/// </summary>
	public void show(GvgBattleData data, int battleLeastTime, Action<bool> callback) {
		gvgBattleData = data;
		recoveryApCallback = callback;

		// Marked as shown immediately, before the slide finishes, while hiding clears it only when
		// its tween ends.
		this._isShowPopup = true;

		// スキル補足情報を非表示
		this.showSkillOptionalInfo(false);

		// コマンド名
		var commandTypeMC = baseParts.lwfSearchMovieInstance("commandTypeMC");
		commandTypeMC.GotoAndStop("apRecover");

		// 次のコマンドボタン/前のコマンドボタン
		var subMenuLButtonMC = baseParts.lwfSearchMovieInstance("arrow_LBtnContainerMC");
		subMenuLButtonMC.SetVisible(false);
		var subMenuRButtonMC = baseParts.lwfSearchMovieInstance("arrow_RBtnContainerMC");
		subMenuRButtonMC.SetVisible(false);

		// ボタン設定
		this.setupRecoveryButton(gvgBattleData, battleLeastTime);

		var translate = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getTranslateObject();
		Vector3 saveTranslate = translate.transform.position;
		// The object is moved to showPos first, and MoveFrom then animates from the old position
		// back to it over 0.3 seconds.
		translate.transform.position = showPos;

		iTween.MoveFrom(translate, 
			iTween.Hash(
				"x", saveTranslate.x,
				"y", saveTranslate.y,
				"time", 0.3,
				"EaseType" , iTween.EaseType.easeInSine,
				"oncomplete", "tweenShowAnimationCompleted",
				"oncompletetarget", gameObject
			)
		);
	}

	/// <summary>
	/// 非表示処理
	/// </summary>
	public void hide(bool isAnim) {

		var translate = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getTranslateObject();
		Vector3 saveTranslate = translate.transform.position;
		// Off-screen target is 600 units below showPos; without animation the panel jumps there
		// and the flag clears at once, otherwise tweenHideAnimationCompleted clears it.
		translate.transform.position = showPos + new Vector3(0, -600, 0);


		if(isAnim) {
			iTween.MoveFrom(translate, 
				iTween.Hash(
					"x", saveTranslate.x,
					"y", saveTranslate.y,
					"time", 0.3,
					"EaseType" , iTween.EaseType.easeInSine,
					"oncomplete", "tweenHideAnimationCompleted",
					"oncompletetarget", gameObject
				)
			);
		} else {
			this._isShowPopup = false;
		}
	}

	/**
	 * ボタン設定
	 */
	public void setupRecoveryButton(GvgBattleData data, int time) {
		// At 300 or less the last-phase flags and the deactivate2 state are used, otherwise the
		// normal flags and deactivate; for example 300 takes the first branch and 301 the second.
		// A missing key counts as unused, so that button stays enabled.
		if(time <= 300) {
			// 回復ミニゲームボタン
			if(data.PlayerInfo.ApRecoverDict.ContainsKey(GvgPlayerInfo.ApRecoverType.LastChallege) && data.PlayerInfo.ApRecoverDict[GvgPlayerInfo.ApRecoverType.LastChallege]) {
				// 回復ミニゲームボタン再使用不可
				recoveryApParts.SetEnableButtonMC("recoveryMiniGameBtnMC", false, "deactivate2");
			}else{
				// 回復ミニゲームボタン再使用可
				recoveryApParts.SetEnableButtonMC("recoveryMiniGameBtnMC", true);
			}

			// AP回復（つぶやき）ボタン
			if(data.PlayerInfo.ApRecoverDict.ContainsKey(GvgPlayerInfo.ApRecoverType.LastPushNotification) && data.PlayerInfo.ApRecoverDict[GvgPlayerInfo.ApRecoverType.LastPushNotification]) {
				// AP回復つぶやきボタン再使用不可
				recoveryApParts.SetEnableButtonMC("recoveryTubuyakiBtnMC", false, "deactivate2");
			}else{
				// AP回復つぶやきボタン再使用可
				recoveryApParts.SetEnableButtonMC("recoveryTubuyakiBtnMC", true);
			}
		} else {
			// 回復ミニゲームボタン
			if(data.PlayerInfo.ApRecoverDict.ContainsKey(GvgPlayerInfo.ApRecoverType.Challenge) && data.PlayerInfo.ApRecoverDict[GvgPlayerInfo.ApRecoverType.Challenge]) {
				// 回復ミニゲームボタン再使用不可
				recoveryApParts.SetEnableButtonMC("recoveryMiniGameBtnMC", false, "deactivate");
			}else{
				// 回復ミニゲームボタン再使用可
				recoveryApParts.SetEnableButtonMC("recoveryMiniGameBtnMC", true);
			}

			// AP回復（つぶやき）ボタン
			if(data.PlayerInfo.ApRecoverDict.ContainsKey(GvgPlayerInfo.ApRecoverType.PushNotification) && data.PlayerInfo.ApRecoverDict[GvgPlayerInfo.ApRecoverType.PushNotification]) {
				// AP回復つぶやきボタン再使用不可
				recoveryApParts.SetEnableButtonMC("recoveryTubuyakiBtnMC", false, "deactivate");
			}else{
				// AP回復つぶやきボタン再使用可
				recoveryApParts.SetEnableButtonMC("recoveryTubuyakiBtnMC", true);
			}
		}
	}


	/// <summary>
	/// ポップアップのトゥイーンアニメーション終了処理
	/// </summary>
	private void tweenShowAnimationCompleted() {
		if(recoveryApCallback != null) {
			recoveryApCallback(true);
		}
	}

	/// <summary>
	/// 非表示トゥイーンアニメーション終了処理
	/// </summary>
	private void tweenHideAnimationCompleted() { 
		this._isShowPopup = false;
	}

    /// <summary>
    /// スキル補足情報の表示切替
    /// </summary>
    private void showSkillOptionalInfo(bool flag)
    {
		// Reads the LWFParts component from baseParts' GameObject and hides or shows the keep-push
		// and can-use texts together.
		LWFParts lwfBaseParts = baseParts.GetComponent<LWFParts>();

		var keepPushTxt = lwfBaseParts.lwfSearchMovieInstance("keepPushTxtMC");
		keepPushTxt.SetVisible(flag);

		var showCanUseTxt = lwfBaseParts.lwfSearchMovieInstance("showCanUseMC");
		showCanUseTxt.SetVisible(flag);
    }

	/** イベント
	 *
	 ****************/

	void e_commandCloseBT(UIEvent ev) {
		// Reacts to any event it receives without filtering by type, always with the animated
		// hide.
		hide(true);
	}

	// AP回復（→つぶやき受付用時計設定
	public void SetCountdown(int restSec) {
		int sec = restSec;
		// Negative remaining time is shown as 0:00.
		if(restSec < 0) {
			sec = 0;
		}
		int min = sec / 60;
		int second = sec % 60;

		// Minutes are not padded and seconds are two digits, so 125 gives 2:05 and 3600 gives
		// 60:00.
		recoveryApParts.SetText("text_waitTime", string.Format("{0}:{1:d2}", min, second));
	}

	public void SetHp(int current, int max)
	{
		baseParts.SetText("text_life", string.Format("{0}/{1}", current, max));
		baseParts.SetBar("gauge_lifeMC", current, max);
	}

	public void SetAp(int current, int max)
	{
		baseParts.SetText("text_ap", string.Format("{0}/{1}", current, max));
		baseParts.SetBar("gauge_apMC", current, max);
	}

	void e_recoveryTubuyakiBT(UIEvent ev) {
		if (!ev.singleTapEventp() && !ev.longPressEventp()) return;

		Singleton<LWFManager>.instance.SetPushedButton();

		// Each opening rebuilds the dropdown, starts on the first message and keeps the dropdown
		// hidden until the select button; an empty message list makes the messageList[0] lookup
		// throw.
		this.selectedMessageIndex = 0;
		DropDownListParts drop = DropDownListParts.SetList(messageDropDown, messageList);
		drop.setCallback(messageListSelected);
		drop.setSelectedIndex(this.selectedMessageIndex);
		this.messageDropDown.SetActive(false);

		this.recoveryApSpeakParts.SetText("text_popUpTitle", this.textDict["RECOVERY_AP_POPUP_SPEAK_TITLE"].ToString());
		this.recoveryApSpeakParts.SetText("text_1ndBattleTimeList", messageList[this.selectedMessageIndex]);
		this.recoveryApSpeakParts.SetText("text_comment_speak", this.textDict["RECOVERY_AP_POPUP_SPEAK_MESSAGE"].ToString());

		// Re-arms sending for this opening of the popup.
		this._canRecoveryApSpeak = true;

		// つぶやきポップアップ表示
		Singleton<PopupManager>.instance.show("PopupRecoveryAPSpeak");

	}

	private void messageListSelected(int index, string text) {
		// Dropdown callback; the stored index later picks the master id from messageIdList.
		this.selectedMessageIndex = index;
		this.recoveryApSpeakParts.SetText("text_1ndBattleTimeList", messageList[this.selectedMessageIndex]);
	}

	void e_selectBT(UIEvent ev) {
		if (!ev.singleTapEventp() && !ev.longPressEventp()) return;

		Singleton<LWFManager>.instance.SetPushedButton();

		this.messageDropDown.SetActive(true);
	}

	void e_setBT(UIEvent ev) {
		if (!ev.singleTapEventp() && !ev.longPressEventp()) return;

		// 連続入力防止
		if(!this._canRecoveryApSpeak) {
			return;
		}

		// Cleared before the callback so repeated taps during its processing are ignored, and it
		// stays cleared even when no callback is set.
		this._canRecoveryApSpeak = false;

		Singleton<LWFManager>.instance.SetPushedButton();

		// Maps the list position to the master id, for example index 2 sends messageIdList[2].
		int index = messageIdList[selectedMessageIndex];
		if(callback != null) {
			callback(index);
		}
	}

	public void UIReceiverReset() {
	}

	public GameObject getDelegateUIReceiver() { 
		return null;
	}

}
