/*
 * Final tutorial screen. startTo fills the name and referral-code labels, hides code input for the
 * Android store build, and shows the balloon; the first tap slides the footer away. OK sends one
 * bulk request made of a nickname update, an optional referral accept and the tutorial end. If the
 * last result has rewards a popup is shown, then it moves to userHome and saves phase END.
 * is_sending blocks repeat sends until the save callback or a failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialEndScene : SceneBase, UIReceiver
{
	public TutorialBalloonScript	fukidasi;
	public LWFParts         chibi_rinko;
	public TouchArea		touchArea;
	public GameObject		footer;

	/// <summary>
	/// Set when the bulk request is sent. It is cleared only by the save callback or the failure
	/// handler, and e_okBT ignores taps while it is set.
	/// </summary>
	bool is_sending = false;

	/// <summary>
	/// Starts as the default name from the text table; the keyboard callback replaces it.
	/// </summary>
	string playerName = string.Empty;
	string inputedCode = string.Empty;

	GetText textDict;

	public override void Init()
	{
		base.Init();
	}

	void OnDisable()
	{
		if(is_enable_destroy)
		{
			Destroy(gameObject);
		}
	}

	// 初期化
	public override void startTo(object[] args)
	{
		// The text table must exist before the label texts below are set.
		textDict = new GetText("ui_tutorial");
		base.startTo(args);

		Singleton<SceneManager>.instance.enableBackground();
		Singleton<SceneManager>.instance.setBackground("LWF/tutorial/back_campus", SceneManager.BackgroundType.IMAGE);

		playerName = textDict["INPUTPOPUP_DEFAULTNAME"].ToString();

		SetText("text_inputNameTitle", textDict["INPUTPOPUP_NAMETITLE"].ToString());
		SetText("text_inputNameNotice", playerName);
		SetText("text_inputNameAttention", textDict["INPUTPOPUP_NAMECAUTION"].ToString());
		SetText("text_inputCodeTitle", textDict["INPUTPOPUP_CODETITLE"].ToString());
		SetText("text_inputCodeNotice", inputedCode);
		SetText("text_inputCodeAttention", textDict["INPUTPOPUP_CODECAUTION"].ToString());
		//AndroidはアプリダウンロードのURLがわからないのでパーティインストールコードを入力することが出来ない
		if(HTTP.RequestManager.instance.GetAppStatusCode() == HTTP.AppStatusCode.StoreAndroid)
		{
			MC("inputCodeMC").SetVisible(false);
		}
		else
		{
			MC("inputCodeMC").SetVisible(true);
		}

		touchArea.gameObject.SetActive(true);
		touchArea.setListener();
		
		//ちび凛子
		chibi_rinko.SetTexture("chibi_base_tex", "LWF/chibiChara/tex/chibi_rinko_tex");
		chibi_rinko.lwfObject.ScaleTo (2.0f, 2.0f);
		chibi_rinko.lwfObject.MoveTo (-chibi_rinko.lwfObject.lwf.width, -chibi_rinko.lwfObject.lwf.height - 50);
		LWF.Movie chibiMark_movie = chibi_rinko.lwfSearchMovieInstance("chibiMarkMC");
		if(chibiMark_movie != null)
		{
			chibiMark_movie.SetVisible(false);
		}
		
		fukidasi.SetBalloonText("END_1");
		GameObject fobj = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
		iTween.ScaleFrom(fobj, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));

		// The first tap disables the touch area and slides the footer to y = -720.
		touchArea.setEvent(
			(obj)=>
			{
				touchArea.removeListener();
				touchArea.gameObject.SetActive(false);
				GameObject hobj = TweenAnimationDetector.getTweenAnimationDetector(footer).getTranslateObject();
				iTween.MoveTo(hobj, iTween.Hash("y", -720.0f, "time", 0.5f, "EaseType", iTween.EaseType.linear));
			}
		);
	}

	// 終了処理
	public override void backTo(object[] args)
	{
		base.backTo(args);
	}
	
	//UIイベントハンドラリセット
	public void UIReceiverReset()
	{

	}

	//UIイベントハンドラ。シーン切替時にリセット
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	void e_okBT(UIEvent ev)
	{
		if( is_sending )
			return;

		if (!ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		LWFManager.instance.SetPushedButton();
		// Counts the queued posts so that api_num - 1 indexes the tutorial_end result: index 1
		// without a code, index 2 with one.
		int api_num = 0;

		var bulk_req = HTTP.RequestManager.API.bulk();
		bulk_req.AddPost("/api/user/update", new Hashtable(){ { "nickname", playerName } });
		++api_num;

		if(!string.IsNullOrEmpty(inputedCode))
		{
			bulk_req.AddPost("/api/referral/accept", new Hashtable(){ { "referral_code", inputedCode } });
			++api_num;
		}
		bulk_req.AddPost("/api/player/tutorial_end/");
		++api_num;

		is_sending = true;
		bulk_req.Send(
			(response)=>
			{
				//報酬があれば報酬受け取りポップアップ
				if(response.data["results"][api_num - 1]["reward_list"].ToList().Count > 0)
				{
					Singleton<PopupManager>.instance.showGetRewardPopup(response.data["results"][api_num - 1]["reward_list"], textDict["TUTORIALCLEAR_TITLE"].ToString(),
					(name, popup) =>
					{
						// The scene changes before the phase save finishes; is_sending is cleared
						// only when the save calls back.
						popup.hide();
						Singleton<SceneManager>.instance.changeScene("userHome");
							
						HTTP.UserData.Set("START_PARAM", new Dictionary<string, object>(){ {"TUTORIAL_PHASE","END"}, {"USAGE_AGREEMENT", "YES"} },
							(obj)=>
							{
								Partytrack.sendEvent(16718);
								is_sending = false;
							});

					}, false
					);
				}
				else
				{
						Singleton<SceneManager>.instance.changeScene("userHome");
					
						HTTP.UserData.Set("START_PARAM", new Dictionary<string, object>(){ {"TUTORIAL_PHASE","END"}, {"USAGE_AGREEMENT", "YES"} },
							(obj)=>
							{
								Partytrack.sendEvent(16718);
								is_sending = false;
							});
				}
			},
			(response)=>
			{
				// On failure the flag is cleared so OK can be pressed again.
				is_sending = false;
			}
		);
	}

	void e_inputCodeBT( UIEvent ev )
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		LWFManager.instance.SetPushedButton();

		// The keyboard starts with the current code; the second callback argument is stored and
		// shown as the new code.
		KeyboardManager.instance.OpenKeyboard(
			(arg1, arg2)=>{
				SetText("text_inputCodeNotice", arg2);
				inputedCode = arg2;
			}, inputedCode
		);
	}


	void e_inputNameBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		LWFManager.instance.SetPushedButton();

		KeyboardManager.instance.OpenKeyboard(
			(arg1, arg2)=>{
				SetText("text_inputNameNotice", arg2);
				playerName = arg2;
			}, playerName
		);
		// The 20-character limit is set after the keyboard is opened.
		KeyboardManager.instance.SetLimit(20);

	}

}
