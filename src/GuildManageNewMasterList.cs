/*
 * Fills one candidate row in the guild settings new-master list with a member's level, nickname
 * and leader card thumbnail. The full JSON record is kept in guildMember so a selected row can be
 * resolved back to that member.
 */
using UnityEngine;
using JSON;

// ギルド設定シーンの新会長リスト
public class GuildManageNewMasterList : MonoBehaviour {

	// LWFパーツ
	public LWFParts lwfParts = null;
	public JsonParse guildMember;

	// 初期化
	private void Awake() {
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	// レベル、名前、アセット設定
	public void setItem(JSON.JsonParse data) {
		
		// レベル
		lwfParts.SetText("text_newMasterLevel", data["level"].ToString());
		
		// 名前
		lwfParts.SetTextFit("text_newMasterName", data["nickname"].ToString());
		
		// メンバーアイコン
		MPlayerCard card = new MPlayerCard(data["leadercard"]);
		lwfParts.SetTexture("0_cardThumbImg", card.GetThumbnailPath(ImageSize.Small), null);

		guildMember = data;
	}
}
