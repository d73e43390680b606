/*
 * Fills the detail view of one skill with name, level and description, and sets the icon slot to
 * the transparent image.
 */
using UnityEngine;
using LWF;

/// <summary>
/// 戦術・スキル一覧表示用スクロールUI
/// </summary>
public class SkillListScrollItemDetail : MonoBehaviour
{
    private const string IMAGE_PATH_SUBJECT_SMALL = "Images/Subject/Small/";
    private LWFParts lwfParts;

    /// <param name="data">データ内容</param>
    public void setItem(DeckPopup_SkillList.GvgSkillDispData data)
    {
        // Looked up on first use, since this class has no Awake.
        if (lwfParts == null)
        {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }

        lwfParts.SetTextFit("text_name", data.Name);
		// The level is shown with a prefix, e.g. 5 gives "LV.5".
		lwfParts.SetText("text_lv", "LV." + data.Level.ToString());
		lwfParts.SetText("text_skillInfo", data.Description);
        // The icon slot always gets the transparent image, whatever the data.
        lwfParts.SetTexture("0_skillIcon", "Images/1x1transparent", null);
    }
}
