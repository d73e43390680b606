/*
 * Builds one entry of the story list from a row of the list response, joining it with the story
 * master for category and title and with MCard for the card.
 */
using System.Collections.Generic;

/// <summary>
/// ストーリー一覧の1件（カードごとのストーリーと、ランクごとの既読状態）
/// </summary>
public class StoryData
{
	// ストーリーのカード
	public MCard Card { get; private set; }
	// ストーリーの種類
	public STORY_CATEGORY category;
	// タイトル
	public string title = string.Empty;
	// 見られるランク（1〜5）
	public List<int> rankList = new List<int>();
	// 既読のランク
	public List<int> readRankList = new List<int>();

	public StoryData(int card_id)
	{
		Card = MCard.Get(card_id);
	}

	/// <summary>
	/// /api/story/list の1件（story_id, card_id, story_list{ランク:既読}）から作る
	/// </summary>
	public static StoryData Create(JSON.JsonParse story)
	{
		JSON.JsonParse master = MasterData.Get("story.story", story["story_id"].ToInt());
		StoryData data = new StoryData(story["card_id"].ToInt());
		data.category = (STORY_CATEGORY)master["type"].ToInt();
		data.title = master["title"].ToString();
		foreach (KeyValuePair<string, JSON.JsonParse> rank in story["story_list"].Items) {
			// Keys are rank numbers as text and go through int.Parse, which throws on a key that
			// is not a number. For {"1":true,"2":false}, rankList becomes [1,2] and readRankList
			// becomes [1].
			int rank_id = int.Parse(rank.Key);
			data.rankList.Add(rank_id);
			if (rank.Value.ToBoolean()) {
				data.readRankList.Add(rank_id);
			}
		}
		return data;
	}
}
