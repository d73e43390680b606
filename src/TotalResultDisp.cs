/*
 * Shows one result block. The type string selects the frame of the title and of each reward mark,
 * the score is written as text, and the rank selects a medal frame. Rewards fill the reward slots
 * in list order.
 */
using UnityEngine;
using System.Collections.Generic;
using LWF;

public class TotalResultDisp : MonoBehaviour
{
	public List<LWFParts> rewardsLwf;
	public LWFParts titleLwf;
	public void SetItem(string type, int score , int rank, JSON.JsonParse reward_list){
		LWF.Movie titleMC = titleLwf.lwfSearchMovieInstance("titleMC");
		LWF.Movie achieveMC = titleLwf.lwfSearchMovieInstance("achieveMC");
		LWF.Movie medalMC = titleLwf.lwfSearchMovieInstance("medalMC");
		titleMC.GotoAndStop(type);
		titleLwf.SetText("text_score", score);
		// A rank of 0 or less hides the medal.
		if(rank>0){
			medalMC.SetVisible(true);
			medalMC.GotoAndStop(rank);
		}else{
			medalMC.SetVisible(false);
		}
		// Every slot is hidden first, so any slot beyond the number of rewards stays hidden.
		foreach(LWFParts parts in this.rewardsLwf){
			LWF.Movie movie = parts.lwfSearchMovieInstance("rewardMC");
			movie.SetVisible(false);
		}
		// achieveMC is shown only when at least one reward is listed.
		if(reward_list.Count > 0){
			achieveMC.SetVisible(true);
			int i=0;
			foreach(JSON.JsonParse json in reward_list){
				var entity = MEntity.Get(json["entity_type"].ToInt(), json["entity_id"].ToInt());
				LWF.Movie movie = rewardsLwf[i].lwfSearchMovieInstance("rewardMC");
				movie.SetVisible(true);
				movie.GotoAndStop(type);
				rewardsLwf[i].SetTexture("0_rewardImg", entity.GetThumbnailPath(ImageSize.Medium), movie);
				// The text holds the entity's name together with the quantity from the reward
				// entry.
				rewardsLwf[i].SetTextFit("text_reward", entity.GetNameWithQuantityInnerText(json["quantity"].ToInt()));
				i++;
			}
		}else{
			achieveMC.SetVisible(false);
		}
	}
}
