/*
 * Draws one attacker row in the raid detail list from a RecordMemberItem: level, name, damage,
 * attack time, combo count and leader card thumbnail. playerID keeps the attacker's id for
 * RaidRecordDetailScene's details button, which is hidden on the viewer's own row.
 */
using UnityEngine;
using Utils;

public class RaidRecordMemberListItem : MonoBehaviour
{
    public string playerID;
    LWFParts lwfParts;
    GetText _unitDict;

    private void Awake()
    {
        if (lwfParts == null)
        {
            lwfParts = gameObject.GetComponent<LWFParts>();
        }

        if (_unitDict == null)
        {
            _unitDict = new GetText("label_unit");
        }
    }

    public void SetItem(RaidRecordDetailScene.RecordMemberItem item)
    {
        if ( lwfParts == null )
        {
            return;
        }

        // Read by e_detailTeacherBT in RaidRecordDetailScene when the details button is tapped.
        playerID = item.playerId;


        // lv
        lwfParts.SetText("text_memberLv", item.level);
        // プレイヤー名
        lwfParts.SetTextFit("text_memberName", item.playerName);

        // ダメージ
        lwfParts.SetText("text_damage", item.damage);

        // 時間
        DateTime time = item.attackTime;
        // Rebuilt field by field as a System.DateTime, dropping anything below seconds, so it can
        // be formatted as month/day hour:minute.
        System.DateTime dateTime = new System.DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
        lwfParts.SetText("text_time", dateTime.ToString("MM/dd HH:mm"));

        // コンボ数
        if (item.comboNum > 0)
        {
            // A combo count of 0 or less leaves the label empty.
            lwfParts.SetText("text_combo", item.comboNum + _unitDict["UNIT_COMBO"].ToString());
        }
        else
        {
            lwfParts.SetText("text_combo", string.Empty);
        }

        // リーダーカードのサムネ
        MCard card = MCard.Get(item.leaderCardID);
        lwfParts.SetTexture("0_itemImg", card.GetThumbnailPath(ImageSize.Medium, item.leaderRankID), null);

        if (item.isMe)
        {
         
            // The viewer's own row hides the button that opens othersPage.
            lwfParts.lwfSearchMovieInstance("detailTeacherBtnMC").SetVisible(false);
        }
        else
        {
            // 詳細ボタンの表示
            lwfParts.lwfSearchMovieInstance("detailTeacherBtnMC").SetVisible(true);
        }
    }
}
