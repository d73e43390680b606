/*
 * Fills one row of the member list used for guild join conditions in guild settings, showing the
 * level, nickname and leader card thumbnail from a member's JSON record. setItem stores the record
 * in player so the chosen row can be traced back to its member.
 */
using UnityEngine;
using JSON;

// ギルド設定シーンの加入条件用のメンバー一覧
public class GuildManageGreementList : MonoBehaviour {

	// LWFパーツ
	public LWFParts lwfParts = null;
    public JsonParse player;

	// 初期化
	private void Awake() {
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	// レベル、名前、アセット設定
	public void setItem(JSON.JsonParse data) {
		
		// レベル
		lwfParts.SetText("text_agreementLevel", data["level"].ToString());
		
		// 名前
		lwfParts.SetTextFit("text_agreementName", data["nickname"].ToString());
		
		// メンバーアイコン
		MPlayerCard card = new MPlayerCard(data["leadercard"]);
		lwfParts.SetTexture("0_cardThumbImg", card.GetThumbnailPath(ImageSize.Small), null);

        player = data;
	}
}
