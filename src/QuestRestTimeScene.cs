/*
 * Runs the rest-time question scene. startTo prepares sound cues and launches localInit, which
 * loads the question, parks the character, bubble and up to four choices off screen, waits for
 * textures and the title animation, then slides everything in and enables the choice buttons. A
 * choice runs choiceSelection, which plays the reaction for the answer's grade and arms a one-shot
 * tap. That tap grants rewards, updates rank data and queues reward entries. Queued rewards play
 * one at a time through setRewardAnime, waitStartRewardAnim and waitEndRewardAnim until the queue
 * is empty, then the scene changes to questLesson; with no reward, changeScene does this instead.
 */
using System.Collections.Generic;
using System.Collections;
using LWF;
using JSON;
using Quest;

public class QuestRestTimeScene : SceneBase, UIReceiver
{
	protected UnityEngine.GameObject choiceMenu;
	protected UnityEngine.GameObject footer;
	protected UnityEngine.GameObject effects;
	protected UnityEngine.GameObject MCList;
	protected UnityEngine.GameObject charactor;
	public LWFParts RareObi;
	/// <summary>
	/// Read from the question's is_rare; selects the rare band and the rare bubble animation.
	/// </summary>
	protected bool is_rare;
	
	
	/// <summary>
	/// Character model for the question's charactor_id, distinct from the charactor GameObject.
	/// </summary>
	protected MCharactor chractor;
	
	public TouchArea touchArea;
	
	protected int question_id;
	/// <summary>
	/// 0 for grade C, 1 for other grades, 2 for grade A; changeScene uses it to play the matching
	/// effect's out animation.
	/// </summary>
	protected int end_type;
	
	/// <summary>
	/// Local y positions for Choice1 to Choice4 in order, one per slot of the four-slot loop.
	/// </summary>
	protected List<float> choice_deafult_y = new List<float>() { 300, 180, 60, -60};
	
	/// <summary>
	/// Answer idx - 1 belongs to choice button idx.
	/// </summary>
	protected List<QuestManager.Answer> answer_list = new List<QuestManager.Answer>();
	
	/// <summary>
	/// Filled by the choice tap handler and drained one entry per reward animation.
	/// </summary>
	protected Queue<JsonParse> rewardQueue = new Queue<JsonParse>();


	public void UIReceiverReset()
	{
	}

	public UnityEngine.GameObject getDelegateUIReceiver()
	{
		return null;
	}
	
	void OnDisable()
	{
		// Destroys the whole scene object on disable only while the is_enable_destroy flag is set.
		if (is_enable_destroy)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}
	
	public override void Init ()
	{
		base.Init();
		choiceMenu = UnityEngine.GameObject.Find("choiceMenu");
		footer = UnityEngine.GameObject.Find("footer");
		effects = UnityEngine.GameObject.Find("effects");
		MCList = UnityEngine.GameObject.Find("MC");
		
		charactor = UnityEngine.GameObject.Find("charactor");
	}



	/// <summary>
	/// args[0] must be a boxed int question id; the cast throws otherwise.
	/// </summary>
	public override void startTo (object[] args)
	{
		Singleton<SceneManager>.instance.DisableHardKey();
		Singleton<SceneManager>.instance.setBackground("LWF/quest/Quest/class0" + Singleton<QuestManager>.instance.GetDifficulty(), SceneManager.BackgroundType.IMAGE);

		GetLWFParts ("ApRecovery").SetSE ("apRecovery", "received", 10);
		GetLWFParts ("BpRecovery").SetSE ("bpRecovery", "received", 10);
		
		GetLWFParts ("ThemeChara").SetSE ("themeCharaMC", "l_start", 13);
		GetLWFParts ("ThemeChara").SetSE ("themeCharaMC", "yes", 28);
		GetLWFParts ("ThemeChara").SetSE ("themeCharaMC", "battle_down", 45);
		
		GetLWFParts ("PopularUp").SetSE ("poppularUp", "battle_up", 8);
		GetLWFParts ("LoveUp").SetSE ("loveUp", "battle_up", 8);
		
		GetLWFParts ("DropItem").SetSE ("getItemMC", "item", 42);
		GetLWFParts ("DropItem").SetSE ("getItemMC", "item", 22);
		
		touchArea.gameObject.SetActive(true);

		RareObi.gameObject.SetActive(false);
		StartCoroutine(localInit((int)args[0]));
		
		//休み時間報酬
		Singleton<QuestManager>.instance.ChoiceRestTimeReward(1, "A");
	}

	/// <summary>
	/// Reward and effect parts are hidden first so that each appears only when its own animation is
	/// started later.
	/// </summary>
	IEnumerator localInit(int id)
	{
		GetLWFParts("DropItem").gameObject.SetActive(false);
		GetLWFParts("ApRecovery").gameObject.SetActive(false);
		GetLWFParts("BpRecovery").gameObject.SetActive(false);
		GetLWFParts("PopularUp").gameObject.SetActive(false);
		GetLWFParts("LoveUp").gameObject.SetActive(false);

		GetLWFParts("BadEffect").gameObject.SetActive(false);
		GetLWFParts("ExcellentEffect").gameObject.SetActive(false);
		GetLWFParts("PerfectEffect").gameObject.SetActive(false);
		
		JsonParse question = Singleton<QuestManager>.instance.GetQuestionData(id);
		int charaID = question["charactor_id"].ToInt();
		answer_list = Singleton<QuestManager>.instance.GetAnswerData(id);
		question_id = id;
		
		chractor = MCharactor.Get(charaID);
		
		//テーマキャラクター設定
		LWFParts themeCharaLwf = GetLWFParts ("ThemeChara");
		Movie themeCharaMC = themeCharaLwf.lwfSearchMovieInstance ("themeCharaMC");
		Movie themeChara = themeCharaMC.SearchMovieInstance ("themeChara");
		
		themeCharaLwf.lwfObject.SetTexture ("0_charaImg1", chractor.GetImagePath (ImageSize.Medium, 11), themeChara);
		themeCharaLwf.lwfObject.SetTexture ("0_charaImg3", chractor.GetImagePath (ImageSize.Medium, 12), themeChara);
		themeCharaLwf.lwfObject.SetTexture ("0_charaImg2", chractor.GetImagePath (ImageSize.Medium, 13), themeChara);
						
		themeCharaMC.GotoAndStop (1);
		themeChara.GotoAndStop (1);
		
		
		//setting position
		int charaMoveToX = -300;
		// Parks the character at x -900; it tweens to charaMoveToX once the title animation ends.
		charactor.transform.position = new UnityEngine.Vector3(-900, 0, charactor.transform.position.z);
		
		choiceMenu.gameObject.transform.position = new UnityEngine.Vector3(340 , choiceMenu.gameObject.transform.position.y , choiceMenu.gameObject.transform.position.z);
		// Fills and parks one slot per answer at local x 400; slots beyond the answer count are
		// deactivated, so three answers hide Choice4.
		for (int i=0; i<4; ++i)
		{
			if (i<answer_list.Count)
			{
				UnityEngine.Transform tr = GetLWFParts("Choice"+(i+1)).gameObject.transform;
				tr.localPosition = new UnityEngine.Vector3(400, choice_deafult_y[i], tr.localPosition.z);
				GetLWFParts("Choice"+(i+1)).SetText("text_answer"+(i+1), answer_list[i].text);
				GetLWFParts("Choice"+(i+1)).lwfSearchMovieInstance(string.Format("choiceMC{0}", i+1)).GotoAndStop(1);
			}
			else
			{
				GetLWFParts("Choice"+(i+1)).gameObject.SetActive(false);
			}
		}
		GetLWFParts("Fukidashi2").gameObject.SetActive(false);
		
		
		
		
		
		
		is_rare = question["is_rare"].ToBoolean();
		if(is_rare){
			RareObi.gameObject.SetActive(true);
			Movie rareQuestionObiMC = RareObi.lwfSearchMovieInstance("rareQuestionObiMC");
			rareQuestionObiMC.GotoAndPlay("in");
		}
		
		
		
		GetLWFParts("Fukidashi1").SetText("text_charaName", chractor.Name);
		GetLWFParts("Fukidashi1").SetText("text_serif", question["text"].ToString());
		Movie fukidashiBaseMC = GetLWFParts("Fukidashi1").lwfSearchMovieInstance("fukidashiBaseMC");
		if (is_rare) {
			fukidashiBaseMC.GotoAndPlay("rare");
		} else {
			fukidashiBaseMC.GotoAndStop(1);
		}
		
		UnityEngine.GameObject fukidashi = GetLWFParts("Fukidashi1").gameObject;
		int fukidashiMoveToX = -180;
		fukidashi.transform.position = new UnityEngine.Vector3(-900 , fukidashi.transform.position.y , fukidashi.transform.position.z);
		// Yields before the first check, so at least one frame passes even when the textures are
		// already loaded.
		while (true)
		{
			yield return null;
			if (themeCharaLwf.lwfObject.IsTextureLoadComplete())
			{
				break;
			}
		}
		
		
		
		
		Singleton<SoundManager>.instance.playSE("Sound/SE/s_chime", false);
		//テロップ登場演出
		LWFParts restTitleLwf = GetLWFParts("RestTitleMC");
		Movie restTitleMC = restTitleLwf.lwfSearchMovieInstance("RestTitleMC");
		restTitleMC.GotoAndPlay("start");
		// Waits for the start segment to finish before playing end; checking before yielding lets
		// an animation that is already stopped pass at once.
		while (true)
		{
			if (!restTitleMC.playing)
			{
				break;
			}
			yield return null;
		}
		restTitleMC.GotoAndPlay("end");
		while (true) {
			
			if (!restTitleMC.playing) {
				break;
			}
			yield return null;
		}
		
		
		
		//キャラクター移動
		iTween.MoveTo(charactor, iTween.Hash("easetype", "easeInQuad", "x", charaMoveToX, "time", 0.2f));
		
		//Fukidashi移動
		iTween.MoveTo(fukidashi, iTween.Hash("x", fukidashiMoveToX, "time", 0.2f, "delay" , 0.1f));
		
		//ChoiceMenu移動
		for (int i=0; i<4; ++i)
		{
			// Choice delays grow by 0.1 s per slot, so the choices slide in one after another to
			// local x 0.
			var lwf = GetLWFParts("Choice"+(i+1));
			lwf.setListener();
			iTween.MoveTo(lwf.gameObject, iTween.Hash("easetype","easeInQuad","islocal",true,"x", 0, "time", 0.2f, "delay" , 0.1f*i));
		}
	}
	
	
	/// <summary>
	/// idx is 1-based, as passed by the e_choiceNBT handlers. Every choice loses its listener so
	/// only one selection can happen. dy gives delays 0, 0.1, 0.2 and 0.3 s from Choice4 down. The
	/// chosen choice rises to local y 300 while the others slide right.
	/// </summary>
	IEnumerator choiceSelection(int idx)
	{
		QuestManager qm = Singleton<QuestManager>.instance;
		int dy = 0;
		for (int i=4; i>0; --i)
		{
			var lwf = GetLWFParts("Choice"+i);
			lwf.removeListener();
			
			if (i != idx)
			{
				iTween.MoveTo(lwf.gameObject, iTween.Hash(
					"easetype","easeInQuad","islocal",true,"x", 400, "time", 0.2f, "delay" , 0.1f*dy++
				));
			}
			else
			{
				iTween.MoveTo(lwf.gameObject, iTween.Hash(
					"easetype","easeInQuad","islocal",true,"y", 300, "time", 0.2f, "delay" , 0.1f*dy++
				));
			}
		}
		
		iTween.MoveTo (GetLWFParts("Fukidashi1").gameObject, 
		               iTween.Hash("easetype","easeInQuad","x", -900, "time", 0.2f));
		
		//レア選択肢。レア表示帯をストーリーに合わせて終了させる
		if (is_rare) {
			
			LWF.Movie rareQuestionObiMC = RareObi.lwfSearchMovieInstance("rareQuestionObiMC");
			rareQuestionObiMC.GotoAndPlay("out");
		}
		
		
		
		// Waits out the 0.2 s exit tweens before the reaction bubble appears.
		yield return new UnityEngine.WaitForSeconds(0.2f);
		
		//fukidashi2
		GetLWFParts("Fukidashi2").SetText("text_charaName", chractor.Name);
		GetLWFParts("Fukidashi2").SetText("text_serif", answer_list[idx - 1].reaction);
		UnityEngine.GameObject fukidashi = GetLWFParts("Fukidashi2").gameObject;
		fukidashi.SetActive(true);
		fukidashi.transform.localPosition = new UnityEngine.Vector3(30, 0, -50);
		// MoveFrom animates up from y -600 into the position just set.
		iTween.MoveFrom(fukidashi, iTween.Hash("easetype","easeInQuad", "y", -600, "time", 0.2f));
		
		
		
		Movie themeCharaMC = GetLWFParts("ThemeChara").lwfSearchMovieInstance("themeCharaMC");
		Movie themeChara = themeCharaMC.SearchMovieInstance("themeChara");
		// Grade C plays the bad reaction, A the perfect one, and any other grade the good one.
		if (answer_list[idx-1].result_grade == "C")
		{
			themeCharaMC.GotoAndPlay("bad");
			GetLWFParts("BadEffect").gameObject.SetActive(true);
			GetLWFParts("BadEffect").lwfSearchMovieInstance("badEffectMC").GotoAndPlay("bad");
			
			Singleton<SoundManager>.instance.playVoice(chractor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_SAD));
			
			end_type = 0;
		}
		else if (answer_list[idx-1].result_grade == "A")
		{
			themeCharaMC.GotoAndPlay("perfect");
			GetLWFParts("ExcellentEffect").gameObject.SetActive(true);
			GetLWFParts("ExcellentEffect").lwfSearchMovieInstance("excellentEffectMC").GotoAndPlay("perfect");
			GetLWFParts("PerfectEffect").gameObject.SetActive(true);
			GetLWFParts("PerfectEffect").lwfSearchMovieInstance("perfectBgEffect").GotoAndPlay("perfect");
			GetLWFParts("Choice"+idx).lwfSearchMovieInstance(string.Format("choiceMC{0}", idx)).GotoAndPlay("excellent");

			Singleton<SoundManager>.instance.playVoice(chractor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_GLAD));
			
			end_type = 2;
		}
		else
		{
			themeCharaMC.GotoAndPlay("good");
			
			Singleton<SoundManager>.instance.playVoice(chractor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_ENJOY));
			
			end_type = 1;
		}
		
		
		touchArea.setListener();
		// A one-shot handler: it unhooks itself and hides the touch area before doing any work, so
		// repeated taps do nothing.
		touchArea.setEvent(delegate(TouchArea _touchArea) {
			touchArea.removeListener();
			touchArea.setEvent(null);
			touchArea.gameObject.SetActive(false);
			
			// fukidashi moveout
			iTween.MoveTo(fukidashi,iTween.Hash("easetype","easeInQuad","y", -600, "time", 0.2f));
			// choice right moveout
			iTween.MoveTo(choiceMenu, iTween.Hash("easetype","easeInQuad","x", choiceMenu.transform.position.x + 400, "time", 0.2f));
			
			
			//question reware
			int gold = qm.ChoiceRestTimeReward(question_id, answer_list[idx-1].result_grade);
			// Only a positive gold result records the answer and queues its reward data.
			if (gold > 0)
			{
				qm.SetQuestionResult(question_id, answer_list[idx-1].id, gold);
				rewardQueue.Enqueue(qm.GetRestTImeRewardData(question_id, gold));
			}
			
			
			bool rewardRankup = false;
			JsonParse question = qm.GetQuestionData(question_id);
			int charaID = question["charactor_id"].ToInt();
			Dictionary<int, List<string>> ranktag = new Dictionary<int, List<string>>();
			int baseRarity = 0;
			int baseExperienc = 0;
			float bfPer = 0;
			float afPer = 0;
			int maxLv = 0;
			int beforeRank=0;
			// Every deck card of the question's character that earns experience below rank 5 gets
			// its temporary rank data updated. The card with the highest rarity, ties going to the
			// larger prior experience, supplies the values shown on the LoveUp panel. For example,
			// two rarity-3 cards at 10 and 40 experience end with the 40 card displayed.
			foreach (MPlayerCard card in qm.GetCurrentDeck().CardList)
			{
				if(charaID == card.Charactor.pk){
					int exp = qm.AddRankExperience(card, question["is_rare"].ToBoolean(), answer_list[idx-1].result_grade);
					if(exp > 0){
						QuestManager.CardRankTempData addedData = qm.GetCurrentRankData(card.Data["id"].ToString());
						if(addedData.rank_id < 5){
							// Rank経験値テンポラリ更新
							if(baseRarity < card.Card.Rarity.pk || (baseRarity == card.Card.Rarity.pk && baseExperienc < addedData.rank_experience)){
								// 重複しない
								int after = addedData.rank_experience + exp;
								rewardRankup = true;
								bfPer = qm.GetRankExpParcent(addedData.rank_experience);
								afPer = qm.GetRankExpParcent(after);
								maxLv = qm.GetRank(after);
								beforeRank = qm.GetRank(addedData.rank_experience);
								
								baseRarity = card.Card.Rarity.pk;
								baseExperienc = addedData.rank_experience;
								qm.ChangeRankData(card.Data["id"].ToString(), maxLv , after);
							}
							else
							{
								// テンポラリ更新
								qm.ChangeRankData(card.Data["id"].ToString(), qm.GetRank(addedData.rank_experience + exp), addedData.rank_experience + exp);
							}
						}
					}
				}
			}
			if(rewardRankup){
				LWFParts loveUp = GetLWFParts("LoveUp");
				loveUp.lwfSearchMovieInstance("loveUp").GotoAndStop(2);
				// Forces the LWF to execute so the jump to frame 2 is applied before the texts and
				// the bar are written.
				loveUp.lwfObject.lwf.ForceExec();
				
				
				loveUp.SetText("text_rank", maxLv.ToString());
				
				
				float growth = afPer - bfPer;
				
				if(beforeRank < maxLv){
					loveUp.lwfSearchMovieInstance("upArrowMC").GotoAndPlay("in");
					loveUp.lwfSearchMovieInstance("rankUpTxtMC").GotoAndPlay("start");
					
					
					// On a rank-up each gained rank counts as 100; with bfPer 80, afPer 30 and
					// rank 2 to 3, growth is 100 - 80 + 30 = 50.
					growth = (maxLv - beforeRank) * 100 - bfPer + afPer;
					if(maxLv >= 5){
						// At rank 5 or above the gauge is drawn full.
						afPer = 100;
					}
					
				}
				loveUp.lwfSearchMovieInstance("growPerMC").GotoAndPlay("in");
				loveUp.SetText("text_perAfter", string.Format("{0:f1}%", growth));
				
				loveUp.SetBar("rankUpGauge", (long)afPer, 100);
			}
			
			
			if(rewardRankup){
				// The rank-up reward is queued after any gold reward, and setRewardAnime routes
				// entity type 1103 to the LoveUp panel.
				rewardQueue.Enqueue(new JsonParse(
					@"{
						""entity_type"": 1103,
						""entity_id"": 1
						}"));
			}
			
			// With nothing queued, the reward chain is skipped and changeScene leaves directly.
			if (rewardQueue.Count > 0)
			{
				setRewardAnime(rewardQueue.Dequeue());
			}
			else
			{
				
				StartCoroutine (changeScene ());
			}
		});
	}
	
	/// <summary>
	/// 報酬アニメ再生
	/// </summary>
	/// <param name="reward">Reward.</param>
	protected void setRewardAnime(JsonParse reward)
	{
		int entityType = reward["entity_type"].ToInt();
		int entityId = reward["entity_id"].ToInt();
		IEntityModel entity = MEntity.Get(entityType, entityId);
		
		LWFParts parts = null;
		string checkMCName = string.Empty;
		if (entityType == 1101)
		{
			if (entityId == 1)
			{
				parts = GetLWFParts("ApRecovery");
				checkMCName = "apRecovery";
				parts.lwfSearchMovieInstance(checkMCName).GotoAndPlay("in");
				parts.lwfObject.lwf.ForceExec();
				parts.gameObject.SetActive(true);
			}
			else if (entityId == 2)
			{
				parts = GetLWFParts("BpRecovery");
				checkMCName = "bpRecovery";
				parts.lwfSearchMovieInstance (checkMCName).GotoAndPlay ("in");
				parts.lwfObject.lwf.ForceExec();
				parts.gameObject.SetActive(true);
			}
		}
		else if (entityType == 1102)
		{
			parts = GetLWFParts ("PopularUp");
			checkMCName = "poppularUp";
			parts.lwfSearchMovieInstance (checkMCName).GotoAndPlay ("in");
			parts.lwfObject.lwf.ForceExec();
			parts.gameObject.SetActive(true);
		}
		else if (entityType == 1103)
		{
			parts = GetLWFParts ("LoveUp");
			checkMCName = "loveUp";
			parts.lwfSearchMovieInstance (checkMCName).GotoAndPlay ("in");
			parts.lwfObject.lwf.ForceExec();
			parts.gameObject.SetActive(true);
		}
		else if (entity != null)
		{
			parts = GetLWFParts ("DropItem");
			checkMCName = "cardGetMC";
			parts.gameObject.SetActive(true);
			parts.lwfSearchMovieInstance("cardGetMC").GotoAndPlay("in");
			parts.lwfObject.lwf.ForceExec();
			
			if (entity.IsCard)
			{
				parts.lwfSearchMovieInstance("getItemBaseMC").GotoAndStop("student");
				parts.lwfSearchMovieInstance("getItemMC").GotoAndPlay("getCard");
				parts.SetTexture("0_cardImg", entity.GetImagePath(ImageSize.Medium));
			}
			else if (entity.IsTreasure)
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
			

			// The quantity is read only for DropItem entries.
			parts.SetText("text_itemGetComment", entity.GetNameWithQuantity(reward["quantity"].ToInt()));
 		}
		
		StartCoroutine(waitStartRewardAnim(parts, checkMCName));
	}
	
	
	/// <summary>
	/// 報酬アニメの開始を待つ
	/// </summary>
	/// <returns>The start reward anim.</returns>
	/// <param name="parts">Parts.</param>
	protected IEnumerator waitStartRewardAnim(LWFParts parts, string checkMCName)
	{
		yield return null;

		Movie checkMC = parts.lwfSearchMovieInstance(checkMCName);
		while(true){
			
			if(!checkMC.playing){
				break;
			}
			yield return null;
		}
		
		touchArea.setListener();
		touchArea.setEvent(delegate(TouchArea _touchArea) {
			touchArea.removeListener();
			touchArea.setEvent(null);
			//遷移シーン
			bool nextScene = rewardQueue.Count == 0;
			if (nextScene)
			{
				iTween.MoveTo(charactor, iTween.Hash("easetype","easeInQuad", "x", 1000, "time", 0.2f));
			}
			checkMC.GotoAndPlay("out");
			StartCoroutine(waitEndRewardAnim(nextScene, parts, checkMCName));
		});
			
	}
	
	/// <summary>
	/// 報酬アニメの終了を待つ
	/// </summary>
	/// <returns>The end reward anim.</returns>
	/// <param name="nextScene">次のScene.</param>
	/// <param name="parts">Parts.</param>
	/// <param name="checkMCName">Check MC name.</param>
	private IEnumerator waitEndRewardAnim(bool nextScene, LWFParts parts, string checkMCName)
	{
		yield return null;
		while (parts.lwfSearchMovieInstance(checkMCName).playing)
		{
			yield return null;
		}
		parts.gameObject.SetActive(false);
		//遷移シーン
		if (nextScene)
		{
			Singleton<SceneManager>.instance.EnableHardKey();
			
			Singleton<SceneManager>.instance.changeScene("questLesson", new object[]{1}, true, true, false);
		}
		else
		{
			setRewardAnime(rewardQueue.Dequeue());
		}
	}
	
	/// <summary>
	/// Used when no reward was queued: it plays the out animation of the bad or perfect effect (the
	/// good grade has none), re-enables the hard key that startTo disabled, and moves to
	/// questLesson.
	/// </summary>
	protected IEnumerator changeScene()
	{
		yield return new UnityEngine.WaitForSeconds(0.2f);
		iTween.MoveTo(charactor, iTween.Hash("easetype","easeInQuad", "x", 1000, "time", 0.2f));
		
		if (end_type == 0)
		{
			GetLWFParts("BadEffect").lwfSearchMovieInstance("badEffectMC").GotoAndPlay("out");
		}
		else if (end_type == 2)
		{
			GetLWFParts("PerfectEffect").lwfSearchMovieInstance("perfectBgEffect").GotoAndPlay("out");
		}
		yield return new UnityEngine.WaitForSeconds(0.2f);
		Singleton<SceneManager>.instance.EnableHardKey();
		Singleton<SceneManager>.instance.changeScene("questLesson", new object[]{1}, true, true, false);
	}
	
	#region native btton Event
	/// <summary>
	/// A single tap or a long press starts choiceSelection with this button's 1-based index; the
	/// other three handlers differ only in that index.
	/// </summary>
	void e_choice1BT(UIEvent e)
	{

		if (e.singleTapEventp () || e.longPressEventp ()) {
			StartCoroutine("choiceSelection", 1);
		}
	}
	
	void e_choice2BT(UIEvent e)
	{

		if (e.singleTapEventp () || e.longPressEventp ()) {
			StartCoroutine("choiceSelection", 2);
		}
	}
	
	void e_choice3BT(UIEvent e)
	{

		if (e.singleTapEventp () || e.longPressEventp ()) {
			StartCoroutine("choiceSelection", 3);
		}
	}
	
	void e_choice4BT(UIEvent e)
	{

		if (e.singleTapEventp () || e.longPressEventp ()) {
			StartCoroutine("choiceSelection", 4);
		}
	}
	
	#endregion
}
