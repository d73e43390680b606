/*
 * Drives one character's animated figure and its floating damage number in a battle scene by
 * switching frames of nested LWF movies and tweening their holder objects with iTween. Most pose
 * methods follow one pattern: stop the main "chibiMC" movie on a pose frame, force the LWF to
 * execute, then start a nested effect movie inside that frame. Move and the Walk/Run wrappers
 * tween the figure, and when the tween ends they call the matching idle, tired or dead pose method
 * back by name. HP is clamped to the maximum set by setPlayerInfo and drawn as a bar.
 * ShowDamageNum fills digit textures on the damage part, and EffectDamageNum animates it, then
 * resets and hides it through tween callbacks.
 */
using UnityEngine;

public class GvgChibiCharaController : MonoBehaviour
{
    public LWFParts chibichara; // ちびキャラのLWFパーツ
    public LWFParts damage; // ダメージ表記パーツ

	/// <summary>
	/// Blank image placed into digit slots that should show nothing, such as leading zeros of the
	/// bonus number or unused places in EffectSupport and EffectPopularity.
	/// </summary>
	const string _transImagePath = "Images/1x1transparent";
    const string DownBonusPlusImagePath = "LWF/gvgBattle/images/_downBonusNum_plus";
    /// <summary>
    /// The {0} placeholder takes one digit, so digit 7 gives the path ending in "_7_blue";
    /// GetDamageNumImgPath fills it.
    /// </summary>
    const string DamageNumImgPathBase = "LWF/gvgBattle/images/_{0}_blue";
    /// <summary>
    /// Same scheme as DamageNumImgPathBase but for the down-bonus digits, filled by
    /// GetBonusDamageNumImgPath.
    /// </summary>
    const string BonusDamageNumImgPathBase = "LWF/gvgBattle/images/_{0}_downBonusNum";
    /// <summary>
    /// EffectUp and EffectDown append the integer value of a ParamType here, so Vit (2) gives
    /// "Images/ParamType/Small/2".
    /// </summary>
    const string PARAM_IMG_DIR = "Images/ParamType/Small/";

	/// <summary>
	/// Assigned by SetCharactorID, where it supplies the figure's texture path; no other method
	/// here reads it.
	/// </summary>
	private MCharactor charactor;
	private int _currentHp = 0;
	/// <summary>
	/// Upper bound used by AdjustHp. It stays 0 until setPlayerInfo runs, so every SetHp before
	/// that stores 0.
	/// </summary>
	private int _maxHp = 0;
	public int CurrentHp {
		get{return _currentHp;}
	}
	/// <summary>
	/// World position of the damage part when the component wakes, restored by
	/// OnCompleteMoveDamageNum after every EffectDamageNum flight.
	/// </summary>
	private Vector3 damageDefaultPos;
	private void Awake(){
		// Read before any tween has moved the object, so it records the resting place set up in
		// the scene.
		damageDefaultPos = damage.gameObject.transform.position;
	}
	public void SetCharactorID(int charactor_id){
		// Looks the character up by id and swaps the "chibi_base_tex" texture of the figure to
		// that character's image, so it must run before the figure is shown with the right look.
		charactor = MCharactor.Get(charactor_id);

		chibichara.SetTexture("chibi_base_tex", charactor.GetChibiCharaLWFImagePath(), null);
	}

    // ちびキャラ表示ON/OFF
    public void SetVisible(bool isVisible)
    {
        // Hides or shows only the main figure movie; the HP gauge, player circle and damage number
        // have their own visibility setters.
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.SetVisible(isVisible);
    }
    // ちびキャラ 「待ち」状態
	//status: init default value is GvgChibiCharaController.Status.Idle
    public void Idle(bool tiltLeft, Status status = Status.Idle)
    {
        // Chooses one of six private pose methods from status and facing; a Status value outside
        // the three named ones leaves the figure unchanged.
        switch (status)
        {
            case Status.Idle:
                {
                    if (tiltLeft)
                    {
                        IdleLeft();
                    }
                    else
                    {
                        IdleRight();
                    }

                    break;
                }
            case Status.Tired:
                {
                    if (tiltLeft)
                    {
                        TiredLeft();
                    }
                    else
                    {
                        TiredRight();
                    }
                    break;
                }
            case Status.Dead:
                {
                    if (tiltLeft)
                    {
                        DeadLeft();
                    }
                    else
                    {
                        DeadRight();
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
    // ちびキャラ 「移動」状態
	//status: init default value is GvgChibiCharaController.Status.Idle
	public void Move(Vector3 toPos, float duration, bool tiltLeft, Status status = Status.Idle, bool isLocal = false)
    {
		string initName = string.Empty;
		string runNamePart1 = string.Empty;
		string runNamePart2 = string.Empty;

		// The translate object is a holder found through TweenAnimationDetector; SetZ and
		// Move(Vector3) move this same object, so their changes and this tween all act on one
		// transform.
		GameObject moveObj = TweenAnimationDetector.getTweenAnimationDetector(chibichara.gameObject).getTranslateObject();

		// The status only chooses which pose is restored when the tween ends; the walking or
		// running frame is set by the caller beforehand.
		switch (status)
        {
            case Status.Idle:
                {
					runNamePart1 = "Idle";
                    break;
                }
            case Status.Tired:
                {
					runNamePart1 = "Tired";
                    break;
                }
            case Status.Dead:
                {
					runNamePart1 = "Dead";
                    break;
                }
            default:
                {
					// Unlike Idle, an unknown status here still falls back to the idle pose, so a
					// finished move always ends in a named pose.
					runNamePart1 = "Idle";
                    break;
                }
        }

        if (tiltLeft)
        {
			runNamePart2 = "Left";
        }
        else
        {
			runNamePart2 = "Right";
        }

		// For example Tired with tiltLeft false gives "TiredRight". iTween calls this name on the
		// gameObject at the end, so the six pose methods must keep exactly these names.
		initName = runNamePart1 + runNamePart2;

		// The object is placed at the destination first and iTween.MoveFrom then animates it from
		// the old position back to the destination; now records the old position in the same space
		// that isLocal selects.
		Vector3 now;
		if(isLocal){
			now = moveObj.transform.localPosition;
			moveObj.transform.localPosition = toPos;
		}else{
			now = moveObj.transform.position;
			moveObj.transform.position = toPos;
		}

        // "islocal" is passed so iTween reads the x, y and z values in the same space that the
        // position was read and written in above.
        iTween.MoveFrom(
            moveObj,
            iTween.Hash(
                "x", now.x,
                "y", now.y,
                "z", now.z,
                "time", duration,
                "EaseType", iTween.EaseType.linear,
				"oncomplete", initName,
				"oncompletetarget", gameObject,
				"islocal", isLocal
                )
            );


    }

	public void Move(Vector3 toPos)
	{
		GameObject moveObj = TweenAnimationDetector.getTweenAnimationDetector(chibichara.gameObject).getTranslateObject();

        // Stops every iTween running on the holder, so an unfinished move does not keep animating
        // after the position is set directly.
        iTween.Stop(moveObj);

		moveObj.transform.position = toPos;


	}

	// ちびキャラ 拡大縮小
	public void Scale(float scale, float duration)
	{
		GameObject scaleObject = TweenAnimationDetector.getTweenAnimationDetector(chibichara.gameObject).getScaleObject();

		// Only x and y are tweened; the holder's z scale keeps whatever value it had.
		iTween.ScaleTo(
			scaleObject,
			iTween.Hash(
				"x", scale,
				"y", scale,
				"time", duration,
				"EaseType", iTween.EaseType.linear
				)
			);
	}
	public void Scale(float scale){
		GameObject scaleObject = TweenAnimationDetector.getTweenAnimationDetector(chibichara.gameObject).getScaleObject();
		// Sets all three axes at once with no tween, for example Scale(0.5f) halves the figure
		// immediately.
		scaleObject.transform.localScale = new Vector3(scale, scale, scale);
	}
	public void SetZ(float z){
		GameObject moveObj = TweenAnimationDetector.getTweenAnimationDetector(chibichara.gameObject).getTranslateObject();
		
		// Works in world space and keeps x and y, so it changes draw depth without moving the
		// figure across the screen.
		Vector3 pos = moveObj.transform.position;
		pos.z = z;
		moveObj.transform.position = pos;
	}

    // ちびキャラ 左 傾き「通常」
    public void TiltLeft()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.GotoAndStop("tilt_normalL");
    }

    // ちびキャラ 右 傾き「通常」
    public void TiltRight()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.GotoAndStop("tilt_normalR");
    }

    // ちびキャラ 左 「待ち」状態
    public void IdleLeft()
    {
        // Pose pattern used throughout: stop chibiMC on the pose frame, run ForceExec so the frame
        // change takes effect now, then look up "gvgMC" in that frame and play its "animStart"
        // label.
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("idlingL");

        // Without this execution step, the nested movie looked up next could belong to the frame
        // that was showing before.
        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }

    // ちびキャラ 右 「待ち」状態
    public void IdleRight()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("idlingR");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }

    // ちびキャラ 左 「疲れ」状態
    private void TiredLeft()
    {
        // Private, yet still reached from Move because iTween's oncomplete invokes methods by name
        // rather than through the access rules.
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("tiredL");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }

    // ちびキャラ 右 「疲れ」状態
    private void TiredRight()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("tiredR");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }

    // ちびキャラ 左 「力尽き」状態
    private void DeadLeft()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("deadL");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }

    // ちびキャラ 右 「力尽き」状態
    private void DeadRight()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("deadR");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }

    // ちびキャラ 左移動
    public void WalkLeft(Vector3 toPos, float duration, bool tiltLeft, Status status = Status.Idle, bool isLocal = false)
    {
        // Shows the walking frame for the length of the tween; Move's completion callback then
        // replaces it with the pose chosen by status and tiltLeft.
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("walkingL");
        Move(toPos, duration, tiltLeft, status, isLocal);
    }

    // ちびキャラ 右移動
    public void WalkRight(Vector3 toPos, float duration, bool tiltLeft, Status status = Status.Idle, bool isLocal = false)
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("walkingR");
        Move(toPos, duration, tiltLeft, status, isLocal);
    }

    // ちびキャラ 左 走行
    public void RunLeft(Vector3 toPos, float duration, bool tiltLeft, Status status = Status.Idle, bool isLocal = false)
    {
        // Same flow as the walk methods with the running frame; duration alone sets the speed, so
        // a short duration over a long distance moves faster.
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("runningL");
        Move(toPos, duration, tiltLeft, status, isLocal);
    }

    // ちびキャラ 右 走行
    public void RunRight(Vector3 toPos, float duration, bool tiltLeft, Status status = Status.Idle, bool isLocal = false)
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("runningR");
		Move(toPos, duration, tiltLeft, status, isLocal);
    }

    // ちびキャラ 開始演出
    public void Appear()
    {
        // Uses the dedicated "appearMC" movie instead of gvgMC, but keeps the same stop, execute,
        // then play order.
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.GotoAndStop("appear");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie appearMC = chibichara.lwfSearchMovieInstance("appearMC");
        appearMC.GotoAndPlay("animStart");
    }

    // ちびキャラ 終了演出
    public void Disappear()
    {
        // Mirror of Appear, playing the nested "disappearMC" movie from its "animStart" label.
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.GotoAndStop("disappear");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie disappearMC = chibichara.lwfSearchMovieInstance("disappearMC");
        disappearMC.GotoAndPlay("animStart");
    }

    // アピール 通常
    public void Appeal()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        // The appeal variants differ only in the frame suffix: 0 here, 3 for AppealVit, 2 for
        // AppealInt and 1 for AppealChr.
        mainMC.GotoAndStop("normalAppeal0");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }
    public void AppealVit()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("normalAppeal3");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }
    public void AppealInt()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("normalAppeal2");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }
    public void AppealChr()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("normalAppeal1");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }

    // アピール アシスト
    public void AppealSpecialVit()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        // Special appeals use "specialAppeal" frames with the same suffixes as the normal appeals,
        // 3, 2 and 1 for Vit, Int and Chr.
        mainMC.GotoAndStop("specialAppeal3");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }
    public void AppealSpecialInt()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("specialAppeal2");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }
    public void AppealSpecialChr()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("specialAppeal1");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }

    // アピール 自動WIN時
    public void AppealCheerAppear()
    {
        // The four cheer methods share the "supportAppeal" frame and differ only in the gvgMC
        // label: "appear", "animStart", "animStartSP" and "disappear".
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("supportAppeal");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("appear");
    }
    public void AppealCheer()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("supportAppeal");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }
    public void AppealCheerRare()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("supportAppeal");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStartSP");      // 黄色系バリエーション
    }
    public void AppealCheerDisappear()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("supportAppeal");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("disappear");
    }

    // アピール 全員ダンス
    public void AllDance()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("sp_teamDance");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart");
    }

    // ゴンドラ1 降りて、アピールアクションして、上がる
    public void DownGondola()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        // The four gondola and wire methods all use the "sp" frame and pick the sequence by label:
        // "start1", "continueStart1", "start2" or "continueStart2".
        mainMC.GotoAndStop("sp");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("start1");
    }
    // ゴンドラ1 アピールアクションして、上がる
    public void AppealGondola()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("sp");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("continueStart1");
    }

    // ゴンドラ2 アピールアクション（マイペース）
    public void AppealWireAction()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("sp");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("start2");
    }

    // ゴンドラ2 戻る（マイペース）
    public void ReturnWireAction()
    {
        LWF.Movie mainMC = chibichara.lwfSearchMovieInstance("chibiMC");
        mainMC.GotoAndStop("sp");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("continueStart2");
    }

    // ウインク左
    public void WinkLeft()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        // The wink is played on the face movie found inside the tilted frame, so the tilt frame
        // must be set and executed first.
        chibiMC.GotoAndStop("tilt_normalL");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie face_tiltLMC = chibichara.lwfSearchMovieInstance("face_tiltLMC");
        face_tiltLMC.GotoAndPlay("wink");
    }

    // ウインク右
    public void WinkRight()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.GotoAndStop("tilt_normalR");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie face_tiltRMC = chibichara.lwfSearchMovieInstance("face_tiltRMC");
        face_tiltRMC.GotoAndPlay("wink");
    }

    // ジャンプ
    public void Jumping()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        // The jump sequence lives in its own nested "jumpingMC1" movie rather than in gvgMC.
        chibiMC.GotoAndStop("jumping1");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie jumpingMC1 = chibichara.lwfSearchMovieInstance("jumpingMC1");
        jumpingMC1.GotoAndPlay("animStart");
    }

    // 回転ジャンプ
    public void SpinAndJumpinng()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.GotoAndStop("spinAndJumping");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie spinAndJumpingMC = chibichara.lwfSearchMovieInstance("spinAndJumpingMC");
        spinAndJumpingMC.GotoAndPlay("animStart");
    }

    // HP変動時
    // HPBar 表示ON/OFF
    public void SetHpBarVisible(bool isVisible)
    {
        // Controls only the gauge movie that SetHp draws into; HP values keep updating while it is
        // hidden.
        LWF.Movie gaugeMC = chibichara.lwfSearchMovieInstance("gaugeMC");
        gaugeMC.SetVisible(isVisible);
    }

    // HP値の直接指定
    public void setPlayerInfo(GvgPlayerInfo playerInfo)
    {
        // The maximum is stored before SetHp so the new current value is clamped against this
        // player's maximum and not the previous one.
        _maxHp = playerInfo.MaxHp;

        SetHp(playerInfo.CurrentHp);
    }
    public void SetHp(int hp)
    {

        // Example with a maximum of 100: SetHp(-5) stores 0, SetHp(130) stores 100 and SetHp(40)
        // stores 40.
        _currentHp = AdjustHp(hp);

        // Draws the stored value against _maxHp on the "gauge" bar of the figure.
        chibichara.SetBar("gauge", _currentHp, _maxHp);
    }
    
	public void SetAdditionalHp(int addHp)
	{
		// Takes a signed change, so damage is passed as a negative number; with 80 of 100, adding
		// -30 gives 50 and adding 40 gives 100 after clamping.
		SetHp(_currentHp + addHp);
	}

	private int AdjustHp(int hp)
	{
		// The lower limit is checked before the upper one, so with _maxHp at 0 any input ends as
		// 0.
		int returnValue = hp;
		
		// 0 ～ MAX の間に丸める
		if (hp < 0)
		{
			returnValue = 0;
		}
		
		if (hp > _maxHp)
		{
			returnValue = _maxHp;
		}
		return returnValue;
	}

    // ちびキャラ びっくり ダメージ
    public void SurpriseLeft()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        // The surprise and damage methods share the damage frames and differ only in the gvgMC
        // label, "animStart1" here and "animStart2" in DamageLeft and DamageRight.
        chibiMC.GotoAndStop("damageL");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart1");
    }

    public void SurpriseRight()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.GotoAndStop("damageR");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart1");
    }

    // ちびキャラ HP被ダメージ 左
    public void DamageLeft()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.GotoAndStop("damageL");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart2");
    }

    // ちびキャラ HP被ダメージ 右
    public void DamageRight()
    {
        LWF.Movie chibiMC = chibichara.lwfSearchMovieInstance("chibiMC");
        chibiMC.GotoAndStop("damageR");

        chibichara.lwfObject.lwf.ForceExec();

        LWF.Movie effect = chibichara.lwfSearchMovieInstance("gvgMC");
        effect.GotoAndPlay("animStart2");
    }

    // ダメージ数値表示 演出
    // ダメージ数値 表示ON/OFF
    public void SetDamageNumVisible(bool isVisible)
    {
        // Hides or shows the whole damage number movie; OnCompleteScaleDamageNum calls this with
        // false when the number's animation ends.
        LWF.Movie damageMC = damage.lwfSearchMovieInstance("damageMC");
        damageMC.SetVisible(isVisible);
    }
    // ダメージ数値 表示切替
    public void ShowDamageNum(int damageNum, bool isCritical, bool isDown, int downBonusNum)
    {
        // 表示桁数取得
        int nDigitLX0 = (int)(damageNum / 100000 % 10);     // 左から1番目
        // Splits damageNum into six decimal places, leftmost first. For 1234 the places are 0, 0,
        // 1, 2, 3, 4, and only the lowest six digits of a larger value fit.
        int nDigitLX1 = (int)(damageNum / 10000 % 10);      // 左から2番目
        int nDigitLX2 = (int)(damageNum / 1000 % 10);       // 左から3番目
        int nDigitLX3 = (int)(damageNum / 100 % 10);        // 左から4番目
        int nDigitLX4 = (int)(damageNum / 10 % 10);         // 左から5番目
        int nDigitLX5 = (int)(damageNum / 1 % 10);          // 左から6番目

        // 数値画像のパスを取得
        string psNumImgPathLX0 = GetDamageNumImgPath(nDigitLX0);
        // All six damage slots always receive a digit image, leading zeros included; the animation
        // label chosen below by digit count decides how many places are seen.
        string psNumImgPathLX1 = GetDamageNumImgPath(nDigitLX1);
        string psNumImgPathLX2 = GetDamageNumImgPath(nDigitLX2);
        string psNumImgPathLX3 = GetDamageNumImgPath(nDigitLX3);
        string psNumImgPathLX4 = GetDamageNumImgPath(nDigitLX4);
        string psNumImgPathLX5 = GetDamageNumImgPath(nDigitLX5);

        // トータルダメージ数値 テクスチャ切り替え
        damage.SetTexture("_0_damage", psNumImgPathLX0);    // アニメーションの大枠は最初から置いておく
        damage.SetTexture("_1_damage", psNumImgPathLX1);
        damage.SetTexture("_2_damage", psNumImgPathLX2);
        damage.SetTexture("_3_damage", psNumImgPathLX3);
        damage.SetTexture("_4_damage", psNumImgPathLX4);
        damage.SetTexture("_5_damage", psNumImgPathLX5);

        // 表示桁数取得
        int nDownBonusDigitLX0 = (int)(downBonusNum / 100000 % 10);     // 左から1番目
        // The bonus number is split the same way into six places, leftmost first.
        int nDownBonusDigitLX1 = (int)(downBonusNum / 10000 % 10);      // 左から2番目
        int nDownBonusDigitLX2 = (int)(downBonusNum / 1000 % 10);       // 左から3番目
        int nDownBonusDigitLX3 = (int)(downBonusNum / 100 % 10);        // 左から4番目
        int nDownBonusDigitLX4 = (int)(downBonusNum / 10 % 10);         // 左から5番目
        int nDownBonusDigitLX5 = (int)(downBonusNum / 1 % 10);          // 左から6番目

        // 数値画像のパスを取得
        string psDownBonusNumImgPathLX0 = GetBonusDamageNumImgPath(nDownBonusDigitLX0);
        string psDownBonusNumImgPathLX1 = GetBonusDamageNumImgPath(nDownBonusDigitLX1);
        string psDownBonusNumImgPathLX2 = GetBonusDamageNumImgPath(nDownBonusDigitLX2);
        string psDownBonusNumImgPathLX3 = GetBonusDamageNumImgPath(nDownBonusDigitLX3);
        string psDownBonusNumImgPathLX4 = GetBonusDamageNumImgPath(nDownBonusDigitLX4);
        string psDownBonusNumImgPathLX5 = GetBonusDamageNumImgPath(nDownBonusDigitLX5);

        // ダメージ 加算分数値 ”＋”記号 テクスチャ切り替え
        // とりあえず初期値で透明を貼っておく。
        damage.SetTexture("_downBonusNum_plus", _transImagePath);
        // 加算分数値数値 テクスチャ切り替え
        damage.SetTexture("_0_downBonusNum", downBonusNum >= 100000 ? psDownBonusNumImgPathLX0 : _transImagePath);    // アニメーションの大枠は最初から置いておく
        // Each leading place is blanked until the value reaches it, so for 250 the slots from left
        // to right hold blank, blank, blank, 2, 5, 0; the units slot always shows a digit, even
        // for 0.
        damage.SetTexture("_1_downBonusNum", downBonusNum >= 10000 ? psDownBonusNumImgPathLX1 : _transImagePath);
        damage.SetTexture("_2_downBonusNum", downBonusNum >= 1000 ? psDownBonusNumImgPathLX2 : _transImagePath);
        damage.SetTexture("_3_downBonusNum", downBonusNum >= 100 ? psDownBonusNumImgPathLX3 : _transImagePath);
        damage.SetTexture("_4_downBonusNum", downBonusNum >= 10 ? psDownBonusNumImgPathLX4 : _transImagePath);
        damage.SetTexture("_5_downBonusNum", psDownBonusNumImgPathLX5);

        // 加算分の数値の桁数。桁数が小さければ大きいほど、”＋”を遠くへ配置する。初期位置は「9999」の範囲を表示する車番に設定しておく。
        int nDownBonusDigit = (downBonusNum.ToString()).Length;
        int nDownBonusDigitPlusPosition = 5 - nDownBonusDigit;
        // 負の値になっていたら、プレフアブの表示位置が最大になる場合を設定しておく。
        if (nDownBonusDigitPlusPosition <= -1)
        {
            // A six-digit bonus gives -1, and because no digit slot is free the sign goes into its
            // dedicated "_downBonusNum_plus" slot instead.
            damage.SetTexture("_downBonusNum_plus", DownBonusPlusImagePath);
        }
        else
        {
            damage.SetTexture("_" + nDownBonusDigitPlusPosition + "_downBonusNum", DownBonusPlusImagePath);
        }

        // Made visible before the animation starts so the first frames are not hidden.
        SetDamageNumVisible(true);

        // ダメージ数値表示のアニメーションを再生
        int nDamageNumTotalDigit = damageNum.ToString().Length;          // 数値の総数。桁数でアニメーション分け
        LWF.Movie damageMC = damage.lwfSearchMovieInstance("damageMC");
        string psDamageNumPlayNameBase = "start{0}digit";
        string psDamageNumPlayName = string.Format(psDamageNumPlayNameBase, nDamageNumTotalDigit);
        damageMC.GotoAndPlay(psDamageNumPlayName);

        // すぐテクスチャ反映されないので、ここで反映させる
        damage.ForceExec();

        // CRITICAL表示切替
        bool isCriticalShow = false;
        bool isDownShow = false;
        // Critical takes priority: when both flags are true only the critical mark is shown, and
        // the down mark stays hidden.
        if (isCritical == true)
        {
            isCriticalShow = true;
            isDownShow = false;
        }
        else if (isDown == true)
        {
            isCriticalShow = false;
            isDownShow = true;
        }
        else
        {
            isCriticalShow = false;
            isDownShow = false;
        }
		
        damageMC = damage.lwfSearchMovieInstance("criticalMC");
        damageMC.SetVisible(isCriticalShow);

        // Down表示切替
        damageMC = damage.lwfSearchMovieInstance("downMC");
        damageMC.SetVisible(isDownShow);

        // Down加算分表示切替
        damageMC = damage.lwfSearchMovieInstance("downBonusMC");
        // The bonus number appears only with the down mark and only when the bonus is above 0, so
        // a bonus of 0 is never shown.
        damageMC.SetVisible(isDownShow && (downBonusNum > 0) ? true : false);
    }

    // 1桁分の数値を奇数すると、画像パスを返却する
    private string GetDamageNumImgPath(int num)
    {
        return string.Format(DamageNumImgPathBase, num);
    }

    // Down時、加算ダメージ数値の桁数の数値を描写するために、
    // 1桁分の数値を奇数すると、画像パスを返却する
    private string GetBonusDamageNumImgPath(int num)
    {
        return string.Format(BonusDamageNumImgPathBase, num);
    }

    // ダメージ数値 演出
    public void EffectDamageNum(Vector3 toPos, float duration)
    {
        // Plays the "effStart" label and at the same time flies and shrinks the number over the
        // same duration; each tween has its own completion callback.
        LWF.Movie damageMC = damage.lwfSearchMovieInstance("damageMC");
        damageMC.GotoAndPlay("effStart");

        GameObject moveObj = TweenAnimationDetector.getTweenAnimationDetector(damage.gameObject).getTranslateObject();

        // Same move trick as Move: place the number at toPos, then MoveFrom animates it from where
        // it was back to toPos, here always in world space.
        Vector3 now = moveObj.transform.position;
        moveObj.transform.position = toPos;

        iTween.MoveFrom(
            moveObj,
            iTween.Hash(
                "x", now.x,
                "y", now.y,
                "z", now.z,
                "time", duration,
                "EaseType", iTween.EaseType.linear,
                "oncomplete", "OnCompleteMoveDamageNum",
                "oncompletetarget", gameObject
                )
            );

        GameObject scaleObject = TweenAnimationDetector.getTweenAnimationDetector(damage.gameObject).getScaleObject();
        Vector3 localScale = scaleObject.transform.localScale;
        // The scale is zeroed and ScaleFrom starts at the old scale, so the number shrinks from
        // its current size to nothing at toPos.
        scaleObject.transform.localScale = Vector3.zero;
        iTween.ScaleFrom(
            scaleObject,
            iTween.Hash(
                "x", localScale.x,
                "y", localScale.y,
                "z", localScale.z,
                "time", duration,
                "EaseType", iTween.EaseType.linear,
                "oncomplete", "OnCompleteScaleDamageNum",
                "oncompletetarget", gameObject
                )
            );
    }

    // ダメージ数値 演出完了時
    private void OnCompleteMoveDamageNum()
    {
        GameObject moveObj = TweenAnimationDetector.getTweenAnimationDetector(damage.gameObject).getTranslateObject();
        // Returns the number to the resting position captured in Awake so the next EffectDamageNum
        // starts from the same place.
        moveObj.transform.position = damageDefaultPos;
    }
    private void OnCompleteScaleDamageNum()
    {
        GameObject scaleObject = TweenAnimationDetector.getTweenAnimationDetector(damage.gameObject).getScaleObject();
        // Restores a unit scale, not the scale the number had before the effect, then hides the
        // number until it is shown again.
        scaleObject.transform.localScale = Vector3.one;

        SetDamageNumVisible(false);
    }

    // ステータスUP演出 (ダメージ数値 演出の代わり)
    public void EffectUp(ParamType type)
    {
        string psPath = (PARAM_IMG_DIR) + (int)type;
        
        // Swaps the attribute icon before playing, for example Int (1) loads
        // "Images/ParamType/Small/1"; EffectDown does the same with "downEffect".
        chibichara.SetTexture("0_attributeImg", psPath);

        // ステータスUPアニメーションを再生
        LWF.Movie effectMC = chibichara.lwfSearchMovieInstance("effectMC");

        effectMC.GotoAndPlay("upEffect");
    }

    // ステータスDOWN演出
    public void EffectDown(ParamType type)
    {
        string psPath = (PARAM_IMG_DIR) + (int)type;

        chibichara.SetTexture("0_attributeImg", psPath);

        // ステータスDOWNアニメーションを再生
        LWF.Movie effectMC = chibichara.lwfSearchMovieInstance("effectMC");

        effectMC.GotoAndPlay("downEffect");
    }

    // 回復演出
    public void EffectHeal()
    {
        // 回復アニメーションを再生
        LWF.Movie effectMC = chibichara.lwfSearchMovieInstance("effectMC");

        // Only plays the heal label; no texture or HP value is changed here.
        effectMC.GotoAndPlay("healEffect");
    }

    // サポート成功演出
    public void EffectSupport(int upGp)
    {
        // サポート演出再生
        LWF.Movie effect = chibichara.lwfSearchMovieInstance("effectMC");

        effect.GotoAndPlay("supportEffect");

        // Executes the LWF right after the label change so the digit slots inside effectMC exist
        // before SetTexture targets them.
        chibichara.ForceExec();

        int upGpNum = upGp;
        // Clamped to 0 through 99999 because five digit slots are available.
        if (upGp > 99999)
        {
            upGpNum = 99999;
        }
        else if (upGp < 0)
        {
            upGpNum = 0;
        }

        // The digits are drawn left-aligned: the first nUpGpDigit slots take digits, and the rest
        // are blanked.
        int nUpGpDigit = (int)(upGpNum.ToString()).Length;    // char用の切り分け

        for (int nNum = 0; nNum <= 4; nNum++)
        {
            string psNumBase = string.Format("_{0}_upNum", nNum);

            if (nNum < nUpGpDigit)
            {
                // Picks the nNum-th digit from the left; for 305, slot 0 gives 305 / 100 = 3, slot
                // 1 gives 305 / 10 = 30 % 10 = 0, slot 2 gives 5, and slots 3 and 4 are blank.
                int nImgNum = (int)(upGpNum / Mathf.Pow(10, nUpGpDigit - nNum - 1)) % 10;
                string psPathBase = string.Format("LWF/gvgBattle/images/_{0}_upNum", nImgNum);

                // The texture change is limited to the effect movie so only the slots inside
                // effectMC are affected.
                chibichara.SetTexture(psNumBase, psPathBase, effect);
            }
            else
            {
                chibichara.SetTexture(psNumBase, _transImagePath, effect);
            }
        }
    }

    // 人気度UP演出
    public void EffectPopularity(int upPopularity)
    {
        LWF.Movie damageMC = damage.lwfSearchMovieInstance("damageMC");
        damageMC.GotoAndPlay("popularityStart");

        // すぐテクスチャ反映されないので、ここで反映させる
        damage.ForceExec();

        int upPopularityNum = upPopularity;
        // Clamped to 0 through 99 because two digit slots exist, so 150 is shown as 99.
        if (upPopularity > 99)
        {
            upPopularityNum = 99;
        }
        else if (upPopularity < 0)
        {
            upPopularityNum = 0;
        }

        int nUpPopularityDigit = (int)(upPopularityNum.ToString()).Length;    // char用の切り分け

        for (int nNum = 0; nNum <= 1; nNum++)
        {
            string psNumBase = string.Format("_{0}_upNum", nNum);
            if (nNum < nUpPopularityDigit)
            {
                // Same left-aligned digit selection as EffectSupport; for 7, slot 0 shows 7 and
                // slot 1 gets the blank image.
                int nImgNum = (int)(upPopularityNum / Mathf.Pow(10, nUpPopularityDigit - nNum - 1)) % 10;
                string psPathBase = string.Format("LWF/gvgBattle/images/_{0}_upNum", nImgNum);

                damage.SetTexture(psNumBase, psPathBase, damageMC);
            }
            else
            {
                // 二桁の時は、単純に二桁で予め用意しておいた表示位置を使っても、
                // 一桁の時に、二桁の表示位置を表示をすることになるので、
                // 修正をしました。
                damage.SetTexture(psNumBase, _transImagePath, damageMC);
            }
        }

        // Shown only after the digits are set; OnCompleteScaleDamageNum is the method in this
        // class that hides this movie again.
        damageMC.SetVisible(true);
    }

    // ご自分のプレイヤの足元付近に移動する丸表示
    public void SetPlayerCircleVisible(bool isVisible)
    {
        // Toggles the ring drawn under the figure, independent of the figure's own visibility.
        LWF.Movie playerCircleMC = chibichara.lwfSearchMovieInstance("playerCircleMC");
        playerCircleMC.SetVisible(isVisible);
    }

    // パフォーマンス低下表示ON/OFF
    public void SetPerformanceDownVisible(bool isVisible)
    {
        // Toggles the "performance_downMC" movie; the local variable name is reused from the
        // method above.
        LWF.Movie playerCircleMC = chibichara.lwfSearchMovieInstance("performance_downMC");
        playerCircleMC.SetVisible(isVisible);
    }

    // ステータスタイプ
    public enum ParamType
    {
        /// <summary>
        /// EffectUp and EffectDown use these numeric values directly as image file names in
        /// PARAM_IMG_DIR.
        /// </summary>
        Int = 1,
        Vit = 2,
        Chr = 3,
    }

    // 状態タイプ
    public enum Status
    {
        /// <summary>
        /// Idle and Move switch on these values; Status.Idle is the default argument everywhere it
        /// appears.
        /// </summary>
        Dead = 0,       // 力尽き
        Tired = 1,      // おつかれ
        Idle = 2,       // 待ち
    }
}
