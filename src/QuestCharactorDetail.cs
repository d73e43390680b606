/*
 * Fills a character profile popup for one character id. It hides both paging arrows, sets the
 * localized title and swaps the portrait, then copies profile fields from the character's Data and
 * Text into profLWF. The text dictionary is rebuilt on every call to SetData.
 */
using HTTP;
using Quest;
using UnityEngine;

public class QuestCharactorDetail : MonoBehaviour
{
	public LWFParts baseLWF;
	public LWFParts profLWF;
	public CharactorParts charactorImg;

	GetText textDict = null;

	public void SetData(int charactor_id)
	{
		textDict = new GetText("ui_quest_deckselect");

		// Each arrow may be absent from the movie, so it is hidden only when the lookup finds it.
		var container = baseLWF.lwfSearchMovieInstance ("arrowLeftContainer");
		if (!ReferenceEquals (container, null)) {
			container.SetVisible(false);
		}
		
		container = baseLWF.lwfSearchMovieInstance ("arrowRightContainer");
		if (!ReferenceEquals (container, null)) {
			container.SetVisible(false);
		}

		baseLWF.SetText("text_popUpTitle", textDict["CHARCTOR_POPUP_TITLE"].ToString());

		charactorImg.changeId(charactor_id.ToString(), true);
		 

		var charactor = MCharactor.Get(charactor_id);
			
		profLWF.SetText("text_name", charactor.Name);
		profLWF.SetText("text_hurigana", charactor.Data["ruby"].ToString());
		profLWF.SetText("text_cv", charactor.Data["cv"].ToString());
		profLWF.SetText("text_schoolName", charactor.Text["GROUP_NAME"]);
		profLWF.SetText("text_schoolYear", charactor.Text["CLASS_NAME"]);
		profLWF.SetText("text_studentNumber", charactor.Text["STUDENT_NUMBER"]);
		profLWF.SetText("text_birthday", charactor.Text["BIRTHDAY"]);
		profLWF.SetText("text_constellation", charactor.Text["CONSTELLATION"]);
		profLWF.SetText("text_blood", charactor.Text["BLOOD_TYPE"]);
		profLWF.SetText("text_graduate", charactor.Text["BIRTHPLACE_DETAIL"]);
		// Height, weight and three sizes share one field, joined by single spaces, and SetTextFit
		// is used so the combined text fits the field.
		profLWF.SetTextFit("text_size", charactor.Text["HEIGHT"]+" "+charactor.Text["WEIGHT"]+" "+charactor.Text["THREE_SIZE"]);
		profLWF.SetText("text_belong", charactor.Text["CLUB_CATEGORY"]);
		profLWF.SetText("text_interest", charactor.Data["hobby_text"].ToString());
		profLWF.SetText("text_favorite", charactor.Data["favorite_text"].ToString());
			
	}
}
