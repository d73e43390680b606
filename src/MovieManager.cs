/*
 * Plays a queue of LWF movies in sequence on a MovieChainer created by MovieManager.NewChain,
 * which destroys itself when done. Callers Add AbstractMovie instances, then call Play. The IPlay
 * coroutine hides the current scene, global menu, background and hard keys and clears texture
 * caches. For each movie it activates the movie's object, waits for the LWF and its textures,
 * calls Init and Play, waits until the movie may advance, then calls Stop. Optional black fades
 * are driven by SetFada and UpdateFada on a LoadingBackGround overlay; at the end the callback
 * runs, the chainer is destroyed and the saved menu and hard-key states are restored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/**
*	ムービー再生用インスタンス生成登録にからむ静的クラス
**/
public static class MovieManager
{
	/// <summary>
	/// Only used to give each chainer's GameObject a distinct name, starting at 1.
	/// </summary>
	private static int m_chainerInstanceId = 1;
	public static MovieChainer NewChain()
	{
		GameObject obj = new GameObject( string.Format( "MovieChainer.{0}", m_chainerInstanceId++ ) );
		return obj.AddComponent<MovieChainer>();
	}

}

/**
*	ムービー再生用
**/
public class MovieChainer : MonoBehaviour
{
	const int FADE_FRAME = 10;						// フェードにかけるフレーム数
	/// <summary>
	/// Static, so movie instance names stay distinct across all chainers.
	/// </summary>
	static int m_movieInstanceId = 1;

	public bool playing { get; private set; }		// ムービー再生中フラグ
	System.Action m_callback = null;				// 再生が終了時に起動するコールバック（ただし、再生を中断された場合は起動しない）
	System.Action m_callbackFadeEnd = null;			// フェード終了時に起動するコールバック
	List<MovieLWFParts> m_movies = new List<MovieLWFParts>();

	bool _prevEnableGobalMenu;						// ムービ再生前にグローバルメニューが有効だったのかチェック
	bool _prevEnableHardKey;						// ムービ再生前にハードキーが有効だったのかチェック( Android 用 )
	/// <summary>
	/// Stays true once set, so showStoryPopup uses the card of the first story movie queued.
	/// </summary>
	bool _newStoryMovieAdded;						// ストーリー章動画がセットされたのかチェック
	int card_id = 0;								// ストーリー章の動画だった場合のカードID


	/// <summary>
	/// ムービー再生クラスで、現在保持しているMovieListのカウント
	/// </summary>
	public int MovieListCount{
		get{
			return m_movies.Count;
		}
	}

	/// <summary>
	/// 
	/// 
	/// フェードの始まったフレーム(-1はなし)
	/// </summary>
	int m_iFadeFrame = -1;
	
	/// <summary>
	/// The m_b fade.
	/// 
	/// 
	/// フェードの状態
	/// (true）でフェードをかける
	/// (false)でフェードしない
	/// 
	/// </summary>
	bool m_bFade = false;
	/// <summary>
	/// The m_fade object.
	/// 
	/// 
	/// フェード用画像オブジェクト
	/// 
	/// </summary>
	LoadingBackGround m_FadeObject = null;
	/// <summary>
	/// The m_f fade curr alpha.
	/// 
	/// 
	/// 現在のフェード値
	/// </summary>
	float m_fFadeAlphaCurr = 1f;
	/// <summary>
	/// The m_f fade next alpha.
	/// 
	/// 
	/// フェード終了値
	/// </summary>
	float m_fFadeAlphaNext = 1f;
	/// <summary>
	/// The m_f fade alpha add.
	/// 
	/// 
	/// 毎フレームにフェード値に加算する値
	/// 
	/// </summary>
	float m_fFadeAlphaAdd;

	/// <summary>
	/// Builds the fade overlay on the Top layer and keeps it inactive until a faded Play; OnDestroy
	/// removes it again.
	/// </summary>
	private void Awake()
	{
		if( m_FadeObject == null )
		{
			GameObject objFade = new GameObject("MovieChainerFade");
			objFade.AddComponent<LoadingBackGround>();
			objFade.layer = LayerMask.NameToLayer("Top");
			m_FadeObject = objFade.GetComponent<LoadingBackGround>();
			m_FadeObject.gameObject.SetActive(false);
		}
	}

	public MovieLWFParts Add(AbstractMovie movieClass)
	{
		// Starts inactive; IPlay activates it only when its turn comes and then waits for its lwf
		// to appear.
		GameObject movieInstance = new GameObject( string.Format("MovieInstance.{0}", m_movieInstanceId++) );
		movieInstance.SetActive(false);

		LWFObjectEx lwf = movieInstance.AddComponent<LWFObjectEx>() ;
		MovieLWFParts lwfParts = movieInstance.AddComponent<MovieLWFParts>() ;
		LWFScript lwfScript = movieInstance.AddComponent<LWFScript>() ;

		lwfParts.lwfObject = lwf ;
		lwfParts.dir = lwfScript.Dir = movieClass.lwfDir ;
		lwfParts.file = lwfScript.File = movieClass.lwfFile ;
		lwfParts.width = lwfScript.Width = (int)Seisyunhime.worldWidth ;
		lwfParts.height = lwfScript.Height = (int)Seisyunhime.worldHeight ;
		lwfParts.movieClass = movieClass ;

		m_movies.Add(lwfParts) ;

		// Only the first NewStoryMovie is recorded. A non-story movie assigns false here, so
		// checking resumes on the next Add; once a story movie sets the flag and card id, later
		// movies are not inspected.
		if( _newStoryMovieAdded == false && card_id == 0 )
		{
			_newStoryMovieAdded = movieClass is NewStoryMovie ;

			if( _newStoryMovieAdded )
			{
				NewStoryMovie newStoryMovie = movieClass as NewStoryMovie ;
				card_id = newStoryMovie.getCard().pk ;
			}
		}

		return lwfParts ;
	}

	/** 再生そのものはコルーチンで行う */
	public void Play(System.Action callback = null, bool fade = false, System.Action callbackFadeEnd = null)
	{
		m_bFade = fade;
		// A call made while already playing starts nothing and keeps the earlier callbacks.
		if (playing == false)
		{
			playing = true;
			m_callback = callback;
			m_callbackFadeEnd = callbackFadeEnd;
			StartCoroutine("IPlay");
		}
	}

	/** 再生 */
	private IEnumerator IPlay()
	{
		GameObject currentScene = Singleton<SceneManager>.instance.GetCurrentScene() ;
		GameObject globalMenu = Singleton<SceneManager>.instance.GetGlobalMenu() ;

		if( currentScene != null ) currentScene.SetActive( false ) ;

		// Saved before disabling, so the end of IPlay re-enables the menu and hard keys only if
		// they were enabled beforehand.
		_prevEnableGobalMenu = Singleton<SceneManager>.instance.CheckEnableGlobalMenu() ;
		_prevEnableHardKey = Singleton<SceneManager>.instance.CheckEnableHardKey() ;

		Singleton<SceneManager>.instance.disableGlobalMenu();
		Singleton<SceneManager>.instance.disableBackground();
		Singleton<SceneManager>.instance.DisableHardKey();

		// ムービ再生中はものすごく食うのであらかじめ不要な物を解放しておく
		GlobalObject.Disk.TextureCacheClear();	// キャッシュは何か新しく読み込むわけではないので初めから破棄して空きを確保は問題ない
		Resources.UnloadUnusedAssets();

		if (m_bFade == true)
		{
			Debug.Log("true");
			m_FadeObject.gameObject.SetActive(true);
			// A frame count of 0 applies the change at once, so the screen is fully black before
			// the first movie is shown.
			SetFada(1f,0);
		}

		MovieLWFParts prev = null;
		foreach( MovieLWFParts lwfParts in m_movies )
		{
			// 表示On
			lwfParts.gameObject.SetActive(true);

			// 初期化処理終了待ち
			while( lwfParts.lwfObject.lwf == null) { yield return null; }

			// 再生前に止めたうえで各ムービーに初期化を行わせる
			LWF.Movie rootMovie = lwfParts.lwfObject.lwf.rootMovie;
			// Stopped so the root movie does not run while Init and texture loading are still in
			// progress.
			rootMovie.Stop();

			// 使用テクスチャ読み込み完了待ち
			lwfParts.movieClass.Init(lwfParts);
			while( lwfParts.lwfObject.IsTextureLoadComplete() == false) { yield return null; }

			// 直前のムービーを削除
			if (prev != null)
			{
				// The previous movie, already inactive, is freed only after the next one has
				// finished loading.
				GameObject.Destroy(prev.gameObject);
			}
			if (m_bFade == true)
			{
				// Fades in from black over FADE_FRAME updates, driven by UpdateFada in the wait
				// loop below; from alpha 1 that is a step of -0.1 per update.
				SetFada(0f,FADE_FRAME);
			}
			lwfParts.movieClass.Play(lwfParts);

			// LWF再生終了待ち
			while(true)
			{
				UpdateFada();

				// Advances when the movie allows it (GotoNextMovie was called, or the movie class
				// has no handlers) and the root movie has stopped or sits on its last frame.
				if( lwfParts.IsGotoNext() == true &&
				   (rootMovie.playing == false || rootMovie.currentFrame == rootMovie.totalFrames) )
				{
					break;
				}
				yield return null;
			}

			//フェードアウトを待つ
			if (m_bFade == true)
			{
				// IsFada stays true until m_iFadeFrame reaches -1: from alpha 0 over 10 frames,
				// ten updates of +0.1 reach 1, and an eleventh update ends the loop.
				SetFada(1f,FADE_FRAME);
				while (IsFada() == true)
				{
					UpdateFada();
					yield return null;
				}
			}
			lwfParts.movieClass.Stop(lwfParts);

			// 非表示Off
			lwfParts.gameObject.SetActive(false);
			prev = lwfParts;
		}

		// コールバック呼び出し
		if (m_callback != null) m_callback();

		// 直前のムービーを削除
		if (prev != null)
		{
			GameObject.Destroy(prev.gameObject);
		}

		// 終了
		GameObject.Destroy(gameObject);

		// また解放してから復帰させる
		GlobalObject.Disk.TextureCacheClear();	// キャッシュは何か新しく読み込むわけではないので初めから破棄して空きを確保は問題ない
		Resources.UnloadUnusedAssets();

		// グローバルメニューを復帰
		Singleton<SceneManager>.instance.enableBackground();

		if( _prevEnableGobalMenu == true )
		{
			Singleton<SceneManager>.instance.enableGlobalMenu();
		}

		// 背後のシーンを復帰
		if( currentScene != null ) currentScene.SetActive( true ) ;

		// Emptied so MovieListCount reads zero afterwards.
		m_movies.Clear();

		//フェードにに専用のコールバックがある場合
		if (m_bFade == true)
		{
			// Called only for faded playback, after the scene is restored and while the black
			// overlay is still shown; the overlay is hidden right after.
			if (m_callbackFadeEnd != null) m_callbackFadeEnd ();

			//処理
			m_FadeObject.gameObject.SetActive(false);
		}

		if (_prevEnableHardKey == true)
		{
			Singleton<SceneManager>.instance.EnableHardKey();
		}

		playing = false;
	}

	/// <returns>
	/// The new story movie.
	/// </returns>
	public bool isNewStoryMovie()
	{
		return _newStoryMovieAdded;
	}

	/// <summary>
	/// With no story movie queued, the cancel callback runs at once. Otherwise a confirm popup is
	/// shown: one button changes to the story scene with arguments 0 and the stored card id, and
	/// the other runs the cancel callback.
	/// </summary>
	public void showStoryPopup( bool dontStack = false, System.Action cancelCallback = null )
	{
		if( _newStoryMovieAdded == false )
		{
			if( cancelCallback != null ) cancelCallback() ;
			return ;
		}

		GetText _getText = new GetText( "ui_combine" ) ;

		// ストーリー再生をするかどうか確認ポップアップ出すよ
		Singleton<PopupManager>.instance.showPopup(
			_getText[ "MESSAGE_COMFIRM_PLAY_STORY" ].ToString(null),
			Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT,
			string.Empty,
			( string button_name, PopupParts popup ) =>
			{
				Singleton<PopupManager>.instance.hidePopup() ;
				Singleton<SceneManager>.instance.changeScene( "story", new object[2] { 0, card_id }, dontStack, false, false ) ;
			},
			( string button_name, PopupParts popup ) =>
			{
				Singleton<PopupManager>.instance.hidePopup() ;
				if( cancelCallback != null ) cancelCallback() ;
			}
		);
	}



	/// <summary>
	/// フェード値を変更
	/// 0は透明　1は真っ暗
	/// </summary>
	/// <param name="alpha">
	/// 変更後のフェード値　0から1までしか入らない
	/// </param>
	/// <param name="frame">
	/// 変更にかかるフレーム
	/// </param>
	void SetFada(float alpha, int frame)
	{
		//処理
		if (m_FadeObject == null)
			return;
		
		// The target is clamped to the range 0 to 1 before it is stored.
		if (alpha < 0f)
		{
			alpha = 0f;
		} 
		if (alpha > 1f)
		{
			alpha = 1f;  
		}
		
		//処理		
		m_fFadeAlphaNext = alpha;
		
		//処理		
		if (frame <= 0)
		{
			// One frame makes the UpdateFada call below count down to 0 and snap straight to the
			// target.
			m_iFadeFrame = 1;
			UpdateFada();			
		} else {
			m_iFadeFrame = frame;
			// The step is taken from the current alpha; for example, going from 1 to 0 over 10
			// frames gives -0.1 per update.
			m_fFadeAlphaAdd = (alpha - m_fFadeAlphaCurr) / (float)frame;
		}
	}

	/// <summary>
	/// フェードの毎フレームの更新処理
	/// </summary>
	void UpdateFada()
	{
		//処理
		if (m_FadeObject == null)
			return;
		
		//処理
		if (m_iFadeFrame >= 0)
		{
			// The update that brings the counter to 0 or below sets the exact target, so float
			// drift from repeated additions does not remain. The counter then falls to -1 on the
			// next update, which ends the fade.
			if ((--m_iFadeFrame) <= 0)
			{
				m_fFadeAlphaCurr = m_fFadeAlphaNext;
			} else {
				m_fFadeAlphaCurr = m_fFadeAlphaCurr + m_fFadeAlphaAdd;
				// Clamped so float overshoot cannot leave the range 0 to 1.
				if (m_fFadeAlphaCurr < 0f) { m_fFadeAlphaCurr = 0f; }
				if (m_fFadeAlphaCurr > 1f) { m_fFadeAlphaCurr = 1f; }
			}
			
			//処理
			Color fadeColor = new Color(0,0,0,m_fFadeAlphaCurr);
			m_FadeObject.SetColor(fadeColor);		
		}
	}

	/// <summary>
	/// フェード中なのかかえす
	/// </summary>
	/// <returns>
	/// フェード中ならtrue
	/// </returns>
	bool IsFada()
	{
		//処理
		return (m_iFadeFrame >= 0);
	}

	private void OnDestroy()
	{
		// The overlay was created as a separate root object, not a child of the chainer, so it has
		// to be destroyed here.
		if( m_FadeObject != null )
		{
			GameObject.Destroy( m_FadeObject.gameObject );
			m_FadeObject = null ;
		}
	}
}

/**
*	ムービー再生用部品
**/
public class MovieLWFParts : LWFParts {

	public AbstractMovie movieClass ;
	
	/// <summary>
	/// Set by GotoNextMovie and not cleared anywhere in this class.
	/// </summary>
	private bool m_gotoNext = false ;

	public MovieLWFParts() { }

	public void GotoNextMovie()
	{
		m_gotoNext = true ;
	}

	/// <summary>
	/// Returns true when GotoNextMovie was called, or when the movie class has neither named nor
	/// default handlers.
	/// </summary>
	public bool IsGotoNext()
	{
		//自動遷移でなくてEventの登録がないなら、自動化する
		if (m_gotoNext == false && movieClass.RegistryEvent() == false)
			return true;

		return m_gotoNext ;
	}

	public void CallEventHandler(UIEvent.Kind evKind, Vector2 pos)
	{
		// A tap outside any LWF button is dispatched under the empty name.
		string name = "" ;
		LWF.Button button = getButton( pos ) ;
		if( button != null ) name = button.name ;
			
		UIEvent ev = UIEvent.create( evKind, this, null ) ;
		movieClass.CallEvent( name, ev, this ) ;
	}

	/// <summary>
	/// Finger input is ignored; only single taps and long presses are forwarded to the movie class.
	/// </summary>
	override public void onFinger(Vector2 pos)
	{        
	}
	
	override public bool onSingleTap(Vector2 pos)
	{
		CallEventHandler(UIEvent.Kind.singleTap, pos) ;
		return true ;
	}
	
	override public bool onLongPress(Vector2 pos)
	{
		CallEventHandler(UIEvent.Kind.longPress, pos) ;
		return true ;
	}
	
	override public void startInit()
	{
	}
}
