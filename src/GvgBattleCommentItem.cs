/*
 * Fills one comment row with the player's nickname, the created_at time as hour:minutes, the
 * message fitted to two lines and the leader-card thumbnail.
 */
using UnityEngine;

public class GvgBattleCommentItem : MonoBehaviour
{
	public LWFParts _lwfParts = null;

	public void SetItem(JSON.JsonParse comment, GvgPlayerInfo player)
	{
		_lwfParts.SetTextFit("text_name", player.NickName);
		_lwfParts.SetText("text_date", comment["created_at"].ToDateTime().formatTo("H:mm"));
		_lwfParts.SetTextFitLineCount("text_comment", 2, comment["message"].ToString());
		_lwfParts.SetTexture("0_itemImg", player.ThumbnailImagePath);
	}
}
