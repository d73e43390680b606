/*
 * Fills the popup shown after a greeting comment is sent. count picks the single or the all
 * message, and add_point decides whether the gained points and the before-to-after line appear.
 * Awake must run first to set lwfParts and the unit dictionary.
 */
using System.Collections;
using UnityEngine;
using LWF;

/// <summary>
/// フレンドへの挨拶ポップアップMC
/// </summary>
public class FriendPopupGreet3 : MonoBehaviour
{
    private LWFParts lwfParts;
    private GetText _unitDict;

    void Awake()
    {
        if (lwfParts == null)
        {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
        _unitDict = new GetText("label_unit");
    }

    public void setItem(JSON.JsonParse item, int count = 1)
    {
        // 挨拶完了表示テキスト
        string greetTxt = string.Empty;
        // A count above 1 uses the "ALL" template with the count filled in; the default of 1 gives
        // the plain message.
        if (count > 1)
        {
            greetTxt = FriendUtil.friendTextDict["MESSAGE_GREET_COMMENT_COMPLETE_ALL"].Trans(
            new Hashtable() { { "count", count.ToString() } }
            );
        }
        else
        {
            greetTxt = FriendUtil.friendTextDict["MESSAGE_GREET_COMMENT_COMPLETE"].ToString();
        }

        // ポイント表示MC
        if (item["add_point"].ToInt() == 0)
        {
            // Zero gained points shows the "dont_get" frame and leaves both point texts unset; any
            // non-zero value, negative included, takes the other branch.
            lwfParts.lwfSearchMovieInstance("pointTxt").GotoAndStop("dont_get");
        }
        else
        {
            lwfParts.lwfSearchMovieInstance("pointTxt").GotoAndStop("get");
            var youputTxt = FriendUtil.friendTextDict["MESSAGE_GREET_GET_POINT"].Trans(
                new Hashtable() { { "point", item["add_point"].ToString() } }
            );
            lwfParts.SetText("text_getpoint_greeting3", youputTxt);

            // 得点
            int after_point = item["before_point"].ToInt() + item["add_point"].ToInt();
            // The after value is computed here rather than read, e.g. before 50 plus add 10 gives
            // "50" unit "→60" unit.
            lwfParts.SetText("text_point_greeting3", item["before_point"].ToInt() + _unitDict["UNIT_POINT"].ToString() + "→" + after_point + _unitDict["UNIT_POINT"].ToString());
        }

        // Set in every case, after the point branch.
        lwfParts.SetText("text_comment_greeting3", greetTxt);
    }
}
