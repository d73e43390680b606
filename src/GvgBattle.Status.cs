/*
 * Resets the battle scene's UI, reloads battle state from the server, and draws the status
 * displays: timer, scores, HP, special gauge, combos and parameter arrows. reloadGvgBattleScene
 * and reloadGvgBattleSceneAuto send the same update request and pass the response to SetWipeData
 * together with a callback; the callbacks read the response back from _wipeResponse. The callbacks
 * share state with the rest of the class: _historyId, _comboDict, data and _historyDataList.
 * GvgBattleSceneInit then redraws buttons, parameters, HP and optionally the scores. SetScoreGauge
 * reads _playerScore and _enemyScore, so the single-argument SetPlayerScore and SetEnemyScore must
 * run before it for the gauge to match the header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JSON;
using LWF;
using UnityEngine;

public partial class GvgBattle : SceneBase, UIReceiver {
	/// <summary>
	/// Puts the scene back into its pre-playback state: history flags cleared, every popup hidden,
	/// result panels returned to their stored base positions and deactivated, menu and command list
	/// restored, and coroutines stopped last.
	/// </summary>
	private void resetScene() {
		_isPlayHistoryAnimation = false;
		_isReloadHistoryData = false;

		// Passing true also finds popups whose GameObjects are currently inactive, so none are
		// skipped.
		foreach (PopupParts popup in gameObject.GetComponentsInChildren<PopupParts>(true)) {
			popup.hide ();
		}
		
		// A fresh list is assigned rather than cleared, so anything still holding the old list
		// keeps its old entries while new history goes only into this one.
		_historyDataList = new List<GvgBattleActiveHistoryData> ();
		
		setChibiChara ();
		
		ResetGvgObjects ();
		ResetPerformanceInfoObjects ();
		
		// The tween is stopped before the position is written, so a running iTween move cannot
		// overwrite the reset position on a later frame.
		iTween.Stop (_commentGameObject);
		_commentGameObject.transform.position = _baseCommentPosition;
		_resultGuildExpObject.transform.position = _baseResultGuildPosition;
		_resultGvgExpObject.transform.position = _baseResultGvgPosition;
		_resultSpecialSkillExpObject.transform.position =_baseResultSpecialSkillPosition;
		_resultRewardHeaderObject.transform.position =_baseResultRewardPosition;
		
		_resultScoreObject.SetActive (false);
		_resultGvgExpObject.SetActive (false);
		_resultGuildExpObject.SetActive (false);
		_resultSpecialSkillExpObject.SetActive (false);
		_resultRewardHeaderObject.SetActive (false);
		
		_resultRewardNextBtn.SetActive (false);
		
		_menuRootObject.SetActive (true);
		_commandList.Hide (false);
		_commandList.checkCanUseCheckBox (false);
		recoveryAp.hide (false);

		StopCoroutineAll ();
	}

	/// <summary>
	/// Each scale and move call uses a duration of 0, which snaps the root, background and audience
	/// to scale 1 and zero offset at once. The two chibi loops index the default-position lists
	/// with the same index, so each default list must be at least as long as its chibi list. Every
	/// chibi in _chibiCharaDict then idles with its own side and converted status, and only the
	/// local player's chibi shows the player circle.
	/// </summary>
	private void ResetChibiChara() {
		scaleChibiCharaRoot (1f, 0f, iTween.EaseType.linear);
		moveChibiCharaRoot (Vector2.zero, 0f, iTween.EaseType.linear);
		scaleBackground (1f, 0f, iTween.EaseType.linear);
		moveBackground (Vector2.zero, 0f, iTween.EaseType.linear);
		scaleAudience (1f, 0f, iTween.EaseType.linear);
		moveAudience (Vector2.zero, 0f, iTween.EaseType.linear);

		for (int index = 0; index < myChibiCharaList.Count; ++index) {
			GvgChibiCharaController myChibi = myChibiCharaList [index];
			Vector3 pos = myChibiCharaDefaultPos [index];
			myChibi.Move (pos);
			myChibi.Scale (1f, 0f);
		}
		for (int index = 0; index < enemyChibiCharaList.Count; ++index) {
			GvgChibiCharaController enemyChibi = enemyChibiCharaList [index];
			Vector3 pos = enemyChibiCharaDefaultPos [index];
			enemyChibi.Move (pos);
			enemyChibi.Scale (1f, 0f);
		}
		foreach (KeyValuePair<string, GvgChibiCharaController> pair in _chibiCharaDict) {
			GvgPlayerInfo targetPlayer = data.getPlayerInfo (pair.Key);
			// The first argument is true when the id belongs to the local player's guild, so the
			// same Idle call handles both sides.
			pair.Value.Idle (data.MyGuildInfo.PlayerDict.ContainsKey (pair.Key), convertStatus (targetPlayer.CurrentStatus));
			pair.Value.SetPlayerCircleVisible (pair.Key == data.PlayerInfo.PlayerId);
			pair.Value.SetDamageNumVisible (false);
			pair.Value.SetHpBarVisible (true);
			pair.Value.SetPerformanceDownVisible (false);
		}
		backChibiChara.Scale (1f);
		backChibiChara.SetVisible (false);
		backChibiChara.SetHpBarVisible (false);
		backChibiChara.SetPlayerCircleVisible (false);
		backChibiChara.SetDamageNumVisible (false);
		chibiTeacher.Invisible ();
	}

	/// <summary>
	/// Restores the shared battle props (menu, cut-in, confetti, spotlight, collabo effect, gauges,
	/// roulette, info and skill arrows) to their hidden or base state before or between playback
	/// runs.
	/// </summary>
	private void ResetGvgObjects() {
		// メニューUIの表示
		_menuRootObject.SetActive (true);

		// カットインの非表示
		_cutInObject.SetActive (false);
		
		//紙吹雪を非表示
		_kamifubukiObject.SetActive (false);

		// スポットライトの非表示
		_spotlightObject.SetActive (false);

		// コラボ演出の非表示
		hideCollaboEffect ();
		
		// リカバリAP演出の非表示
		powerGauge.hide();

		// リカバリAPルーレットの非表示
		GvgBattleRecoveryRoulette roulette = _rouletteRootObject.GetComponent<GvgBattleRecoveryRoulette>();
		roulette.hide ();

		// プレイヤー情報モジュールの移動初期化
		iTween.Stop(_infoGameObject);
		_infoGameObject.transform.position = _baseInfoPosition;
		
		iTween.Stop(_playerSkillArrowObject);
		_playerSkillArrowObject.transform.position = _basePlayerSkillInfoPosition;
		iTween.Stop(_enemySkillArrowObject);
		_enemySkillArrowObject.transform.position = _baseEnemySkillInfoPosition;

		// オーディエンスの初期化
		if (_doInitialize) {
			foreach (GvgBattleAudience audience in _audienceRoot.GetComponentsInChildren<GvgBattleAudience> ()) {
				audience.ResetAnimation ();
			}
		}
		// オーディエンスのサウンドの初期化
		LWFParts audienceSoundEffectParts = _audienceSoundEffectObject.GetComponent<LWFParts> ();
		Movie audianceSoundEffectMovie = audienceSoundEffectParts.lwfSearchMovieInstance("audience_soundEffect");
		// Returning the audience sound movie to frame 1 stops its sound-effect timeline from
		// continuing after the reset.
		audianceSoundEffectMovie.GotoAndStop (1);
	}

	/// <summary>
	/// Stops any tween on both performance info panels before snapping each back to its stored base
	/// position, for the same reason as the other reset methods.
	/// </summary>
	private void ResetPerformanceInfoObjects() {
		iTween.Stop (_playerPerformanceInfoObject);
		_playerPerformanceInfoObject.transform.position = _basePlayerPerformancePosition;
		iTween.Stop (_enemyPerformanceInfoObject);
		_enemyPerformanceInfoObject.transform.position = _baseEnemyPerformancePosition;
	}

	/// <summary>
	/// Creates a w by h PlaneParts object under parentObject, offset 50 on the local z axis, and
	/// adds a LoadingBackGround component to it.
	/// </summary>
	private void createMask(float w, float h, GameObject parentObject)
	{
		// マスク領域
		GameObject _maskObject = new GameObject ("PopupMaskObject");
		PlaneParts _maskParts = _maskObject.AddComponent<PlaneParts> ();
		_maskParts.width = w;
		_maskParts.height = h;
		_maskObject.transform.parent = parentObject.transform;
		_maskObject.transform.localPosition = new Vector3 (0f, 0f, 50f);
		_maskObject.AddComponent<LoadingBackGround> ();
	}

	/// <summary>
	/// Plays the enemy-side end animation only when isNoCheckTarget is false. The own-guild branch
	/// always runs its check.
	/// </summary>
	private void checkPerformanceInfo(bool isNoCheckTarget = false) {
		if (!isNoCheckTarget && data.TargetGuildInfo.IsWaitPerformanceBootAttackReload) {
			startPerformanceEndAnimation (false);
		}
		// For the own guild, the attention marker is hidden and the performance button is
		// re-enabled only if the player still has HP and has not yet performed.
		if (data.MyGuildInfo.IsWaitPerformanceBootAttackReload) {
			startPerformanceEndAnimation (true);
			Movie attentionMovie = commandBtnLwf.lwfSearchMovieInstance ("attentionPerformanceMC");
			attentionMovie.SetVisible (false);
			setPerformanceBtnEnable ((data.PlayerInfo.CurrentHp > 0 && !_gvgBattleUserData.done_performance));
		}
	}

	/// <summary>
	/// GvgBattleSceneの再取得
	/// </summary>
	private void reloadGvgBattleScene() {
		// The current _historyId and _commentId become the last two path segments, so the request
		// reflects how far this client has already applied history.
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/battle/update/data/" + _historyId.ToString() + "/" + _commentId.ToString());
		// The response is not applied here; SetWipeData receives it together with ReloadExecute,
		// which reads it from _wipeResponse.
		sendHttpRequestMessage(request, delegate(HTTP.ResponseMessage response)
		                       {
			// 結果保存
			SetWipeData(response, ReloadExecute);
		}, null);
	}

	/// 更新実行
	private	bool ReloadExecute()
	{
		HTTP.ResponseMessage response = _wipeResponse;
		if (response == null) {
			Debug.Log("> warning! ReloadExecute()");
			return false;
		}
		
		int latestHistoryId = response.data ["latest_history_id"].ToInt();
		if (_historyId >= latestHistoryId) {
			Debug.Log("> warning! reloadGvgBattleScene() prev[" + _historyId + "] next[" + latestHistoryId + "]");
			return false;
		}
		
		// 更新
		_historyId = latestHistoryId;
		_comboDict = response.data ["combo_dict"];
		data.setMyGuildInfo (response.data ["my_guild"]);
		data.setEnemyGuildInfo (response.data ["target_guild"]);
		member.BattleData = data;
		changeMember.BattleData = data;
		// The server's remaining time is only taken while more than 10 seconds remain locally.
		// After that, the local countdown alone drives the last seconds.
		if( _battleLeastSeconds > 10f ){
			_battleLeastSeconds   = response.data ["rest_second_until_battle_end"].ToFloat ();
			SetLeastTime(Mathf.RoundToInt (_battleLeastSeconds));
		}
		
		//バトル履歴の追加
		List<JsonParse> historyList = response.data ["history_list"].ToList ();
		if (historyList.Count > 0) {
			foreach (JsonParse jsonData in historyList) {
				GvgBattleActiveHistoryData historyData = new GvgBattleActiveHistoryData (data);
				historyData.SetHistoryData (jsonData, false);
				_historyDataList.Add (historyData);
			}
		}
		
		return true;
	}	
	
	/// <summary>
	/// GvgBattleSceneの再取得
	/// </summary>
	private void reloadGvgBattleSceneAuto() {
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/battle/update/data/" + _historyId.ToString() + "/" + _commentId.ToString());
		sendHttpRequestMessageBack(request, delegate(HTTP.ResponseMessage response)
		                           {
			// 結果保存
			SetWipeData(response, ReloadExecuteAuto);
		}, null);
		// While a background connection is active, the wipe gets a delegate that reports the live
		// value of _isConnectHttpBack rather than a snapshot taken now.
		if( _isConnectHttpBack ){
			_wipeIsCallback = IsConnectBack;
		}
	}

	private bool IsConnectBack ()
	{
		return _isConnectHttpBack;
	}

	/// 更新実行
	private	bool ReloadExecuteAuto()
	{
		HTTP.ResponseMessage response = _wipeResponse;
		if (response == null) {
			Debug.Log("> warning! ReloadExecute()");
			return false;
		}
		
		int latestHistoryId = response.data ["latest_history_id"].ToInt();
		if (_historyId >= latestHistoryId) {
			Debug.Log("> warning! reloadGvgBattleScene() prev[" + _historyId + "] next[" + latestHistoryId + "]");
			return false;
		}
		
		// 更新
		_historyId = latestHistoryId;

		// 再取得
		if( _battleLeastSeconds > 10f ){
			_battleLeastSeconds   = response.data ["rest_second_until_battle_end"].ToFloat ();
			SetLeastTime(Mathf.RoundToInt (_battleLeastSeconds));
		}

		// When the server sets history_skip, any running wipe is aborted, a new one is started,
		// and applying the data is deferred by passing ReloadExecuteAutoWipe to SetWipeData.
		// Otherwise the data is applied immediately. Either way this method returns true.
		if( response.data ["history_skip"].ToBoolean() ){
			// ワイプとめたり
			AbortWipe();
			
			// ワイプ開始
			StartWipe(true);
			
			// 演出
			SetWipeData(response, ReloadExecuteAutoWipe);
		}
		else {
			ReloadExecuteAutoWipe();
		}
		
		return true;
	}


	
	/// 更新実行
	private	bool ReloadExecuteAutoWipe()
	{
		HTTP.ResponseMessage response = _wipeResponse;
		if (response == null) {
			Debug.Log("> warning! ReloadExecute()");
			return false;
		}
		// 更新
		_comboDict = response.data ["combo_dict"];
		data.setMyGuildInfo (response.data ["my_guild"]);
		data.setEnemyGuildInfo (response.data ["target_guild"]);
		member.BattleData = data;
		changeMember.BattleData = data;
		
		//Scene初期化
		GvgBattleSceneInit(false);
		
		//バトル履歴の追加
		List<JsonParse> historyList = response.data ["history_list"].ToList ();
		if (historyList.Count > 0) {
			foreach (JsonParse jsonData in historyList) {
				GvgBattleActiveHistoryData historyData = new GvgBattleActiveHistoryData (data);
				historyData.SetHistoryData (jsonData, false);
				_historyDataList.Add (historyData);
			}
		}
		
		return true;
	}
	
	/*
	* 通信感の後初期化処理
	*/
	private void GvgBattleSceneInit(bool set = true) {
		//ボタンの初期化
		SetSpecialtyPoint( data.PlayerInfo.SpecialtyPoint );
		
		//立ち位置演出
		SetPosition();
		
		//コマンドボタンの描画
		InitCommandBtn (commandBtnLwf, _comboDict);
		
		//クリアパラアップ表示
		_restSecUntilClearParaUp = data.PlayerInfo.RestSecUtilParaClear;
		_isCleared = data.PlayerInfo.IsClearedParaUp;
		setRestSecUntilClearParaUp();
		setPlayerParam( data.PlayerInfo.Vit, data.PlayerInfo.Int, data.PlayerInfo.Chr );
		setPlayerAddParam (data.PlayerInfo.Vit_Add, data.PlayerInfo.Int_Add, data.PlayerInfo.Chr_Add);

		//メンバー
		SetNumMember( data.MyGuildInfo.NumEntryMemberFront, data.MyGuildInfo.NumEntryMemberBack );
		int currentHp = data.PlayerInfo.CurrentHp;
		int maxHp     = data.PlayerInfo.MaxHp;
		SetPlayerGuildHP(currentHp, maxHp);
		setPerformanceData();

		if (set) {
			SetPlayerScore (data.MyGuildInfo.Point);
			SetEnemyScore (data.TargetGuildInfo.Point);
			SetScoreGauge (0f);
		}
		_doInitialize = true;
	}

	/// <summary>
	/// Deactivates all six command buttons and the performance button. ForceExec then applies the
	/// LWF changes immediately rather than on the next update, and the special-skill sign is reset
	/// afterwards.
	/// </summary>
	private void DisableCommandButton() {
		commandBtnLwf.SetEnableButtonMC ("normalAttackBtnMC", false, "deactivate");
		commandBtnLwf.SetEnableButtonMC ("allAttackBtnMC", false, "deactivate");
		commandBtnLwf.SetEnableButtonMC ("assistBtnMC", false, "deactivate");
		commandBtnLwf.SetEnableButtonMC ("changeBtnMC", false, "deactivate");
		commandBtnLwf.SetEnableButtonMC ("recoveryApBtnMC", false, "deactivate");
		commandBtnLwf.SetEnableButtonMC ("healBtnMC", false, "deactivate");
		setPerformanceBtnEnable(false);
		commandBtnLwf.ForceExec();
		
		DisableSpSkillBtnEffect ();
	}

	/// <summary>
	/// With HP above 0, the buttons for the player's current position are checked individually,
	/// position change is allowed, and the performance button depends on whether a performance
	/// already happened. At 0 HP, attacks, cheer and position change are turned off, but the heal
	/// button is still checked, so healing can stay available.
	/// </summary>
	private void setEnableButtonPlayerHp(int currentHp) {
		if (currentHp > 0) {
			if (data.PlayerInfo.IsFront) {
				checkCommandButtonEnable (CommandType.FrontNormal, "normalAttackBtnMC");
				checkCommandButtonEnable (CommandType.FrontAll, "allAttackBtnMC");
				checkCommandButtonEnable (CommandType.FrontHeal, "healBtnMC");
			} else {
				checkCommandButtonEnable (CommandType.BackNormal, "normalAttackBtnMC");
				checkCommandButtonEnable (CommandType.BackCheer, "assistBtnMC");
				checkCommandButtonEnable (CommandType.BackHeal, "healBtnMC");
			}
			commandBtnLwf.SetEnableButtonMC("changeBtnMC", true, 1);
			// The performance button is enabled only when the user has not performed and
			// _myGuildPerformanceDoneTime is not above 0.
			setPerformanceBtnEnable(!(_gvgBattleUserData.done_performance || _myGuildPerformanceDoneTime > 0f));
		} else {
			commandBtnLwf.SetEnableButtonMC("normalAttackBtnMC", false, _COMMAND_BTN_DEACTIVATE);
			if (data.PlayerInfo.IsFront) {
				commandBtnLwf.SetEnableButtonMC("allAttackBtnMC", false, _COMMAND_BTN_DEACTIVATE);
				checkCommandButtonEnable (CommandType.FrontHeal, "healBtnMC");
			} else {
				commandBtnLwf.SetEnableButtonMC("assistBtnMC", false, _COMMAND_BTN_DEACTIVATE);
				checkCommandButtonEnable (CommandType.BackHeal, "healBtnMC");
			}
			commandBtnLwf.SetEnableButtonMC("changeBtnMC", false, _COMMAND_BTN_DEACTIVATE);
			setPerformanceBtnEnable(false);
		}	
		
	}
	
	/// <summary>
	/// Reads the three combo counters and their expiry times from comboDict, stores the times in
	/// fields, and draws each with the rounded seconds. For example, 0.4 seconds rounds to 0, which
	/// hides that combo's badge even if its count is positive.
	/// </summary>
	private void InitCommandBtn(LWFParts _commandBtnLwf, JsonParse comboDict) {
		int normalCombo = comboDict ["appeal_combo"] ["count"].ToInt ();
		_normalComboRestTime = comboDict ["appeal_combo"] ["rest_second_until_expired"].ToFloat();
		setComboDisp (_commandBtnLwf.lwfSearchMovieInstance ("normalAttackBtnMC"), normalCombo, Mathf.RoundToInt (_normalComboRestTime), "comboMC_attack");
		
		int assistCombo = comboDict ["cheer_appeal_combo"] ["count"].ToInt ();
		_assistComboRestTime = comboDict ["cheer_appeal_combo"] ["rest_second_until_expired"].ToFloat();
		setComboDisp (_commandBtnLwf.lwfSearchMovieInstance ("assistBtnMC"), assistCombo, Mathf.RoundToInt (_assistComboRestTime), "comboMC_assist");
		
		int healCombo = comboDict ["support_combo"] ["count"].ToInt ();
		_supportComboRestTime = comboDict ["support_combo"] ["rest_second_until_expired"].ToFloat();
		setComboDisp (_commandBtnLwf.lwfSearchMovieInstance ("healBtnMC"), healCombo, Mathf.RoundToInt (_supportComboRestTime), "comboMC_heal");
		
		bool isReach = comboDict ["collaboration_combo"] ["is_reach"].ToBoolean ();
		float restSecUntilExpired = comboDict ["collaboration_combo"] ["rest_second_until_expired"].ToFloat ();
		// コラボのみ特殊演出
		if (data.PlayerInfo.IsFront) {
			Movie allAttackBtnMC = _commandBtnLwf.lwfSearchMovieInstance ("allAttackBtnMC");
			if (allAttackBtnMC != null) {
				Movie attentionCollaboMC = allAttackBtnMC.SearchMovieInstance ("attentionCollaboMC", true);
				if (restSecUntilExpired > 0f && isReach) {
					attentionCollaboMC.SetVisible (true);
				} else {
					attentionCollaboMC.SetVisible (false);
				}
			}
		}
		
		// Button enabling runs after the combo displays, and the recovery button is enabled
		// regardless of HP.
		setEnableButtonPlayerHp (data.PlayerInfo.CurrentHp);
		commandBtnLwf.SetEnableButtonMC("recoveryApBtnMC", true, 1);
	}
	
	/// <summary>
	/// Each number path builder appends the given value, formatted into that colour's file-name
	/// pattern, to _baseImageDirectory. One digit value gives one image path.
	/// </summary>
	private string GetTimeNumberImagePath (int val)
	{
		return _baseImageDirectory + string.Format(_timeImageFileName, val);
	}
	
	private string GetPinkNumberImagePath (int val)
	{
		return _baseImageDirectory + string.Format (_pinkImageFileName, val);
	}
	
	private string GetBlueNumberImagePath (int val)
	{
		return _baseImageDirectory + string.Format (_blueImageFileName, val);
	}
	
	private string GetYellowNumberImagePath (int val)
	{
		return _baseImageDirectory + string.Format (_yellowImageFileName, val);
	}
	
	private string GetComboNumberImagePath (int val)
	{
		return _baseImageDirectory + string.Format (_comboImageFileName, val);
	}
	
	/// <summary>
	/// Each number in the "{0, 3}/{1,3}" format is right-aligned to three characters, so 5 of 120
	/// becomes "  5/120". The same values also go to the command list and the recovery panel.
	/// </summary>
	private void SetGuidBattlePoint(int currentAp, int maxAp) {
		LWFParts footerLwf = _footerGameObject.GetComponent<LWFParts>();
		footerLwf.SetTextFit("text_ap", string.Format("{0, 3}/{1,3}", currentAp, maxAp));
		_commandList.SetAp (currentAp, maxAp);
		recoveryAp.SetAp (currentAp, maxAp);
	}
	
	private void SetStatus(string statusText) {
		SetText("text_statusValue", statusText);
	}
	
	private void SetNumMember(int frontMember, int backMember) {
		SetText("text_entryMemberNum_front", _textDict["ENTRY_MEMBER_NUM"].Trans(new Hashtable {{"num", frontMember}}));
		SetText("text_entryMemberNum_back", _textDict["ENTRY_MEMBER_NUM"].Trans(new Hashtable {{"num", backMember}}));
		
	}
	
	/// <summary>
	/// Clamps the stored HP to the range 0 to maxHp; for example, 130 of 100 shows 100/100. The
	/// gauge frame is still chosen from the unclamped currentHp, so any value at or below 0 shows
	/// "dead".
	/// </summary>
	private void SetPlayerGuildHP(int currentHp, int maxHp) {
		if (currentHp > maxHp) {
			_playerHp = maxHp;
		} else if (currentHp < 0) {
			_playerHp = 0;
		} else {
			_playerHp = currentHp;
		}
		
		SetText ("text_hp", "{0}/{1}", _playerHp, maxHp);
		LWFParts footerLwf = _footerGameObject.GetComponent<LWFParts> ();
		footerLwf.SetBar ("hpGaugeMC", _playerHp, maxHp);
		Movie hpGaugeSetMovie = footerLwf.lwfSearchMovieInstance ("hpGaugeSetMC");
		if (currentHp <= 0) {
			hpGaugeSetMovie.GotoAndStop ("dead");
		} else {
			hpGaugeSetMovie.GotoAndStop (1);
		}

		_commandList.SetHp (_playerHp, maxHp);
		recoveryAp.SetHp (_playerHp, maxHp);
	}
	
	/// <summary>
	/// The special gauge always has a maximum of 100; any point value of 100 or more shows the
	/// "max" frame.
	/// </summary>
	private void SetSpecialtyPoint(int point) {
		LWFParts footerLwf = _footerGameObject.GetComponent<LWFParts> ();
		footerLwf.SetBar ("specialGaugeMC", point, 100);
		
		Movie specialGaugeSetMovie = footerLwf.lwfSearchMovieInstance ("specialGaugeSetMC");
		if (point >= 100) {
			specialGaugeSetMovie.GotoAndStop("max");
		} else {
			specialGaugeSetMovie.GotoAndStop(1);
		}
	}
	
	/// <summary>
	/// Returns the special-skill sign to frame 1 on the buttons that match the command key present
	/// in _commandDict. The "31" key is tested first; for "32", both the all-attack and assist
	/// buttons are reset if they exist; with neither key, the heal button is reset.
	/// </summary>
	private void DisableSpSkillBtnEffect()
	{
		Movie commandLayer;
		Movie spSignEffect;
		
		if (_commandDict.Contains (31.ToString ()) ) {
			commandLayer = commandBtnLwf.lwfSearchMovieInstance ("normalAttackBtnMC");
			spSignEffect = commandLayer.SearchMovieInstance ("spSignMC", true);
			spSignEffect.GotoAndStop (1);
		} else if (_commandDict.Contains (32.ToString ()) ) {
			commandLayer = commandBtnLwf.lwfSearchMovieInstance ("allAttackBtnMC");
			if(commandLayer != null){
				spSignEffect = commandLayer.SearchMovieInstance ("spSignMC", true);
				spSignEffect.GotoAndStop (1);
			}
			commandLayer = commandBtnLwf.lwfSearchMovieInstance ("assistBtnMC");
			if(commandLayer != null){
				spSignEffect = commandLayer.SearchMovieInstance ("spSignMC", true);
				spSignEffect.GotoAndStop (1);
			}
		} else {
			commandLayer = commandBtnLwf.lwfSearchMovieInstance ("healBtnMC");
			spSignEffect = commandLayer.SearchMovieInstance ("spSignMC", true);
			spSignEffect.GotoAndStop (1);
		}
	}
	
	/// <summary>
	/// The gauge x position is 1080 minus 1080 times the player's integer percentage. For example,
	/// with scores 300 and 100, 100*300/400 is 75 in long division, so x = 1080 - 810 = 270. A sum
	/// of 0 puts it at 540.
	/// </summary>
	private void SetScoreGauge(float duration = 0f) {
		// 初期位置からプレイヤー、敵ポイント比率にを計算し、終点をセット
		long sum = this._playerScore + this._enemyScore;

		Vector3 currentPosition = _playerGaugeObject.transform.position;
		Vector3 goalPos = currentPosition;

		if (sum == 0) {
			// 全くの初期状態
			goalPos.x = 1080 / 2;
		}
		else {
			goalPos.x = 1080 - 1080 * ((100 * this._playerScore / sum)) * 0.01f;
		}

		GameObject movingTarget = TweenAnimationDetector.getTweenAnimationDetector (_playerGaugeObject.gameObject).getTranslateObject ();

		iTween.Stop (movingTarget);
		// The target is placed at the goal first and then tweened from the old x, so it finishes
		// at the goal, and a duration of 0 jumps straight there.
		movingTarget.transform.position = goalPos;

		iTween.MoveFrom (movingTarget, iTween.Hash ("x", currentPosition.x, "time", duration, "EaseType", iTween.EaseType.linear));
	}
	
	/// <summary>
	/// Shows the "front" or "back" frame on both the position and command movies, then forces LWF
	/// to apply it at once.
	/// </summary>
	private void SetPosition() {
		Movie positionMovie = commandBtnLwf.lwfSearchMovieInstance ("positionMC");
		Movie commandMovie = commandBtnLwf.lwfSearchMovieInstance ("commandMC");
		if (data.PlayerInfo.IsFront) {
			positionMovie.GotoAndStop ("front");
			commandMovie.GotoAndStop ("front");
		} else {
			positionMovie.GotoAndStop ("back");
			commandMovie.GotoAndStop ("back");
		}
		commandBtnLwf.ForceExec ();
	}
	
	/// <summary>
	/// Repeated calls with the same second return early. That keeps per-frame calls cheap and makes
	/// the countdown sound and five-minute logic fire once per distinct value. For example, 754
	/// seconds gives minutes 12 and seconds 34, drawn as 1, 2, 3, 4.
	/// </summary>
	private void SetLeastTime(int time) {
		
		if (_preBattleLeastSeconds == time) {
			return;
		}
		_preBattleLeastSeconds = time;
		
		int timeMinute = time / 60;
		int timeMinuteHigh   = timeMinute/10;
		int timeMinuteHighP  = timeMinute%10;
		int timeSecond = time % 60;
		int timeSecondHigh   = timeSecond/10;
		int timeSecondHighP  = timeSecond%10;
		
		// Minutes above 99 are drawn as 99; seconds need no cap because time % 60 is below 60.
		if(timeMinuteHigh > 9){
			timeMinuteHigh  = 9;
			timeMinuteHighP = 9;
		}
		
		// For negative time all four digits become 0. timeMinute and timeSecond stay negative, so
		// the ">= 10" tests below also pick 0.
		if(time < 0){
			timeMinuteHigh  = 0;
			timeMinuteHighP = 0;
			timeSecondHigh  = 0;
			timeSecondHighP = 0;
		}
		
		SetTexture("_0_gvgTime", timeMinute >= 10 ? GetTimeNumberImagePath(timeMinuteHigh) : GetTimeNumberImagePath(0), "Time_Reload");
		SetTexture("_1_gvgTime", GetTimeNumberImagePath(timeMinuteHighP), "Time_Reload");
		
		SetTexture("_2_gvgTime", timeSecond >= 10 ? GetTimeNumberImagePath(timeSecondHigh) : GetTimeNumberImagePath(0), "Time_Reload");
		SetTexture("_3_gvgTime", GetTimeNumberImagePath(timeSecondHighP), "Time_Reload");
		
		// タイムをセット
		recoveryAp.SetCountdown(time - 300);
		
		// あと5分の掛け声(前方)
		if (!_isRest5min && time <= 300) {
			startLeastFiveMinute ();
			recoveryAp.setupRecoveryButton (data, time);
			_isRest5min = true;
		}

		// Because of the early return, the sound plays once per distinct value at or below 10,
		// including negative values.
		if (time <= 10) {
			Singleton<SoundManager>.instance.playSE ("Sound/SE/countdown", false);
		}
	}
	
	/// <summary>
	/// Clamps to ten digits and splits the score into digits. Leading positions above the score's
	/// magnitude get the transparent image, while the last slot always shows a digit, so 0 shows
	/// "0". For example, 4050 fills _6 to _9 with 4, 0, 5, 0.
	/// </summary>
	private void SetPlayerScore(long score, string LwfPartsName) {
		if (score > 9999999999)
			score = 9999999999;
		else if (score < 0)
			score = 0;

		int _labelNum1Cnt = (int)(score / 1000000000 % 10);
		int _labelNum2Cnt = (int)(score / 100000000 % 10);
		int _labelNum3Cnt = (int)(score / 10000000 % 10);
		int _labelNum4Cnt = (int)(score / 1000000 % 10);
		int _labelNum5Cnt = (int)(score / 100000 % 10);
		int _labelNum6Cnt = (int)(score / 10000 % 10);
		int _labelNum7Cnt = (int)(score / 1000 % 10);
		int _labelNum8Cnt = (int)(score / 100 % 10);
		int _labelNum9Cnt = (int)(score / 10 % 10);
		int _labelNum10Cnt = (int)(score / 1 % 10);

		SetTexture("_0_blue", score >= 1000000000 ? GetBlueNumberImagePath(_labelNum1Cnt) : _transImagePath, LwfPartsName);
		SetTexture("_1_blue", score >= 100000000 ? GetBlueNumberImagePath(_labelNum2Cnt) : _transImagePath, LwfPartsName);
		SetTexture("_2_blue", score >= 10000000 ? GetBlueNumberImagePath(_labelNum3Cnt) : _transImagePath, LwfPartsName);
		SetTexture("_3_blue", score >= 1000000 ? GetBlueNumberImagePath(_labelNum4Cnt) : _transImagePath, LwfPartsName);
		SetTexture("_4_blue", score >= 100000 ? GetBlueNumberImagePath(_labelNum5Cnt) : _transImagePath, LwfPartsName);
		SetTexture("_5_blue", score >= 10000 ? GetBlueNumberImagePath(_labelNum6Cnt) : _transImagePath, LwfPartsName);
		SetTexture("_6_blue", score >= 1000 ? GetBlueNumberImagePath(_labelNum7Cnt) : _transImagePath, LwfPartsName);
		SetTexture("_7_blue", score >= 100 ? GetBlueNumberImagePath(_labelNum8Cnt) : _transImagePath, LwfPartsName);
		SetTexture("_8_blue", score >= 10 ? GetBlueNumberImagePath(_labelNum9Cnt) : _transImagePath, LwfPartsName);
		SetTexture("_9_blue", GetBlueNumberImagePath(_labelNum10Cnt), LwfPartsName);
		
	}
	
	/// <summary>
	/// Same layout as the two-argument SetPlayerScore, drawn with the pink number images into the
	/// given LWF parts.
	/// </summary>
	private void SetEnemyScore(long score, string LwfPartsName) {
		if (score > 9999999999)
			score = 9999999999;
		else if (score < 0)
			score = 0;

		int _labelNum1Cnt = (int)(score / 1000000000 % 10);
		int _labelNum2Cnt = (int)(score / 100000000 % 10);
		int _labelNum3Cnt = (int)(score / 10000000 % 10);
		int _labelNum4Cnt = (int)(score / 1000000 % 10);
		int _labelNum5Cnt = (int)(score / 100000 % 10);
		int _labelNum6Cnt = (int)(score / 10000 % 10);
		int _labelNum7Cnt = (int)(score / 1000 % 10);
		int _labelNum8Cnt = (int)(score / 100 % 10);
		int _labelNum9Cnt = (int)(score / 10 % 10);
		int _labelNum10Cnt = (int)(score / 1 % 10);
		
		SetTexture ("_0_pink", score >= 1000000000 ? GetPinkNumberImagePath (_labelNum1Cnt) : _transImagePath, LwfPartsName);
		SetTexture ("_1_pink", score >= 100000000 ? GetPinkNumberImagePath (_labelNum2Cnt) : _transImagePath, LwfPartsName);
		SetTexture ("_2_pink", score >= 10000000 ? GetPinkNumberImagePath (_labelNum3Cnt) : _transImagePath, LwfPartsName);
		SetTexture ("_3_pink", score >= 1000000 ? GetPinkNumberImagePath (_labelNum4Cnt) : _transImagePath, LwfPartsName);
		SetTexture ("_4_pink", score >= 100000 ? GetPinkNumberImagePath (_labelNum5Cnt) : _transImagePath, LwfPartsName);
		SetTexture ("_5_pink", score >= 10000 ? GetPinkNumberImagePath (_labelNum6Cnt) : _transImagePath, LwfPartsName);
		SetTexture ("_6_pink", score >= 1000 ? GetPinkNumberImagePath (_labelNum7Cnt) : _transImagePath, LwfPartsName);
		SetTexture ("_7_pink", score >= 100 ? GetPinkNumberImagePath (_labelNum8Cnt) : _transImagePath, LwfPartsName);
		SetTexture ("_8_pink", score >= 10 ? GetPinkNumberImagePath (_labelNum9Cnt) : _transImagePath, LwfPartsName);
		SetTexture ("_9_pink", GetPinkNumberImagePath (_labelNum10Cnt), LwfPartsName);
	}

	/// <summary>
	/// _playerScore keeps the unclamped value that SetScoreGauge uses. The header digits are
	/// right-aligned: slots before 10 minus the digit count are transparent, and slot 10 holds the
	/// "_score_blue" label. For 4050, slots 0 to 5 are blank and slots 6 to 9 show 4, 0, 5, 0.
	/// </summary>
	private void SetPlayerScore(long score) {
		int maxRank = 10;
		_playerScore = score;
		long cutScore = score;
		if (score > 9999999999) {
			cutScore = 9999999999;
		}
		else if (score < 0) {
			cutScore = 0;
		}
		string scoreString = cutScore.ToString ();
		int scoreRank = scoreString.Length;
		for (int index = 0; index <= maxRank; ++index) {
			// The digit slot names come from the same format string as the blue image file names,
			// so both must follow one pattern.
			string targetName = (index == maxRank) ? "_score_blue" : string.Format (_blueImageFileName, index);
			if (index == maxRank) {
				SetTexture (targetName, "LWF/gvgBattle/images/_score_blue", "HeaderArea");
			}
			else if (index < maxRank - scoreRank) {
				SetTexture (targetName, _transImagePath, "HeaderArea");
			}
			else {
				long targetNum = (cutScore / (long)Mathf.Pow (10, maxRank - index - 1)) % 10;
				SetTexture (targetName, GetBlueNumberImagePath ((int)targetNum), "HeaderArea");
			}
		}
	}
	
	/// <summary>
	/// Unlike the player side, these digits are left-aligned: the number fills the first slots, the
	/// "_score_pink" label takes the slot right after it, and later slots are transparent. For
	/// 4050, slots 0 to 3 show 4, 0, 5, 0, slot 4 gets the label, and slots 5 to 10 are blank.
	/// </summary>
	private void SetEnemyScore(long score) {
		int maxRank = 10;
		_enemyScore = score;
		long cutScore = score;
		if (score > 9999999999) {
			cutScore = 9999999999;
		}
		else if (score < 0) {
			cutScore = 0;
		}
		string scoreString = cutScore.ToString ();
		int scoreRank = scoreString.Length;
		for (int index = 0; index <= maxRank; ++index) {
			string targetName = (index == maxRank) ? "_score_pink" : string.Format (_pinkImageFileName, index);
			if (index < scoreRank) {
				long targetNum = (cutScore / (long)Mathf.Pow (10, scoreRank - index - 1)) % 10;
				SetTexture (targetName, GetPinkNumberImagePath ((int)targetNum), "HeaderArea");
			}
			else if (index == scoreRank) {
				SetTexture (targetName, "LWF/gvgBattle/images/_score_pink", "HeaderArea");
			}
			else {
				SetTexture(targetName, _transImagePath, "HeaderArea");
			}
		}
	}

	/// <summary>
	/// Writes the three base parameter values as plain text into the footer labels.
	/// </summary>
	private void setPlayerParam(int vitValue, int intValue, int chrValue) {
		SetText("text_sports", vitValue.ToString());
		SetText("text_knowledge", intValue.ToString());
		SetText("text_sense", chrValue.ToString());
	}

	private void setPlayerAddParam(int vitValue, int intValue, int chrValue) {
		
		//○の上下表示を切り替え
		setParamArrow ("arrowSportsMC", "text_sportsTotal", vitValue);
		setParamArrow ("arrowKnowledgeMC", "text_knowledgeTotal", intValue);
		setParamArrow ("arrowSenseMC", "text_senseTotal", chrValue);
	}
	
	/// <summary>
	/// A value of 0 hides the arrow and clears the label. Otherwise the absolute value is shown and
	/// the arrow frame gives the sign; -3 shows "3" with "down".
	/// </summary>
	private void setParamArrow(string mcName, string labelName, int param) {
		Movie mc = MC (mcName, "FooterArea");
		if (param == 0) {
			mc.SetVisible (false);
			SetText (labelName, string.Empty);
		} else {
			mc.SetVisible (true);
			SetText (labelName, Mathf.Abs (param).ToString ());
			if (param > 0) {
				mc.GotoAndStop ("up");
			} else {
				mc.GotoAndStop ("down");
			}
		}
	}
	
	/// <summary>
	/// The badge shows only when both the combo count and the rounded rest time are above 0. Counts
	/// cap at 999, and leading digit slots are transparent. For example, 57 leaves slot 0 blank,
	/// shows 5 and 7, and picks the "digit2" frame so the layout fits two digits.
	/// </summary>
	private void setComboDisp(LWF.Movie btnMC, int combo, int restSec, string mcName) {
		if (btnMC == null) {
			return;
		}
		LWF.Movie attentionComboMovie = btnMC.SearchMovieInstance("attentionComboMC", true);
		if (restSec > 0 && combo > 0) {
			attentionComboMovie.SetVisible (true);
			
			if( combo > 999 ){
				combo = 999;
			}
			
			int val = (int)(combo / 100 % 10);
			int val10 = (int)(combo / 10 % 10);
			int val1 = (int)(combo / 1 % 10);
			commandBtnLwf.SetTexture ("_0_performanceTime", combo >= 100 ? GetComboNumberImagePath (val) : _transImagePath, attentionComboMovie);
			commandBtnLwf.SetTexture ("_1_performanceTime", combo >= 10 ? GetComboNumberImagePath (val10) : _transImagePath, attentionComboMovie);
			commandBtnLwf.SetTexture ("_2_performanceTime", GetComboNumberImagePath (val1), attentionComboMovie);
			
			Movie typeMC = attentionComboMovie.SearchMovieInstance (mcName, true);
			if (typeMC != null) {
				if (combo >= 100) {
					typeMC.GotoAndStop ("digit3");
				} else if (combo >= 10) {
					typeMC.GotoAndStop ("digit2");
				} else {
					typeMC.GotoAndStop ("digit1");
				}
			}
		}
		else {
			attentionComboMovie.SetVisible(false);
		}
	}
	
	/// <summary>
	/// At 60 seconds or more, only whole minutes are shown, so 125 seconds shows 2 minutes. Below a
	/// minute the seconds text is used, so 45 seconds shows 45.
	/// </summary>
	private void setComboTime(LWF.Movie btnMC, int time, string textName) {
		if (btnMC == null) {
			return;
		}
		LWF.Movie attentionComboMovie = btnMC.SearchMovieInstance("attentionComboMC", true);
		int minute = time / 60;
		int second = time % 60;
		
		string restTimeString = _textDict ["COMBO_REST_TIME_MINUTE"].Trans (new Hashtable{ {"time", minute} });
		if (minute < 1) {
			restTimeString = _textDict ["COMBO_REST_TIME_SECOND"].Trans (new Hashtable{ {"time", second} });
		}
		
		commandBtnLwf.SetTextFit(attentionComboMovie, textName, restTimeString);
	}
}
