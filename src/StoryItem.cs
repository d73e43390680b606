/*
 * Fills one list row from a StoryData: thumbnail, name and title, then the frame and unread mark
 * of each rank 1 to 5. updateStoryReadFlag later marks one rank read in place.
 */
using UnityEngine;

/// <summary>
/// ストーリー一覧の行。ランク1〜5のボタン（story1MC〜story5MC）に未読マークを出す。
/// </summary>
public class StoryItem : MonoBehaviour
{
	public StoryData storyData;
	protected LWFParts lwfParts;

	protected virtual void Awake()
	{
		// setItem and updateStoryReadFlag use this with no null check, so the row needs an
		// LWFParts on the same object.
		lwfParts = gameObject.GetComponent<LWFParts>();
	}

	public virtual void setItem(StoryData data)
	{
		storyData = data;
		lwfParts.SetTexture("0_charaImgSmall", data.Card.GetThumbnailPath(ImageSize.Small));
		lwfParts.SetText("text_name", data.Card.Name);
		lwfParts.SetText("text_title", data.title);

		for (int rank = 1; rank <= 5; rank++) {
			LWF.Movie rankMC = lwfParts.MC("story" + rank + "MC");
			if (rankMC == null) {
				continue;
			}
			bool exists = data.rankList.Contains(rank);
			if (exists) {
				rankMC.GotoAndStop(1);
			} else {
				// まだ見られないランク
				rankMC.GotoAndStop("deactivate");
			}
			// Example: rankList [1,2] with readRankList [1] puts ranks 1 and 2 on frame 1 with a
			// mark on rank 2 only, and ranks 3 to 5 on deactivate with no mark.
			SetUnreadMark(rankMC, exists && !data.readRankList.Contains(rank));
		}
	}

	/// <summary>
	/// ストーリーを読み終えたランクを既読にする
	/// </summary>
	public virtual void updateStoryReadFlag(int rank_id)
	{
		if (!storyData.readRankList.Contains(rank_id)) {
			storyData.readRankList.Add(rank_id);
		}
		SetUnreadMark(lwfParts.MC("story" + rank_id + "MC"), false);
	}

	// 未読マークの表示
	protected void SetUnreadMark(LWF.Movie parent, bool visible)
	{
		if (parent == null) {
			return;
		}
		LWF.Movie unreadMC = parent.SearchMovieInstance("notice_unreadMC", true);
		if (unreadMC != null) {
			unreadMC.SetVisible(visible);
		}
	}
}
