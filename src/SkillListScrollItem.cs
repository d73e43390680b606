/*
 * Fills one tactics or skill list row from display data. The parameter type selects the frame
 * color, and the row shows icon, name, level, AP and usage limit, then calls ForceExec. The data
 * is kept in m_data.
 */
using System.Collections.Generic;
using UnityEngine;
using LWF;

/// <summary>
/// 戦術・スキル一覧表示用スクロールUI
/// </summary>
public class SkillListScrollItem : MonoBehaviour
{
    private const string IMAGE_PATH_SUBJECT_SMALL = "Images/Subject/Small/";
    public DeckPopup_SkillList.GvgSkillDispData m_data;
    private LWFParts lwfParts;
    /// <summary>
    /// Indexed by ParamType, so only 0 to 4 are valid; any other value makes the List indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private	static List<string> FrameLabel = new List<string>() { 
		"heal", "knowledge", "sports", "sense", "support" // 会話力  知力  精神力  洞察力  サポート（ApiCommon.GvgSkillType参照）
	};

    /// <param name="data">データ内容</param>
    public void setItem(DeckPopup_SkillList.GvgSkillDispData data)
    {
        if (lwfParts == null)
        {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }

		// Stored before drawing, so m_data is set even if a later step throws.
		m_data = data;

		// The frame label is read from FrameLabel at ParamType, e.g. 1 gives "knowledge".
		lwfParts.lwfSearchMovieInstance("skillListMC").GotoAndStop( FrameLabel[data.ParamType] );
        lwfParts.SetTexture("0_itemImg", data.CardIcon, null);
        lwfParts.SetTextFit("text_name",     data.Name);
		lwfParts.SetTextFit("text_lv", data.Level.ToString());
        lwfParts.SetTextFit("text_usePoint", data.AP);
        lwfParts.SetTextFit("text_limitNum", data.LimitCount);
		lwfParts.ForceExec();
    }
}
