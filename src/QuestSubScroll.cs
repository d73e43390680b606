/*
 * Fills the sub-quest scroll with one row per JSON quest, choosing the row prefab from the quest
 * type. setScroll turns off scroll input, slides the first four rows in, and counts those tweens
 * in m_nAnimationTaskCount. Each tween's completion calls FinishedScrollPartsItemAnimation, which
 * turns input back on and clears is_animetion once the count reaches zero. ResetScroll stops the
 * tweens and turns input on at once, and SetData fills rows the same way with no animation and no
 * input change.
 */
using UnityEngine;
using System.Collections.Generic;
using Quest;

public class QuestSubScroll : MonoBehaviour 
{
	public GameObject normalQuestList;
	public GameObject eventQuestList;
	public GameObject dailyQuestList;
	public GameObject timeQuestList;

	/// <summary>
	/// Number of slide-in tweens still running. Input comes back when this drops to zero.
	/// </summary>
	private int m_nAnimationTaskCount;

	/// <summary>
	/// True while the slide-in tweens started by setScroll are running.
	/// </summary>
	public bool is_animetion = false;

	public void setScroll (JSON.JsonParse data, int subListType)
	{
		GameObject prefab = null;
		// A type outside the four cases leaves prefab null.
		switch(subListType){
		case (int)QuestType.NormalQuest:
			prefab = normalQuestList;
			break;
		case (int)QuestType.EventQuest:
			prefab = eventQuestList;
			break;
		case (int)QuestType.DailyQuest:
			prefab = dailyQuestList;
			break;
		case (int)QuestType.TimeQuest:
			prefab = timeQuestList;
			break;
		}
		gameObject.GetComponent<VScrollParts>().itemPrefab = prefab;
		// Scrolling input stays off while rows slide in; FinishedScrollPartsItemAnimation,
		// ResetScroll, or this method itself when no row slides in, turns it back on.
		gameObject.GetComponent<VScrollParts>().removeListener();

		int delayCount = 0;
		this.is_animetion = true;
		ScrollParts.setScroll<JSON.JsonParse>(
			this.gameObject,
			data.ToArray(),
			(j, parts) => {
                // クエストマスターデータを取得
				QuestManager.QuestMasterData questMaster = QuestManager.instance.GetQuestMasterData(j["quest_type"].ToInt(),j["quest_id"].ToInt());

				// スクロール時に出すアニメーションのタスク数を増やして
				// 出力を遅延
				if(delayCount<4) {
					m_nAnimationTaskCount++;
					iTween tween = iTween.MoveFrom((parts.gameObject), iTween.Hash("easetype", "easeInQuad",
					                                                      "x", -1080,
					                                                      "time", 0.2f,
					                                                      "oncomplete", "FinishedScrollPartsItemAnimation",
					                                                      "oncompletetarget", this.gameObject,
					                                                      "delay", 0.1f*(delayCount++)+0.2f));
				}

				LWFParts quest_parts = (parts.gameObject).GetComponent<LWFParts>();

				LWF.Movie messageMC = quest_parts.lwfSearchMovieInstance("noticeIconMC");	// NEW
				LWF.Movie subjectMC = quest_parts.lwfSearchMovieInstance("subjectIconMC");	// レンそう
				LWF.Movie upDownMC = quest_parts.lwfSearchMovieInstance("upDownIconMC");	// ピック時

				quest_parts.lwfObject.SetText ("text_name", questMaster.name);
				// index is zero-based, so an index of 0 shows as 1/9.
				quest_parts.SetText ("text_hour",(j["index"].ToInt() + 1).ToString()+"/9");

				if(subjectMC!=null) subjectMC.GotoAndStop((int)questMaster.subject_id);

				MCharactor chara = MCharactor.Get(questMaster.charactor_id);
				if (upDownMC != null) {
					// The mark shows up when the quest's subject is the character's good subject,
					// down when it is the bad one, and normal otherwise.
					if (chara.Data ["good_subject_id"].ToInt () == questMaster.subject_id) {
						upDownMC.GotoAndStop ("up");
					} else if (chara.Data ["bad_subject_id"].ToInt () == questMaster.subject_id) {
						upDownMC.GotoAndStop ("down");
					} else {
						upDownMC.GotoAndStop ("normal");
					}
				}
				LWF.Movie elementMarkMC = quest_parts.lwfSearchMovieInstance("attributeMarkMC");
				if(elementMarkMC!=null) elementMarkMC.GotoAndStop(chara.Data["element_id"].ToInt());

				if(j["is_new"].ToBoolean()){
					messageMC.GotoAndStop ("new");
				}

				LWF.Movie timezoneAsaMC = quest_parts.lwfSearchMovieInstance("timezoneAsaIconMC");
				if(timezoneAsaMC !=null ){
					// Each time-slot icon uses frame 2 once its clear count is above zero, and
					// frame 1 before that.
					if(j["clear_count"].ToInt()>0)
						timezoneAsaMC.GotoAndStop(2);
					else
						timezoneAsaMC.GotoAndStop(1);
				}
				LWF.Movie timezoneHiruMC = quest_parts.lwfSearchMovieInstance("timezoneHiruIconMC");
				if(timezoneHiruMC!=null)
				{
					if(j["clear_count_noon"].ToInt()>0)
						timezoneHiruMC.GotoAndStop(2);
					else
						timezoneHiruMC.GotoAndStop(1);
				}

				LWF.Movie timezoneYugataMC = quest_parts.lwfSearchMovieInstance("timezoneYugataIconMC");
				if(timezoneYugataMC!=null)
				{
					if(j["clear_count_evening"].ToInt()>0)
						timezoneYugataMC.GotoAndStop(2);
					else
						timezoneYugataMC.GotoAndStop(1);
				}
				// The clear mark replaces the new mark only when all three time slots have been
				// cleared.
				if (j["clear_count"].ToInt() > 0 && j["clear_count_noon"].ToInt() > 0 && j["clear_count_evening"].ToInt() > 0) {
					messageMC.GotoAndStop("clear");
				}
				
				(parts.gameObject).GetComponent<QuestSubList>().questData = j;
			});
		if(delayCount == 0) {
			gameObject.GetComponent<VScrollParts>().setListener();
			this.is_animetion = false;
		}
	}
	/// <summary>
	/// Fills rows the same way as setScroll, but the rows appear in place and the scroll listener
	/// is left as it is.
	/// </summary>
	public void SetData(JSON.JsonParse data, int subListType){
		ScrollParts.setScroll<JSON.JsonParse>(
			this.gameObject,
			data.ToArray(),
			(j, parts) => {
				// クエストマスターデータを取得
				QuestManager.QuestMasterData questMaster = QuestManager.instance.GetQuestMasterData (j ["quest_type"].ToInt (), j ["quest_id"].ToInt ());

				LWFParts quest_parts = (parts.gameObject).GetComponent<LWFParts> ();

				LWF.Movie messageMC = quest_parts.lwfSearchMovieInstance ("noticeIconMC");	// NEW
				LWF.Movie subjectMC = quest_parts.lwfSearchMovieInstance ("subjectIconMC");	// レンそう
				LWF.Movie upDownMC = quest_parts.lwfSearchMovieInstance ("upDownIconMC");	// ピック時

				quest_parts.lwfObject.SetText ("text_name", questMaster.name);
				quest_parts.SetText ("text_hour", (j ["index"].ToInt () + 1).ToString () + "/9");

				if (subjectMC != null ) subjectMC.GotoAndStop ((int)questMaster.subject_id);

				MCharactor chara = MCharactor.Get (questMaster.charactor_id);
				if (upDownMC != null) {
					if (chara.Data ["good_subject_id"].ToInt () == questMaster.subject_id) {
						upDownMC.GotoAndStop ("up");
					} else if (chara.Data ["bad_subject_id"].ToInt () == questMaster.subject_id) {
						upDownMC.GotoAndStop ("down");
					} else {
						upDownMC.GotoAndStop ("normal");
					}
				}
				LWF.Movie elementMarkMC = quest_parts.lwfSearchMovieInstance("attributeMarkMC");
				if (elementMarkMC != null) elementMarkMC.GotoAndStop (chara.Data ["element_id"].ToInt ());

				LWF.Movie timezoneAsaMC = quest_parts.lwfSearchMovieInstance("timezoneAsaIconMC");
				if(timezoneAsaMC !=null ){

					if(j["clear_count"].ToInt()>0)
						timezoneAsaMC.GotoAndStop(2);
					else
						timezoneAsaMC.GotoAndStop(1);
				}
				LWF.Movie timezoneHiruMC = quest_parts.lwfSearchMovieInstance("timezoneHiruIconMC");
				if(timezoneHiruMC!=null)
				{
					if(j["clear_count_noon"].ToInt()>0)
						timezoneHiruMC.GotoAndStop(2);
					else
						timezoneHiruMC.GotoAndStop(1);
				}

				LWF.Movie timezoneYugataMC = quest_parts.lwfSearchMovieInstance("timezoneYugataIconMC");
				if(timezoneYugataMC!=null)
				{
					if(j["clear_count_evening"].ToInt()>0)
						timezoneYugataMC.GotoAndStop(2);
					else
						timezoneYugataMC.GotoAndStop(1);
				}
				
				if (j ["is_new"].ToBoolean ()) {
					messageMC.GotoAndStop ("new");
				}
				if (j ["clear_count"].ToInt () > 0 && j ["clear_count_noon"].ToInt () > 0 && j["clear_count_evening"].ToInt () > 0) {
					messageMC.GotoAndStop ("clear");
				}

				(parts.gameObject).GetComponent<QuestSubList>().questData = j;
			});
	}

	public void ResetScroll()
	{
		List<UIParts> parts = this.gameObject.GetComponent<ScrollParts>().getUIPartsList();
		foreach(UIParts p in parts){
			// A stopped tween never reaches its oncomplete callback, so the counter is zeroed and
			// input is turned back on here.
			iTween.Stop(p.gameObject);
		}
		this.m_nAnimationTaskCount = 0;
		gameObject.GetComponent<VScrollParts>().setListener();
	}

	public void FinishedScrollPartsItemAnimation()
	{
		this.m_nAnimationTaskCount--;
		// Testing with <= 0 keeps input on even if a callback arrives after ResetScroll has
		// already zeroed the count.
		if(this.m_nAnimationTaskCount <= 0) {
			gameObject.GetComponent<VScrollParts>().setListener();
			this.is_animetion = false;
		}
	}
}
