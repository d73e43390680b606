/*
 * Fills one invite-candidate row with level, nickname, time since last login and card thumbnail,
 * and keeps the player's JSON.
 */
using UnityEngine;

public class GuildInviteList : MonoBehaviour {
	public LWFParts lwfParts;
	public JSON.JsonParse unregistedPlayer;

	void Awake(){
		if ( lwfParts == null ){
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	public void setItem( JSON.JsonParse data ){
		lwfParts.SetText("text_inviteLevel" , data["level"].ToInt());
		lwfParts.SetTextFit("text_inviteName", data["nickname"].ToString());
		lwfParts.SetText("text_inviteLastLogin" , FriendUtil.formatPastTime(data["lastlogin_seconds"].ToInt()));
		MPlayerCard card = new MPlayerCard( data["leadercard"]);
		lwfParts.SetTexture("0_cardThumbImg",card.GetThumbnailPath( ImageSize.Small ));
		// Kept so the invite and user-detail handlers can read player_id from the tapped row.
		unregistedPlayer = data;
	}
}
