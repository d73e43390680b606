/*
 * Toggles badge clips and the beginner-guide layout inside one LWF part, and routes its buttons to
 * the news popup, the present box, the subject scene or an external guide URL. UserHomeScene
 * drives the badges and guide from home data through loadSubject, the news and gift badge methods
 * and showBeginnerGuide or hideBeginnerGuide.
 */
using UnityEngine;

public class UserHomeSideMenu : MonoBehaviour, UIReceiver
{
	public LWFParts sideMenu;

	// 初心者ガイドのURL
	public string beginnerGuideURL;
	
	/// <summary>
	/// Does nothing when the part is unassigned or the clip is not found, so a mistyped clip name
	/// changes nothing and raises no error.
	/// </summary>
	private void setVisibleMC(string mc_name, bool active)
	{
		if ( this.sideMenu != null )
		{
			LWF.Movie movie = this.sideMenu.lwfSearchMovieInstance( mc_name );
			if ( movie != null ) movie.SetVisible( active );
		}
	}
	
	private void setMCGotoAndStop(string mc_name, string label)
	{
		if ( this.sideMenu != null )
		{
			LWF.Movie movie = this.sideMenu.lwfSearchMovieInstance( mc_name );
			if ( movie != null ) movie.GotoAndStop( label );
		}
	}

	public void hideSubjectBadge()
	{
		setVisibleMC("alert_homeworkMC", false);
	}

	public void showSubjectBadge()
	{
		setVisibleMC("alert_homeworkMC", true);
	}
	
	public void hideNewsBadge()
	{
		setVisibleMC("alert_newsMC", false);
	}

	public void showNewsBadge()
	{
		setVisibleMC("alert_newsMC", true);
	}
	
	public void hideGiftBadge()
	{
		setVisibleMC("alert_presentMC", false);
	}

	public void showGiftBadge()
	{
		setVisibleMC("alert_presentMC", true);
	}

	/// <summary>
	/// 初心者ガイドアイコン非表示
	/// </summary>
	public void hideBeginnerGuide()
	{
		// Cleared so that e_beginnerGuideBT ignores taps while the three-button layout is shown.
		beginnerGuideURL = null;
		
		setMCGotoAndStop("leftSideBtnsMC", "3btn");
	}

	/// <summary>
	/// 初心者ガイドアイコン表示
	/// </summary>
	public void showBeginnerGuide(string url)
	{
		// Stored for e_beginnerGuideBT, and the four-button layout that includes the guide icon is
		// shown.
		beginnerGuideURL = url;
		
		setMCGotoAndStop("leftSideBtnsMC", "4btn");
	}

	public void loadSubject(bool has_reward)
	{
		if (has_reward)
		{
			showSubjectBadge();
		}
		else
		{
			hideSubjectBadge();
		}
	}

	public void UIReceiverReset () {}

	public GameObject getDelegateUIReceiver () { return null;	}

	// イベント //
	// ニュースボタン
	private void e_newsBT( UIEvent ev )
	{
		LWFManager.instance.SetPushedButton();
		
		PopupParts popup = PopupManager.instance.show("Popup.newsInfoNewInfoBase", gameObject);
	    NewsInfoScript newsInKscript = popup.GetComponent<NewsInfoScript>();

	    if (newsInKscript != null)
	    {
	        newsInKscript.setItem();
	    }
	}
	
	// プレゼントボタン
	private void e_presentBT( UIEvent ev )
	{
		LWFManager.instance.SetPushedButton();
		
		SceneManager.instance.changeScene("PresentBox");
	}
	
	// 宿題ボタン
	private void e_homeworkBT( UIEvent ev )
	{
		LWFManager.instance.SetPushedButton();

		SceneManager.instance.changeScene("subject");
	}
	
	// 初心者ガイドボタン
	private void e_beginnerGuideBT( UIEvent ev )
	{
		// Without a URL the tap is ignored and no push sound plays.
		if(!string.IsNullOrEmpty(this.beginnerGuideURL))
		{
			LWFManager.instance.SetPushedButton();
			
			Application.OpenURL( this.beginnerGuideURL );
		}
	}
}
