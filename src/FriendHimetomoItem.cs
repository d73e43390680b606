/*
 * Shows one row of the friend list tab from a JSON record: leader card thumbnail, level, nickname,
 * friend count with unit, and elapsed time since last login. It matches the other friend rows
 * except for its "_himetomo" text names, and it depends on Awake having set lwfParts and
 * _unitDict.
 */
using UnityEngine;
using LWF;

/// <summary>
/// フレンド一覧の友人一覧タブのアイテム
/// </summary>
public class FriendHimetomoItem : MonoBehaviour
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
        // Card id selects the card; rank_id selects which small thumbnail is used.
        MCard _card = MCard.Get(item["leadercard"]["card_id"].ToInt());
        
        // カード画像
        lwfParts.SetTexture(
            "0_itemImg",
            _card.GetThumbnailPath(ImageSize.Small, item["leadercard"]["rank_id"].ToInt()),
            null
        );
        // レベル
        lwfParts.SetText("text_userLv_himetomo", item["level"].ToString());
        // ユーザー名
        lwfParts.SetTextFit("text_username_himetomo", item["nickname"].ToString());
        // 人数
        lwfParts.SetTextFit("text_himetomoNum_himetomo", item["friend_count"].ToString() + "/" + item["friend_max"].ToString() + _unitDict["UNIT_HUMAN"].ToString());
        // 時間
        lwfParts.SetText("text_hour_himetomo", FriendUtil.formatPastTime(item["lastlogin_seconds"].ToInt()));

        // The record stays in data so code acting on the row can read it.
        data  = item;
    }
}
