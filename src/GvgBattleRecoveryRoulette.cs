/*
 * Shows a spinning roulette disk and turns the angle where the player stops it into a recovery
 * value handed to callback. setCharactorID loads the chibi texture and puts the frame, button and
 * disk back to their start state. show activates the object and runs startFrameInAnimation, which
 * slides the frame in and after 1 s calls onFrameInAnimationFinished to start the spin, the
 * looping sound and the touch button. Update turns the disk each frame until e_down_touchBT clears
 * the spin flags and starts startFinishedAnimatnion. That coroutine reads the band of the stop
 * angle, plays the chibi result, slides the frame back, calls callback and hides the object.
 */
using UnityEngine;
using System.Collections;

public class GvgBattleRecoveryRoulette: MonoBehaviour, UIReceiver
{
	/// <summary>
	/// Degrees per second: Update subtracts it times deltaTime from an
	/// angle wrapped to ±180, so one full turn takes 360/270 ≈ 1.33 s.
	/// </summary>
	private const float rotation_degree_sec = 270.0f;
	/// <summary>
	/// Receives 80, 20, 45, 35 or 50 from calcAPRecoveryPoint 0.9 s into the finish sequence; a
	/// null callback is skipped.
	/// </summary>
	public System.Action<int> callback;

	//Layout
	private Vector3 _baseRouletteFramePos;

	private float _totalFrame;
	private float _rotationDegree;
	private float _desideDegree;
	/// <summary>
	/// Update turns the disk only while this is true and _isStopBTTouched is false.
	/// </summary>
	private bool _isStartRotation;
	private bool _isStopBTTouched;

	//Sound
	public AudioClip _rouletteRotation;
	public AudioClip _rouletteSlowRotation;
	public AudioClip _rouletteStop;

	/// <summary>
	/// Stays -1 until playSE returns a channel; OnDisable and the tap handler pass it to
	/// SoundManager to stop the loop.
	/// </summary>
	private int _rouletteRotationChannel = -1;
	
	//Access
	public LWFParts _rouletteFrameLwf;
	public LWFParts _rouletteDiskLwf;
	public LWFParts _rouletteChibiCharaLwf;
	public LWFParts _rouletteCancelLwf;
	void Awake () {
		_baseRouletteFramePos = this._rouletteFrameLwf.gameObject.transform.position;
	}
	void Update () {
		if (_isStartRotation && _isStopBTTouched == false) {
			float addDegree = Time.deltaTime * rotation_degree_sec;
			// The angle decreases each frame; at 60 fps deltaTime is about 0.0167, so a step is
			// about 4.5°.
			_rotationDegree -= addDegree; 
			//正規化
			if (_rotationDegree > 180) {
				_rotationDegree -= 360.0f;
			}
			if (_rotationDegree < -180) {
				_rotationDegree += 360.0f;
			}
			_rouletteDiskLwf.transform.localEulerAngles = new Vector3 (0, 0, _rotationDegree);
		}
	}
	
	/// <summary>
	/// Runs when hide deactivates the object, so the rotation loop does not keep playing after the
	/// roulette closes.
	/// </summary>
	void OnDisable () {
		//ルーレット回っていたら音を消す
		AudioSource source = Singleton<SoundManager>.instance.getSEAudioSource (_rouletteRotationChannel);
		if (source != null && source.isPlaying) {
			Singleton<SoundManager>.instance.stopSE(_rouletteRotationChannel);
		}
	}

	////////////////////////////////
	public void show() {
		// The object must be active before StartCoroutine and before moveTo, which only tweens an
		// active object.
		this.gameObject.SetActive (true);
		// 開始演出アニメーション
		StartCoroutine ("startFrameInAnimation");
	}
	public void hide() {
		this.gameObject.SetActive (false);
	}
	public void setCharactorID(int charactor_id) {
		MCharactor charMaster = MCharactor.Get (charactor_id);
		_rouletteChibiCharaLwf.SetTexture("chibi_base_tex", charMaster.GetChibiCharaLWFImagePath(), null);
		// Puts the frame at its base position and clears the flags, then rewinds the frame and
		// chibi movies and sets the disk to no rotation.
		resetRoulette ();
		rouletteInit ();
	}
	public void resetRoulette () {
		//ルーレットを初期配置、値に戻す
		_rouletteFrameLwf.gameObject.transform.position = this._baseRouletteFramePos;
		// The touch button stays disabled until the spin starts in onFrameInAnimationFinished.
		_rouletteFrameLwf.SetEnableButtonMC ("touchMC", false, 1);

		LWF.Movie cancelMC = _rouletteCancelLwf.lwfSearchMovieInstance("cancelBtnMC");
		cancelMC.SetVisible (false);

		// _rotationDegree is not cleared here; onFrameInAnimationFinished sets it to 0 when
		// spinning starts.
		_isStartRotation = false;
		_isStopBTTouched = false;
		_totalFrame = 0.0f;
	}

	//////////////////////////////////////
	//Roulette	
	void rouletteInit ()
	{
		//フレーム
		LWF.Movie frameRootMC = _rouletteFrameLwf.lwfSearchMovieInstance ("rouletteFrameMC");
		frameRootMC.GotoAndStop (1);

		_rouletteFrameLwf.SetEnableButtonMC ("touchMC", false, 1);
		_rouletteDiskLwf.gameObject.transform.localRotation = Quaternion.identity;
		LWF.Movie chibiRootMC = _rouletteChibiCharaLwf.lwfSearchMovieInstance ("chibiMC");
		chibiRootMC.GotoAndStop("start1");
		_rouletteChibiCharaLwf.ForceExec ();
	}

	IEnumerator startFrameInAnimation() {
		// Slides in over 0.7 s; force is false, so an inactive frame is left where it is.
		this.moveTo(_rouletteFrameLwf.gameObject, new Vector3(0, 0, _baseRouletteFramePos.z) , iTween.EaseType.easeInOutQuad, false, 0.7f);

		// Keeps Update from turning the disk during the 1 s intro.
		_isStartRotation = false;
		_isStopBTTouched = false;

		LWF.Movie chibiRootMC = _rouletteChibiCharaLwf.lwfSearchMovieInstance ("chibiMC");
		chibiRootMC.GotoAndPlay ("start1");
		LWF.Movie chibiRuningMC = chibiRootMC.SearchMovieInstance ("runningLMC", true);
		chibiRuningMC.GotoAndPlay (1);
		LWF.Movie chibiRuningSubMC = chibiRuningMC.SearchMovieInstance ("runningLMCinMC", true);
		chibiRuningSubMC.GotoAndPlay (2);
		// The 1 s wait outlasts the 0.7 s slide, so spinning starts after the frame has arrived.
		yield return new WaitForSeconds (1.0f);
		onFrameInAnimationFinished ();
	}

	IEnumerator startFinishedAnimatnion () {
		int result = calcAPRecoveryPoint ();

		LWF.Movie chibiRootMC = _rouletteChibiCharaLwf.lwfSearchMovieInstance ("chibiMC");
		// Only the top band (80) plays "result2"; every other value plays "result1".
		if (result >= 80) {
			chibiRootMC.GotoAndPlay ("result2");
		}else {
			chibiRootMC.GotoAndPlay ("result1");
		}
		yield return new WaitForSeconds (0.9f);
		this.moveTo(_rouletteFrameLwf.gameObject, _baseRouletteFramePos , iTween.EaseType.easeInOutQuad, false, 0.7f);
		chibiRootMC.GotoAndPlay ("end");

		//演出が終わったらルーレットで決定した値をコールバック
		if (this.callback != null) {
			callback(result);
		}

		yield return new WaitForSeconds (1.0f);
		this.hide ();
	}

	void onFrameInAnimationFinished () {
		_isStartRotation = true;
		// The angle restarts at 0, which matches the identity rotation that rouletteInit gives the
		// disk.
		_rotationDegree = 0.0f;
		if (this._rouletteRotation != null) {
			_rouletteRotationChannel = Singleton<SoundManager>.instance.playSE(this._rouletteRotation, true, false);
		}
		LWF.Movie chibiRootMC = _rouletteChibiCharaLwf.lwfSearchMovieInstance ("chibiMC");
		chibiRootMC.GotoAndPlay ("start2");

		LWF.Movie cancelMC = _rouletteCancelLwf.lwfSearchMovieInstance("cancelBtnMC");
		cancelMC.SetVisible (true);

		// The button is enabled only once the disk is spinning.
		_rouletteFrameLwf.SetEnableButtonMC ("touchMC", true, 1);
	}
	void onDiskRotationFinished () {
		// 終了演出アニメーション
		StartCoroutine ("startFinishedAnimatnion");
	}
	/// <summary>
	/// Splits [-180, 180] into 45° sectors centred on 0, ±45, ±90, ±135 and 180, each pair of
	/// opposite signs giving the same value. For example, -50 is outside ±22.5 but inside ±67.5, so
	/// it returns 20. An angle exactly on a boundary such as 22.5 falls into the next band out.
	/// </summary>
	private int calcAPRecoveryPoint () {
		int ret = 0;
		if (-22.5f < _rotationDegree && _rotationDegree < 22.5f) {
			ret = 80;
		}else if (-67.5f < _rotationDegree && _rotationDegree < 67.5f) {
			ret = 20;
		}else if (-112.5f < _rotationDegree && _rotationDegree < 112.5f) {
			ret = 45;
		}else if (-157.5f < _rotationDegree && _rotationDegree < 157.5f) {
			ret = 35;
		}else {
			ret = 50;
		}

		return ret;	
	}

	/// <summary>
	/// Tweens an active object with iTween. An inactive object is snapped to pos only when force is
	/// true. Both calls in this class pass force false and no oncomplete.
	/// </summary>
	void moveTo( GameObject go , Vector3 pos , iTween.EaseType easeType = iTween.EaseType.easeInOutQuad ,bool force = true , double sec = 0.4 , string oncomplete = null ) {
		if( go.activeSelf ) {
			if( oncomplete == null ) {
				iTween.MoveTo(go, iTween.Hash(
					"easetype", easeType,
					"x", pos.x,
					"y", pos.y,
					"z", pos.z,
					"time", sec
				));
			}
			else {
				// iTween sends the oncomplete message to this roulette's GameObject, not to the
				// moved object.
				iTween.MoveTo(go, iTween.Hash(
					"easetype", easeType,
					"x", pos.x,
					"y", pos.y,
					"z", pos.z,
					"time", sec,
					"oncomplete", oncomplete,
					"oncompletetarget", this.gameObject
				));
			}
		}
		else {
			if( force ) {
				go.transform.position = pos;
			}
		}
	}
	
	private void e_down_touchBT(UIEvent ev)
	{
		// Acts only on the tap-down event; other phases of the touch are ignored.
		if (!ev.tapDownEventp ())
			return;
		// Clearing the spin flags freezes _rotationDegree, so calcAPRecoveryPoint reads the angle
		// at the moment of the tap.
		this._isStopBTTouched = true;
		_isStartRotation = false;
		
		Singleton<LWFManager> .instance.SetPushedButton ();
		//回っている音を消す
		Singleton<SoundManager>.instance.stopSE(_rouletteRotationChannel);
		
		_rouletteFrameLwf.SetEnableButtonMC("touchMC", false, 1);
		_totalFrame = 0;
		_desideDegree = this._rotationDegree;

		this.onDiskRotationFinished ();
	}
	
	public void UIReceiverReset()
	{
	}
	

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}
