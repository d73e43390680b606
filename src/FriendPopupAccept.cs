/*
 * Fills the friend-accept popup in one of two modes, chosen by the frame of acceptAnnounceTxtMC.
 * setItemSingle shows one user's leader image and a message naming that user. setItemAll shows
 * only how many requests were accepted. Awake must run first because both methods use lwfParts.
 */
using System.Collections;
using UnityEngine;
using LWF;

/// <summary>
/// フレンド受諾ポップアップMC
/// </summary>
public class FriendPopupAccept : MonoBehaviour
{
    private LWFParts lwfParts;

    void Awake()
    {
        if (lwfParts == null)
        {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
    }

    /// <summary>
    /// 単独受諾
    /// </summary>
    /// <param name="item"></param>
    public void setItemSingle(JSON.JsonParse item)
    {
        // 受諾方法
        lwfParts.lwfSearchMovieInstance("acceptAnnounceTxtMC").GotoAndStop("single");

        // The leader card id and rank_id pick the small thumbnail shown for the accepted user.
        MCard _card = MCard.Get(item["leadercard"]["card_id"].ToInt());

        // リーダー画像
        lwfParts.SetTexture(
            "0_itemImg",
            _card.GetThumbnailPath(ImageSize.Small, item["leadercard"]["rank_id"].ToInt()),
            null
        );

        // コメント
        string comment = FriendUtil.friendTextDict["MESSAGE_ACCEPT"].Trans(
            new Hashtable() { { "name", item["nickname"].ToString() } }
        );
        // The MESSAGE_ACCEPT template has its "name" value filled with the user's nickname.
        lwfParts.SetText("text_comment_accept", comment);
    }

    /// <summary>
    /// 一括受諾
    /// </summary>
    public void setItemAll(int count)
    {
        // 受諾方法
        lwfParts.lwfSearchMovieInstance("acceptAnnounceTxtMC").GotoAndStop("all");

        // 受諾件数
        lwfParts.SetText("text_user_num_accept", count.ToString());
    }
}
