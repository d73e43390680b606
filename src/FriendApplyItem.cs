/*
 * Shows one pending friend request row from a JSON record: leader card thumbnail chosen by card id
 * and rank, level, nickname, friend count with unit, and time since last login. Awake must run
 * first, since setItem uses the LWFParts and the unit dictionary set there.
 */
using UnityEngine;
using LWF;

/// <summary>
/// フレンド申請中タブのアイテム
/// </summary>
public class FriendApplyItem : MonoBehaviour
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
        // The leader card id picks the card and rank_id picks the small thumbnail variant.
        MCard _card = MCard.Get(item["leadercard"]["card_id"].ToInt());
        
        // カード画像
        lwfParts.SetTexture(
            "0_itemImg",
            _card.GetThumbnailPath(ImageSize.Small, item["leadercard"]["rank_id"].ToInt()),
            null
        );
        // レベル
        lwfParts.SetText("text_userLv_apply", item["level"].ToString());
        // ユーザー名
        lwfParts.SetTextFit("text_username_apply", item["nickname"].ToString());
        // 人数
        lwfParts.SetTextFit("text_himetomoNum_accept", item["friend_count"].ToString() + "/" + item["friend_max"].ToString() + _unitDict["UNIT_HUMAN"].ToString());
        // 時間
        lwfParts.SetText("text_hour_accept", FriendUtil.formatPastTime(item["lastlogin_seconds"].ToInt()));

        // The raw JSON is kept for whatever acts on this row later.
        data = item;
    }
}
