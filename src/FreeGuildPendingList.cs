/*
 * Fills one row of the pending join-request list from a server JSON record and keeps that record
 * in pendingGuild, where the scene's visit and cancel handlers read the guild id back from the
 * row.
 */
using UnityEngine;
using JSON;

public class FreeGuildPendingList : MonoBehaviour
{
	public LWFParts lwfParts;
	public JSON.JsonParse pendingGuild;
	private GetText _unitDict;

	private void Awake()
	{
		// lwfParts may be set in the inspector; only when it is left empty is the component on the
		// same object used.
		if (lwfParts == null)
		{
			lwfParts = gameObject.GetComponent<LWFParts>();
		}

		_unitDict = new GetText("label_unit");
	}

	public FreeGuildPendingList()
	{
		
	}

	// Methods
	public void setItem(JsonParse data)
	{
		lwfParts.SetTextFit("text_guildName", data["guild"]["name"].ToString());
		lwfParts.SetTextFit("text_guildMaster", data["guild_master"].ToString());
		lwfParts.SetText("text_guildLevel", data["guild"]["level"].ToString());
		// The member count shows as current/limit plus the unit label, so counts of 5 and 30 give
		// "5/30" followed by that label.
		lwfParts.SetText("text_guildMember", data["guild_member_count"].ToString() + "/" + data["guild"]["limit_member_count"].ToString() + _unitDict["UNIT_HUMAN"].ToString());
		lwfParts.SetText("text_guildComment", data["guild"]["comment"].ToString());
		// Each icon's frame is looked up in a GuildConst table keyed by the guild's setting.
		lwfParts.lwfSearchMovieInstance("iconTraditionMC").GotoAndStop(GuildConst.ACTIVITY_DICT[data["guild"]["activities"].ToInt()]);
		lwfParts.lwfSearchMovieInstance("iconTraditionBeginnerMC").GotoAndStop(GuildConst.BEGINNER_DICT[data["guild"]["beginner"].ToBoolean()]);
		lwfParts.lwfSearchMovieInstance("iconPlayGvgMC").GotoAndStop(GuildConst.GVG_ACTIVITY_DICT[data["guild"]["gvg_activity"].ToInt()]);
		lwfParts.lwfSearchMovieInstance("iconAutoAcceptMC").GotoAndStop(GuildConst.AUTO_APPROVE_DICT[data["guild"]["is_auto_approve"].ToBoolean()]);

		MPlayerCard playerCard = new MPlayerCard(data["guild_master_leadercard"]);
		lwfParts.SetTexture("0_guildImg", playerCard.GetThumbnailPath(ImageSize.Small), null);
		pendingGuild = data;

	}
}
