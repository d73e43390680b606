/*
 * Fills the confirmation popup for refusing a friend request, showing the requester's leader card
 * image and a message with their nickname filled in.
 */
using System.Collections;
using UnityEngine;
using LWF;

public class FriendPopupRefuse : MonoBehaviour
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
        // Card id and rank_id select the small thumbnail.
        MCard _card = MCard.Get(item["leadercard"]["card_id"].ToInt());

        // リーダー画像
        lwfParts.SetTexture(
            "0_itemImg",
            _card.GetThumbnailPath(ImageSize.Small, item["leadercard"]["rank_id"].ToInt()),
            null
        );

        // コメント

        string comment = FriendUtil.friendTextDict["MESSAGE_REFUSE_COMFIRM"].Trans(
            new Hashtable() { { "name", item["nickname"].ToString() } }
        );
        // Set from the MESSAGE_REFUSE_COMFIRM template with "name" filled in.
        lwfParts.SetText("text_comment_refuse", comment);
    }
}
