/*
 * Fills the AP-empty popup from current user data and handles its OK button. With at least one
 * unit in the wallet, OK posts a shop use request for item 1, refreshes the user and opens the
 * second popup; otherwise it switches to the shop scene. setItem must run before okCallBack, since
 * is_enable_healing is only set there and is false until then.
 */
using UnityEngine;
using System.Collections;
using HTTP;
using Quest;

public class QuestPopupApEmpty1 : MonoBehaviour {
	private LWFParts parts;
	private bool is_enable_healing;

	// Use this for initialization
	void Awake(){
		if (parts == null) {
			parts = this.gameObject.GetComponent<LWFParts> ();
		}
	}

	/// <summary>
	/// ポップアップのアイテム準備
	/// </summary>
	public void setItem(){
		GetText getText = new GetText("ui_quest_lesson");
		MUser mUser = MUser.Get();

		parts.SetText ("text_popUpTitle", getText["TITLE_RECOVERY_AP"].ToString());

		int wallet_value = mUser.Data["wallet"]["balance"].ToInt ();
		if (wallet_value >= 1) {
			is_enable_healing = true;
			parts.SetText ("text_comment", getText["MESSAGE_RECOVERY_AP"].ToString());
		} else {
			is_enable_healing = false;
			parts.SetText ("text_comment", getText["COIN_VALIDATION_FAILED"].ToString());
		}

		int ap = mUser.Data["activity_point"].ToInt ();
		int max_ap = mUser.Data["max_activity_point"].ToInt ();

		parts.SetText ("text_recoveryAPNum", ap + "/" + max_ap);
		parts.SetBar ("APGauge", ap, max_ap);
		parts.SetText ("text_recoveryAPCurrency", getText["LABEL_STONE"].Trans( new Hashtable(){
			{ "value", wallet_value },
		}));

		int recovery_per_seconds = mUser.Data["activity_point_per_seconds"].ToInt();              // 一人当たり　XXX分で回復
		System.DateTime dt = System.DateTime.Now;
		// Full-recovery estimate in local time: e.g. ap 3 of 10 at 60 seconds per point is 420
		// seconds after now.
		dt = dt.AddSeconds((max_ap-ap) * recovery_per_seconds);
		parts.SetText ("text_recoveryTime", getText["MESSAGE_RECOVERY_PLAN_TIME"].Trans( new Hashtable(){
			{ "recovey_time", recovery_per_seconds },
			{ "datetime", dt.ToString("MM/dd H:mm:ss") },
		}));
	}

	// OKボタンを押した時の処理
	public void okCallBack(){
		if (is_enable_healing) {
			RequestMessage request = RequestManager.API.post( "/api/shop/use/" );
			request.SetData( "item_id", 1 );
			request.Send(
				delegate(ResponseMessage response) {
					//APを回復したからAPポップアップでAPの受け渡し　回復結果ポップアップを表示させたい
					MUser.Get().Update(delegate () {
						// Opened only after the user refresh finishes, so its setItem reads
						// updated AP and wallet values.
						var popup = PopupManager.instance.show("Popup.PopUpApEmpty2", null);
						QuestPopupApEmpty2 script = popup.gameObject.GetComponentInChildren<QuestPopupApEmpty2> ();
						if (script != null) {
							script.setItem ();
						}
					});
				},
				delegate(ResponseMessage response) {
					//チェックに失敗した
					GetText getText = new GetText("ui_quest_lesson");
					PopupManager.instance.showErrorPopup(getText["MESSAGE_AP_FAIL_RESULT"].ToString());
				}
			);
		} else {
			Singleton<SceneManager>.instance.changeScene("shop", null, true);
		}
	}
}
