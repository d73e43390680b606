/*
 * Fills the popup shown after a successful AP recovery with the current AP, gauge and wallet
 * balance; QuestPopupApEmpty1 calls setItem once the user data has been refreshed.
 */
using UnityEngine;
using System.Collections;
using HTTP;
using Quest;

public class QuestPopupApEmpty2 : MonoBehaviour {
	private LWFParts parts;

	// Use this for initialization
	void Awake(){
		if (parts == null) {
			parts = this.gameObject.GetComponent<LWFParts> ();
		}
	}
	
	public void setItem(){
		GetText getText = new GetText("ui_quest_lesson");
		MUser mUser = MUser.Get();

		int wallet_value = mUser.Data["wallet"]["balance"].ToInt ();
		parts.SetText ("text_comment", getText["MESSAGE_RECOVERY_AP_OK"].ToString());
		parts.SetText ("text_recoveryAPNum", mUser.Data["activity_point"].ToInt() + "/" + mUser.Data["max_activity_point"].ToInt());
		parts.SetBar ("APGauge", mUser.Data["activity_point"].ToInt(), mUser.Data["max_activity_point"].ToInt());
		parts.SetText ("text_recoveryAPCurrency", getText["LABEL_STONE"].Trans( new Hashtable(){
			{ "value", wallet_value },
		}));
	}
}
