/*
 * Fills one row of the player reward table with a rank or rank range and up to five reward
 * thumbnails, each looked up from the reward list by entity type and id. Awake must have cached
 * the LWF parts and text dictionary before setItem runs.
 */
using System.Collections;
using UnityEngine;
using JSON;
using LWF;

/// <summary>
/// プレイヤーランキング報酬の各項目
/// </summary>
public class RankingPlayerRewardItem : MonoBehaviour {
	public JsonParse data;
	private LWFParts lwfParts;
	private GetText textDict;
	
	private void Awake() {
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
		
		textDict = new GetText("ui_ranking");
	}
	
	/// <summary>
	/// 設定処理
	/// </summary>
	/// <param name="item"></param>
	public void setItem(JsonParse item) {
		
		//ランキング
		int firstRank = item["high"].ToInt();
		int lastRank = item["low"].ToInt();
		
		string ranking = string.Empty;
		// Equal high and low show one rank; a range passes both ends as the rank text, so high 11
		// and low 50 give "11〜50".
		if (firstRank == lastRank) {
			ranking = textDict["RANK"].Trans(new Hashtable{
				{"rank", firstRank.ToString()},
			});
		} else {
			ranking = textDict["RANK"].Trans(new Hashtable{
				{"rank", firstRank.ToString() + "〜" + lastRank.ToString()},
			});
		}
		lwfParts.SetText("text_playerReward_rank", ranking);
		
		// All five slots are written on each call, hiding any slot past the list's end or whose
		// entity lookup returns null.
		for (int i = 0; i < 5; ++i) {
			string index = (i + 1).ToString();
			
			Movie movieClip = lwfParts.lwfSearchMovieInstance("rewardImgMC" + index);
			
			if (i < item["reward_list"].ToArray().Length) {				
				IEntityModel entity = MEntity.Get(
				                                  item["reward_list"][i]["entity_type"].ToInt()
				                                  ,item["reward_list"][i]["entity_id"].ToInt()
				                                  );

				if (entity != null) {
					movieClip.SetVisible(true);
					lwfParts.SetTexture("0_itemImg100",  entity.GetThumbnailPath(ImageSize.Small) , movieClip);
				} else {
					movieClip.SetVisible(false);
				}
			}
			else {
				movieClip.SetVisible(false);
			}
		}
		
		data = item;
	}
}
