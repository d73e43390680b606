/*
 * Fills one scroll row from a member's JSON with the level, the fitted nickname and the leader
 * card's small thumbnail, then keeps that JSON in guildMember; Awake uses this object's LWFParts
 * when none is assigned.
 */
using JSON;
using UnityEngine;

public class GuildManageViceRemovalList : MonoBehaviour
{
	public LWFParts lwfParts;
	public JsonParse guildMember;

	private void Awake()
	{
		if (lwfParts == null)
		{
			lwfParts = base.gameObject.GetComponent<LWFParts>();
		}
	}

	public void setItem(JsonParse data)
	{
		lwfParts.SetText("text_viceRemovalListLevel", data["level"].ToString());
		lwfParts.SetTextFit("text_viceRemovalListName", data["nickname"].ToString());
		
		MPlayerCard list = new MPlayerCard(data["leadercard"]);
		lwfParts.SetTexture(
			"0_cardThumbImg",
			list.GetThumbnailPath(ImageSize.Small));
		
		guildMember = data;
	}
}
