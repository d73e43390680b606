/*
 * Fills the stop popup's texts and textures from QuestManager for the subject slot at the given
 * zero-based index.
 */
using UnityEngine;
using System.Collections;

public class QuestPopup_Stop : MonoBehaviour {

	public LWFParts lwfParts;
	
	public void SetItem(int index)
	{
		Quest.QuestManager qm = Singleton<Quest.QuestManager>.instance;
		GetText text = new GetText("ui_quest_stop_popup");
		
		lwfParts.SetText("text_title", text["TITLE"].ToString());
		lwfParts.SetText("text_name", qm.ThemeCharactor.Charactor.Name);
		lwfParts.SetText("text_course", qm.GetQuestName());
		
		// The same subject id drives the master data lookup and the image path; index 0 is shown
		// as hour 1.
		int sid = qm.GetQuestSubjectListID(index);
		JSON.JsonParse jsonMSubject = MasterData.Get("charactor.subject", sid);
		
		lwfParts.SetText("text_period_subject", text["SUBJECT"].Trans(
			new System.Collections.Hashtable{
				{"hour", index+1},
				{"subject", jsonMSubject["name"].ToString()}
			}
		));
		
		lwfParts.SetTexture("0_charaIconImg", qm.ThemeCharactor.Charactor.GetThumbnailPath(ImageSize.Medium));
		lwfParts.SetTexture("0_kamokuImg", "Images/Subject/Medium/" + sid);
	}
}
