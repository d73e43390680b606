/*
 * Fills one log row from a JSON entry with the leader-card thumbnail, player level, name, comment
 * and formatted date. It hides the profile and greet buttons when the sender id equals the given
 * player id, then keeps the entry in data.
 */
using System;
using JSON;
using UnityEngine;

public class OthersList : MonoBehaviour
{
	private LWFParts lwfParts;
	public JsonParse data;

	// Use this for initialization
	void Awake()
	{
		lwfParts = lwfParts ?? gameObject.GetComponent<LWFParts>();
	}

	public void setScrollList(JsonParse item, string myPlayerId)
	{
		var mcard = MCard.Get(item["from_leadercard"]["card_id"].ToInt());
		lwfParts.SetTexture("0_itemImg", mcard.GetThumbnailPath(ImageSize.Small, item["from_leadercard"]["rank_id"].ToInt()));
		lwfParts.SetText("text_userLv_log", item["from_player_level"].ToString());
		lwfParts.SetText("text_username_log", item["from_player_name"].ToString());
		lwfParts.SetText("text_comment_log", item["comment"].ToString());
		lwfParts.SetText("text_date_log", item["created_at"].ToDateTime().formatTo());

		// Both branches set visibility explicitly, so a row filled again with another entry never
		// keeps the previous state.
		if (System.String.Equals(item["from_player_id"].ToString(), myPlayerId))
		{
			lwfParts.lwfSearchMovieInstance("log_profileBtnMC").SetVisible(false);
			lwfParts.lwfSearchMovieInstance("log_greetBtnMC").SetVisible(false);
		}
		else
		{
			lwfParts.lwfSearchMovieInstance("log_profileBtnMC").SetVisible(true);
			lwfParts.lwfSearchMovieInstance("log_greetBtnMC").SetVisible(true);
		}

		data = item;
	}
}
