/*
 * Drives one tab of the card-combine screen: the left panel shows a chosen base card's current
 * stats next to their predicted values, and the right panel shows the material count and money.
 * setBaseCard fills both columns from the card's own data. setMaterialCard sends a preview request
 * (execute false) to /api/card/limitbreak and repaints the predicted column, gains, gauges and
 * cost from the reply. executeUpdate sends the same request with execute true, plays the result
 * movies, then resets the panels and hands the result to the caller. baseCard and the two material
 * lists are shared by all of these, so setBaseCard must succeed before materials are set or the
 * update runs, and Awake must run before any text lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using JSON;

/// <summary>
/// Implements ICombineTab on a MonoBehaviour; each public method redraws LWF movies by instance
/// name, so the names used here must match the loaded LWF data.
/// </summary>
public class CombineTabKakusei : MonoBehaviour, ICombineTab
{
    /// <summary>
    /// Holds the right-hand LWFParts; its component is fetched again in each method that needs it,
    /// and setInitialScreen activates the object.
    /// </summary>
    public GameObject rightInfo = null;

    /// <summary>
    /// Left-hand LWF movie that holds the base card image, the ten material thumbnails, stat texts
    /// and gauges.
    /// </summary>
    public LWFParts lwfBase;
    /// <summary>
    /// Separate LWF that holds only the execute button movie toggled by setKakuseiBtnEnable.
    /// </summary>
    public LWFParts lwfKakuseiBtn;

    //選択中のカード
    private CombineData baseCard;
    /// <summary>
    /// Material card ids, in the same order as materialCardList; sent as "materialcard_list" in
    /// both requests and handed to the executeUpdate callback.
    /// </summary>
    private List<string> materialCardIdList = new List<string>();
    /// <summary>
    /// Material cards kept alongside the ids; read by isIncludeRare and given to CombineMovie when
    /// the update runs.
    /// </summary>
    private List<MPlayerCard> materialCardList = new List<MPlayerCard>();
    /// <summary>
    /// Text table loaded from "ui_combine" in Awake; indexing it before Awake runs would
    /// dereference null.
    /// </summary>
    private GetText textDict;
    /// <summary>
    /// Cost from the latest preview reply; it is written and read only inside the setMaterialCard
    /// response handler.
    /// </summary>
    private int m_consume_money;
    /// <summary>
    /// Unit labels ("UNIT_HUMAN", "UNIT_YEN") appended to the count and money texts.
    /// </summary>
    private GetText _unitDict;

    public CombineTabKakusei() { }

    /// <summary>
    /// Loads both text tables once; every later method that builds a label relies on them.
    /// </summary>
    public void Awake()
    {
        this.textDict = new GetText("ui_combine");
        this._unitDict = new GetText("label_unit");
    }

    /// <summary>
    /// Empty-selection look: base card image and all ten thumbnails hidden, and the execute button
    /// deactivated.
    /// </summary>
    public void showNoneBaseCard()
    {
        lwfBase.lwfSearchMovieInstance("baseCardImgMC_tokkun").SetVisible(false);
        this.setAllCardImgSmallMCVisible(false);

        this.setKakuseiBtnEnable(false);
    }

    /// <summary>
    /// Shows the base card image movie again; setBaseCard calls it before drawing the new card.
    /// </summary>
    public void hideNoneBaseCard()
    {
        lwfBase.lwfSearchMovieInstance("baseCardImgMC_tokkun").SetVisible(true);
    }

    /// <summary>
    /// true stops the button movie on frame 1, false on the "deactivate" label; nothing else
    /// enables or blocks the button here.
    /// </summary>
    public void setKakuseiBtnEnable(bool flag)
    {
        if (flag)
        {
            lwfKakuseiBtn.lwfSearchMovieInstance("SideKakuseiBtnMC").GotoAndStop(1);
        }
        else
        {
            lwfKakuseiBtn.lwfSearchMovieInstance("SideKakuseiBtnMC").GotoAndStop("deactivate");
        }
    }

    /// <summary>
    /// Covers slots cardImg_smallMC1 to cardImg_smallMC10, which matches the "/10" limit shown in
    /// text_choosing; the material title text is also rewritten on every call.
    /// </summary>
    public void setAllCardImgSmallMCVisible(bool flag)
    {
        for (int i = 1; i < 11; i++)
        {
            string str = "cardImg_smallMC" + i;
            lwfBase.lwfSearchMovieInstance(str).SetVisible(flag);
        }
        // 素材タイトルの入れ替え
        lwfBase.SetText("text_sozaiTitle_tokkun", this.textDict["MATERIAL_KAKUSEI_TITLE"]);
    }
    
    private void popupOKHandler(string button_name, PopupParts popup)
    {
    }

    /// <summary>
    /// Resets state and every field to blank; both parameters are ignored by the body. setBaseCard
    /// also calls this to reject a card, which leaves baseCard null.
    /// </summary>
    public void setInitialScreen(List<CombineData> dataList = null, List<CombineBuildupMaterialData> material = null)
    {
        this.rightInfo.SetActive(true);

        // Forgets the base card and materials, so setMaterialCard and executeUpdate cannot be used
        // until setBaseCard succeeds again.
        this.baseCard = null;
        this.materialCardIdList.Clear();
        this.materialCardList.Clear();

        LWFParts lwfRightInfo = this.rightInfo.GetComponent<LWFParts>();

        //右の説明
        lwfRightInfo.SetText("text_cautionTxt", this.textDict["KAKUSEI_CAUTION_TXT"]);
        // Material counter reset to zero out of the ten slots.
        lwfRightInfo.SetText("text_choosing", "0/10" + this._unitDict["UNIT_HUMAN"]);
        lwfRightInfo.SetText("text_afterYen", string.Empty);
        lwfRightInfo.SetText("text_useYen", string.Empty);
        lwfRightInfo.lwfSearchMovieInstance("rightInfoMC").GotoAndStop(1);

        //左画面
        showNoneBaseCard();
        this.lwfBase.SetText("text_cardName_tokkun", string.Empty);
        this.lwfBase.SetText("text_beforeLv_tokkun", string.Empty);
        this.lwfBase.SetText("text_beforeSkillLv_tokkun", string.Empty);
        this.lwfBase.SetText("text_beforeSkillExp_tokkun", string.Empty);
        this.lwfBase.SetText("text_beforeRank_tokkun", string.Empty);
        this.lwfBase.SetText("text_afterLv_tokkun", string.Empty);
        this.lwfBase.SetText("text_afterRank_tokkun", string.Empty);
        this.lwfBase.SetText("text_frontLv_before", string.Empty);
        this.lwfBase.SetText("text_backLv_before", string.Empty);
        this.lwfBase.SetText("text_supportLv_before", string.Empty);
        this.lwfBase.SetText("text_frontLv_after", string.Empty);
        this.lwfBase.SetText("text_backLv_after", string.Empty);
        this.lwfBase.SetText("text_supportLv_after", string.Empty);
        this.lwfBase.SetText("text_beforeKnowledge", string.Empty);
        this.lwfBase.SetText("text_beforeSense", string.Empty);
        this.lwfBase.SetText("text_beforeSports", string.Empty);
        this.lwfBase.SetText("text_afterKnowledge", string.Empty);
        this.lwfBase.SetText("text_afterSense", string.Empty);
        this.lwfBase.SetText("text_afterSports", string.Empty);
        this.lwfBase.SetText("text_expUpNum", string.Empty);
        this.lwfBase.SetText("text_loveUpNum", string.Empty);
        this.lwfBase.SetText("text_frontUpNum", string.Empty);
        this.lwfBase.SetText("text_backUpNum", string.Empty);
        this.lwfBase.SetText("text_supportUpNum", string.Empty);

        // Experience gauges use a scale of 100 and story gauges a scale of 1000, the same units as
        // exp_progress and rank_progress in the server data.
        this.lwfBase.SetBar("expGaugeMC3", 0, 100);
        this.lwfBase.SetBar("expUpGaugeMC3", 0, 100);
        this.lwfBase.SetBar("nextStoryGaugeMC", 0, 1000);
        this.lwfBase.SetBar("nextStoryUpGaugeMC", 0, 1000);

        // Only this movie is null-checked; the three skill movies below are dereferenced directly
        // and must exist.
        LWF.Movie skillMC = this.lwfBase.lwfSearchMovieInstance("autoSelectMC");

        if (skillMC != null)
        {
            skillMC.SetVisible(true);
        }

        LWF.Movie frontSkillMC = this.lwfBase.lwfSearchMovieInstance("frontSkillMC");
        LWF.Movie backSkillMC = this.lwfBase.lwfSearchMovieInstance("backSkillMC");
        LWF.Movie supportSkillMC = this.lwfBase.lwfSearchMovieInstance("supportSkillMC");

        // Frame 1 is the state with gauges; ForceExec runs the LWF so the frame change is applied
        // before the gauge children are searched and zeroed.
        frontSkillMC.GotoAndStop(1);
        backSkillMC.GotoAndStop(1);
        supportSkillMC.GotoAndStop(1);

        this.lwfBase.lwfObject.lwf.ForceExec();

        // Both gauges of every skill start empty: blue is the current progress and yellow the
        // predicted progress.
        this.lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_blue", true).scaleX = 0;
        this.lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_yellow", true).scaleX = 0;
        this.lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_blue", true).scaleX = 0;
        this.lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_yellow", true).scaleX = 0;
        this.lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_blue", true).scaleX = 0;
        this.lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_yellow", true).scaleX = 0;

    }

    //ベースのカード設定
    //カードがタップされたときに呼ばれる
    public void setBaseCard(CombineData data)
    {
        // A card at rank_id 5, the value the preview code treats as top rank, is not accepted: the
        // screen is reset and baseCard stays null.
        if (data.PlayerCard.Data["rank_id"].ToInt() == 5)
        {
            this.setInitialScreen();
            return;
        }
        // Clears the flag on the previously chosen card so only one CombineData is marked as base
        // at a time.
        if (this.baseCard != null) {
            this.baseCard.isBaseCard = false;
        }

        //ベースカードを隠す
        this.hideNoneBaseCard();

        //左の画面設定
        this.lwfBase.SetTexture("0_cardImg", data.PlayerCard.GetImagePath(ImageSize.Small));

        // SetTextFit, unlike SetText, is used for the name.
        this.lwfBase.SetTextFit("text_cardName_tokkun", data.PlayerCard.Card.Name);

        this.lwfBase.SetText("text_beforeLv_tokkun", data.PlayerCard.Data["level"].ToString());
        this.lwfBase.SetBar("expGaugeMC3", data.PlayerCard.Data["exp_progress"].ToInt(), 100);
        this.lwfBase.SetText("text_beforeSkillLv_tokkun", data.PlayerCard.Data["ability_level"].ToString());
        // Skill experience is shown as a percent number, for example 35 becomes "35%".
        int tempExp = data.PlayerCard.Data["ability_exp_progress"].ToInt();
        this.lwfBase.SetText("text_beforeSkillExp_tokkun", tempExp.ToString() + "%");
        this.lwfBase.SetText("text_beforeRank_tokkun", data.PlayerCard.Data["rank_id"].ToString());
        this.lwfBase.SetText("text_frontLv_before", data.PlayerCard.Data["front_ability_level"].ToString());
        this.lwfBase.SetText("text_backLv_before", data.PlayerCard.Data["back_ability_level"].ToString());
        // The support skill row shows "ability_level", the same key as the skill level text above.
        this.lwfBase.SetText("text_supportLv_before", data.PlayerCard.Data["ability_level"].ToString());

        this.lwfBase.SetText("text_beforeKnowledge", data.PlayerCard.Data["p_int"].ToString());
        this.lwfBase.SetText("text_beforeSense", data.PlayerCard.Data["p_chr"].ToString());
        this.lwfBase.SetText("text_beforeSports", data.PlayerCard.Data["p_vit"].ToString());

        // Each predicted field starts equal to the current value; setMaterialCard later overwrites
        // it with the server's prediction.
        this.lwfBase.SetText("text_afterLv_tokkun", data.PlayerCard.Data["level"].ToString());
        this.lwfBase.SetBar("expUpGaugeMC3", 0, 100);

        this.lwfBase.SetText("text_supportLv_after", data.PlayerCard.Data["ability_level"].ToString());

        this.lwfBase.SetText("text_afterRank_tokkun", data.PlayerCard.Data["rank_id"].ToString());
        this.lwfBase.SetText("text_frontLv_after", data.PlayerCard.Data["front_ability_level"].ToString());
        this.lwfBase.SetText("text_backLv_after", data.PlayerCard.Data["back_ability_level"].ToString());

        this.lwfBase.SetText("text_afterKnowledge", data.PlayerCard.Data["p_int"].ToString());
        this.lwfBase.SetText("text_afterSense", data.PlayerCard.Data["p_chr"].ToString());
        this.lwfBase.SetText("text_afterSports", data.PlayerCard.Data["p_vit"].ToString());

        // rank_progress is drawn out of 1000, so 250 fills a quarter of the bar.
        this.lwfBase.SetBar("nextStoryGaugeMC", data.PlayerCard.Data["rank_progress"].ToInt(), 1000);
        this.lwfBase.SetBar("nextStoryUpGaugeMC", 0, 1000);
        this.lwfBase.SetText("text_expUpNum", string.Empty);
        this.lwfBase.SetText("text_loveUpNum", string.Empty);
        this.lwfBase.SetText("text_frontUpNum", string.Empty);
        this.lwfBase.SetText("text_backUpNum", string.Empty);
        this.lwfBase.SetText("text_supportUpNum", string.Empty);

        // A skill level below 1 shows the "none" frame with no gauge; otherwise the blue gauge
        // width is progress/100, capped at 1, for example 45 gives 0.45 and 130 gives 1.
        if (data.PlayerCard.Data["ability_level"].ToInt() < 1)
        {
            this.lwfBase.lwfSearchMovieInstance("supportSkillMC").GotoAndStop("none");
        }
        else
        {
            this.lwfBase.lwfSearchMovieInstance("supportSkillMC").GotoAndStop(1);
            // Applies the frame change before the gauge children are looked up, as in
            // setInitialScreen.
            this.lwfBase.lwfObject.lwf.ForceExec();
            LWF.Movie m1 = this.lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_blue", true);
            m1.scaleX =  data.PlayerCard.Data["ability_exp_progress"].ToFloat() / 100;
            if (m1.scaleX > 1)
            {
                m1.scaleX = 1;
            }
            LWF.Movie m2 = this.lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_yellow", true);
            m2.scaleX = 0;
        }

        // Same drawing rule as the support skill, using the front keys.
        if (data.PlayerCard.Data["front_ability_level"].ToInt() < 1)
        {
            this.lwfBase.lwfSearchMovieInstance("frontSkillMC").GotoAndStop("none");
        }
        else
        {
            this.lwfBase.lwfSearchMovieInstance("frontSkillMC").GotoAndStop(1);
            this.lwfBase.lwfObject.lwf.ForceExec();
            LWF.Movie m1 = this.lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_blue", true);
            m1.scaleX = data.PlayerCard.Data["front_ability_exp_progress"].ToFloat() / 100;
            if (m1.scaleX > 1)
            {
                m1.scaleX = 1;
            }
            LWF.Movie m2 = this.lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_yellow", true);
            m2.scaleX = 0;
        }
        // Same drawing rule again for the back skill.
        if (data.PlayerCard.Data["back_ability_level"].ToInt() < 1)
        {
            this.lwfBase.lwfSearchMovieInstance("backSkillMC").GotoAndStop("none");
        }
        else
        {
            this.lwfBase.lwfSearchMovieInstance("backSkillMC").GotoAndStop(1);
            this.lwfBase.lwfObject.lwf.ForceExec();
            LWF.Movie m1 = this.lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_blue", true);
            m1.scaleX = data.PlayerCard.Data["back_ability_exp_progress"].ToFloat() / 100;
            if (m1.scaleX > 1)
            {
                m1.scaleX = 1;
            }
            LWF.Movie m2 = this.lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_yellow", true);
            m2.scaleX = 0;
        }

        //ベースキャラに選択済み
        data.isBaseCard = true;
        // Stored after all drawing; the preview and update both read the id and before-values from
        // this object.
        this.baseCard = data;


        // #ss1775-064
        BuildupCalc.instance.SetBaseCard( data.PlayerCard );
    }

    //-----------------------
    public CombineData getBaseCard()
    {
        // Null until a card is accepted, and again after setInitialScreen or a rejected rank 5
        // card.
        return this.baseCard;
    }

    //-----------------------
    public void setMaterialCard(List<object> dataList)
    {
        // All thumbnails are hidden first, then one is shown per material, so removed materials
        // leave no stale image.
        this.setAllCardImgSmallMCVisible(false);

        LWFParts lwfRightInfo = this.rightInfo.GetComponent<LWFParts>();

        // Without materials no request is sent: the right panel is reset, the button is disabled
        // and setBaseCard redraws the left panel, which resets predicted fields and gauges.
        if (dataList.Count <= 0)
        {
            //右の説明
            lwfRightInfo.SetText("text_choosing", "0/10" + this._unitDict["UNIT_HUMAN"]);
            lwfRightInfo.SetText("text_afterYen", string.Empty);
            lwfRightInfo.SetText("text_useYen", string.Empty);
            this.setKakuseiBtnEnable(false);

            //右の説明画面を真っ新に
            this.setBaseCard(this.baseCard);

            return;
        }

        // Rebuilt from scratch on each call so both lists mirror dataList exactly.
        this.materialCardIdList.Clear();
        this.materialCardList.Clear();

        // Item i goes into slot cardImg_smallMC(i+1), so only the ten slots shown by
        // setAllCardImgSmallMCVisible have a place for a thumbnail.
        for (int i = 0; i < dataList.Count; i++)
        {
            string str = "cardImg_smallMC" + (i + 1);
            CombineData data = (CombineData)dataList[i];

            LWF.Movie movie = this.lwfBase.lwfSearchMovieInstance(str);
            movie.SetVisible(true);
            this.lwfBase.SetTexture("0_cardImg_small", data.PlayerCard.GetThumbnailPath(ImageSize.Small), movie);
            this.materialCardIdList.Add(data.PlayerCard.Data["id"].ToString());
            this.materialCardList.Add(data.PlayerCard);
        }

        // Preview call: the same fields as executeUpdate but with execute false, and an empty
        // buildup material dictionary.
        var request = HTTP.RequestManager.API.post("/api/card/limitbreak");
        request.SetData("basecard_id", this.baseCard.PlayerCard.Data["id"].ToString());
        request.SetData("materialcard_list", this.materialCardIdList);
        request.SetData("buildup_material_list", new Dictionary<object, object>());
        request.SetData("execute", false);

        // "basecard" in the reply is the predicted card after the update and "result" holds the
        // increments; before-values still come from baseCard.
        request.Send(delegate(HTTP.ResponseMessage responce)
        {
            JsonParse jsonBaseCard = responce.data["basecard"];
            JsonParse jsonCalcResult = responce.data["result"];

            // ランクアップ計算
            int progresValue = jsonBaseCard["exp_progress"].ToInt();

            // A level gain turns the predicted level red and fills the gauge.
            if (jsonCalcResult["level"].ToInt() > 0)
            {
                this.lwfBase.SetText("text_afterLv_tokkun", CombineUtil.colorTagString(jsonBaseCard["level"].ToString(),"red"));
                progresValue = 100;
            }
            else
            {
                this.lwfBase.SetText("text_afterLv_tokkun", jsonBaseCard["level"].ToString());
            }
            // The gauge is redrawn only when experience is gained, and is full when the predicted
            // level equals max_level.
            if (jsonBaseCard["level"].ToInt() > 0 && jsonCalcResult["experience"].ToInt() > 0)
            {
                if (jsonBaseCard["level"].ToInt() == jsonBaseCard["max_level"].ToInt())
                {
                    progresValue = 100;
                }
                this.lwfBase.SetBar("expUpGaugeMC3", progresValue, 100);
            }
            // Gain in percent of a level: before level 10 at 40, after level 11 at 20 gives 1*100
            // + 20 - 40 = 80, shown as "+80%"; zero or less hides the text.
            int expUpValue = (jsonBaseCard["level"].ToInt() - this.baseCard.PlayerCard.Data["level"].ToInt()) * 100
                           + jsonBaseCard["exp_progress"].ToInt() - this.baseCard.PlayerCard.Data["exp_progress"].ToInt();
            if (expUpValue > 0)
            {
                this.lwfBase.SetText("text_expUpNum", "+" + expUpValue + "%");
            }
            else
            {
                this.lwfBase.SetText("text_expUpNum", string.Empty);
            }

            this.lwfBase.SetText("text_afterKnowledge", jsonBaseCard["p_int"].ToString());
            // Each stat is written plainly, then rewritten in red when the prediction is higher
            // than the current value.
            if (jsonBaseCard["p_int"].ToInt() > this.baseCard.PlayerCard.Data["p_int"].ToInt())
            {
                this.lwfBase.SetText("text_afterKnowledge", CombineUtil.colorTagString(jsonBaseCard["p_int"].ToString(), "red"));
            }
            this.lwfBase.SetText("text_afterSense", jsonBaseCard["p_chr"].ToString());
            if (jsonBaseCard["p_chr"].ToInt() > this.baseCard.PlayerCard.Data["p_chr"].ToInt())
            {
                this.lwfBase.SetText("text_afterSense", CombineUtil.colorTagString(jsonBaseCard["p_chr"].ToString(), "red"));
            }
            this.lwfBase.SetText("text_afterSports", jsonBaseCard["p_vit"].ToString());
            if (jsonBaseCard["p_vit"].ToInt() > this.baseCard.PlayerCard.Data["p_vit"].ToInt())
            {
                this.lwfBase.SetText("text_afterSports", CombineUtil.colorTagString(jsonBaseCard["p_vit"].ToString(), "red"));
            }
            // Yellow gauge is full on a level gain, otherwise the predicted progress/100 capped at
            // 1; the null checks skip the gauge when it is missing.
            LWF.Movie m2 = this.lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_yellow", true);
            if (jsonCalcResult["front_ability_level"].ToInt() > 0)
            {
                this.lwfBase.SetText("text_frontLv_after", CombineUtil.colorTagString(jsonBaseCard["front_ability_level"].ToString(), "red"));
                if (m2 != null)
                {
                    m2.scaleX = 1;
                }
            }
            else
            {
                this.lwfBase.SetText("text_frontLv_after", jsonBaseCard["front_ability_level"].ToString());

                if (m2 != null)
                {
                    m2.scaleX = jsonBaseCard["front_ability_exp_progress"].ToFloat() / 100;
                    if (m2.scaleX > 1)
                    {
                        m2.scaleX = 1;
                    }
                }
            }
            // At level 20 or more the predicted progress is dropped: before 19 at 70, after 20
            // gives 1*100 - 70 = 30, and otherwise 30 plus the after-progress.
            int frontUpValue = (jsonBaseCard["front_ability_level"].ToInt() - this.baseCard.PlayerCard.Data["front_ability_level"].ToInt()) * 100
                             + jsonBaseCard["front_ability_exp_progress"].ToInt() - this.baseCard.PlayerCard.Data["front_ability_exp_progress"].ToInt();
            // Lv20以上の場合は計算が異なる
            if (jsonBaseCard["front_ability_level"].ToInt() >= 20)
            {
                frontUpValue = (jsonBaseCard["front_ability_level"].ToInt() - this.baseCard.PlayerCard.Data["front_ability_level"].ToInt()) * 100
                             - this.baseCard.PlayerCard.Data["front_ability_exp_progress"].ToInt();
            }
            if (frontUpValue > 0)
            {
                this.lwfBase.SetText("text_frontUpNum", "+" + frontUpValue + "%");
            }
            else
            {
                this.lwfBase.SetText("text_frontUpNum", string.Empty);
            }
            // Back skill repeats the front skill's gauge rule with the back keys.
            LWF.Movie m3 = this.lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_yellow", true);

            if (jsonCalcResult["back_ability_level"].ToInt() > 0)
            {
                this.lwfBase.SetText("text_backLv_after", CombineUtil.colorTagString(jsonBaseCard["back_ability_level"].ToString(),"red"));
                if (m3 != null)
                {
                    m3.scaleX = 1;
                }
            }
            else
            {
                this.lwfBase.SetText("text_backLv_after", jsonBaseCard["back_ability_level"].ToString());
                if (m3 != null)
                {
                    m3.scaleX = jsonBaseCard["back_ability_exp_progress"].ToFloat() / 100;
                    if (m3.scaleX > 1)
                    {
                        m3.scaleX = 1;
                    }
                }
            }

            // Same gain formula and level-20 rule as the front skill.
            int backUpValue = (jsonBaseCard["back_ability_level"].ToInt() - this.baseCard.PlayerCard.Data["back_ability_level"].ToInt()) * 100
                            + jsonBaseCard["back_ability_exp_progress"].ToInt() - this.baseCard.PlayerCard.Data["back_ability_exp_progress"].ToInt();
            // Lv20以上の場合は計算が異なる
            if (jsonBaseCard["back_ability_level"].ToInt() >= 20)
            {
                backUpValue = (jsonBaseCard["back_ability_level"].ToInt() - this.baseCard.PlayerCard.Data["back_ability_level"].ToInt()) * 100
                            - this.baseCard.PlayerCard.Data["back_ability_exp_progress"].ToInt();
            }
            if (backUpValue > 0)
            {
                this.lwfBase.SetText("text_backUpNum", "+" + backUpValue + "%");
            }
            else
            {
                this.lwfBase.SetText("text_backUpNum", string.Empty);
            }
            // Support skill repeats the rule with the "ability_*" keys.
            LWF.Movie m4 = this.lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_yellow", true);

            if (jsonCalcResult["ability_level"].ToInt() > 0)
            {
                this.lwfBase.SetText("text_supportLv_after", CombineUtil.colorTagString(jsonBaseCard["ability_level"].ToString(),"red"));
                if (m4 != null)
                {
                    m4.scaleX = 1;
                }
            }
            else
            {
                this.lwfBase.SetText("text_supportLv_after", jsonBaseCard["ability_level"].ToString());
                if (m4 != null)
                {
                    m4.scaleX = jsonBaseCard["ability_exp_progress"].ToFloat() / 100;
                    if (m4.scaleX > 1)
                    {
                        m4.scaleX = 1;
                    }
                }
            }

            // Same gain formula and level-20 rule, using the support keys.
            int supportUpValue = (jsonBaseCard["ability_level"].ToInt() - this.baseCard.PlayerCard.Data["ability_level"].ToInt()) * 100
                               + jsonBaseCard["ability_exp_progress"].ToInt() - this.baseCard.PlayerCard.Data["ability_exp_progress"].ToInt();
            // Lv20以上の場合は計算が異なる
            if (jsonBaseCard["ability_level"].ToInt() >= 20)
            {
                supportUpValue = (jsonBaseCard["ability_level"].ToInt() - this.baseCard.PlayerCard.Data["ability_level"].ToInt()) * 100
                               - this.baseCard.PlayerCard.Data["ability_exp_progress"].ToInt();
            }
            if (supportUpValue > 0)
            {
                this.lwfBase.SetText("text_supportUpNum", "+" + supportUpValue + "%");
            }
            else
            {
                this.lwfBase.SetText("text_supportUpNum", string.Empty);
            }
            // 愛情度の計算
            if (jsonCalcResult["rank"].ToInt() > 0)
            {
                // A rank gain is shown in red with a full story gauge; otherwise the gauge shows
                // the predicted rank_progress.
                this.lwfBase.SetText("text_afterRank_tokkun", CombineUtil.colorTagString(jsonBaseCard["rank_id"].ToString(),"red"));
                this.lwfBase.SetBar("nextStoryUpGaugeMC", 1000, 1000);
            }
            else
            {
                this.lwfBase.SetText("text_afterRank_tokkun", jsonBaseCard["rank_id"].ToString());
                this.lwfBase.SetBar("nextStoryUpGaugeMC", jsonBaseCard["rank_progress"].ToInt(), 1000);
            }
            // Rank gain in units of 1000 per rank: before rank 2 at 600, after rank 3 at 150 gives
            // 1000 + 150 - 600 = 550; at rank 5 the after-progress is left out.
            int rankUpValue = (jsonBaseCard["rank_id"].ToInt() - this.baseCard.PlayerCard.Data["rank_id"].ToInt()) * 1000
                + jsonBaseCard["rank_progress"].ToInt() - this.baseCard.PlayerCard.Data["rank_progress"].ToInt();
            // 既にランク最大の場合は計算が異なる
            if (jsonBaseCard["rank_id"].ToInt() == 5)
            {
                rankUpValue = (jsonBaseCard["rank_id"].ToInt() - this.baseCard.PlayerCard.Data["rank_id"].ToInt()) * 1000
                             - this.baseCard.PlayerCard.Data["rank_progress"].ToInt();
            }
            if (rankUpValue > 0)
            {
                // Divides by 10 to get a percent with one decimal, so 550 is shown as "+55.0%".
                var rankUpPercent = rankUpValue / 10.0f;
                this.lwfBase.SetText("text_loveUpNum", string.Format("+{0:f1}%", rankUpPercent));
            }
            else
            {
                this.lwfBase.SetText("text_loveUpNum", string.Empty);
            }
            // お金の計算
            int leftMoney = CombineUtil.money;
            // The counter uses the count of the list passed in, for example "3/10" followed by the
            // unit label.
            lwfRightInfo.SetText("text_choosing", dataList.Count + "/10" + this._unitDict["UNIT_HUMAN"]);
            m_consume_money = responce.data["consume_money"].ToInt();
            // If the cost fits, the button is enabled and the remaining money shown; otherwise the
            // button stays disabled, the negative remainder is drawn in red and an error popup
            // opens.
            if (m_consume_money <= leftMoney)
            {
                //成功する画面
                this.setKakuseiBtnEnable(true);
                lwfRightInfo.SetTextFit("text_afterYen", (leftMoney - m_consume_money).ToString() + this._unitDict["UNIT_YEN"]);
                lwfRightInfo.SetTextFit("text_useYen", "-" + m_consume_money.ToString());
            }
            else {
                //自動選択をすると失敗してしまう画面
                this.setKakuseiBtnEnable(false);
                lwfRightInfo.SetTextFit("text_afterYen", "<color=red>" + (leftMoney - m_consume_money).ToString() + this._unitDict["UNIT_YEN"] + "</color>");
                lwfRightInfo.SetText("text_useYen", "-" + m_consume_money.ToString());
                Singleton<PopupManager>.instance.showPopup(this.textDict["MESSAGE_ERROR_MONEY_POPUP"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
                    string.Empty);
            }
        });
    }

    /// <summary>
    /// Title text for the confirmation popup of this tab.
    /// </summary>
    public string getConfirmTitle()
    {
        return this.textDict["CAUTION_POPUP_TITLE_KAKUSEI"].ToString();
    }

    /// <summary>
    /// True when any material card has rarity_id 3 or higher; an empty list gives false.
    /// </summary>
    public bool isIncludeRare()
    {
        bool existsRareCard = false;
        foreach (MPlayerCard data in this.materialCardList)
        {
            if (data.Card.Data["rarity_id"].ToInt() >= 3)
            {
                existsRareCard = true;
                break;
            }
        }
        return existsRareCard;
    }

    /// <summary>
    /// Runs the update for real with the current base card and materials, so a successful preview
    /// should come first. The callback receives the base card, the id list, null and the reply data
    /// after the movies finish.
    /// </summary>
    public void executeUpdate(Action<CombineData, IList<string>, Dictionary<string, int>, JsonParse> callback)
    {
        var request = HTTP.RequestManager.API.post("/api/card/limitbreak");
        // Cut-in movies delivered by CutinReceiver while the request runs are collected here in
        // arrival order.
        List<AbstractMovie> cutinMovieList = new List<AbstractMovie>();
        request.SetData("basecard_id", this.baseCard.PlayerCard.Data["id"].ToString());
        request.SetData("materialcard_list", this.materialCardIdList);
        request.SetData("buildup_material_list", new Dictionary<object, object>());
        request.SetData("execute", true);
        request.CutinReceiver(delegate(string str, AbstractMovie movie)
        {
            cutinMovieList.Add(movie);
        });
        request.Send(delegate(HTTP.ResponseMessage responce)
        {
            MovieChainer chain = MovieManager.NewChain();
            // The result movie is built while the lists are still full; they are cleared later,
            // inside the Play callback.
            CombineMovie customMovie = new CombineMovie(responce.data);
            customMovie.setData(this.baseCard.PlayerCard, this.materialCardList);
            chain.Add(customMovie);
            // Cut-ins play after the result movie, in the order they were received.
            foreach (AbstractMovie movie in cutinMovieList)
            {
                chain.Add(movie);
            }
            // Runs once the whole chain has played: it resets the right panel, notifies the
            // caller, then clears state.
            chain.Play(delegate() {
                this.setKakuseiBtnEnable(false);

                LWFParts lwfRightInfo = this.rightInfo.GetComponent<LWFParts>();
                //右の説明
                lwfRightInfo.SetText("text_choosing", "0/10" + this._unitDict["UNIT_HUMAN"]);
                lwfRightInfo.SetText("text_afterYen", string.Empty);
                lwfRightInfo.SetText("text_useYen", string.Empty);
                this.setAllCardImgSmallMCVisible(false);

                CombineData baseCardData = new CombineData(this.baseCard.PlayerCard.Data);

                // The same list object is cleared on the next line, so a callback that keeps the
                // ids for later must copy them.
                callback(this.baseCard, this.materialCardIdList, null, responce.data);

                this.materialCardIdList.Clear();
                this.materialCardList.Clear();

                // #ss1775-064
                BuildupCalc.instance.Reset();

                // #s1816
                StringBuilder str = CombineUtil.makeRareMedalResultText(responce.data["raremedal"]);
                NewStoryMovie newStoryMovie = null;
                if (cutinMovieList.Count > 0)
                {
                    newStoryMovie = cutinMovieList[0] as NewStoryMovie;
                }
                // When rare medal text exists it is shown first, and its OK button opens the story
                // popup if cut-ins were played or just closes the popup.
                if (str.Length > 0)
                {
                    Singleton<PopupManager>.instance.showPopup(str.ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, string.Empty, delegate(string button, PopupParts popup)
                    {
                        if (cutinMovieList.Count > 0)
                        {
                            chain.showStoryPopup(false, null);
                        }
                        else
                        {
                            Singleton<PopupManager>.instance.hidePopup();
                        }
                    });
                }
                else if (cutinMovieList.Count > 0)
                {
                    chain.showStoryPopup(false, null);
                }
            });
        });
    }

    /// <summary>
    /// "selected" label when enabled, frame 1 otherwise; nothing happens if the movie is not found.
    /// </summary>
    public void setCheckBoxMC(bool is_enable)
    {
        LWF.Movie checkBoxMC = this.lwfBase.lwfSearchMovieInstance("checkBoxMC");
        if (checkBoxMC != null)
        {
            if (is_enable)
            {
                checkBoxMC.GotoAndStop("selected");
            }
            else
            {
                checkBoxMC.GotoAndStop(1);
            }
        }
    }
}
