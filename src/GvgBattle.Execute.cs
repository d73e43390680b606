/*
 * Runs the guild-battle scene's command buttons, the performance status panels and header icons,
 * and the curtain ("wipe") transition around each server action. Command, performance,
 * member-change, roulette and speak requests post to the server, and their success handlers pass
 * the response and a Set*Execute callback to SetWipeData. UpdateWipe then moves through
 * _wipeState: it closes the curtain, waits until no HTTP request is in flight, runs ResetData_Wipe
 * (which calls the callback and rebuilds chibi characters, scores and buttons), and reopens the
 * curtain. StartWipe clears the stored response and callbacks, so SetWipeData only takes effect if
 * it is called after StartWipe.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LWF;

public partial class GvgBattle : SceneBase ,UIReceiver
{
	/// <summary>
	/// Puts each of the three command buttons' "attentionComboMC" clip on the "timer" or "combo"
	/// frame. A button whose movie is not found is skipped. When combos are shown, the current
	/// counts and remaining times are also written onto the buttons.
	/// </summary>
	private void setDisplayComboOrLeastTime(bool doDispTime)
	{
		LWF.Movie attackBtnLwfMc = commandBtnLwf.lwfSearchMovieInstance("normalAttackBtnMC");
		LWF.Movie assistBtnLwfMc = commandBtnLwf.lwfSearchMovieInstance("assistBtnMC");
		LWF.Movie healBtnLwfMc = commandBtnLwf.lwfSearchMovieInstance("healBtnMC");

		string gotoWord = "combo";
		if(doDispTime)
		{
			gotoWord = "timer";
		}

		if(attackBtnLwfMc != null)
		{
			attackBtnLwfMc.SearchMovieInstance("attentionComboMC").GotoAndStop(gotoWord);
		}
		if(assistBtnLwfMc != null)
		{
			assistBtnLwfMc.SearchMovieInstance("attentionComboMC").GotoAndStop(gotoWord);
		}
		if(healBtnLwfMc != null)
		{
			healBtnLwfMc.SearchMovieInstance("attentionComboMC").GotoAndStop(gotoWord);
		}

		if(!doDispTime)
		{
			// ForceExec runs on the button LWF after the frame jumps above and before setComboDisp
			// writes into the same button movies.
			this.commandBtnLwf.ForceExec();
							
			// Buttons map to combo keys as follows: attack to "appeal_combo", assist to
			// "cheer_appeal_combo", heal to "support_combo". Rest times are floats rounded with
			// Mathf.RoundToInt, so 2.6 shows as 3 and an exact half goes to the even number (4.5
			// shows as 4).
			int appeal_combo = this._comboDict ["appeal_combo"]["count"].ToInt();
			int cheerAppeal_combo = this._comboDict ["cheer_appeal_combo"]["count"].ToInt();
			int support_combo = this._comboDict ["support_combo"]["count"].ToInt();

			this.setComboDisp(attackBtnLwfMc, appeal_combo, Mathf.RoundToInt(this._normalComboRestTime), "comboMC_attack");
			this.setComboDisp(assistBtnLwfMc, cheerAppeal_combo, Mathf.RoundToInt(this._assistComboRestTime), "comboMC_assist");
			this.setComboDisp(healBtnLwfMc, support_combo, Mathf.RoundToInt(this._supportComboRestTime), "comboMC_heal");
		}
	}

	/// <summary>
	/// Sets a command button to one of three states. It is special (enabled, with spSignMC playing
	/// "animStart") when _commandDict has the special key for this command group and the player can
	/// boot a specialty skill. Otherwise it is enabled if any skill listed under this command type
	/// is unlimited or has uses left. If neither holds, it is disabled with
	/// _COMMAND_BTN_DEACTIVATE.
	/// </summary>
	private void checkCommandButtonEnable(CommandType type, string movieClipName)
	{
        // The skill list is read from _commandDict before the button movie is looked up, so the
        // lookup by (int)type runs even when the movie is missing.
        List<JSON.JsonParse> baseData = _commandDict[(int)type].ToList();

        LWF.Movie lwfMc = commandBtnLwf.lwfSearchMovieInstance(movieClipName);
        if (lwfMc != null)
        {
            JSON.JsonParse skillMasterData = null;
            bool isSPSkill = false;
            // Front command types look up skills in the "cardskill.forwardskill" master table,
            // back types in "cardskill.backskill". Any other type leaves skillMasterData null.
            switch (type)
            {
                case CommandType.FrontNormal:
                case CommandType.FrontAll:
                case CommandType.FrontHeal:
                    skillMasterData = MasterData.GetAll("cardskill.forwardskill");
                    break;
                case CommandType.BackNormal:
                case CommandType.BackCheer:
                case CommandType.BackHeal:
                    skillMasterData = MasterData.GetAll("cardskill.backskill");
                    break;
            }

            LWF.Movie spLwfMc = lwfMc.SearchMovieInstance("spSignMC");
            // Front and back variants share a key: normal types check "31", all/cheer types check
            // "32", heal types check "33".
            switch (type)
            {
                case CommandType.FrontNormal:
                case CommandType.BackNormal:
                    if (this._commandDict.Contains(31.ToString()))
                    {
                        isSPSkill = true;
                    }
                    break;
                case CommandType.FrontAll:
                case CommandType.BackCheer:
                    if (this._commandDict.Contains(32.ToString()))
                    {
                        isSPSkill = true;
                    }
                    break;
                case CommandType.FrontHeal:
                case CommandType.BackHeal:
                    if (this._commandDict.Contains(33.ToString()))
                    {
                        isSPSkill = true;
                    }
                    break;
            }

            bool isActive = false;
            // Stops at the first usable skill. An empty list leaves isActive false, so the button
            // ends up disabled unless the special state applies.
            foreach (JSON.JsonParse data in baseData)
            {
                int skillId = data["skill_id"].ToInt();

                // When "no_limit" is true, the restCount lookup is skipped by short-circuit
                // evaluation.
                if (skillMasterData[skillId]["no_limit"].ToBoolean() || this.data.CommandManager.restCount[skillId] > 0)
                {
                    isActive = true;
                    break;
                }
            }

            // The special state wins over isActive, so the button is enabled here even when every
            // skill is used up.
            if (isSPSkill && this.data.PlayerInfo.CanBootSpecialtySkill)
            {
                commandBtnLwf.SetEnableButtonMC(movieClipName, true, 1 );
                spLwfMc.GotoAndPlay("animStart");
            }
            else
            {
                // Otherwise spSignMC is stopped on frame 1, so no special-sign animation is left
                // playing from an earlier call.
                spLwfMc.GotoAndStop(1);
                if (isActive)
                {
                    commandBtnLwf.SetEnableButtonMC(movieClipName, true, 1 );
                }
                else
                {
                    commandBtnLwf.SetEnableButtonMC(movieClipName, false, _COMMAND_BTN_DEACTIVATE);
                }
            }
        }
	}

	/// <summary>
	/// Writes a performance countdown as m:ss onto either the enemy panel (the default) or the
	/// player panel. For example, 125 becomes "2:05" and 0 becomes "0:00". A negative leastTime
	/// clears the text.
	/// </summary>
	private void setPerformanceTimeText(bool isMyGuildPerformance, int leastTime)
	{
		LWFParts lwfParts = this._enemyPerformanceInfoObject.GetComponent<LWFParts>();
		
		string textObjName = "text_enemySkillTime";
		
		// The chibis flagged are always on the side opposite the guild running the performance:
		// the player's chibis for an enemy performance, the enemy's chibis for the player's guild.
		bool doPerformancePointDown = this.data.TargetGuildInfo.IsPerformanceBootAttack;
		List<GvgChibiCharaController> targetChibiList = myChibiCharaList;
		if (isMyGuildPerformance) {
			lwfParts = this._playerPerformanceInfoObject.GetComponent<LWFParts>();
			textObjName = "text_playerSkillTime";
			targetChibiList = enemyChibiCharaList;
			doPerformancePointDown = this.data.MyGuildInfo.IsPerformanceBootAttack;
		}
	
		if (leastTime >= 0)
		{
			int minute = leastTime / 60;
			int second = leastTime % 60;
			
			lwfParts.SetTextFit(textObjName, minute.ToString() + ":" + second.ToString("D2"));
				
			// During the last 1 to 5 seconds, if that guild's performance is a boot attack, the
			// performance-down marker is shown on every target chibi. This method never hides the
			// marker again.
			if (0 < leastTime && leastTime < 6 && doPerformancePointDown)
			{
				foreach(GvgChibiCharaController chibi in targetChibiList)
				{
					chibi.SetPerformanceDownVisible(true);
				}
			}
		}
		else
		{	
			lwfParts.SetText(textObjName, string.Empty);
		}
	}

	/// <summary>
	/// Refreshes both performance panels from the current guild info. Each panel gets the skill
	/// name and an attribute icon ("int", "vit" and "chr" map to images 1, 2 and 3, anything else
	/// to 0). Each panel is also put into a phase: "before" with a countdown, "left" with the
	/// remaining time, or hidden at its base X position. Afterwards it updates the header icons and
	/// the performance notice and button on the command bar.
	/// </summary>
	private void setPerformanceData()
	{
		LWFParts playerLwfParts = this._playerPerformanceInfoObject.GetComponent<LWFParts>();
		LWF.Movie playerTextLwfMc = playerLwfParts.lwfSearchMovieInstance("performanceInfoTxtMC");
		LWFParts enemyLwfParts = this._enemyPerformanceInfoObject.GetComponent<LWFParts>();
		LWF.Movie enemyTextLwfMc = enemyLwfParts.lwfSearchMovieInstance("performanceInfoTxtMC");

		string imgFolderPath = "Images/ParamType/Small/";
		string imgPath = imgFolderPath+"0";
		
		/// 座標、時間の準備
		Vector3 enemyPos = this._enemyPerformanceInfoObject.transform.position;
		Vector3 playerPos = this._playerPerformanceInfoObject.transform.position;
		// Stored times from the previous call are copied before they are overwritten, so the
		// checks below compare against the old values.
		float enemyPrePerformanceBefore = this._enemyGuildPerformancePreTime;
		float enemyPrePerformanceAfter = this._enemyGuildPerformanceDoneTime;
		float playerPrePerformanceBefore = this._myGuildPerformancePreTime;
		float playerPrePerformanceAfter = this._myGuildPerformanceDoneTime;
		bool doGuildPerformance = false;

		/// 表示時間のチェック
		// 敵評定
		if(this.data.TargetGuildInfo.IsPerformanceBootAttack)
		{
			// While a boot-attack performance had 1 to 10 seconds left at the previous call, the
			// stored done time is kept and not refreshed from the server. For example, if the
			// stored value was 8, it stays 8 whatever PerformanceRestEndSec says.
			if( 0 < enemyPrePerformanceAfter && enemyPrePerformanceAfter <= 10)
			{
				doGuildPerformance = true;			
			}
		}

		// The pre-start time is always refreshed. Only the done time can be held back by the check
		// above.
		this._enemyGuildPerformancePreTime = this.data.TargetGuildInfo.PerformanceRestBootSec;
		if (!doGuildPerformance)
		{
			this._enemyGuildPerformanceDoneTime = this.data.TargetGuildInfo.PerformanceRestEndSec;
		}

		// 味方評定
		doGuildPerformance = false;
		if(this.data.MyGuildInfo.IsPerformanceBootAttack)
		{
			if( 0 < playerPrePerformanceAfter && playerPrePerformanceAfter <= 10)
			{
				doGuildPerformance = true;			
			}
		}

		this._myGuildPerformancePreTime = this.data.MyGuildInfo.PerformanceRestBootSec;
		if (!doGuildPerformance)
		{
			this._myGuildPerformanceDoneTime = this.data.MyGuildInfo.PerformanceRestEndSec;
		}

		/// 各表示オブジェクトの更新 
		// 敵の評定表示
		// テキスト
		enemyLwfParts.SetTextFit("text_enemySkillName", this.data.TargetGuildInfo.PerformanceSkillName);
		if (this.data.TargetGuildInfo.PerformanceSkillAttribute.Equals("int"))
		{
			imgPath = imgFolderPath+"1";
		}
		else if( this.data.TargetGuildInfo.PerformanceSkillAttribute.Equals("vit"))
		{
			imgPath = imgFolderPath+"2";
		}
		else if( this.data.TargetGuildInfo.PerformanceSkillAttribute.Equals("chr"))
		{
			imgPath = imgFolderPath+"3";
		}
		enemyLwfParts.SetTexture("0_attributeImg", imgPath);

		// 時間
		if(this._enemyGuildPerformancePreTime > 0)
		{
			enemyTextLwfMc.GotoAndStop( "before");
			// Times are rounded before formatting, so a remaining 59.6 seconds shows as "1:00".
			this.setPerformanceTimeText(false, Mathf.RoundToInt( this._enemyGuildPerformancePreTime));
			enemyPos.x = _TARGET_PERFORMANCE_X_POS;
		}
		else if(this._enemyGuildPerformanceDoneTime > 0)
		{
			enemyTextLwfMc.GotoAndStop( "left");
			this.setPerformanceTimeText(false, Mathf.RoundToInt( this._enemyGuildPerformanceDoneTime));
			enemyPos.x = _TARGET_PERFORMANCE_X_POS;

			// _doneEnemyGuildPerformanceInfo is true only while the enemy panel is in the "left"
			// phase.
			this._doneEnemyGuildPerformanceInfo = true;
		}
		else{
			enemyPos.x = this._baseEnemyPerformancePosition.x;

			this._doneEnemyGuildPerformanceInfo = false;
		}

		// The panel is moved on every call, even when its phase did not change.
		this.moveTo (this._enemyPerformanceInfoObject, enemyPos, true, 0.4);

		// 味方の評定表示
		imgPath = imgFolderPath+"0";
		// テキスト
		playerLwfParts.SetTextFit("text_playerSkillName", this.data.MyGuildInfo.PerformanceSkillName);
		if (this.data.MyGuildInfo.PerformanceSkillAttribute.Equals("int"))
		{
			imgPath = imgFolderPath+"1";
		}
		else if( this.data.MyGuildInfo.PerformanceSkillAttribute.Equals("vit"))
		{
			imgPath = imgFolderPath+"2";
		}
		else if( this.data.MyGuildInfo.PerformanceSkillAttribute.Equals("chr"))
		{
			imgPath = imgFolderPath+"3";
		}
		playerLwfParts.SetTexture("0_attributeImg", imgPath);

		// 時間
		if (this._myGuildPerformancePreTime > 0)
		{
			playerTextLwfMc.GotoAndStop("before");
			this.setPerformanceTimeText(true, Mathf.RoundToInt( this._myGuildPerformancePreTime));
			playerPos.x = _MY_PERFORMANCE_X_POS;
		}
		else if (this._myGuildPerformanceDoneTime > 0)
		{
			playerTextLwfMc.GotoAndStop("left");
			this.setPerformanceTimeText(true, Mathf.RoundToInt( this._myGuildPerformanceDoneTime));
			playerPos.x = _MY_PERFORMANCE_X_POS;

			this._doneMyGuildPerformanceInfo = true;
		}
		else{
			playerPos.x = this._basePlayerPerformancePosition.x;

			this._doneMyGuildPerformanceInfo = false;
		}

		this.moveTo (this._playerPerformanceInfoObject, playerPos, true, 0.4);

        // ヘッダーパネルの更新
        setPerformanceIcon();

        // 評定告知オブジェクトの表示切り替え / ボタンのエネーブルの更新
		LWF.Movie attentionLwfMc = this.commandBtnLwf.lwfSearchMovieInstance("attentionPerformanceMC");
		// The notice clip is driven by the server values directly, not by the stored (possibly
		// held-back) done time.
		if(this.data.MyGuildInfo.PerformanceRestBootSec > 0)
		{
			attentionLwfMc.SetVisible(true);
			attentionLwfMc.GotoAndStop("preparation");

			this.setPerformanceBtnEnable(false);
		}
		else if(this.data.MyGuildInfo.PerformanceRestEndSec > 0)
		{
			attentionLwfMc.SetVisible(true);
			attentionLwfMc.GotoAndStop("during");

			this.setPerformanceBtnEnable(false);
		}
		else
		{
			attentionLwfMc.SetVisible(false);

			// When no performance is pending or running, the button is disabled only if the saved
			// done_performance flag is set. Otherwise its enable state is left as it was.
			if(this._gvgBattleUserData.done_performance)
			{
				this.setPerformanceBtnEnable(false);
			}
		}
	}

	/// <summary>
	/// Rebuilds the battle view after a server action and runs the stored wipe callback. If there
	/// is no callback, or the callback returns false, only the command buttons are reinitialised.
	/// If it returns true, the performance panels, battle state, chibi placement, HP, scores, chibi
	/// status and morale gauge are all rebuilt.
	/// </summary>
	private void ResetData_Wipe()
	{
        // The history list is emptied before the callback runs, so afterwards it holds only the
        // entries added from the current response.
        this._historyDataList = new List<GvgBattleActiveHistoryData>();
        Singleton<SoundManager>.instance.stopSE(-1);
		Singleton<SoundManager>.instance.stopVoice(-1);

		StopCoroutineAll();
		ResetChibiChara();
		ResetGvgObjects();

		// Clearing this flag lets the curtain-open handler in UpdateWipe start the history
		// animation.
		this._isPlayHistoryAnimation = false;

		bool ret = false;
		if (this._wipeCallback != null) {
			ret = this._wipeCallback();
		}

		if ( ret == false )
		{
			InitCommandBtn(commandBtnLwf, this._comboDict);
		}
		else
		{
			ResetPerformanceInfoObjects();

			/// 戦闘ステイツを再構築
			GvgBattleSceneInit(false);

			/// ちびキャラの配置を変更
			setChibiChara();

			/// ログバックデータにしたがってガイドの状態を変更
	        int enemyPointDown = 0; 
	        int myPointDown = 0;

	        // Scores and HP are wound back to their state before the new history entries, using
	        // the entries the callback just added.
	        if (this._historyDataList.Count >= 1)
	        {
	            bool historyBack = true;
	            foreach (GvgBattleActiveHistoryData historyData in this._historyDataList)
	            {
	                if (historyData.EffectDataNormal != null)
	                {
	                    // Only the first entry with normal effects sets HP: each affected chibi
	                    // found in _chibiCharaDict gets that entry's "before_hp".
	                    if (historyBack)
	                    {
	                        foreach (KeyValuePair<string, JSON.JsonParse> eff in historyData.EffectDataNormal.Items)
	                        {
	                            if (this._chibiCharaDict.ContainsKey(eff.Key))
	                            {
	                                GvgChibiCharaController chibi = this._chibiCharaDict[eff.Key];
	                                chibi.SetHp(eff.Value["before_hp"].ToInt());
	                            }
	                        }
	                        historyBack = false;
	                    }
	                    // For entries with ActionType 1, damage plus down_bonus is summed per
	                    // side. For example, a hit on one of the player's guild members with
	                    // damage 100 and down_bonus 20 adds 120 to myPointDown, and that 120 is
	                    // taken off the enemy score shown.
	                    if (historyData.ActionType == 1)
	                    {
	                        foreach (KeyValuePair<string, JSON.JsonParse> eff in historyData.EffectDataNormal.Items)
	                        {
	                            if (this.data.MyGuildInfo.PlayerDict.ContainsKey(eff.Key))
	                            {
	                                myPointDown += eff.Value["damage"].ToInt() + eff.Value["down_bonus"].ToInt();
	                            }
	                            else
	                            {
	                                enemyPointDown += eff.Value["damage"].ToInt() + eff.Value["down_bonus"].ToInt();
	                            }
	                        }
	                    }
	                }
	            }
	        }

	        this.SetPlayerScore(this.data.MyGuildInfo.Point - enemyPointDown);
	        this.SetEnemyScore(this.data.TargetGuildInfo.Point - myPointDown);
	        this.SetScoreGauge(0);

			/// ちびキャラステータス設定
			this.setAllChibiCharaStatus();

			/// 士気ゲージの設定
			this.SetGuidBattlePoint( data.PlayerInfo.GuildBattlePoint, data.PlayerInfo.MaxGuildBattlePoint );
		}
	}

	/// <summary>
	/// Starts the wipe sequence, but only when no wipe is under way. Passing wipe = false goes
	/// straight to CONNECT_ONLY_WAIT, which skips the curtain. The response and both callbacks are
	/// reset here, so SetWipeData has to be called afterwards.
	/// </summary>
	private void StartWipe(bool wipe = true )
	{
		if (_wipeState != WIPE_STATE.NONE ) {
			return;
		}

		this._wipeState = wipe ? WIPE_STATE.APPEAR_WAIT : WIPE_STATE.CONNECT_ONLY_WAIT;
		this._wipeResponse = null;
		this._wipeCallback = null;
		this._wipeIsCallback = null;

		// Command buttons are disabled unless _isConnectHttpBack is set.
		if (!_isConnectHttpBack)
		{
			DisableCommandButton();
		}
	}

	private void AbortWipe()
	{
		// Only resets the state. The stored response, the callbacks and the wipe object are left
		// as they are.
		this._wipeState = WIPE_STATE.NONE;
	}

	/**
	 *	@brief ワイプ実行中に受けるレスポンスデータを予め決めておく
	 *	@param res ワイプ時に処理すべきレスポンスデータ
	 *	@param cb ワイプ終了後に実行しないといけないデータ処理関数
	 *	@param iscb ワイプ終了後に実行しないといけない処理が終わっているか判定する関数
	 * */
	private void SetWipeData( HTTP.ResponseMessage res, wipeCallback cb, wipeIsCallback iscb = null)
	{
		// Overwrites anything stored by an earlier call. ResetData_Wipe and UpdateWipe read these
		// fields later.
		this._wipeResponse = res;
		this._wipeCallback = cb;
		this._wipeIsCallback = iscb;
	}


	/// <summary>
	/// Advances the wipe state machine by one step per call. DISAPPEAR has no case: it waits until
	/// the curtain-open event handler sets NONE.
	/// </summary>
	private void UpdateWipe()
	{
		switch( this._wipeState )
		{
		case WIPE_STATE.APPEAR_WAIT:
			// The curtain only starts closing once the power gauge's heat animation has finished
			// and no HTTP request is in flight.
			if (this.powerGauge.IsPlayFinishedHeatAnimation && !this._isConnectHttp) 
			{
				this._wipeState = WIPE_STATE.APPEAR;
				this._wipeObject.SetActive(true);
	
				LWFParts lwfParts = _wipeObject.GetComponent<LWFParts>();
				LWF.Movie wipeLwfMc = lwfParts.lwfSearchMovieInstance("wipeMC");

				wipeLwfMc.GotoAndPlay("animStart_close");
	
	            lwfParts.lwfObject.SetEventHandler("e_animStart_closeEnd", (LWF.Movie m, LWF.Button b) =>
				{
					// When the close animation ends, a battle still in progress goes to
					// CONNECT_WAIT, which rebuilds the scene behind the curtain. Otherwise it goes
					// to CONNECT_ONLY_WAIT.
					this._wipeState = _is_battle_going ? WIPE_STATE.CONNECT_WAIT : WIPE_STATE.CONNECT_ONLY_WAIT;
	            });

	            Singleton<SoundManager>.instance.playSE("Sound/SE/curtain", false);
			}
			break;
		case WIPE_STATE.CONNECT_WAIT:
			if (!_isConnectHttp)
			{
				// While the optional check callback returns true (for example, a roulette or speak
				// popup still showing), the method returns early and retries on the next call.
				if ( this._wipeIsCallback != null && this._wipeIsCallback() == true) {
					return;
				}

				// The state is set to DISAPPEAR before ResetData_Wipe runs, so later calls do not
				// restart this branch while the curtain opens.
				this._wipeState = WIPE_STATE.DISAPPEAR;
				this.ResetData_Wipe();

				LWFParts lwfParts = _wipeObject.GetComponent<LWFParts>();
				LWF.Movie wipeLwfMc = lwfParts.lwfSearchMovieInstance("wipeMC");

				wipeLwfMc.GotoAndPlay("animStart_open");
				lwfParts.lwfObject.SetEventHandler("e_animStart_openEnd", (LWF.Movie m, LWF.Button b) =>
				{
					_wipeObject.SetActive(false);
					this._wipeState = WIPE_STATE.NONE;

					if (!_isPlayHistoryAnimation)
					{
						startHistoryAnimation();
					}
					startCommentSlideIn();
				});

				Singleton<SoundManager>.instance.playSE("Sound/SE/curtain", false);
			}
			break;
		case WIPE_STATE.CONNECT_ONLY_WAIT:
			if (!_isConnectHttp) 
			{
				if ( this._wipeIsCallback != null && this._wipeIsCallback() == true) {
					return;
				}

				// This path never closes the curtain. It resets the buttons and the morale gauge,
				// then runs the callback directly. The callback's return value is ignored and no
				// chibi or score rebuild happens.
				this._wipeState = WIPE_STATE.NONE;

				InitCommandBtn(commandBtnLwf, this._comboDict);
				SetGuidBattlePoint(data.PlayerInfo.GuildBattlePoint, data.PlayerInfo.MaxGuildBattlePoint);

				if (_wipeCallback != null)
				{
					_wipeCallback();
				}
				if (!_isPlayHistoryAnimation)
				{
					startHistoryAnimation();
				}
				startCommentSlideIn();
			}
			break;
		// RESULT rebuilds the view once, then hands over to RESULT_WAIT.
		case WIPE_STATE.RESULT:
			this.ResetData_Wipe();
			this._wipeState = WIPE_STATE.RESULT_WAIT;
			break;

		case WIPE_STATE.RESULT_WAIT:
			// Because of the pre-increment, the result is read on the call where the counter
			// reaches 60. The counter is not reset in this method.
			if ( (++this._wipeResultWaitCnt) >= 60 ) 
			{ 
				var data = this._wipeResponse.data;
				if (data.Contains ("play_result")) {
					// When result data already exists, nothing is started, but the state still
					// moves to GAME_END.
					if (this._gvgBattleResultData == null ) {
						if (data["play_result"].ToBoolean ()) {
							startResultAnimation (data);
						} else {
							UnityEngine.Debug.LogError("Not play Result");
							changeNextScene( "gvgTop" );
						}
					}
				} else {
					UnityEngine.Debug.LogError("Not have key play_result");
					changeNextScene( "gvgTop" );
				}
				this._wipeState = WIPE_STATE.GAME_END;
			}
			break;

		case WIPE_STATE.GAME_END:
			break;
		}
	}

	/// <summary>
	/// Shows up to two effect icons per side in the header for performances that have started and
	/// are still running (stored pre time under 1 and done time above 0). Boot types 1, 3 and 4 add
	/// an icon to the running guild's own side. Type 2 adds "attributeDown" to the opposing side.
	/// Each guild adds at most one entry, so each side gets at most two, which fits slots MC1 and
	/// MC2.
	/// </summary>
	private void setPerformanceIcon()
	{
		LWF.Movie playerIcon1LwfMc = _headerArea.lwfSearchMovieInstance("player_performanceMC1");
		LWF.Movie playerIcon2LwfMc = _headerArea.lwfSearchMovieInstance("player_performanceMC2");
		LWF.Movie enemyIcon1LwfMc = _headerArea.lwfSearchMovieInstance("enemy_performanceMC1");
		LWF.Movie enemyIcon2LwfMc = _headerArea.lwfSearchMovieInstance("enemy_performanceMC2");

		List<string> playerGotoList = new List<string>();
		List<string> enemyGotoList = new List<string>();
		List<string> playerImgList = new List<string>();
		List<string> enemyImgList = new List<string>();
	
		// All four icons are hidden first, so a slot left unused by the lists below stays hidden.
		playerIcon1LwfMc.SetVisible(false);
		playerIcon2LwfMc.SetVisible(false);
		enemyIcon1LwfMc.SetVisible(false);
		enemyIcon2LwfMc.SetVisible(false);

		if (_myGuildPerformancePreTime < 1 && _myGuildPerformanceDoneTime > 0)
		{
			if (this.data.MyGuildInfo.PerformanceBootType == 1)
			{
				playerGotoList.Add("attributeUp");
				playerImgList.Add(this.data.MyGuildInfo.PerformanceSkillAttribute);
			}
			else if (this.data.MyGuildInfo.PerformanceBootType == 2)
			{
				enemyGotoList.Add("attributeDown");
				enemyImgList.Add(this.data.MyGuildInfo.PerformanceSkillAttribute);
			}
			else if (this.data.MyGuildInfo.PerformanceBootType == 3)
			{
				playerGotoList.Add("APDown");
				playerImgList.Add("none");
			}
			else if (this.data.MyGuildInfo.PerformanceBootType == 4)
			{
				playerGotoList.Add("supportUp");
				playerImgList.Add("none");
			}
		}

		if (_enemyGuildPerformancePreTime < 1 && _enemyGuildPerformanceDoneTime > 0)
		{
			if (this.data.TargetGuildInfo.PerformanceBootType == 1)
			{
				enemyGotoList.Add("attributeUp");
				enemyImgList.Add(this.data.TargetGuildInfo.PerformanceSkillAttribute);
			}
			else if (this.data.TargetGuildInfo.PerformanceBootType == 2)
			{
				playerGotoList.Add("attributeDown");
				playerImgList.Add(this.data.TargetGuildInfo.PerformanceSkillAttribute);
			}
			else if (this.data.TargetGuildInfo.PerformanceBootType == 3)
			{
				enemyGotoList.Add("APDown");
				enemyImgList.Add("none");
			}
			else if (this.data.TargetGuildInfo.PerformanceBootType == 4)
			{
				enemyGotoList.Add("supportUp");
				enemyImgList.Add("none");
			}
		}

		// Entries fill slots in order, with the player guild's entry before the enemy guild's. For
		// example, player type 1 plus enemy type 2 gives player_performanceMC1 "attributeUp" and
		// player_performanceMC2 "attributeDown".
		for (int i = 0; i < playerGotoList.Count; ++i)
		{
			LWF.Movie movie = _headerArea.lwfSearchMovieInstance("player_performanceMC" + (i + 1));
			movie.SetVisible(true);
			movie.GotoAndStop(playerGotoList[i]);

			// "none" marks icons that need no attribute image.
			if (playerImgList[i] != "none")
			{
				this._headerArea.SetTexture("0_attributeImg", this.getAttributePath(playerImgList[i]), movie);
			}
		}

		for (int i = 0; i < enemyGotoList.Count; ++i)
		{
			LWF.Movie movie = _headerArea.lwfSearchMovieInstance("enemy_performanceMC" + (i + 1));
			movie.SetVisible(true);
			movie.GotoAndStop(enemyGotoList[i]);

			if (enemyImgList[i] != "none")
			{
				this._headerArea.SetTexture("0_attributeImg", this.getAttributePath(enemyImgList[i]), movie);
			}
		}
	}

	/// <summary>
	/// Maps "int", "vit" and "chr" to images 1, 2 and 3 under the small parameter-type folder. Any
	/// other value returns string.Empty, not the "0" image that setPerformanceData uses.
	/// </summary>
	private string getAttributePath(string attr)
	{
		string imgFolderPath = "Images/ParamType/Small/";
		string path = string.Empty;

		if (attr == "int")
		{
			path = imgFolderPath + "1";
		}
		else if (attr == "vit")
		{
			path = imgFolderPath + "2";
		}
		else if (attr == "chr")
		{
			path = imgFolderPath + "3";
		}

		return path;
	}

	/// <summary>
	/// Assigns front-row players to chibi controllers and rebuilds _chibiCharaDict, keyed by player
	/// id, which ResetData_Wipe uses to restore HP. The player's own chibi always takes the first
	/// slot when the player is in front. Other front members of the player's guild follow, and
	/// enemy front members fill the enemy list. Each list must have a controller for every front
	/// player, and Dictionary.Add throws if a player id repeats.
	/// </summary>
	private void setChibiChara()
	{

		this._chibiCharaDict.Clear();

		foreach (GvgChibiCharaController chibi in this.myChibiCharaList)
		{
			// Every controller is deactivated first, so slots left over from an earlier, larger
			// lineup do not stay visible.
			chibi.gameObject.SetActive(false);
		}	

		int idx = 0;		
		// 自分側
		if (this.data.PlayerInfo.IsFront)
		{
			GvgChibiCharaController chibi = this.myChibiCharaList[idx++];
			chibi.gameObject.SetActive(true);
			chibi.SetCharactorID(this.data.PlayerInfo.LeaderCardCharaId);
			chibi.setPlayerInfo(this.data.PlayerInfo);

			this._chibiCharaDict.Add(this.data.PlayerInfo.PlayerId, chibi);
		}
		foreach(KeyValuePair<string, GvgPlayerInfo> player in this.data.MyGuildInfo.PlayerDict)
		{
			// The player's own id is skipped here because it was already placed above.
			if (player.Value.IsFront && player.Key != this.data.PlayerInfo.PlayerId)
			{
				GvgChibiCharaController chibi = this.myChibiCharaList[idx++];
				chibi.gameObject.SetActive(true);
				chibi.SetCharactorID(player.Value.LeaderCardCharaId);
				chibi.setPlayerInfo(player.Value);

				this._chibiCharaDict.Add(player.Value.PlayerId, chibi);
			}
		}

		foreach (GvgChibiCharaController chibi in this.enemyChibiCharaList)
		{
			chibi.gameObject.SetActive(false);
		}	


		idx = 0;		
		// 敵側
		foreach(KeyValuePair<string, GvgPlayerInfo> player in this.data.TargetGuildInfo.PlayerDict)
		{
			if (player.Value.IsFront)
			{
				GvgChibiCharaController chibi = this.enemyChibiCharaList[idx++];
				chibi.gameObject.SetActive(true);
				chibi.SetCharactorID(player.Value.LeaderCardCharaId);
				chibi.setPlayerInfo(player.Value);

				this._chibiCharaDict.Add(player.Value.PlayerId, chibi);
			}
		}

		ResetChibiChara();
	}

	/// <summary>
	/// Sends the member shift request with the chosen player and the current history id. On
	/// success, the response is stored for the wipe with SetChangeExecute. On error, positions and
	/// command buttons are restored instead.
	/// </summary>
	private void memberChangeOK(string button_name, PopupParts popup )
	{
		popup.hide();
		this.DisableCommandButton();
		Singleton<PopupManager>.instance.hide("Popup.GuildChangeMember");
		HTTP.RequestMessage request = HTTP.RequestManager.API.post ("/api/guildbattle/battle/shift/");
		request.SetData ("target_player_id", _changePlayerId);
		request.SetData ("history_id", this._historyId);
		this.sendHttpRequestMessage( request , (response) => {
			this.SetWipeData(response, SetChangeExecute);
		}, (error) => {
			this.SetPosition();
            this.InitCommandBtn(this.commandBtnLwf, this._comboDict);
		});
	
	}

	private void executePerformance(GvgBattleCommandItem item)
	{
		
		// Posts the performance skill id and the current history id. There is no error handler,
		// and on success the response is handed to the wipe with SetPerformanceExecute.
		int skillID = item.performanceData ["skill_id"].ToInt ();
		

		HTTP.RequestMessage request = HTTP.RequestManager.API.post ("/api/guildbattle/battle/performance/execute/");
		request.SetData ("skill_id", skillID.ToString());
		request.SetData ("history_id", this._historyId);

		this.sendHttpRequestMessage(request, (response) =>
		{
			this.SetWipeData(response, SetPerformanceExecute);
		});
	}

	private void executeCommand(GvgBattleCommandItem item)
	{
		// Heal commands are sent at once with bonus_id 0. Every other command first shows the
		// power gauge, and the request is sent only when the gauge reports a decided result, whose
		// enum value becomes bonus_id.
		int skillID = item.commandData ["skill_id"].ToInt ();
		CommandType commandType = (CommandType)item.commandData ["command"].ToInt ();

		HTTP.RequestMessage request = HTTP.RequestManager.API.post ("/api/guildbattle/battle/attack/execute/");
		request.SetData ("skill_id", skillID.ToString());
		request.SetData ("history_id", this._historyId);
		request.SetData ("comment_id", this._commentId);

		if (commandType == CommandType.FrontHeal || commandType == CommandType.BackHeal) {
			request.SetData ("bonus_id", 0);
	
			this.sendHttpRequestMessage(request, (response) =>
			{
				// The local use count is consumed only after the server responds successfully.
				this.data.CommandManager.consume(skillID);
				this.SetWipeData(response, SetCommandExecute);
			});
		} else {
			// パワーゲージで成功度を演算
	        powerGauge.setCharactorID(this.data.PlayerInfo.LeaderCardCharaId);
			// The gauge callback is replaced on every call and captures this call's request and
			// skillID.
			powerGauge.callback = ( GvgPowerGauge.GaugeResult result, bool isDeside) => {
	            if (isDeside) {
					
					request.SetData ("bonus_id", (int)result);
				
					this.sendHttpRequestMessage(request, (response) =>
					{
						this.data.CommandManager.consume(skillID);
						this.SetWipeData(response, SetCommandExecute);
					}, (error) =>
					{
						// On error, the gauge is hidden if it is still active, and no wipe data is
						// set.
						UnityEngine.Debug.LogError("execute command error");
						// パワーゲージのobjectがあれば削除
						if (this.powerGauge != null &&
							this.powerGauge.gameObject.activeInHierarchy)
						{
							this.powerGauge.hide();
						}
					});
	            }
	        };
	        powerGauge.show();
		}
	}

	private void rouletteDesidePoint(int result)
	{
		// recovery_type is 1, or 3 when _isRest5min is set. The response is stored with
		// IsRouletteActive as the check, so UpdateWipe waits while that returns true.
		int reqType = 1;
		if (this._isRest5min)
		{
			reqType = 3;
		}

		HTTP.RequestMessage roulRequest = HTTP.RequestManager.API.post( "/api/guildbattle/battle/recovery/roulette/" );
		roulRequest.SetData("point", result);
		roulRequest.SetData("recovery_type", reqType);

		this.sendHttpRequestMessageNoWipe(roulRequest, (roulResponse) => 
		{
			this.SetWipeData(roulResponse, SetRouletteExecute, IsRouletteActive);
		});
	}

	private void speakSelectPoint( int result)
	{
		// recovery_type is 2, or 4 when _isRest5min is set. On success, the speak popup and the
		// recovery panel are closed and speaking is allowed again. The wipe then waits while
		// recoveryAp.IsShowPopup returns true.
		int reqType = 2;
		if (this._isRest5min)
		{
			reqType = 4;
		}

		HTTP.RequestMessage roulRequest = HTTP.RequestManager.API.post( "/api/guildbattle/battle/recovery/push/message/" );
		roulRequest.SetData("recovery_type", reqType);
		roulRequest.SetData("message_id", result);

		this.sendHttpRequestMessageNoWipe(roulRequest, (roulResponse) => 
		{
			Singleton<PopupManager>.instance.hide("PopupRecoveryAPSpeak");
			this.recoveryAp.hide(true);
			this.recoveryAp.CanRecoveryApSpeak = true;
			this.SetWipeData(roulResponse, SetSpeakExecute, this.recoveryAp.IsShowPopup);
		});
	}

	private void PlayAPRecovery()
	{
		LWFParts footerLWFParts = this._footerGameObject.GetComponent<LWFParts>();
		LWF.Movie recoveryApMc = footerLWFParts.lwfSearchMovieInstance("text_apMC");
		// Plays the footer AP text animation and forces the footer LWF to run so the animation
		// starts.
		recoveryApMc.GotoAndPlay("animStart");
		footerLWFParts.ForceExec();
		Singleton<SoundManager>.instance.playSE("Sound/SE/heal", false);
	}

	private bool CheckExecuteFunc()
	{
		// Returns true when no response has been stored. The Set*Execute methods then return
		// false, and ResetData_Wipe only reinitialises the buttons.
		var tmp = this._wipeResponse;
		if (tmp == null) {
			UnityEngine.Debug.Log ("> warning! CheckExecuteFunc()");
			return true; 
		}
		return false;
	}

	private bool CheckExecuteHistoryFunc()
	{
		var tmp = this._wipeResponse;
		// Returns true for a stale response whose history_id is not greater than the current one.
		// For example, with current 12 and response 12, the guild and history updates are skipped.
		// It reads the response without a null check, so it runs after CheckExecuteFunc.
		if (this._historyId >= tmp.data["history_id"].ToInt()) { 
			UnityEngine.Debug.Log ("> warning! CheckExecuteHistoryFunc() prev[" + this._historyId + "] next[" + tmp.data["history_id"].ToInt () + "]");
			return true; 
		}
		return false;
	}

	// 入れ替え実行
	private bool SetChangeExecute ()
	{
		// When the response is not stale, both guilds' info, the member counts and the history id
		// are updated. A history entry is added only when errorId is NONE. It returns true even on
		// a server error, so ResetData_Wipe still rebuilds the scene, and the error popup call is
		// made in every case.
		if (CheckExecuteFunc ()) {
			return false;
		}

		var response = this._wipeResponse;
		// エラーコード
		SERVER_ERROR errorId = (SERVER_ERROR)response.data["error_id"].ToInt();

		if (!CheckExecuteHistoryFunc ()) 
		{
			this.data.setMyGuildInfo(response.data["my_guild"]);
			this.data.setEnemyGuildInfo(response.data["target_guild"]);
			this.SetNumMember(this.data.MyGuildInfo.NumEntryMemberFront, this.data.MyGuildInfo.NumEntryMemberBack);

			this._historyId = response.data["history"]["id"].ToInt();

			if (errorId == SERVER_ERROR.NONE)
			{
	            this.data.MyGuildInfo.SetPositionBeforeShift(response.data);

	            GvgBattleActiveHistoryData historyData = new GvgBattleActiveHistoryData(this.data);
	            historyData.SetHistoryData(response.data["history"], false);
	            this._historyDataList.Add(historyData);
			}
		}
	
		this.ShowServerErrorPopup(errorId);

		return true;
	}

	// 評定実行
	private bool SetPerformanceExecute ()
	{
		// Like the member change, but it marks and saves done_performance whenever the response is
		// not stale, whatever errorId says.
		if (CheckExecuteFunc ()) {
			return false;
		}
			
		var response = this._wipeResponse;
		// エラーコード
		SERVER_ERROR errorId = (SERVER_ERROR)response.data["error_id"].ToInt();

		if (!CheckExecuteHistoryFunc ()) 
		{
			this.data.setMyGuildInfo(response.data["my_guild"]);
			this.data.setEnemyGuildInfo(response.data["target_guild"]);
		
			this._gvgBattleUserData.done_performance = true;
			this._gvgBattleUserData.Save ();
		
			if (errorId == SERVER_ERROR.NONE)
			{
				GvgBattleActiveHistoryData historyData = new GvgBattleActiveHistoryData(this.data);
				historyData.SetHistoryData(response.data["history"], false);
				this._historyDataList.Add(historyData);
			}
			
			this._historyId = response.data["history"]["id"].ToInt();
		}

		this.ShowServerErrorPopup(errorId);

		return true;
	}

	// コマンド実行
	private bool SetCommandExecute ()
	{
		// Also replaces _comboDict from the response before the guild info is updated.
		if (CheckExecuteFunc ()) {
			return false;
		}

		var response = this._wipeResponse;
		// エラーコード
		SERVER_ERROR errorId = (SERVER_ERROR)response.data["error_id"].ToInt();

		if (!CheckExecuteHistoryFunc ()) 
		{
			this._comboDict = response.data["combo_dict"];			
			this.data.setMyGuildInfo(response.data["my_guild"]);
			this.data.setEnemyGuildInfo(response.data["target_guild"]);
			
			if (errorId == SERVER_ERROR.NONE)
			{
				GvgBattleActiveHistoryData historyData = new GvgBattleActiveHistoryData(this.data);
				historyData.SetHistoryData(response.data["history"], false);
				this._historyDataList.Add(historyData);
			}
			this._historyId = response.data["history"]["id"].ToInt() ;
		}

		this.ShowServerErrorPopup(errorId);

		return true;
	}

	// ルーレット実行
	private bool SetRouletteExecute ()
	{
		// Has no stale-history check: the AP recovery data is applied and the recovery animation
		// plays even when errorId is not NONE.
		if (CheckExecuteFunc ()) {
			return false;
		}

		var response = this._wipeResponse;
		// エラーコード
		SERVER_ERROR errorId = (SERVER_ERROR)response.data["error_id"].ToInt();
	
		this.data.PlayerInfo.SetApRecoverDict(response.data["ap_recover_dict"]);
		this.PlayAPRecovery();

        this.ShowServerErrorPopup(errorId);

		return true;
	}
	
	// 回復や広告のひとことを選択
	private bool SetSpeakExecute ()
	{
		// Same steps as the roulette handler, for the speak response.
		if (CheckExecuteFunc ()) {
			return false;
		}

		var response = this._wipeResponse;
		// エラーコード
		SERVER_ERROR errorId = (SERVER_ERROR)response.data["error_id"].ToInt();
		
		this.data.PlayerInfo.SetApRecoverDict(response.data["ap_recover_dict"]);
		this.PlayAPRecovery();

        this.ShowServerErrorPopup(errorId);

		return true;
	}

	private string colorTagString(string str, string colorStr = "red")
	{
		// A null or empty colour falls back to "red", so colorTagString("5", "") returns
		// "<color=red>5</color>" in Unity rich-text form.
		if (colorStr == null || colorStr.Length == 0)
		{
			colorStr = "red";
		}

		return "<color=" + colorStr + ">" + str + "</color>";
	}

    private void changeNextScene(string nextSceneName)
    {
        // Stopping a coroutine by name affects only coroutines that were started by that string
        // name. The BGM volume is restored before the scene changes.
        StopCoroutine("startLeastFiveMinutesBGM");

        Singleton<SoundManager>.instance.getVolume().bgmVolume = this._baseBgmVolume;
        Singleton<SceneManager>.instance.changeScene(nextSceneName);
        Singleton<PopupManager>.instance.hideHelpPopup();
        Singleton<PopupManager>.instance.hideHelpDetailPopup();
    }
}
