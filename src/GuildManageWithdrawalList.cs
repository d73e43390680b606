/*
 * Fills one scroll row from a player's JSON with the level, the fitted nickname, the leader card's
 * small thumbnail and the last login time, then keeps that JSON in player.
 */
using JSON;
using UnityEngine;

public class GuildManageWithdrawalList : MonoBehaviour
{
	public LWFParts lwfParts;
	public JsonParse player;

	private void Awake()
	{
		if (lwfParts == null)
		{
			lwfParts = base.gameObject.GetComponent<LWFParts>();
		}
	}

	public void setItem(JsonParse data)
	{
		lwfParts.SetText("text_forceWithdrawalLevel", data["level"].ToString());
		lwfParts.SetTextFit("text_forceWithdrawalName", data["nickname"].ToString());
		
		MPlayerCard list = new MPlayerCard(data["leadercard"]);
		lwfParts.SetTexture(
			"0_cardThumbImg",
			list.GetThumbnailPath(ImageSize.Small));

		// lastlogin_seconds is read as an int and turned into display text by
		// FriendUtil.formatPastTime.
		lwfParts.SetText(
			"text_lastLogin",
			FriendUtil.formatPastTime(data["lastlogin_seconds"].ToInt()));
		player = data;
	}
}
