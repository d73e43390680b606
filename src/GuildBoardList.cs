/*
 * Fills one bulletin-board row from a post's JSON: nickname, formatted creation date, message
 * fitted to three lines and the leader card thumbnail. It keeps the post in board so row events
 * can read it back. The delete icon shows for the viewer's own enabled posts, or for any enabled
 * post when the viewer is master or sub-master.
 */
using UnityEngine;

public class GuildBoardList : MonoBehaviour {
	public LWFParts lwfParts;
	public JSON.JsonParse board;

	void Awake(){
		if ( lwfParts == null ){
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	public void setItem( JSON.JsonParse data, GuildRole role ){
		// The icon starts hidden, so it stays off unless one of the two checks below turns it on.
		lwfParts.lwfSearchMovieInstance("dustBoxMC").SetVisible(false);
		if ( data["is_mine"].ToBoolean() && data["enable"].ToBoolean()) {
			lwfParts.lwfSearchMovieInstance("dustBoxMC").SetVisible(true);
		}
		GuildRole st = new GuildRole(data["role"].ToInt());
		if ( role.isMaster() || role.isSubMaster() ) {
			if ( data["enable"].ToBoolean() ) {
				lwfParts.lwfSearchMovieInstance("dustBoxMC").SetVisible(true);
			}
		}
		lwfParts.SetTextFit("text_boardName", data["nickname"].ToString());
		Utils.DateTime boardDate = new Utils.DateTime(data["created_at"].ToString());
		lwfParts.SetText("text_boardDate" , boardDate.formatTo());
		lwfParts.SetTextFitLineCount("text_boardComment" , 3 , data["message"].ToString());
		MPlayerCard card = new MPlayerCard(data["leadercard"]);
		lwfParts.SetTexture("0_cardThumbImg",card.GetThumbnailPath(  ImageSize.Small ));
		this.board = data;
	}
}
