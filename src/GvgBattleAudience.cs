/*
 * Drives one audience figure's LWF animation from enum values set on the component. Awake caches
 * the LWFParts, and Start uses it to set the main and sub light colours once, then calls
 * StartAnimation. StartAnimation shows the idle small jump, the chosen head and body frames, and
 * hidden lights. StartActiveAnimation plays the large jump and a light sequence when the requested
 * effect size reaches this figure's minimum, and 1.2 seconds later ResetAnimation returns the
 * figure to the idle state. Enum values double as frame numbers or label suffixes.
 */
using System.Collections;

using UnityEngine;

/// <summary>観客</summary>
public class GvgBattleAudience : MonoBehaviour
{
    //歓声アニメーションタイプ
    public enum eAnimationType
    {
        /// <summary>
        /// The value plus one is the suffix of the light label, "start1" to "start6".
        /// </summary>
        ANIM_TYPE01 = 0,
        ANIM_TYPE02,
        ANIM_TYPE03,
        ANIM_TYPE04,
        ANIM_TYPE05,
        ANIM_TYPE06,
    }

    //飛び跳ねるタイプ
    public enum eJumpType
    {
        /// <summary>
        /// The value plus one is the suffix of the jump labels "jump_s" (idle) and "jump_l"
        /// (active).
        /// </summary>
        JUMP_TYPE0 = 0,
        JUMP_TYPE1,
        JUMP_TYPE2,
    }

    //頭のタイプ
    public enum eHeadType
    {
        /// <summary>
        /// The value plus one is passed as the frame number of headMC.
        /// </summary>
        HEAD_TYPE01 = 0,
        HEAD_TYPE02,
        HEAD_TYPE03,
        HEAD_TYPE04,
        HEAD_TYPE05,
        HEAD_TYPE06,
    }

    //身体のタイプ
    public enum eBodyType
    {
        /// <summary>
        /// The value plus one is passed as the frame number of bodyMC.
        /// </summary>
        BODY_TYPE01 = 0,
        BODY_TYPE02,
        BODY_TYPE03,
        BODY_TYPE04,
        BODY_TYPE05,
        BODY_TYPE06,
    }

    //ライトカラータイプ
    public enum eLightColorType
    {
        /// <summary>
        /// Passed as-is as the frame number of the light movies, unlike head and body, which add
        /// one.
        /// </summary>
        COLOR_BLUE = 0,
        COLOR_PINK,
        COLOR_YELLOW,
        COLOR_GREEN,
        COLOR_PURPLE,
        COLOR_RED,
    }

    //エフェクト最少サイズ
    public enum eEffectSizeType
    {
        /// <summary>
        /// The threshold for StartActiveAnimation. With EFFECT_NONE (0), any effectSize of zero or
        /// more triggers the animation.
        /// </summary>
        EFFECT_NONE = 0,
        EFFECT_SMALL = 1,
        EFFECT_MIDIUM,
        EFFECT_BIG,
        EFFECT_SUPER_BIG,
    }

    //アニメーションタイプ
    public eAnimationType _animationType = eAnimationType.ANIM_TYPE01;

    //飛び跳ねるタイプ
    public eJumpType _jumpAnimationType = eJumpType.JUMP_TYPE0;

    //頭のタイプ
    public eHeadType _headType = eHeadType.HEAD_TYPE01;

    //身体のタイプ
    public eBodyType _bodyType = eBodyType.BODY_TYPE01;

    //LightカラータイプMAIN
    public eLightColorType _mainLightColorType = eLightColorType.COLOR_BLUE;

    //LightカラータイプSUB
    public eLightColorType _subLightColorType = eLightColorType.COLOR_BLUE;

    //エフェクト最少サイズ
    public eEffectSizeType _effectSizeType = eEffectSizeType.EFFECT_NONE;

    //LWFParts
    LWFParts _lwfParts = null;

    //初期化処理
    private void Awake()
	{
        // Start, StartActiveAnimation and ResetAnimation all use _lwfParts without a null check.
        if (_lwfParts == null)
        {
            //LWFPartsComponentを取る 
            _lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
    }
    
    /// <summary>初期化</summary>
	void Start()
    {
        //観客図
        LWF.Movie audienceMC = _lwfParts.lwfSearchMovieInstance("audienceMC");

        //ライト
        LWF.Movie lightMCWrapMC = audienceMC.SearchMovieInstance("lightMCWrap");

        //colorプロパティセット
        LWF.Movie lightMC = lightMCWrapMC.SearchMovieInstance("lightMC");
        LWF.Movie lightMC2 = lightMCWrapMC.SearchMovieInstance("lightMC2");

        // The light colours are set only here; ResetAnimation does not change them.
        lightMC.GotoAndStop((int)_mainLightColorType);
        lightMC2.GotoAndStop((int)_subLightColorType);

        StartAnimation();
    }

    /// <summary>毎フレーム呼ばれる</summary>
    void Update()
    {
        
    }

    /// <summary>アクティブアニメーションムーブスタート</summary>
    public void StartActiveAnimation(int effectSize)
    {
        int effect = (int)_effectSizeType;
        // For example, with EFFECT_MIDIUM (2), an effectSize of 1 returns without animating, while
        // 2 or more plays.
        if (effectSize < effect)
        {
            return;
        }

        //観客図
        LWF.Movie audienceMC = _lwfParts.lwfSearchMovieInstance("audienceMC");

        //--
        //飛び跳ねるアニメーション
        int animNumber = (int)_jumpAnimationType;
        // For example, JUMP_TYPE1 plays "jump_l2".
        audienceMC.GotoAndPlay("jump_l" + (animNumber + 1).ToString());

        //--
        //ライトアニメーション
        //ライト
        LWF.Movie lightMCWrapMC = audienceMC.SearchMovieInstance("lightMCWrap");

        //アニメーションスタート
        int lightNumber = (int)_animationType;
        string animationStr = "start" + (lightNumber + 1).ToString();
        // The coroutine is started by its method name string, so renaming
        // StartActiveAnimatioinCore requires changing that string too. Each call starts its own
        // timer.
        lightMCWrapMC.GotoAndPlay(animationStr);

        //階層が深いUnity側からコールされる場合があるので、
        //コルーチンを使って、処理に遅延を発生させる
        StartCoroutine("StartActiveAnimatioinCore");
    }

    /// <summary>アニメーション準備コア処理</summary>
    /// <returns></returns>
    private IEnumerator StartActiveAnimatioinCore()
    {
        //待ち時間
        yield return new WaitForSeconds(1.2f);

        // Returns to the idle jump, head, body and hidden lights.
        ResetAnimation();
    }

    /// <summary>アニメーション準備を行う</summary>
    private void StartAnimation()
    {
        //観客図
        LWF.Movie audienceMC = _lwfParts.lwfSearchMovieInstance("audienceMC");

        //飛び跳ねるアニメーション
        int animNumber = (int)_jumpAnimationType;
        // The idle state uses the small-jump label, for example "jump_s1" for JUMP_TYPE0.
        audienceMC.GotoAndPlay("jump_s" + (animNumber + 1).ToString());

        int headNumber = (int)_headType;
        int bodyNumber = (int)_bodyType;

        //頭
        LWF.Movie headMC = audienceMC.SearchMovieInstance("headMC");
        headMC.GotoAndStop(headNumber + 1);

        //身体
        LWF.Movie bodyMC = audienceMC.SearchMovieInstance("bodyMC");
        bodyMC.GotoAndStop(bodyNumber + 1);

        //--
        //ライトアニメーション
        //ライト
        LWF.Movie lightMCWrapMC = audienceMC.SearchMovieInstance("lightMCWrap");

        // The lights stay hidden until StartActiveAnimation plays a "start" label.
        lightMCWrapMC.GotoAndPlay("hide");
    }

    /// <summary>UnityからLWFを操作した場合のkill処理</summary>
    public void ResetAnimation()
    {
        //観客図
        LWF.Movie audienceMC = _lwfParts.lwfSearchMovieInstance("audienceMC");

        //飛び跳ねるアニメーション
        int animNumber = (int)_jumpAnimationType;
        // Repeats StartAnimation's steps, so the idle look after an active animation matches the
        // initial one.
        audienceMC.GotoAndPlay("jump_s" + (animNumber + 1).ToString());

        int headNumber = (int)_headType;
        int bodyNumber = (int)_bodyType;
        int lightNumber = (int)_animationType;

        //頭
        LWF.Movie headMC = audienceMC.SearchMovieInstance("headMC");
        headMC.GotoAndStop(headNumber + 1);

        //身体
        LWF.Movie bodyMC = audienceMC.SearchMovieInstance("bodyMC");
        bodyMC.GotoAndStop(bodyNumber + 1);

        //--
        //ライトアニメーション
        //ライト
        LWF.Movie lightMCWrapMC = audienceMC.SearchMovieInstance("lightMCWrap");

        //アニメーションの時はhide
        lightMCWrapMC.GotoAndPlay("hide");
    }
}
