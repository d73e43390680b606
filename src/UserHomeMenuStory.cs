/*
 * Lays out and animates the story page's four buttons in two columns: main and special at x1,
 * intro and sub at x2. initPage stops each button's storyMC on its own label and parks every
 * button hideDx to the right of its column. show and hide tween the buttons in the order main,
 * intro, special, sub, each starting interval seconds after the one before. Button handlers load
 * the story scene with a numeric mode, and the notice methods toggle a "new" clip nested inside a
 * button's storyMC.
 */
using UnityEngine;
using LWF;
using JSON;
using HTTP;

public class UserHomeMenuStory : MonoBehaviour, UIReceiver {

	public LWFParts main;
	public LWFParts intro;
	public LWFParts special;
	public LWFParts sub;

	float duration = 0.4f;
	float interval = 0.05f;

	/// <summary>
	/// Column x values. Hidden positions add hideDx, so main and special hide at 100 + 1400 = 1500,
	/// and intro and sub at 390 + 1400 = 1790.
	/// </summary>
	float x1 = 100f;
	float x2 = 390f;
	float hideDx = 1400f;

	public void initPage () {
		setStoryMC (main, "main");
		setStoryMC (intro, "intro");
		setStoryMC (special, "special");
		setStoryMC (sub, "sub");

		initPos (main, x1 + hideDx);
		initPos (intro, x2 + hideDx);
		initPos (special, x1 + hideDx);
		initPos (sub, x2 + hideDx);
	}

	void setStoryMC (LWFParts lwfParts, string mcName) {
		Movie mc = lwfParts.lwfSearchMovieInstance ("storyMC");
		if (mc != null) {
			mc.GotoAndStop (mcName);
		}
	}

	/// <summary>
	/// Modes passed to the story scene: 1 main, 2 sub, 3 special, 4 intro.
	/// </summary>
	private void e_mainStoryBT(UIEvent ev) {
		changeScene (1);
	}
	
	private void e_subStoryBT(UIEvent ev) {
		changeScene (2);
	}
	
	private void e_specialStoryBT(UIEvent ev) {
		changeScene (3);
	}
	
	private void e_introStoryBT(UIEvent ev) {
		changeScene (4);
	}

	public void showNoticeNewMainMC()
	{
		setNoticeMC (this.main, "main_noticeNewMC", true);
	}
	public void hideNoticeNewMainMC()
	{
		setNoticeMC (this.main, "main_noticeNewMC", false);
	}
	public void showNoticeNewSubMC()
	{
		setNoticeMC (this.sub, "sub_noticeNewMC", true);
	}
	public void hideNoticeNewSubMC()
	{
		setNoticeMC (this.sub, "sub_noticeNewMC", false);
	}
	public void showNoticeNewSpecialMC()
	{
		setNoticeMC (this.special, "special_noticeNewMC", true);
	}
	public void hideNoticeNewSpecialMC()
	{
		setNoticeMC (this.special, "special_noticeNewMC", false);
	}
	public void showNoticeNewIntroMC()
	{
		setNoticeMC (this.intro, "intro_noticeNewMC", true);
	}
	public void hideNoticeNewIntroMC()
	{
		setNoticeMC (this.intro, "intro_noticeNewMC", false);
	}

    /// <summary>
    /// storyMC and the nested subStoryMC must both exist, because neither lookup result is checked
    /// for null.
    /// </summary>
    public void deactivateSubStoryButton()
    {
        this.sub.lwfSearchMovieInstance("storyMC").SearchMovieInstance("subStoryMC", true)
            .GotoAndStop("deactivate");
    }

	/// <summary>
	/// The mode is wrapped in a one-element argument array for the story scene.
	/// </summary>
	private void changeScene(int mode) {
		object[] args = new object[] {
			mode
		};
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("story", args);
	}

	/// <summary>
	/// A null LWFParts is skipped, but inside a non-null one both the storyMC and the named clip
	/// must be found.
	/// </summary>
	private void setNoticeMC(LWFParts lwfParts, string mcName, bool isVisible) {
		if (lwfParts != null) {
			Movie mainNoticeNewMC = lwfParts.lwfSearchMovieInstance ("storyMC").SearchMovieInstance (mcName, true).SetVisible (isVisible);
		}
	}

	public void initPos (LWFParts lwfParts, float x) {
		Vector3 v = lwfParts.gameObject.transform.localPosition;
		v.x = x;
		lwfParts.gameObject.transform.localPosition = v;
	}

	/// <summary>
	/// With an offset of 0, the four tweens start at 0, 0.05, 0.10 and 0.15 seconds.
	/// </summary>
	public void show (float startOffset = 0f) 
	{
		float dy = startOffset;

		iTween.MoveTo (main.gameObject, iTween.Hash (
			"x", x1,
			"islocal", true,
			"time", duration,
			"delay", dy));
		dy += interval;

		iTween.MoveTo (intro.gameObject, iTween.Hash (
			"x", x2,
			"islocal", true,
			"time", duration,
			"delay", dy));
		dy += interval;

		iTween.MoveTo (special.gameObject, iTween.Hash (
			"x", x1,
			"islocal", true,
			"time", duration,
			"delay", dy));
		dy += interval;

		iTween.MoveTo (sub.gameObject, iTween.Hash (
			"x", x2,
			"islocal", true,
			"time", duration,
			"delay", dy));
	}
	
	/// <summary>
	/// Uses the same order and stagger as show, but moves each button to its column x plus hideDx.
	/// </summary>
	public void hide (float startOffset = 0f)
	{
		float dy = startOffset;

		iTween.MoveTo (main.gameObject, iTween.Hash (
			"x", x1 + hideDx,
			"islocal", true,
			"time", duration,
			"delay", dy));
		dy += interval;
		
		iTween.MoveTo (intro.gameObject, iTween.Hash (
			"x", x2 + hideDx,
			"islocal", true,
			"time", duration,
			"delay", dy));
		dy += interval;
		
		iTween.MoveTo (special.gameObject, iTween.Hash (
			"x", x1 + hideDx,
			"islocal", true,
			"time", duration,
			"delay", dy));
		dy += interval;
		
		iTween.MoveTo (sub.gameObject, iTween.Hash (
			"x", x2 + hideDx,
			"islocal", true,
			"time", duration,
			"delay", dy));
	}

	public void UIReceiverReset () {
	}
	
	public GameObject getDelegateUIReceiver () {
		return null;
	}
}
