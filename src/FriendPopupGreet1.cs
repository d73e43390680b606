/*
 * Fills the greeting result popup from a JSON reply. Whether after_point exceeds before_point
 * decides the result text, the point frame and the before-to-after line. The has_comment_point
 * flag picks the bonus frame. The comment box is then filled from the given comment, or from
 * default_comment when none is given.
 */
using System.Collections;
using UnityEngine;
using LWF;

/// <summary>
/// フレンドへの挨拶ポップアップMC
/// </summary>
public class FriendPopupGreet1 : MonoBehaviour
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

    public void setItem(JSON.JsonParse item, string comment = null)
    {
        // ユーザー名表示テキスト
        string greetTxt;
        // Both branches below assign greetTxt again, so this first value is replaced in every
        // case.
        JSON.JsonParse greetTumlpateTxt = FriendUtil.friendTextDict["MESSAGE_GREET_COMPLETE"];
        greetTxt = greetTumlpateTxt.Trans(
            new Hashtable() { { "name", item["name"].ToString() } }
        );

        // ポイント表示MC
        LWF.Movie pointGreetingMc = lwfParts.lwfSearchMovieInstance("pointGreeting");
        // A point rise counts as a successful greeting; equal or lower points go to the
        // can-not-greet branch.
        if (item["after_point"].ToInt() > item["before_point"].ToInt())
        {
            // 挨拶完了表示テキスト
            {
                // More than one recipient id switches to the count message, e.g. three ids give
                // count 3.
                if (item["to_player_ids"].ToArray().Length > 1)
                {
                    JSON.JsonParse tamp = FriendUtil.friendTextDict["MESSAGE_GREET_COMPLETE_ALL"];
                    greetTxt = tamp.Trans(
                         new Hashtable() { { "count", item["to_player_ids"].ToArray().Length } });
                } else {
                    JSON.JsonParse tamp = FriendUtil.friendTextDict["MESSAGE_GREET_COMPLETE"];
                    greetTxt = tamp.Trans(
                        new Hashtable() { { "name", item["name"].ToString() } }
                    );
                }
            }

            // 得点ありの状態
            pointGreetingMc.GotoAndStop("get");
            {
                // The gained amount comes from the separate "point" field, not from the difference
                // of the two totals.
                JSON.JsonParse tamp = FriendUtil.friendTextDict["MESSAGE_GREET_GET_POINT"];
                string  youputTxt = tamp.Trans(
                    new Hashtable() { { "point", item["point"].ToString() } }
                );
                lwfParts.SetText("text_getpoint_greeting", youputTxt);
            }

            // 得点
            lwfParts.SetText("text_point_greeting", item["before_point"].ToString() + _unitDict["UNIT_POINT"].ToString() + "→" + item["after_point"].ToString() + _unitDict["UNIT_POINT"].ToString());
        }
        else
        {
            // 得点なしの状態
            greetTxt = FriendUtil.friendTextDict["MESSAGE_GREET_CAN_NOT_GREET"].ToString();
            // No point text is set on this path; only the frame changes.
            pointGreetingMc.GotoAndStop("dont_get");
        }

        lwfParts.SetText("text_username_greeting", greetTxt);

        // 得点ボーナス
        LWF.Movie commentTxtMc = lwfParts.lwfSearchMovieInstance("commentTxt");
        LWF.Movie commentInputAreaMC = lwfParts.lwfSearchMovieInstance("commentInputAreaMC");
        LWF.Movie okLabelMC = lwfParts.lwfSearchMovieInstance("kakunin_okBtnMC");
        // This chooses the bonus frame only; no bonus amount is shown.
        if (item["has_comment_point"].ToBoolean())
        {
            commentTxtMc.GotoAndStop("get");
        }
        else
        {
            commentTxtMc.GotoAndStop("dont_get");
        }

        // The input area is made visible and the OK button is reset to frame 1 on every call,
        // whatever the result.
        commentInputAreaMC.SetVisible(true);
        okLabelMC.GotoAndStop(1);

        // コメントが空の場合はデフォルト文言を表示
        if (comment == null)
        {
            // Only null selects the default; an empty string is shown as given. Both paths fit the
            // text into 3 lines.
            lwfParts.SetTextFitLineCount("text_comment", 3, item["default_comment"].ToString());
        }
        else
        {
            lwfParts.SetTextFitLineCount("text_comment", 3, comment);
        }
        
    }
}
