/*
 * One row of the deck card list. SetItem fills the card picture, name and stats from the card's
 * Data and turns each of three skill indicators on or off, then UpdateStatus draws the selection
 * mark from myData. DeckCardBase changes SelectIndex or IsLeaderCard on myData and calls
 * UpdateStatus to redraw.
 */
using UnityEngine;

public class DeckCardScrollItem : MonoBehaviour
{
	private LWFParts lwfParts;
	
	/// <summary>
	/// Shared with DeckCardBase, which edits its leader flag and index directly.
	/// </summary>
	public DeckCardData myData;
	
	public bool _isLeader = true;
	
	private void Awake()
	{
		if(lwfParts == null)
			lwfParts = gameObject.GetComponent<LWFParts>();
		_isLeader = true;
	}
	
	public void SetItem(DeckCardData cardData, bool isLeader)
	{
		myData = cardData;
		_isLeader = isLeader;
		lwfParts.SetTexture("0_cardImg", cardData.PlayerCard.GetImagePath(ImageSize.Small), null);
		lwfParts.SetTextFit("text_name", cardData.PlayerCard.Name);
		lwfParts.SetTextFit("text_lv", cardData.PlayerCard.Data["level"].ToString());
		lwfParts.SetTextFit("text_cost", cardData.PlayerCard.Data["cost"].ToString());
		lwfParts.SetTextFit("text_sports", cardData.PlayerCard.Data["p_vit"].ToString());
		lwfParts.SetTextFit("text_knowledge", cardData.PlayerCard.Data["p_int"].ToString());
		lwfParts.SetTextFit("text_sense", cardData.PlayerCard.Data["p_chr"].ToString());
		LWF.Movie mov = lwfParts.lwfSearchMovieInstance("statusMC");
		mov.GotoAndStop("gvg");
		// Executes the LWF once after the frame jump, before the skill movies below are looked up.
		lwfParts.lwfObject.lwf.ForceExec();
		// A level above 0 shows the level and the "on" frame; 0 or less shows "off" and leaves the
		// level text untouched.
		if (cardData.PlayerCard.Data["front_ability_level"].ToInt() > 0)
		{
			lwfParts.SetText("text_frontSkillLv", cardData.PlayerCard.Data["front_ability_level"].ToString());
			mov = lwfParts.lwfSearchMovieInstance("frontSkillMC");
			mov.GotoAndStop("on");
		}
		else
		{
			mov = lwfParts.lwfSearchMovieInstance("frontSkillMC");
			mov.GotoAndStop("off");
		}
		if (cardData.PlayerCard.Data["back_ability_level"].ToInt() > 0)
		{
			lwfParts.SetText("text_backSkillLv", cardData.PlayerCard.Data["back_ability_level"].ToString());
			mov = lwfParts.lwfSearchMovieInstance("backSkillMC");
			mov.GotoAndStop("on");
		}
		else
		{
			mov = lwfParts.lwfSearchMovieInstance("backSkillMC");
			mov.GotoAndStop("off");
		}
		if (cardData.PlayerCard.Data["ability_level"].ToInt() > 0)
		{
			lwfParts.SetText("text_supportSkillLv", cardData.PlayerCard.Data["ability_level"].ToString());
			mov = lwfParts.lwfSearchMovieInstance("supportSkillMC");
			mov.GotoAndStop("on");
		}
		else
		{
			mov = lwfParts.lwfSearchMovieInstance("supportSkillMC");
			mov.GotoAndStop("off");
		}
		UpdateStatus();
	}
	
	public void UpdateStatus()
	{
		LWF.Movie globalsMov = lwfParts.lwfSearchMovieInstance("highLightMC");
		LWF.Movie numMarkMov = globalsMov.SearchMovieInstance("numMarkMC");
		// Leader mode marks only the leader card.
		if (_isLeader)
		{
			if (myData.IsLeaderCard)
			{
				globalsMov.SetVisible(true);
				numMarkMov.GotoAndStop("leader");
			}else{
				globalsMov.SetVisible(false);
			}
		}else{
			// Member mode highlights slots 2 and up; the leader slot 1 and unselected 0 stay
			// hidden, though the number text is still set.
			if (myData.SelectIndex > 1)
			{
				globalsMov.SetVisible(true);
				numMarkMov.GotoAndStop("others");
			}else{
				globalsMov.SetVisible(false);
			}
			lwfParts.SetText(numMarkMov, "text_num", myData.SelectIndex.ToString());
		}
	}
}
