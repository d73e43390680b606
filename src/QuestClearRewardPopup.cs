/*
 * Shows a quest clear reward table with three rows of four ranks each, for score, chain (combo)
 * and clear count, built from the JSON given to SetData. Any rank whose reward_condition is still
 * above the player's record shows frame 1 with the item's thumbnail and quantity. A reached rank i
 * jumps to frame i+1. Each of the twelve buttons opens a detail popup for its rank, read from the
 * rewardData saved by SetData, so SetData has to run before any button is pressed.
 */
using System.Collections;
using HTTP;
using Quest;
using UnityEngine;

public class QuestClearRewardPopup : MonoBehaviour, UIReceiver
{
	public PopupParts rewardDetailPopup;
	public LWFParts popupLWFParts;
	

	/// <summary>
	/// Kept so the button handlers can look up a rank's reward after SetData returns.
	/// </summary>
	JSON.JsonParse rewardData;
	
	public void SetData(JSON.JsonParse data)
	{
		rewardData = data;
		
		popupLWFParts.lwfSearchMovieInstance("rewardTableMC").GotoAndStop ("popUp");
		
		popupLWFParts.SetText ("text_bestScore", rewardData["high_score"].ToString());
		popupLWFParts.SetText ("text_bestChain", rewardData["high_combo"].ToString());
		popupLWFParts.SetText ("text_totalClear", rewardData["clear_count"].ToString());
		
		for (var i = 1; i <= 4; i++) {
			
			// Within each reward table, the ranks are keyed by the strings "1" to "4".
			var scoreReward = rewardData["score_reward"][i.ToString()];
			
			LWF.Movie scoreItem = popupLWFParts.lwfSearchMovieInstance("scoreItem"+i.ToString());
			if (!ReferenceEquals(scoreItem, null)) {
				// A rank counts as reached when its condition is less than or equal to the record.
				// For example, with high_score 42000 a 50000 condition shows frame 1 with the
				// item, while a 30000 condition at rank 2 shows frame 3.
				if (scoreReward["reward_condition"].ToInt() > rewardData["high_score"].ToInt()) {
					scoreItem.GotoAndStop (1);
					var itemInfo = MEntity.Get(scoreReward["entity_type"].ToInt(), scoreReward["entity_id"].ToInt());
					popupLWFParts.SetTexture("0_itemImg", itemInfo.GetThumbnailPath(ImageSize.Small), scoreItem);
					popupLWFParts.SetText (scoreItem, "text_comment", itemInfo.GetQuantityText(scoreReward["quantity"].ToInt()));
				} else {
					scoreItem.GotoAndStop (i+1);
				}
			}
		}
		
		for (var i = 1; i <= 4; i++) {
			var chainReward = rewardData["combo_reward"][i.ToString()];
			
			LWF.Movie chainItem = popupLWFParts.lwfSearchMovieInstance("chainItem"+i.ToString());
			if (!ReferenceEquals(chainItem, null)) {
				// The same rule as the score row, compared against high_combo.
				if (chainReward["reward_condition"].ToInt() > rewardData["high_combo"].ToInt()) {
					chainItem.GotoAndStop (1);
					var itemInfo = MEntity.Get(chainReward["entity_type"].ToInt(), chainReward["entity_id"].ToInt());
					popupLWFParts.SetTexture("0_itemImg", itemInfo.GetThumbnailPath(ImageSize.Small), chainItem);
					popupLWFParts.SetText (chainItem, "text_comment", itemInfo.GetQuantityText(chainReward["quantity"].ToInt()));
				} else {
					chainItem.GotoAndStop (i+1);
				}
			}
		}
		
		for (var i = 1; i <= 4; i++) {
			var clearReward = rewardData["clear_count_reward"][i.ToString()];
			
			LWF.Movie clearItem = popupLWFParts.lwfSearchMovieInstance("clearItem"+i.ToString());
			if (!ReferenceEquals(clearItem, null)) {
				// The same rule again, compared against clear_count.
				if (clearReward["reward_condition"].ToInt() > rewardData["clear_count"].ToInt()) {
					clearItem.GotoAndStop (1);
					
					var itemInfo = MEntity.Get(clearReward["entity_type"].ToInt(), clearReward["entity_id"].ToInt());
					popupLWFParts.SetTexture("0_itemImg", itemInfo.GetThumbnailPath(ImageSize.Small), clearItem);
					popupLWFParts.SetText (clearItem, "text_comment", itemInfo.GetQuantityText(clearReward["quantity"].ToInt()));
				} else {
					clearItem.GotoAndStop (i+1);
				}
			}	
		}
	}
	
	public GameObject getDelegateUIReceiver(){
		return null;
	}
	
	public void UIReceiverReset ()
	{
	}
	
	void e_score1BT (UIEvent ev)
	{
		// Every handler calls SetPushedButton first and then opens the detail popup for its own
		// table and rank.
		Singleton<LWFManager>.instance.SetPushedButton ();

		ShowRewadrDetailPopup("score_reward", 1);
	}
	void e_score2BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("score_reward", 2);
	}
	void e_score3BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("score_reward", 3);
	}
	void e_score4BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("score_reward", 4);
	}
	
	
	
	void e_chain1BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("combo_reward", 1);
	}
	void e_chain2BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("combo_reward", 2);
	}
	void e_chain3BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("combo_reward", 3);
	}
	void e_chain4BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("combo_reward", 4);
	}
	
	
	void e_clear1BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("clear_count_reward", 1);
	}
	void e_clear2BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("clear_count_reward", 2);
	}
	void e_clear3BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("clear_count_reward", 3);
	}
	void e_clear4BT (UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		
		ShowRewadrDetailPopup("clear_count_reward", 4);
	}
	
	
	
	private void ShowRewadrDetailPopup(string rewardType, int rank) {
		// rewardType selects both the JSON table and the text dictionary name, for example
		// "combo_reward" reads ui_questReward_combo_reward.
		JSON.JsonParse rankReward = rewardData[rewardType][rank.ToString()];

		//Popup生成
		PopupParts popup = Singleton<PopupManager>.instance.show (rewardDetailPopup);
		LWFParts lwfParts = popup.gameObject.GetComponentInChildren<LWFParts>();
		
		//報酬アイテム
		var itemInfo = MEntity.Get(rankReward["entity_type"].ToInt(), rankReward["entity_id"].ToInt());
		
		var gt = new GetText("ui_questReward_" + rewardType);
		lwfParts.SetText ("text_popUpReward2Title", gt["TITLE"].ToString());
		//ルール
		lwfParts.SetText ("text_rule", gt["CLEAR_CONDITION"].Trans (new Hashtable() {
			{"score", rankReward["reward_condition"].ToInt ()}
		}));
		//報酬名アイテム名
		lwfParts.SetText ("text_itemComment", itemInfo.GetNameWithQuantity(rankReward["quantity"].ToInt()));
		//報酬アイテム
		lwfParts.SetTexture ("0_itemImg", itemInfo.GetThumbnailPath(ImageSize.Medium));
	}
}
