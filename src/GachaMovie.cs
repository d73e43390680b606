/*
 * Drives the gacha result animation for a pull of up to eleven cards. Init reads the server
 * result, sets up each card slot's image, rarity back and voice, writes the summary text, and
 * rolls which star effects and background to show from the best card's rarity. Cards are then
 * revealed one at a time. Timeline events call StartCardAnimation to flip the next slot and set
 * one of the m_isWait flags, and each nextBT tap checks those flags to play the matching closing
 * animation. m_currentCardIndex and m_previousCardIndex are shared by every handler. When the last
 * card is done, FinishedCardReverseAnim opens the result window and the next tap leaves the movie;
 * skipBT and skipButtonBT jump ahead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaMovie : AbstractMovie {

    /// <summary>
    /// Holds four ascending thresholds per rarity pk, checked against a roll of 0–99 in Init. The
    /// index of the smallest threshold not below the roll picks the star-effect combination. Every
    /// rarity that can be the best card needs an entry here, or the dictionary lookup throws.
    /// </summary>
    private Dictionary<int, int[]> m_FirstEffectOdds = new Dictionary<int, int[]>();
    /// <summary>
    /// Holds, per rarity pk, the highest roll (0–99) that still picks the winning chibi animation
    /// in skipBT. The test is inclusive, so a value of 60 wins on 61 of the 100 possible rolls.
    /// </summary>
    private Dictionary<int, int> m_chibiSuccessOdds = new Dictionary<int, int>();

    /// <summary>
    /// 1枚ずつカードレア度光らせて
    /// メッセージ表示しているのでindexが必要
    /// →カードごとの処理を終えても、面倒みれるように持っておく
    /// </summary>
    private int m_previousCardIndex = -1;
    
    /// <summary>
    /// Holds the entity ids of rewards the server flagged is_new_card, rebuilt on every Init.
    /// StartCardAnimation and skipButtonBT match by id, so every slot holding one of these ids is
    /// treated as new.
    /// </summary>
    private List<int> m_newCardIdList = new List<int>();

    /// <summary>
    /// Maps a slot index to the entity id of a new card that got its voice. Only the first slot of
    /// each new id is added, because Init checks ContainsValue. The new-card handlers use
    /// ContainsKey on the slot index to decide whether to show the status and dialogue panels.
    /// </summary>
    private Dictionary<int, int> m_playVoiceNewCardOdds = new Dictionary<int, int>();

    /// <summary>
    /// The best card of the pull by numeric Rarity.pk, set in Init; ties keep the earliest card.
    /// Init's effects, skipBT's chibi roll and PlayChibiMovie all read it, so they need Init to
    /// have run with at least one reward.
    /// </summary>
    private ICardModel highestRarityCard = null;

    /// <summary>
    /// The server result. The code reads reward_list (entity_type, entity_id and is_new_card per
    /// entry), now_card_count and max_card_count.
    /// </summary>
    private JSON.JsonParse resultData;
    /// <summary>
    /// One generator serves both the star-effect roll in Init and the chibi roll in skipBT.
    /// </summary>
    private System.Random rand = new System.Random();

    /// <summary>
    /// setEvents builds its own reward list from data during construction, so the result must be
    /// complete when the movie is created. setOdds fills the tables that Init and skipBT index
    /// later.
    /// </summary>
    public GachaMovie(JSON.JsonParse data)
    {
        lwfDir = "GashaponMovie/pointGachaMulti";
        lwfFile = "pointGachaMulti";
        resultData = data;


        setEvents();
        setOdds();
    }

	/// <summary>
	/// Index of the next slot to flip. StartCardAnimation copies it into m_previousCardIndex and
	/// then advances it by one; reaching rewardList.Count means every card has been shown.
	/// </summary>
	private int m_currentCardIndex;
    /// <summary>
    /// The wait flags form the reveal state machine. nextBT checks m_isFinishedReverseAnim, then
    /// MCOut, MCStatusIn, NewCardIn and NewCardOpen in that order, acts on the first one set, and
    /// clears it.
    /// </summary>
    private bool m_isWaitNewCardMCOut;
    private bool m_isWaitNewCardMCStatusIn;
    private bool m_isWaitNewCardIn;
    private bool m_isWaitNewCardOpen;
    /// <summary>
    /// Set by StartCardAnimation when the flipped card's id is in m_newCardIdList. It makes the
    /// NewCardOpen tap play newAnimEnd instead of a rarity end label.
    /// </summary>
    private bool m_isNewCard;
    /// <summary>
    /// Once true, nextBT does nothing but move to the next movie.
    /// </summary>
    private bool m_isFinishedReverseAnim;
    /// <summary>
    /// Set by skipButtonBT. It makes the four new-card timeline handlers return at once, so events
    /// that still arrive after the skip cannot replay reveals on slots already forced to their
    /// final frame.
    /// </summary>
    private bool m_isReverseAnimSkip;
	
    /// <summary>
    /// Must run after the constructor and before Play. It resets the reveal indices and flags and
    /// registers the timeline handlers, which all capture this call's rewardList and thirdImgSize.
    /// </summary>
    public override void Init(MovieLWFParts lwfParts) 
    {
		// Slot order follows reward_list order: slot i+1 shows rewardList[i], and each model comes
		// from MEntity.Get with the entry's entity_type and entity_id.
		List<ICardModel> rewardList = resultData["reward_list"].ToList().ConvertAll<ICardModel>(obj => (ICardModel)MEntity.Get(obj["entity_type"].ToInt(), obj["entity_id"].ToInt()));

        // カードIDの取得
        m_newCardIdList.Clear();
        foreach (var rewardCard in resultData["reward_list"].ToList())
        {
            if (rewardCard["is_new_card"].ToBoolean())
            {
                m_newCardIdList.Add(rewardCard["entity_id"].ToInt());
                UnityEngine.Debug.Log(rewardCard["entity_id"].ToInt());
            }
        }

        // Cleared here and refilled in the slot loop, so voice slots from an earlier Init do not
        // carry over.
        m_playVoiceNewCardOdds.Clear();

        // SE各フレームにセット
        lwfParts.ClearSoundData();
        // Sound effects are bound to a movie instance name and a frame within it. The two chibi
        // sounds sit on the two chibi movies that skipBT chooses between.
        lwfParts.SetSE("", "camera1", 29);
        lwfParts.SetSE("chibi_anim_02", "battle_up", 101);
        lwfParts.SetSE("chibi_anim_03", "bomb", 101);
        lwfParts.SetSE("", "camera2", 177);
        lwfParts.SetSE("", "oiwai", 189);

		//カード一覧
		lwfParts.lwfObject.lwf.SearchMovieInstance("cardsMC").GotoAndStop(rewardList.Count);

        //1~3枚目のレアリティ背景
        //４~１０枚目のレアリティ背景
        LWF.Movie rewardCardSetMC = lwfParts.lwfSearchMovieInstance(string.Format("cardSet{0}", rewardList.Count));

        // The format slots are the one-based chara number and the charaImg suffix, and slot 1 has
        // no suffix. So i=0 gives _root.chara1.charaImg:_card_img_480, and i=1 gives
        // _root.chara2.charaImg2:_card_img_480.
        string cardImgMCPath = "_root.chara{0}.charaImg{1}:_card_img_480";
        // Pulls of three or more cards use the Medium image in the card set and the new-card
        // panel; smaller pulls use Small.
        ImageSize thirdImgSize = rewardList.Count >= 3 ? ImageSize.Medium : ImageSize.Small;

        int i = 0;
        for(; i < rewardList.Count; i++)
        {
            ICardModel card = rewardList[i];

            // The strict comparison keeps the first card when rarities tie; two cards of the same
            // pk leave the earlier one as highest.
            if (highestRarityCard == null || highestRarityCard.Rarity.pk < card.Rarity.pk)
            {
                highestRarityCard = card;
            }
			
            // Character art always uses GetImagePathNF at Medium size, whatever thirdImgSize is.
            lwfParts.lwfObject.SetTexture(String.Format(cardImgMCPath, (i+1), (i > 0) ? (i+1).ToString() : string.Empty), card.GetImagePathNF(ImageSize.Medium), null);
            
            //カードごとのレアリティ背景
            LWF.Movie cardImgMC = rewardCardSetMC.SearchMovieInstance(string.Format("cardImgMc{0}", i + 1), true);
            lwfParts.SetTexture("_s1_cardImg", card.GetImagePath(thirdImgSize), cardImgMC);

            // Picks the card back colour: PRINCESS and ULTIMATE share rainbow, SUPER is gold, RARE
            // is silver, and every other rarity stays blue.
            string targetMovieName = "blue";
            switch (card.Rarity.pk)
            {
                case (int)CardConst.RARITY.PRINCESS:
                case (int)CardConst.RARITY.ULTIMATE:
                    targetMovieName = "rainbow";
                    break;
                case (int)CardConst.RARITY.SUPER:
                    targetMovieName = "gold";
                    break;
                case (int)CardConst.RARITY.RARE:
                    targetMovieName = "silver";
                    break;
            }
            cardImgMC.SearchMovieInstance("cardBack", true).GotoAndStop(targetMovieName);

            // Voices apply only to real cards that are also new, and the MCard cast relies on
            // IsCard being true.
            if(card.IsCard)
            {
                MCard data = (MCard)card;
                // 登場ボイスの再生
                if(m_newCardIdList.Contains(data.EntityId))
                {
                    // The voice's frame depends on rarity; 41 stays for any rarity not listed.
                    int movie_serifAnim = 41;
                
                    switch (card.Rarity.pk)
                    {
                        case (int)CardConst.RARITY.PRINCESS:
                            movie_serifAnim = 213;
                            break;
                        case (int)CardConst.RARITY.ULTIMATE:
                            movie_serifAnim = 170;
                            break;
                        case (int)CardConst.RARITY.SUPER:
                            movie_serifAnim = 127;
                            break;
                        case (int)CardConst.RARITY.RARE:
                            movie_serifAnim = 84;
                            break;
                        default:
                            movie_serifAnim = 41;
                            break;
                    }
                    // Duplicate copies of one new card get a voice only on their first slot. If
                    // the same new id sits at indices 1 and 4, only key 1 is recorded. Slot 4
                    // still plays newAnim but takes the plain path, with no status panel or
                    // dialogue.
                    if (!m_playVoiceNewCardOdds.ContainsValue(data.EntityId))
                    {
                        m_playVoiceNewCardOdds.Add(i, data.EntityId);

                        lwfParts.SetVoice(cardImgMC, data.Charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_GACHA), movie_serifAnim);
                    }
                }
            }
			
        }

        //指定枚数以下の演出を非表示にする
        //１〜１０枚のカウントの下に１１枚があったので生成時の都合上
        for (; i < 11; i++)
        {
            // Continues from the first unused slot up to charaImg11. For example, a 3-card pull
            // hides charaImg4 through charaImg11.
            LWF.Movie cardImgMC = lwfParts.lwfObject.lwf.rootMovie.SearchMovieInstance(string.Format("charaImg{0}", i + 1), true);
            cardImgMC.SetVisible(false);
        }

        LWF.Movie resultTextMC = lwfParts.lwfSearchMovieInstance("windowMC");

        // Rarity names come from the card.rarity master table, indexed by pk.
        JSON.JsonParse all_rarity = MasterData.GetAll("card.rarity");
        GetText textDict = new GetText("ui_gacha");

        // カード一覧を生成
        if (rewardList.Count == 1)
        {
            ICardModel cardModel = rewardList[0];
            // A single pull's text names the card and its rarity.
            lwfParts.SetText(resultTextMC, "text_result", textDict["RESULT_TEXT_SINGLE"].Trans(new Hashtable() {
                {"card_name", cardModel.Name},
                {"rarity_name", all_rarity[cardModel.Rarity.pk]["name"].ToString()},
            }));
        }
        else
        {
            // Counts cards per rarity pk, with buildup materials counted separately. The
            // SortedDictionary yields ascending pk, and the Reverse below puts the highest pk
            // first. For example, two pk 3 cards, one pk 5 card and one material give chunks for
            // pk 5 ×1, then pk 3 ×2, then the material chunk.
            SortedDictionary<int, int> pickedCards = new SortedDictionary<int, int>();
            int buildupMaterialCount = 0;
            foreach (ICardModel cardModel in rewardList)
            {
                if (cardModel is MBuildupMaterial)
                {
                    buildupMaterialCount++;
                }
                else
                {
                    if (pickedCards.ContainsKey(cardModel.Rarity.pk))
                    {
                        pickedCards[cardModel.Rarity.pk]++;
                    }
                    else
                    {
                        pickedCards[cardModel.Rarity.pk] = 1;
                    }
                }
            }

            List<string> cardList = new List<string>();
            foreach (KeyValuePair<int, int> pickedCard in pickedCards)
            {
                cardList.Add(textDict["RESULT_TEXT_MULTI_CHUNK"].Trans(new Hashtable() {
                    {"rarity_name", all_rarity[pickedCard.Key]["name"].ToString()},
                    {"count", pickedCard.Value},
                }));
            }
            cardList.Reverse();
            // The material chunk is added after the Reverse, so it always comes last.
            if (buildupMaterialCount > 0)
            {
                cardList.Add(textDict["RESULT_TEXT_MULTI_CHUNK_TEACHER"].Trans(new Hashtable() {
                    {"count", buildupMaterialCount.ToString()},
                }));
            }

            // Joins the chunks with the localised delimiter and wraps them in RESULT_TEXT_MULTI.
            // windowMC is only filled here; FinishedCardReverseAnim plays it in later.
            string text = string.Join(
                textDict["RESULT_TEXT_MULTI_DELIMITER"].ToString(),
                cardList.ToArray()
            );
            lwfParts.SetText(resultTextMC, "text_result", textDict["RESULT_TEXT_MULTI"].Trans(new Hashtable() {
                {"text", text},
            }));
        }

        GetText textDict_label_unit = new GetText("label_unit");
        int current_card_count = resultData["now_card_count"].ToInt();
        int max_card_count = resultData["max_card_count"].ToInt();
        // Shown as now/max followed by the localised unit, for example 45/100 plus the unit text.
        lwfParts.SetText("text_studentNum", current_card_count + "/" + max_card_count + textDict_label_unit["UNIT_HUMAN"].ToString());

		
		// Needs at least one reward; otherwise highestRarityCard is still null at this point.
		int rarityPk = highestRarityCard.Rarity.pk;

        // 星を出すか出さないか
		int rate = rand.Next(100);
		// min_rate ends as the smallest threshold that is at least the roll. For example, SUPER is
		// {30,75,95,100}: with rate 50, the values 75, 95 and 100 qualify, min_rate is 75 and
		// IndexOf gives 1. With rate 20, min_rate is 30 and the index is 0.
		int min_rate = 100;
		for(int j = 0; j < 4; j++)
		{
			if(m_FirstEffectOdds[rarityPk][j] >= rate && min_rate > m_FirstEffectOdds[rarityPk][j])
			{
				min_rate = m_FirstEffectOdds[rarityPk][j];
			}
		}
		// IndexOf returns the first position holding min_rate, and that position picks the effect
		// combination below.
		int index = Array.IndexOf(m_FirstEffectOdds[rarityPk], min_rate);
		
		// Index 0 hides all four effect movies, 1 shows only flower_storm, 2 shows the three
		// rainbow layers, and 3 shows all four.
		LWF.Movie star_effect01 = lwfParts.lwfSearchMovieInstance("flower_storm");
        LWF.Movie star_effect02 = lwfParts.lwfSearchMovieInstance("bg_focus1").SearchMovieInstance("niji", true);
		LWF.Movie star_effect03 = lwfParts.lwfSearchMovieInstance("bg_focus2").SearchMovieInstance("niji", true);
		LWF.Movie star_effect04 = lwfParts.lwfSearchMovieInstance("niji2");
		
		if(index == 0)
		{
			star_effect01.SetVisible(false);
			star_effect02.SetVisible(false);
			star_effect03.SetVisible(false);
			star_effect04.SetVisible(false);
		}
		else if(index == 1)
		{
			star_effect01.SetVisible(true);
			star_effect02.SetVisible(false);
			star_effect03.SetVisible(false);
			star_effect04.SetVisible(false);
		}
		else if(index == 2)
		{
			star_effect01.SetVisible(false);
			star_effect02.SetVisible(true);
			star_effect03.SetVisible(true);
			star_effect04.SetVisible(true);
		}
		else if(index == 3)
		{
			star_effect01.SetVisible(true);
			star_effect02.SetVisible(true);
			star_effect03.SetVisible(true);
			star_effect04.SetVisible(true);
		}
		
		// 背景を変える
        if (highestRarityCard.Rarity.pk > (int)CardConst.RARITY.ULTIMATE)
        {
            // Compared numerically: a pk above ULTIMATE gets bg_rainbow, any other pk above RARE
            // gets bg_yuyake, and lower rarities get no background texture from this code.
            lwfParts.SetTexture("_bg_image", "Images/Background/bg_rainbow");
        }
        else if (highestRarityCard.Rarity.pk > (int)CardConst.RARITY.RARE)
        {
			lwfParts.SetTexture("_bg_image", "Images/Background/bg_yuyake");
        }
		
		// Reveal state is reset before the handlers are registered. An m_previousCardIndex of -1
		// tells e_nextCard that no card has been flipped yet.
		m_currentCardIndex = 0;
        m_previousCardIndex = -1;
        m_isFinishedReverseAnim = false;
        m_isReverseAnimSkip = false;

        // newCardMC is the enlarged panel for voiced new cards in multi-card pulls; a single pull
        // uses the panel inside cardSet1 instead.
        LWF.Movie newCardImgMC = lwfParts.lwfSearchMovieInstance("newCardMC");
        // Runs after a new card's newAnim and moves the state from NewCardOpen to NewCardIn. A
        // voiced card in a multi pull gets newCardMC filled and played in. Any other card plays
        // the rarity's _newCard flip on its own slot.
        lwfParts.lwfObject.SetEventHandler("e_finishNewAnim", (LWF.Movie m, LWF.Button b) => {
            if(m_isReverseAnimSkip) return;

            m_isWaitNewCardOpen = false;
            m_isWaitNewCardIn = true;

            // m_previousCardIndex is the card StartCardAnimation just flipped, because that method
            // had already advanced m_currentCardIndex.
            int rarity = rewardList[m_previousCardIndex].Rarity.pk;
            ICardModel model = rewardList[m_previousCardIndex];

            if (m_playVoiceNewCardOdds.ContainsKey(m_previousCardIndex)
                && rewardList.Count > 1
                && model.IsCard)
            {
                MCard cardData = model as MCard;

                // The panel uses the same image size and back colour as the slot, so the enlarged
                // card matches it.
                lwfParts.SetTexture("_s1_cardImg", rewardList[m_previousCardIndex].GetImagePath(thirdImgSize), newCardImgMC);

                string targetMovieName = "blue";
                switch (rarity)
                {
                    case (int)CardConst.RARITY.PRINCESS:
                    case (int)CardConst.RARITY.ULTIMATE:
                        targetMovieName = "rainbow";
                        break;
                    case (int)CardConst.RARITY.SUPER:
                        targetMovieName = "gold";
                        break;
                    case (int)CardConst.RARITY.RARE:
                        targetMovieName = "silver";
                        break;
                }
				
                LWF.Movie cardImgMC = newCardImgMC.SearchMovieInstance("cardImgMc", true);
                cardImgMC.SearchMovieInstance("cardBack", true).GotoAndStop(targetMovieName);
                newCardImgMC.GotoAndPlay("in");

                // ステータス
                LWF.Movie gachaStatusMC = newCardImgMC.SearchMovieInstance("gachaStatusMC", true);
                // Status fields are filled only when the panel contains gachaStatusMC. The level
                // always shows 1, and the four numbers come from the master data fields cost,
                // p_vit, p_int and p_chr.
                if (gachaStatusMC != null) {
                    lwfParts.SetTextFit(gachaStatusMC, "text_level", "1");
                    lwfParts.SetTextFit(gachaStatusMC, "text_cost", cardData.Data["cost"].ToInt());
                    lwfParts.SetTextFit(gachaStatusMC, "text_sports", cardData.Data["p_vit"].ToInt());
                    lwfParts.SetTextFit(gachaStatusMC, "text_knowledge", cardData.Data["p_int"].ToInt());
                    lwfParts.SetTextFit(gachaStatusMC, "text_sense", cardData.Data["p_chr"].ToInt());

                    // 特技
                    LWF.Movie frontSkillMC = gachaStatusMC.SearchMovieInstance("frontSkillMC", true);
                    // When the skill id is above 0, the block switches to on and fills the icon,
                    // name and texts. Otherwise it shows the no-skill text and switches to off.
                    // The back (bskill_id) and support (nskill_id) blocks follow the same rule.
                    if (cardData.Data["fskill_id"].ToInt() > 0)
                    {
                        frontSkillMC.GotoAndStop("on");
                        lwfParts.SetTexture("0_skillIcon", cardData.FrontSkill.GetParamTypeThumbnailPath(ImageSize.Small), frontSkillMC);
                        lwfParts.SetTextFit(frontSkillMC, "text_skillName_front", cardData.FrontSkill.Name);
                        lwfParts.SetTextFit(frontSkillMC, "text_skillExplanation_front_1", cardData.FrontSkill.Description);
						lwfParts.SetTextFit(frontSkillMC, "text_skillExplanation_front_3", cardData.FrontSkill.InfoText);						
                    }
                    else
                    {
                        lwfParts.SetTextFit(frontSkillMC, "text_noSkill_front", textDict["RESULT_TEXT_NONSKILL"].ToString());
                        frontSkillMC.GotoAndStop("off");
                    }

                    // センスSP
                    LWF.Movie backSkillMC = gachaStatusMC.SearchMovieInstance("backSkillMC", true);
                    if (cardData.Data["bskill_id"].ToInt() > 0)
                    {
                        backSkillMC.GotoAndStop("on");
                        lwfParts.SetTexture("0_skillIcon", cardData.BackSkill.GetParamTypeThumbnailPath(ImageSize.Small), backSkillMC);
                        lwfParts.SetTextFit(backSkillMC, "text_skillName_back", cardData.BackSkill.Name);
                        lwfParts.SetTextFit(backSkillMC, "text_skillExplanation_back_1", cardData.BackSkill.Description);
						lwfParts.SetTextFit(backSkillMC, "text_skillExplanation_back_3", cardData.BackSkill.InfoText);						
                    }
                    else
                    {
                        lwfParts.SetTextFit(backSkillMC, "text_noSkill_back", textDict["RESULT_TEXT_NONSKILL"].ToString());
                        backSkillMC.GotoAndStop("off");
                    }

                    // サポートスキル
                    LWF.Movie supportSkillMC = gachaStatusMC.SearchMovieInstance("supportSkillMC", true);
                    // The support block has no InfoText line, unlike the front and back blocks.
                    if (cardData.Data["nskill_id"].ToInt() > 0)
                    {
                        supportSkillMC.GotoAndStop("on");
                        lwfParts.SetTexture("0_skillIcon", cardData.Skill.GetParamTypeThumbnailPath(ImageSize.Small), supportSkillMC);
                        lwfParts.SetTextFit(supportSkillMC, "text_skillName_support", cardData.Skill.Name);
                        lwfParts.SetTextFit(supportSkillMC, "text_skillExplanation_support_2", cardData.Skill.Description);
                    }
                    else
                    {
                        lwfParts.SetTextFit(supportSkillMC, "text_noSkill_support", textDict["RESULT_TEXT_NONSKILL"].ToString());
                        supportSkillMC.GotoAndStop("off");
                    }
                }
            }
            else
            {
                // Without the panel, the slot itself plays the rarity's _newCard flip; default
                // covers any rarity not listed.
                string movie_movieReverseAnim = "reverse_newCard";
                switch (rarity)
                {
                    case (int)CardConst.RARITY.PRINCESS:
                        movie_movieReverseAnim = "princessRareReverse_newCard";
                        break;
                    case (int)CardConst.RARITY.ULTIMATE:
                        movie_movieReverseAnim = "ultimateRareReverse_newCard";
                        break;
                    case (int)CardConst.RARITY.SUPER:
                        movie_movieReverseAnim = "superRareReverse_newCard";
                        break;
                    case (int)CardConst.RARITY.RARE:
                        movie_movieReverseAnim = "rareReverse_newCard";
                        break;
                    default:
                        movie_movieReverseAnim = "reverse_newCard";
                        break;
                }

                LWF.Movie card = lwfParts.lwfSearchMovieInstance(string.Format("cardImgMc{0}", m_previousCardIndex + 1));
                // Started through a coroutine so that GotoAndPlay runs after the current frame
                // ends, not inside the event callback.
                lwfParts.StartCoroutine(StartSingleCardReverseAnimation( card , movie_movieReverseAnim ));
                UnityEngine.Debug.Log("f_name  = " + movie_movieReverseAnim);

                // 新規カードボイスの再生
                if(m_playVoiceNewCardOdds.ContainsKey(m_previousCardIndex)
                    && rewardList.Count == 1
                    && model.IsCard)
                {
                    MCard cardData = model as MCard;

                    LWF.Movie cardSetMC = lwfParts.lwfSearchMovieInstance("cardSet1");
                    // ステータス
                    LWF.Movie gachaStatusMC = cardSetMC.SearchMovieInstance("gachaStatusMC", true);
                    if (gachaStatusMC != null) {
                        lwfParts.SetTextFit(gachaStatusMC, "text_level", "1");
                        lwfParts.SetTextFit(gachaStatusMC, "text_cost", cardData.Data["cost"].ToInt());
                        lwfParts.SetTextFit(gachaStatusMC, "text_sports", cardData.Data["p_vit"].ToInt());
                        lwfParts.SetTextFit(gachaStatusMC, "text_knowledge", cardData.Data["p_int"].ToInt());
                        lwfParts.SetTextFit(gachaStatusMC, "text_sense", cardData.Data["p_chr"].ToInt());

                        // 特技
                        LWF.Movie frontSkillMC = gachaStatusMC.SearchMovieInstance("frontSkillMC", true);
                        if (cardData.Data["fskill_id"].ToInt() > 0)
                        {
                            frontSkillMC.GotoAndStop("on");
                            lwfParts.SetTexture("0_skillIcon", cardData.FrontSkill.GetParamTypeThumbnailPath(ImageSize.Small), frontSkillMC);
                            lwfParts.SetTextFit(frontSkillMC, "text_skillName_front", cardData.FrontSkill.Name);
                            lwfParts.SetTextFit(frontSkillMC, "text_skillExplanation_front_1", cardData.FrontSkill.Description);
                            lwfParts.SetTextFit(frontSkillMC, "text_skillExplanation_front_3", cardData.FrontSkill.InfoText);
                        }
                        else
                        {
                            lwfParts.SetTextFit(frontSkillMC, "text_noSkill_front", textDict["RESULT_TEXT_NONSKILL"].ToString());
                            frontSkillMC.GotoAndStop("off");
                        }

                        // センスSP
                        LWF.Movie backSkillMC = gachaStatusMC.SearchMovieInstance("backSkillMC", true);
                        if (cardData.Data["bskill_id"].ToInt() > 0)
                        {
                            backSkillMC.GotoAndStop("on");
                            lwfParts.SetTexture("0_skillIcon", cardData.BackSkill.GetParamTypeThumbnailPath(ImageSize.Small), backSkillMC);
                            lwfParts.SetTextFit(backSkillMC, "text_skillName_back", cardData.BackSkill.Name);
                            lwfParts.SetTextFit(backSkillMC, "text_skillExplanation_back_1", cardData.BackSkill.Description);
                            lwfParts.SetTextFit(backSkillMC, "text_skillExplanation_back_3", cardData.BackSkill.InfoText);
                        }
                        else
                        {
                            lwfParts.SetTextFit(backSkillMC, "text_noSkill_back", textDict["RESULT_TEXT_NONSKILL"].ToString());
                            backSkillMC.GotoAndStop("off");
                        }

                        // サポートスキル
                        LWF.Movie supportSkillMC = gachaStatusMC.SearchMovieInstance("supportSkillMC", true);
                        if (cardData.Data["nskill_id"].ToInt() > 0)
                        {
                            supportSkillMC.GotoAndStop("on");
                            lwfParts.SetTexture("0_skillIcon", cardData.Skill.GetParamTypeThumbnailPath(ImageSize.Small), supportSkillMC);
                            lwfParts.SetTextFit(supportSkillMC, "text_skillName_support", cardData.Skill.Name);
                            lwfParts.SetTextFit(supportSkillMC, "text_skillExplanation_support_2", cardData.Skill.Description);
                        }
                        else
                        {
                            lwfParts.SetTextFit(supportSkillMC, "text_noSkill_support", textDict["RESULT_TEXT_NONSKILL"].ToString());
                            supportSkillMC.GotoAndStop("off");
                        }
                    }
                }
            }
        });

        // Plays the rarity's _newCard flip on the slot and on the copy inside newCardMC at the
        // same time, so both show the same animation.
        lwfParts.lwfObject.SetEventHandler("e_finishNewCardIn", (LWF.Movie m, LWF.Button b) => {
            if(m_isReverseAnimSkip) return;

            int rarity = rewardList[m_previousCardIndex].Rarity.pk;
            string movie_movieReverseAnim = "reverse_newCard";

            switch (rarity)
            {
                case (int)CardConst.RARITY.PRINCESS:
                    movie_movieReverseAnim = "princessRareReverse_newCard";
                    break;
                case (int)CardConst.RARITY.ULTIMATE:
                    movie_movieReverseAnim = "ultimateRareReverse_newCard";
                    break;
                case (int)CardConst.RARITY.SUPER:
                    movie_movieReverseAnim = "superRareReverse_newCard";
                    break;
                case (int)CardConst.RARITY.RARE:
                    movie_movieReverseAnim = "rareReverse_newCard";
                    break;
                default:
                    movie_movieReverseAnim = "reverse_newCard";
                    break;
            }

            LWF.Movie card = lwfParts.lwfSearchMovieInstance(string.Format("cardImgMc{0}", m_previousCardIndex + 1));
            card.GotoAndPlay(movie_movieReverseAnim);

            LWF.Movie subCard = newCardImgMC.SearchMovieInstance("cardImgMc", true);
            subCard.GotoAndPlay(movie_movieReverseAnim);

        });

        // Ends the NewCardIn state and lights the slot's new icon and rarity text. A voiced card
        // then waits for a tap in MCStatusIn while its name and gacha comment show, in newCardMC
        // for a multi pull or cardSet1 for a single one. Any other card moves straight on to the
        // next slot or to the end.
        lwfParts.lwfObject.SetEventHandler("e_nextCard_newCard", (LWF.Movie m, LWF.Button b) => {
            if(m_isReverseAnimSkip) return;

            m_isWaitNewCardIn = false;

            //カードのレアリティ演出
            LWF.Movie card = lwfParts.lwfSearchMovieInstance(string.Format("cardImgMc{0}", m_previousCardIndex + 1));

            //カードと一緒に光る★
            LWF.Movie cardNewIcon = card.SearchMovieInstance("newIconMC", true);
            LWF.Movie subCard = newCardImgMC.SearchMovieInstance("cardImgMc", true);
            cardNewIcon.GotoAndPlay("in");

            //レアリティの文字
            int rarity = rewardList[m_previousCardIndex].Rarity.pk;
            LWF.Movie rarityTextMC = card.SearchMovieInstance("rarityTxt", true);
            StartRarityTextAnimation(rarityTextMC, rarity);

            ICardModel model = rewardList[m_previousCardIndex];

            if (m_playVoiceNewCardOdds.ContainsKey(m_previousCardIndex)
                 && model.IsCard)
            {
                MCard cardData = (MCard)model;

                // In a multi pull, the panel's copy also gets the icon and rarity text, so it
                // matches the slot.
                if (rewardList.Count > 1)
                {
                    m_isWaitNewCardMCStatusIn = true;
                    m_isWaitNewCardMCOut = false;

                    // ステータス
                    LWF.Movie subNewIconMC = subCard.SearchMovieInstance("newIconMC", true);
                    subNewIconMC.GotoAndPlay("in");
                    LWF.Movie subRarityTextMC = subCard.SearchMovieInstance("rarityTxt", true);
                    StartRarityTextAnimation(subRarityTextMC, rarity);

                    LWF.Movie cardSerifMC = newCardImgMC.SearchMovieInstance("serifMC", true);
                    cardSerifMC.GotoAndPlay("in");

                    lwfParts.SetTextFit(cardSerifMC, "text_charaName", cardData.Name);
                    lwfParts.SetText(cardSerifMC, "text_serif", cardData.Charactor.Comments["gacha"].ToString());
                }
                else
                {
                    m_isWaitNewCardMCStatusIn = true;
                    m_isWaitNewCardMCOut = false;

                    LWF.Movie cardSetMC = lwfParts.lwfSearchMovieInstance("cardSet1");
                    LWF.Movie cardSerifMC = cardSetMC.SearchMovieInstance("serifMC", true);
                    cardSerifMC.GotoAndPlay("in");
                    lwfParts.SetTextFit(cardSerifMC, "text_charaName", cardData.Name);
                    lwfParts.SetText(cardSerifMC, "text_serif", cardData.Charactor.Comments["gacha"].ToString());
                }
            }
            else
            {
                // Reaching the list length means the last card is done, so the result window opens
                // instead of another slot flipping.
                if (m_currentCardIndex >= rewardList.Count)
                {
                    FinishedCardReverseAnim(lwfParts);
                }
                else
                {
                    m_isWaitNewCardMCStatusIn = false;
                    m_isWaitNewCardMCOut = false;

                    StartCardAnimation(lwfParts);
                }
            }
        });

        // Ends the new-card panel stage with the same choice e_nextCard makes: finish the reveal,
        // or flip the next slot after clearing the panel flags.
        lwfParts.lwfObject.SetEventHandler("e_finishNewCardOut", (LWF.Movie m, LWF.Button b) => {
            if(m_isReverseAnimSkip) return;

            // 新規カード演出の終了
            if (m_currentCardIndex >= rewardList.Count)
            {
                FinishedCardReverseAnim(lwfParts);
            }
            else
            {
                m_isWaitNewCardMCStatusIn = false;
                m_isWaitNewCardMCOut = false;
                
                StartCardAnimation(lwfParts);
            }
        });

        // Shows the rarity text of the card just flipped, then flips the next card or finishes.
        // The rarity step is skipped on the first call, while m_previousCardIndex is still -1.
        lwfParts.lwfObject.SetEventHandler("e_nextCard", (LWF.Movie m, LWF.Button b) => {
            if (m_previousCardIndex >= 0)
            {
                //カードのレアリティ演出
                LWF.Movie card = lwfParts.lwfSearchMovieInstance(string.Format("cardImgMc{0}", m_previousCardIndex + 1));
                int rarity = rewardList[m_previousCardIndex].Rarity.pk;
                LWF.Movie rarityTextMC = card.SearchMovieInstance("rarityTxt", true);
                StartRarityTextAnimation(rarityTextMC, rarity);
            }

            if (m_currentCardIndex >= rewardList.Count)
            {
                FinishedCardReverseAnim(lwfParts);
            }
            else
            {
                m_isWaitNewCardMCStatusIn = false;
                m_isWaitNewCardMCOut = false;

                StartCardAnimation(lwfParts);
            }
        });

        // After the status panel comes in, the next tap goes to the MCOut branch of nextBT.
        lwfParts.lwfObject.SetEventHandler("e_finishStatusIn", (LWF.Movie m, LWF.Button b) => {
            m_isWaitNewCardMCStatusIn = false;
            m_isWaitNewCardMCOut = true;
        });
    }

    /// <summary>
    /// Only starts the root timeline; the events it reaches drive everything else.
    /// </summary>
    public override void Play(MovieLWFParts lwfParts)
    {
        lwfParts.lwfObject.lwf.rootMovie.Play();
    }

    public override void Stop(MovieLWFParts lwfParts) 
    {
    }

    #region コルーチンメソッド
    /// <summary>
    /// 演出完了処理
    /// </summary>
    /// <param name="lwfParts">Lwf parts.</param>
    private void FinishedCardReverseAnim(LWFParts lwfParts)
    {
        // Once this is set, nextBT only moves to the next movie. windowMC holds the summary text
        // that Init wrote.
        m_isFinishedReverseAnim = true;

        LWF.Movie cardWindow = lwfParts.lwfSearchMovieInstance("windowMC");
        cardWindow.GotoAndPlay("in");
    }

    /// <summary>
    /// Maps the rarity to the label r, sr, ur or pr and stops there; any other rarity shows the
    /// none frame.
    /// </summary>
    private void StartRarityTextAnimation(LWF.Movie rarityTextMC, int rarity)
    {
        string targetFrameName = "none";

        switch (rarity)
        {
            case (int)CardConst.RARITY.RARE:
                targetFrameName = "r";
                break;
            case (int)CardConst.RARITY.SUPER:
                targetFrameName = "sr";
                break;
            case (int)CardConst.RARITY.ULTIMATE:
                targetFrameName = "ur";
                break;
            case (int)CardConst.RARITY.PRINCESS:
                targetFrameName = "pr";
                break;
        }
        rarityTextMC.GotoAndStop(targetFrameName);
        return;
    }

	/// <summary>
	/// Requires m_currentCardIndex to be below the reward count; every caller checks this first.
	/// </summary>
	private void StartCardAnimation(LWFParts lwfParts)
    {
        // Rebuilds the reward list from resultData on every call instead of sharing Init's list.
        List<ICardModel> rewardList = resultData["reward_list"].ToList().ConvertAll<ICardModel>(obj => (ICardModel)MEntity.Get(obj["entity_type"].ToInt(), obj["entity_id"].ToInt()));

        m_isWaitNewCardMCOut = false;
        // Enters the NewCardOpen state, so the next tap plays this card's matching End label.
        m_isWaitNewCardOpen = true;

        int rarity = rewardList[m_currentCardIndex].Rarity.pk;
        string movie_movieAnim = "newAnim";

        //新規カードのカウント用
        if(m_newCardIdList.Contains(rewardList[m_currentCardIndex].EntityId))
        {
            m_isNewCard = true;
            movie_movieAnim = "newAnim";
        }
        else
        {
            m_isNewCard = false;

            switch (rarity)
            {
                case (int)CardConst.RARITY.PRINCESS:
                    movie_movieAnim = "princessRareReverse";
                    break;
                case (int)CardConst.RARITY.ULTIMATE:
                    movie_movieAnim = "ultimateRareReverse";
                    break;
                case (int)CardConst.RARITY.SUPER:
                    movie_movieAnim = "superRareReverse";
                    break;
                case (int)CardConst.RARITY.RARE:
                    movie_movieAnim = "rareReverse";
                    break;
                default:
                    movie_movieAnim = "reverse";
                    break;
            }
        }

        LWF.Movie card = lwfParts.lwfSearchMovieInstance(string.Format("cardImgMc{0}", m_currentCardIndex + 1));
        card.GotoAndPlay(movie_movieAnim);


        // Advancing here is what lets the timeline handlers read the flipped card as
        // m_previousCardIndex.
        m_previousCardIndex = m_currentCardIndex;
        m_currentCardIndex += 1;
    }

    /// <summary>
    /// ひっくり返るカードのアニメーション
    /// </summary>
    /// <returns>The coroutine.</returns>
    /// <param name="mc">Movie Object</param>
    /// <param name="f_name">Movie Frame Name</param>
    private IEnumerator StartSingleCardReverseAnimation( LWF.Movie mc , string f_name)
    {
        // Waits until the end of the current frame before jumping, so the label change happens
        // after this frame's update.
        yield return new WaitForEndOfFrame();

        mc.GotoAndPlay(f_name);
    }

    /// <summary>
    /// チビちゃんの勝敗
    /// </summary>
    /// <returns>The coroutine.</returns>
    /// <param name="lwfParts">Lwf parts.</param>
    /// <param name="chibiName">Chibi name.</param>
    /// <param name="nextFrameLabel">Next frame label.</param>
    private IEnumerator PlayChibiMovie(LWFParts lwfParts, string chibiName, string nextFrameLabel)
    {
        // Sends the root to next01 and waits frame by frame until the chibi movie stops. It then
        // shows the chibi and plays it from frame 2, waits again, and sends its parent to
        // nextFrameLabel.
        lwfParts.lwfObject.lwf.rootMovie.GotoAndPlay("next01");

        LWF.Movie chibi = lwfParts.lwfSearchMovieInstance(chibiName);

        while (chibi.playing)
        {
            yield return null;
        }

        chibi.SetVisible(true);

        chibi.GotoAndPlay(2);

        while (chibi.playing)
        {
            yield return null;
        }

        // nextFrameLabel is next02 for a multi pull or next02_single for one card, as skipBT
        // chooses.
        chibi.parent.GotoAndPlay(nextFrameLabel);

        // A best card above RARE by pk also plays bg1_2 from frame 2 inside the chibi's parent.
        if (highestRarityCard.Rarity.pk > (int)CardConst.RARITY.RARE)
		{
            LWF.Movie bgMC = chibi.parent.SearchMovieInstance("bg1_2", true);
            bgMC.GotoAndPlay(2);
		}

    }

    #endregion

    /// <summary>
    /// The rewardList here is built once, at construction, and is captured by skipButtonBT and
    /// nextBT.
    /// </summary>
    private void setEvents()
    {
        //ガシャムービーからカードガシャの結果一覧に移動する
        //アニメーション飛ばす
        List<ICardModel> rewardList = resultData["reward_list"].ToList().ConvertAll<ICardModel>(obj => (ICardModel)MEntity.Get(obj["entity_type"].ToInt(), obj["entity_id"].ToInt()));

        // Acts only from root frame 42 on. After 42 it jumps to fr_skip. At exactly 42 it
        // registers a skip handler for this pull size and starts the chibi scene. Before 42 it
        // does nothing.
        SetEvent("skipBT", (UIEvent ev, MovieLWFParts lwfParts) => {

            if (lwfParts.Root().currentFrame > 42)
            {
                lwfParts.Root().GotoAndPlay("fr_skip");
            }
            else if (lwfParts.Root().currentFrame == 42)
            {
                int count = resultData["reward_list"].Count;

                string nextFrameName = string.Empty;
                if (count > 1)
                {
                    nextFrameName = "next02";
                    // The handler name includes the card count, for example e_goSkip10 for ten
                    // cards, so only the matching timeline event jumps to fr_skip.
                    lwfParts.lwfObject.SetEventHandler("e_goSkip" + count, (LWF.Movie m, LWF.Button b) => {
                        lwfParts.Root().GotoAndPlay("fr_skip");
                    });
                }
                else
                {
                    nextFrameName = "next02_single";
                    lwfParts.lwfObject.SetEventHandler("e_goSkip_single", (LWF.Movie m, LWF.Button b) => {
                        lwfParts.Root().GotoAndPlay("fr_skip");
                    });
                }

                //チビキャラ演出


                string up = "chibi_anim_02";
                string down = "chibi_anim_03";
                string targetMovieName = down;
                
                if (highestRarityCard.Rarity.pk >= (int)CardConst.RARITY.RARE)
                {
                    targetMovieName = up;
                }

                // The roll decides the chibi outcome: up when result is at most the rarity's odds.
                // For example, a SUPER best card (60) goes up on rolls 0–60, which is 61 of 100.
                int result = rand.Next(100);
                if (result <= m_chibiSuccessOdds[highestRarityCard.Rarity.pk])
                {
                    targetMovieName = up;
                }
                else
                {
                    targetMovieName = down;
                }

                // Runs as a coroutine on lwfParts because it waits across several frames.
                lwfParts.StartCoroutine(PlayChibiMovie(lwfParts, targetMovieName, nextFrameName));
            }

        });

        // From root frame 189 on, ends the reveal at once. It clears every wait flag, marks all
        // cards as passed, and resets the new-card panels. Each slot goes to frame 99 with its
        // rarity text and new icon, the root stops at frame 241, and the result window opens.
        // Before frame 189 it jumps to fr_skip.
        SetEvent("skipButtonBT", (UIEvent ev, MovieLWFParts lwfParts) => {


            if (lwfParts.lwfObject.lwf.rootMovie.currentFrame >= 189)
            {
                // Set first, so the new-card handlers ignore any events that still arrive.
                m_isReverseAnimSkip = true;
                m_isWaitNewCardOpen = false;
                m_isWaitNewCardIn = false;
                m_isWaitNewCardMCStatusIn = false;
                m_isWaitNewCardMCOut = false;

                m_previousCardIndex = -1;
                // Setting the index to the count makes any later e_nextCard finish instead of
                // flipping a slot.
                m_currentCardIndex = rewardList.Count;

                // メッセージは最後のカードの次のでいいよ
                LWF.Movie newCardImgMC = lwfParts.lwfSearchMovieInstance("newCardMC");
                newCardImgMC.GotoAndStop(2);

                LWF.Movie serif = newCardImgMC.SearchMovieInstance("serifMC", true);
                serif.GotoAndStop(2);

                LWF.Movie newCardRarityTextMC = newCardImgMC.SearchMovieInstance("rarityTxt", true);
                newCardRarityTextMC.GotoAndStop("none");

                LWF.Movie newCardNewIconMC = newCardImgMC.SearchMovieInstance("newIconMC", true);
                newCardNewIconMC.GotoAndStop("none");

                LWF.Movie cardSetMC = lwfParts.lwfSearchMovieInstance("cardSet1");
                if (cardSetMC != null)
                {
                    LWF.Movie cardSerifMC = cardSetMC.SearchMovieInstance("serifMC", true);
                    cardSerifMC.GotoAndStop(2);


                }

				for(int i = 0; i < m_currentCardIndex ; i++)
				{
					ICardModel model = rewardList[i];
					LWF.Movie card = lwfParts.lwfSearchMovieInstance(string.Format("cardImgMc{0}", i + 1));
					card.GotoAndStop(99);

					//カードのレアリティ演出
					LWF.Movie rarityTextMC = card.SearchMovieInstance("rarityTxt", true);
					StartRarityTextAnimation(rarityTextMC, model.Rarity.pk);

					//カードと一緒に光る★
					LWF.Movie cardNewIcon = card.SearchMovieInstance("newIconMC", true);
					// New cards, matched by entity id, play the icon's anim label; all other cards
					// stop it at none.
					if(m_newCardIdList.Contains(model.EntityId))
					{
						cardNewIcon.GotoAndPlay("anim");
					}
					else
					{
						cardNewIcon.GotoAndStop("none");
					}
				}

				lwfParts.lwfObject.lwf.rootMovie.GotoAndStop(241);
				FinishedCardReverseAnim(lwfParts);
			}
			else
			{
				lwfParts.lwfObject.lwf.rootMovie.GotoAndPlay("fr_skip");
			}
        });

        // Handles a tap that advances the reveal. The branches are checked in this order, and only
        // the first matching flag is handled and cleared.
        SetEvent("nextBT", (UIEvent ev, MovieLWFParts lwfParts) => {

            int count = resultData["reward_list"].Count;

            if (m_isFinishedReverseAnim)
            {
                lwfParts.GotoNextMovie();
            }
            else if (m_isWaitNewCardMCOut)
            {
                // A multi pull plays newCardMC's out animation and leaves the next step to the
                // timeline; a single pull ends the reveal directly.
                if (count > 1)
                {
                    LWF.Movie cardSetMC = lwfParts.lwfSearchMovieInstance("newCardMC");
                    cardSetMC.GotoAndPlay("out");
                }
                else
                {
                    LWF.Movie cardSetMC = lwfParts.lwfSearchMovieInstance("cardSet1");
                    LWF.Movie cardSerifMC = cardSetMC.SearchMovieInstance("serifMC", true);
                    FinishedCardReverseAnim(lwfParts);
                }


                m_isWaitNewCardMCOut = false;
            }
            else if (m_isWaitNewCardMCStatusIn)
            {

                // Stops voice playback before the status panel comes in.
                Singleton<SoundManager>.instance.stopVoice(-1);

                if (count > 1)
                {
                    LWF.Movie cardSetMC = lwfParts.lwfSearchMovieInstance("newCardMC");
                    cardSetMC.GotoAndPlay("statusIn");
                }
                else
                {
                    LWF.Movie cardSetMC = lwfParts.lwfSearchMovieInstance("cardSet1");
                    cardSetMC.GotoAndPlay("statusIn");
                }

                m_isWaitNewCardMCStatusIn = false;
            }
            else if (m_isWaitNewCardIn)
            {
                LWF.Movie newCardImgMC = lwfParts.lwfSearchMovieInstance("newCardMC");


                // Plays the rarity's _newCardEnd label on the slot. For a voiced card in a multi
                // pull, newCardMC also plays open, and its copy plays the same end label.
                int rarity = rewardList[m_previousCardIndex].Rarity.pk;
                string movie_movieAnimEnd = "reverse_newCardEnd";

                switch (rarity)
                {
                    case (int)CardConst.RARITY.PRINCESS:
                        movie_movieAnimEnd = "princessRareReverse_newCardEnd";
                        break;
                    case (int)CardConst.RARITY.ULTIMATE:
                        movie_movieAnimEnd = "ultimateRareReverse_newCardEnd";
                        break;
                    case (int)CardConst.RARITY.SUPER:
                        movie_movieAnimEnd = "superRareReverse_newCardEnd";
                        break;
                    case (int)CardConst.RARITY.RARE:
                        movie_movieAnimEnd = "rareReverse_newCardEnd";
                        break;
                    default:
                        movie_movieAnimEnd = "reverse_newCardEnd";
                        break;
                }

                LWF.Movie card = lwfParts.lwfSearchMovieInstance(string.Format("cardImgMc{0}", m_previousCardIndex + 1));
                card.GotoAndPlay(movie_movieAnimEnd);

                if (m_playVoiceNewCardOdds.ContainsKey(m_previousCardIndex)
                 && count > 1
                 && rewardList[m_previousCardIndex].IsCard)
                {
                    newCardImgMC.GotoAndPlay("open");
                    LWF.Movie subCard = newCardImgMC.SearchMovieInstance("cardImgMc", true);
                    subCard.GotoAndPlay(movie_movieAnimEnd);
                }


                m_isWaitNewCardIn = false;
            }
            else if (m_isWaitNewCardOpen)
            {
                // Plays the End label that matches what StartCardAnimation started: newAnimEnd for
                // a new card, or the rarity's ReverseEnd label otherwise.
                int rarity = rewardList[m_previousCardIndex].Rarity.pk;
                string movie_movieAnimEnd = string.Empty;

                LWF.Movie card = lwfParts.lwfSearchMovieInstance(string.Format("cardImgMc{0}", m_previousCardIndex + 1));

                //新規カードのカウント用
                if (m_isNewCard)
                {

                    movie_movieAnimEnd = "newAnimEnd";
                }
                else
                {

                    switch (rarity)
                    {
                        case (int)CardConst.RARITY.PRINCESS:
                            movie_movieAnimEnd = "princessRareReverseEnd";
                            break;
                        case (int)CardConst.RARITY.ULTIMATE:
                            movie_movieAnimEnd = "ultimateRareReverseEnd";
                            break;
                        case (int)CardConst.RARITY.SUPER:
                            movie_movieAnimEnd = "superRareReverseEnd";
                            break;
                        case (int)CardConst.RARITY.RARE:
                            movie_movieAnimEnd = "rareReverseEnd";
                            break;
                        default:
                            movie_movieAnimEnd = "reverseEnd";
                            break;
                    }
                }

                card.GotoAndPlay(movie_movieAnimEnd);

                m_isWaitNewCardOpen = false;
            }
        });

        // Leaves for the next movie at any point, without checking the reveal state.
        SetEvent("next_urlBT", (UIEvent ev, MovieLWFParts lwfParts) => {
              lwfParts.GotoNextMovie();
        });
    }

    /// <summary>
    /// Runs once per instance, from the constructor; Dictionary.Add throws if the same key is added
    /// twice.
    /// </summary>
    private void setOdds()
    {
        // How the thresholds split the roll, using ULTIMATE {10,25,45,100} as an example: rolls
        // 0–10 give index 0, 11–25 give 1, 26–45 give 2, and 46–99 give 3. So all four effects
        // show on 54 of 100 rolls.
        m_FirstEffectOdds.Add((int)CardConst.RARITY.NOMAL, new int[]{100, 0, 0, 0});
        m_FirstEffectOdds.Add((int)CardConst.RARITY.HIGH_NOMAL, new int[]{100, 0, 0, 0});
        m_FirstEffectOdds.Add((int)CardConst.RARITY.RARE, new int[]{80, 99, 100, 0});
        m_FirstEffectOdds.Add((int)CardConst.RARITY.SUPER, new int[]{30, 75, 95, 100});
        m_FirstEffectOdds.Add((int)CardConst.RARITY.ULTIMATE, new int[]{10, 25, 45, 100});
        m_FirstEffectOdds.Add((int)CardConst.RARITY.PRINCESS, new int[]{5, 15, 30, 100});
        
        // Because the test is inclusive, a value gives the winning chibi on (value+1) of 100
        // rolls; for example, PRINCESS at 95 wins on 96 rolls.
        m_chibiSuccessOdds.Add((int)CardConst.RARITY.NOMAL, 0);
        m_chibiSuccessOdds.Add((int)CardConst.RARITY.HIGH_NOMAL, 0);
        m_chibiSuccessOdds.Add((int)CardConst.RARITY.RARE, 1);
        m_chibiSuccessOdds.Add((int)CardConst.RARITY.SUPER, 60);
        m_chibiSuccessOdds.Add((int)CardConst.RARITY.ULTIMATE, 80);
        m_chibiSuccessOdds.Add((int)CardConst.RARITY.PRINCESS, 95);
    }
}
