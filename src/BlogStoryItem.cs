/*
 * Shows one story row of a blog: the card thumbnail and name, the story title, a main or sub
 * frame, and five rank markers. setItemBlogStory fills rank_list and read_list from the item's
 * story_list map, then activates or greys out markers 1 to 5 based on them. updateStoryReadFlag
 * later marks one rank as read and hides its unread notice without rebuilding the row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JSON;

public class BlogStoryItem : MonoBehaviour {
	
	public LWFParts lwfParts;

	public int card_id;
	
	public List<int> read_list = new List<int>();
	
	public List<int> rank_list = new List<int>();

#region Unity callback

	void Awake(){
		// LWFParts参照取得
		if (this.lwfParts == null) {
			this.lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}
#endregion

#region 公開メソッド
	/// <summary>
	/// ストーリーリストアイテムの作成
	/// </summary>
	public void setItemBlogStory(JsonParse item) {
		MCard card = MCard.Get(item["card_id"].ToInt());
		JsonParse story = MasterData.Get("story.story", item["story_id"].ToInt());

		card_id = card.pk;

		this.lwfParts.SetTexture("0_charaImgSmall", card.GetThumbnailPath(ImageSize.Small));
		this.lwfParts.SetText("text_name", card.Name);
		this.lwfParts.SetText("text_title", story["title"].ToString());

		// Story type 1 uses the sub frame, and every other type value falls to main.
		if(story["type"].ToInt() == 1){
			this.lwfParts.lwfSearchMovieInstance("storyListBaseMC").GotoAndStop("sub");
		}else{
			this.lwfParts.lwfSearchMovieInstance("storyListBaseMC").GotoAndStop("main");
		}

		read_list.Clear();
		rank_list.Clear();
		// Keys of story_list are rank numbers stored as strings and parsed with int.Parse.
		// Example: {"1":true,"3":false} gives rank_list [1,3] and read_list [1]. Marker 1 is then
		// active without a notice, marker 3 is active with a notice, and markers 2, 4 and 5 are
		// deactivated.
		foreach(KeyValuePair<string, JsonParse> data in item["story_list"].Items){
			int key = int.Parse(data.Key);
			rank_list.Add(key);
	
			bool value = data.Value.ToBoolean();
			if(value == true){
				// このストーリーは既読済み
				read_list.Add(key);
			}
		}

		for(int i = 1; i < 6; i++){
			string rankStr = "story"+i.ToString()+"MC";
			LWF.Movie m = this.lwfParts.MC(rankStr);

			if(rank_list.Contains(i)){
				m.GotoAndPlay(0);

				if(read_list.Contains(i)){
					m.SearchMovieInstance("notice_unreadMC",true).SetVisible(false);
				}else{
					m.SearchMovieInstance("notice_unreadMC",true).SetVisible(true);
				}
			}else{
				m.GotoAndPlay("deactivate");
				m.SearchMovieInstance("notice_unreadMC",true).SetVisible(false);
			}
		}

	}
#endregion

#region 公開メソッド
	/// <summary>
	/// ストーリー未読フラグを既読にする
	/// </summary>
	public void updateStoryReadFlag(int rank_id){
		read_list.Add(rank_id);

		string rankStr = "story"+rank_id.ToString()+"MC";
		LWF.Movie m = this.lwfParts.MC(rankStr);
		m.SearchMovieInstance("notice_unreadMC",true).SetVisible(false);
	}
#endregion
}
