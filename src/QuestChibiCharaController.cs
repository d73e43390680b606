/*
 * Drives one pooled chibi character on the quest screen. It picks frames of the character's LWF
 * movie (chibiMC), plays labels on questMC, and slides a translate object found through
 * TweenAnimationDetector with iTween. The run path is FrameIn, then TouchAction_FrameIn, which
 * moves the character from a screen edge toward a target slot. A tap goes to ActionTouchEvent;
 * otherwise iTween calls WaitTopPosition, which hands the owner an action that leads to FrameOut,
 * TouchAction_FrameOut and finally TouchAction_SelfActiveOff. The owner hears results only through
 * the callbacks set with SetTouchCallback and SetDispTargetPosCallback, which are invoked without
 * null checks, so both must be set before a run starts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Quest;

public class QuestChibiCharaController : MonoBehaviour
{
	/// <summary>
	/// LWF wrapper whose movie instances (chibiMC, questMC, chibiMarkMC and others) every action
	/// looks up by name; SetCharactorID sets its texture.
	/// </summary>
	public LWFParts chibichara;
	/// <summary>
	/// Tap target; actions that allow tapping call setListener and setEvent, and most others remove
	/// both first.
	/// </summary>
	public TouchArea touch;
	private MCharactor charactor;
	/// <summary>
	/// Receives (this, slot index, distance, tapped); ActionTouchEvent passes the display slot with
	/// true, TouchAction_SelfActiveOff passes target_position_index with false.
	/// </summary>
	private Action<QuestChibiCharaController, int, float, bool> touch_callback;
	/// <summary>
	/// Receives (display slot, flag, speed, done action); WaitTopPosition passes true with an
	/// action that runs FrameOut, and the other calls pass false and null.
	/// </summary>
	private Action<int, bool, int, Action> disp_target_position;
	private bool is_kizuna_boost;
	/// <summary>
	/// Set to true only by the tap handlers of SetRaidAction and SetQuestionAction, reset when
	/// those actions or SetYellAction start, and read through isTouch.
	/// </summary>
	private bool is_touch;

	/// <summary>
	/// Keys 1 to 9 are the only subject_id values SetSubjectAction and SetSubjectIdle accept; the
	/// Dictionary indexer throws KeyNotFoundException for any other id.
	/// </summary>
	private Dictionary<int, String> SubjectIDTOFrameLabel = new Dictionary<int, String>() {
		{ 1, "japanese" },
		{ 2, "mathematics" },
		{ 3, "english" },
		{ 4, "science" },
		{ 5, "socialStudies" },
		{ 6, "PHE" },
		{ 7, "homeEconomics" },
		{ 8, "art" },
		{ 9, "music" },
	};
	/// <summary>
	/// SetKizunaBoostData uses the F entry when the grade is empty or not listed here.
	/// </summary>
	private Dictionary<String, String> KizunaBoostRankFrame = new Dictionary<string, string>() {
		{ "F", "kizuna_f" },
		{ "E", "kizuna_e" },
		{ "D", "kizuna_d" },
		{ "C", "kizuna_c" },
		{ "B", "kizuna_b" },
		{ "A", "kizuna_a" },
		{ "S", "kizuna_s" },
	};

	/// <summary>
	/// Indexed, like result_voice_type, by the result passed to SetYellSuccessAction, so result
	/// must be 0 to 4; e.g. 3 gives the great label with the enjoy voice.
	/// </summary>
	private string[] result_frame_name = {
		"","bad","good","great","excellent",
	};
	private CommonConst.VOICE_TYPE[] result_voice_type = {
		CommonConst.VOICE_TYPE.VOICE_TYPE_ANGRY,
		CommonConst.VOICE_TYPE.VOICE_TYPE_ANGRY,
		CommonConst.VOICE_TYPE.VOICE_TYPE_SAD,
		CommonConst.VOICE_TYPE.VOICE_TYPE_ENJOY,
		CommonConst.VOICE_TYPE.VOICE_TYPE_GLAD,
	};

	// TARGETPos
	private enum TARGET {
		/// <summary>
		/// Values double as indices into target_position and, in TouchAction_FrameOut, into
		/// target_position_x.
		/// </summary>
		TARGET_LEFT = 0,
		TARGET_RIGHT,
		TARGET_LEFTUP,
		TARGET_RIGHTUP,
		TARGET_LEFTDOWN,
		TARGET_RIGHTDOWN,
	};
	private float[] speed_list = { 0, 1.2f, 0.8f, 0.5f };
	private float[] wait_list = { 0, 0.6f, 0.4f, 0.2f };

	/// <summary>
	/// Slot x indexed by target; index 0 is not a slot, since TouchAction_FrameIn treats target 0
	/// as a pass straight across. Targets 1 and 2 lie left of centre, 3 at centre, 4 and 5 to the
	/// right, which TouchAction_FrameOut uses to pick the exit side.
	/// </summary>
	private float[] target_position_x = { 0, -432, -216, 0, 216, 432, };
	/// <summary>
	/// Edge x indexed by lr = pos % 2: 0 is the left edge, 1 the right.
	/// </summary>
	private float[] start_position_x = { -640, 640 };
	/// <summary>
	/// Row y (and z below) indexed by ud = pos / 2, so pos must be 0 to 5; e.g. pos 3 means right
	/// edge, y 200, z -300.
	/// </summary>
	private float[] chibichara_position_y = { 100, 200, 0 };
	private float[] chibichara_position_z = { -400, -300, -500 };
	/// <summary>
	/// Units per second indexed by speed; travel time is distance divided by this, so speed values
	/// 1 to 3 give a finite time.
	/// </summary>
	private float[] base_speed = { 0, 540, 810, 1080, };
	/// <summary>
	/// Set when a run ends by tap or by reaching the far edge, cleared by FrameIn; WaitTopPosition
	/// does nothing while it is set.
	/// </summary>
	private bool is_end_action;
	/// <summary>
	/// FrameIn_Left/Right slide to the x of entries 0 and 1, and TouchAction_SelfActiveOff measures
	/// its final distance to the entry at target_position_index.
	/// </summary>
	private Vector3[] target_position = {
		new Vector3(-270, 100, -300),
		new Vector3( 270, 100, -300),
		new Vector3(-220, 200, -250),
		new Vector3( 220, 200, -250),
		new Vector3(-220,   0, -350),
		new Vector3( 220,   0, -350),
	};
	private Vector3[] start_position = {
		new Vector3(-810, 100, -300),
		new Vector3( 810, 100, -300),
		new Vector3(-760, 200, -250),
		new Vector3( 760, 200, -250),
		new Vector3(-760,   0, -350),
		new Vector3( 760,   0, -350),
	};
	/// <summary>
	/// Computed in FrameIn as row * 5 + target - 1, giving 0 to 14 for pos 0 to 5 and target 1 to
	/// 5.
	/// </summary>
	private int disp_target_position_index = 0;
	private int target_position_index;
	private int start_position_index;

	private int my_deck_index;
	private int my_speed;
	private int my_term;
	
	/// <summary>
	/// charactor is only assigned in SetCharactorID, so this throws if called before it.
	/// </summary>
	public int GetCharactorID() { return charactor.pk; }

	void OnDisable()
	{   // OnDisableは削除すると無意味だったので残しておく
		if( ! GestureObserver.isApplicationQuit ) {     // 終了中はリソースにアクセスできないので弾く
			// プール対象で使われているのでイベントは消しておかないといけない
			touch.setEvent( null );
			touch.removeListener();
		}
	}

	public void SetTouchCallback( Action<QuestChibiCharaController, int, float, bool> callback )
	{
		this.touch_callback = callback;
	}

	public void SetDispTargetPosCallback( Action<int, bool, int, Action> callback )
	{
		this.disp_target_position = callback;
	}

	/// <summary>
	/// Loads the master record, applies its chibi texture, doubles the scale and parks the movie
	/// off screen until an action moves it; voices, the boost mark and GetCharactorID all depend on
	/// this having run.
	/// </summary>
	public void SetCharactorID( int charactor_id )
	{
		charactor = MCharactor.Get( charactor_id );
		chibichara.SetTexture("chibi_base_tex", charactor.GetChibiCharaLWFImagePath());
		chibichara.lwfObject.ScaleTo(2.0f, 2.0f);
		//画面外に配置しておく
		chibichara.lwfObject.MoveTo(-chibichara.lwfObject.lwf.width, -(chibichara.lwfObject.lwf.height + 50));
	}

	// 絆ブースト切り替え
	public void SetKizunaBoost( bool enable )
	{
		is_kizuna_boost = enable;
	}
	// 絆ブーストかどうかを返す
	public bool GetKizunaBoost()
	{
		return is_kizuna_boost;
	}
	//LWF内に絆ブーストもろもろ設定
	private void SetKizunaBoostData()
	{
		// Characters whose movie lacks the mark part are left unchanged.
		LWF.Movie chibiMarkMC = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		if( chibiMarkMC == null )
			return;

		if( is_kizuna_boost && QuestManager.instance.GetQuestCharactorID() != charactor.pk )    // ブーストしていて主人公じゃない
		{
			chibiMarkMC.SetVisible(true);
			LWF.Movie starMC = chibiMarkMC.SearchMovieInstance("starMC",true);
			LWF.Movie rankMC = chibiMarkMC.SearchMovieInstance("rankMC",true);
			        
			int char_friend = QuestManager.instance.GetThemeCharaFriend(charactor.pk);
			if( starMC != null ) {
				starMC.GotoAndStop(char_friend + 1);    // 星だから１始まり
			}
			string relation_grade  = QuestManager.instance.GetDeckRelationGrade(charactor.pk);
			if( rankMC != null ) {
				// Example: grade B shows kizuna_b; null, empty or an unlisted grade such as SS
				// shows kizuna_f.
				if(!String.IsNullOrEmpty(relation_grade) && (KizunaBoostRankFrame.ContainsKey(relation_grade) == true))
				{
					rankMC.GotoAndStop(KizunaBoostRankFrame[relation_grade]);
				}
				else
				{
					rankMC.GotoAndStop(KizunaBoostRankFrame["F"]);
				}
			}
		} else {
			chibiMarkMC.SetVisible(false);
		}
	}

	// 待機モーション
	public void SetIdleAction()
	{
		// Clears any tap handler first, so a character left mid-run can no longer be tapped once
		// idle.
		touch.setEvent( null );
		touch.removeListener();
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop("idling");
		// ForceExec applies the chibiMC frame change at once instead of on the next LWF update;
		// every action follows GotoAndStop on chibiMC with it before driving questMC.
		chibichara.lwfObject.lwf.ForceExec();
		/* キズナブースト表示を消してください（ちびキャラがタップされた後にオブジェクトが再表示されるのにちびキャラがタップできなくなるため毎回消しとく
		 */
		LWF.Movie chibiMarkMC = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		if( chibiMarkMC != null )
			chibiMarkMC.SetVisible(false);

		mov = chibichara.lwfSearchMovieInstance("questMC");
		mov.GotoAndPlay("start");
	}

	// LWF内のちびキャラのフレームを変更
	public void SetFrame(string frame)
	{
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop(frame);
		chibichara.lwfObject.lwf.ForceExec();
	}

	// スピンジャンプ
	public void SetSpinAndJumping()
	{
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop("spinAndJumping");
		chibichara.lwfObject.lwf.ForceExec();

		mov = chibichara.lwfSearchMovieInstance("spinAndJumpingMC");
		mov.GotoAndPlay("animStart");
		mov = chibichara.lwfSearchMovieInstance("effectMC");
		mov.GotoAndPlay("animStart");
	}

	// 教科アクション
	public void SetSubjectAction( int subject_id ,int result_type , ChainStartCallback startCallback, ChainEndCallback endCallback , ChainStartCallback startResultCallback, ChainEndCallback endResultCallback, object[] args )
	{
		// Drops any chain still queued so an earlier result animation cannot play after this one.
		chibichara.ClearChain();
		touch.removeListener();
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop(SubjectIDTOFrameLabel[subject_id]);
		chibichara.lwfObject.lwf.ForceExec();

		//先生ムービーの方の再生を待って、生徒アニメ再生
		List<ChainData> list = new List<ChainData>();
		mov = chibichara.lwfSearchMovieInstance("questMC");
		ChainData chain1 = new ChainData(mov , "animStart");
		chain1.m_StartCallback = startCallback;
		chain1.m_StartCallbackArgs = args;

		chain1.m_EndCallback = endCallback;
		chain1.m_EndCallbackArgs = args;
		list.Add(chain1);
		chibichara.AddChain(list);
		list = new List<ChainData>();

		// result_type 3 plays success2, 2 success, 1 failure; any other value adds an empty list
		// and no result label.
		if( result_type == 3 )
		{
			ChainData chain = new ChainData(mov , "success2");
			chain.m_StartCallback = startResultCallback;
			chain.m_StartCallbackArgs = args;

			chain.m_EndCallback = endResultCallback;
			chain.m_EndCallbackArgs = args;
			list.Add(chain);
		}else if( result_type == 2 ){
			ChainData chain = new ChainData(mov , "success");
			chain.m_StartCallback = startResultCallback;
			chain.m_StartCallbackArgs = args;

			chain.m_EndCallback = endResultCallback;
			chain.m_EndCallbackArgs = args;
			list.Add(chain);
		}else if( result_type == 1 ){
			ChainData chain = new ChainData(mov , "failure");
			chain.m_StartCallback = startResultCallback;
			chain.m_StartCallbackArgs = args;

			chain.m_EndCallback = endResultCallback;
			chain.m_EndCallbackArgs = args;
			list.Add(chain);
		}
		chibichara.AddChain(list);
		list = new List<ChainData>();
		ChainData chain_idle = new ChainData(mov , "idle");
		list.Add(chain_idle);
		chibichara.AddChain(list);
	}

	// 教科アクション モーション処理を軽量化
	public void SetSubjectIdle( int subject_id )
	{
		// Same chibiMC frame as SetSubjectAction, but questMC jumps straight to idle with no chain
		// or callbacks.
		touch.removeListener();
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop(SubjectIDTOFrameLabel[subject_id]);
		chibichara.lwfObject.lwf.ForceExec();
		mov = chibichara.lwfSearchMovieInstance("questMC");
		mov.GotoAndPlay("idle");
	}

	// 叫びアクション
	public void SetYellAction()
	{
		is_touch = false;
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		if( is_kizuna_boost == true)
		{
			mov.GotoAndStop("yell_rare");
		}
		else
		{
			mov.GotoAndStop("yell");
		}
		chibichara.lwfObject.lwf.ForceExec();

		// Unlike the raid, question and frame actions, yell shows or hides the boost mark by the
		// current state instead of always hiding it.
		SetKizunaBoostData();
		mov = chibichara.lwfSearchMovieInstance("questMC");
		mov.GotoAndPlay("start");
	}
	//成功結果
	public int SetYellSuccessAction(int result)
	{
		// Drops pending chains, then queues success followed by the result label; when that second
		// label ends, chainEndCallback hides the whole object.
		chibichara.ClearChain();
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop("yell");
		chibichara.lwfObject.lwf.ForceExec();

		mov = chibichara.lwfSearchMovieInstance("questMC");

		// まずsuccess
		List<ChainData> list = new List<ChainData>();
		ChainData chain = new ChainData(mov , "success");
		list.Add(chain);
		chibichara.AddChain(list);

		list = new List<ChainData>();
		// Example: result 1 plays bad with the angry voice, 4 plays excellent with the glad voice.
		chain = new ChainData(mov , result_frame_name[result] );
		chain.m_EndCallback = chainEndCallback;
		list.Add(chain);
		chibichara.AddChain(list);

		SoundManager.instance.playVoice(charactor.GetVoicePath(result_voice_type[result]));
		return charactor.Data["good_subject_id"].ToInt();
	}

	private void chainEndCallback(LWF.Movie target, string playLabel, object[] args)
	{
		// Deactivating the object here triggers OnDisable, which removes the touch handlers.
		gameObject.SetActive(false);
	}

	// 発見後に行うチビキャラの動作
	public void SetRaidAction(bool is_rare, System.Action callback)
	{
		is_touch = false;
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		if (is_rare)
		{
			mov.GotoAndStop("raid_rare");
		}
		else
		{
			mov.GotoAndStop("raid");
		}
		chibichara.lwfObject.lwf.ForceExec();

		/* キズナブースト表示を消してください（ちびキャラがタップされた後にオブジェクトが再表示されるのにちびキャラがタップできなくなるため毎回消しとく
		 */
		LWF.Movie chibiMarkMC = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		if (chibiMarkMC != null)
		{
			chibiMarkMC.SetVisible(false);
		}
		mov = chibichara.lwfSearchMovieInstance("questMC");
		mov.GotoAndPlay("start");

		touch.setListener();
		// The handler plays the tap sound, removes the listener, sets is_touch and runs callback,
		// so callback must not be null.
		touch.setEvent(delegate (TouchArea obj){
			SoundManager.instance.playSE( "Sound/SE/tap" );
			touch.removeListener();
			is_touch = true;
			callback();
		});
	}

	// クイズ時の行うチビキャラの動作
	public void SetQuestionAction(bool is_rare)
	{
		is_touch = false;
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		if (is_rare)
		{
			mov.GotoAndStop("question_rare");
		}
		else
		{
			mov.GotoAndStop("question");
		}
		chibichara.lwfObject.lwf.ForceExec();
		mov = chibichara.lwfSearchMovieInstance("questMC");
		mov.GotoAndPlay("start");

		/* キズナブースト表示を消してください（ちびキャラがタップされた後にオブジェクトが再表示されるのにちびキャラがタップできなくなるため毎回消しとく
		 */
		LWF.Movie chibiMarkMC = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		if (chibiMarkMC != null)
		{
			chibiMarkMC.SetVisible(false);
		}

		touch.setListener();
		// A tap only removes the handler and sets is_touch; the result is visible only through
		// isTouch.
		touch.setEvent(delegate (TouchArea obj) {
			touch.removeListener();
			touch.setEvent( null );
			is_touch = true;
		});
	}

	// 正解アクション
	public void SetQuestionSuccessAction(bool is_rare)
	{
		LWF.Movie chibichara_movie = chibichara.lwfSearchMovieInstance("chibiMC");
		if (is_rare)
		{
			chibichara_movie.GotoAndStop("question_rare");
		}
		else
		{
			chibichara_movie.GotoAndStop("question");
		}
		chibichara.lwfObject.lwf.ForceExec();

		/* キズナブースト表示を消してください（ちびキャラがタップされた後にオブジェクトが再表示されるのにちびキャラがタップできなくなるため毎回消しとく
		 */
		LWF.Movie chibiMarkMC = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		if (chibiMarkMC != null)
		{
			chibiMarkMC.SetVisible(false);
		}
		// Follows the same question frame as SetQuestionAction; no tap handler is set here.
		SoundManager.instance.playSE( "Sound/SE/yell" );
		LWF.Movie quest_movie = chibichara.lwfSearchMovieInstance("questMC");
		quest_movie.GotoAndPlay("success");

		SoundManager.instance.playVoice(charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_TEACHER));
	}

	// フレーム外で待機(オブジェクトは消さない 左からスライドイン)
	public void FrameIn_Left()
	{
		touch.removeListener();
		touch.setEvent( null );

		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop("runningR");
		chibichara.lwfObject.lwf.ForceExec();

		/* キズナブースト表示を消してください（ちびキャラがタップされた後にオブジェクトが再表示されるのにちびキャラがタップできなくなるため毎回消しとく
		 */
		LWF.Movie chibiMarkMC = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		if (chibiMarkMC != null)
		{
			chibiMarkMC.SetVisible(false);
		}
		// Recorded so GetTargetPosition reports the left slot after this slide-in.
		target_position_index = (int)TARGET.TARGET_LEFT;
		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		// MoveFrom animates from the given x to the current position, so the end point is set
		// first: here from -810 to -270 over one second. y and z are fixed at 0 and -250 rather
		// than taken from the table.
		slide_obj.transform.localPosition = new Vector3(target_position[(int)TARGET.TARGET_LEFT].x, 0, -250);
		iTween.MoveFrom(slide_obj, iTween.Hash("x", target_position[(int)TARGET.TARGET_LEFT].x - 540, "time", 1.0f, "EaseType", iTween.EaseType.linear));
	}
	// フレーム外で待機(オブジェクトは消さない 右からスライドイン)
	public void FrameIn_Right()
	{
		touch.removeListener();
		touch.setEvent( null );

		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop("runningL");
		chibichara.lwfObject.lwf.ForceExec();

		/* キズナブースト表示を消してください（ちびキャラがタップされた後にオブジェクトが再表示されるのにちびキャラがタップできなくなるため毎回消しとく
		 */
		LWF.Movie chibiMarkMC = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		if (chibiMarkMC != null)
		{
			chibiMarkMC.SetVisible(false);
		}
		target_position_index = (int)TARGET.TARGET_RIGHT;
		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		// Same pattern from the right: x runs from 810 to 270 over one second.
		slide_obj.transform.localPosition = new Vector3(target_position[(int)TARGET.TARGET_RIGHT].x, 0, -250);
		iTween.MoveFrom(slide_obj, iTween.Hash("x", target_position[(int)TARGET.TARGET_RIGHT].x + 540, "time", 1.0f, "EaseType", iTween.EaseType.linear));
	}
	// オブジェクト非アクティブ(OnDisable動の際？)
	private void SelfActiveOff()
	{
		// iTween sends this by name as the oncomplete message of FrameOut_Left/Right, so renaming
		// it breaks those slide-outs.
		gameObject.SetActive(false);
	}
	// フレーム外へ待機(オブジェクトは消さない 左へスライドアウト
	public void FrameOut_Left()
	{
		touch.removeListener();
		touch.setEvent( null );

		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop("runningL");
		chibichara.lwfObject.lwf.ForceExec();

		/* キズナブースト表示を消してください（ちびキャラがタップされた後にオブジェクトが再表示されるのにちびキャラがタップできなくなるため毎回消しとく
		 */
		LWF.Movie chibiMarkMC = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		if (chibiMarkMC != null)
		{
			chibiMarkMC.SetVisible(false);
		}
		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		// Slides to x -810 over one second from wherever the object is, then hides it;
		// target_position_index is left unchanged.
		iTween.MoveTo(slide_obj, iTween.Hash("x", -810f, "time", 1.0f, "EaseType", iTween.EaseType.linear, "oncomplete", "SelfActiveOff", "oncompletetarget", gameObject));
	}
	// フレーム外へ待機(オブジェクトは消さない 右へスライドアウト
	public void FrameOut_Right()
	{
		touch.removeListener();
		touch.setEvent( null );

		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop("runningR");
		chibichara.lwfObject.lwf.ForceExec();

		/* キズナブースト表示を消してください（ちびキャラがタップされた後にオブジェクトが再表示されるのにちびキャラがタップできなくなるため毎回消しとく
		 */
		LWF.Movie chibiMarkMC = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		if (chibiMarkMC != null)
		{
			chibiMarkMC.SetVisible(false);
		}
		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		iTween.MoveTo(slide_obj, iTween.Hash("x", 810f, "time", 1.0f, "EaseType", iTween.EaseType.linear, "oncomplete", "SelfActiveOff", "oncompletetarget", gameObject));
	}
	// ステージ上の行ける場所(フレーム、顔アイコンの数)
	public int GetTargetPosition() { return target_position_index; }
	public int GetDispTargetPosition() { return disp_target_position_index; }

	public void SetDeckIndex(int index) { my_deck_index = index; }
	public int GetDeckIndex() { return my_deck_index; }
	public int GetCurrentTerm() { return my_term; }
	/// <summary>
	/// pos picks the edge (pos % 2) and row (pos / 2), target the slot (0 means cross the screen),
	/// speed indexes base_speed, and term is only stored for GetCurrentTerm. Example: pos 3, target
	/// 2 gives display slot 1*5 + 2 - 1 = 6.
	/// </summary>
	public void FrameIn( int pos, int target, int speed, int term )
	{
		my_term = term;
		my_speed = speed;
		start_position_index = pos;
		target_position_index = target;
		disp_target_position_index = ((start_position_index / 2) * 5) + target - 1;

		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		// Stops any previous tween and clears is_end_action so a reused character carries nothing
		// over from its last run.
		iTween.Stop(slide_obj);		// 移動 強制停止
		is_end_action = false;

		TouchAction_FrameIn( start_position_index, target_position_index, my_speed);
	}

	public void FrameOut(float time)
	{
		// The exit time is recomputed from the stored indices; the false call with no done action
		// is the counterpart of the true call in WaitTopPosition.
		TouchAction_FrameOut( start_position_index ,target_position_index ,my_speed);
		disp_target_position(disp_target_position_index,false,my_speed ,null);
	}

	// フレームイン処理
	private void ActionTouchEvent(TouchArea _touch) {
		// Clearing the handler first stops a second tap re-entering; stopping the tween also keeps
		// WaitTopPosition from firing.
		_touch.setEvent( null );
		_touch.removeListener();
		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		iTween.Stop( slide_obj );		// 移動 強制停止
		is_end_action = true;
		// Only the x gap to the slot is measured, e.g. tapped at x -400 heading for target 2
		// (-216) gives 184.
		float distance = Mathf.Abs( slide_obj.transform.localPosition.x - target_position_x[target_position_index]);
		touch_callback( this, disp_target_position_index ,distance , true );						// タッチされた (強制終了だからdistanceは使わない
		disp_target_position( disp_target_position_index ,false ,my_speed, null );
	}
	public void WaitTopPosition(float time)
	{
		if(is_end_action)
			return;

		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		mov.GotoAndStop("yell");
		chibichara.lwfObject.lwf.ForceExec();

		// The exit starts only when the owner invokes the action it receives here.
		disp_target_position( disp_target_position_index ,true ,my_speed, delegate() {				// フレーム表示　最上部について　叫び中表示
			FrameOut( time );
		});
	}
	// タッチアクション時のチビキャラフレームイン処理
	public void TouchAction_FrameIn( int pos ,int target ,int speed )
	{
		// Example: pos 0 starts at the left edge (-640) with y 100 and z -400 and runs right.
		int lr = pos % 2;		// 左右
		int ud = pos / 2;		// 上右

		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		if(lr == 0)
		{
			mov.GotoAndStop("runningR");
		}else{
			mov.GotoAndStop("runningL");
		}
		chibichara.lwfObject.lwf.ForceExec();

		SetKizunaBoostData();
		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		iTween.Stop(slide_obj);			// 移動 強制停止
		if(target > 0 )
		{
			// Time keeps speed constant: target 5 (432) from the right edge (640) at speed 3 is
			// 208 / 1080, about 0.19 s.
			float time = Mathf.Abs(target_position_x[target] - start_position_x[lr]) / base_speed[speed];
			// The object is placed at the slot before MoveFrom; on completion iTween sends
			// WaitTopPosition with time as its argument.
			slide_obj.transform.localPosition = new Vector3(target_position_x[target] ,chibichara_position_y[ud] ,chibichara_position_z[ud]);
			iTween.MoveFrom( slide_obj,iTween.Hash("x", start_position_x[lr], "time", time,"EaseType", iTween.EaseType.linear, "oncomplete", "WaitTopPosition", "oncompletetarget", gameObject, "oncompleteparams", time ));
			// Tapping is enabled only for runs that stop at a slot.
			touch.setListener();
			touch.setEvent( ActionTouchEvent );
		}else {
			//TOP先リストの終点から入る
			float time = Mathf.Abs( start_position_x[(lr+1)%2] - start_position_x[lr] ) / base_speed[speed];
			slide_obj.transform.localPosition = new Vector3(start_position_x[(lr+1)%2] ,chibichara_position_y[ud] ,chibichara_position_z[ud]);
			iTween.MoveFrom( slide_obj,iTween.Hash("x", start_position_x[lr], "time", time,"EaseType", iTween.EaseType.linear, "oncomplete", "TouchAction_SelfActiveOff", "oncompletetarget", gameObject, "oncompleteparams", time));
		}
	}

	private void TouchAction_SelfActiveOff()
	{
		// Runs when a pass or exit reaches its edge: marks the run ended, removes tapping, reports
		// the 3D distance to target_position[target_position_index] with tapped false, then hides
		// the object.
		is_end_action = true;

		touch.setEvent( null );
		touch.removeListener();
		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		float distance = Vector3.Distance( slide_obj.transform.localPosition ,target_position[target_position_index] );
		touch_callback( this, target_position_index ,distance , false );						// 終点に行った
		gameObject.SetActive(false);
	}

	// タッチアクション時のチビキャラフレームアウト処理
	public void TouchAction_FrameOut( int pos, int target ,int speed )
	{
		int lr = pos % 2;		// 左右start 周りの方向
		int ud = pos / 2;		// 上右

		int lr2 = 0;		// 左右target 周りの方向
		// Targets 1 and 2 exit left, 4 and 5 exit right, centre slot 3 exits on the side opposite
		// its entry, and target 0 keeps the default left. Example: entering from the right (lr 1)
		// to target 3 leaves with lr2 0.
		switch(target)
		{
		case (int)TARGET.TARGET_RIGHT:
		case (int)TARGET.TARGET_LEFTUP:
			lr2 = (int)TARGET.TARGET_LEFT;		// 左右
			break;

		case (int)TARGET.TARGET_RIGHTUP:
			lr2 = (lr + 1) % 2;		// 左右
			break;

		case (int)TARGET.TARGET_LEFTDOWN:
		case (int)TARGET.TARGET_RIGHTDOWN:
			lr2 = (int)TARGET.TARGET_RIGHT;		// 左右
			break;
		}
		
		LWF.Movie mov = chibichara.lwfSearchMovieInstance("chibiMC");
		// lr2 0 means leaving to the left, the reverse of the entry mapping in
		// TouchAction_FrameIn.
		if(lr2 == 0)
		{
			mov.GotoAndStop("runningL");
		}else{
			mov.GotoAndStop("runningR");
		}
		chibichara.lwfObject.lwf.ForceExec();

		SetKizunaBoostData();
		// Example: target 4 (216) leaving right (640) at speed 1 takes 424 / 540, about 0.79 s;
		// the time assumes the object is at the slot, though MoveTo starts from its current
		// position.
		float time = Mathf.Abs(target_position_x[target] - start_position_x[lr2]) / base_speed[speed];
		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		iTween.MoveTo( slide_obj,iTween.Hash("x", start_position_x[lr2], "time", time,"EaseType", iTween.EaseType.linear,"oncomplete","TouchAction_SelfActiveOff","oncompletetarget", gameObject,"oncompleteparams", time ));
	}

	// 教科アイコンPath
	public string GetSubjectIconPath(int subject_id)
	{
		// Example: subject 4 gives Images/Subject/Medium/4.
		return string.Format("Images/Subject/Medium/{0}",subject_id);
	}
	private Vector3 pausePos;
	private bool is_pause = false;
	// 移動ポーズ
	public void Pause()
	{
		// Guard keeps a second Pause from overwriting the saved position.
		if( is_pause ) return;

		is_pause = true;

		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		iTween.Pause(slide_obj);		// 移動 強制停止
		// World position is saved, and Resume puts it back before resuming the tween.
		pausePos = new Vector3(slide_obj.transform.position.x, slide_obj.transform.position.y, slide_obj.transform.position.z);

		chibichara.lwfObject.Pause();
	}
	public void Resume()
	{
		if( ! is_pause ) return;
		

		is_pause = false;

		GameObject slide_obj = TweenAnimationDetector.getTweenAnimationDetector( chibichara.gameObject ).getTranslateObject();
		slide_obj.transform.position = pausePos;
		iTween.Resume(slide_obj);        // 移動 再開

		chibichara.lwfObject.Resume();
		// Applies the resumed state at once rather than on the next update.
		chibichara.lwfObject.lwf.ForceExec();
	}

	public void RemoveListener()
	{
		touch.setEvent( null );
		touch.removeListener();
	}
	public void SetActionTouch()
	{
		touch.setListener();
		// Re-arms the same tap handler that TouchAction_FrameIn attaches for slot runs.
		touch.setEvent( ActionTouchEvent );
	}

	public bool isTouch
	{
		get{ return is_touch; }
	}
    public void UnloadTexture() {
        chibichara.UnloadTexture();
    }
}
