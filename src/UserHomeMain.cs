/*
 * Slides the home page's menu panel and two banner panels along local x, and runs the festival
 * banner's countdown. initPage snaps all three panels to their shown positions with no animation.
 * show and hide tween them over duration seconds after an optional delay, and also wake or put to
 * sleep the banner-area control. ShowFesBanner takes values already parsed by the caller: it picks
 * the banner frame, writes the countdown text and copies the entry timings into
 * MobileLocalNotification. Update then counts m_restTime down each frame and rewrites the text
 * until it reaches zero.
 */
using UnityEngine;
using JSON;
using HTTP;
using LWF;
using Utils;

public class UserHomeMain : MonoBehaviour {

	public LWFParts menu;
	public LWFParts guildBanner;
    public LWFParts bannerArea;
    public UserHomeBannerParts bannerAreaControl;

	/// <summary>
	/// Tween length in seconds shared by show and hide, so all three panels move over the same span
	/// and arrive together.
	/// </summary>
	float duration = 0.4f;
	float menuShowX = 231.5f;
	/// <summary>
	/// Hidden x values sit well to the right of the shown ones; the two banners share one shown x
	/// and one hidden x.
	/// </summary>
	float menuHideX = 1400f;
    float menuShowX_Banner = 281f;
    float menuHideX_Banner = 1400f;

    /// <summary>
    /// Seconds left on the festival countdown. -1 means no countdown, so Update skips it. 0 means
    /// the countdown has finished; the text stays at zero and Update stops rewriting it.
    /// </summary>
    float m_restTime = -1f;

	/// <summary>
	/// Sets the shown positions at once, keeping y and z, and wakes the banner control, so the page
	/// starts visible before any tween has run.
	/// </summary>
	public void initPage()
	{
        // localPosition is a Vector3 struct, so x is changed on a local copy and then written
        // back; editing the property in place would not compile.
        Vector3 v = menu.transform.localPosition;
        v.x = menuShowX;
        menu.transform.localPosition = v;

        v = bannerArea.transform.localPosition;
        v.x = menuShowX_Banner;
        bannerArea.transform.localPosition = v;

        v = guildBanner.transform.localPosition;
        v.x = menuShowX_Banner;
        guildBanner.transform.localPosition = v;

        bannerAreaControl.SetSleep(false);
	}

	/// <summary>
	/// startOffset delays all three tweens by the same amount, so the panels move as one; the
	/// banner control is woken before they start.
	/// </summary>
	public void show(float startOffset = 0f)
	{
		bannerAreaControl.SetSleep(false);

		iTween.MoveTo(menu.gameObject, iTween.Hash(
			"x", menuShowX,
			"islocal", true,
			"time", duration,
			"delay", startOffset));

		iTween.MoveTo(guildBanner.gameObject, iTween.Hash(
            "x", menuShowX_Banner,
			"islocal", true,
			"time", duration,
			"delay", startOffset));

        iTween.MoveTo(bannerArea.gameObject, iTween.Hash(
            "x", menuShowX_Banner,
            "islocal", true,
            "time", duration,
            "delay", startOffset));
	}

	/// <summary>
	/// The banner control is put to sleep first, then the panels tween to their hidden x with the
	/// same delay and duration as show.
	/// </summary>
	public void hide(float startOffset = 0f)
	{
        bannerAreaControl.SetSleep(true);

        iTween.MoveTo(menu.gameObject, iTween.Hash(
			"x", menuHideX,
			"islocal", true,
			"time", duration,
			"delay", startOffset));

		iTween.MoveTo(guildBanner.gameObject, iTween.Hash(
            "x", menuHideX_Banner,
			"islocal", true,
			"time", duration,
			"delay", startOffset));

        iTween.MoveTo(bannerArea.gameObject, iTween.Hash(
            "x", menuHideX_Banner,
            "islocal", true,
            "time", duration,
            "delay", startOffset));
	}

    /// <summary>
    /// When the guild battle is disabled, the banner shows the default frame and placeholder text,
    /// the countdown stops at -1 and all four notification values are zeroed. Otherwise the frame
    /// is "opening" while is_going and "default" before that, and restTime seeds both the text and
    /// the countdown.
    /// </summary>
    public void ShowFesBanner(bool is_enable_guildbattle, bool is_going, float restTime,
                              int entry1_timeID, int entry2_timeID, float entry1_restTime, float entry2_restTime)
    {

        LWF.Movie banner = guildBanner.lwfSearchMovieInstance("gvgBtnBgMC_normalMC");
        if (!is_enable_guildbattle)
        {
            banner.GotoAndStop("default");

            guildBanner.SetText("text_GvGTime", "--:--:--");
            m_restTime = -1f;

            MobileLocalNotification.Instance.TimeIDToSchoolFestival1 = 0;
            MobileLocalNotification.Instance.TimeIDToSchoolFestival2 = 0;

            MobileLocalNotification.Instance.TimeToSchoolFestival1 = 0f;
            MobileLocalNotification.Instance.TimeToSchoolFestival2 = 0f;

        }
        else
        {
            if (is_going)
            {
                banner.GotoAndStop("opening");
            }
            else
            {
                banner.GotoAndStop("default");
            }

            // The int cast truncates, so 90.7 seconds is formatted as 90.
            guildBanner.SetText("text_GvGTime", StringUtils.StringForSeconds((int)restTime));
            m_restTime = restTime;

            MobileLocalNotification.Instance.TimeIDToSchoolFestival1 = entry1_timeID;
            MobileLocalNotification.Instance.TimeIDToSchoolFestival2 = entry2_timeID;

            MobileLocalNotification.Instance.TimeToSchoolFestival1 = entry1_restTime;
            MobileLocalNotification.Instance.TimeToSchoolFestival2 = entry2_restTime;
        }
    }

    void Update()
    {
        // The countdown runs only while positive. Clamping gives one final update that shows zero,
        // after which this check stops further work. For example, 0.01 left with a deltaTime of
        // 0.016 gives -0.006, which is clamped to 0.
        if (m_restTime > 0f)
        {
            m_restTime -= Time.deltaTime;
            if (m_restTime < 0f)
            {
                m_restTime = 0f;
            }
            guildBanner.SetText("text_GvGTime", StringUtils.StringForSeconds((int)m_restTime));
        }
    }
}
