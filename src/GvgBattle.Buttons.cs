/*
 * Handles the guild battle scene's button events and a few display helpers. Most handlers check
 * the same guards in order: IsButtomOFF, which blocks while an HTTP request or wipe is active,
 * then the touch type, then IsShowPopup. After that they play the button sound and do one of three
 * things: fill and show _commandList, send a request through sendHttpRequestMessageNoWipe whose
 * callback fills a popup, or change scene. Two queues are shared with the rest of the class.
 * AddNewComment feeds _commentDataList, which the DiplayComment coroutine drains, and
 * startHistoryAnimation dispatches _historyDataList one entry at a time until
 * nextStartHistoryAnimation empties it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GvgBattle : SceneBase, UIReceiver {

	//復帰までの残り秒数の表示の更新
	private void setRestSecUntilClearParaUp()
	{
		// The float countdown is rounded first, so 59.6 seconds becomes 60 and shows as "1:00".
		int restSec = Mathf.RoundToInt(_restSecUntilClearParaUp);
		
		LWFParts partsScript = _footerGameObject.GetComponent<LWFParts>();
		// When cleared, the parameter movie returns to frame 0 and the countdown text is blanked.
		// Otherwise the movie stops on its "dead" label and a time is shown.
		if (_isCleared) {
			partsScript.lwfSearchMovieInstance("parameterMC").GotoAndStop(0);
			partsScript.SetTextFit( "text_limitTime_support"  , string.Empty );
		} else {
			partsScript.lwfSearchMovieInstance("parameterMC").GotoAndStop("dead");

			// Example: restSec 125 gives min 2 and sec 5, shown as "2:05". D2 pads only the
			// seconds, and minutes are not zero-padded.
			if (0 < restSec) {
				int min = restSec / 60;
				int sec = restSec % 60;
				partsScript.SetTextFit( "text_limitTime_support"  , min.ToString() + ":" + sec.ToString("D2") );
			} else {

				//0秒の時は 00:00 と空白を交互に表示する
				int sec = Mathf.RoundToInt(_battleLeastSeconds);
				// The parity of the rounded _battleLeastSeconds flips each second as it counts
				// down, so the text blinks between blank and "00:00".
				if (0 == sec % 2)
				{
					partsScript.SetTextFit( "text_limitTime_support"  , string.Empty );
				} else {
					partsScript.SetTextFit( "text_limitTime_support"  , "00:00" );
				}
			}
		}
	}
	/// <summary>
	/// Queues only comments whose id is higher than _commentId, the highest id seen so far.
	/// Example: _commentId 5 and ids [4,6,7] queue 6 and 7 and leave _commentId at 7. An id that
	/// follows a higher one in the same list is dropped.
	/// </summary>
	private void AddNewComment(List<JSON.JsonParse> commentList)
	{
		// An empty list returns before the save step, so nothing is written.
		if (commentList.Count==0)
		{
			return;
		}

		foreach (JSON.JsonParse objJson in commentList)
		{
			if(_commentId<objJson["id"].ToInt())
			{
				_commentId = objJson["id"].ToInt();

				GvgBattleCommentData commentData = new GvgBattleCommentData(data);
				commentData.setCommentData(objJson);
				_commentDataList.Add(commentData);
			}
		}

		// Saves only when the highest id changed, so calls with no new comments do not trigger a
		// save.
		if (_gvgBattleUserData.comment_id != _commentId)
		{
			_gvgBattleUserData.comment_id = _commentId;
			_gvgBattleUserData.Save();
		}
	}

	private void ShowServerErrorPopup(SERVER_ERROR error_id)
	{
		// NONE means success, so no popup is shown.
		if( error_id == SERVER_ERROR.NONE )
		{
			return;
		}

		// The error text table is created on first use and reused afterwards.
		if( errorText == null )
		{
			errorText = new GetText("ui_gvg_error");
		}

		string text;
		// Each listed error looks up its text by the enum member's name via ToString. Any other
		// id, including values not in the enum, falls back to the UNKNOWN_ERROR entry.
		switch( error_id )
		{
			case SERVER_ERROR.COMMAND_HP0:				//指定したキャラのhpが0
			case SERVER_ERROR.COMMAND_SHORT_SP:			//SP不足でコマンド使用不可
			case SERVER_ERROR.COMMAND_SHORT_AP:			//AP不足でコマンド使用不可
			case SERVER_ERROR.COMMAND_NOT_COMMAND:
			case SERVER_ERROR.COMMAND_OVER_COMMAND:		//コマンド使用回数超過で使用不可
			case SERVER_ERROR.COMMAND_NONE_TARGET:		//対象がいない
			case SERVER_ERROR.COMMAND_FULL_HP:			//HP満タン
			case SERVER_ERROR.PERFORMANCE_NOT_COMMAND:
			case SERVER_ERROR.PERFORMANCE_USE:
			case SERVER_ERROR.PERFORMANCE_HP0:				//指定したキャラのhpが0
			case SERVER_ERROR.PERFORMANCE_OTHER_USE:
			case SERVER_ERROR.SHIFT_NOT_CHANGE:			//メンバーチェンジ相手が前衛or後衛のものに変更されている
			case SERVER_ERROR.SHIFT_SHORT_AP:				//AP不足でメンバーチェンジ不可
			case SERVER_ERROR.SHIFT_HP0:					//指定したキャラのhpが0
			case SERVER_ERROR.ROULETTE_NG_POINT:			//AP不足で回復不可
			case SERVER_ERROR.ROULETTE_USE:
			case SERVER_ERROR.MESSAGE_NG_ID:				//不正なメッセージ
			case SERVER_ERROR.MESSAGE_USE:					//メッセージの使用回数が終了
			case SERVER_ERROR.COMMENT_WRITE_FAIL:
			case SERVER_ERROR.PLAYERLIST_NOT_DATA:
				text = errorText[error_id.ToString()].ToString();
				break;

			default:
				text = errorText["UNKNOWN_ERROR"].ToString();
				break;
		}

		// The popup shows the text chosen in the switch above.
		Singleton<PopupManager>.instance.showErrorPopup(text);
	}

	// ギルバトのデバッグログ用ファイルを作る
	// type ファイルの名前
	void debugOutputLog(string log, string type, bool isOverWrite = false)
	{
		// The file name is the type argument plus ".txt" inside Calc.DownloadDir, so each type has
		// its own log file.
		string path = Calc.DownloadDir + "/" + type + ".txt";
		// With isOverWrite the old file is deleted first, so the file holds only this line.
		// Without it, lines accumulate across calls.
		if( isOverWrite && System.IO.File.Exists(path) )
		{
			System.IO.File.Delete(path);
		}

		// The true argument opens the writer in append mode. The finally block closes the writer
		// even if WriteLine throws.
		System.IO.StreamWriter sw = new System.IO.StreamWriter(path, true, System.Text.Encoding.GetEncoding("UTF-8"));
		try
		{
			sw.WriteLine(log);
		}
		finally
		{
			sw.Close();
		}
	}

	/// <summary>
	/// コマンドリストかAP回復のポップアップを表示している時はtrue
	/// </summary>
	private bool IsShowPopup()
	{
		// True while either the command list or the AP recovery popup is open. Handlers use it to
		// avoid opening a second popup on top.
		return ( _commandList.IsShowPopup
			  || recoveryAp.IsShowPopup() );
	}

	/// <summary>
	/// Part of the UIReceiver interface. It returns no delegate object, and the reset method below
	/// does nothing.
	/// </summary>
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
	public void UIReceiverReset()
	{

	}

	//ボタン用のタッチ可能判定時間
	private bool IsButtomOFF()
	{
		// 遷移
		if( _isConnectHttp )
		{
			// Any button that checks this is blocked while an HTTP request is in flight.
			return true;
		}

		// 中断
		if( _wipeState!=WIPE_STATE.NONE && !_isConnectHttpBack )
		{
			// During a wipe, buttons are blocked unless _isConnectHttpBack is set.
			return true;
		}
		return false;
	}

	private void e_skipBT(UIEvent ev)
	{
		// Skip ignores the IsButtomOFF and popup guards. It only refuses while the result reward
		// animation is starting or ending.
		if( !ev.touchEventp() )
		{
			return;
		}
		if( _eResultDispType == eResultDispType.ResultRewardAnimStart 
		 || _eResultDispType == eResultDispType.ResultRewardAnimEnd )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		skip();
	}

	private void e_nextBT(UIEvent ev)
	{
		// Same as skip but without the reward animation check.
		if( !ev.touchEventp() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		skip();
	}

	private void e_menuBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// The menu popup is shown first and then initialised through its GvgBattleMenu component.
		PopupParts parts = PopupManager.instance.show("Popup.GvgBattlePopUpMenu");
		GvgBattleMenu scriptPopupMenu = parts.gameObject.GetComponent<GvgBattleMenu>();
		scriptPopupMenu.InitScreen();
	}
	
	private void e_commentBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();
	
		// The comment list is fetched with no loading indicator. The popup opens only after the
		// response arrives.
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/battle/comment/index/");
		request.SetLoading(LOADING_TYPE.NONE);
		sendHttpRequestMessageNoWipe(request
			, delegate(HTTP.ResponseMessage response)
			{
				// Opening the comment popup discards any unsent draft.
				comment = string.Empty;

				PopupParts partsCommentList = PopupManager.instance.show("Popup.GvgBattlePopUpComment");
				GvgBattleCommentList scriptPopupComment = partsCommentList.gameObject.GetComponent<GvgBattleCommentList>();
				scriptPopupComment.InitScreen();
				// The popup list is filled from the response's comment_list together with the
				// player dictionary of the player's own guild.
				scriptPopupComment.SetItem(response.data["comment_list"], data.MyGuildInfo.PlayerDict);
			}
		);
	}

	private void e_inputBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		// Unlike the menu buttons, input accepts a single tap or a long press and does not check
		// IsShowPopup.
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// The keyboard opens with the current draft as its initial text. Only INPUT_OK updates
		// both the popup label and the draft, so a cancel keeps the previous draft.
		KeyboardManager.instance.OpenKeyboard(
			delegate(int arg1, string arg2)
			{
				if (arg1 == KeyboardManager.INPUT_OK)
				{
					_commentPopup.SetText( "text_comment"  , arg2 );
					comment = arg2;
				}
			}
			, comment
			, TouchScreenKeyboardType.Default
			, false, false, false, false, string.Empty
		);
		// The input length limit is set after the keyboard is opened.
		KeyboardManager.instance.SetLimit(50);
	}
	
	private void e_writeBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		// Blocks a second post while one is in flight, and ignores an empty draft.
		if( _isConnectingCommentWrite )
		{
			return;
		}
		if( comment.Length == 0 )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// An open keyboard is closed before posting.
		if (KeyboardManager.instance.IsOpenKeyboard())
		{
			KeyboardManager.instance.CloseKeyboard();
		}
		
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guildbattle/battle/comment/write/");
		request.SetData("comment", comment);
		// The flag is raised before sending and cleared in both the success and error callbacks.
		_isConnectingCommentWrite = true;
		sendHttpRequestMessageNoWipe(request,
		                             delegate(HTTP.ResponseMessage response)
		                             {
			_isConnectingCommentWrite = false;
			
			// Looks up the existing comment popup by name with get, rather than showing a new one,
			// and refreshes its list from the write response.
			PopupParts partsCommentList = PopupManager.instance.get("Popup.GvgBattlePopUpComment");
			GvgBattleCommentList scriptPopupComment = partsCommentList.gameObject.GetComponent<GvgBattleCommentList>();
			scriptPopupComment.SetItem(response.data["comment_list"], data.MyGuildInfo.PlayerDict);
			
			// The draft and its label are cleared after a response, before any server error is
			// shown.
			comment = string.Empty;
			_commentPopup.SetText( "text_comment"  , comment );

			// error_id is cast to SERVER_ERROR; NONE shows nothing.
			this.ShowServerErrorPopup((SERVER_ERROR)response.data["error_id"].ToInt());
		}
		, delegate(HTTP.ResponseMessage error)
		{
			_isConnectingCommentWrite = false;
			
		});
	}

	// 通常攻撃
	private void e_normalAttackBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// BattleData is assigned before SetItem. The dictionary key follows the row: key 11 with
		// FrontNormal for the front row, key 21 with BackNormal for the back row.
		_commandList.BattleData = data;
		if( data.PlayerInfo.IsFront )
		{
			_commandList.SetItem(_commandDict[11], data, CommandType.FrontNormal);
		}
		else
		{
			_commandList.SetItem(_commandDict[21], data, CommandType.BackNormal);
		}
		_commandList.Show();
	}

	// 全体攻撃
	private void e_allAttackBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		_commandList.BattleData = data;
		// The all-target attack always uses key 12 with FrontAll, whatever row the player is in.
		_commandList.SetItem(_commandDict[12], data, CommandType.FrontAll);
		_commandList.Show();
	}

	// 声援
	private void e_assistBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		_commandList.BattleData = data;
		// Cheer always uses key 22 with BackCheer.
		_commandList.SetItem(_commandDict[22], data, CommandType.BackCheer);
		_commandList.Show();
	}
	private void e_healBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		_commandList.BattleData = data;
		// Heal follows the same row split as the normal attack: key 13 for the front row, key 23
		// for the back row.
		if( data.PlayerInfo.IsFront )		// 前衛
		{
			_commandList.SetItem(_commandDict[13], data, CommandType.FrontHeal);
		}
		else								// 後衛
		{
			_commandList.SetItem(_commandDict[23], data, CommandType.BackHeal);
		}
		_commandList.Show();
	}
	// 特殊スキル
	private void e_specialSkillBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		_commandList.BattleData = data;
		// Special skills are filled from _performanceList and the player info, not from
		// _commandDict.
		_commandList.SetPerformanceItem(_performanceList, data.PlayerInfo);
		_commandList.Show();
	}

	/// <summary>
	/// Runs for items inside the command list, so there is no IsShowPopup check. A single tap
	/// executes at once, and a long press only opens the info view for later confirmation.
	/// </summary>
	private void e_commandBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}

		// コマンド・パフォーマンス発動
		if( ev.singleTapEventp() )
		{
			LWFManager.instance.SetPushedButton();

			_commandList.Hide(true);

			GvgBattleCommandItem scriptItem = ev.parts.gameObject.GetComponent<GvgBattleCommandItem>();
			// A single tap treats the item as a performance when performanceData is set, and as a
			// command otherwise.
			if( scriptItem.performanceData != null )
			{
				executePerformance(scriptItem);
			}
			else
			{
				executeCommand(scriptItem);
			}
		}
		else if( ev.longPressEventp() )
		{
			LWFManager.instance.SetPushedButton();

			// The long-pressed item is kept in selectedCommand so the OK button can run it later.
			selectedCommand = ev.parts.gameObject.GetComponent<GvgBattleCommandItem>();
			_commandList.ShowCommandInfo(selectedCommand);
		}
	}

	// コマンドリストを閉じる
	private void e_commandCloseBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}

		// Closing plays the cancel sound rather than the push sound.
		LWFManager.instance.SetCanceledButton();

		_commandList.Hide(true);
	}

	private void e_arrow_LBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// The left arrow calls moveRight on the command scroll parts.
		GvgBattleCommandScrollParts scriptScrollParts = _commandList._scrollArea.GetComponent<GvgBattleCommandScrollParts>();
		scriptScrollParts.moveRight();

	}
	private void e_arrow_RBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		GvgBattleCommandScrollParts scriptScrollParts = _commandList._scrollArea.GetComponent<GvgBattleCommandScrollParts>();
		// The right arrow calls moveLeft on the command scroll parts.
		scriptScrollParts.moveLeft();
	}

	private void e_commandOkBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// The list is hidden before executing. The OK button checks commandData first, the reverse
		// order of the single-tap path, and runs nothing if neither is set.
		_commandList.Hide(true);

		if( selectedCommand.commandData != null )
		{
			executeCommand(selectedCommand);
		}
		else if( selectedCommand.performanceData != null )
		{
			executePerformance(selectedCommand);
		}
	}
	private void e_commandCancelBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}

		LWFManager.instance.SetCanceledButton();

		// Cancel closes only the info view and leaves the command list open.
		_commandList.HideCommandInfo();
	}

	// AP回復
	private void e_recoveryApBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// Passes the remaining battle time, rounded to whole seconds. Once the popup reports it is
		// visible, the point-selection callback is hooked to speakSelectPoint.
		recoveryAp.show((GvgBattleData)data, Mathf.RoundToInt(_battleLeastSeconds), delegate(bool isVisible)
			{
				if( isVisible )
				{
					recoveryAp.callback = new System.Action<int>(speakSelectPoint);
				}
			}
		);
	}
	// AP回復　クエストへ行く所
	private void e_recoveryQuestBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		// Leaving for the quest scene is refused when less than 3 seconds of battle remain.
		if(_battleLeastSeconds<3f)
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		changeNextScene("gvgQuest");
	}
	// AP回復　ルーレット
	private void e_recoveryMiniGameBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// The AP popup is hidden before the roulette opens. The roulette gets the leader card's
		// character id and rouletteDesidePoint as its result callback.
		recoveryAp.hide(true);

		GvgBattleRecoveryRoulette scriptRoulette = _rouletteRootObject.GetComponent<GvgBattleRecoveryRoulette>();
		scriptRoulette.setCharactorID(data.PlayerInfo.LeaderCardCharaId);
		scriptRoulette.callback = new System.Action<int>(rouletteDesidePoint);
		scriptRoulette.show();
	}
	// 回復ルーレットキャンセル
	private void e_cancelRouletteBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		GvgBattleRecoveryRoulette scriptRoulette = _rouletteRootObject.GetComponent<GvgBattleRecoveryRoulette>();
		scriptRoulette.hide();
	}
	private bool IsRouletteActive()
	{
		GvgBattleRecoveryRoulette scriptRoulette = _rouletteRootObject.GetComponent<GvgBattleRecoveryRoulette>();
		// activeInHierarchy is also false when a parent object is inactive, not only when the
		// roulette object itself is.
		return scriptRoulette.gameObject.activeInHierarchy;
	}

	private void e_changeBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}

		// A member change needs at least 10 AP, the same cost used in e_memverListlBT. This check
		// runs before IsShowPopup, so the error can appear over another popup.
		if (data.PlayerInfo.GuildBattlePoint < 10)
		{
			PopupManager.instance.showErrorPopup(_textDict["MESSAGE_NOT_HAVE_AP"].ToString());
			return;
		}

		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// 23 メンバーリスト
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/player/list/" + data.MyGuildInfo.GuildId.ToString() + "/");
		// On success, the player's own guild info and front/back member counts are refreshed. The
		// change list is then filled in CHANGE mode with the player's row, and the change popup is
		// shown. Any error id goes to ShowServerErrorPopup. No error callback is passed here.
		sendHttpRequestMessageNoWipe(request,
			delegate(HTTP.ResponseMessage response)
			{
				SERVER_ERROR errorId = (SERVER_ERROR)response.data["error_id"].ToInt();
				if( SERVER_ERROR.NONE == errorId )
				{
					data.setMyGuildInfo(response.data);
					SetNumMember(data.MyGuildInfo.NumEntryMemberFront, data.MyGuildInfo.NumEntryMemberBack);

					changeMember.setItems(response.data["player_list"], GvgMember.Mode.CHANGE , true, data.PlayerInfo.IsFront);

					PopupParts parts = PopupManager.instance.show("Popup.GuildChangeMember");
				}
				else
				{
					this.ShowServerErrorPopup(errorId);
				}
			}
		);
	}
	
	private void e_playerGuildBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// 23 メンバーリスト
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/player/list/" + data.MyGuildInfo.GuildId.ToString() + "/");
		// Same request and refresh as the change button, but the list is filled in BATTLE mode for
		// the member popup.
		sendHttpRequestMessageNoWipe(request,
			delegate(HTTP.ResponseMessage response)
			{
				SERVER_ERROR errorId = (SERVER_ERROR)response.data["error_id"].ToInt();
				if( SERVER_ERROR.NONE == errorId )
				{
					data.setMyGuildInfo(response.data);
					SetNumMember(data.MyGuildInfo.NumEntryMemberFront, data.MyGuildInfo.NumEntryMemberBack);

					member.setItems(response.data["player_list"], GvgMember.Mode.BATTLE , true);

					PopupParts parts = PopupManager.instance.show("Popup.GuildMember");
				}
				else
				{
					this.ShowServerErrorPopup(errorId);
				}
			}
		,	delegate(HTTP.ResponseMessage error)
			{

			}
		);
	}
	private void e_enemyGuildBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();
		
		// 23 メンバーリスト
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/player/list/" + data.TargetGuildInfo.GuildId.ToString() + "/");
		request.SetLoading(LOADING_TYPE.NONE);
		sendHttpRequestMessageNoWipe(request,
			delegate(HTTP.ResponseMessage response)
			{
				SERVER_ERROR errorId = (SERVER_ERROR)response.data["error_id"].ToInt();
				if( SERVER_ERROR.NONE == errorId )
				{
					data.setEnemyGuildInfo(response.data);

					member.setItems(response.data["player_list"], GvgMember.Mode.BATTLE , false);
					
					PopupParts parts = PopupManager.instance.show("Popup.GuildMember");
				}
				else
				{
					this.ShowServerErrorPopup(errorId);
				}
			}
		,	delegate(HTTP.ResponseMessage error)
			{
				
			}
		);
	}
	// メンバーリスト
	private void e_memberListBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// 23 メンバーリスト
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/player/list/" + data.MyGuildInfo.GuildId.ToString() + "/");
		sendHttpRequestMessageNoWipe(request,
			delegate(HTTP.ResponseMessage response)
			{
				SERVER_ERROR errorId = (SERVER_ERROR)response.data["error_id"].ToInt();
				if( SERVER_ERROR.NONE == errorId )
				{
					data.setMyGuildInfo(response.data);
					SetNumMember(data.MyGuildInfo.NumEntryMemberFront, data.MyGuildInfo.NumEntryMemberBack);

					member.setItems(response.data["player_list"], GvgMember.Mode.BATTLE , true);
					
					PopupParts parts = PopupManager.instance.show("Popup.GuildMember");
				}
				else
				{
					this.ShowServerErrorPopup(errorId);
				}
			}
		,	delegate(HTTP.ResponseMessage error)
			{
				
			}
		);
	}

	// アクティブ履歴
	private void e_actionRecordBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// The request path ends with GvgBattleActiveHistory.LIMIT_ITEM_COUNT. BattleData is set
		// before InitScreen and SetItem.
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/battle/history/0/" + GvgBattleActiveHistory.LIMIT_ITEM_COUNT);
		sendHttpRequestMessageNoWipe(request,
		delegate(HTTP.ResponseMessage response)
			{
				PopupParts partsPopup = PopupManager.instance.show("Popup.ActiveHistory");
				GvgBattleActiveHistory parts = partsPopup.gameObject.GetComponent<GvgBattleActiveHistory>();
				parts.BattleData = (GvgBattleData)data;
				parts.InitScreen();
				parts.SetItem(response.data);
			},
			delegate(HTTP.ResponseMessage error)
			{
			}
		);
	}

	// ヘルプ
	private void e_gvgHelpBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// ヘルプウィンドウ 複数枚のヘルプを送る
		PopupManager.instance.showHelpPopup(_helpList);

	}

	// トップへ
	private void e_topBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// The menu popup is hidden right after the scene change is requested.
		changeNextScene("gvgTop");
		PopupManager.instance.hide("Popup.GvgBattlePopUpMenu");
	}
	private void e_myClassBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}
		if( IsShowPopup() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		changeNextScene("userHome");
		PopupManager.instance.hide("Popup.GvgBattlePopUpMenu");
	}

	/// <summary>
	/// Runs for a tapped member item. It checks only IsButtomOFF, not the touch type or popups, and
	/// remembers the chosen player in _changePlayerId for memberChangeOK.
	/// </summary>
	private void e_memverListlBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}

		GameObject goButton = ev.parts.gameObject;
		GvgMemberItem scriptItem = goButton.GetComponent<GvgMemberItem>();
		_changePlayerId = scriptItem.PlayerId;

		int currentAp = data.PlayerInfo.GuildBattlePoint;
		int changeAp = 10;

		string message;
		// The text shows the AP before and after the change. Example: 35 current AP shows 10 spent
		// and 25 remaining.
		message = _textDict["CHANGE_MEMBER_DESCRIPTION"].Trans(new Hashtable(){{"name", data.SearchPlayerName(_changePlayerId)}
																				,{"ap", changeAp}
																				, {"currentAp", currentAp}
																				, {"afterAp", (currentAp-changeAp)}
		});

		LWFManager.instance.SetPushedButton();

		// BTN_SELECT gives a choice, and only memberChangeOK is registered as the OK handler.
		PopupManager.instance.showPopup(message
			, _textDict["CHANGE_MEMBER_POPUP_TITLE"].ToString()
			, Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, string.Empty, new PopupParts.PopupHandler(memberChangeOK), null);
}

	//エラー発生後のウィンドウでOKを押したあと動作
	private void e_reloadBT(UIEvent ev)
	{
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// The button sound plays even when reloading is not allowed and nothing happens.
		if (_canReload)
		{
			reloadGvgBattleScene();
		}
	}

	private void e_showCanUseCheckBoxBT(UIEvent ev)
	{
		//遷移中
		if( IsButtomOFF() )
		{
			return;
		}
		if( !ev.touchEventp() )
		{
			return;
		}

		LWFManager.instance.SetPushedButton();

		// オン・オフ切り替え
		_commandList.switchCanUseCheckBox();
	}



	/// <param name="name"> コルーチンに登録されているかを識別するための名前 </param>
	private UnityEngine.Coroutine StartCoroutineWrapper( string name , object value = null )
	{
		// Keeps a list of coroutine names so the same name cannot run twice. A duplicate logs a
		// warning and returns null without starting.
		if( _coroutineList == null )
		{
			_coroutineList = new List<string>();
		}
		foreach( string s in _coroutineList )
		{
			if( s.ToString() == name )
			{
				Debug.Log( "> warning! StartCoroutineWrapper()..." );
				return null;
			}
		}
		// A name stays registered until StopCoroutineWrapper or StopCoroutineAll removes it, even
		// after its coroutine has finished.
		_coroutineList.Add( name );

		if( value == null )
		{
			// The single-argument overload is used when no value is given, so a null value cannot
			// be passed as an argument.
			return base.StartCoroutine( name );
		}
		else
		{
			return base.StartCoroutine( name , value );
		}
	}
	private void StopCoroutineWrapper( string name )
	{
		if( _coroutineList == null )
		{
			return;
		}
		_coroutineList.Remove( name );
		base.StopCoroutine( name );
	}
	private void StopCoroutineAll()
	{
		if( _coroutineList == null )
		{
			return;
		}
		// Stops only names started through the wrapper. DiplayComment is started with
		// StartCoroutine directly, so it keeps running.
		foreach( string s in _coroutineList )
		{
			base.StopCoroutine( s );
		}
		_coroutineList.Clear();
	}



	// ------------------------HistoryAnimation

	private void moveTo( GameObject go , Vector3 pos , bool force = true , double sec = 0.4 , string oncomplete = null )
	{
		// Active objects are tweened with easeInOutQuad, and the optional oncomplete message goes
		// to this scene's object. Inactive objects jump straight to pos when force is set and are
		// otherwise left where they are.
		if( go.activeSelf )
		{
			if( oncomplete == null )
			{
				iTween.MoveTo(go,
							  iTween.Hash("easetype", iTween.EaseType.easeInOutQuad
										, "x" , pos.x
										, "y" , pos.y
										, "z" , pos.z
										, "time" , sec
										)
							 );
			}
			else
			{
				iTween.MoveTo(go,
							  iTween.Hash("easetype", iTween.EaseType.easeInOutQuad
										, "x" , pos.x
										, "y" , pos.y
										, "z" , pos.z
										, "time" , sec
										, "oncomplete" , oncomplete
										, "oncompletetarget" , this.gameObject
										)
							 );
			}
		}
		else if( force )
		{
			go.transform.position = pos;
		}
	}

	private void startWipeAnimation(GvgBattleActiveHistoryData historyData)
	{

	}

	void startCommentSlideIn()
	{
		// Starts the display loop only when no comment is showing and the queue is not empty, so
		// only one loop runs at a time.
		if( currentComment == null && _commentDataList.Count > 0 ) {
			StartCoroutine("DiplayComment");
		}
	}
	IEnumerator DiplayComment()
	{
		while(true)
		{
			// The loop exits when the queue empties and clears currentComment, which lets
			// startCommentSlideIn start it again.
			if(_commentDataList.Count==0)
			{
				currentComment = null;
				yield break;
			}

			// コメントが溜まっている時は倍速で流す
			float speed = (_commentDataList.Count >= 5) ? 2.0f : 1.0f;

			// speed is decided before the head is removed, so the comment about to show is
			// counted. At 2x, each cycle takes 1.5 seconds instead of 3: slide in 0.2 s, hold
			// until 1 s, slide out 0.2 s, then 0.5 s more.
			LWFParts parts = _commentGameObject.GetComponent<LWFParts>();
			
			currentComment = _commentDataList[0];
			_commentDataList.Remove(currentComment);
			parts.SetTextFit("text_name", currentComment.Name);
			parts.SetTextFit("text_comment", currentComment.Comment);
			
			Singleton<SoundManager>.instance.playSE("Sound/SE/comment", false);
			// Slides in to x 0, using the comment base y and the info base z. moveTo is called
			// with force false, so an inactive comment object does not move.
			moveTo( _commentGameObject, new Vector3(0,_baseCommentPosition.y,_baseInfoPosition.z),false, 0.4/speed );
			yield return new WaitForSeconds(2.0f/speed);
			moveTo( _commentGameObject, new Vector3(-_baseCommentPosition.x,_baseCommentPosition.y,_baseInfoPosition.z), false, 0.4/speed );
			yield return new WaitForSeconds(1.0f/speed);
			// Any running tween is stopped, and the object snaps back to its base position so the
			// next comment starts from the same place.
			iTween.Stop(_commentGameObject);
			_commentGameObject.transform.position = _baseCommentPosition;
		}
	}
	
	/// <summary>
	/// Arrow tweens and registered coroutines are stopped before each entry. The head entry stays
	/// in the list while its animation runs; nextStartHistoryAnimation removes it.
	/// </summary>
	private void startHistoryAnimation()
	{
		iTween.Stop(_playerSkillArrowObject);
		iTween.Stop(_enemySkillArrowObject);
		if (_historyDataList.Count > 0) {
			_isPlayHistoryAnimation = true;

			GvgBattleActiveHistoryData historyData = _historyDataList[0];
			this.StopCoroutineAll();

			switch( historyData.ActionType )
			{
				// Action types 1 to 4 and 99 have their own starters. Any other value skips
				// straight to the next entry.
				case 1:		startChibiCharactorSkillAnimation(historyData);	break;
				case 2:		startChibiCharaChangeAnimation(historyData);	break;
				case 3:		startPerformancePreAnimation(historyData);	break;	//特殊スキル
				case 4:		startPerformanceHpDownSkill(historyData);	break;	//特殊スキル（自分キャラHP減少）
				case 99:	startWipeAnimation(historyData);				break;

				default:
					nextStartHistoryAnimation(historyData);
					break;
			}
		} else {
			// An empty queue clears the playing flag.
			_isPlayHistoryAnimation = false;
		}
	}
	
	private void nextStartHistoryAnimation( GvgBattleActiveHistoryData prevHistoryData )
	{
		// Removes the finished entry by reference and dispatches the next one. Consecutive unknown
		// types are skipped through nested calls.
		_historyDataList.Remove(prevHistoryData);
		startHistoryAnimation();
	}
}
