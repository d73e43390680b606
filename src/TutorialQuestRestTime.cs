/*
 * Runs a tutorial rest-time quiz scene in which a chibi guide and its balloon appear first, then a
 * question with up to four answers, then the selected answer's reaction and any reward animations.
 * startTo hides every effect and lays out the first question; when the guide's balloon is tapped,
 * localInit_Tutorial brings the question in. A choice handler starts choiceSelection_Tutorial,
 * which grades the answer and, on the next tap, adds rank experience and queues a reward. Rewards
 * then cycle through setRewardAnime_Tutorial, waitStartRewardAnim_Tutorial and
 * waitEndRewardAnim_Tutorial, one tap each, until rewardQueue is empty and the scene changes. Each
 * step re-arms touchArea with a handler that removes itself on its first tap.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Quest;

public class TutorialQuestRestTime : QuestRestTimeScene
{
	/// <summary>
	/// Scaled, moved and hidden in startTo; ShowRinko reactivates it and HideRinko hides it at the
	/// end of its exit chain.
	/// </summary>
	public LWFParts chibi_rinko;			// リンコ
	/// <summary>
	/// Shown by ShowTextBox when the chibi's spin-and-jump animation ends; the tween target found
	/// through TweenAnimationDetector is scaled, not this object directly.
	/// </summary>
	public TutorialBalloonScript fukidasi;	// ちびキャラの吹き出し

	// 解凍待ち
	private bool is_wait = false;

	public override void startTo(object[] args){
		// フェードインを敷いて貰えないのでタップ封じる
		Singleton<SceneManager>.instance.DisableHardKey();

		// 背景表示
		Singleton<SceneManager>.instance.setBackground("LWF/quest/Quest/class0"+Singleton<QuestManager>.instance.GetDifficulty(), SceneManager.BackgroundType.IMAGE);

		// Sound effects are registered on named movies before any of them play; ThemeChara gets
		// three entries and DropItem two, all on the same movie per part.
		GetLWFParts("ApRecovery").SetSE("apRecovery", "received", 10);
		GetLWFParts("BpRecovery").SetSE("bpRecovery", "received", 10);
		GetLWFParts("ThemeChara").SetSE("themeCharaMC", "l_start", 13);
		GetLWFParts("ThemeChara").SetSE("themeCharaMC", "yes", 28);
		GetLWFParts("ThemeChara").SetSE("themeCharaMC", "battle_down", 45);
		GetLWFParts("PopularUp").SetSE("poppularUp", "battle_up", 8);
		GetLWFParts("LoveUp").SetSE("loveUp", "battle_up", 8);
		GetLWFParts("DropItem").SetSE("getItemMC", "item", 42);
		GetLWFParts("DropItem").SetSE("getItemMC", "item", 22);

		// touchArea must be active because ShowTextBox and every later step attach their tap
		// handlers to it.
		touchArea.gameObject.SetActive(true);

		QuestManager.instance.ChoiceRestTimeReward(1, "A");

		// アニメチビ初期化
		chibi_rinko.SetTexture("chibi_base_tex", "LWF/chibiChara/tex/chibi_rinko_tex");
		// The move is derived from the LWF's own size: a 100 by 80 movie ends at (-100, -130).
		chibi_rinko.lwfObject.ScaleTo(2f, 2f);
		chibi_rinko.lwfObject.MoveTo(-chibi_rinko.lwfObject.lwf.width, (-chibi_rinko.lwfObject.lwf.height) - 50);
		LWF.Movie mc = chibi_rinko.lwfSearchMovieInstance("chibiMarkMC");
		// The null check lets a chibi movie without chibiMarkMC pass without error.
		if (mc != null) { mc.SetVisible(false); }
		// Both start hidden; ShowRinko and ShowTextBox turn them on.
		chibi_rinko.gameObject.SetActive(false);
		fukidasi.gameObject.SetActive(false);

		// Every reward and grade effect starts hidden so that later steps show only the one they
		// pick.
		GetLWFParts("DropItem").gameObject.SetActive(false);
		GetLWFParts("ApRecovery").gameObject.SetActive(false);
		GetLWFParts("BpRecovery").gameObject.SetActive(false);
		GetLWFParts("PopularUp").gameObject.SetActive(false);
		GetLWFParts("LoveUp").gameObject.SetActive(false);
		GetLWFParts("BadEffect").gameObject.SetActive(false);
		GetLWFParts("ExcellentEffect").gameObject.SetActive(false);
		GetLWFParts("PerfectEffect").gameObject.SetActive(false);

		// チュートリアル用データ作成
		question_id = (int)args[0];
		// args[0] must be a boxed int; the cast throws otherwise, and the same value is read again
		// when localInit_Tutorial starts.
		JSON.JsonParse question = QuestManager.instance.GetQuestionData(question_id);
		// The question data must carry charactor_id, is_rare and text, all read in this method.
		int charaID = question["charactor_id"].ToInt();
		answer_list = QuestManager.instance.GetAnswerData(question_id);
		chractor = MCharactor.Get(charaID);

		// キャラセッティング
		// テクスチャ
		LWFParts themeCharaLwf = GetLWFParts("ThemeChara");
		LWF.Movie themeCharaMC = themeCharaLwf.lwfSearchMovieInstance("themeCharaMC");
		LWF.Movie themeChara = themeCharaMC.SearchMovieInstance("themeChara");
		// Images 11, 12 and 13 go to slots 1, 3 and 2 in that order.
		themeCharaLwf.lwfObject.SetTexture("0_charaImg1", chractor.GetImagePath(ImageSize.Medium, 11), themeChara);
		themeCharaLwf.lwfObject.SetTexture("0_charaImg3", chractor.GetImagePath(ImageSize.Medium, 12), themeChara);
		themeCharaLwf.lwfObject.SetTexture("0_charaImg2", chractor.GetImagePath(ImageSize.Medium, 13), themeChara);
		// The character holds frame 1 until choiceSelection_Tutorial plays bad, perfect or good.
		themeCharaMC.GotoAndStop(1);

		// 初速度をつける
		int charaMoveToX = -300;
		// Starts off-screen at x -900 so the tween in localInit_Tutorial can slide it to -300.
		charactor.transform.position = new UnityEngine.Vector3(-900, 0, charactor.transform.position.z);
		choiceMenu.gameObject.transform.position = new UnityEngine.Vector3(340, choiceMenu.gameObject.transform.position.y, choiceMenu.gameObject.transform.position.z);

		// Slot i shows answer i; with three answers, Choice4 is hidden and the rest start at local
		// x 400, to slide to 0 later.
		for(int i = 0; i < 4; ++i)
		{
			if(i < answer_list.Count)
			{
				UnityEngine.Transform lwfTransform = GetLWFParts("Choice" + (i + 1)).gameObject.transform;
				// choice_deafult_y is only indexed for slots that have an answer, so it needs as
				// many entries as there are answers, up to four.
				lwfTransform.localPosition = new UnityEngine.Vector3(400, choice_deafult_y[i], lwfTransform.localPosition.z);
				GetLWFParts("Choice" + (i + 1)).SetText("text_answer" + (i + 1), answer_list[i].text);
				GetLWFParts("Choice" + (i + 1)).lwfSearchMovieInstance("choiceMC" + (i + 1)).GotoAndStop(1);
			}
			else
			{
				GetLWFParts("Choice" + (i + 1)).gameObject.SetActive(false);
			}
		}

		// Fukidashi2 holds the reaction text and stays hidden until an answer is chosen.
		GetLWFParts("Fukidashi2").gameObject.SetActive(false);
		
		is_rare = question["is_rare"].ToBoolean();
		// A rare question shows the obi and plays the balloon's rare label; otherwise the balloon
		// holds frame 1.
		if (is_rare) {
			RareObi.gameObject.SetActive(true);
			LWF.Movie obiMC = RareObi.lwfSearchMovieInstance("rareQuestionObiMC");
			obiMC.GotoAndPlay("in");
		}
		
		LWFParts fukidasiParts = GetLWFParts("Fukidashi1");
		fukidasiParts.SetText("text_charaName", chractor.Name);
		fukidasiParts.SetText("text_serif", question["text"].ToString());
		LWF.Movie fukidashiMC = fukidasiParts.lwfSearchMovieInstance("fukidashiBaseMC");
		if (is_rare) {
			fukidashiMC.GotoAndPlay("rare");
		}
		else {
			fukidashiMC.GotoAndStop(1);
		}
		UnityEngine.GameObject fukidashi = fukidasiParts.gameObject;
		int fukidashiMoveToX = -180;
		// The balloon waits off-screen at x -900 until localInit_Tutorial tweens it in.
		fukidashi.transform.position = new UnityEngine.Vector3(-900, fukidashi.transform.position.y, fukidashi.transform.position.z);
		
		// is_tap is true here, so the question only comes in after the player taps the guide's
		// first balloon.
		ShowRinkoFirst(() => {
			StartCoroutine(localInit_Tutorial((int)args[0]));
		});
	}

	// 解凍待ち
	private IEnumerator localInit_Tutorial(int id)
	{
		// チュートリアル用データ作成
		JSON.JsonParse question = QuestManager.instance.GetQuestionData(id);
		// Question, answers, textures, choices and balloon are set again from the same id; the
		// rare obi and balloon label keep what startTo set.
		int charaID = question["charactor_id"].ToInt();
		answer_list = QuestManager.instance.GetAnswerData(id);
		question_id = id;
		chractor = MCharactor.Get(charaID);

		// キャラセッティング
		// テクスチャ
		LWFParts themeCharaLwf = GetLWFParts("ThemeChara");
		LWF.Movie themeCharaMC = themeCharaLwf.lwfSearchMovieInstance("themeCharaMC");
		LWF.Movie themeChara = themeCharaMC.SearchMovieInstance("themeChara");
		themeCharaLwf.lwfObject.SetTexture("0_charaImg1", chractor.GetImagePath(ImageSize.Medium, 11), themeChara);
		themeCharaLwf.lwfObject.SetTexture("0_charaImg3", chractor.GetImagePath(ImageSize.Medium, 12), themeChara);
		themeCharaLwf.lwfObject.SetTexture("0_charaImg2", chractor.GetImagePath(ImageSize.Medium, 13), themeChara);
		themeCharaMC.GotoAndStop(1);

		// 初速度をつける
		int charaMoveToX = -300;
		// Reset to x -900 so the tween below moves it to charaMoveToX, -300, over 0.2 seconds.
		charactor.transform.position = new UnityEngine.Vector3(-900, 0, charactor.transform.position.z);
		choiceMenu.gameObject.transform.position = new UnityEngine.Vector3(340, choiceMenu.gameObject.transform.position.y, choiceMenu.gameObject.transform.position.z);

		for(int i = 0; i < 4; ++i)
		{
			if(i < answer_list.Count)
			{
				UnityEngine.Transform lwfTransform = GetLWFParts("Choice" + (i + 1)).gameObject.transform;
				lwfTransform.localPosition = new UnityEngine.Vector3(400, choice_deafult_y[i], lwfTransform.localPosition.z);
				GetLWFParts("Choice" + (i + 1)).SetText("text_answer" + (i + 1), answer_list[i].text);
				GetLWFParts("Choice" + (i + 1)).lwfSearchMovieInstance("choiceMC" + (i + 1)).GotoAndStop(1);
			}
			else
			{
				GetLWFParts("Choice" + (i + 1)).gameObject.SetActive(false);
			}
		}

		GetLWFParts("Fukidashi2").gameObject.SetActive(false);
		
		LWFParts fukidasiParts = GetLWFParts("Fukidashi1");
		fukidasiParts.SetText("text_charaName", chractor.Name);
		fukidasiParts.SetText("text_serif", question["text"].ToString());
		UnityEngine.GameObject fukidashi = fukidasiParts.gameObject;
		int fukidashiMoveToX = -180;
		fukidashi.transform.position = new UnityEngine.Vector3(-900, fukidashi.transform.position.y, fukidashi.transform.position.z);

		// There is no timeout: the coroutine stays here, one frame at a time, until the loader
		// reports completion.
		while(true)
		{
			yield return null;
			if(themeCharaLwf.lwfObject.IsTextureLoadComplete()) break;
		}

		// リンコ出現
		SoundManager.instance.playSE("Sound/SE/s_chime");
		LWFParts restTitleLwf = GetLWFParts("RestTitleMC");
		LWF.Movie restTitleMC = restTitleLwf.lwfSearchMovieInstance("RestTitleMC");
		// The start label plays to its end, then the end label; nothing slides in until both are
		// done.
		restTitleMC.GotoAndPlay("start");
		while(true)
		{
			// playing is checked before yielding, so a movie that is already stopped lets the loop
			// exit in the same frame.
			if(!restTitleMC.playing) break;
			yield return null;
		}
		restTitleMC.GotoAndPlay("end");
		while(true)
		{
			if(!restTitleMC.playing) break;
			yield return null;
		}

		iTween.MoveTo(charactor, iTween.Hash("easetype", "easeInQuad", "x", charaMoveToX, "time", 0.2f));
		// The balloon starts 0.1 seconds after the character.
		iTween.MoveTo(fukidashi, iTween.Hash("x", fukidashiMoveToX, "time", 0.2f, "delay", 0.1f));

		// Delays come out 0, 0.1, 0.2 and 0.3 seconds, so Choice1 to Choice4 slide in one after
		// another, hidden slots included.
		for(int i = 0; i < 4; ++i)
		{
			LWFParts lwf = GetLWFParts("Choice" + (i + 1));
			// Listeners are attached only now, after the title animation; choiceSelection_Tutorial
			// removes all four again.
			lwf.setListener();
			if(i == 3)
			{
				iTween.MoveTo(lwf.gameObject, iTween.Hash("easetype", "easeInQuad", "islocal", true, "x", 0, "time", 0.2f, "delay", 0.1f * i));					
			}
			else
			{
				iTween.MoveTo(lwf.gameObject, iTween.Hash("easetype", "easeInQuad", "islocal", true, "x", 0, "time", 0.2f, "delay", 0.1f * i));
			}
		}
	}

	/// <summary>
	/// idx is the 1-based choice number from e_choiceNBT; answers are read at idx-1, so idx must
	/// not exceed answer_list.Count.
	/// </summary>
	private IEnumerator choiceSelection_Tutorial(int idx) 
	{
		Quest.QuestManager manager = Singleton<QuestManager>.instance;

		int cnt = 0;

		// Runs from slot 4 down to 1 and cnt rises on every slot; for idx 2, Choice4 leaves at 0,
		// Choice3 at 0.1, Choice2 rises to y 300 at 0.2, and Choice1 leaves at 0.3 seconds.
		for(int i = 4; 0 < i; --i)
		{
			LWFParts lwf = GetLWFParts("Choice" + i);
			lwf.removeListener();
			if(i != idx)
			{
				iTween.MoveTo(lwf.gameObject, iTween.Hash("easetype", "easeInQuad", "islocal", true, "x", 400, "time", 0.2f, "delay", 0.1f * (cnt++)));
			}
			else
			{
				iTween.MoveTo(lwf.gameObject, iTween.Hash("easetype", "easeInQuad", "islocal", true, "y", 300, "time", 0.2f, "delay", 0.1f * (cnt++)));
			}
		}

		iTween.MoveTo(GetLWFParts("Fukidashi1").gameObject, iTween.Hash("easetype", "easeInQuad", "x", -900, "time", 0.2f));


		// Waits out the 0.2-second exit of the question balloon before the reaction balloon
		// appears.
		yield return new UnityEngine.WaitForSeconds(0.2f);

		GetLWFParts("Fukidashi2").SetText("text_charaName", chractor.Name);
		GetLWFParts("Fukidashi2").SetText("text_serif", answer_list[idx-1].reaction);
		UnityEngine.GameObject fukidashi = GetLWFParts("Fukidashi2").gameObject;
		fukidashi.SetActive(true);
		// Placed at its final spot first, so MoveFrom y -600 animates it up from below.
		fukidashi.transform.localPosition = new UnityEngine.Vector3(30, 0, -50);

		iTween.MoveFrom(fukidashi, iTween.Hash("easetype", "easeInQuad", "y", -600, "time", 0.2f));
		
		// 表情アニメ
		LWFParts themeCharaLwf = GetLWFParts("ThemeChara");
		LWF.Movie themeCharaMC = themeCharaLwf.lwfSearchMovieInstance("themeCharaMC");
		LWF.Movie themeChara = themeCharaMC.SearchMovieInstance("themeChara");

		// 悪い
		if(answer_list[idx-1].result_grade == "C")
		{
			// Grade C plays the bad expression, the bad effect and the sad voice.
			themeCharaMC.GotoAndPlay("bad");
			GetLWFParts("BadEffect").gameObject.SetActive(true);
			GetLWFParts("BadEffect").lwfSearchMovieInstance("badEffectMC").GotoAndPlay("bad");
			SoundManager.instance.playVoice(chractor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_SAD), -1);
		}
		// 良い
		else if(answer_list[idx-1].result_grade == "A")
		{
			// Grade A also plays the excellent label on the chosen choice itself.
			themeCharaMC.GotoAndPlay("perfect");
			GetLWFParts("ExcellentEffect").gameObject.SetActive(true);
			GetLWFParts("ExcellentEffect").lwfSearchMovieInstance("excellentEffectMC").GotoAndPlay("perfect");
			GetLWFParts("PerfectEffect").gameObject.SetActive(true);
			GetLWFParts("PerfectEffect").lwfSearchMovieInstance("perfectBgEffect").GotoAndPlay("perfect");
			GetLWFParts("Choice" + idx).lwfSearchMovieInstance("choiceMC" + idx).GotoAndPlay("excellent");
			SoundManager.instance.playVoice(chractor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_GLAD), -1);
		}
		// 普通
		else
		{
			// Any other grade, including one that is neither A nor C, takes the good branch.
			themeCharaMC.GotoAndPlay("good");
			SoundManager.instance.playVoice(chractor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_ENJOY), -1);
		}
		
		// The handler clears itself before acting, so only the first tap after the reaction runs
		// it.
		touchArea.setListener();
		touchArea.setEvent((TouchArea _touchArea) => {
			touchArea.removeListener();
			touchArea.setEvent(null);
		
			iTween.MoveTo(fukidashi, iTween.Hash("easetype", "easeInQuad", "y", -600, "time", 0.2f));
			// The target x is read at tap time: a menu at 340 tweens to 740.
			iTween.MoveTo(choiceMenu, iTween.Hash("easetype", "easeInQuad", "x", choiceMenu.transform.position.x + 400, "time", 0.2f));
			
			// アイテム獲得処理
			bool isLevelUp = false;
			JSON.JsonParse questionData = manager.GetQuestionData(question_id);
			int quest_chara_id = questionData["charactor_id"].ToInt();
			Dictionary<int, List<string>> combi_counter = new Dictionary<int, List<string>>();
			int maxRarity = 0;
			int maxRankExperience = 0;
			float beforExpParcent = 0.0f;
			float expParcent = 0.0f;
			int max_rank = 0;
			int beforeRank = 0;
			// AddRankExperience runs for every deck card of the question's character; the card
			// shown is the one that gained experience, has rank_id below 5, and has the highest
			// rarity pk, with ties going to more rank_experience. Between two such rarity 3 cards
			// with 50 and 80, the second wins.
			foreach(MPlayerCard card in manager.GetCurrentDeck().CardList)
			{
				// レーニングの回答キャラ
				if(quest_chara_id == card.Charactor.pk)
				{
					int rank_up = manager.AddRankExperience(
							card,
							questionData["is_rare"].ToBoolean(),
							answer_list[idx-1].result_grade);

					if(rank_up > 0)
					{
						if(card.Data["rank_id"].ToInt() < 5 &&
							(maxRarity < card.Card.Rarity.pk || 
								(maxRarity == card.Card.Rarity.pk &&
									maxRankExperience < card.Data["rank_experience"].ToInt())))
						{
							// rank_experience is read from card.Data after AddRankExperience, and
							// rank_up is added to it for the after values.
							int exp = card.Data["rank_experience"].ToInt() + rank_up;
							isLevelUp = true;
							beforExpParcent = manager.GetRankExpParcent(card.Data["rank_experience"].ToInt());
							expParcent = manager.GetRankExpParcent(exp);
							max_rank = manager.GetRank(exp);
							beforeRank = manager.GetRank(card.Data["rank_experience"].ToInt());
							maxRarity = card.Card.Rarity.pk;
							maxRankExperience = card.Data["rank_experience"].ToInt();
						}
					}
				}
			}
			
			if(isLevelUp)
			{
				LWFParts parts = GetLWFParts("LoveUp");
				parts.lwfSearchMovieInstance("loveUp").GotoAndStop(2);
				// Makes the LWF apply the frame change at once, before its text and bar are set.
				parts.lwfObject.lwf.ForceExec(null, null);
				parts.SetText("text_rank", String.Format("{0}", max_rank));
				
				// Without a rank change this is the plain difference, 80 - 60 = 20.0%. Across
				// ranks, going from rank 2 at 60% to rank 3 at 30% gives (3-2)*100 - 60 + 30 =
				// 70.0%.
				float expParcentAfter = expParcent - beforExpParcent;
				if(beforeRank < max_rank)
				{
					parts.lwfSearchMovieInstance("upArrowMC").GotoAndPlay("in");
					parts.lwfSearchMovieInstance("rankUpTxtMC").GotoAndPlay("start");
					
					expParcentAfter = ((max_rank- beforeRank) * 100.0f) - beforExpParcent + expParcent;
				}
				parts.lwfSearchMovieInstance("growPerMC").GotoAndPlay("in");
				parts.SetText("text_perAfter", String.Format("{0:f1}%", expParcentAfter));
				// The bar shows the after percent within the current rank, truncated by the cast:
				// 30.7 shows as 30 of 100.
				parts.SetBar("rankUpGauge", (long)expParcent, 100);
			}

			if(isLevelUp)
			{
				// setRewardAnime_Tutorial routes entity_type 1103 to the LoveUp part, so this
				// entry replays the gauge set up above.
				rewardQueue.Enqueue(new JSON.JsonParse(
				    	"{\n" +
						"\"entity_type\": 1103,\n" +
				    	"\"entity_id\": " + 1 + "\n"+
				    	"}"));
			}

			// The guide appears again with RESTTIME_2; after its balloon is tapped, a queued
			// reward starts the reward chain, and an empty queue goes straight to
			// changeScene_Tutorial.
			ShowRinko(new UnityEngine.Vector3(-440, -200, -400), 2, "RESTTIME_2", true, false,
			        () => {
						if(rewardQueue.Count > 0)
						{
							setRewardAnime_Tutorial(rewardQueue.Dequeue());
						}
						else
						{
							StartCoroutine(changeScene_Tutorial());
						}
					});
		});
	}

	/**
	 * タッチイベント.
	 * @param UIEvent e イベントオブジェクト
	 */
	void e_choice1BT(UIEvent e) {
		// Single tap and long press both select; the string form of StartCoroutine passes the
		// choice number as the coroutine's only argument.
		if(e.singleTapEventp() || e.longPressEventp()) {
			StartCoroutine("choiceSelection_Tutorial", 1);
		}
	}
	void e_choice2BT(UIEvent e) {
		if(e.singleTapEventp() || e.longPressEventp()) {
			StartCoroutine("choiceSelection_Tutorial", 2);
		}
	}
	void e_choice3BT(UIEvent e) {
		if(e.singleTapEventp() || e.longPressEventp()) {
			StartCoroutine("choiceSelection_Tutorial", 3);
		}
	}
	void e_choice4BT(UIEvent e) {
		if(e.singleTapEventp() || e.longPressEventp()) {
			StartCoroutine("choiceSelection_Tutorial", 4);
		}
	}
	
	void OnDisable()
	{
		// is_enable_destroy is inherited; when it is set, disabling the scene object destroys it.
		if(is_enable_destroy)
		{
			Destroy(this.gameObject);
		}
	}

	// アイテム獲得演出(チュートリアル用).
	protected void setRewardAnime_Tutorial(JSON.JsonParse reward)
	{
		// The reward data needs entity_type and entity_id; quantity is read only in the generic
		// entity branch.
		int entity_type = reward["entity_type"].ToInt();
		int entity_id = reward["entity_id"].ToInt();
		
		// The entity is looked up before branching but used only when the type is none of 1101,
		// 1102 or 1103.
		IEntityModel entity = MEntity.Get(entity_type, entity_id);
		LWFParts parts = null;
		string mcName = String.Empty;
		if(entity_type == 1101)
		{
			if(entity_id == 1) // ap
			{
				parts = GetLWFParts("ApRecovery");
				mcName = "apRecovery";
				// In these branches the in label starts and the frame is forced before the part is
				// activated.
				parts.lwfSearchMovieInstance(mcName).GotoAndPlay("in");
				//暗転防止用
				parts.lwfObject.lwf.ForceExec(null, null);
				parts.gameObject.SetActive(true);
			}
			else if( entity_id == 2) // bp
			{
				parts = GetLWFParts("BpRecovery");
				mcName = "bpRecovery";
				parts.lwfSearchMovieInstance(mcName).GotoAndPlay("in");
				//暗転防止用
				parts.lwfObject.lwf.ForceExec(null, null);
				parts.gameObject.SetActive(true);
			}
		}
		else if(entity_type == 1102) // popuparity
		{
			parts = GetLWFParts("PopularUp");
			mcName = "poppularUp";
			parts.lwfSearchMovieInstance(mcName).GotoAndPlay("in");
			//暗転防止用
			parts.lwfObject.lwf.ForceExec(null, null);
			parts.gameObject.SetActive(true);
		}
		else if(entity_type == 1103) // love
		{
			parts = GetLWFParts("LoveUp");
			mcName = "loveUp";
			parts.lwfSearchMovieInstance(mcName).GotoAndPlay("in");
			//暗転防止用
			parts.lwfObject.lwf.ForceExec(null, null);
			parts.gameObject.SetActive(true);
		}
		else if(entity != null)
		{
			parts = GetLWFParts("DropItem");
			// mcName names the movie that waitStartRewardAnim_Tutorial and
			// waitEndRewardAnim_Tutorial wait on.
			mcName = "cardGetMC";
			parts.gameObject.SetActive(true);
			parts.lwfSearchMovieInstance("cardGetMC").GotoAndPlay("in");
			//暗転防止用
			parts.lwfObject.lwf.ForceExec(null, null);
			
			// A card uses the student base frame and its medium image, a treasure uses the
			// otoshimono frame and its large thumbnail, and anything else uses the item frame and
			// its medium image.
			if(entity.IsCard)
			{
				parts.lwfSearchMovieInstance("getItemBaseMC").GotoAndStop("student");
				parts.lwfSearchMovieInstance("getItemMC").GotoAndPlay("getCard");
				parts.SetTexture("0_cardImg", entity.GetImagePath(ImageSize.Medium));
			}
			else if(entity.IsTreasure)
			{
				parts.lwfSearchMovieInstance("getItemBaseMC").GotoAndStop("otoshimono");
				parts.lwfSearchMovieInstance("getItemMC").GotoAndPlay("getItem");
				parts.SetTexture("0_dropItemImg", entity.GetThumbnailPath(ImageSize.Large));
			}
			else
			{
				parts.lwfSearchMovieInstance("getItemBaseMC").GotoAndStop("item");
				parts.lwfSearchMovieInstance("getItemMC").GotoAndPlay("getItem");
				parts.SetTexture("0_dropItemImg", entity.GetImagePath(ImageSize.Medium));
			}
			parts.SetText("text_itemGetComment", entity.GetNameWithQuantity(reward["quantity"].ToInt()));
		}
		
		// Waiting, tapping and closing all continue in waitStartRewardAnim_Tutorial.
		StartCoroutine(waitStartRewardAnim_Tutorial(parts, mcName));
	}
	
	// 動き終わるまで待つ(チュートリアル用).
	protected IEnumerator waitStartRewardAnim_Tutorial(LWFParts parts, string checkMCName)
	{
		// Skipping a frame lets the in label started by setRewardAnime_Tutorial be running before
		// playing is first checked.
		yield return null;
		LWF.Movie checkMC = parts.lwfSearchMovieInstance(checkMCName);
		while(true)
		{
			if (!checkMC.playing) break;
			yield return null;
		}
		
		touchArea.setListener();
		touchArea.setEvent((TouchArea __touchArea) => {
			touchArea.removeListener();
			touchArea.setEvent(null);
			
			bool nextScene = false;
			// The queue is checked at tap time: with two rewards, the first tap leaves one queued
			// and continues, and the second tap finds it empty and sends the character off to x
			// 1000.
			if(rewardQueue.Count == 0)
			{
				nextScene = true;
				iTween.MoveTo(charactor, iTween.Hash("easetype", "easeInQuad", "x", 1000, "time", 0.2f));
			}

			// The out label plays, then waitEndRewardAnim_Tutorial hides the part and moves on.
			checkMC.GotoAndPlay("out");
			StartCoroutine(waitEndRewardAnim_Tutorial(nextScene, parts, checkMCName));
		});
	}
	
	private IEnumerator waitEndRewardAnim_Tutorial(bool nextScene, LWFParts parts, string checkMCName)
	{
		yield return null;
		LWF.Movie checkMC = parts.lwfSearchMovieInstance(checkMCName);
		while(true)
		{
			if (!checkMC.playing) break;
			yield return null;
		}
		// The part is hidden only after its out label has stopped playing.
		parts.gameObject.SetActive(false);
		
		if(nextScene)
		{
			Singleton<SceneManager>.instance.EnableHardKey();
			Singleton<SceneManager>.instance.changeScene("tutorialQuestLesson", new object[]{1});
		}
		else
		{
			// Each further reward runs the same cycle and needs its own tap.
			setRewardAnime_Tutorial(rewardQueue.Dequeue());
		}
	}

	/// <summary>
	/// Taken when no reward was queued: 0.2 seconds of pause, a 0.2-second exit slide, then another
	/// 0.2 seconds before the scene changes.
	/// </summary>
	protected IEnumerator changeScene_Tutorial()
	{
		yield return new UnityEngine.WaitForSeconds(0.2f);
		iTween.MoveTo(charactor, iTween.Hash("easetype", "easeInQuad", "x", 1000, "time", 0.2f));

		yield return new UnityEngine.WaitForSeconds(0.2f);
		Singleton<SceneManager>.instance.EnableHardKey();
		Singleton<SceneManager>.instance.changeScene("tutorialQuestLesson", new object[]{1});
	}

	/// <summary>
	/// ちび表示初回差分
	/// </summary>
	private void ShowRinkoFirst(Action touch_callback){
		// Same position and direction as the second appearance in choiceSelection_Tutorial; only
		// the text key differs.
		ShowRinko(new UnityEngine.Vector3(-440, -200, -400), 2, "RESTTIME_1", true, false, touch_callback);
	}

	/// <summary>
	/// ちびキャラ表示
	/// </summary>
	/// <param name="pos">表示位置</param>
	/// <param name="dir">方向</param>
	/// <param name="key_text">表示テキスト取得キー</param>
	/// <param name="is_tap">タップ待ちするかどうか</param>
	/// <param name="is_tutorial">表示してるのがチュートリアルかどうか</param>
	private void ShowRinko(UnityEngine.Vector3 pos, int dir, string key_text, bool is_tap, bool is_tutorial, Action touch_callback = null){
		// 出現
		chibi_rinko.ClearChain();
		// ClearChain above drops any animation chain still queued from an earlier appearance.
		chibi_rinko.gameObject.SetActive(true);
		// z is forced to -400 whatever the caller passed.
		pos.z = -400;
		chibi_rinko.gameObject.transform.position = pos;
		// dir 2 mirrors the chibi horizontally; any other value shows it unmirrored.
		if(dir == 2) { chibi_rinko.gameObject.transform.localScale = new UnityEngine.Vector3(-1, 1, 1); } else { chibi_rinko.gameObject.transform.localScale = new UnityEngine.Vector3(1, 1, 1); }

		LWF.Movie mc = chibi_rinko.lwfSearchMovieInstance("chibiMC");
		mc.GotoAndStop("spinAndJumping");
		// Forces the LWF to show the spinAndJumping frame at once, before the chain starts.
		chibi_rinko.lwfObject.lwf.ForceExec(null, null);
		List<ChainData> chain = new List<ChainData>();
		mc = chibi_rinko.lwfSearchMovieInstance("effectMC");
		ChainData chainData = new ChainData(mc, "animStart");
		chain.Add(chainData);
		mc = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
		chainData = new ChainData(mc, "animStart");
		chainData.m_EndCallback = new ChainEndCallback(ShowTextBox);
		// ShowTextBox reads this array by index (1 for text, 2 for tap, 4 for callback), so the
		// order must stay as it is.
		chainData.m_EndCallbackArgs = new object[]{dir, key_text, is_tap, is_tutorial, touch_callback};
		chain.Add(chainData);
		chibi_rinko.AddChain(chain);
		chain = new List<ChainData>();
		mc = chibi_rinko.lwfSearchMovieInstance("chibiMC");
		// The second chain loops the tutorial or idling label after the appearance chain.
		if(is_tutorial){
			chainData = new ChainData(mc, "tutorial");
		} else {
			chainData = new ChainData(mc, "idling");
		}
		chain.Add(chainData);
		chibi_rinko.AddChain(chain);
	}

	/// <summary>
	/// 吹き出し表示
	/// </summary>
	private void ShowTextBox(LWF.Movie target, string playLabel, object[] args)
	{
		//text
		fukidasi.gameObject.SetActive(true);
		// args[1] is the key_text given to ShowRinko, passed to SetBalloonText as is.
		fukidasi.SetBalloonText((string)args[1]);
		// tweenを使った移動アニメーション
		UnityEngine.GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(fukidasi.gameObject).getTranslateObject();
		// Stopping running tweens and resetting the scale makes every show grow from half size to
		// full, even after an earlier shrink.
		iTween.Stop(f_to);
		f_to.transform.localScale = UnityEngine.Vector3.one;
		iTween.ScaleFrom(f_to, iTween.Hash("x", 0.5f, "y", 0.5f, "time", .5f, "EaseType", iTween.EaseType.easeOutBounce));
		
		// With is_tap false no handler is set, so the balloon stays up and the callback never
		// runs.
		if((bool)args[2]){
			touchArea.setListener();
			touchArea.setEvent((TouchArea obj) => {
				touchArea.removeListener();
				touchArea.setEvent(null);
				
				iTween.Stop(f_to);
				// The balloon shrinks to zero while the chibi replays its spin and jump, and
				// HideRinko hides it when that ends.
				iTween.ScaleTo(f_to, iTween.Hash("x", 0f, "y", 0f, "time", .5f, "EaseType", iTween.EaseType.easeOutBounce));
				
				LWF.Movie mc = chibi_rinko.lwfSearchMovieInstance("chibiMC");
				mc.GotoAndStop("spinAndJumping");
				chibi_rinko.lwfObject.lwf.ForceExec(null, null);
				
				List<ChainData> chain = new List<ChainData>();
				mc = chibi_rinko.lwfSearchMovieInstance("effectMC");
				ChainData chainData = new ChainData(mc, "animStart");
				chain.Add(chainData);
				mc = chibi_rinko.lwfSearchMovieInstance("spinAndJumpingMC");
				chainData = new ChainData(mc, "animStart");
				chainData.m_EndCallback = new ChainEndCallback(HideRinko);
				chain.Add(chainData);
				chibi_rinko.AddChain(chain);
				
				// The callback runs as soon as the exit chain is queued, not after it finishes.
				is_wait = false;
				if((Action)args[4] != null)
					((Action)args[4])();
			});
			
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	private void HideRinko(LWF.Movie target, string playLabel, object[] args) {
		// This is the end callback of the exit chain built in ShowTextBox.
		chibi_rinko.gameObject.SetActive(false);
	}
}
