/*
 * Shows one deck's stat breakdown: for sports, knowledge and sense, the base, skill bonus, album
 * bonus, amenity bonus and total values taken from the deck. LWFParts is fetched on first use.
 */
using UnityEngine;

public class DeckPopup_ClassBonus : MonoBehaviour
{
	private LWFParts lwfParts;

	public void setItem(MUserDeck.MDeck data)
	{
		if(lwfParts == null)
			lwfParts = gameObject.GetComponent<LWFParts>();
		
		lwfParts.SetText("text_deckName", data.Name);
		lwfParts.SetText("text_sportsBaseNum", data.BaseVit);
		lwfParts.SetText("text_sportsSkillNum", data.BonusVit);
		// The album column is the sum of element and group bonuses, e.g. 120 and 30 show "150";
		// the total comes straight from the deck and is not computed here.
		lwfParts.SetText("text_sportsAlbumBonusNum", (data.ElementBonusVit + data.GroupBonusVit).ToString());
		lwfParts.SetText("text_sportsAmenityBonusNum", data.GuildBonusVit);
		lwfParts.SetText("text_sportsTotalNum", data.Vit);
		lwfParts.SetText("text_knowledgeBaseNum", data.BaseInt);
		lwfParts.SetText("text_knowledgeSkillBonusNum", data.BonusInt);
		lwfParts.SetText("text_knowledgeAlbumBonusNum", (data.ElementBonusInt + data.GroupBonusInt).ToString());
		lwfParts.SetText("text_knowledgeAmenityBonusNum", data.GuildBonusInt);
		lwfParts.SetText("text_knowledgeTotalNum", data.Int);
		lwfParts.SetText("text_senseBaseNum", data.BaseChr);
		lwfParts.SetText("text_senseSkillBonusNum", data.BonusChr);
		lwfParts.SetText("text_senseAlbumBonusNum", (data.ElementBonusChr + data.GroupBonusChr).ToString());
		lwfParts.SetText("text_senseAmenityBonusNum", data.GuildBonusChr);
		lwfParts.SetText("text_senseTotalNum", data.Chr);
	}
}
