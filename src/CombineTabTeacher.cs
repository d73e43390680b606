/*
 * Runs one tab of the card combine screen as an ICombineTab. setInitialScreen clears the panel.
 * setBaseCard shows the chosen card's current stats in both the before and the after columns.
 * setMaterialCard sends a non-executing POST to /api/card/limitbreak and writes the server's
 * previewed stats, gains and yen cost over the after columns. executeUpdate sends the same request
 * with execute true, plays the result movies and hands the outcome to the caller. baseCard and
 * buildupMaterialDict are shared by these steps, so a base card must be set before materials are
 * previewed or executed.
 */
using LWF;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using JSON;
using HTTP;
using System.Linq;

/// <summary>
///  限界突破タブ
/// </summary>
public class CombineTabTeacher : MonoBehaviour, ICombineTab {
	
	/// <summary>
	/// Side panel whose LWFParts holds the chosen-count and yen texts. Each method fetches it with
	/// GetComponent when it needs it.
	/// </summary>
	public	GameObject		rightInfo;

	public	LWFParts		lwfBase;								//	限界突破対象カード
	public	LWFParts		lwfTokkunBtn;							//	限界突破ボタン

	//	ベースカード
	private CombineData baseCard;

	private GetText								textDict;

	/// <summary>
	/// Maps a material's pk, as a string, to how many of it are consumed. setMaterialCard fills it,
	/// and both the preview request and the execute request send it. It is cleared on reset and
	/// after an execution's callback.
	/// </summary>
	private	Dictionary<string, int> buildupMaterialDict = new Dictionary<string, int>();

	/// <summary>
	/// consume_money from the latest preview response. It is compared with CombineUtil.money to
	/// decide whether the button is enabled.
	/// </summary>
	private int m_consume_money;

	private GetText _unitDict;

	/// <summary>
	/// Changed only through setTokkunBtnEnable, so it always matches the frame last shown on the
	/// button movie.
	/// </summary>
	public bool isTokkunBtnEnabled {
		get;
		private set;
	}

	/// <summary>
	/// Loads the text tables that every display method below indexes, so those methods depend on
	/// Awake having run.
	/// </summary>
	public void Awake()
	{
		textDict = new GetText("ui_combine");
		_unitDict = new GetText("label_unit");
	}


	public void showNoneBaseCard() {
		lwfBase.lwfSearchMovieInstance("baseCardImgMC_tokkun").SetVisible(false);
		setAllCardImgSmallMCVisible(false);
		setTokkunBtnEnable(false);
	}

	public void hideNoneBaseCard() {
		lwfBase.lwfSearchMovieInstance("baseCardImgMC_tokkun").SetVisible(true);
	}

	/// <summary>
	/// Frame 1 is the active look and the "deactivate" label is the disabled look. The flag is
	/// stored after the frame change.
	/// </summary>
	public void setTokkunBtnEnable(bool flag) {
		if (flag) {
			lwfTokkunBtn.lwfSearchMovieInstance("SideTokkunBtnMC").GotoAndStop(1);
		}
		else {
			lwfTokkunBtn.lwfSearchMovieInstance("SideTokkunBtnMC").GotoAndStop("deactivate");
		}
		this.isTokkunBtnEnabled = flag;
	}

	/// <summary>
	/// Ten small slots, cardImg_smallMC1 to cardImg_smallMC10, match the "/10" limit shown in
	/// text_choosing.
	/// </summary>
	public void setAllCardImgSmallMCVisible(bool flag) {
		for (var idx = 1; idx <= 10; idx++) {
			string movieName = "cardImg_smallMC" + idx;
			lwfBase.lwfSearchMovieInstance(movieName).SetVisible(flag);
		}
		lwfBase.SetText("text_sozaiTitle_tokkun",textDict["MATERIAL_TOKKUN_TITLE"].ToString());
	}

	//
	// 初期表示
	//
	public void setInitialScreen(List<CombineData> dataList = null, List<CombineBuildupMaterialData> material = null)
	{
		// Returns the tab to the empty state: no base card, no materials, a "0/10" count, blank
		// yen texts and blanked stat texts.
		rightInfo.SetActive(true);
		baseCard = null;
		buildupMaterialDict.Clear();

		LWFParts _rightInfo = rightInfo.GetComponent<LWFParts>();
		_rightInfo.SetText("text_cautionTxt",textDict["TOKKUN_CAUTION_TXT"].ToString());
		_rightInfo.SetText("text_choosing", "0/10" + _unitDict["UNIT_HUMAN"].ToString());
		_rightInfo.SetText("text_afterYen", string.Empty);
		_rightInfo.SetText("text_useYen", string.Empty);
		_rightInfo.lwfSearchMovieInstance("rightInfoMC").GotoAndStop(1);


		showNoneBaseCard();
		lwfBase.SetText("text_cardName_tokkun", string.Empty);

		lwfBase.SetText("text_beforeLv_tokkun", string.Empty);
		lwfBase.SetText("text_beforeSkillLv_tokkun", string.Empty);
		lwfBase.SetText("text_beforeSkillExp_tokkun", string.Empty);
		lwfBase.SetText("text_beforeRank_tokkun", string.Empty);
		lwfBase.SetText("text_frontLv_before", string.Empty);
		lwfBase.SetText("text_backLv_before", string.Empty);
		lwfBase.SetText("text_supportLv_before", string.Empty);
		lwfBase.SetText("text_afterLv_tokkun", string.Empty);
		lwfBase.SetText("text_afterRank_tokkun", string.Empty);
		lwfBase.SetText("text_frontLv_after", string.Empty);
		lwfBase.SetText("text_backLv_after", string.Empty);
		lwfBase.SetText("text_supportLv_after", string.Empty);
		lwfBase.SetText("text_beforeKnowledge", string.Empty);
		lwfBase.SetText("text_beforeSense", string.Empty);
		lwfBase.SetText("text_beforeSports", string.Empty);
		lwfBase.SetText("text_afterKnowledge", string.Empty);
		lwfBase.SetText("text_afterSense", string.Empty);
		lwfBase.SetText("text_afterSports", string.Empty);
		lwfBase.SetText("text_expUpNum", string.Empty);
		lwfBase.SetText("text_loveUpNum", string.Empty);
		lwfBase.SetText("text_frontUpNum", string.Empty);
		lwfBase.SetText("text_backUpNum", string.Empty);
		lwfBase.SetText("text_supportUpNum", string.Empty);

		// The exp gauges use a 0–100 scale and the story gauges use 0–1000, the same scales as
		// exp_progress and rank_progress.
		lwfBase.SetBar("expGaugeMC3", 0, 100);
		lwfBase.SetBar("expUpGaugeMC3", 0, 100);
		lwfBase.SetBar("nextStoryGaugeMC", 0, 1000);
		lwfBase.SetBar("nextStoryUpGaugeMC", 0, 1000);

		LWF.Movie autoSelect = lwfBase.lwfSearchMovieInstance("autoSelectMC");
		// autoSelectMC is null-checked before use, so the layout can lack that movie.
		if (autoSelect != null) {
			autoSelect.SetVisible(false);
		}

		LWF.Movie _frontSkillMC = lwfBase.lwfSearchMovieInstance("frontSkillMC");
		LWF.Movie _backSkillMC = lwfBase.lwfSearchMovieInstance("backSkillMC");
		LWF.Movie _supportSkillMC = lwfBase.lwfSearchMovieInstance("supportSkillMC");
		_frontSkillMC.GotoAndStop(1);
		_backSkillMC.GotoAndStop(1);
		_supportSkillMC.GotoAndStop(1);
		// Forces the LWF to run after the three skill movies jump to frame 1 and before their
		// gauge_blue and gauge_yellow children are looked up and zeroed.
		lwfBase.lwfObject.lwf.ForceExec(null, null);

		lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_blue", true).scaleX = 0.0f;
		lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_yellow", true).scaleX = 0.0f;
		lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_blue", true).scaleX = 0.0f;
		lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_yellow", true).scaleX = 0.0f;
		lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_blue", true).scaleX = 0.0f;
		lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_yellow", true).scaleX = 0.0f;
	}

	//
	//	ベースカード選択
	//
	public void setBaseCard(CombineData data)
	{

		// Clears the selection flag on the previously chosen card so that only one CombineData is
		// marked as the base.
		if (baseCard != null)
		{
			baseCard.isBaseCard = false;
		}

		hideNoneBaseCard();
		lwfBase.SetTexture("0_cardImg",data.PlayerCard.GetImagePath(ImageSize.Small),null);

		lwfBase.SetTextFit("text_cardName_tokkun",data.PlayerCard.Card.Name);

		lwfBase.SetText("text_beforeLv_tokkun",data.PlayerCard.Data["level"].ToString());

		lwfBase.SetBar("expGaugeMC3",data.PlayerCard.Data["exp_progress"].ToInt(),100);

		lwfBase.SetText("text_beforeSkillLv_tokkun",data.PlayerCard.Data["ability_level"].ToString());

		int abilityExpProgress = data.PlayerCard.Data["ability_exp_progress"].ToInt(); 
		lwfBase.SetText("text_beforeSkillExp_tokkun",abilityExpProgress.ToString() + "%");

		lwfBase.SetText("text_beforeRank_tokkun",data.PlayerCard.Data["rank_id"].ToString());

		lwfBase.SetText("text_frontLv_before",data.PlayerCard.Data["front_ability_level"].ToString());

		lwfBase.SetText("text_backLv_before",data.PlayerCard.Data["back_ability_level"].ToString());

		lwfBase.SetText("text_supportLv_before",data.PlayerCard.Data["ability_level"].ToString());

		lwfBase.SetText("text_beforeKnowledge",data.PlayerCard.Data["p_int"].ToString());

		lwfBase.SetText("text_beforeSense",data.PlayerCard.Data["p_chr"].ToString());

		lwfBase.SetText("text_beforeSports",data.PlayerCard.Data["p_vit"].ToString());

		// The after columns start equal to the before values. A later preview in setMaterialCard
		// overwrites them with the server's numbers.
		lwfBase.SetText("text_afterLv_tokkun",data.PlayerCard.Data["level"].ToString());
		lwfBase.SetText("text_supportLv_after",data.PlayerCard.Data["ability_level"].ToString());
		lwfBase.SetText("text_afterRank_tokkun",data.PlayerCard.Data["rank_id"].ToString());
		lwfBase.SetText("text_frontLv_after",data.PlayerCard.Data["front_ability_level"].ToString());
		lwfBase.SetText("text_backLv_after",data.PlayerCard.Data["back_ability_level"].ToString());
		lwfBase.SetText("text_afterKnowledge",data.PlayerCard.Data["p_int"].ToString());
		lwfBase.SetText("text_afterSense",data.PlayerCard.Data["p_chr"].ToString());
		lwfBase.SetText("text_afterSports",data.PlayerCard.Data["p_vit"].ToString());
		lwfBase.SetBar("nextStoryGaugeMC",data.PlayerCard.Data["rank_progress"].ToInt(),1000);
		lwfBase.SetBar("nextStoryUpGaugeMC",0,1000);
		lwfBase.SetText("text_expUpNum",string.Empty);
		lwfBase.SetText("text_loveUpNum",string.Empty);
		lwfBase.SetText("text_frontUpNum",string.Empty);
		lwfBase.SetText("text_backUpNum",string.Empty);
		lwfBase.SetText("text_supportUpNum",string.Empty);

		//サポートスキルがレベル0の場合表示しない
		if (data.PlayerCard.Data["ability_level"].ToInt() < 1)
		{
			lwfBase.lwfSearchMovieInstance("supportSkillMC").GotoAndStop("none");
		}
		else { 
			// Each skill block below follows one pattern. It shows frame 1, forces the LWF to run,
			// sets the blue gauge to progress / 100 capped at 1, and zeroes the yellow preview
			// gauge. For example, a progress of 75 gives scaleX 0.75 and 130 gives 1.
			lwfBase.lwfSearchMovieInstance("supportSkillMC").GotoAndStop(1);
			lwfBase.lwfObject.lwf.ForceExec(null, null);
			LWF.Movie gaugeBlue = lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_blue",true);
			if (gaugeBlue != null) {
				gaugeBlue.scaleX = data.PlayerCard.Data["ability_exp_progress"].ToFloat() / 100.0f;
			}
			if (gaugeBlue.scaleX > 1) {
				gaugeBlue.scaleX = 1;
			}
			LWF.Movie gaugeYellow = lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_yellow",true);
			if (gaugeYellow != null) {
				gaugeYellow.scaleX = 0;
			}
		}

		// The front and back skills use the "none" frame for a level below 1, the same as the
		// support skill above.
		if (data.PlayerCard.Data["front_ability_level"].ToInt() < 1)
		{
			lwfBase.lwfSearchMovieInstance("frontSkillMC").GotoAndStop("none");
		}
		else
		{
			lwfBase.lwfSearchMovieInstance("frontSkillMC").GotoAndStop(1);
			lwfBase.lwfObject.lwf.ForceExec(null, null);
			LWF.Movie gaugeBlue = lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_blue", true);
			if (gaugeBlue != null) 
			{
				gaugeBlue.scaleX = data.PlayerCard.Data["front_ability_exp_progress"].ToFloat() / 100.0f;
				if (gaugeBlue.scaleX > 1)
				{
					gaugeBlue.scaleX = 1;
				}
			}
			LWF.Movie gaugeYellow = lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_yellow",true);
			if (gaugeYellow != null) 
			{
				gaugeYellow.scaleX = 0;
			}
		}

		if (data.PlayerCard.Data["back_ability_level"].ToInt() < 1)
		{
			lwfBase.lwfSearchMovieInstance("backSkillMC").GotoAndStop("none");
		}else
		{
			lwfBase.lwfSearchMovieInstance("backSkillMC").GotoAndStop(1);
			lwfBase.lwfObject.lwf.ForceExec(null,null);
			LWF.Movie gaugeBlue = lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_blue",true);
			if (gaugeBlue != null) {
				gaugeBlue.scaleX = data.PlayerCard.Data["back_ability_exp_progress"].ToFloat() / 100.0f;
				if (gaugeBlue.scaleX > 1) {
					gaugeBlue.scaleX = 1;
				}
			}
			LWF.Movie gaugeYellow = lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_yellow",true);
			if (gaugeYellow != null) {
				gaugeYellow.scaleX = 0;
			}
		}

		// Stores the card after the display is filled. setMaterialCard and executeUpdate read
		// baseCard.PlayerCard.Data for the request's basecard_id and as the before values for
		// every gain.
		data.isBaseCard = true;
		baseCard = data;

		// Also passes the base card to the shared BuildupCalc instance.
		BuildupCalc.instance.SetBaseCard(data.PlayerCard);
	}


	//	ベースカード取得
	public CombineData getBaseCard()
	{
		return baseCard;
	}


	//
	//	素材カードのupdate
	//
	public void setMaterialCard(List<object> dataList)
	{
		// 必要素材のフラッシュ
		setAllCardImgSmallMCVisible(false);

		LWFParts lwfRightInfo = rightInfo.GetComponent<LWFParts>();

		// With no materials, the count and yen are reset, the button is disabled and setBaseCard
		// is called again so the after columns go back to the current values. This path needs a
		// base card already set.
		if (dataList.Count <= 0)
		{
			lwfRightInfo.SetText("text_choosing", "0/10" + _unitDict["UNIT_HUMAN"].ToString());
			lwfRightInfo.SetText("text_afterYen", string.Empty);
			lwfRightInfo.SetText("text_useYen", string.Empty);
			setTokkunBtnEnable(false);
			setBaseCard(baseCard);
			return;
		}

		buildupMaterialDict.Clear();
		int count = 0;

		// count keeps rising across all material entries. For entries consuming 3 and 2, slots 1–5
		// are filled and text_choosing later shows "5/10".
		for (int j = 0; j < dataList.Count; j++)
		{
			CombineBuildupMaterialData _data = (CombineBuildupMaterialData)dataList[j];
			for (int i = 0; i < _data.consumeNumber; i++){
				count++;

				// The slot index follows count, which keeps adding across all material types, so
				// each thumbnail gets its own slot.
				string movieName = "cardImg_smallMC" + count;
				LWF.Movie smallMC = lwfBase.lwfSearchMovieInstance(movieName);
				smallMC.SetVisible(true);
				lwfBase.SetTexture("0_cardImg_small",_data.BuildupMaterial.GetThumbnailPath(ImageSize.Small),smallMC);

			}
			// Keyed by pk, so a second entry with the same pk makes Dictionary.Add throw.
			buildupMaterialDict.Add(_data.BuildupMaterial.pk.ToString(),_data.consumeNumber);
		}

		// With execute false, the server only reports what the limit break would produce. The
		// response's basecard holds the after stats, result holds the per-stat level or rank
		// gains, and consume_money holds the cost.
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/card/limitbreak");
		request.SetData("basecard_id", baseCard.PlayerCard.Data["id"].ToString());
		request.SetData("materialcard_list", new List<string>());
		request.SetData("buildup_material_list", buildupMaterialDict);
		request.SetData("execute", false);
		request.Send((responce) => {
			JSON.JsonParse _basecard = responce.data["basecard"];
			JSON.JsonParse _result =responce.data["result"];
			int expProgress = _basecard["exp_progress"].ToInt();
			// If the level went up, the after level is shown in red and the exp gauge is filled to
			// 100.
			if(_result["level"].ToInt() > 0){
				lwfBase.SetText("text_afterLv_tokkun",CombineUtil.colorTagString(_basecard["level"].ToString()));
				expProgress = 100;
			}else{
				lwfBase.SetText("text_afterLv_tokkun",_basecard["level"].ToString());
			}
			if (_basecard["level"].ToInt() > 0) {
				// At max level, gained experience also shows a full gauge. The gauge is drawn only
				// when the returned level is above 0.
				if(_result["experience"].ToInt() > 0 && _basecard["level"].ToInt() == _basecard["max_level"].ToInt()){
					expProgress = 100;
				}
				lwfBase.SetBar("expUpGaugeMC3",expProgress,100);
			}

			// Each level is 100 progress points. From level 10 at 40 to level 12 at 30, the gain
			// is (12−10)*100 + 30 − 40 = 190, shown as "+190%". A gain of 0 or less leaves the
			// text empty.
			int expUp = (_basecard["level"].ToInt()-baseCard.PlayerCard.Data["level"].ToInt())*100 + _basecard["exp_progress"].ToInt()-baseCard.PlayerCard.Data["exp_progress"].ToInt(); 
			if(expUp > 0){
				lwfBase.SetText("text_expUpNum","+" + expUp + "%");
			}else{
				lwfBase.SetText("text_expUpNum",string.Empty);
			}

			// Each stat is first set plainly and then reset in red when the preview is higher than
			// the current value.
			lwfBase.SetText("text_afterKnowledge",_basecard["p_int"].ToString());
			if(_basecard["p_int"].ToInt() > baseCard.PlayerCard.Data["p_int"].ToInt()){
				lwfBase.SetText("text_afterKnowledge",CombineUtil.colorTagString(_basecard["p_int"].ToString()));
			}
			lwfBase.SetText("text_afterSense",_basecard["p_chr"].ToString());
			if(_basecard["p_chr"].ToInt() > baseCard.PlayerCard.Data["p_chr"].ToInt()){
				lwfBase.SetText("text_afterSense",CombineUtil.colorTagString(_basecard["p_chr"].ToString()));
			}
			lwfBase.SetText("text_afterSports",_basecard["p_vit"].ToString());
			if(_basecard["p_vit"].ToInt() > baseCard.PlayerCard.Data["p_vit"].ToInt()){
				lwfBase.SetText("text_afterSports",CombineUtil.colorTagString(_basecard["p_vit"].ToString()));
			}

			// The yellow preview gauge is full when the front level goes up. Otherwise it shows
			// the previewed progress / 100, capped at 1.
			LWF.Movie frontGaugeMC = lwfBase.lwfSearchMovieInstance("frontSkillMC").SearchMovieInstance("gauge_yellow",true);
			if(_result["front_ability_level"].ToInt() > 0){
				lwfBase.SetText("text_frontLv_after",CombineUtil.colorTagString(_basecard["front_ability_level"].ToString()));
				if(frontGaugeMC != null){
					frontGaugeMC.scaleX = 1;
				}
			}else{
				lwfBase.SetText("text_frontLv_after",_basecard["front_ability_level"].ToString());
				if (frontGaugeMC != null) {
					frontGaugeMC.scaleX = _basecard["front_ability_exp_progress"].ToFloat() / 100.0f;
					if ( frontGaugeMC.scaleX > 1) {
						frontGaugeMC.scaleX = 1;
					}
				}
			} 
			int frontAbilityExpUp = (_basecard["front_ability_level"].ToInt()-baseCard.PlayerCard.Data["front_ability_level"].ToInt())*100 + _basecard["front_ability_exp_progress"].ToInt()-baseCard.PlayerCard.Data["front_ability_exp_progress"].ToInt();
			// At level 20 or above the previewed progress is left out. From level 18 at 60 to
			// level 20, the gain is (20−18)*100 − 60 = 140.
			if (_basecard["front_ability_level"].ToInt() >= 20) {
				frontAbilityExpUp = (_basecard["front_ability_level"].ToInt()-baseCard.PlayerCard.Data["front_ability_level"].ToInt())*100 - baseCard.PlayerCard.Data["front_ability_exp_progress"].ToInt();
			}
			if(frontAbilityExpUp > 0){ 
				lwfBase.SetText("text_frontUpNum","+" + frontAbilityExpUp + "%");
			}else{
				lwfBase.SetText("text_frontUpNum",string.Empty);
			} 

			LWF.Movie backGaugeMC = lwfBase.lwfSearchMovieInstance("backSkillMC").SearchMovieInstance("gauge_yellow",true);
			if(_result["back_ability_level"].ToInt() > 0){
				lwfBase.SetText("text_backLv_after",CombineUtil.colorTagString(_basecard["back_ability_level"].ToString()));
				if(backGaugeMC != null){
					backGaugeMC.scaleX = 1.0f;
				}
			}else{
				lwfBase.SetText("text_backLv_after", _basecard["back_ability_level"].ToString());
				if (backGaugeMC != null) {
					backGaugeMC.scaleX = _basecard["back_ability_exp_progress"].ToFloat() / 100.0f;
					if (backGaugeMC.scaleX > 1) {
						backGaugeMC.scaleX = 1;
					}
				}
			}
			// The back and support skills below use the same gain formula and level-20 rule as the
			// front skill.
			int backAbilityExpUp = (_basecard["back_ability_level"].ToInt()-baseCard.PlayerCard.Data["back_ability_level"].ToInt())*100 + _basecard["back_ability_exp_progress"].ToInt()-baseCard.PlayerCard.Data["back_ability_exp_progress"].ToInt();
			if (_basecard["back_ability_level"].ToInt() >= 20) {
				backAbilityExpUp = (_basecard["back_ability_level"].ToInt()-baseCard.PlayerCard.Data["back_ability_level"].ToInt())*100 - baseCard.PlayerCard.Data["back_ability_exp_progress"].ToInt();
			}
			if(backAbilityExpUp > 0){
				lwfBase.SetText("text_backUpNum","+" + backAbilityExpUp + "%");
			}else{
				lwfBase.SetText("text_backUpNum",string.Empty);
			}

			LWF.Movie supportGaugeMC = lwfBase.lwfSearchMovieInstance("supportSkillMC").SearchMovieInstance("gauge_yellow",true);
			if(_result["ability_level"].ToInt() > 0){
				lwfBase.SetText("text_supportLv_after",CombineUtil.colorTagString(_basecard["ability_level"].ToString()));
				if(supportGaugeMC != null){
					supportGaugeMC.scaleX = 1.0f;
				}
			}else{
				lwfBase.SetText("text_supportLv_after",_basecard["ability_level"].ToString());
				if (supportGaugeMC != null) {
					supportGaugeMC.scaleX = _basecard["ability_exp_progress"].ToFloat() / 100.0f;
					if (supportGaugeMC.scaleX > 1) {
						supportGaugeMC.scaleX = 1;
					}
				}
			}
			int ablityExpUp = (_basecard["ability_level"].ToInt()-baseCard.PlayerCard.Data["ability_level"].ToInt())*100 + _basecard["ability_exp_progress"].ToInt()-baseCard.PlayerCard.Data["ability_exp_progress"].ToInt();
			if (_basecard["ability_level"].ToInt() >= 20) {
				ablityExpUp = (_basecard["ability_level"].ToInt()-baseCard.PlayerCard.Data["ability_level"].ToInt())*100 - baseCard.PlayerCard.Data["ability_exp_progress"].ToInt();
			}
			if(ablityExpUp > 0){
				lwfBase.SetText("text_supportUpNum","+" + ablityExpUp + "%");
			}else{
				lwfBase.SetText("text_supportUpNum",string.Empty);
			}

			// When the rank goes up, the rank text turns red and the story gauge is filled to 1000
			// out of 1000.
			if (_result["rank"].ToInt() > 0) {
				lwfBase.SetText("text_afterRank_tokkun",CombineUtil.colorTagString(_basecard["rank_id"].ToString()));
				lwfBase.SetBar("nextStoryUpGaugeMC",1000,1000);
			} else {
				lwfBase.SetText("text_afterRank_tokkun",_basecard["rank_id"].ToString());
				lwfBase.SetBar("nextStoryUpGaugeMC",_basecard["rank_progress"].ToInt(),1000);
			}
			// Each rank is 1000 progress points. From rank 2 at 300 to rank 3 at 100, the gain is
			// 1000 + 100 − 300 = 800. At rank 5 the previewed progress is left out.
			int rankProgressUp = (_basecard["rank_id"].ToInt()-baseCard.PlayerCard.Data["rank_id"].ToInt())*1000 + _basecard["rank_progress"].ToInt()-baseCard.PlayerCard.Data["rank_progress"].ToInt();
			if(_basecard["rank_id"].ToInt() == 5){
				rankProgressUp = (_basecard["rank_id"].ToInt()-baseCard.PlayerCard.Data["rank_id"].ToInt())*1000 - baseCard.PlayerCard.Data["rank_progress"].ToInt();
			}
			if(rankProgressUp > 0){
				// Converts the 0–1000 scale to a percentage with one decimal place, so 800 becomes
				// "+80.0%".
				float n = rankProgressUp / 10.0f;
				lwfBase.SetText("text_loveUpNum",string.Format("+{0:f1}%", n));
			}else{
				lwfBase.SetText("text_loveUpNum",string.Empty);
			}
			int haveYen = CombineUtil.money;
			lwfRightInfo.SetText("text_choosing",count + "/10" + _unitDict["UNIT_HUMAN"].ToString());

			m_consume_money = responce.data["consume_money"].ToInt();
			// With 5000 held and a cost of 3000, the button is enabled and 2000 is shown. With a
			// cost of 7000, the button is disabled, −2000 is shown in red and a popup shows
			// MESSAGE_ERROR_MONEY_POPUP.
			if(m_consume_money <= haveYen){
				setTokkunBtnEnable(true);
				lwfRightInfo.SetTextFit("text_afterYen",(haveYen-m_consume_money).ToString() + _unitDict["UNIT_YEN"].ToString());
				lwfRightInfo.SetText("text_useYen","-"+m_consume_money.ToString());
			}else{
				setTokkunBtnEnable(false);
				lwfRightInfo.SetTextFit("text_afterYen","<color=red>"+(haveYen-m_consume_money).ToString() + _unitDict["UNIT_YEN"].ToString() + "</color>");
				lwfRightInfo.SetText("text_useYen","-"+m_consume_money.ToString());

				Singleton<PopupManager>.instance.showPopup(
					textDict["MESSAGE_ERROR_MONEY_POPUP"].ToString(),
					Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
					string.Empty,
					null,
					null);
			}

		});
	}


	//
	// 獲得カード名０補正
	//
	public string getConfirmTitle()
	{
		return string.Empty;
	}


	//
	// 海産箱のbool判定
	//
	public bool isIncludeRare()
	{
		return false;
	}


	//
	//	実行
	//
	public void executeUpdate(Action<CombineData, IList<string>, Dictionary<string, int>, JSON.JsonParse> callback)
	{
		// Sends the same request as the preview with execute set to true, using the baseCard and
		// buildupMaterialDict from the last setMaterialCard.
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/card/limitbreak");

		List<AbstractMovie> cutinMovieList = new List<AbstractMovie>();

		request.SetData("basecard_id", baseCard.PlayerCard.Data["id"].ToString());
		request.SetData("materialcard_list", new List<string>());
		request.SetData("buildup_material_list", buildupMaterialDict);
		request.SetData("execute", true);
		// Cut-in movies reported with the request are collected here and played after the combine
		// movie in the same chain.
		request.CutinReceiver((str, movie) => {
			cutinMovieList.Add(movie);
		});
		request.Send((responce) => {
			MovieChainer chain = MovieManager.NewChain();
			CombineMovie movie = new CombineMovie(responce.data);
			movie.setData(baseCard.PlayerCard, null, buildupMaterialDict);
			chain.Add(movie);

			foreach (AbstractMovie m in cutinMovieList) {
				chain.Add(m);
			}

			// The panel is reset only after the whole chain has played.
			chain.Play(() => {
				setTokkunBtnEnable(false);

				LWFParts _rightInfo = rightInfo.GetComponent<LWFParts>();
				_rightInfo.SetText("text_choosing", "0/10" + _unitDict["UNIT_HUMAN"].ToString());
				_rightInfo.SetText("text_afterYen", string.Empty);
				_rightInfo.SetText("text_useYen", string.Empty);
				setAllCardImgSmallMCVisible(false);

				CombineData data = new CombineData(this.baseCard.PlayerCard.Data);

				// The callback receives the base card, a null card list, the material dictionary
				// and the response data. The dictionary is cleared once the callback returns, so a
				// caller that keeps it must copy it first.
				callback(this.baseCard, null, buildupMaterialDict, responce.data);

				buildupMaterialDict.Clear();
				// The story popup is offered only when at least one cut-in movie was played.
				if (cutinMovieList.Count > 0) {
					chain.showStoryPopup(false, null);
				}
			});
		});
	}

	/// <summary>
	/// チェックボックスの表示関係
	/// </summary>
	/// <param name="is_enable"></param>
	public void setCheckBoxMC (bool is_enable) {
	}
}
