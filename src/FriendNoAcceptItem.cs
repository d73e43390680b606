/*
 * Shows one row of the friend request tab from a JSON record, using the same fields as the other
 * friend rows under "_noAccept" text names. Awake has to run before setItem because it fetches the
 * LWFParts and builds the unit dictionary.
 */
using UnityEngine;
using LWF;

/// <summary>
/// フレンド申請タブのアイテム
/// </summary>
public class FriendNoAcceptItem : MonoBehaviour
{
    public JSON.JsonParse data;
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

    public void setItem(JSON.JsonParse item)
    {
        // The thumbnail comes from the leader card's id and its rank_id.
        MCard _card = MCard.Get(item["leadercard"]["card_id"].ToInt());

        // カード画像
        lwfParts.SetTexture(
            "0_itemImg",
            _card.GetThumbnailPath(ImageSize.Small, item["leadercard"]["rank_id"].ToInt()),
            null
        );
        // レベル
        lwfParts.SetText("text_userLv_noAccept", item["level"].ToString());
        // ユーザー名
        lwfParts.SetTextFit("text_username_noAccept", item["nickname"].ToString());
        // 人数
        lwfParts.SetTextFit("text_himetomoNum_noAccept", item["friend_count"].ToString() + "/" + item["friend_max"].ToString() + _unitDict["UNIT_HUMAN"].ToString());
        // 時間
        lwfParts.SetText("text_hour_noAccept", FriendUtil.formatPastTime(item["lastlogin_seconds"].ToInt()));

        // Kept as-is in data for handlers acting on this row.
        data = item;
    }
}
