/*
 * One row of the tactics list. SetItem writes the name, cost, level, condition text and image, and
 * sets the number mark to "others". UpdateStatus shows the highlight with SelectIndex as the
 * number when it is above 0, and hides it otherwise. DeckTacticsBase calls UpdateStatus after it
 * renumbers rows.
 */
using UnityEngine;
using LWF;

/// <summary>
/// 戦術一覧スクロール用アイテム
/// </summary>
public class TacticsScrollItem : MonoBehaviour
{
    /// <summary>
    /// The SelectIndex on this data decides the highlight, so it must be set before UpdateStatus
    /// runs.
    /// </summary>
    public DeckTacticsData myData;
    private LWFParts lwfParts;


    void Awake()
    {
        if (this.lwfParts == null)
        {
            this.lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
    }

    public void SetItem(DeckTacticsData data)
    {
        this.myData = data;

        this.lwfParts.SetText("text_tacticsName", data.PlayerTactics.Name);
        this.lwfParts.SetText("text_tacticsCost", data.PlayerTactics.Tactics.Data["cost"].ToString());
        this.lwfParts.SetText("text_tacticsLv", data.PlayerTactics.Level.ToString());
        this.lwfParts.SetText("text_tacticsComment", data.PlayerTactics.Tactics.Data["condition_text"].ToString());

        Movie baseMC = this.lwfParts.lwfSearchMovieInstance("highLightMC");

        Movie numMarkMC = baseMC.SearchMovieInstance("numMarkMC", true);
        // Set once per SetItem; UpdateStatus later changes only the number text and visibility.
        numMarkMC.GotoAndStop("others");

        this.lwfParts.SetTexture("0_tacticsImage", data.PlayerTactics.GetImagePath(ImageSize.Large), null);

        // Runs last so the highlight matches the data's SelectIndex from the start.
        UpdateStatus();
    }

    public void UpdateStatus()
    {
        Movie baseMC = this.lwfParts.lwfSearchMovieInstance("highLightMC");

        Movie numMarkMC = baseMC.SearchMovieInstance("numMarkMC", true);

        // 0 means not selected; any positive value is shown as the order number, e.g. 2 gives "2".
        if (this.myData.SelectIndex > 0)
        {
            baseMC.SetVisible(true);

            this.lwfParts.SetText(numMarkMC, "text_num", this.myData.SelectIndex.ToString());
        }
        else
        {
            baseMC.SetVisible(false);
        }
    }
}
