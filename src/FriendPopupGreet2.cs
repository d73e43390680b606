/*
 * Fills the popup shown after a comment is sent. The announce frame is chosen by the number of
 * recipients, and the comment is fitted into three lines.
 */
using UnityEngine;
using LWF;

/// <summary>
/// フレンドへの挨拶ポップアップMC
/// </summary>
public class FriendPopupGreet2 : MonoBehaviour
{
    private LWFParts lwfParts;

    void Awake()
    {
        if (lwfParts == null)
        {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
    }
    public void setItem(string comment, int sendCount)
    {
        // More than one recipient shows the "all" frame with the count; 1 or fewer shows "single"
        // and no count.
        if (sendCount > 1)
        {
            lwfParts.lwfSearchMovieInstance("commentAnnounceTxtMC").GotoAndStop("all");
            lwfParts.SetText("text_user_num_comment", sendCount.ToString());
        }
        else
        {
            lwfParts.lwfSearchMovieInstance("commentAnnounceTxtMC").GotoAndStop("single");
        }
        // The comment is passed unchanged and fitted into 3 lines.
        lwfParts.SetTextFitLineCount("text_comment", 3, comment);
    }
}
