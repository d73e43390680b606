/*
 * Fills the popup for sending a friend request, showing the target's leader card image and a
 * message with their nickname filled in.
 */
using System.Collections;
using UnityEngine;
using LWF;

public class FriendPopupApplyFriend : MonoBehaviour
{
    private LWFParts lwfParts;

    void Awake()
    {
        if (lwfParts == null)
        {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
    }

    public void setItem(JSON.JsonParse item)
    {
        // The thumbnail comes from the leader card id and its rank.
        MCard _card = MCard.Get(item["leadercard"]["card_id"].ToInt());

        // リーダー画像
        lwfParts.SetTexture(
            "0_itemImg",
            _card.GetThumbnailPath(ImageSize.Small, item["leadercard"]["rank_id"].ToInt()),
            null
        );

        // コメント
        string comment = FriendUtil.friendTextDict["MESSAGE_APPLY"].Trans(
            new Hashtable() { { "name", item["nickname"].ToString() } }
        );
        lwfParts.SetText("text_comment_applyFriend", comment);
    }
}
