/*
 * Fills a guild-invite popup from a user entry: the leader card's small thumbnail, plus the
 * MESSAGE_GUILD_INVITE text with the nickname substituted for name, fitted to two lines by
 * SetTextFitLineCount.
 */
using UnityEngine;
using System.Collections;

public class OthersPagePopupInviteGuild : MonoBehaviour
{
	private LWFParts lwfParts;
	private GetText textDict;

	private void Awake()
	{
		if (lwfParts == null)
		{
			lwfParts = gameObject.GetComponent<LWFParts>();
		}

		if (textDict == null)
		{
			textDict = new GetText("ui_otherPage");
		}
	}

	public void setItem(JSON.JsonParse item)
	{
		var mCard = MCard.Get(item["leadercard"]["card_id"].ToInt());
		lwfParts.SetTexture("0_itemImg", mCard.GetThumbnailPath(ImageSize.Small, item["leadercard"]["rank_id"].ToInt()));

		var text = textDict["MESSAGE_GUILD_INVITE"].Trans(new Hashtable(){{"name",item["nickname"].ToString()}});
		lwfParts.SetTextFitLineCount("text_comment_invite", 2, text);
	}
}
