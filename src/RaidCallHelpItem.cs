/*
 * Fills one rescue-list row from the player profile keyed by the row's player id, showing the
 * level, the nickname, and the leader card's medium thumbnail at its rank.
 */
using UnityEngine;
using LWF;

public class RaidCallHelpItem : MonoBehaviour
{
	private string player_id;
	private LWFParts lwfParts;

	private void Awake()
	{
		if(this.lwfParts == null) {
			this.lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}
	public void SetItem(JSON.JsonParse data, JSON.JsonParse playerList)
	{
		// Nothing is filled if the object has no LWFParts.
		if(this.lwfParts == null) {
			return;
		}
		// The row's JSON value is the player id, and its string form is the key into playerList.
		this.player_id = data.ToString();
		
		JSON.JsonParse player = playerList[this.player_id];
		MCard card = MCard.Get (player["leadercard"]["card_id"].ToInt ());
		this.lwfParts.SetText("text_memberLv", player["level"].ToString());
		this.lwfParts.SetTextFit("text_memberName", player["nickname"].ToString());
		this.lwfParts.SetTexture("0_itemImg", card.GetThumbnailPath (ImageSize.Medium, player["leadercard"]["rank_id"].ToInt ()), null);
	}
}
