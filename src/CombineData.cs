/*
 * Holds a player card built from JSON; isBaseCard and materialCardNo keep their defaults here.
 */
using UnityEngine;

public class CombineData {
	public MPlayerCard PlayerCard;
	public bool isBaseCard;
	public int materialCardNo;

	public CombineData(JSON.JsonParse json){
		PlayerCard = new MPlayerCard(json);
	}
}
