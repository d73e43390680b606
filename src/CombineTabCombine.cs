/*
 * Drives one tab of a card-combine screen. It shows a chosen base card's current stats in LWF
 * movie parts, previews the result of merging material cards into it by posting to
 * /api/card/limitbreak with execute false, and then performs the merge by posting again with
 * execute true. setInitialScreen clears state and blanks every label. setBaseCard fills the before
 * and after columns from the card's own data. setMaterialCard fills the thumbnail slots and draws
 * the server's previewed values, gains and cost. executeUpdate plays the result movies, hands the
 * outcome to the caller and empties the material lists. baseCard, materialCardList and
 * materialCardIdList are shared across these calls, so setBaseCard must run before setMaterialCard
 * or executeUpdate, which both dereference baseCard.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tab behaviour plugged into the combine screen through ICombineTab; everything it draws goes
/// through the LWFParts fields below.
/// </summary>
public class CombineTabCombine : MonoBehaviour,ICombineTab
{
	/// <summary>
	/// Panel holding the selection count, remaining-money and cost labels; its LWFParts component
	/// is fetched with GetComponent on each use rather than cached.
	/// </summary>
	public GameObject rightInfo;
	/// <summary>
	/// Main LWF holding the base card image, before/after stat labels, blue and yellow skill
	/// gauges, and the ten material thumbnail slots.
	/// </summary>
	public LWFParts lwfBase;
	/// <summary>
	/// LWF whose SideTokkunBtnMC movie shows the execute button as active or deactivated.
	/// </summary>
	public LWFParts lwfTokkunBtn;

	/// <summary>
	/// Currently selected base card, or null after setInitialScreen; setBaseCard keeps its
	/// isBaseCard flag true and clears the flag on the card it replaces.
	/// </summary>
	private CombineData baseCard;
	/// <summary>
	/// Filled in the same order as materialCardIdList; these card objects go to isIncludeRare and
	/// CombineMovie, while the ids are sent to the server.
	/// </summary>
	private List<MPlayerCard> materialCardList = new List<MPlayerCard>();
	private List<string> materialCardIdList = new List<string>();
	private GetText textDict;
	/// <summary>
	/// Cost returned by the last preview response; it is only written and compared within this
	/// class.
	/// </summary>
	private int m_consume_money;
	private GetText _unitDict;
	// Use this for initialization
	public void Awake()
	{
		// Both dictionaries are loaded in Awake, so any method that reads textDict or _unitDict
		// needs Awake to have run first.
		textDict = new GetText("ui_combine");
		_unitDict = new GetText("label_unit");
	}

    public void showNoneBaseCard()
    {
        // Puts the panel in its no-base-card state: the base image is hidden, all thumbnails are
        // hidden, and the execute button is deactivated.
        lwfBase.lwfSearchMovieInstance("baseCardImgMC_tokkun").SetVisible(false);
        setAllCardImgSmallMCVisible(false);
        setTokkunBtnEnable(false);
	}

    public void hideNoneBaseCard()
    {
        lwfBase.lwfSearchMovieInstance("baseCardImgMC_tokkun").SetVisible(true);
    }
	
    /// <summary>
    /// Changes only the button's frame (1 for active, the "deactivate" label otherwise); it does
    /// not block input by itself.
    /// </summary>
    public void setTokkunBtnEnable(bool flag)
    {     
        if(flag){
            lwfTokkunBtn.lwfSearchMovieInstance("SideTokkunBtnMC").GotoAndStop(1);
        }else{
            lwfTokkunBtn.lwfSearchMovieInstance("SideTokkunBtnMC").GotoAndStop("deactivate");
		}
	}

    public void setAllCardImgSmallMCVisible(bool flag)
    {
        // Slot names are 1-based, so i runs from 1 to 10 inclusive, matching the "/10" shown in
        // the count label.
        for (int i = 1; i < 11; i++){
            string uiName = "cardImg_smallMC" + i;
            lwfBase.lwfSearchMovieInstance(uiName).SetVisible(flag);
		}
        // The material title is rewritten on every call, including calls that hide the slots.
        lwfBase.SetText("text_sozaiTitle_tokkun", textDict["MATERIAL_TOKKUN_TITLE"].ToString());
	}

    /// <summary>
    /// Resets the tab to empty: base card and material lists cleared, right panel reset to a 0/10
    /// count with no cost, every stat label blanked and every gauge drained.
    /// </summary>
    public void setInitialScreen(List<CombineData> dataList = null, List<CombineBuildupMaterialData> material = null)
    {
		rightInfo.SetActive(true);
		baseCard = null;
        materialCardIdList.Clear();
		materialCardList.Clear();
		LWFParts lwfRightInfo = rightInfo.GetComponent<LWFParts>();
        lwfRightInfo.SetText("text_cautionTxt", textDict["TOKKUN_CAUTION_TXT"].ToString());
        // Count label format is "<selected>/10" followed by the unit word; setMaterialCard and
        // executeUpdate write the same format.
        lwfRightInfo.SetText("text_choosing", "0/10" + _unitDict["UNIT_HUMAN"].ToString());
        lwfRightInfo.SetText("text_afterYen", string.Empty);
        lwfRightInfo.SetText("text_useYen", string.Empty);
        lwfRightInfo.lwfSearchMovieInstance("rightInfoMC").GotoAndStop(1);
        showNoneBaseCard();
        lwfBase.SetText("text_cardName_tokkun", string.Empty);
        lwfBase.SetText("text_beforeLv_tokkun",string.Empty);
        lwfBase.SetText("text_beforeLv2_tokkun", string.Empty);
        lwfBase.SetText("text_beforeSkillExp_tokkun", string.Empty);
        lwfBase.SetText("text_beforeRank_tokkun", string.Empty);
        lwfBase.SetText("text_afterLv_tokkun", string.Empty);
        lwfBase.SetText("text_supportLv_after", string.Empty);
        lwfBase.SetText("text_afterRank_tokkun", string.Empty);
        lwfBase.SetText("text_frontLv_before", string.Empty);
        lwfBase.SetText("text_backLv_before", string.Empty);
        lwfBase.SetText("text_supportLv_before", string.Empty);
        lwfBase.SetText("text_frontLv_after", string.Empty);
        lwfBase.SetText("text_backLv_after", string.Empty);
        lwfBase.SetText("text_beforeKnowledge", string.Empty);
        lwfBase.SetText("text_beforeSports", string.Empty);
        lwfBase.SetText("text_beforeSense", string.Empty);
        lwfBase.SetText("text_afterKnowledge", string.Empty);
        lwfBase.SetText("text_afterSense", string.Empty);
        lwfBase.SetText("text_afterSports", string.Empty);
        lwfBase.SetText("text_expUpNum", string.Empty);
        lwfBase.SetText("text_loveUpNum", string.Empty);
        lwfBase.SetText("text_frontUpNum", string.Empty);
        lwfBase.SetText("text_backUpNum", string.Empty);
        lwfBase.SetText("text_supportUpNum", string.Empty);
        // SetBar takes value and maximum; experience gauges use a 0..100 scale and story gauges
        // 0..1000, the same scales as exp_progress and rank_progress.
        lwfBase.SetBar("expGaugeMC3", 0, 100);
        lwfBase.SetBar("expUpGaugeMC3", 0, 100);
        lwfBase.SetBar("nextStoryGaugeMC", 0, 1000);
        lwfBase.SetBar("nextStoryUpGaugeMC", 0, 1000);
		// autoSelectMC is null-checked because it may be absent; the skill movies below are used
		// without a check.
		LWF.Movie AutoSelectMovie = lwfBase.lwfSearchMovieInstance("autoSelectMC");
		if(AutoSelectMovie != null)
		{
    		AutoSelectMovie.SetVisible(true);
		}

        LWF.Movie CardFrontSkillMovie = lwfBase.lwfSearchMovieInstance("frontSkillMC");
        LWF.Movie CardBackSkillMovie = lwfBase.lwfSearchMovieInstance("backSkillMC");
        LWF.Movie CardSupporterSkillMovie = lwfBase.lwfSearchMovieInstance("supportSkillMC");
        // Each skill movie is sent to frame 1 and ForceExec is run, so the frame change takes
        // effect before the nested gauge movies are searched for and zeroed.
        CardFrontSkillMovie.GotoAndStop(1);
        CardBackSkillMovie.GotoAndStop(1);
        CardSupporterSkillMovie.GotoAndStop(1);
        lwfBase.lwfObject.lwf.ForceExec();

        // Blue gauges show current skill progress and yellow gauges show previewed progress; both
        // start empty here.
        lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_blue",true).scaleX = 0;
		lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_yellow",true).scaleX = 0;
		lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_blue",true).scaleX = 0;
		lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_yellow",true).scaleX = 0;
		lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_blue",true).scaleX = 0;
		lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_yellow",true).scaleX = 0;
    }

    /// <summary>
    /// Draws data as the base card; the after column starts equal to the before column and the
    /// gains are blank until a preview arrives. data must be non-null because its PlayerCard is
    /// read immediately.
    /// </summary>
    public void setBaseCard(CombineData data)
    {
        if (baseCard != null)
        {
            baseCard.isBaseCard = false;
        }
        hideNoneBaseCard();
        lwfBase.SetTexture("0_cardImg", data.PlayerCard.GetImagePath(ImageSize.Small));
        lwfBase.SetTextFit("text_cardName_tokkun", data.PlayerCard.Card.Name);

        lwfBase.SetText("text_beforeLv_tokkun", data.PlayerCard.Data["level"].ToString());
        lwfBase.SetBar("expGaugeMC3", data.PlayerCard.Data["exp_progress"].ToInt(),100);

        // ability_exp_progress is a percentage, so the label shows it with a "%" suffix.
        int cardSkillExp = data.PlayerCard.Data["ability_exp_progress"].ToInt();
        lwfBase.SetText("text_beforeSkillExp_tokkun", cardSkillExp.ToString() + "%");

        lwfBase.SetText("text_beforeRank_tokkun", data.PlayerCard.Data["rank_id"].ToString());


        lwfBase.SetText("text_frontLv_before", data.PlayerCard.Data["front_ability_level"].ToString());
        lwfBase.SetText("text_backLv_before", data.PlayerCard.Data["back_ability_level"].ToString());
        lwfBase.SetText("text_supportLv_before", data.PlayerCard.Data["ability_level"].ToString());
   

        lwfBase.SetText("text_beforeKnowledge", data.PlayerCard.Data["p_int"].ToString());
        lwfBase.SetText("text_beforeSense", data.PlayerCard.Data["p_chr"].ToString());
        lwfBase.SetText("text_beforeSports", data.PlayerCard.Data["p_vit"].ToString());

        //After
        lwfBase.SetText("text_afterLv_tokkun", data.PlayerCard.Data["level"].ToString());
        // The after-experience gauge is emptied; setMaterialCard refills it from the preview.
        lwfBase.SetBar("expUpGaugeMC3", 0, 100);

        lwfBase.SetText("text_supportLv_after", data.PlayerCard.Data["ability_level"].ToString());

        lwfBase.SetText("text_afterRank_tokkun", data.PlayerCard.Data["rank_id"].ToString());

        lwfBase.SetText("text_frontLv_after", data.PlayerCard.Data["front_ability_level"].ToString());
        lwfBase.SetText("text_backLv_after", data.PlayerCard.Data["back_ability_level"].ToString());

        //基礎パラメータ
        lwfBase.SetText("text_afterKnowledge", data.PlayerCard.Data["p_int"].ToString());
        lwfBase.SetText("text_afterSense", data.PlayerCard.Data["p_chr"].ToString());
        lwfBase.SetText("text_afterSports", data.PlayerCard.Data["p_vit"].ToString());

        // rank_progress is read on the 0..1000 scale used by both story gauges.
        lwfBase.SetBar("nextStoryGaugeMC", data.PlayerCard.Data["rank_progress"].ToInt(),1000);
        lwfBase.SetBar("nextStoryUpGaugeMC", 0, 1000);

        // Gain labels are blanked so gains from an earlier preview are not left showing for a new
        // base card.
        lwfBase.SetText("text_expUpNum",string.Empty);
        lwfBase.SetText("text_loveUpNum",string.Empty);
        lwfBase.SetText("text_frontUpNum",string.Empty);
        lwfBase.SetText("text_backUpNum",string.Empty);
        lwfBase.SetText("text_supportUpNum",string.Empty);

        
		// A skill level below 1 shows the "none" frame. Otherwise the blue gauge is set to
		// progress/100, capped at 1: 45 gives 0.45, and 130 gives 1.3, which is capped to 1. The
		// yellow gauge is emptied.
		if(data.PlayerCard.Data["ability_level"].ToInt() < 1){
	        lwfBase.lwfSearchMovieInstance("supportSkillMC").GotoAndStop("none");
		}else{
			lwfBase.lwfSearchMovieInstance("supportSkillMC").GotoAndStop(1);
			// ForceExec lets the frame-1 change take effect before gauge_blue is searched for
			// inside the skill movie.
			lwfBase.lwfObject.lwf.ForceExec();
			LWF.Movie supportSkillMovie = lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_blue",true);
			supportSkillMovie.scaleX = (data.PlayerCard.Data["ability_exp_progress"].ToFloat()) / 100;
			if(supportSkillMovie.scaleX > 1){ supportSkillMovie.scaleX = 1; }
			LWF.Movie supportSkillYellowMovie = lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_yellow",true);
			supportSkillYellowMovie.scaleX = 0;
		}

		// Same display rule as the support skill, applied to the front skill's level and progress.
		if(data.PlayerCard.Data["front_ability_level"].ToInt() < 1){
	        lwfBase.lwfSearchMovieInstance("frontSkillMC").GotoAndStop("none");
		}else{
			lwfBase.lwfSearchMovieInstance("frontSkillMC").GotoAndStop(1);
			lwfBase.lwfObject.lwf.ForceExec();
			LWF.Movie frontSkillMovie = lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_blue",true);
			frontSkillMovie.scaleX = (data.PlayerCard.Data["front_ability_exp_progress"].ToFloat()) / 100;
			if(frontSkillMovie.scaleX > 1){ frontSkillMovie.scaleX = 1; }
			LWF.Movie frontSkillYellowMovie = lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_yellow",true);
			frontSkillYellowMovie.scaleX = 0;
		}

		// Same display rule again, for the back skill.
		if(data.PlayerCard.Data["back_ability_level"].ToInt() < 1){
	        lwfBase.lwfSearchMovieInstance("backSkillMC").GotoAndStop("none");
		}else{
			lwfBase.lwfSearchMovieInstance("backSkillMC").GotoAndStop(1);
			lwfBase.lwfObject.lwf.ForceExec();
			LWF.Movie backSkillMovie = lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_blue",true);
			backSkillMovie.scaleX = (data.PlayerCard.Data["back_ability_exp_progress"].ToFloat()) / 100;
			if(backSkillMovie.scaleX > 1){backSkillMovie.scaleX = 1;}
			LWF.Movie backSkillYellowMovie = lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_yellow",true);
			backSkillYellowMovie.scaleX = 0;
		}
        // The flag and the field are updated only after drawing, so the earlier clear of the
        // previous card's flag also works when data is the same object as baseCard.
        data.isBaseCard = true;
        baseCard = data;
        // Keeps BuildupCalc's base card in step with this tab's choice; executeUpdate calls Reset
        // on it after a merge.
        BuildupCalc.instance.SetBaseCard(data.PlayerCard);
        
    }

    public CombineData getBaseCard()
    {
        return baseCard;
    }

    /// <summary>
    /// Each entry is cast to CombineData, so any other element type throws InvalidCastException.
    /// The list is filled into thumbnail slot i+1 and the result of the merge is previewed from the
    /// server.
    /// </summary>
    public void setMaterialCard(List<object> dataList)
	{
        setAllCardImgSmallMCVisible(false);
		LWFParts lwfRightInfo = rightInfo.GetComponent<LWFParts>();
		// For an empty selection the right panel is reset, the button is deactivated and the base
		// card is redrawn to wipe preview values. The method returns before the material lists are
		// cleared, so they keep their previous contents.
		if (dataList.Count <= 0)
		{
			lwfRightInfo.SetText("text_choosing", "0/10" + _unitDict["UNIT_HUMAN"].ToString());
			lwfRightInfo.SetText("text_afterYen", string.Empty);
			lwfRightInfo.SetText("text_useYen", string.Empty);
            setTokkunBtnEnable(false);
            setBaseCard(baseCard);
            return;
        }
        materialCardIdList.Clear();
		materialCardList.Clear();

        // Both lists are rebuilt in dataList order; each card's id is stored as a string for the
        // request.
        for (int i = 0; i < dataList.Count; i++){
			string uiName = "cardImg_smallMC" + (i + 1);
            CombineData data = (CombineData)dataList[i];
            LWF.Movie movie = lwfBase.lwfSearchMovieInstance(uiName);
            movie.SetVisible(true);
            lwfBase.SetTexture("0_cardImg_small", data.PlayerCard.GetThumbnailPath(ImageSize.Small), movie);
            materialCardIdList.Add(data.PlayerCard.Data["id"].ToString());
			materialCardList.Add(data.PlayerCard);
        }

        // The preview request carries the same fields as executeUpdate's request except
        // execute=false, with an empty buildup material dictionary.
        var rmb = HTTP.RequestManager.API.post("/api/card/limitbreak");
        rmb.SetData("basecard_id", baseCard.PlayerCard.Data["id"].ToString());
        rmb.SetData("materialcard_list", materialCardIdList);
        rmb.SetData("buildup_material_list", new Dictionary<object, object>());
        rmb.SetData("execute", false);

        // Runs when the response arrives; it reads baseCard at that time, and baseCard's stored
        // data is the "before" side of every comparison below.
        rmb.Send((responce) =>
        {
            #region 表示計算
            // basecard holds the card's stats after the simulated merge; result holds per-stat
            // values whose positive entries mark a level-up.
            var baseCardDic = responce.data["basecard"];
            var result = responce.data["result"];
            int exp = baseCardDic["exp_progress"].ToInt();
            // On a level-up the after level is shown in red and exp is forced to 100, so the up
            // gauge is drawn full.
            if (result["level"].ToInt() > 0)
            {
                lwfBase.SetText("text_afterLv_tokkun", CombineUtil.colorTagString(baseCardDic["level"].ToString(), "red"));
                exp = 100;
            }
            else
            {
                lwfBase.SetText("text_afterLv_tokkun", baseCardDic["level"].ToString());
            }
            // The up gauge is only redrawn when the card has a level and experience was gained; at
            // max_level it is drawn full.
            if (baseCardDic["level"].ToInt() > 0 && result["experience"].ToInt() > 0 )
            {
                if (baseCardDic["level"].ToInt() == baseCardDic["max_level"].ToInt())
                {
                    exp = 100;
                }
                lwfBase.SetBar("expUpGaugeMC3", exp, 100);
            }
            // Gain in percent of a level: before level 10 at 80 and after level 11 at 30 gives
            // 1*100 + 30 - 80 = 50, shown as "+50%". Zero or less hides the label.
            int expUpNum = (baseCardDic["level"].ToInt() - baseCard.PlayerCard.Data["level"].ToInt()) * 100 + baseCardDic["exp_progress"].ToInt() - baseCard.PlayerCard.Data["exp_progress"].ToInt();
            if (expUpNum > 0) { lwfBase.SetText("text_expUpNum", "+" + expUpNum + "%"); }
            else { lwfBase.SetText("text_expUpNum", string.Empty); }

            // Each attribute is first written plain and then overwritten in red when the previewed
            // value is higher than the current one.
            lwfBase.SetText("text_afterKnowledge", baseCardDic["p_int"].ToString());
            if (baseCardDic["p_int"].ToInt() > baseCard.PlayerCard.Data["p_int"].ToInt()) { lwfBase.SetText("text_afterKnowledge", CombineUtil.colorTagString(baseCardDic["p_int"].ToString(), "red")); }
            lwfBase.SetText("text_afterSense", baseCardDic["p_chr"].ToString());
            if (baseCardDic["p_chr"].ToInt() > baseCard.PlayerCard.Data["p_chr"].ToInt()) { lwfBase.SetText("text_afterSense", CombineUtil.colorTagString(baseCardDic["p_chr"].ToString(), "red")); }
            lwfBase.SetText("text_afterSports", baseCardDic["p_vit"].ToString());
            if (baseCardDic["p_vit"].ToInt() > baseCard.PlayerCard.Data["p_vit"].ToInt()) { lwfBase.SetText("text_afterSports", CombineUtil.colorTagString(baseCardDic["p_vit"].ToString(), "red")); }

            // Yellow front gauge shows the preview: full on a level-up, otherwise the new
            // progress/100 capped at 1. It is null-checked because the movie may be in its "none"
            // frame.
            LWF.Movie CardFrontExpYellowMovie = lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_yellow", true);
            if (result["front_ability_level"].ToInt() > 0)
            {
                lwfBase.SetText("text_frontLv_after", CombineUtil.colorTagString(baseCardDic["front_ability_level"].ToString(), "red"));
                if (CardFrontExpYellowMovie != null) { CardFrontExpYellowMovie.scaleX = 1; }
            }
            else
            {
                lwfBase.SetText("text_frontLv_after", baseCardDic["front_ability_level"].ToString());
                if (CardFrontExpYellowMovie != null) { CardFrontExpYellowMovie.scaleX = (baseCardDic["front_ability_exp_progress"].ToFloat()) / 100; 
                    if (CardFrontExpYellowMovie.scaleX > 1){CardFrontExpYellowMovie.scaleX = 1;}
                }
            }
            // Same gain formula on the front skill: level 5 at 40 to level 6 at 10 gives 100 + 10
            // - 40 = 70.
            int frontUpNum = (baseCardDic["front_ability_level"].ToInt() - baseCard.PlayerCard.Data["front_ability_level"].ToInt()) * 100 + baseCardDic["front_ability_exp_progress"].ToInt() - baseCard.PlayerCard.Data["front_ability_exp_progress"].ToInt();
            //レベル20の場合はLV-現在の経験値で計算
            if (baseCardDic["front_ability_level"].ToInt() >= 20)
            {
                // At level 20 or above the after progress is ignored: level 19 at 60 to level 20
                // gives 1*100 - 60 = 40.
                frontUpNum = (baseCardDic["front_ability_level"].ToInt() - baseCard.PlayerCard.Data["front_ability_level"].ToInt()) * 100 - baseCard.PlayerCard.Data["front_ability_exp_progress"].ToInt();
            }
            if (frontUpNum > 0) { lwfBase.SetText("text_frontUpNum", "+" + frontUpNum + "%"); }
            else{lwfBase.SetText("text_frontUpNum",string.Empty);}

            // Back skill preview, with the same gauge rules as the front skill.
            LWF.Movie CardBackExpYellowMovie = lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_yellow", true);
            if (result["back_ability_level"].ToInt() > 0)
            {
                lwfBase.SetText("text_backLv_after", CombineUtil.colorTagString(baseCardDic["back_ability_level"].ToString(), "red"));
                if (CardBackExpYellowMovie != null) { CardBackExpYellowMovie.scaleX = 1; }
            }
            else
            {
                lwfBase.SetText("text_backLv_after", baseCardDic["back_ability_level"].ToString());
                if (CardBackExpYellowMovie != null) { CardBackExpYellowMovie.scaleX = (baseCardDic["back_ability_exp_progress"].ToFloat()) / 100;
                    if (CardBackExpYellowMovie.scaleX > 1) { CardBackExpYellowMovie.scaleX = 1; }
                }
            }
            // Back skill gain, using the same formula and the same level-20 rule as the front
            // skill.
            int backUpNum = (baseCardDic["back_ability_level"].ToInt() - baseCard.PlayerCard.Data["back_ability_level"].ToInt()) * 100 + baseCardDic["back_ability_exp_progress"].ToInt() - baseCard.PlayerCard.Data["back_ability_exp_progress"].ToInt();
            //レベル20の場合はLV-現在の経験値で計算
            if (baseCardDic["back_ability_level"].ToInt() >= 20)
            {
                backUpNum = (baseCardDic["back_ability_level"].ToInt() - baseCard.PlayerCard.Data["back_ability_level"].ToInt()) * 100 - baseCard.PlayerCard.Data["back_ability_exp_progress"].ToInt();
            }
            if (backUpNum > 0) { lwfBase.SetText("text_backUpNum", "+" + backUpNum + "%"); }
            else { lwfBase.SetText("text_backUpNum", string.Empty); }

            // Support skill preview, read from the ability_level and ability_exp_progress fields.
            LWF.Movie CardSupporterSkillMovie = lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_yellow", true);
            if (result["ability_level"].ToInt() > 0)
            {
                lwfBase.SetText("text_supportLv_after", CombineUtil.colorTagString(baseCardDic["ability_level"].ToString(), "red"));
                if (CardSupporterSkillMovie != null) { CardSupporterSkillMovie.scaleX = 1; }
            }
            else
            {
                lwfBase.SetText("text_supportLv_after", baseCardDic["ability_level"].ToString());
                if (CardSupporterSkillMovie != null) { CardSupporterSkillMovie.scaleX = (baseCardDic["ability_exp_progress"].ToFloat()) / 100;
                    if (CardSupporterSkillMovie.scaleX > 1) { CardSupporterSkillMovie.scaleX = 1; }
                }
            }
            // Support skill gain, using the same formula and the same level-20 rule.
            int supportUpNum = (baseCardDic["ability_level"].ToInt() - baseCard.PlayerCard.Data["ability_level"].ToInt()) * 100 + baseCardDic["ability_exp_progress"].ToInt() - baseCard.PlayerCard.Data["ability_exp_progress"].ToInt();
            //レベル20の場合はLV-現在の経験値で計算
            if (baseCardDic["ability_level"].ToInt() >= 20)
            {
                supportUpNum = (baseCardDic["ability_level"].ToInt() - baseCard.PlayerCard.Data["ability_level"].ToInt()) * 100 - baseCard.PlayerCard.Data["ability_exp_progress"].ToInt();
            }
            if (supportUpNum > 0) { lwfBase.SetText("text_supportUpNum", "+" + supportUpNum + "%"); }
            else { lwfBase.SetText("text_supportUpNum", string.Empty); }

            // A rank-up turns the rank red and fills the story up gauge to 1000 of 1000; otherwise
            // the gauge shows the new rank_progress.
            if (result["rank"].ToInt() > 0)
            {
                lwfBase.SetText("text_afterRank_tokkun", CombineUtil.colorTagString(baseCardDic["rank_id"].ToString(), "red"));
                lwfBase.SetBar("nextStoryUpGaugeMC", 1000, 1000);
            }
            else
            {
                lwfBase.SetText("text_afterRank_tokkun", baseCardDic["rank_id"].ToString());
                lwfBase.SetBar("nextStoryUpGaugeMC", baseCardDic["rank_progress"].ToInt(), 1000);
            }
            // Ranks are worth 1000 progress points: rank 2 at 900 to rank 3 at 150 gives 1000 +
            // 150 - 900 = 250.
            int rankupNum = (baseCardDic["rank_id"].ToInt() - baseCard.PlayerCard.Data["rank_id"].ToInt()) * 1000 + baseCardDic["rank_progress"].ToInt() - baseCard.PlayerCard.Data["rank_progress"].ToInt();
            // At rank_id 5 the after progress is left out, in the same way as the level-20 rule
            // for skills.
            if (baseCardDic["rank_id"].ToInt() == 5)
            {
                rankupNum = (baseCardDic["rank_id"].ToInt() - baseCard.PlayerCard.Data["rank_id"].ToInt()) * 1000 - baseCard.PlayerCard.Data["rank_progress"].ToInt();
            }
            float parcentage;
            if (rankupNum > 0)
            {
                // Divides by 10 to turn points out of 1000 into a percentage with one decimal: 250
                // becomes "+25.0%".
                parcentage = rankupNum / 10.0f;
                lwfBase.SetText("text_loveUpNum", string.Format("+{0:f1}%", parcentage));
            }
            else { lwfBase.SetText("text_loveUpNum", string.Empty); }

            #endregion

            //お金
            int money = CombineUtil.money;
            // The count label shows the number of materials sent, out of 10.
            lwfRightInfo.SetText("text_choosing",dataList.Count +"/10"+ _unitDict["UNIT_HUMAN"].ToString());
			m_consume_money = responce.data["consume_money"].ToInt();
			// If the cost is affordable, the button is enabled and the remaining money is shown.
			// Otherwise the button stays deactivated, the negative remainder is shown in red, and
			// an error popup opens.
			if (m_consume_money <= money)
			{
				setTokkunBtnEnable(true);
                lwfRightInfo.SetTextFit("text_afterYen", ((int)(money - m_consume_money)).ToString() + _unitDict["UNIT_YEN"].ToString());
                lwfRightInfo.SetTextFit("text_useYen", "-" + m_consume_money.ToString());
			}
			else
			{
				setTokkunBtnEnable(false);
                lwfRightInfo.SetTextFit("text_afterYen", "<color=red>" + (money - m_consume_money).ToString()+ _unitDict["UNIT_YEN"].ToString() + "</color>");
                lwfRightInfo.SetTextFit("text_useYen", "-" + m_consume_money.ToString());
                Singleton<PopupManager>.instance.showPopup(textDict["MESSAGE_ERROR_MONEY_POPUP"].ToString());
			}
		});
    }

    /// <summary>
    /// Title for the confirmation popup shown before executing.
    /// </summary>
    public string getConfirmTitle()
	{
		return textDict["CAUTION_POPUP_TITLE_COMBINE"].ToString();
    }

    /// <summary>
    /// True if any selected material has rarity_id 3 or higher; false when no materials are held.
    /// </summary>
    public bool isIncludeRare()
    {
        bool is_rare = false;
        foreach (MPlayerCard data in materialCardList)
        {
            if (data.Card.Data["rarity_id"].ToInt() >= 3)
            {
                is_rare = true;
                break;
            }
        }
        return is_rare;
    }

    /// <summary>
    /// Performs the merge with the current baseCard and material ids. Cut-in movies received during
    /// the request are queued after the combine movie, and callback runs after the whole chain has
    /// played.
    /// </summary>
    public void executeUpdate(Action<CombineData, IList<string>, Dictionary<string, int>, JSON.JsonParse> callback)
    {
        var rmb = HTTP.RequestManager.API.post("/api/card/limitbreak");
        List<AbstractMovie> cutinMovieList = new List<AbstractMovie>();

        rmb.SetData("basecard_id", baseCard.PlayerCard.Data["id"].ToString());
        rmb.SetData("materialcard_list", materialCardIdList);
        rmb.SetData("buildup_material_list", new Dictionary<object, object>());
        rmb.SetData("execute", true);
        // Each cut-in movie handed to the receiver is kept in arrival order and played after the
        // combine movie.
        rmb.CutinReceiver((string str, AbstractMovie movie) =>
        {
            cutinMovieList.Add(movie);
        });

        rmb.Send((responce) =>
        {
            // The chain starts with a CombineMovie built from the response and given the pre-merge
            // base card and material cards, followed by every collected cut-in.
            MovieChainer chain = MovieManager.NewChain();
            CombineMovie combineMovie = new CombineMovie(responce.data);
            combineMovie.setData(baseCard.PlayerCard,materialCardList);
            chain.Add(combineMovie);

            foreach (AbstractMovie cutinMovie in cutinMovieList)
            {
                chain.Add(cutinMovie);
            }

            // Runs once the chain finishes: the right panel and thumbnails are reset, the outcome
            // is reported, and popups follow.
            chain.Play(() =>
            {
                setTokkunBtnEnable(false);
                LWFParts lwfRightInfo = rightInfo.GetComponent<LWFParts>();
                lwfRightInfo.SetText("text_choosing", "0/10" + _unitDict["UNIT_HUMAN"].ToString());
                lwfRightInfo.SetTextFit("text_afterYen", string.Empty);
                lwfRightInfo.SetTextFit("text_useYen", string.Empty);
                setAllCardImgSmallMCVisible(false);

                CombineData oldBaseCard = new CombineData(baseCard.PlayerCard.Data);

                // callback receives the same materialCardIdList object that is cleared on the next
                // line, so a caller that keeps the ids must copy them during the call. The
                // dictionary argument is null.
                callback(baseCard, materialCardIdList,null,responce.data);
                materialCardIdList.Clear();
                materialCardList.Clear();

                // Clears BuildupCalc's state after a completed merge.
                BuildupCalc.instance.Reset();

                // Builds the text for any rare medals awarded; an empty result skips the medal
                // popup.
                System.Text.StringBuilder raremedalText = CombineUtil.makeRareMedalResultText(responce.data["raremedal"]);

                NewStoryMovie newStoryMovie = null;
                if (cutinMovieList.Count > 0)
                {
                    newStoryMovie = cutinMovieList[0] as NewStoryMovie;
                }

                //メダル取得ポップアップ
                if (raremedalText.Length > 0)
                {
                    //After limit breakのポップアップ
                    Singleton<PopupManager>.instance.showPopup(raremedalText.ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, string.Empty, (button, popup) =>
                    {
                        // After the medal popup is confirmed, the story popup follows when cut-ins
                        // were played; otherwise the popup is simply closed.
                        if (cutinMovieList.Count > 0)
                        {
                            chain.showStoryPopup(false);
                        }
                        else
                        {
                            Singleton<PopupManager>.instance.hidePopup();
                        }
                    }, null);
                }
                else if (cutinMovieList.Count > 0)
                {
                    // With no medals but with cut-ins, the story popup is shown directly.
                    chain.showStoryPopup(false);
                }

            }, false);
        });
    }

    /// <summary>
    /// Switches checkBoxMC between its "selected" frame and frame 1; nothing happens when the movie
    /// is absent.
    /// </summary>
    public void setCheckBoxMC(bool is_enable)
    {
        LWF.Movie CheckMovie = lwfBase.lwfSearchMovieInstance("checkBoxMC");
        if (CheckMovie != null)
        {
            if (is_enable)
            {
                CheckMovie.GotoAndStop("selected");
            }
            else
            {
                CheckMovie.GotoAndStop(1);
            }
        }
    }
}
