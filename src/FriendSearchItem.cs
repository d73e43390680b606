/*
 * Fills one row of the friend search list from a player's JSON: the leader card's small thumbnail
 * at its rank, the level, nickname, friend count against the maximum, and time since the last
 * login.
 */
using UnityEngine;

/// <summary>
/// フレンド一覧の検索タブのアイテム
/// </summary>
public class FriendSearchItem : MonoBehaviour
{
	// 表示しているプレイヤー（申請やプロフィール表示で使う）
	public JSON.JsonParse data;
	private LWFParts lwfParts;

	void Awake()
	{
		lwfParts = this.gameObject.GetComponent<LWFParts>();
	}

	public void setItem(JSON.JsonParse item)
	{
		data = item;

		// リーダーカードの画像
		JSON.JsonParse leader = item["leadercard"];
		MCard card = MCard.Get(leader["card_id"].ToInt());
		lwfParts.SetTexture("0_itemImg", card.GetThumbnailPath(ImageSize.Small, leader["rank_id"].ToInt()), null);

		string unit = new GetText("label_unit")["UNIT_HUMAN"].ToString();
		lwfParts.SetText("text_userLv_search", item["level"].ToString());
		lwfParts.SetTextFit("text_username_search", item["nickname"].ToString());
		// For example, friend_count 12 and friend_max 30 show as "12/30" followed by the unit text
		// from label_unit.
		lwfParts.SetTextFit("text_himetomoNum_search", item["friend_count"].ToString() + "/" + item["friend_max"].ToString() + unit);
		lwfParts.SetText("text_hour_search", FriendUtil.formatPastTime(item["lastlogin_seconds"].ToInt()));
	}
}
