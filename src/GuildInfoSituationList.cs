/*
 * Fills one row of the guild situation list with an entry's message and its created_at time,
 * parsed by Utils.DateTime and shown through formatTo.
 */
using UnityEngine;
using Utils;
using JSON;

// ギルド状況シーンのメンバーリスト
public class GuildInfoSituationList : MonoBehaviour {

	// LWFパーツ
	public LWFParts lwfParts = null;

	// 初期化
	private void Awake() {
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}
    
	// コメント・日時設定
	public void setItem(JSON.JsonParse data) {

		// コメント
		lwfParts.SetText("text_info", data["message"].ToString());
		
		// 日時
		Utils.DateTime time =  new Utils.DateTime(data["created_at"].ToString()) ;
		lwfParts.SetText("text_date", time.formatTo());
	}
}
