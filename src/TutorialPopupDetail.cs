/*
 * Shows a character's profile in the detail popup: SetCharactor stops the popup movie on the given
 * frame index, looks the character up by id, and writes its voice actor, school, class, student
 * number, birthday, sign, blood type, birthplace, measurements, club, hobby and favorite text into
 * named text fields.
 */
using UnityEngine;

public class TutorialPopupDetail : MonoBehaviour
{
	private LWFParts lwfParts;

	private void Awake()
	{
		lwfParts = lwfParts ?? ((Component)this).gameObject.GetComponent<LWFParts>();
	}

	public void SetCharactor(int index, int charactor_id)
	{
		lwfParts.lwfSearchMovieInstance("popupDetailMC").GotoAndStop(index);
		MCharactor mCharactor = MCharactor.Get(charactor_id);
		lwfParts.SetText("text_cv", mCharactor.Data["cv"].ToString());
		lwfParts.SetText("text_schoolName", mCharactor.Text["GROUP_NAME"]);
		lwfParts.SetText("text_schoolYear", mCharactor.Text["CLASS_NAME"]);
		lwfParts.SetText("text_studentNumber", mCharactor.Text["STUDENT_NUMBER"]);
		lwfParts.SetText("text_birthday", mCharactor.Text["BIRTHDAY"]);
		lwfParts.SetText("text_constellation", mCharactor.Text["CONSTELLATION"]);
		lwfParts.SetText("text_blood", mCharactor.Text["BLOOD_TYPE"]);
		lwfParts.SetText("text_graduate", mCharactor.Text["BIRTHPLACE_DETAIL"]);
		// Height, weight and three sizes share one field, joined by single spaces.
		lwfParts.SetText("text_size", mCharactor.Text["HEIGHT"] + " " + mCharactor.Text["WEIGHT"] + " " + mCharactor.Text["THREE_SIZE"]);
		lwfParts.SetText("text_belong", mCharactor.Text["CLUB_CATEGORY"]);
		lwfParts.SetText("text_interest", mCharactor.Data["hobby_text"].ToString());
		lwfParts.SetText("text_favorite", mCharactor.Data["favorite_text"].ToString());
	}
}
