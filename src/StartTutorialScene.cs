/*
 * Drives the opening tutorial. A coroutine fades the campus scene in, runs chibi_rinko on screen
 * and shows the balloon; after a tap it fades through white to a classroom with seven tappable
 * character frames. Tapping a frame stores its index in selectedIndex, fills the detail panel from
 * charactorDataList and loads the Live2D model. Cancel slides the panel away and restores the
 * frames; OK centres the model and starts its introduction. Two more taps post the chosen ID to
 * the tutorial API, chain the gacha movie with any cut-ins from that request, and end by saving
 * the tutorial phase and opening tutorialGachaResult. startTo must build charactorDataList before
 * any frame is tapped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StartTutorialScene : SceneBase, UIReceiver
{
	public GameObject		selectBaseMenu;		//デバッグ用に選択用メニューも必要
	/// <summary>
	/// Fades are made by animating the alpha of this object's shared material in white, so any
	/// other renderer using the same material changes with it.
	/// </summary>
	public GameObject		fadeObj;

	/// <summary>
	/// Speech balloon; its numeric texts also play the matching voice clip.
	/// </summary>
	public TutorialBalloonScript	fukidasi;
	public LWFParts         chibi_rinko;
	public TouchArea		touchArea;

	public GameObject			footerRoot;
	public GameObject			headerRoot;
	public GameObject			CharactorRoot;
	/// <summary>
	/// Needs at least seven entries: startTo wires indexes 0 to 6 and CharactorSelect loops over
	/// seven, so a shorter list throws ArgumentOutOfRangeException.
	/// </summary>
	public List<LWFParts>		CharactorPartsList		= null;

	public Live2DModel selectedChara;
	public Live2DParts selectedCharaParts;
	public LWFParts		charaDetialParts;
	public LWFParts		touchMeIcon;

	/// <summary>
	/// Indexed by the same frame index as CharactorPartsList and charactorDataList, so its order
	/// must match the frame order.
	/// </summary>
	public List<int> charactorIDList;
	List<MCharactor> charactorDataList;

	/// <summary>
	/// Index of the tapped frame, set in MoveCharactor and read by ShowPopupConfirm and by the
	/// tutorial POST.
	/// </summary>
	int selectedIndex;

	float default_x;

	/// <summary>
	/// Set from the tutorial response just before PlayWait starts, and handed to the gacha result
	/// scene when the movie chain ends.
	/// </summary>
	JSON.JsonParse gachaData;    //ガチャデータ保存用

	/// <summary>
	/// Filled by CutinReceiver while the tutorial request runs and cleared before each send, so a
	/// retried send does not add the same cut-ins twice.
	/// </summary>
	List<AbstractMovie> cutinList = new List<AbstractMovie>();

	/// <summary>
	/// When the inherited is_enable_destroy flag is set, disabling the scene destroys its whole
	/// GameObject.
	/// </summary>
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
		base.startTo(args);

		// These stay hidden until the coroutine reaches the step that shows them.
		selectBaseMenu.SetActive(false);
		fukidasi.gameObject.SetActive(false);
		touchArea.gameObject.SetActive(false);

		Singleton<SceneManager>.instance.enableBackground();
		Singleton<SceneManager>.instance.setBackground("LWF/tutorial/back_campus", SceneManager.BackgroundType.IMAGE);

		//ちび凛子
		chibi_rinko.SetTexture("chibi_base_tex", "LWF/chibiChara/tex/chibi_rinko_tex");
		// Doubles the size, then offsets the movie by its own width and by its height plus 50 as
		// the starting spot for the run-in tween.
		chibi_rinko.lwfObject.ScaleTo (2.0f, 2.0f);
		chibi_rinko.lwfObject.MoveTo (-chibi_rinko.lwfObject.lwf.width, -chibi_rinko.lwfObject.lwf.height - 50);
		// The search can return null, so the mark is hidden only when that movie exists.
		LWF.Movie chibiMark_movie = chibi_rinko.lwfSearchMovieInstance("chibiMarkMC");
		if(chibiMark_movie != null)
		{
			chibiMark_movie.SetVisible(false);
		}


		CharactorRoot.SetActive(false);
		//キャラクター
		foreach(LWFParts parts in CharactorPartsList)
		{
			parts.gameObject.SetActive(false);
		}
		// singleTapCallback gives only a position and a button, so each frame gets its own handler
		// with the index fixed in code.
		CharactorPartsList[0].singleTapCallback = this.MoveCharactor_0;
		CharactorPartsList[1].singleTapCallback = this.MoveCharactor_1;
		CharactorPartsList[2].singleTapCallback = this.MoveCharactor_2;
		CharactorPartsList[3].singleTapCallback = this.MoveCharactor_3;
		CharactorPartsList[4].singleTapCallback = this.MoveCharactor_4;
		CharactorPartsList[5].singleTapCallback = this.MoveCharactor_5;
		CharactorPartsList[6].singleTapCallback = this.MoveCharactor_6;

		// One entry per ID, in the same order as charactorIDList.
		charactorDataList = new List<MCharactor>();
		foreach(int charID in charactorIDList)
		{
			charactorDataList.Add(MCharactor.Get(charID));
		}

		//live2D
		selectedChara.gameObject.SetActive(false);

		StartCoroutine(tutorialStart ());
	}

	/// <summary>
	/// Each MoveCharactor_n marks the button as pushed, then runs the shared selection logic for
	/// frame n.
	/// </summary>
	void MoveCharactor_0(Vector2 pos, LWF.Button button)
	{
		LWFManager.instance.SetPushedButton();
		MoveCharactor(0);
	}
	void MoveCharactor_1(Vector2 pos, LWF.Button button)
	{
		LWFManager.instance.SetPushedButton();
		MoveCharactor(1);
	}
	void MoveCharactor_2(Vector2 pos, LWF.Button button)
	{
		LWFManager.instance.SetPushedButton();
		MoveCharactor(2);
	}
	void MoveCharactor_3(Vector2 pos, LWF.Button button)
	{
		LWFManager.instance.SetPushedButton();
		MoveCharactor(3);
	}
	void MoveCharactor_4(Vector2 pos, LWF.Button button)
	{
		LWFManager.instance.SetPushedButton();
		MoveCharactor(4);
	}
	void MoveCharactor_5(Vector2 pos, LWF.Button button)
	{
		LWFManager.instance.SetPushedButton();
		MoveCharactor(5);
	}
	void MoveCharactor_6(Vector2 pos, LWF.Button button)
	{
		LWFManager.instance.SetPushedButton();
		MoveCharactor(6);
	}

	/// <summary>
	/// alpha = Lerp(1, 0, t / 1). At t = 0.5 s alpha is 0.5, and the loop ends once t reaches 1 s,
	/// because Lerp clamps to 0. Time is added after the yield, so the first frame is fully opaque.
	/// </summary>
	IEnumerator tutorialStart()
	{
		Material fadeMaterial = fadeObj.renderer.sharedMaterial;

		float alpha = 1.0f;
		float deltaTime = 0.0f;

		while(alpha > 0)
		{
			alpha = Mathf.Lerp(1.0f, 0.0f, deltaTime / 1.0f);
			fadeMaterial.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			yield return null;
			deltaTime += Time.deltaTime;
		}

		// Tweens move the translate object from TweenAnimationDetector, not the part itself.
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(chibi_rinko.gameObject).getTranslateObject();

		chibi_rinko.lwfSearchMovieInstance("chibiMC").GotoAndPlay("runningL");

		// A 2-second linear run to x = -440. The wait below has the same length, so the idle
		// animation starts as the run ends.
		iTween.MoveTo(obj, iTween.Hash("x", -440.0f, "time", 2.0f, "EaseType", iTween.EaseType.linear));

		yield return new WaitForSeconds(2.0f);

		chibi_rinko.lwfSearchMovieInstance("chibiMC").GotoAndPlay("idling");
		yield return new WaitForSeconds(0.33f);

		fukidasi.gameObject.SetActive(true);
		fukidasi.SetBalloonText(1);
		GameObject fobj = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
		// ScaleFrom starts the balloon at half size and bounces it back to full size.
		iTween.ScaleFrom(fobj, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));

		yield return new WaitForSeconds(0.5f);

		this.touchArea.gameObject.SetActive(true);
		this.touchArea.setListener();
		// The handler removes the listener and hides the area first, so only one tap can start
		// CharactorSelect.
		touchArea.setEvent(
			(self)=>
			{
				self.removeListener();
				self.gameObject.SetActive(false);
				Singleton<SoundManager>.instance.stopVoice(-1);
				StartCoroutine(CharactorSelect());
			}
		);
	}

	IEnumerator CharactorSelect()
	{
		Material fadeMaterial = fadeObj.renderer.sharedMaterial;

		// The touch area is active with no event until the classroom balloon is shown.
		this.touchArea.gameObject.SetActive(true);
		this.touchArea.setListener();
		this.touchArea.setEvent(null);

		float alpha = 0.0f;
		float deltaTime = 0.0f;

		// Fades to opaque white; the background and frames are swapped while the screen is fully
		// covered.
		while(alpha < 1)
		{
			alpha = Mathf.Lerp(0.0f, 1.0f, deltaTime / 1.0f);
			fadeMaterial.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			yield return null;
			deltaTime += Time.deltaTime;
		}

		fukidasi.gameObject.SetActive(false);

		Singleton<SceneManager>.instance.setBackground("LWF/tutorial/back_schoolroom", SceneManager.BackgroundType.IMAGE);
		CharactorRoot.SetActive(true);

		//キャラクター
		int count = 7;
		for(int i=0; i<count; i++)
		{
			LWFParts lwfParts = CharactorPartsList[i];

			lwfParts.gameObject.SetActive(true);
			// Frame i shows movie frame i + 1, so frame 0 shows movie frame 1.
			lwfParts.lwfSearchMovieInstance("charaListMC").GotoAndStop(i+1);
		}
		selectBaseMenu.SetActive(true);

		// Holds the white screen for half a second, then fades back in as above.
		yield return new WaitForSeconds(0.5f);

		alpha = 1.0f;
		deltaTime = 0.0f;

		while(alpha > 0)
		{
			alpha = Mathf.Lerp(1.0f, 0.0f, deltaTime / 1.0f);
			fadeMaterial.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			yield return null;
			deltaTime += Time.deltaTime;
		}

		chibi_rinko.lwfSearchMovieInstance("chibiMC").GotoAndPlay("tilt_highTouchR");

		fukidasi.gameObject.SetActive(true);
		fukidasi.SetBalloonText(14);
		GameObject fobj = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
		iTween.ScaleFrom(fobj, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));

		yield return new WaitForSeconds(0.5f);

		// The next tap slides the footer down to y = -720.
		touchArea.setEvent(
			(self)=>
			{
				self.removeListener();
				self.gameObject.SetActive(false);
				Singleton<SoundManager>.instance.stopVoice(-1);
				GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(footerRoot).getTranslateObject();
				iTween.MoveTo(obj, iTween.Hash("y", -720.0f, "time", 0.5f, "EaseType", iTween.EaseType.linear));
			}
		);
	}

	// 終了処理
	public override void backTo(object[] args)
	{
		base.backTo(args);
	}

	//UIイベントハンドラ。シーン切替時にリセット
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	//UIイベントハンドラリセット
	public void UIReceiverReset()
	{

	}

	void PopupDetailSetDeactive()
	{

	}

	/// <summary>
	/// Fills the detail panel from charactorDataList[selectedIndex]: Data values need ToString,
	/// Text values are strings. The confirm line substitutes the character name into the
	/// CONFIRMCHARACTOR text. An already loaded model is released before loading the new ID. The
	/// model is set to (-320, 60) and MoveFrom slides it in from x = -1080 over 0.5 s. The panel is
	/// placed at (250, 65) and rises from y = -720.
	/// </summary>
	void ShowPopupConfirm()
	{
		GetText text = new GetText("ui_tutorial");

		var charactorData = charactorDataList[selectedIndex];

		charaDetialParts.lwfSearchMovieInstance("charaDetailMC").GotoAndStop(selectedIndex + 1);

		charaDetialParts.SetText("text_name", charactorData.Name);
		charaDetialParts.SetText("text_hurigana", charactorData.Data["ruby"].ToString());
		charaDetialParts.SetText("text_cv", charactorData.Data["cv"].ToString());
		charaDetialParts.SetText("text_schoolName", charactorData.Text["GROUP_NAME"]);	//校名
		charaDetialParts.SetText("text_schoolYear", charactorData.Text["CLASS_NAME"]);	//学年
		charaDetialParts.SetText("text_studentNumber", charactorData.Text["STUDENT_NUMBER"]);	//出席番号
		charaDetialParts.SetText("text_birthday", charactorData.Text["BIRTHDAY"]);
		charaDetialParts.SetText("text_constellation", charactorData.Text["CONSTELLATION"]);
		charaDetialParts.SetText("text_blood", charactorData.Text["BLOOD_TYPE"]);
		charaDetialParts.SetText("text_graduate", charactorData.Text["BIRTHPLACE_DETAIL"]);
		charaDetialParts.SetText("text_height", charactorData.Text["HEIGHT"]);
		charaDetialParts.SetText("text_weight", charactorData.Text["WEIGHT"]);
		charaDetialParts.SetText("text_size", charactorData.Text["THREE_SIZE"]);
		charaDetialParts.SetText("text_belong", charactorData.Text["CLUB_CATEGORY"]);
		charaDetialParts.SetText("text_interest", charactorData.Data["hobby_text"].ToString());
		charaDetialParts.SetText("text_favorite", charactorData.Data["favorite_text"].ToString());


		charaDetialParts.SetText("text_confirm", text["CONFIRMCHARACTOR"].Trans(new Hashtable(){{"chara", charactorData.Name}}));

		int charaID = charactorIDList[selectedIndex];
		if (selectedChara.isInitialized())
		{
			selectedChara.release();
		}
		selectedChara.load(charaID, 1);
		selectedChara.gameObject.SetActive(true);

		selectedChara.startMotion("idle", 0);

		GameObject charaObj = TweenAnimationDetector.getTweenAnimationDetector(selectedChara.gameObject).getTranslateObject();
		charaObj.transform.localPosition = new Vector3(-320.0f, 60.0f, 0.0f);
		iTween.MoveFrom(charaObj, iTween.Hash("x", -1080.0f, "time", 0.5f, "EaseType", iTween.EaseType.easeInExpo, "islocal", true));

		GameObject objTweenDetector = TweenAnimationDetector.getTweenAnimationDetector(charaDetialParts.gameObject).getTranslateObject();
		objTweenDetector.transform.localPosition = new Vector3(250.0f, 65.0f, 0.0f);
		iTween.MoveFrom(objTweenDetector, iTween.Hash("y", -720.0f, "time", 0.5f, "EaseType", iTween.EaseType.easeInExpo, "islocal", true));
	}

	/// <summary>
	/// Drops the panel to y = -720 over 0.5 s, and its completion calls ResetSelectCharactor by
	/// name on this object. The model leaves for x = -1080 in 0.3 s, before the panel finishes.
	/// </summary>
	void HidePopupConfirm()
	{
		GameObject objTweenDetector = TweenAnimationDetector.getTweenAnimationDetector(charaDetialParts.gameObject).getTranslateObject();
		iTween.MoveTo(objTweenDetector, iTween.Hash("y", -720.0f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutExpo, "oncomplete", "ResetSelectCharactor", "oncompletetarget", gameObject));
		GameObject charaObj = TweenAnimationDetector.getTweenAnimationDetector(selectedChara.gameObject).getTranslateObject();
		iTween.MoveTo(charaObj, iTween.Hash("x", -1080.0f, "time", 0.3f, "EaseType", iTween.EaseType.easeOutExpo, "islocal", true));
	}

	/// <summary>
	/// Slides the footer down by 720 and the header up by 720 at the same time.
	/// </summary>
	void FrameOutParts()
	{
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(footerRoot).getTranslateObject();
		iTween.MoveTo(obj, iTween.Hash("y", -720.0f, "time", 0.5f, "EaseType", iTween.EaseType.linear));
		GameObject obj2 = TweenAnimationDetector.getTweenAnimationDetector(headerRoot).getTranslateObject();
		iTween.MoveTo(obj2, iTween.Hash("y", 720.0f, "time", 0.5f, "EaseType", iTween.EaseType.linear));
	}

	//キャラクター情報選択時に移動
	void MoveCharactor(int index)
	{
		selectedIndex = index;
		ShowPopupConfirm();

		foreach(LWFParts parts in CharactorPartsList)
		{
			GameObject rotateObj = TweenAnimationDetector.getTweenAnimationDetector(parts.gameObject).getTranslateObject();
			iTween.RotateTo(rotateObj, iTween.Hash("y", 90.0f, "time", 1.0f, "EaseType", iTween.EaseType.easeOutCubic, "oncomplete", "OnMoveCharacterEnd", "oncompleteparams", parts, "oncompletetarget", gameObject));
			parts.removeListener();
		}
	}
	/// <summary>
	/// Receives the part passed as oncompleteparams by the rotate tween.
	/// </summary>
	public void OnMoveCharacterEnd(LWFParts parts)
	{
		parts.gameObject.SetActive(false);
	}

	//キャラクター枠を戻す
	void FrameInParts()
	{
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(footerRoot).getTranslateObject();
		iTween.MoveTo(obj, iTween.Hash("y", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.linear));
		GameObject obj2 = TweenAnimationDetector.getTweenAnimationDetector(headerRoot).getTranslateObject();
		iTween.MoveTo(obj2, iTween.Hash("y", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.linear));
	}
	/// <summary>
	/// Reactivates each frame that OnMoveCharacterEnd hid, turns it back to y = 0 and restores its
	/// listener.
	/// </summary>
	void ResetCharactor()
	{
		foreach(LWFParts parts in CharactorPartsList)
		{
			parts.gameObject.SetActive(true);
			GameObject rotateObj = TweenAnimationDetector.getTweenAnimationDetector(parts.gameObject).getTranslateObject();
			iTween.RotateTo(rotateObj, iTween.Hash("y", 0.0f, "time", 1.0f, "EaseType", iTween.EaseType.easeOutCubic));
			parts.setListener();
		}
	}
	/// <summary>
	/// Runs on completion of the panel tween in HidePopupConfirm; stops the model's voice, then
	/// brings the frames back.
	/// </summary>
	void ResetSelectCharactor()
	{
		selectedChara.stopVoice();
		ResetCharactor();
	}

	//キャラ情報表示時の操作
	void e_choice1BT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp() )
		{
			MoveCharactor(0);
			FrameOutParts();
		}
	}

	void e_choice2BT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp() )
		{
			MoveCharactor(1);
			FrameOutParts();
		}
	}

	void e_choice3BT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp() )
		{
			MoveCharactor(2);
			FrameOutParts();
		}
	}

	void e_cancelBT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp() )
		{
			LWFManager.instance.SetCanceledButton();
			HidePopupConfirm();
		}
	}

	/// <summary>
	/// Collects each cut-in movie the request hands back, in arrival order; className is not used
	/// here.
	/// </summary>
	void CutinReceiver(string className, AbstractMovie movie)
	{
		cutinList.Add(movie);
	}

	/// <summary>
	/// Runs when the model reaches x = 0 after OK. It plays the introduction motion, turns off eye
	/// tracking and removes every reaction rect. It iterates a ToArray copy, because removing items
	/// from the collection being enumerated would throw.
	/// </summary>
	void SetInfoMotion()
	{
		selectedChara.startMotion("introduction", 1, 1000);
		selectedChara.isEyeTarget = false;

		foreach(ReactionRect reaction in selectedChara.reactions.ToArray())
		{
			selectedChara.removeReactionRect(reaction);
		}

		touchArea.gameObject.SetActive(true);
		touchArea.setListener();
		// A two-tap sequence: the first tap shows balloon text 2 and replaces the event; the
		// second tap sends the request.
		touchArea.setEvent(
			(self)=>
			{
				selectedChara.stopVoice();
				chibi_rinko.lwfSearchMovieInstance("chibiMC").GotoAndPlay("front_banzai");
				fukidasi.gameObject.SetActive(true);
				fukidasi.SetFrame("L_up");
				fukidasi.SetBalloonText(2);
				GameObject fobj = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
				iTween.ScaleFrom(fobj, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));

				self.setEvent(
					(obj)=>
					{
						obj.gameObject.SetActive(false);
						obj.removeListener();
						Singleton<SoundManager>.instance.stopVoice(-1);

						// Posts the chosen ID. On failure the touch area is shown again with its
						// listener, so the second tap can be retried.
						var req = HTTP.RequestManager.API.post("/api/player/tutorial/");
						req.SetData("charactor_id", charactorIDList[selectedIndex]);
						cutinList.Clear();
						req.CutinReceiver(CutinReceiver);
						req.Send(
							(response)=>
							{
								// On success the frames are moved far down and the model is
								// released. The gacha movie is queued before the cut-ins, so it
								// plays first.
								CharactorRoot.transform.position = new Vector3(0, -1080, 0);
								selectedChara.gameObject.SetActive(false);
								selectedChara.release();

								MovieChainer chainer = MovieManager.NewChain();

								GachaMovie gm = new GachaMovie(response.data["gacha"]);
								chainer.Add(gm);
								foreach(AbstractMovie movie in cutinList)
								{
									chainer.Add(movie);
								}
								
								//BGM
								Singleton<SoundManager>.instance.playBGMWithCrossFade("BGM/top02");
							
								CharactorRoot.SetActive(false);
								chibi_rinko.gameObject.SetActive(false);
								fukidasi.gameObject.SetActive(false);
								gachaData = response.data["gacha"];
								StartCoroutine("PlayWait", chainer);
							},
							(response)=>
							{
								obj.gameObject.SetActive(true);
								obj.setListener();
							}
						);


					}
				);
			}
		);
	}

	/// <summary>
	/// Yields one frame before unloading textures and playing the chain. When the chain finishes it
	/// sends a tracking event, frees textures and unused assets, saves the next tutorial phase,
	/// starts quest data loading and opens the result scene with gachaData.
	/// </summary>
	IEnumerator PlayWait(MovieChainer mm)
	{
		yield return null;

		UnloadTexture();
				mm.Play(
					()=>
					{
						Partytrack.sendEvent(16719);
						UnloadTexture();
						GlobalObject.Disk.TextureCacheClear();
						Resources.UnloadUnusedAssets();

						#region チュートリアル完了(ガチャ演出済み)をセーブ
						// The save callback is empty, and the scene change below does not wait for
						// it.
						HTTP.UserData.Set("START_PARAM", new Dictionary<string, object>(){ {"TUTORIAL_PHASE", "tutorialQuestLesson:0"}, {"USAGE_AGREEMENT", "YES"} }, (userdata)=>{ });
						#endregion

					//キャラクターセレクト終了
					Singleton<MasterData>.instance.StartQuestDataLoad();
					Singleton<SceneManager>.instance.changeScene("tutorialGachaResult", new object[]{ gachaData });
				}
			);
	}

	//キャラ情報表示時閉じるボタン
	void e_okBT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp() )
		{
			LWFManager.instance.SetPushedButton();

			selectedChara.stopVoice();
			//ボイス終了
			touchMeIcon.gameObject.SetActive(false);

			//情報画面を閉じる
			GameObject objTweenDetector = TweenAnimationDetector.getTweenAnimationDetector(charaDetialParts.gameObject).getTranslateObject();
			iTween.MoveTo(objTweenDetector, iTween.Hash("y", -720.0f, "time", 0.3f, "EaseType", iTween.EaseType.easeOutExpo));
			//選んだキャラクター
			GameObject charaObj = TweenAnimationDetector.getTweenAnimationDetector(selectedChara.gameObject).getTranslateObject();
			iTween.MoveTo(charaObj, iTween.Hash("x", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.linear, "islocal", true, "oncomplete", "SetInfoMotion", "oncompletetarget", gameObject));
			GameObject footerObj = TweenAnimationDetector.getTweenAnimationDetector(footerRoot).getTranslateObject();
			iTween.MoveTo(footerObj, iTween.Hash("y", 0.0f, "time", 0.5f, "EaseType", iTween.EaseType.linear));

			fukidasi.gameObject.SetActive(false);
			chibi_rinko.lwfSearchMovieInstance("chibiMC").GotoAndPlay("tilt_normalR");
		}
	}
}
