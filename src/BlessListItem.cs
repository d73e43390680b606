/*
 * Fills one list row's thumbnail and text slots from a JSON entry (sender's leader card, level,
 * name, comment, time) and keeps the entry in data.
 */
using UnityEngine;
using JSON;
using HTTP;

public class BlessListItem : MonoBehaviour {

	LWFParts           lwfParts; 
	
	public JsonParse data;
	
	void Awake () {	
		// Keeps an LWFParts already assigned, otherwise takes this object's; setScrollList needs
		// it set.
		lwfParts = lwfParts ?? this.gameObject.GetComponent<LWFParts>();
	}
	
	public void setScrollList(JsonParse item){
		MCard MC = MCard.Get(item["from_leadercard"]["card_id"].ToInt());
		lwfParts.SetTexture("0_itemImg", MC.GetThumbnailPath(ImageSize.Small, item["from_leadercard"]["rank_id"].ToInt()) ); 
		lwfParts.SetText("text_userLv_log", item["from_player_level"].ToString());
		lwfParts.SetText("text_username_log", item["from_player_name"].ToString());
		lwfParts.SetTextFitLineCount("text_comment_log", 2, item["comment"].ToString());
		lwfParts.SetText("text_date_log", item["created_at"].ToDateTime().formatTo("MM/dd HH:mm"));

		data = item;
	}
}
