/*
 * Shows an intro story row with the card's medium image and its title, marking it unread while
 * rank 1 is missing from the read list.
 */
using UnityEngine;

/// <summary>
/// 導入ストーリーの行。ランク1だけを持ち、大きい画像のボタン（playSquareMC）で再生する。
/// </summary>
public class IntroStoryItem : StoryItem
{
	public override void setItem(StoryData data)
	{
		storyData = data;
		lwfParts.SetTexture("0_charaImg", data.Card.GetImagePath(ImageSize.Medium));
		lwfParts.SetText("text_title", data.title);
		SetUnreadMark(lwfParts.MC("playSquareMC"), !data.readRankList.Contains(1));
	}

	public override void updateStoryReadFlag(int rank_id)
	{
		// The rank is added only when absent, so the list has no duplicates; the mark clears
		// whichever rank was read.
		if (!storyData.readRankList.Contains(rank_id)) {
			storyData.readRankList.Add(rank_id);
		}
		SetUnreadMark(lwfParts.MC("playSquareMC"), false);
	}
}
