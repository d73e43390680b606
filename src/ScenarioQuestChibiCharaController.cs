/*
 * Drives a small character sprite through a sequence of calls. SetCharactorID loads the character
 * and its texture, and the other methods depend on it because they read charactor. FrameIn
 * activates the object and tweens it in from a screen edge. The tween's completion calls
 * SetIdleAction by name, which arms a one-shot touch handler. A touch plays a random voice, starts
 * the spin-and-jump animation and reports to the registered callback. watchMovie tracks the movie
 * each step switches to, and is_playing reads it.
 */
using UnityEngine;
using System;

public class ScenarioQuestChibiCharaController : MonoBehaviour {
	public LWFParts chibichara;
	public TouchArea touch;

	private MCharactor charactor;
	private Action<ScenarioQuestChibiCharaController> touch_callback;
	private LWF.Movie watchMovie;
	/// <summary>
	/// A touch picks one of these five voice types uniformly at random.
	/// </summary>
	private CommonConst.VOICE_TYPE[] touch_voice_type = new CommonConst.VOICE_TYPE[]{
		CommonConst.VOICE_TYPE.VOICE_TYPE_TEACHER,
		CommonConst.VOICE_TYPE.VOICE_TYPE_ANGRY,
		CommonConst.VOICE_TYPE.VOICE_TYPE_SAD,
		CommonConst.VOICE_TYPE.VOICE_TYPE_ENJOY,
		CommonConst.VOICE_TYPE.VOICE_TYPE_GLAD
		};

	/// <summary>
	/// These are the off-screen x positions FrameIn starts from; the sign of the target x decides
	/// which one is used.
	/// </summary>
	private float left_start_x = -640.0f;
	private float right_start_x = 640.0f;

	public int GetCharactorID(){ return charactor.pk; }
	/// <summary>
	/// watchMovie is assigned only by SetIdleAction, SetSpinAndJumping or FrameIn, so one of them
	/// must run before this is read.
	/// </summary>
	public bool is_playing{get{ return watchMovie.playing; }}

	private void OnDisable(){
		// The touch handler and listener are detached only when the application is not quitting.
		if(Singleton<GestureObserver>.isApplicationQuit == false){
			touch.setEvent(null);
			touch.removeListener();
		}
	}

	//タッチ時のcallback登録
	public void SetTouchCallback(Action<ScenarioQuestChibiCharaController> callback){
		touch_callback = callback;
	}

	//mcharactor_idからデータをセットする
	public void SetCharactorID(int charactor_id){
		charactor = MCharactor.Get (charactor_id);
		chibichara.SetTexture("chibi_base_tex", charactor.GetChibiCharaLWFImagePath());

		// Scaling by 1.5 and shifting by -0.75 of the original size moves the movie back by half
		// its scaled size. For example, a 100-wide movie becomes 150 wide and shifts left by 75.
		chibichara.lwfObject.ScaleTo(1.5f, 1.5f);
		chibichara.lwfObject.MoveTo(-chibichara.lwfObject.lwf.width * 0.75f,
		                                      -chibichara.lwfObject.lwf.height * 0.75f);

		LWF.Movie markObject = chibichara.lwfSearchMovieInstance("chibiMarkMC");
		// The mark movie is hidden only if the movie contains it.
		if(markObject != null){ markObject.SetVisible(false); }
	}

	//アイドル
	public void SetIdleAction(){

		//タッチ
		touch.setEvent((obj) => {
			//音声再生
			int random = UnityEngine.Random.Range(0, touch_voice_type.Length);
			// The integer Range excludes its upper bound, so the index runs from 0 to 4.
			Singleton<SoundManager>.instance.playVoice(charactor.GetVoicePath(touch_voice_type[random]));
			//二重起動させない
			obj.setEvent(null);
			// Clearing the handler and listener first means a second touch cannot retrigger.
			// SetIdleAction must run again to re-arm it.
			obj.removeListener();
			
			//回転と飛ぶアニメを開始
			SetSpinAndJumping();
			//呼び出し元にタッチした事を通知する
			touch_callback(this);
		});
		touch.setListener();

		//chibi本体
		LWF.Movie mc = chibichara.lwfSearchMovieInstance("chibiMC");
		mc.GotoAndStop("idling");
		// ForceExec applies the frame jump at once, so the idling state is in effect before this
		// movie is watched.
		chibichara.lwfObject.lwf.ForceExec();
		watchMovie = mc;

		//questMC
		mc = chibichara.lwfSearchMovieInstance("questMC");
		mc.GotoAndPlay("start");
	}

	public void SetSpinAndJumping(){
		//本体はdisapper状態に変更
		LWF.Movie main_mc = chibichara.lwfSearchMovieInstance("chibiMC");
		main_mc.GotoAndStop("touchDisappear");
		// The jump to touchDisappear is applied immediately, so the following search runs against
		// the updated movie state.
		chibichara.lwfObject.lwf.ForceExec();

		//アニメを再生
		LWF.Movie anim_mc = chibichara.lwfSearchMovieInstance("touchDisappearMC");
		anim_mc.GotoAndPlay("animStart");

		//変化した物をwatchMovie
		watchMovie = anim_mc;
	}

	//画面外から入ってくる
	public void FrameIn(Vector3 target_pos){
		//表示を開始
		gameObject.SetActive(true);

		float start_x = 0.0f;
		//idleフレームを設定する
		LWF.Movie mc = chibichara.lwfSearchMovieInstance("chibiMC");
		// A positive target x enters from the right edge running left. Otherwise the sprite enters
		// from the left edge running right.
		if(target_pos.x > 0){
			start_x = right_start_x;
			mc.GotoAndStop("runningL");
		}else{
			start_x = left_start_x;
			mc.GotoAndStop("runningR");
		}
		chibichara.lwfObject.lwf.ForceExec();

		//監視するMCを変更
		watchMovie = mc;

		//移動距離が長くなったら時間を増やして速度を同じにする
		float distance = (Mathf.Abs(start_x) - Mathf.Abs(target_pos.x)) / 640.0f;

		//移動開始
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(chibichara.gameObject).getTranslateObject();
		// The object is placed at the target first, because MoveFrom animates from start_x back to
		// the current position.
		obj.transform.localPosition = target_pos;
		// On completion iTween calls SetIdleAction by name on this gameObject, which arms touch
		// and starts idling.
		iTween.MoveFrom(obj, iTween.Hash("x", start_x,
		                                 "time", distance,
		                                 "EaseType", iTween.EaseType.linear,
		                                 "oncomplete","SetIdleAction",
		                                 "oncompletetarget",gameObject));
	}

	//非表示
	public void SetDontActive(){
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(chibichara.gameObject).getTranslateObject();
		// Stopping the tween before deactivating means an unfinished entry never reaches its
		// oncomplete SetIdleAction call.
		iTween.Stop(obj);
		
		gameObject.SetActive(false);
	}
	
	//touchの削除
	public void RemoveTouch(){
		touch.removeListener();
		touch.setEvent(null);
	}
}
