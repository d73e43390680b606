/*
 * Fills one row of the PVP fight history list from a single battle record. SetItem picks the
 * opponent by comparing myID with the attacker's player_id and reads battle_result.is_win as the
 * attacker's result, inverting it when the player was the defender.
 */
using UnityEngine;

using JSON;

/// <summary>
/// PVP戦績 ランキング一覧 アイテムのスクリプト
/// </summary>
public class PvpFightRecordItem : MonoBehaviour {

	private LWFParts lwfParts;
	private GetText _unitDict;

	void Awake()
	{
		if (lwfParts == null) {
			lwfParts = this.gameObject.GetComponent<LWFParts>();
		}

		if (_unitDict == null) {
			_unitDict = new GetText("label_unit");			// 単位マスターデータ
		}
	}

	public void SetItem( JsonParse data, string myID )
	{
		bool isWin = false;
		JsonParse opponentStatus;
		// Example: myID "5" with attacker id "7" makes the attacker the opponent, and an is_win of
		// false then counts as a win.
		if ( myID.Equals( data["attacker"]["player_id"].ToString() ) ) {
			opponentStatus = data["defender"];
			if( data["battle_result"]["is_win"].ToBoolean() ) isWin = true;
		}else{
			opponentStatus = data["attacker"];
			if( !data["battle_result"]["is_win"].ToBoolean() ) isWin = true;
		}

		lwfParts.SetText("text_lv", opponentStatus["level"].ToString());
		lwfParts.SetText("text_name", opponentStatus["name"].ToString());
		lwfParts.SetText("text_date", data["datetime"].ToDateTime().formatTo("MM/dd HH:mm"));
		// The reward amount is followed by the yen unit label from the unit text data.
		lwfParts.SetText("text_yen", data["battle_result"]["reward"]["money"].ToString() + _unitDict["UNIT_YEN"].ToString() );

		// The thumbnail comes from the opponent's deck card under key "1".
		var card = new MPlayerCard( opponentStatus["deck_card_list"]["1"] );
		lwfParts.SetTexture("0_itemImg", card.GetThumbnailPath(ImageSize.Medium));

		LWF.Movie resultMarkMC = lwfParts.lwfSearchMovieInstance("resultMarkMC");
		if( isWin ) resultMarkMC.GotoAndStop("win");
		else        resultMarkMC.GotoAndStop("lose");
	}
}
