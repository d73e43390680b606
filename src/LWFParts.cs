/*
 * Wraps one LWF animation as a touchable UI part. It loads the LWF on awake, hit-tests touch
 * positions against LWF buttons, and turns down, tap, long-press, drag and hover input into
 * "e_"/"e_down_" messages, callbacks, button sounds and rollOver/selected/reset frame changes on
 * each button's parent movie. Per-movie enable flags and a selected-movie list decide which
 * buttons react and which frame they return to after a touch. A queue of chain groups, advanced
 * from Update, plays groups of movie labels in turn, waits for textures before starting each
 * group, and can be fast-forwarded to skip markers. Thin wrappers set text, textures, bar scales
 * and sound hooks on named movies.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LWF;

/// <summary>
/// LWFオブジェクトのパーツ扱いの定義。
/// </summary>
public class LWFParts : UIParts
{
    #region 定義

    /// <summary>
    /// The LWFObjectEx that holds the loaded LWF. awakeInit fills it from this GameObject, adding
    /// the component when none exists, and almost every method reaches the LWF through
    /// lwfObject.lwf.
    /// </summary>
    public LWFObjectEx lwfObject;
    /// <summary>
    /// Per-part click and cancel sounds. When one is left null, the LWFManager's default clip for
    /// that case is played instead.
    /// </summary>
    public AudioClip buttonClickSE;
    public AudioClip buttonCancelSE;
    /// <summary>
    /// Directory and file name passed to LoadByName in awakeInit. They are used only when the
    /// LWFObjectEx has no LWF loaded yet.
    /// </summary>
    public string dir;
    public string file;
    /// <summary>
    /// Fallback size returned by getWidth and getHeight while no LWF is loaded. Once one is loaded,
    /// the LWF's own width and height are returned instead.
    /// </summary>
    public float width;
    public float height;
    /// <summary>
    /// HideInInspector applies only to singleTapCallback; the long-press and tap-down callbacks
    /// below stay visible. Each callback gets the touch position and the button under it, which may
    /// be null. It is called even when no enabled button was hit.
    /// </summary>
    [HideInInspector]
    public Action<Vector2,LWF.Button> singleTapCallback;
    public Action<Vector2,LWF.Button> longPressCallback;
    public Action<Vector2, LWF.Button> tapDownCallback;
    /// <summary>
    /// Button hovered while no touch is held down. onFinger updates it, and onFingerCancel resets
    /// its frame and clears it.
    /// </summary>
    protected LWF.Button onFingerButton = null;
    /// <summary>
    /// Enable flags keyed by the movie instance name given to SetEnableButtonMC. The dictionary is
    /// created on first use; while it is null, isButtonEnable treats every button as enabled.
    /// </summary>
    private Dictionary<string, bool> movieClipButtonEnableDict;
    /// <summary>
    /// Button that was under the finger at onDown. It is cleared by onUp, onCancel and
    /// onFingerCancel, and by onDrag or onFinger once the finger leaves it. While it is set, a tap
    /// or long press on a different button is rejected.
    /// </summary>
    private LWF.Button touchButton = null;
    /// <summary>
    /// True between onDown and onUp or onCancel. While it is set, hover tracking through
    /// onFingerButton is suspended.
    /// </summary>
    private bool is_down_touch = false;
    /// <summary>
    /// Movies marked selected by setMovieSelected. onFingerCancel sends a selected movie back to
    /// its selected label instead of frame 1.
    /// </summary>
    private List<LWF.Movie> movieSelectedList = new List<LWF.Movie>();
    /// <summary>
    /// Label last stored by the movie overload of selectedAnimationStart and read by the button
    /// overload; it is one value for the whole part. The button overload clears it but then passes
    /// the label back into the movie overload, which stores it again when the button has a movie.
    /// For example, after setMovieSelected(m, true, "open"), later button-driven selected replays
    /// on any movie go to "open" until another label is passed.
    /// </summary>
    private string m_flame = string.Empty;

    /// <summary>
    /// Group of chain entries now being played; null when no group is running.
    /// </summary>
    private List<ChainData> m_CurrentList;
    /// <summary>
    /// Queued chain groups, created by the first AddChain. Groups run one at a time in queue order,
    /// and the entries of one group are started together. A group holding a single entry with a
    /// null target and the label "skip" is a skip marker, not something to play.
    /// </summary>
    private Queue<List<ChainData>> m_ChainQueue;
    /// <summary>
    /// Set while waitStart waits for textures. This stops ChainUpdate from checking the current
    /// group before its targets are started; otherwise targets not yet playing would count as
    /// finished at once.
    /// </summary>
    private bool isWait;
    /// <summary>
    /// Entries of the current group whose end callback already ran. This makes each callback fire
    /// once, even though ChainUpdate checks the group every frame. It is cleared whenever the group
    /// is dropped.
    /// </summary>
    private HashSet<ChainData> m_EndCalledChains = new HashSet<ChainData>();

    /// <summary>
    /// ボタン名と、SE再生フラグのDictionary
    /// </summary>
    private Dictionary<string, bool> m_playSEButtonDict = new Dictionary<string, bool>();

    #endregion

    #region 継承関数

    /// <summary>
    /// AwabeInit。
    /// </summary>
    public override void awakeInit()
    {
        // Finds the LWFObjectEx on this GameObject unless one was assigned already, and adds one
        // when none is found.
        if (lwfObject == null)
        {
            lwfObject = gameObject.GetComponent<LWFObjectEx>();
            if (lwfObject == null) lwfObject = gameObject.AddComponent<LWFObjectEx>();
        }
        // Loads only when nothing is loaded yet. One forced update runs with interactive switched
        // on, and interactive is left off afterwards. getButton switches it on again only around
        // its own hit test.
        if (lwfObject.lwf == null)
        {
            lwfObject.LoadByName(dir, file);
            lwfObject.lwf.interactive = true;
            lwfObject.lwf.ForceExec();
            lwfObject.lwf.interactive = false;
        }
    }

    /// <summary>
    /// StartInit。
    /// </summary>
    override public void startInit()
    {
        base.startInit();
    }

    /// <summary>
    /// ボタンイベントメッセージを送信する。
    /// </summary>
    /// <param name='kind'>
    /// ボタンイベントの種類。
    /// </param>
    /// <param name='button'>
    /// ボタンオブジェクト。
    /// </param>
    private void sendButtonEventMessage(UIEvent.Kind kind, LWF.Button button)
    {
        // The manager's button state is reset before dispatch, and the callers read is_pushed and
        // is_canceled right after. The message name is the button name with an "e_" prefix, so a
        // button named "ok" sends "e_ok" through sendMessageAll.
        Singleton<LWFManager>.instance.ResetButton();
        string name = string.Format("e_{0}", button.name);
        UIEvent e = UIEvent.create(kind, this, button);
        sendMessageAll(name, e);
    }


    /// <summary>
    /// Buttonが押された(長押し以外)判定
    /// </summary>
    /// <value><c>true</c> if this instance is pushed; otherwise, <c>false</c>.</value>
    public new bool is_pushed
    {
        get
        {
            // Read from the LWFManager instance, not from this part. The new modifier hides the
            // base member of the same name.
            return Singleton<LWFManager>.instance.GetPushedButton();
        }
    }

    /// <summary>
    /// Buttonがキャンセルされた(長押して離すのみ)判定
    /// </summary>
    /// <value><c>true</c> if this instance is canceled; otherwise, <c>false</c>.</value>
    public new bool is_canceled
    {
        get
        {
            // Like is_pushed, read from the LWFManager instance after a dispatch to decide whether
            // the cancel sound plays.
            return Singleton<LWFManager>.instance.GetCanceledButton();
        }
    }

    /// <summary>
    /// シングルタップ入力。
    /// </summary>
    /// <param name='pos'>
    /// Position.
    /// </param>
    /// <returns>
    /// true: 入力あり, false: 入力なし
    /// </returns>
    public override bool onSingleTap(Vector2 pos)
    {
        // While a touch is held down, a tap on a button other than the one pressed at onDown
        // returns false with no message, sound or callback. A tap over empty space still goes on,
        // since button is then null.
        LWF.Button button = getButton(pos);
        if (is_down_touch && button != null)
        {
            if (touchButton == null || touchButton != button)
            {
                return false;
            }
        }

        // Disabled buttons, as judged by isButtonEnable, get no message or sound, but
        // singleTapCallback below still runs for them.
        if (button != null && isButtonEnable(button))
        {
            sendButtonEventMessage(UIEvent.Kind.singleTap, button);

            if (is_pushed)
            {
                // A button plays its sound unless setTouchPlaySE registered its name with false;
                // names never registered always play. The part's own clip is used when set,
                // otherwise the manager's default.
                if(!m_playSEButtonDict.ContainsKey(button.name) || m_playSEButtonDict[button.name])
                    Singleton<SoundManager>.instance.playSE(buttonClickSE == null ? Singleton<LWFManager>.instance.defaultButtonClickSE : buttonClickSE);
            }

            // Both checks run independently, so a dispatch that leaves both pushed and canceled
            // set plays both sounds.
            if (is_canceled)
            {
                if (!m_playSEButtonDict.ContainsKey(button.name) || m_playSEButtonDict[button.name])
                    Singleton<SoundManager>.instance.playSE(buttonCancelSE == null ? Singleton<LWFManager>.instance.defaultButtonCancelSE : buttonCancelSE);
            }
        }
        // The manager state is reset again before the callback, so the callback's own pushed or
        // canceled result picks the sound. With no button hit, the sound plays without the
        // per-button check.
        if (singleTapCallback != null)
        {
            Singleton<LWFManager>.instance.ResetButton();
            singleTapCallback(pos, button);

            if (is_pushed)
            {
                if(button == null || !m_playSEButtonDict.ContainsKey(button.name) || m_playSEButtonDict[button.name])
                    Singleton<SoundManager>.instance.playSE(buttonClickSE == null ? Singleton<LWFManager>.instance.defaultButtonClickSE : buttonClickSE);
            }

            if (is_canceled)
            {
                if (button == null || !m_playSEButtonDict.ContainsKey(button.name) || m_playSEButtonDict[button.name])
                    Singleton<SoundManager>.instance.playSE(buttonCancelSE == null ? Singleton<LWFManager>.instance.defaultButtonCancelSE : buttonCancelSE);
            }
        }
        // Every tap that gets this far returns true. Before that, onFingerCancel puts the pressed
        // or hovered button back to its selected label or to frame 1.
        onFingerCancel(pos);
        return true;
    }

    /// <summary>
    /// 長押し入力
    /// </summary>
    /// <param name="pos">座標</param>
    /// <returns></returns>
    public override bool onLongPress(Vector2 pos)
    {
        // Same flow as onSingleTap, with longPress as the event kind and longPressCallback as the
        // callback.
        LWF.Button button = getButton(pos);
        if (is_down_touch && button != null)
        {
            if (touchButton == null || touchButton != button)
            {
                return false;
            }
        }
        if (button != null && isButtonEnable(button))
        {
            sendButtonEventMessage(UIEvent.Kind.longPress, button);

            if (is_pushed)
            {
                if (!m_playSEButtonDict.ContainsKey(button.name) || m_playSEButtonDict[button.name])
                    Singleton<SoundManager>.instance.playSE(buttonClickSE == null ? Singleton<LWFManager>.instance.defaultButtonClickSE : buttonClickSE);
            }

            if (is_canceled)
            {
                if (!m_playSEButtonDict.ContainsKey(button.name) || m_playSEButtonDict[button.name])
                    Singleton<SoundManager>.instance.playSE(buttonCancelSE == null ? Singleton<LWFManager>.instance.defaultButtonCancelSE : buttonCancelSE);
            }
        }
        if (longPressCallback != null)
        {
            Singleton<LWFManager>.instance.ResetButton();
            longPressCallback(pos, button);

            if (is_pushed)
            {
                if (button == null || !m_playSEButtonDict.ContainsKey(button.name) || m_playSEButtonDict[button.name])
                    Singleton<SoundManager>.instance.playSE(buttonClickSE == null ? Singleton<LWFManager>.instance.defaultButtonClickSE : buttonClickSE);
            }

            if (is_canceled)
            {
                if (button == null || !m_playSEButtonDict.ContainsKey(button.name) || m_playSEButtonDict[button.name])
                    Singleton<SoundManager>.instance.playSE(buttonCancelSE == null ? Singleton<LWFManager>.instance.defaultButtonCancelSE : buttonCancelSE);
            }
        }
        onFingerCancel(pos);
        return true;
    }

    /// <summary>
    /// onUpdate。
    /// </summary>
    void Update()
    {
        // Advances the chain queue once per frame.
        ChainUpdate();
    }

    /// <summary>
    /// ボタンをタップした状態を知らせるメッセージを送信する
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="button"></param>
    private void sendButtonDownMessageEvent(UIEvent.Kind kind, LWF.Button button)
    {
        Singleton<LWFManager>.instance.ResetButton();
        // Down messages use an "e_down_" prefix, so button "ok" sends "e_down_ok", separate from
        // the "e_ok" sent on tap.
        string name = string.Format("e_down_{0}", button.name);
        UIEvent e = UIEvent.create(kind, this, button);
        sendMessageAll(name, e);
    }

    /// <summary>
    /// ダウンされた状態
    /// </summary>
    /// <param name="pos"></param>
    public override void onDown(Vector2 pos)
    {
        base.onDown(pos);
        // The pressed button is recorded before any dispatch. onSingleTap, onLongPress, onDrag and
        // onFinger compare later positions against it.
        is_down_touch = true;
        touchButton = getButton(pos);
        if (touchButton != null && isButtonEnable(touchButton))
        {
            // Down dispatch follows the tap flow: the manager is reset, the e_down_ message is
            // sent, and sounds are chosen from the manager's pushed and canceled state.
            sendButtonDownMessageEvent(UIEvent.Kind.tapDown, touchButton);

            if (is_pushed)
            {
                if (!m_playSEButtonDict.ContainsKey(touchButton.name) || m_playSEButtonDict[touchButton.name])
                    Singleton<SoundManager>.instance.playSE(buttonClickSE == null ? Singleton<LWFManager>.instance.defaultButtonClickSE : buttonClickSE);
            }

            if (is_canceled)
            {
                if (!m_playSEButtonDict.ContainsKey(touchButton.name) || m_playSEButtonDict[touchButton.name])
                    Singleton<SoundManager>.instance.playSE(buttonCancelSE == null ? Singleton<LWFManager>.instance.defaultButtonCancelSE : buttonCancelSE);
            }

        }
        // tapDownCallback receives touchButton, which is null when the press missed every button.
        // It runs even when the button is disabled.
        if (tapDownCallback != null)
        {
            Singleton<LWFManager>.instance.ResetButton();
            tapDownCallback(pos, touchButton);

            if (is_pushed)
            {
                if (touchButton == null || !m_playSEButtonDict.ContainsKey(touchButton.name) || m_playSEButtonDict[touchButton.name])
                    Singleton<SoundManager>.instance.playSE(buttonClickSE == null ? Singleton<LWFManager>.instance.defaultButtonClickSE : buttonClickSE);
            }

            if (is_canceled)
            {
                if (touchButton == null || !m_playSEButtonDict.ContainsKey(touchButton.name) || m_playSEButtonDict[touchButton.name])
                    Singleton<SoundManager>.instance.playSE(buttonCancelSE == null ? Singleton<LWFManager>.instance.defaultButtonCancelSE : buttonCancelSE);
            }
        }
    }

    /// <summary>
    /// ボタンから指を離した
    /// </summary>
    /// <param name="pos"></param>
    public override void onUp(Vector2 pos)
    {
        base.onUp(pos);
        // Ends the held touch, so onFinger falls back to hover tracking.
        is_down_touch = false;
        touchButton = null;
    }

    /// <summary>
    /// タップダウン時にドラッグなどでボタンアクションがキャンセルされた場合
    /// ボタンを押している間はonFingerになると場合わけしているが、なっていないのでこっちに入る
    /// </summary>
    /// <param name="pos"></param>
    public override bool onCancel(Vector2 pos)
    {
        base.onCancel(pos);
        is_down_touch = false;
        touchButton = null;

        // Clears the held touch and returns false; the frame shown by the pressed button is not
        // reset here.
        return false;
    }

    /// <summary>
    /// 指をスライドさせた
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="dt"></param>
    /// <returns></returns>
    public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
    {
        // The button under the new position p2 is compared with the pressed one. Staying on it
        // returns false and keeps the press. Moving off it resets that movie to frame 1 and drops
        // the press, so taps on any button are then rejected until onUp. With no pressed button,
        // true is returned.
        LWF.Button button = getButton(p2);
        if (touchButton != null)
        {
            if (touchButton == button)
            {
                return false;
            }
            resetAnimationStart(touchButton);
        }
        touchButton = null;
        return true;
    }

    /// <summary>
    /// 全選択ボタン、絞り込みボタンなどタップできないようにする
    /// </summary>
    /// <param name="button"></param>
    /// <returns></returns>
    public bool isButtonEnable(LWF.Button button)
    {
        // With no enable flags set yet, or no button, every button counts as enabled.
        if (movieClipButtonEnableDict == null || button == null)
        {
            return true;
        }

        bool btn_enable = true;
        // Flags are keyed by movie name, so the name of the button's parent movie is looked up.
        // The button's own name is used when it has no parent.
        string movie_name = button.name;
        LWF.Movie movie = buttonGetMC(button);
        if (movie != null)
        {
            movie_name = movie.name;
        }

        if (string.IsNullOrEmpty(movie_name))
        {
            return true;
        }

        bool dict_contains = movieClipButtonEnableDict.TryGetValue(movie_name, out btn_enable);

        // Names without a flag count as enabled, and a stored false disables. Example: after
        // SetEnableButtonMC("tab", false), a button whose parent movie is named "tab" gives false,
        // while one under "list" gives true.
        return !(dict_contains) || btn_enable;
    }

    /// <summary>
    /// 指を添えついでいる
    /// </summary>
    /// <param name="pos"></param>
    public override void onFinger(Vector2 pos)
    {
        // While a pressed button exists, its movie shows rollOver as long as the finger stays on
        // it. Leaving it resets the movie to frame 1 and drops the press, even if the finger comes
        // back.
        if (touchButton != null)
        {
            LWF.Button button = getButton(pos);
            if (button == touchButton)
            {
                onFingerAnimationStart(touchButton);
            }
            else
            {
                resetAnimationStart(touchButton);
                touchButton = null;
            }
        }
        else if (is_down_touch == false)
        { // DOWNしていないときのチェック
            // Hover without a press: the previous hovered button is reset when another one, or
            // none, comes under the finger. rollOver is replayed on the current one at each call;
            // a null button has no movie, so nothing plays.
            LWF.Button button = getButton(pos);
            if (onFingerButton != button)
            {
                resetAnimationStart(onFingerButton);
            }
            onFingerButton = button;
            onFingerAnimationStart(onFingerButton);
        }
    }

    /// <summary>
    /// onFinger中の指を離した
    /// </summary>
    /// <param name="pos"></param>
    public override void onFingerCancel(Vector2 pos)
    {
        // Puts the pressed button, or else the hovered one, back to its resting frame. Selected
        // movies replay their selected label and others go to frame 1. Disabled buttons keep
        // whatever frame they show.
        if (touchButton != null)
        {
            if (isButtonEnable(touchButton))
            {
                if (movieSelectedp(buttonGetMC(touchButton)))
                {
                    selectedAnimationStart(touchButton);
                }
                else
                {
                    resetAnimationStart(touchButton);
                }
            }
            touchButton = null;
        }
        else if (is_down_touch == false)
        { // DOWNしていないときのチェック
            // With nothing hovered, onFingerButton is null; isButtonEnable accepts null, and the
            // animation helpers return at once for a null button.
            if (isButtonEnable(onFingerButton))
            {
                if (movieSelectedp(buttonGetMC(onFingerButton)))
                {
                    selectedAnimationStart(onFingerButton);
                }
                else
                {
                    resetAnimationStart(onFingerButton);
                }
            }
            onFingerButton = null;
        }
    }

    /// <summary>
    /// LWF上で設定された幅を返す
    /// </summary>
    /// <returns></returns>
    public override float getWidth()
    {
        // Size from the loaded LWF, otherwise the width field set on the part.
        if (lwfObject == null || lwfObject.lwf == null) return width;
        return lwfObject.lwf.width;
    }

    /// <summary>
    /// LWF上で設定された高さを返す
    /// </summary>
    /// <returns></returns>
    public override float getHeight()
    {
        if (lwfObject == null || lwfObject.lwf == null) return height;
        return lwfObject.lwf.height;
    }

    /// <summary>
    /// ボタンを取得する
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    protected LWF.Button getButton(Vector2 pos)
    {
        // createLocalPos maps the screen position into this part's space, and y is negated before
        // the hit test. The int casts truncate toward zero, so a local point (12.7, -30.4) tests
        // (12, 30).
        Vector2 local_pos = createLocalPos(pos);
        float x = local_pos.x;
        float y = local_pos.y;

        // InputPoint runs with interactive switched on and after a forced update. The previous
        // interactive value is then restored, so the LWF keeps whatever input setting it had.
        bool work = lwfObject.lwf.interactive;
        lwfObject.lwf.interactive = true;
        lwfObject.lwf.ForceExec ();
        LWF.Button button = lwfObject.lwf.InputPoint((int)x, (int)-y);
        lwfObject.lwf.interactive = work;
        return button;
    }

    /// <summary>
    /// ルートムービーを返す
    /// </summary>
    /// <returns></returns>
    public LWF.Movie Root()
    {
        // Needs an LWF to be loaded; unlike lwfSearchMovieInstance, there is no guard here.
        return lwfObject.lwf.rootMovie;
    }

    /// <summary>
    /// ムービーの検索
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public LWF.Movie MC(string name)
    {
        // Logs a warning and returns null when nothing is loaded; lwfObject itself must be set.
        if (lwfObject.lwf == null)
        {
            Logger.warn("lwfObject.lwf is NULL. {0}", lwfObject);
            return null;
        }

        return lwfObject.lwf.SearchMovieInstance(name);
    }

    /// <summary>
    /// ボタンから親を取得する
    /// </summary>
    /// <param name="button"></param>
    /// <returns></returns>
    public LWF.Movie buttonGetMC(LWF.Button button)
    {
        if (button == null)
        {
            return null;
        }
        // A button's movie is its parent. Every button animation helper goes through this, so a
        // null button gives a null movie and the helper then does nothing.
        return button.parent;
    }

    /// <summary>
    /// 選択時アニメーション再生
    /// </summary>
    /// <param name="button"></param>
    private void selectedAnimationStart(LWF.Movie movie, string labelString = "")
    {
        // Plays the "selected" label, or labelString when one is given. A given label is also
        // stored in m_flame for later button-driven replays.
        if (movie == null)
        {
            return;
        }
        string animation_clip_name = "selected";
        if (labelString.Length > 0)
        {
            animation_clip_name = labelString;
            m_flame = animation_clip_name;
        }

        movie.GotoAndPlay(animation_clip_name);
    }
    private void selectedAnimationStart(LWF.Button button)
    {
        // Takes the label saved in m_flame and clears it, or uses "selected" when none is saved.
        // The label is then passed on as labelString, which stores it in m_flame again unless the
        // button has no movie.
        string animation_clip_name = "selected";
        if (m_flame.Length > 0)
        {
            animation_clip_name = m_flame;
            m_flame = string.Empty;
        }
        selectedAnimationStart(buttonGetMC(button), animation_clip_name);
    }

    /// <summary>
    /// 指を添えた時のアニメーション再生
    /// </summary>
    /// <param name="button"></param>
    private void onFingerAnimationStart(LWF.Movie movie)
    {
        if (movie == null)
        {
            return;
        }
        // Shows the rollOver label and forces an update so it appears at once.
        movie.GotoAndPlay("rollOver");
        movie.lwf.ForceExec();
    }
    private void onFingerAnimationStart(LWF.Button button)
    {
        onFingerAnimationStart(buttonGetMC(button));
    }

    /// <summary>
    /// 遷移したりした時に、デフォルトを表示されるためにリセットさせる
    /// </summary>
    /// <param name="button"></param>
    private void resetAnimationStart(LWF.Movie movie)
    {
        if (movie == null)
        {
            return;
        }
        // Frame 1 is the resting frame, and the forced update applies it immediately.
        movie.GotoAndStop(1);
        movie.lwf.ForceExec();
    }
    private void resetAnimationStart(LWF.Button button)
    {
        resetAnimationStart(buttonGetMC(button));
    }

    /// <summary>
    /// 押した時のアニメーション再生
    /// </summary>
    /// <param name="button"></param>
    private void pushAnimationStart(LWF.Movie movie)
    {
        if (movie == null)
        {
            return;
        }

        // The "animStart" label is played only when SearchFrame returns a value above 0; any other
        // result leaves the movie on frame 1.
        if (movie.SearchFrame("animStart") > 0)
        {
            movie.GotoAndPlay("animStart");
        }
        else
        {
            movie.GotoAndStop(1);
        }
        movie.lwf.ForceExec();
    }
    private void pushAnimationStart(LWF.Button button)
    {
        pushAnimationStart(buttonGetMC(button));
    }

    /// <summary>
    /// ムービーが選択されているか
    /// </summary>
    /// <param name="movie"></param>
    /// <returns></returns>
    public bool movieSelectedp(LWF.Movie movie)
    {
        // Membership is checked by reference in the selected list.
        return movieSelectedList.Contains(movie);
    }

    /// <summary>
    /// ムービーが選択されているか
    /// </summary>
    /// <param name="movie"></param>
    /// <returns></returns>
    public bool movieSelectedp(string name)
    {
        // Unknown names, or no loaded LWF, give false.
        LWF.Movie movie = lwfSearchMovieInstance(name);
        if (movie != null)
        {
            return movieSelectedp(movie);
        }
        return false;
    }

    /// <summary>
    /// 選択モードにする
    /// </summary>
    /// <param name="movie"></param>
    public void setMovieSelected(LWF.Movie movie, bool selected, string labelString = "")
    {
        // Selecting a movie that is already selected, or deselecting one that is not, changes
        // nothing and replays no label. Deselecting puts the movie back to frame 1.
        if (selected)
        {
            if (!movieSelectedList.Contains(movie))
            {
                movieSelectedList.Add(movie);
                selectedAnimationStart(movie, labelString);
            }
        }
        else
        {
            if (movieSelectedList.Contains(movie))
            {
                movieSelectedList.Remove(movie);
                resetAnimationStart(movie);
            }
        }
    }
    public void setMovieSelected(string name, bool selected, string labelString = "")
    {
        // Names that find no movie are ignored.
        LWF.Movie movie = lwfSearchMovieInstance(name);
        if (movie != null)
        {
            setMovieSelected(movie, selected, labelString);
        }
    }

    /// <summary>
    /// ムービー検索
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public LWF.Movie lwfSearchMovieInstance(string name)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return null;
        }

        return lwfObject.lwf.SearchMovieInstance(name);
    }
    /// <summary>
    /// ボタン検索
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public LWF.Button lwfSearchButtonInstance(string name)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return null;
        }
        return lwfObject.lwf.SearchButtonInstance(name);
    }

    // <summary>
    /// TextBoxにテキストをセット
    /// </summary>
    /// <param name="name"></param>
    /// <param name="text"></param>
    public void SetText(Movie movie, string name, object obj)
    {
        // Every SetText overload does nothing while no LWF is loaded. Object overloads pass
        // obj.ToString(), and overloads without a movie pass null for it.
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetText(name, obj.ToString (), movie);
    }
    public void SetText(Movie movie, string name, string text)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetText(name, text, movie);
    }
    public void SetText(string name, object obj)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetText(name, obj.ToString (), null);
    }
    public void SetText(string name, string text)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetText(name, text, null);
    }

    // <summary>
    /// TextBoxにテキストをセット 収まらないサイズならスケール変更
    /// </summary>
    /// <param name="name"></param>
    /// <param name="text"></param>
    public void SetTextFit(Movie movie, string name, object obj)
    {
        // Same guard and argument handling as SetText, through LWFObjectEx.SetTextFit.
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTextFit(name, obj.ToString (), movie);
    }
    public void SetTextFit(Movie movie, string name, string text)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTextFit(name, text, movie);
    }
    public void SetTextFit(string name, object obj)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTextFit(name, obj.ToString (), null);
    }
    public void SetTextFit(string name, string text)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTextFit(name, text, null);
    }

    // <summary>
    /// TextBoxにテキストをセット 収まらないサイズならスケール変更 複数行対応
    /// </summary>
    /// <param name="name"></param>
    /// <param name="text"></param>
    public void SetTextFitLineCount(Movie movie, string name, int line_count, object obj)
    {
        // Same as SetTextFit, with line_count passed through as well.
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTextFitLineCount(name, line_count, obj.ToString (), movie);
    }
    public void SetTextFitLineCount(Movie movie, string name, int line_count, string text)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTextFitLineCount(name, line_count, text, movie);
    }
    public void SetTextFitLineCount(string name, int line_count, object obj)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTextFitLineCount(name, line_count, obj.ToString (), null);
    }
    public void SetTextFitLineCount(string name, int line_count, string text)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTextFitLineCount(name, line_count, text, null);
    }

    /// <summary>
    /// テクスチャを差し替える
    /// </summary>
    /// <param name="name"></param>
    /// <param name="text"></param>
    public void SetTexture(string name, string texture, Movie movie = null)
    {
        // Both overloads hand the texture, by name or as a Texture, to LWFObjectEx, and do nothing
        // while no LWF is loaded. A null movie is passed on as is.
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTexture(name, texture, movie);
    }

    /// <summary>
    /// テクスチャを差し替える
    /// </summary>
    /// <param name="name"></param>
    /// <param name="text"></param>
    public void SetTexture(string name, Texture texture, Movie movie = null)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        lwfObject.SetTexture(name, texture, movie);
    }

    /// <summary>
    /// バーのスケールを調整する
    /// </summary>
    /// <param name="name"></param>
    /// <param name="val"></param>
    /// <param name="max"></param>
    public void SetBar(string name, long val, long max)
    {
        // The long values are cast to int before the ratio is taken. In C#'s default unchecked
        // context, a value outside int range keeps only its low 32 bits.
        SetBar(name, (int)val, (int)max);
    }
    public void SetBar(string name, int val, int max)
    {
        LWF.Movie mc = lwfSearchMovieInstance(name);
        if (mc == null)
        {
            return;
        }

        // A zero value or zero max empties the bar, and this also avoids dividing by zero.
        if (val == 0 || max == 0)
        {
            mc.scaleX = 0;
        }
        else
        {
            // The ratio is clamped to 0..1: val 30 of max 120 gives 0.25, 150 of 100 gives 1, and
            // a negative val gives 0.
            mc.scaleX = Mathf.Clamp((float)val / max, 0f, 1f);
        }
    }

    /// <summary>
    /// バーのスケールをアニメーションさせる
    /// </summary>
    /// <param name="name"></param>
    /// <param name="val"></param>
    /// <param name="max"></param>
    /// <param name="time"></param>
    public void SetBarWithAnime(string name, int val, int max, float time)
    {
        LWF.Movie mc = lwfSearchMovieInstance(name);
        if (mc == null)
        {
            return;
        }

        // An empty bar is set at once without animation. Other values ease from the current scale
        // toward the clamped ratio over time seconds.
        if (val == 0 || max == 0)
        {
            mc.scaleX = 0;
        }
        else
        {
            float target_scale = Mathf.Clamp((float)val / max, 0f, 1f);
            StartCoroutine(BarScaleAnime(mc, target_scale, time));
        }
    }

    /// <summary>
    /// バーをアニメーションさせるコルーチン
    /// 終端で厳密にピッタリ目的のスケールになるかは怪しいけど目視では分からないと思われる
    /// </summary>
    /// <param name="mc"></param>
    /// <param name="target_scale"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    private IEnumerator BarScaleAnime(LWF.Movie mc, float target_scale, float time)
    {
        // Eases from the scale the movie has when the coroutine starts. The first step comes one
        // frame later, because yield runs before it.
        float current_time = 0;
        float start_scale = mc.scaleX;
        float current_scale = mc.scaleX;
        do
        {
            yield return null;
            current_time += Time.deltaTime;
            // The ratio current_time/time passes 1 after the duration. The loop ends only when the
            // eased value equals the target exactly, so it depends on calcEaseOutQuart returning
            // the target for ratios of 1 or more.
            current_scale = Calc.calcEaseOutQuart(start_scale, target_scale, current_time/time);
            mc.scaleX = current_scale;
        } while (current_scale != target_scale);
    }

    /// <summary>
    /// ムービークリップボタンの有効無効切り替え
    /// </summary>
    /// <param name="name"></param>
    /// <param name="enable"></param>
    /// <param name="label"></param>
    public void SetEnableButtonMC(string name, bool enable, string label)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        LWF.Movie movie = lwfSearchMovieInstance(name);

        if (movie != null)
        {
            // The flag dictionary is created on first use and keyed by the name passed here. A
            // later call for the same name replaces the flag.
            if (movieClipButtonEnableDict == null)
            {
                movieClipButtonEnableDict = new Dictionary<string, bool>();
            }

            movieClipButtonEnableDict[name] = enable;

            // The movie stops on the label only when SearchFrame returns 0 or more; the flag is
            // stored either way.
            if (movie.SearchFrame(label) >= 0)
            {
                movie.GotoAndStop(label);
            }
        }
    }

    /// <summary>
    /// ムービークリップボタンの有効無効切り替え
    /// </summary>
    /// <param name="name"></param>
    /// <param name="enable"></param>
    /// <param name="frame"></param>
    public void SetEnableButtonMC(string name, bool enable = true, int frame = 1)
    {
        if (lwfObject == null || lwfObject.lwf == null)
        {
            return;
        }
        LWF.Movie movie = lwfSearchMovieInstance(name);

        if (movie != null)
        {
            if (movieClipButtonEnableDict == null)
            {
                movieClipButtonEnableDict = new Dictionary<string, bool>();
            }

            movieClipButtonEnableDict[name] = enable;

            // frame must be between 1 and totalFrames. For a 10-frame movie, a frame of 0 or 11
            // leaves the current frame and changes only the flag.
            if (movie.totalFrames >= frame && frame > 0)
            {
                movie.GotoAndStop(frame);
            }
        }
    }

    /// <summary>
    /// テクスチャ再読み込み
    /// </summary>
    public void ReloadTexture()
    {
        lwfObject.ReloadTextures();
    }

    /// <summary>
    /// テクスチャをアンロード
    /// </summary>
    public void UnloadTexture()
    {
        lwfObject.UnloadTextures();
    }

    /// <summary>
    /// ボタン名を正からSEを再生するか
    /// </summary>
    public void setTouchPlaySE(string buttonName, bool flag)
    {
        // Dictionary.Add throws for a name that is already registered, so each button name can be
        // set only once. true keeps its sounds and false silences that button in every input
        // handler.
        m_playSEButtonDict.Add(buttonName, flag);
    }

    #endregion

    #region チェイン関係
    /// <summary>
    /// チェイン処理の更新
    /// </summary>
    private void ChainUpdate()
    {
        // Nothing advances while waitStart is waiting for textures, before the first AddChain, or
        // when no group is running and none is queued.
        if (isWait)
        {
            return;
        }
        if (m_ChainQueue == null)
        {
            return;
        }
        if (m_CurrentList == null && m_ChainQueue.Count == 0)
        {
            return;
        }

        // A group counts as finished only when none of its targets are still playing. Each
        // finished entry's end callback fires once, even while other entries are still playing.
        bool isStartNext = true;
        if (m_CurrentList != null)
        {
            foreach (ChainData chain in m_CurrentList)
            {
                //LWFの無い処理
                if (chain.m_Target != null && chain.m_Target.playing)
                {
                    isStartNext = false;
                }
                else
                {
                    if (chain.m_EndCallback != null && m_EndCalledChains.Add(chain))
                    {
                        chain.m_EndCallback(chain.m_Target, chain.m_Label, chain.m_EndCallbackArgs);
                    }
                }
            }

            // With every entry done, the group and its end bookkeeping are dropped, so the next
            // group can start in this same call.
            if (isStartNext)
            {
                m_EndCalledChains.Clear();
                m_CurrentList.Clear();
                m_CurrentList = null;
            }
        }

        if (isStartNext && m_ChainQueue.Count > 0)
        {
            // Skip markers met while taking the next group are discarded without effect, so they
            // matter only to SkipChain and AllSkipChain.
            m_CurrentList = m_ChainQueue.Dequeue();

            //スキップポイント回避させる
            while (m_CurrentList.Count == 1 && m_CurrentList[0].m_Target == null && m_CurrentList[0].m_Label == "skip")
            {
                m_CurrentList.Clear();
                m_CurrentList = m_ChainQueue.Dequeue();
            }

            // Start callbacks run at once, before textures are checked; waitStart applies the
            // labels themselves later.
            foreach (ChainData chain in m_CurrentList)
            {
                if (chain.m_Target != null && chain.m_StartCallback != null)
                {
                    chain.m_StartCallback(chain.m_Target, chain.m_Label, chain.m_StartCallbackArgs);
                }
            }
            StartCoroutine(waitStart());
        }
    }

    /// <summary>
    /// チェイン開始時に使われるコルーチン
    /// テクスチャが変わった時にLWF側で対応しておらず、フレーム1で再生するとエラーが生じるので、テクスチャの読み込みを待ってから開始する。
    /// </summary>
    /// <returns></returns>
    private IEnumerator waitStart()
    {
        // isWait blocks ChainUpdate until the labels are applied. The list is captured here;
        // ClearChain clears that same list object, which leaves nothing to start.
        isWait = true;
        List<ChainData> startList = m_CurrentList;
        // Texture loading is polled about every 0.033 seconds.
        while (!lwfObject.IsTextureLoadComplete())
        {
            yield return new WaitForSeconds(0.033f);
        }
        foreach (ChainData chain in startList)
        {
            // Entries without a target have nothing to play and are passed over.
            if (chain.m_Target == null)
            {
                continue;
            }
            // m_GotoAndStop picks between holding on the label and playing from it.
            if (chain.m_GotoAndStop)
            {
                // Skip markers are removed from m_CurrentList before this coroutine starts, and
                // entries without a target are passed over above.
                chain.m_Target.GotoAndStop(chain.m_Label);
            }
            else
            {
                chain.m_Target.GotoAndPlay(chain.m_Label);
            }
        }
        isWait = false;
    }

    /// <summary>
    /// ボタンをチェックする
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public LWF.Button checkButton(Vector2 pos)
    {
        // Public access to the same hit test used for touches, including the forced update it
        // runs.
        return getButton(pos);
    }

    /// <summary>
    /// 現在再生中。スタックされたチェイン処理をすべてクリア
    /// 中途にあるボタンフックなどの処理も行われませんので、ご注意ください。
    /// </summary>
    public void ClearChain()
    {
        // Drops the queued and current groups without calling their end callbacks. A waitStart
        // already waiting still clears isWait once textures finish, but finds the cleared list.
        if (m_ChainQueue != null)
        {
            m_ChainQueue.Clear();
        }
        if(m_CurrentList != null)
        {
            m_EndCalledChains.Clear();
            m_CurrentList.Clear();
            m_CurrentList = null;
        }
    }

    /// <summary>
    /// チェイン処理の追加
    /// 横向けに再生に使う
    /// </summary>
    /// <param name="chainList"></param>
    public int AddChain(List<ChainData> chainList)
    {
        // The queue is created on first use. The return value is the queue length after adding,
        // counting this group.
        if (m_ChainQueue == null)
        {
            m_ChainQueue = new Queue<List<ChainData>>();
        }

        m_ChainQueue.Enqueue(chainList);

        return m_ChainQueue.Count;
    }

    /// <summary>
    /// チェイン処理の追加
    /// 縦に再生する場合ならこっち。
    /// </summary>
    /// <param name="chainList"></param>
    public int AddChain(params ChainData[] datas)
    {
        // Each argument becomes one entry of a single new group, so all of them start together.
        List<ChainData> chainList = new List<ChainData>();
        foreach (ChainData chain in datas)
        {
            chainList.Add(chain);
        }

        return AddChain(chainList);
    }

    /// <summary>
    /// スキップ時の再生ポイントを設定する。
    /// </summary>
    /// <param name="chainList"></param>
    public void SetSkipPoint()
    {
        // Adds a skip marker: a one-entry group with a null target and the label "skip". The queue
        // must already exist, so AddChain has to run first.
        List<ChainData> chainList = new List<ChainData>();
        chainList.Add(new ChainData(null,"skip"));
        m_ChainQueue.Enqueue(chainList);
    }


    /// <summary>
    /// 現在再生中。スキップポイントを一つ空けて遷移させる
    /// 遷移途中での処理はLabelEndで代用できますが、処理のタイミングは変わります。
    /// </summary>
    public void SkipChain()
    {
        // skipEnable stays true when the queue holds no skip marker, and the method then returns
        // without touching anything.
        bool skipEnable = true;
        foreach(List<ChainData> chain in m_ChainQueue.ToArray())
        {
            if(chain.Count == 1)
            {
                if(chain[0].m_Target == null)
                {
                    if(chain[0].m_Label == "skip")
                    {
                        skipEnable = false;
                        break;
                    }
                }
            }
        }
        if(skipEnable)
        {
            return;
        }

        // Fast-forwards group by group until the skip marker becomes current. The first pass uses
        // the group already running. Later groups are dequeued and have their labels applied here,
        // without start callbacks and without waiting for textures.
        bool startFlag = false;
        while (m_CurrentList != null && (m_CurrentList.Count != 1 || m_CurrentList[0].m_Target != null || m_CurrentList[0].m_Label != "skip"))
        {
            if (startFlag)
            {
                foreach (ChainData chain in m_CurrentList)
                {
                    if (chain.m_Target == null)
                    {
                        continue;
                    }
                    if (chain.m_GotoAndStop)
                    {
                        chain.m_Target.GotoAndStop(chain.m_Label);
                    }
                    else
                    {
                        chain.m_Target.GotoAndPlay(chain.m_Label);
                    }
                }
            }

            // Forces LWF updates in a tight loop until no target in the group is playing, so the
            // whole skip happens within this call.
            bool isPlay = false;
            do
            {
                isPlay = false;
                foreach (ChainData chain in m_CurrentList)
                {
                    if (chain.m_Target != null && chain.m_Target.playing)
                    {
                        isPlay = true;
                    }
                }

                if (isPlay)
                {
                    lwfObject.lwf.ForceExec();
                }
            }
            while (isPlay);

            // End callbacks that ChainUpdate has not already fired run here, once per entry.
            foreach (ChainData chain in m_CurrentList)
            {
                if (chain.m_EndCallback != null && m_EndCalledChains.Add(chain))
                {
                    chain.m_EndCallback(chain.m_Target, chain.m_Label, chain.m_EndCallbackArgs);
                }
            }
            m_EndCalledChains.Clear();
            m_CurrentList.Clear();
            m_CurrentList = m_ChainQueue.Dequeue();
            startFlag = true;
        }

        // Taking the next group drops the marker, along with any further markers directly behind
        // it. The group reached is started as ChainUpdate would start it, with start callbacks and
        // waitStart.
        if (m_ChainQueue.Count > 0)
        {
            m_CurrentList = m_ChainQueue.Dequeue();

            //スキップポイント回避させる
            while (m_CurrentList.Count == 1 && m_CurrentList[0].m_Target == null && m_CurrentList[0].m_Label == "skip")
            {
                m_CurrentList.Clear();
                m_CurrentList = m_ChainQueue.Dequeue();
            }

            foreach (ChainData chain in m_CurrentList)
            {
                if (chain.m_Target != null && chain.m_StartCallback != null)
                {
                    chain.m_StartCallback(chain.m_Target, chain.m_Label, chain.m_StartCallbackArgs);
                }
            }

            StartCoroutine(waitStart());
        }
    }

    /// <summary>
    /// 現在再生中。スキップポイントまで遷移させる
    /// 再生待ち中すべてを実行。
    /// </summary>
    public void AllSkipChain()
    {
        // Runs only when at least one skip marker is queued, and then passes every one of them.
        bool skipEnable = true;
        foreach(List<ChainData> chain in m_ChainQueue.ToArray())
        {
            if(chain.Count == 1)
            {
                if(chain[0].m_Target == null)
                {
                    if(chain[0].m_Label == "skip")
                    {
                        skipEnable = false;
                        break;
                    }
                }
            }
        }
        if(skipEnable)
        {
            return;
        }

        // Each outer pass runs groups to their end up to the next marker, as SkipChain does, drops
        // the marker, and checks the queue again. Example: with X running and a queue of [A, skip,
        // B, skip, C], X and A are finished, the first marker is dropped, B is played and
        // finished, the second marker is dropped, and C is started.
        bool startFlag = false;
        while (!skipEnable)
        {
            while (m_CurrentList != null && (m_CurrentList.Count != 1 || m_CurrentList[0].m_Target != null || m_CurrentList[0].m_Label != "skip"))
            {
                if (startFlag)
                {
                    foreach (ChainData chain in m_CurrentList)
                    {
                        if (chain.m_Target == null)
                        {
                            continue;
                        }
                        if (chain.m_GotoAndStop)
                        {
                            chain.m_Target.GotoAndStop(chain.m_Label);
                        }
                        else
                        {
                            chain.m_Target.GotoAndPlay(chain.m_Label);
                        }
                    }
                }

                bool isPlay = false;
                do
                {
                    isPlay = false;
                    foreach (ChainData chain in m_CurrentList)
                    {
                        if (chain.m_Target != null && chain.m_Target.playing)
                        {
                            isPlay = true;
                        }
                    }

                    if (isPlay)
                    {
                        lwfObject.lwf.ForceExec();
                    }
                }
                while (isPlay);

                foreach (ChainData chain in m_CurrentList)
                {
                    if (chain.m_EndCallback != null && m_EndCalledChains.Add(chain))
                    {
                        chain.m_EndCallback(chain.m_Target, chain.m_Label, chain.m_EndCallbackArgs);
                    }
                }
                m_EndCalledChains.Clear();
                m_CurrentList.Clear();
                m_CurrentList = m_ChainQueue.Dequeue();
                startFlag = true;
            }

            //スキップポイント回避させる
            while (m_CurrentList.Count == 1 && m_CurrentList[0].m_Target == null && m_CurrentList[0].m_Label == "skip")
            {
                m_CurrentList.Clear();
                m_CurrentList = m_ChainQueue.Dequeue();
            }

            // The loop ends once the queue holds no marker. The group after the last marker is
            // then current but not yet started.
            skipEnable = true;
            foreach(List<ChainData> chain in m_ChainQueue.ToArray())
            {
                if(chain.Count == 1)
                {
                    if(chain[0].m_Target == null)
                    {
                        if(chain[0].m_Label == "skip")
                        {
                            skipEnable = false;
                            break;
                        }
                    }
                }
            }
        }

        // The group after the last skip point is already current here, and it is started through
        // waitStart even when nothing else is queued behind it.
        if (m_CurrentList != null)
        {
            //skip連続対応
            while (m_CurrentList.Count == 1 && m_CurrentList[0].m_Target == null && m_CurrentList[0].m_Label == "skip")
            {
                m_CurrentList.Clear();
                m_CurrentList = m_ChainQueue.Dequeue();
            }

            foreach (ChainData chain in m_CurrentList)
            {
                if (chain.m_Target != null && chain.m_StartCallback != null)
                {
                    chain.m_StartCallback(chain.m_Target, chain.m_Label, chain.m_StartCallbackArgs);
                }
            }

            StartCoroutine(waitStart());
        }
    }
    #endregion

    #region SE関係
    /// <summary>
    /// LWFムービー（のフレーム）にSEを再生するフックを設定する
    /// </summary>
    /// <param name="movie">設定対象のムービー(Nullの場合はRootMovie)</param>
    /// <param name="seFileName">SEファイル（ファイル名のみでSEサブディレクトリは自動で設定される）</param>
    /// <param name="frameNumber">SE再生を設定するフレーム</param>
    public void SetSE(string mcName, string seFileName, int frameNumber, bool enableDuplicate = false)
    {
        // SE names get the "Sound/SE/" prefix and false as the fourth argument, where the SetVoice
        // overloads pass true. The frame number goes through unchanged.
        lwfObject.setSoundData(mcName, "Sound/SE/" + seFileName, frameNumber, false, enableDuplicate);
    }

    /// <summary>
    /// LWFムービー（のフレーム）にSEを再生するフックを設定する
    /// </summary>
    /// <param name="movie">設定対象のムービー(Nullの場合はRootMovie)</param>
    /// <param name="seFileName">SEファイル（ファイル名のみでSEサブディレクトリは自動で設定される）</param>
    /// <param name="label">SE再生を設定するフレームラベル</param>
    public void SetSE(string mcName, string seFileName, string label, bool enableDuplicate=false)
    {
        int frameNumber = 0;
        // An empty or null mcName looks the label up on the root movie but is still passed on as
        // given. SearchFrame's result is passed plus one, so a lookup returning 4 sets the hook at
        // frame 5.
        if (string.IsNullOrEmpty(mcName))
        {
            frameNumber = lwfObject.lwf.rootMovie.SearchFrame(label);
        }
        else
        {
            LWF.Movie mc = lwfObject.lwf.SearchMovieInstance(mcName);
            // mcName must name an existing movie here.
            frameNumber = mc.SearchFrame(label);
        }
        lwfObject.setSoundData(mcName, "Sound/SE/" + seFileName, frameNumber+1, false, enableDuplicate);
    }

    /// <summary>
    /// LWFムービー（のフレーム）にSEを再生するフックを設定する
    /// </summary>
    /// <param name="movie">設定対象のムービー(Nullの場合はRootMovie)</param>
    /// <param name="seFileName">SEファイル（ファイル名のみでSEサブディレクトリは自動で設定される）</param>
    /// <param name="frameNumber">SE再生を設定するフレーム</param>
    public void SetSE(LWF.Movie mc, string seFileName, int frameNumber, bool enableDuplicate=false)
    {
        if (mc == null) return;

        // Movie overloads pass Calc.GetFullName(mc) as the movie name. A null movie adds nothing.
        lwfObject.setSoundData(Calc.GetFullName(mc), "Sound/SE/" + seFileName, frameNumber, false, enableDuplicate);
    }

    /// <summary>
    /// LWFムービー（のフレーム）にSEを再生するフックを設定する
    /// </summary>
    /// <param name="movie">設定対象のムービー(Nullの場合はRootMovie)</param>
    /// <param name="seFileName">SEファイル（ファイル名のみでSEサブディレクトリは自動で設定される）</param>
    /// <param name="label">SE再生を設定するフレームラベル</param>
    public void SetSE(LWF.Movie mc, string seFileName, string label, bool enableDuplicate=false)
    {
        int frameNumber = 0;

        if (mc == null) return;
        // Same plus-one frame offset as the name-based label overload.
        frameNumber = mc.SearchFrame(label);

        lwfObject.setSoundData(Calc.GetFullName(mc), "Sound/SE/" + seFileName, frameNumber+1, false, enableDuplicate);
    }
    /// <summary>
    /// LWFムービー（のフレーム）にボイスを再生するフックを設定する
    /// </summary>
    /// <param name="movie">設定対象のムービー(Nullの場合はRootMovie)</param>
    /// <param name="seFileName">ボイスファイル（ファイル名のみでVoiceサブディレクトリは自動で設定される）</param>
    /// <param name="frameNumber">ボイス再生を設定するフレーム</param>
    public void SetVoice(string mcName, string voiceFilePath, int frameNumber, bool enableDuplicate = false)
    {
        // Voice paths are passed as given, with no directory prefix, and with true as the fourth
        // argument.
        lwfObject.setSoundData(mcName, voiceFilePath, frameNumber, true, enableDuplicate);
    }

    /// <summary>
    /// LWFムービー（のフレーム）にボイスを再生するフックを設定する
    /// </summary>
    /// <param name="movie">設定対象のムービー(Nullの場合はRootMovie)</param>
    /// <param name="seFileName">ボイスファイル（ファイル名のみでVoiceサブディレクトリは自動で設定される）</param>
    /// <param name="label">ボイス再生を設定するフレームラベル</param>
    public void SetVoice(string mcName, string voiceFilePath, string label, bool enableDuplicate=false)
    {
        int frameNumber = 0;
        // Same root-movie fallback and plus-one frame offset as the label-based SetSE.
        if (string.IsNullOrEmpty(mcName))
        {
            frameNumber = lwfObject.lwf.rootMovie.SearchFrame(label);
        }
        else
        {
            LWF.Movie mc = lwfObject.lwf.SearchMovieInstance(mcName);
            frameNumber = mc.SearchFrame(label);
        }
        lwfObject.setSoundData(mcName, voiceFilePath, frameNumber + 1, true, enableDuplicate);
    }
    /// <summary>
    /// LWFムービー（のフレーム）にボイスを再生するフックを設定する
    /// </summary>
    /// <param name="movie">設定対象のムービー(Nullの場合はRootMovie)</param>
    /// <param name="seFileName">ボイスファイル（ファイル名のみでVoiceサブディレクトリは自動で設定される）</param>
    /// <param name="frameNumber">ボイス再生を設定するフレーム</param>
    public void SetVoice(LWF.Movie mc, string voiceFilePath, int frameNumber, bool enableDuplicate = false)
    {
        if (mc == null) return;

        lwfObject.setSoundData(Calc.GetFullName(mc), voiceFilePath, frameNumber, true, enableDuplicate);
    }

    /// <summary>
    /// LWFムービー（のフレーム）にボイスを再生するフックを設定する
    /// </summary>
    /// <param name="movie">設定対象のムービー(Nullの場合はRootMovie)</param>
    /// <param name="seFileName">ボイスファイル（ファイル名のみでVoiceサブディレクトリは自動で設定される）</param>
    /// <param name="label">ボイス再生を設定するフレームラベル</param>
    public void SetVoice(LWF.Movie mc, string voiceFilePath, string label, bool enableDuplicate = false)
    {
        int frameNumber = 0;

        if (mc == null) return;
        frameNumber = mc.SearchFrame(label);

        lwfObject.setSoundData(Calc.GetFullName(mc), voiceFilePath, frameNumber + 1, true, enableDuplicate);
    }

    public void ClearSoundData()
    {
        lwfObject.clearSoundData();
    }
    #endregion

    #region デストロイ
    /// <summary>
    /// オブジェクトを破壊する
    /// </summary>
    void OnDestroy()
    {
        // Unregisters this part from the manager, if the manager still exists.
        if (Singleton<LWFManager>.instance != null)
        {
            Singleton<LWFManager>.instance.removePartsArray(this);
        }
    }
    #endregion

    #region 強制実行
    /// <summary>
    /// LWF強制実行
    /// </summary>
    public void ForceExec()
    {
        // Does nothing while no LWF is loaded.
        if (lwfObject != null && lwfObject.lwf != null)
        {
            lwfObject.lwf.ForceExec();
        }
    }
    #endregion
}
