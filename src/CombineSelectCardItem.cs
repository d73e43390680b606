/*
 * Fills one cell of a scrolling card list from a CombineData. Awake caches the LWFParts on the
 * same GameObject, so setItem can only run after Awake. setItem writes the card's thumbnail,
 * texts, gauges and skill icons into that LWF movie. It then stores the data and mode it was
 * given. In MODE_MATERIAL it finishes by calling updateMaterialState, and a caller can call that
 * method alone later to redraw just the highlight and selection number after materialCardNo
 * changes.
 */
using UnityEngine;

// カード表示リストのアイテム
public class CombineSelectCardItem : MonoBehaviour {
    /// <summary>
    /// Assigned near the end of setItem and read back by updateMaterialState and by whatever
    /// handles a touch on this cell.
    /// </summary>
    public CombineData combineData;
    private LWFParts lwfParts;

    /// <summary>
    /// Only setItem writes this; it keeps the SELECT_CARD_MODE the cell was last drawn with.
    /// </summary>
    public SELECT_CARD_MODE mode {get; private set;}

	private void Awake() {
        // Looks up LWFParts only when it is not already set, so a value assigned before Awake is
        // kept.
        if (lwfParts == null) {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
    }

    public void setItem(SELECT_CARD_MODE bootMode, CombineData data) {
        // カード画像
        lwfParts.SetTexture("0_cardImg_small", data.PlayerCard.GetThumbnailPath(ImageSize.Small), null);
        
        // 陳列補助画像
        LWF.Movie grayOutMC = lwfParts.lwfSearchMovieInstance("grayOutMC");
        if (grayOutMC != null) {
            // A locked card is grayed out in every mode except MODE_BASE, where locked cards are
            // drawn normally.
            if (data.PlayerCard.Data["is_locked"].ToBoolean() && bootMode != SELECT_CARD_MODE.MODE_BASE) {
                grayOutMC.SetVisible(true);
            } else {
                grayOutMC.SetVisible(false);
            }
        }

        // テキスト
        lwfParts.SetTextFit("text_sozaiName", data.PlayerCard.Card.Name);
        lwfParts.SetText("text_sozaiLv", data.PlayerCard.Data["level"].ToString());

        // The two gauges use different scales: exp_progress is read against 100 and rank_progress
        // against 1000, so 500 rank progress fills half the bar.
        lwfParts.SetBar("expGaugeMC", data.PlayerCard.Data["exp_progress"].ToInt(), 100);
        lwfParts.SetText("text_sozaiRank", data.PlayerCard.Data["rank_id"].ToString());
        lwfParts.SetBar("nextStoryGaugeMC", data.PlayerCard.Data["rank_progress"].ToInt(), 1000);
        
        lwfParts.SetText("text_frontSkillLv", data.PlayerCard.Data["front_ability_level"].ToString());
        lwfParts.SetText("text_backSkillLv", data.PlayerCard.Data["back_ability_level"].ToString());
        lwfParts.SetText("text_supportSkillLv", data.PlayerCard.Data["ability_level"].ToString());

        // A level below 1 puts the icon on its "none" frame, and any level of 1 or more puts it on
        // frame 1; the three blocks below apply the same rule to each skill.
        if (data.PlayerCard.Data["ability_level"].ToInt() < 1) {
            lwfParts.lwfSearchMovieInstance("supportSkillMC_s").GotoAndStop("none");
        } else {
            lwfParts.lwfSearchMovieInstance("supportSkillMC_s").GotoAndStop(1);
        }

        if (data.PlayerCard.Data["front_ability_level"].ToInt() < 1) {
            lwfParts.lwfSearchMovieInstance("frontSkillMC_s").GotoAndStop("none");
        } else {
            lwfParts.lwfSearchMovieInstance("frontSkillMC_s").GotoAndStop(1);
        }

        if (data.PlayerCard.Data["back_ability_level"].ToInt() < 1) {
            lwfParts.lwfSearchMovieInstance("backSkillMC_s").GotoAndStop("none");
        } else {
            lwfParts.lwfSearchMovieInstance("backSkillMC_s").GotoAndStop(1);
        }

        // Runs the movie after the three skill icons have changed frames and before the
        // gauge_blue_s children inside them are searched and scaled.
        lwfParts.ForceExec();

        // 陳列で変更するプロパティ
        if (data.PlayerCard.Data["ability_level"].ToInt() >= 1) {
            LWF.Movie skillAbilityLvGaugeMC = lwfParts.lwfSearchMovieInstance("supportSkillMC_s").SearchMovieInstance("gauge_blue_s");
            skillAbilityLvGaugeMC.scaleX = data.PlayerCard.Data["ability_exp_progress"].ToFloat() / (float)100;
            if (skillAbilityLvGaugeMC.scaleX > 1) {
                skillAbilityLvGaugeMC.scaleX = 1;
            }
        }

        if (data.PlayerCard.Data["front_ability_level"].ToInt() >= 1) {
            LWF.Movie skillFrontAbilityLvGaugeMC = lwfParts.lwfSearchMovieInstance("frontSkillMC_s").SearchMovieInstance("gauge_blue_s");
            skillFrontAbilityLvGaugeMC.scaleX = data.PlayerCard.Data["front_ability_exp_progress"].ToFloat() / (float)100;
            if (skillFrontAbilityLvGaugeMC.scaleX > 1) {
                skillFrontAbilityLvGaugeMC.scaleX = 1;
            }
        }

        if (data.PlayerCard.Data["back_ability_level"].ToInt() >= 1) {
            LWF.Movie skillBackAbilityLvGaugeMC = lwfParts.lwfSearchMovieInstance("backSkillMC_s").SearchMovieInstance("gauge_blue_s");
            skillBackAbilityLvGaugeMC.scaleX = data.PlayerCard.Data["back_ability_exp_progress"].ToFloat() / (float)100;
            if (skillBackAbilityLvGaugeMC.scaleX > 1) {
                skillBackAbilityLvGaugeMC.scaleX = 1;
            }
        }

        // Outside MODE_BASE the highlight and number appear only for numbers 1 to 10; for example,
        // 11 hides the highlight here.
        if (bootMode != SELECT_CARD_MODE.MODE_BASE && data.materialCardNo > 0 && data.materialCardNo < 11) {
            lwfParts.lwfSearchMovieInstance("highLightMC").SetVisible(true);
            lwfParts.SetText("text_selectNum", data.materialCardNo.ToString());
        } else {
            lwfParts.lwfSearchMovieInstance("highLightMC").SetVisible(false);
        }

        combineData = data;
        mode = bootMode;
        
        // In MODE_MATERIAL this re-decides the highlight from the stored combineData using only
        // materialCardNo > 0. As a result, a number above 10 is still shown in that mode.
        if (bootMode == SELECT_CARD_MODE.MODE_MATERIAL) {
            updateMaterialState();
        }
        
        // A second forced run, this time on the underlying lwf object, so the highlight and text
        // changes made after the first ForceExec take effect.
        lwfParts.lwfObject.lwf.ForceExec();
    }

    /// <summary>
    /// Needs combineData from an earlier setItem call. A number above 0 shows the highlight with
    /// that number, and 0 or less hides it while leaving the old number text in place.
    /// </summary>
    public void updateMaterialState() {
        if (combineData.materialCardNo > 0) {
            lwfParts.lwfSearchMovieInstance("highLightMC").SetVisible(true);
            lwfParts.SetText("text_selectNum", combineData.materialCardNo.ToString());
        } else {
            lwfParts.lwfSearchMovieInstance("highLightMC").SetVisible(false);
        }
    }
}
