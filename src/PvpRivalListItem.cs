/*
 * Fills one row of the PVP rival list with the opponent's level, nickname, a win/loss record built
 * from the ui_pvp RECORD template, the pt frame and the leader card thumbnail, and keeps the row's
 * raw JsonParse in jsonData.
 */
using UnityEngine;
using System.Collections;

using JSON;

/// <summary>
/// PVPランキングアイテムスクリプト
/// </summary>
public class PvpRivalListItem : MonoBehaviour
{
	private LWFParts lwfParts;
	public JsonParse jsonData;

	void Awake()
	{
		if (lwfParts == null) {
			lwfParts = GetComponent<LWFParts>();
		}
	}

	public void SetItem(JsonParse data)
	{
		var uiPvpText = new GetText( "ui_pvp" );
		jsonData = data;

		lwfParts.SetText("text_lv", data["level"].ToString());
		lwfParts.SetTextFit("text_name", data["nickname"].ToString());
		// The RECORD template gets the opponent's attack win and loss counts as "win" and "lose".
		lwfParts.SetTextFit("text_record", uiPvpText["RECORD"].Trans(new System.Collections.Hashtable(){
			{"win" , data["attack_win_count"].ToInt()},
			{"lose", data["attack_lose_count"].ToInt()}
		}));

		// The frame name is "plus" followed by pt, as on the prepare screen.
		lwfParts.lwfSearchMovieInstance("ptMC").GotoAndStop( "plus" + data["pt"].ToString() );

		var card = new MPlayerCard( data["leadercard_json"] );
		lwfParts.SetTexture("0_itemImg", card.GetThumbnailPath(ImageSize.Medium));
	}
}
