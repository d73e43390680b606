/*
 * Player tab of the ranking reward screen. It fetches the weekly pvp reward data once, lists each
 * reward tier as a RankingPlayerRewardItem row in the scroll area, and shows the tally start, end
 * and announcement dates.
 */
using UnityEngine;
using HTTP;
using JSON;
using LWF;

/// <summary>
/// ランキング報酬タブ：プレイヤー
/// </summary>
public class RankingRewardTabPlayer : MonoBehaviour,IRankingRewardTab {
	public LWFParts lwfDate;
	public LWFParts lwfBtn;
	private JsonParse[] m_rewardList;

	public void Awake() {

	}

	/// <summary>
	/// 報酬リストを表示する
	/// </summary>
	public void showRewardList() {
		// A non-null list means an earlier response was already drawn, so the tab is not fetched
		// again. The list is set only inside the callback.
		if(m_rewardList != null)
			return;
		
		var req = RequestManager.API.get("/api/ranking/weekly/reward/pvp");
		req.Send( delegate(ResponseMessage responce) {
			
			setScroll(responce.data["reward_list"].ToArray());
			
			lwfDate.SetText("text_dateStartTabulation", RankingUtil.formatDateTime(responce.data["totalize_term"]["begin"].ToDateTime( )));
			lwfDate.SetText("text_dateFinishTabulation", RankingUtil.formatDateTime(responce.data["totalize_term"]["end"].ToDateTime( )));
			lwfDate.SetText("text_dateResultTabulation", RankingUtil.formatDateTime(responce.data["totalize_term"]["announce"].ToDateTime( )));
			
			// The button clip is switched to the rankingBtn frame only after the data is shown.
			lwfBtn.lwfSearchMovieInstance("middleMenuBtns").GotoAndStop("rankingBtn");
		});
		
	}
	
	/// <summary>
	/// スクロールを設定する
	/// </summary>
	/// <param name="json_list"></param>
	private void setScroll(JsonParse[] json_list) {
		
		m_rewardList = json_list;

		// スクロールリストへ追加
		ScrollParts.setScroll<JsonParse>("playerRewardScrollArea", json_list, delegate(JsonParse item, UIParts parts) {
		
			RankingPlayerRewardItem data = parts.gameObject.GetComponent<RankingPlayerRewardItem>();
			if(data == null)
				return;
		
			data.setItem(item);
		
		});
		
	}
}
