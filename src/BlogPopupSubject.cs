/*
 * Fills a popup with one character's nine subject scores and three bonus percentages. The player
 * can cycle the score view between a bar chart, a radar chart and a text list. setItem stores the
 * character and builds subjectList, then switchChart draws whichever view chartIndex selects.
 * e_switchBT advances chartIndex and redraws. setItem does not reset chartIndex, so the next
 * character opens in the view last chosen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LWF;
using JSON;
public class BlogPopupSubject : MonoBehaviour , UIReceiver
{
	private const string IMAGE_PATH_SUBJECT_SMALL = "Images/Subject/Small/";

	public RaiderChart raiderChart;
	public GameObject raiderChartObj;

	LWFParts lwfParts;
	JsonParse m_uiTexts;

	int chartIndex;
	List<float> subjectList;
	PlayerCharactor playerCharactor;

	public void UIReceiverReset()
	{
	}
	
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	void Awake()
	{
		if (lwfParts == null)
		{
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
		if (m_uiTexts == null)
		{
			m_uiTexts = MasterData.GetAll ("ui.ui_blog");
		}
	}

	/// <summary>
	/// Must run after Awake, which sets lwfParts and m_uiTexts. It must also run before any switch,
	/// because the chart methods read playerCharactor and subjectList.
	/// </summary>
	public void setItem(PlayerCharactor charactor)
	{
		playerCharactor = charactor;
		string score_label = m_uiTexts ["LABEL_SCORE"].Trans(new Hashtable(){ {"name", charactor.Charactor.Name}});
		lwfParts.SetText ("text_popUpTitle", score_label);
		lwfParts.SetText ("text_charaName" , charactor.Charactor.Name);
		lwfParts.SetTexture ("0_studentImg" , charactor.Charactor.GetThumbnailPath(ImageSize.Small),null);

		string schoolFlag = string.Empty;
		// group_id values 1 to 7 each pick a school icon frame label.
		switch (charactor.Charactor.Data ["group_id"].ToInt ()) {
		case 1:		schoolFlag = "tubaki"; 	break;
		case 2:		schoolFlag = "yuri"; break;
		case 3:		schoolFlag = "sakura"; break;
		case 4:		schoolFlag = "kotyoran"; break;
		case 5:		schoolFlag = "rozario"; break;
		case 6:		schoolFlag = "kikyou"; break;
		case 7:		schoolFlag = "himawari"; break;
		default:
			break;
		}
		lwfParts.lwfSearchMovieInstance ("schoolIconMC").GotoAndStop (schoolFlag);
		// element_id names the frame directly, so element_id 2 gives "gakunen2".
		string gakunenFlag = "gakunen" + charactor.Charactor.Data["element_id"].ToString();
		lwfParts.lwfSearchMovieInstance ("attributeMarkMC").GotoAndStop (gakunenFlag);

		lwfParts.SetTexture("_goodSubjectIcon" , IMAGE_PATH_SUBJECT_SMALL + charactor.Charactor.Data["good_subject_id"].ToString() ,null);
		lwfParts.SetTexture("_badSubjectIcon"  , IMAGE_PATH_SUBJECT_SMALL + charactor.Charactor.Data["bad_subject_id"].ToString() ,null);

		lwfParts.SetText ("text_criticalSubject"  , charactor.Charactor.Text ["GOOD_SUBJECT"]);
		lwfParts.SetText ("text_weakSubject" , charactor.Charactor.Text ["BAD_SUBJECT"]);
		subjectList = new List<float> ();
		// index runs from 1 to 9, so the keys are subject_01 through subject_09, stored in that
		// order as floats.
		for(int i=0 ; i < 9;i ++){
			int index = i+1;
			subjectList.Add(charactor.Data["subject_0" + index].ToFloat ());
		}
		float knowldge_bonus = charactor.Data["subject_bonus_percentage_int"].ToFloat ();
		float sports_bonus = charactor.Data["subject_bonus_percentage_vit"].ToFloat ();
		float kansei_bonus = charactor.Data["subject_bonus_percentage_chr"].ToFloat ();
		
		// Percentages print with two decimals, so 12.5 shows as "12.50%".
		lwfParts.SetText ("text_sportsNum" , sports_bonus.ToString("0.00")+"%");
		lwfParts.SetText ("text_knowledgeNum" , knowldge_bonus.ToString("0.00")+"%");
		lwfParts.SetText ("text_senseNum" , kansei_bonus.ToString("0.00")+"%");
		switchChart(); 

	}
	private void setBarChart()
	{
		for(int i=0 ; i < 9;i ++){
			int index = i + 1;
			// Scores are read again as ints and scaled against 1000. A score of 1000 or more
			// switches the bar to its max frame, and ForceExec is then run on the LWF.
			var value = playerCharactor.Data["subject_0" + index].ToInt();
			int maxValue = 1000;
			Movie mc = lwfParts.lwfSearchMovieInstance("bar" + index + "MC");
			if(value < maxValue){
				mc.GotoAndStop("normal");
				lwfParts.SetBar("bar" + index + "MC",value,maxValue);
			}else{
				mc.GotoAndStop("max");
				lwfParts.SetBar("bar" + index + "MC",value,maxValue);
				lwfParts.lwfObject.lwf.ForceExec();
			}
		}
	}

	private void setStringChart()
	{
		var maxValue = 100;
		lwfParts.SetText ("text_JapaneseNum" ,getSubjectValue(subjectList[0])+"/"+maxValue);
		lwfParts.SetText ("text_MathematicsNum" ,getSubjectValue(subjectList[1]) +"/"+maxValue);
		lwfParts.SetText ("text_EnglishNum" ,getSubjectValue(subjectList[2]) +"/"+maxValue);
		lwfParts.SetText ("text_ScienceNum" ,getSubjectValue(subjectList[3]) +"/"+maxValue);
		lwfParts.SetText ("text_SocialStudiesNum" ,getSubjectValue(subjectList[4]) +"/"+maxValue);
		lwfParts.SetText ("text_PHENum" ,getSubjectValue(subjectList[5]) +"/"+maxValue);
		lwfParts.SetText ("text_HomeEconomicsNum" ,getSubjectValue(subjectList[6]) +"/"+maxValue);
		lwfParts.SetText ("text_ArtNum" ,getSubjectValue(subjectList[7]) +"/"+maxValue);
		lwfParts.SetText ("text_MusicNum" ,getSubjectValue(subjectList[8]) +"/"+maxValue);
	}

	private string getSubjectValue(float value)
	{
		// Scores are shown on a 100 scale with at most one decimal: 875 gives "87.5/100" and 1000
		// gives "100/100".
		return (value/10).ToString("0.#");
	}

	private void switchChart()
	{
		// The remainder cycles the views: 0 is the bar chart, 1 the radar and 2 the text list. For
		// example, chartIndex 4 gives 1, the radar.
		int chartType = chartIndex % 3;
		Movie barGrafMovie = lwfParts.lwfSearchMovieInstance("barGrafMC");
		switch(chartType){
			case 0:
				barGrafMovie.SetVisible(true);
				barGrafMovie.GotoAndStop("barGraf");
				setBarChart();
				raiderChartObj.SetActive(false);
				break;
			case 1:
				barGrafMovie.SetVisible(false);
				raiderChartObj.SetActive(true);
				// The radar plots the raw subjectList against a maximum of 1000. Its two colours
				// differ only in alpha, 0.7 and 1.
				raiderChart.SetRaiderChart(subjectList ,1000f, new Color(0.06f,0.82f,1f ,0.7f) , new Color(0.06f,0.82f,1f ,1f));				break;
			case 2:
				raiderChartObj.SetActive(false);
				barGrafMovie.SetVisible(true);
				barGrafMovie.GotoAndStop("stringGraf");
				setStringChart();
				break;
		}
	}

	private void e_switchBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton(); 
		chartIndex ++;
		switchChart();
	}
}
