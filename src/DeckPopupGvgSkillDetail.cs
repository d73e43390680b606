/*
 * Fills the skill detail popup from one skill's data. ParamType picks the frame by position in
 * FrameLabel, so only 0 to 4 are valid and other values make the list index throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckPopupGvgSkillDetail : MonoBehaviour
{
	/// <summary>
	/// Order matters: index 0 is "heal" through index 4 "support".
	/// </summary>
	private static List<string> FrameLabel = new List<string>
	{
		"heal", "knowledge", "sports", "sense", "support"
	};
	
	public LWFParts lwfParts;

	public void setItem(DeckPopup_SkillList.GvgSkillDispData data)
	{
		var mov = lwfParts.lwfSearchMovieInstance("skillDetailMC");
		mov.GotoAndStop(FrameLabel[data.ParamType]);
		lwfParts.SetTextFit("text_lv_popup", data.Level);
		lwfParts.SetTextFit("text_name_popup", data.Name);
		lwfParts.SetTextFit("text_skillInfo", data.Description);
		lwfParts.SetTextFit("text_usePoint_popup", data.AP);
		lwfParts.SetTextFit("text_limitNum_popup", data.LimitCount);
		lwfParts.SetTexture("0_cardImg", data.CardImg, null);
	}
}
