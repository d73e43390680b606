/*
 * Drives the quest result scene. startTo reads the result JSON passed as its first argument and
 * fills every board before anything moves: rank text, score digits, subject radar chart with
 * per-subject deltas, bonus percentages, deck balloons, bond and ranking scroll lists, experience,
 * rewards and the total-reward summary. Taps on the full-screen button call nextDisp, which slides
 * roots across a 1080-wide screen in a fixed order tracked by status: score, theme character,
 * extra panels, then total rewards. Entering the extra panels starts the PlayLevelUp coroutine,
 * which animates the experience gauge and sets is_wait so taps are ignored until it finishes. When
 * nextDisp reports no further stage, the tap handler stores the quest status and changes to the
 * quest selection scene, after a pending movie chain if one exists.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Quest;
using JSON;

/// <summary>
/// クエスト結果画面.
/// </summary>
public class QuestResult : SceneBase, UIReceiver
{
	/// <summary>
	/// Display stages in the order nextDisp walks them; only the sequence SCORE, THEME, ETC, TOTAL
	/// matters, not the numeric values.
	/// </summary>
	private enum QUESTRESULT_DISP_STATUS
	{
		QUESTRESULT_SCORE = 0,
		QUESTRESULT_THEME,
		QUESTRESULT_ETC,
		QUESTRESULT_TOTAL,
	}

	/// <summary>
	/// Texture put on a digit slot to leave it blank; SetTextureNumber uses it for the leading
	/// hundreds and tens places.
	/// </summary>
	private const string TransImagePath = "Images/1x1transparent";

	/// <summary>
	/// Prefix for digit textures; GetNumberImagePath appends the single digit to it.
	/// </summary>
	private const string NumberParh = "LWF/quest/QuestResult/number/0_num";

	/// <summary>
	/// Each number has only three texture slots, so larger values are shown as 999.
	/// </summary>
	private const int DISP_MAX_NUMBER = 999;

	/// <summary>
	/// Frame of the resultTxt movie for each result_rank, with the rank used as the index; ranks 0
	/// and 1 both show frame 4, and only ranks 0 to 4 have an entry.
	/// </summary>
	private List<int> resultTextLWFFrame = new List<int>() { 4, 4, 1, 2, 3 };


	//-------------------------------------------------------

	/// <summary>ステータス</summary>
	private	QUESTRESULT_DISP_STATUS	status;
	/// <summary>スコア情報画面のルートオブジェクト</summary>
	public	GameObject	score_root;
	/// <summary>テーマキャラ画面のルートオブジェクト</summary>
	public	GameObject	theme_root;
	/// <summary>画面に表示するオブジェクト(テーマキャラ画面にてスライドイン)</summary>
	public	List<GameObject>	etc_objs;
	/// <summary>トータル結果報酬一覧のルートオブジェクト</summary>
	public	GameObject	total_root;
	/// <summary>
	/// Scroll list filled with the bond-level entries from charactor_relation_result.
	/// </summary>
	public GameObject resultKizunaScroll;
	/// <summary>
	/// Scroll list filled with the per-card ranking entries from update_love_up.
	/// </summary>
	public GameObject resultLoveUpScroll;
	/// <summary>
	/// Side panel parked at local x 160 by startTo and slid to 0 when the total stage opens.
	/// </summary>
	public GameObject sideMenuRewardDetail;

	/// <summary>
	/// Deck board with chibiMC and balloonMC slot pairs numbered from 1; startTo fills and hides
	/// slots up to number 9.
	/// </summary>
	public LWFParts deckLWF;
	public CharactorParts themeChara;
	public LWFParts raderParts;
	public RaiderChart oldRaderChart;
	/// <summary>
	/// Filled in startTo with the after-quest subject values on a 0 to 100 scale.
	/// </summary>
	public RaiderChart newRaderChart;

	public PopupParts deckPopup;
	public PopupParts lovePopup;
	public PopupParts kizunaPopup;
	/// <summary>
	/// Each shows one reward track (score, chain, clear count) through SetItem in startTo.
	/// </summary>
	public TotalResultDisp scoreResultDisp;
	public TotalResultDisp comboResultDisp;
	public TotalResultDisp clearResultDisp;

	/// <summary>結果データ</summary>
	private	JsonParse	mData;

	/// <summary>トータル結果の表示対象か</summary>
	private	bool			isTotalResult = false;
	/// <summary>トータル報酬リスト内報酬情報</summary>
	public QuestClearRewardPopup rewardDetailPopupData;
	/// <summary>トータル報酬リストポップアップ</summary>
	public	PopupParts      rewardDetailPopup;

	/// <summary>
	/// Board showing the three bonus percentages and their signed changes.
	/// </summary>
	public LWFParts paramUpLWF;

	/// <summary>
	/// Shown only when quest_summary reports allocatable points above zero; opens the skill tree
	/// through e_teacherSkillBT.
	/// </summary>
	public LWFParts TeacherSkillBtn;

	/// <summary>通信中の操作拒否用情報-1</summary>
	private bool is_wait = false;

	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// Scene entry point; args[0] must be the result JsonParse. Everything is filled here so later
	/// stages only move roots that are already populated. Positions are reset first: the score root
	/// at x 0, and the other roots and extra panels at -1080, one screen width off to the left.
	/// </summary>
	public override void startTo(object[] args)
	{
		// Binds the level-up sound cues to frames 7 and 40 of the levelUp movie and hides the
		// dialog until PlayLevelUp activates it.
		GetLWFParts("LevelUp").ClearSoundData();
		GetLWFParts("LevelUp").SetSE("levelUp", "stamp", 7, false);
		GetLWFParts("LevelUp").SetSE("levelUp", "evelup", 40, false);
		GetLWFParts("LevelUp").gameObject.SetActive(false);
		TeacherSkillBtn.gameObject.SetActive(false);
		status = QUESTRESULT_DISP_STATUS.QUESTRESULT_SCORE;
		mData = (JsonParse)args[0];
		score_root.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		theme_root.transform.position = new Vector3(-1080.0f, 0.0f, 0.0f);
		foreach (GameObject obj in etc_objs)
		{
			obj.transform.localPosition = new Vector3(-1080.0f, 0.0f, 0.0f);
		}
		total_root.transform.position = new Vector3(-1080.0f, 0.0f, 0.0f);
		sideMenuRewardDetail.transform.localPosition = new Vector3(160.0f, 0.0f, 0.0f);
		// 評価文字を出す

		this.MC("resultTxt").GotoAndStop(this.resultTextLWFFrame[mData["result_rank"].ToInt()]);

		// Both grade movies start playing at once, whatever the current slide stage.
		var evalBackMC = GetLWFParts("ResultThemeCharaBack").lwfSearchMovieInstance("resultBackGrade");
		var evalTxtMC = GetLWFParts("ResultThemeCharaTxt").lwfSearchMovieInstance("resultTxtMC");

		evalBackMC.GotoAndPlay("start");
		evalTxtMC.GotoAndPlay("start");

		GetText get_text = new GetText("ui_quest_lesson");

		Quest.QuestManager questManager = Singleton<Quest.QuestManager>.instance;
		var subject_item = MasterData.Get("charactor.subject", mData["current_subject_id"].ToInt());

		LWFParts result1_board = GetLWFParts("Result1Board");
		LWFParts total_board = GetLWFParts("TotalResultBoard");

		LWF.Movie result1_subjectIconMC = result1_board.lwfSearchMovieInstance("subjectIconMC");
		result1_subjectIconMC.GotoAndStop(mData["current_subject_id"].ToInt());
		result1_board.SetText("text_subjectName", subject_item["name"].ToString());
		// The quest index is zero-based, so index 0 is shown as count 1 in the PERIODOFTIME text.
		result1_board.SetText("text_lessonNum", get_text["PERIODOFTIME"].Trans(new Hashtable() { { "count", mData["current_quest_index"].ToInt() + 1 } }));

		// The timezone icon frame follows the quest difficulty, the same value that picks the
		// clear-count field further down.
		LWF.Movie result1_timezoneIconMc = result1_board.lwfSearchMovieInstance("timezoneIconMC");
		if (result1_timezoneIconMc != null)
		{
			result1_timezoneIconMc.GotoAndStop(questManager.GetDifficulty());
		}

		// トータル報酬はオブジェクトごと非表示にする
		total_board.gameObject.SetActive(false);

		// Set to true here every time, so the total-reward block below runs and nextDisp opens the
		// TOTAL stage.
		isTotalResult = true;

		this.themeChara.changeId(Singleton<Quest.QuestManager>.instance.GetQuestCharactorID().ToString());

		// Slot 0 gets max_combo and slots 1 to 5 take result_list in reverse order, so result_list
		// needs at least five entries; slot 5 shows result_list[0].
		SetTextureNumber("scoreNumMC0", mData["max_combo"].ToInt());
		SetTextureNumber("scoreNumMC1", mData["result_list"][4].ToInt());
		SetTextureNumber("scoreNumMC2", mData["result_list"][3].ToInt());
		SetTextureNumber("scoreNumMC3", mData["result_list"][2].ToInt());
		SetTextureNumber("scoreNumMC4", mData["result_list"][1].ToInt());
		SetTextureNumber("scoreNumMC5", mData["result_list"][0].ToInt());


		// Subjects 1 to 9 arrive as subject_01 to subject_09, with before_subject_NN only for some
		// of them; a missing before key copies the after value, which makes that subject's delta
		// zero. Raw values are tenths, so 523 becomes 52.3.
		JsonParse update_themecharactor_subject = mData["update_themecharactor_subject"];
		Dictionary<int, float> beforeSubject_list = new Dictionary<int, float>();
		Dictionary<int, float> afterSubject_list = new Dictionary<int, float>();
		for (int i = 1; i <= 9; i++)
		{
			string before_key = string.Format("before_subject_{0:d2}", i);
			string after_key = string.Format("subject_{0:d2}", i);
			if (update_themecharactor_subject.Contains(before_key))
			{
				beforeSubject_list.Add(i, update_themecharactor_subject[before_key].ToFloat() / 10.0f);
				afterSubject_list.Add(i, update_themecharactor_subject[after_key].ToFloat() / 10.0f);
			}
			else
			{
				beforeSubject_list.Add(i, update_themecharactor_subject[after_key].ToFloat() / 10.0f);
				afterSubject_list.Add(i, update_themecharactor_subject[after_key].ToFloat() / 10.0f);
			}
		}

		// Turns the dictionaries into lists ordered by subject, so index i-1 holds subject i for
		// the chart and the delta loop.
		List<float> before_subject_value_list = new List<float>();
		List<float> after_subject_value_list = new List<float>();
		for (int i = 1; i <= 9; i++)
		{
			float value = 0f;
			if (beforeSubject_list.TryGetValue(i, out value))
			{
				before_subject_value_list.Add(value);
			}
			else
			{
				before_subject_value_list.Add(0f);
			}
			if (afterSubject_list.TryGetValue(i, out value))
			{
				after_subject_value_list.Add(value);
			}
			else
			{
				after_subject_value_list.Add(0f);
			}
		}

		// The radar chart uses 100 as its maximum, with a translucent fill colour and an opaque
		// outline colour.
		this.newRaderChart.SetRaiderChart(after_subject_value_list, 100.0f, new Color(0.06f, 0.82f, 1.0f, 0.7f), new Color(0.06f, 0.82f, 1.0f, 1.0f));

		LWF.Movie raderMc = raderParts.MC("raderSubjectGrafMC");
		raderMc.GotoAndStop("growGraf");

		// Per-subject delta. A rise shows a red +value and the up icon. A fall shows a blue value
		// whose minus sign comes from the number itself. No change hides the icon and does not
		// play the number movie. Example: before 52.3, after 54.0 gives +1.7.
		for (int i = 1; i <= 9; ++i)
		{
			LWF.Movie upDoneMc = raderMc.SearchMovieInstance("upDownNumMC" + i, true);
			LWF.Movie graphicMc = raderMc.SearchMovieInstance("upDownIconMC" + i, true);

			float calc_val = after_subject_value_list[i - 1] - before_subject_value_list[i - 1];
			if (after_subject_value_list[i - 1] > before_subject_value_list[i - 1])
			{
				SetText(upDoneMc, "text_upDownNum", string.Format("<color=#ff3300>+{0:f1}</color>", calc_val));
				upDoneMc.GotoAndPlay("start");
				graphicMc.GotoAndStop("up");
			}
			else if (after_subject_value_list[i - 1] < before_subject_value_list[i - 1])
			{
				SetText(upDoneMc, "text_upDownNum", string.Format("<color=#328fd9>{0:f1}</color>", calc_val));
				upDoneMc.GotoAndPlay("start");
				graphicMc.GotoAndStop("down");
			}
			else
			{
				graphicMc.SetVisible(false);
			}
		}

		// Each of the three bonus blocks appears only when its change is non-zero and uses two
		// decimals; the blocks differ only in key and movie name.
		if(update_themecharactor_subject["subject_bonus_percentage_vit_up"].ToFloat() != 0)
		{
			
			LWF.Movie sportsMc = paramUpLWF.lwfSearchMovieInstance("upDownNumMC_sports");
			LWF.Movie graphixMC = sportsMc.SearchMovieInstance("upDownIconMC", true);
			sportsMc.GotoAndPlay("start");
			
			if (update_themecharactor_subject["subject_bonus_percentage_vit_up"].ToFloat() > 0)
			{
				graphixMC.GotoAndStop("up");
				SetTextFit(sportsMc, "text_upDownNum", string.Format("<color=#ff3300>+{0:f2}</color>", update_themecharactor_subject["subject_bonus_percentage_vit_up"].ToFloat()));
			}
			else
			{
				graphixMC.GotoAndStop("down");
				SetTextFit(sportsMc, "text_upDownNum", string.Format("<color=#328fd9>{0:f2}</color>", update_themecharactor_subject["subject_bonus_percentage_vit_up"].ToFloat()));
			}
		}

		if(update_themecharactor_subject["subject_bonus_percentage_int_up"].ToFloat() != 0)
		{
			
			LWF.Movie intMc = paramUpLWF.lwfSearchMovieInstance("upDownNumMC_knowledge");
			LWF.Movie graphixMC = intMc.SearchMovieInstance("upDownIconMC", true);
			intMc.GotoAndPlay("start");
			
			if (update_themecharactor_subject["subject_bonus_percentage_int_up"].ToFloat() > 0)
			{
				graphixMC.GotoAndStop("up");
				SetTextFit(intMc, "text_upDownNum", string.Format("<color=#ff3300>+{0:f2}</color>", update_themecharactor_subject["subject_bonus_percentage_int_up"].ToFloat()));
			}
			else
			{
				graphixMC.GotoAndStop("down");
				SetTextFit(intMc, "text_upDownNum", string.Format("<color=#328fd9>{0:f2}</color>", update_themecharactor_subject["subject_bonus_percentage_int_up"].ToFloat()));
			}
		}

		if(update_themecharactor_subject["subject_bonus_percentage_chr_up"].ToFloat() != 0)
		{
			
			LWF.Movie chrMc = paramUpLWF.lwfSearchMovieInstance("upDownNumMC_sense");
			LWF.Movie graphixMC = chrMc.SearchMovieInstance("upDownIconMC", true);
			chrMc.GotoAndPlay("start");
			
			if (update_themecharactor_subject["subject_bonus_percentage_chr_up"].ToFloat() > 0)
			{
				graphixMC.GotoAndStop("up");
				SetTextFit(chrMc, "text_upDownNum", string.Format("<color=#ff3300>+{0:f2}</color>", update_themecharactor_subject["subject_bonus_percentage_chr_up"].ToFloat()));
			}
			else
			{
				graphixMC.GotoAndStop("down");
				SetTextFit(chrMc, "text_upDownNum", string.Format("<color=#328fd9>{0:f2}</color>", update_themecharactor_subject["subject_bonus_percentage_chr_up"].ToFloat()));
			}
		}

		// Current totals are written whether or not they changed, e.g. 12.5 becomes 12.50%.
		paramUpLWF.SetTextFit("text_sportsNum", string.Format("{0:f2}%", update_themecharactor_subject["subject_bonus_percentage_vit"].ToFloat()));
		paramUpLWF.SetTextFit("text_knowledgeNum", string.Format("{0:f2}%", update_themecharactor_subject["subject_bonus_percentage_int"].ToFloat()));
		paramUpLWF.SetTextFit("text_senseNum", string.Format("{0:f2}%", update_themecharactor_subject["subject_bonus_percentage_chr"].ToFloat()));

		// デッキ情報
		int deck_count = 0;
		// Each deck member's gain is read from added_subject_NN for the quest's subject, in tenths
		// like the radar values.
		string key = string.Format("added_subject_{0:d2}", questManager.GetQuestSubjectID());
		// The theme character's own entry is skipped, so slots fill from 1 with the other members
		// in the JSON item order.
		foreach(KeyValuePair<string, JsonParse> pair in mData["update_charactor_subject"].Items)
		{
			if (pair.Key.Equals(Singleton<Quest.QuestManager>.instance.GetQuestCharactorID().ToString()) == false)
			{
				int index = deck_count + 1;

				LWF.Movie chibiMC = deckLWF.lwfSearchMovieInstance("chibiMC" + index);
				chibiMC.SetVisible(true);
				SetTexture("0_chibiImg", "Images/ChibiChara/" + pair.Key, "ResultDeckBase", chibiMC);

				LWF.Movie fukidasiMC = deckLWF.lwfSearchMovieInstance("balloonMC" + index);
				fukidasiMC.SetVisible(true);
				fukidasiMC.SearchMovieInstance("subjectIconMC", true).GotoAndStop(questManager.GetQuestSubjectID());
				fukidasiMC.SearchMovieInstance("upDownArrow", true).GotoAndStop("up");
				float value = pair.Value[key].ToFloat() / 10.0f;
				SetText(fukidasiMC, "text_upDownNum", string.Format("{0:f1}", value));
				deck_count++;
			} 
		}

		// With no other members the deck button shows its deactivate frame; otherwise the slots
		// after the filled ones, up to 9, are hidden.
		if(deck_count == 0)
		{
			LWF.Movie mc = this.MC("result_deckBtnMC");
			if(mc != null) {
				mc.GotoAndStop("deactivate");
			}
		}
		else
		{
			for(int i = deck_count; i < 9; i++)
			{
				int index = i + 1;
				deckLWF.lwfSearchMovieInstance("chibiMC" + index).SetVisible(false);
				deckLWF.lwfSearchMovieInstance("balloonMC" + index).SetVisible(false);
			}
		}

		// 絆レベルキャラ
		if(mData["charactor_relation_result"].ToList().Count > 0)
		{
			// Row binder: it returns early for parts that are not LWFParts, then fills both names
			// and chibi images, the added experience, a 0 to 100 progress bar, and the level frame
			// named lv plus the level value.
			ScrollParts.setScroll<JsonParse>(resultKizunaScroll, mData["charactor_relation_result"].ToList(), delegate(JsonParse item, UIParts parts) {
				LWFParts lwf = parts as LWFParts;
				if(lwf == null) {
					return;
				}
				MCharactor charaA = MCharactor.Get(item["chara_A"].ToInt());
				MCharactor charaB = MCharactor.Get(item["chara_B"].ToInt());

				lwf.lwfSearchMovieInstance("nameMC").GotoAndStop("forQuest");
				lwf.lwfSearchMovieInstance("upPtMC").SetVisible(true);
				lwf.lwfSearchMovieInstance("upPtMC").GotoAndPlay("start");
				lwf.SetText("text_upPt", string.Format("+{0}", item["added_experience"].ToString()));
				lwf.SetBar("gaugeMC", item["exp_progress"].ToLong(), 100);

				LWF.Movie kizunaMC = lwf.lwfSearchMovieInstance("kizunaLvMC");
				kizunaMC.GotoAndStop("lv" + item["level"].ToString());

				lwf.SetText("text_name1", charaA.Name);
				lwf.SetText("text_name2", charaB.Name);

				lwf.SetTexture("_chibiImgL", charaA.GetChibiCharaImagePath());
				lwf.SetTexture("_chibiImgR", charaB.GetChibiCharaImagePath());

			});
		}
		else
		{
			LWF.Movie mc = this.MC("result_kizunaBtnMC");
			if (mc != null)
			{
				mc.GotoAndStop("deactivate");
			}
		}

		// おすなおランキング
		if (mData["update_love_up"].ToList().Count > 0)
		{
			// Rank progress is counted from 0 to 1000 per rank, so dividing a progress difference
			// by 10 gives the percentage shown in text_perAfter.
			ScrollParts.setScroll<JsonParse>(resultLoveUpScroll, mData["update_love_up"].ToList(), delegate(JsonParse item, UIParts parts) {
				LWFParts lwf = parts as LWFParts;
				if(lwf == null) {
					return;
				}
				MPlayerCard pc = new MPlayerCard(item);
				int after_rank = pc.Data["rank_id"].ToInt();
				int before_rank = pc.Data["before_rank_id"].ToInt();

				lwf.SetTexture("0_cardThumbImg", pc.GetThumbnailPath(ImageSize.Medium));
				lwf.SetTextFit("text_name", pc.Name);

				lwf.SetText("text_rank", pc.Data["rank_id"].ToString());
				LWF.Movie arrowMc = lwf.lwfSearchMovieInstance("upArrowMC");
				LWF.Movie rankUpMc = lwf.lwfSearchMovieInstance("rankUpTxtMC");
				// Same or lower rank: the gain is after progress minus before progress, so 700 to
				// 900 gives 20.0%, and the two bars show the before and after positions.
				if (before_rank >= after_rank)
				{
					float per = (pc.Data["rank_progress"].ToInt() - pc.Data["before_rank_progress"].ToInt()) / 10.0f;
					lwf.SetText("text_perAfter", string.Format("{0:f1}%", per));
					rankUpMc.SetVisible(false);
					arrowMc.SetVisible(false);
					lwf.SetBar("rankUpGauge", pc.Data["before_rank_progress"].ToLong(), 1000);	// 1001以降は1000で固定
					lwf.SetBar("rankUpGauge_after", pc.Data["rank_progress"].ToLong(), 1000);	// 1001以降は1000で固定
				}
				else
				{
					// A rank up adds the rest of each crossed rank. Before rank 2 at 700, after
					// rank 3 at 200 gives (200 + 1000 - 700) / 10 = 50.0%. From rank 5 on, the new
					// rank's progress is left out, giving 30.0% for the same inputs. The before
					// bar is emptied.
					float per = (pc.Data["rank_progress"].ToInt() + ((after_rank - before_rank) * 1000 - pc.Data["before_rank_progress"].ToInt())) / 10.0f;
					if (after_rank >= 5)
					{
						per = ((after_rank - before_rank) * 1000 - pc.Data["before_rank_progress"].ToInt()) / 10.0f;
					}
					lwf.SetText("text_perAfter", string.Format("{0:f1}%", per));
					rankUpMc.SetVisible(true);
					rankUpMc.GotoAndPlay("start");
					arrowMc.SetVisible(true);
					lwf.SetBar("rankUpGauge", 0, 1000);
					lwf.SetBar("rankUpGauge_after", pc.Data["rank_progress"].ToLong(), 1000);

				}
			});
		}
		else
		{
			LWF.Movie mc = this.MC("result_loveBtnMC");
			if (mc != null)
			{
				mc.GotoAndStop("deactivate");
			}
		}

		// レベルアップ
		MUser user = MUser.Get();
		// Shows the pre-quest level and progress; PlayLevelUp later animates from these to the new
		// values.
		SetText("text_exp", "+" + mData["experience"].ToString());
		SetText("text_lv", mData["before_level"].ToString());
		SetBar("lvGaugeMC", mData["before_exp_progress"].ToLong(), 100);
		SetText("text_yen", mData["money"].ToString());
		// The reward panel appears only when buster_reward has an entity_type; PlayLevelUp checks
		// the same key before sliding etc_objs[2] in.
		if (mData["buster_reward"].Contains("entity_type"))
		{
			GetLWFParts("Result_reward").gameObject.SetActive(true);
			LWFParts bustor_parts = GetLWFParts("Result_reward");
			IEntityModel bustor_model = MEntity.Get(mData["buster_reward"]["entity_type"].ToInt(), mData["buster_reward"]["entity_id"].ToInt());
			bustor_parts.SetTextFit("text_name", bustor_model.GetNameWithQuantity(mData["buster_reward"]["quantity"].ToInt()));
			bustor_parts.SetTexture("0_itemImg", bustor_model.GetThumbnailPath(ImageSize.Medium));
		}
		else
		{
			GetLWFParts("Result_reward").gameObject.SetActive(false);
		}
		// トータル報酬の情報をセット
		
		if(isTotalResult)
		{
			// 以下解放情報を順次追加
			// スコア報酬
			scoreResultDisp.SetItem("score", mData["quest_status"]["score"].ToInt(), mData["now_score_rank"].ToInt(), mData["received_score_reward"]);
			// コンボ報酬
			comboResultDisp.SetItem("chain", mData["quest_status"]["combo"].ToInt(), mData["now_combo_rank"].ToInt(), mData["received_combo_reward"]);
			// クリア報酬
			int clearCount = mData["quest_status"]["clear_count"].ToInt();
			// The clear-count field follows difficulty: 2 reads clear_count_noon, 3 reads
			// clear_count_evening, and any other value reads plain clear_count.
			if(questManager.GetDifficulty() == 2)
			{
				clearCount = mData["quest_status"]["clear_count_noon"].ToInt();
			}
			else if(questManager.GetDifficulty() == 3)
			{
				clearCount = mData["quest_status"]["clear_count_evening"].ToInt();
			}
			clearResultDisp.SetItem("clear", clearCount, mData["now_clear_count_rank"].ToInt(), mData["received_clear_count_reward"]);

			// Fills the popup that e_rewardListBT opens.
			rewardDetailPopupData.SetData(mData["quest_reward_detail"]);
		}

		// The skill-point button text puts the point count into the MSG template.
		if(mData["quest_summary"]["available_point"].ToInt() > 0) {
			GetText get_text2 = new GetText("ui_allocatable_skillpoint");
			TeacherSkillBtn.gameObject.SetActive(true);
			TeacherSkillBtn.SetText("text_pt", get_text2.Trans("MSG",new Hashtable() {{"point",mData["quest_summary"]["available_point"].ToInt()}}));
		} else {
			TeacherSkillBtn.gameObject.SetActive(false);
		}

		// Started by name with the build-up voice of the quest character.
		StartCoroutine("PlayVoice", MCharactor.Get(Singleton<Quest.QuestManager>.instance.GetQuestCharactorID()).GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_BUILD_UP));
	}

	/// <summary>
	/// Waits one frame, then stops any voice already playing before it starts the new one.
	/// </summary>
	IEnumerator PlayVoice(string voice_path)
	{
		yield return null;
		Singleton<SoundManager>.instance.stopVoice();
		Singleton<SoundManager>.instance.playVoice(voice_path);
	}

	/// <summary>
	/// Destroys the scene object on disable when is_enable_destroy is set.
	/// </summary>
	void OnDisable()
	{
		if (is_enable_destroy)
		{
			Destroy(this.gameObject);
		}
	}

	private string GetNumberImagePath(int number)
	{
		return NumberParh + number.ToString();
	}

	/// <summary>
	/// Draws a number with three digit textures inside the named movie, and does nothing if that
	/// movie is missing. Leading zeros are blanked: 7 shows blank, blank, 7; 45 shows blank, 4, 5;
	/// 0 shows 0; 1234 is capped to 999.
	/// </summary>
	private void SetTextureNumber(string mc_name, int number)
	{
		LWF.Movie parent_mc = MC(mc_name);
		if (parent_mc == null) {
			return;
		}
		// 表示最大値によって数字を丸める
		int dispNumber = number;
		if (dispNumber > DISP_MAX_NUMBER) {
			dispNumber = DISP_MAX_NUMBER;
		}
		// 各桁の数字を算出(1の位は0のときも表示するので常に表示)
		int hundreds_digit = (dispNumber / 100) % 10;
		int tens_digit = (dispNumber / 10) % 10;
		int ones_digit = (dispNumber / 1) % 10;

		SetTexture("0_num0", (dispNumber >= 100) ? GetNumberImagePath(hundreds_digit) : TransImagePath, "ResultScoreWindow", parent_mc);
		SetTexture("0_num1", (dispNumber >= 10) ? GetNumberImagePath(tens_digit) : TransImagePath, "ResultScoreWindow", parent_mc);
		SetTexture("0_num2", GetNumberImagePath(ones_digit), "ResultScoreWindow", parent_mc);
	}

	
	/// <summary>
	///  演出１.画面スライド演出
	///    テーマキャラ画面のスライドイン演出と、レベルアップゲージ演出を順次行う
	/// </summary>
	/// <returns>The levelup.</returns>
	private IEnumerator PlayLevelUp()
	{
		//演出中はスキップできないように選択不可にする
		is_wait = true;

		//テーマキャラ画面のスライドイン演出
		iTween.MoveTo(etc_objs[0], iTween.Hash("x", 0, "time", 0.5f, "islocal", true));
		yield return new WaitForSeconds(0.5f);

		//レベルアップゲージ演出
		LWF.Movie fukidasiMc = MC("fukidashi_expMC");
		fukidasiMc.GotoAndPlay("in");
		// Experience is compared as level times 100 plus progress, so level 4 at 20 gives 420. At
		// level 500 or above the new progress is dropped, so the gauge stops at the level
		// boundary.
		int newTotalExp = mData["level"].ToInt() * 100 + mData["exp_progress"].ToInt();
		if (mData["level"].ToInt() >= 500)
		{
			newTotalExp = mData["level"].ToInt() * 100;
		}
		int oldTotalExp = mData["before_level"].ToInt() * 100 + mData["before_exp_progress"].ToInt();
		long setTotalExp = oldTotalExp;
		float animeTime = 1.0f;
		float currentTime = 0.0f;
		long prevTotalLevel = mData["before_level"].ToLong();
		// The gauge runs only when experience grew. Each frame lerps over animeTime seconds, so
		// going from 380 to 420 passes 400 and the level changes from 3 to 4.
		if (oldTotalExp < newTotalExp)
		{
			do
			{
				setTotalExp = (long)Mathf.Lerp(oldTotalExp, newTotalExp, currentTime / animeTime);
				long setCurrentExpLevel = setTotalExp % 100;
				long setTotalLevel = setTotalExp / 100;
				SetBar("lvGaugeMC", setCurrentExpLevel, 100);

				// At a level boundary the level text updates, the bar fills, and the LevelUp
				// dialog plays in and then out; the out end callback deactivates it and ends the
				// wait loop. currentTime does not advance meanwhile, so the lerp resumes where it
				// stopped after the dialog closes.
				if (prevTotalLevel < setTotalLevel)
				{
					// レベルが上\ったら演出を行う
					SetText("text_lv", setTotalLevel.ToString());
					SetBar("lvGaugeMC", 100, 100);
					LWFParts lwfParts = GetLWFParts ("LevelUp");
					lwfParts.gameObject.SetActive (true);
					var levelup_lwf = lwfParts.lwfSearchMovieInstance("levelUp");


					var chain_list = new List<ChainData> ();
					var chain_data = new ChainData (levelup_lwf, "in");
					chain_list.Add (chain_data);

					lwfParts.AddChain (chain_list);

					chain_list = new List<ChainData> ();
					chain_data = new ChainData (levelup_lwf, "out");
					chain_data.m_EndCallback = SetNotActive_LevelUp;
					chain_list.Add (chain_data);

					lwfParts.AddChain (chain_list);

					// A tap on the dialog (e_levelUpNextBT) replaces the chain with out alone,
					// which ends this wait sooner.
					while (lwfParts.gameObject.activeSelf) {
						yield return null;
					}

					// Snaps to the boundary so the loop condition is checked from the start of the
					// new level.
					setTotalExp = setTotalLevel * 100;
				}
				else
				{
					yield return null;
					currentTime += Time.deltaTime;
				}

				prevTotalLevel = setTotalLevel;
			}
			while (setTotalExp < newTotalExp);
		}
		// レベルが上\った場合は経験値の誤差を余計に文報反映されていることがあるので、最後に正しい値にセットしなおしておく
		SetBar("lvGaugeMC", mData["exp_progress"].ToInt(), 100);

		//特別報酬表示演出
		iTween.MoveTo(etc_objs[1], iTween.Hash("x", 0, "time", 0.5f, "islocal", true));
		yield return new WaitForSeconds(0.5f);

		//報酬表示演出
		if (mData["buster_reward"].Contains("entity_type"))
		{
			iTween.MoveTo(etc_objs[2], iTween.Hash("x", 0, "time", 0.5f, "islocal", true));
			yield return new WaitForSeconds(0.5f);
		}

		//演出終了後に選択可能にする
		is_wait = false;
	}

	/// <summary>
	/// Run by iTween when total_root finishes sliding in. Shows a notification only when
	/// group_clear_reward_list has entries, using the first entry's thumbnail and the group name in
	/// the message.
	/// </summary>
	private void ShowRewardPopup()
	{
		if(mData.Contains("group_clear_reward_list") && mData["group_clear_reward_list"].ToList().Count > 0) {
			GetText get_text = new GetText("ui_quest_group_clear");
			IEntityModel model = MEntity.Get(mData["group_clear_reward_list"][0]["entity_type"].ToInt(), mData["group_clear_reward_list"][0]["entity_id"].ToInt());
			Singleton<PopupManager>.instance.showPopup(
				get_text["MESSAGE"].Trans(new Hashtable() { { "group_name", mData["group_name"].ToString() } }),
				get_text["TITLE"].ToString(),
				Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
				model.GetThumbnailPath(ImageSize.Medium)
			);
		}

	}

	/// <summary>
	/// Coroutine that waits until every LWF load has finished, then cross-fades to the given BGM
	/// unless it is null or empty, and plays label on the named movie.
	/// </summary>
	protected IEnumerator waitImageLoadAndPlay(string nameMC, string label, string bgm)
	{
		while (Singleton<LWFManager>.instance.isAllLoadingEnd().Equals(false))
		{
			yield return null;
		}

		// BGM
		if (String.IsNullOrEmpty(bgm) == false)
		{
			Singleton<SoundManager>.instance.playBGMWithCrossFade(bgm);
		}

		this.MC(nameMC).GotoAndPlay(label);
	}

	/// <summary>
	/// 画面遷移
	/// </summary>
	/// <returns></returns>
	private	bool	nextDisp()
	{
		// Returns true when it moved to another stage and false when none is left, which tells
		// e_nextBT to leave the scene. Running tweens on the moving roots are stopped first so a
		// new MoveTo does not compete with an unfinished one.
		bool	ret = false;
		switch(status)
		{
		case QUESTRESULT_DISP_STATUS.QUESTRESULT_SCORE:
			ret = true;
			iTween.Stop(score_root);
			iTween.Stop(theme_root);
			iTween.MoveTo(score_root, iTween.Hash("x", -1080, "time", 0.5f));
			iTween.MoveTo(theme_root, iTween.Hash("x", 0, "time", 0.5f));
			status = QUESTRESULT_DISP_STATUS.QUESTRESULT_THEME;
			break;
		// THEME moves the theme root out and starts PlayLevelUp, which slides the extra panels in
		// one by one and blocks taps through is_wait.
		case QUESTRESULT_DISP_STATUS.QUESTRESULT_THEME:
			ret = true;
			iTween.Stop(theme_root);
			foreach(GameObject obj in etc_objs)
			{
				iTween.Stop(obj);
			}
			iTween.MoveTo(theme_root, iTween.Hash("x", -1080, "time", 0.5f));
			StartCoroutine ("PlayLevelUp");
			status = QUESTRESULT_DISP_STATUS.QUESTRESULT_ETC;
			break;
		// ETC slides every extra panel out and total_root in, and ShowRewardPopup runs when that
		// slide ends. With isTotalResult false this stage is the last one.
		case QUESTRESULT_DISP_STATUS.QUESTRESULT_ETC:
			//トータル結果
			if (isTotalResult == false) 
			{
				ret = false;
			} 
			else
			{
				//トータル結果の報酬一覧表示
				ret = true;
				foreach (GameObject obj in etc_objs) 
				{
					iTween.Stop (obj);
				}

				iTween.Stop (total_root);

				foreach (GameObject obj in etc_objs) 
				{
					iTween.MoveTo (obj, iTween.Hash ("x", -1080, "time", 0.5f, "islocal", true));
				}

				iTween.MoveTo (total_root, iTween.Hash ("x", 0, "time", 0.5f, "oncomplete", "ShowRewardPopup", "oncompletetarget", this.gameObject));

				//お知らせ風
				iTween.MoveTo(sideMenuRewardDetail, iTween.Hash("x",0, "time", 0.3f, "islocal",true));
				status = QUESTRESULT_DISP_STATUS.QUESTRESULT_TOTAL;
			}
			break;
		// TOTAL is the last stage, so the next tap leaves the scene.
		case QUESTRESULT_DISP_STATUS.QUESTRESULT_TOTAL:
			ret = false;
			break;
		}
		return ret;
	}

	/// <summary>
	/// 1080*1920を全てタッチする領域のボタン
	/// </summary>
	/// <param name="e"></param>
	private void e_nextBT(UIEvent e)
	{
		// Only single taps and long presses count; other events return here.
		if (e.singleTapEventp() == false && e.longPressEventp() == false)
		{
			return;
		}

		// Ignored while PlayLevelUp is running.
		if (is_wait)
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton ();

		bool ErrChk = nextDisp();

		if(!ErrChk)
		{
			// The quest status is stored before the scene changes so the selection screen sees the
			// updated progress.
			Singleton<QuestManager>.instance.SetQuestData(mData["quest_status"]);

			MovieChainer mc = Singleton<Quest.QuestManager>.instance.getMovieChainer();

			// Without a pending movie chain the scene changes at once; otherwise the chain plays
			// first, then the scene change is requested and the chain is cleared.
			if(mc == null)
			{
				Singleton<SceneManager>.instance.changeScene("questSelect",
														new object[]{Singleton<Quest.QuestManager>.instance.GetQuestType(),
														Singleton<Quest.QuestManager>.instance.GetQuestID()},
														true);

			}
			else 
			{
				mc.Play(() => {
					Singleton<SceneManager>.instance.changeScene("questSelect",
					new object[] {
									  Singleton<Quest.QuestManager>.instance.GetQuestType(),
									  Singleton<Quest.QuestManager>.instance.GetQuestID()
					}, true);
					Singleton<Quest.QuestManager>.instance.ClearMovieChainer();
				});
			}
		}
	}

	/// <summary>
	/// レベルアップ用ダイアログを表示非表示
	/// </summary>
	/// <param name="ev"></param>
	private void e_levelUpNextBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false)
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton ();

		LWFParts lwfParts = GetLWFParts ("LevelUp");

		// Clearing the current chain drops any queued in/out sequence, so only out plays, and its
		// end callback hides the dialog.
		lwfParts.ClearChain ();
		var levelup_lwf = lwfParts.lwfSearchMovieInstance("levelUp");

		var chain_list = new List<ChainData> ();
		var chain_data = new ChainData (levelup_lwf, "out");
		chain_data.m_EndCallback = SetNotActive_LevelUp;
		chain_list.Add (chain_data);

		lwfParts.AddChain (chain_list);
	}

	/// <summary>
	/// End callback of the out animation; hiding the LevelUp object releases the wait loop in
	/// PlayLevelUp.
	/// </summary>
	private void SetNotActive_LevelUp(LWF.Movie target, string playLabel, object [] args)
	{
		GetLWFParts ("LevelUp").gameObject.SetActive (false);
	}

	/// <summary>
	/// レイドボスへ
	/// </summary>
	/// <param name="ev"></param>
	private void e_raidBossNextBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false)
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton ();

		// The raid scene gets the raid_boss data as the player's own encounter, with no encounter
		// list.
		RaidPrepareScene.ARGS scene_args = new RaidPrepareScene.ARGS();
		scene_args.data = mData["raid_boss"];
		scene_args.isMyEncount = true;
		scene_args.encountList = null;
		Singleton<SceneManager>.instance.changeScene("raidPrepare", new object[]{scene_args}, true);

		// The raid countdown timers are reset after the scene change is requested.
		Singleton<SceneManager>.instance.resetRaidCountDownTime();
		Singleton<SceneManager>.instance.resetRaidComboCountdownTime();
	}

	/// <summary>
	/// 報酬情報ダイアログを表示
	/// </summary>
	/// <param name="ev"></param>
	private void e_rewardListBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false)
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();

		Singleton<PopupManager>.instance.show(this.rewardDetailPopup);
	}

	/// <summary>
	/// デッキ情報を表示
	/// </summary>
	/// <param name="ev"></param>
	private void e_result_deckBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false)
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();

		// The popup contents were set up in the editor or in startTo; this handler only shows it.
		Singleton<PopupManager>.instance.show(this.deckPopup);
	}

	/// <summary>
	/// おすなお度情報を表示
	/// </summary>
	/// <param name="ev"></param>
	private void e_result_loveBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false)
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();

		Singleton<PopupManager>.instance.show(this.lovePopup);
	}

	/// <summary>
	/// 絆レベル情報を表示
	/// </summary>
	/// <param name="ev"></param>
	private void e_result_kizunaBT(UIEvent ev)
	{
		if (ev.singleTapEventp() == false && ev.longPressEventp() == false)
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();

		Singleton<PopupManager>.instance.show(this.kizunaPopup);
	}

	/// <summary>
	/// Opens the skill tree. With a pending movie chain, the chain plays, then the story popup, and
	/// only after that does the scene change and the chain get cleared.
	/// </summary>
	private void e_teacherSkillBT(UIEvent ev)
	{
		// ストーリー演出が残っているなら一気に演出を再生する
		MovieChainer mc = Singleton<Quest.QuestManager>.instance.getMovieChainer();
		if(mc == null) {
			Singleton<LWFManager>.instance.SetPushedButton ();
			Singleton<SceneManager>.instance.changeScene("skillTree");
		} else {
			mc.Play(
			()=>{
				mc.showStoryPopup(true,() =>{

					Singleton<SceneManager>.instance.changeScene("skillTree");
					Singleton<Quest.QuestManager>.instance.ClearMovieChainer();
				});
			});
		}
	}

	//===========================================================
	//非公開実装用

	/// <summary>
	/// UIが必要とする機能の初期化
	/// </summary>
	public void UIReceiverReset  ()
	{
		
	}

	/// <summary>
	/// UIとバインドされているゲームオブジェクトを取得する
	/// </summary>
	/// <returns> ゲームオブジェクト</returns>
	public GameObject getDelegateUIReceiver()
	{
		// No bound object; always returns null.
		return null;
	}
}
