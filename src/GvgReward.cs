/*
 * Reward popup. Awake sets the empty-list text. setItems sets the title and fills the scroll with
 * the "win" rewards followed by the "enter" rewards, and each row is drawn by its GvgRewardItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JSON;

public class GvgReward : MonoBehaviour {
	public 	LWFParts 		rewardBaseLwf;
	public 	GameObject 		scrollArea;
	private GetText 		_textDict;
	// Use this for initialization
	void Awake () 
	{
		if ( this.rewardBaseLwf == null ) {
			this.rewardBaseLwf = this.gameObject.GetComponent<LWFParts>();
		}

		// テキスト
		_textDict 	= new GetText("ui_gvg");

		// 報奨なし
		ScrollParts scroll = scrollArea.GetComponent<ScrollParts>();
		if(scroll != null)
		{
			scroll.SetNoneDataText(_textDict["MESSAGE_REWARD_NO_DATA"].ToString());	// 報奨無し
		}
	}
	
	/// <summary>
	/// アイテムの表示
	/// </summary>
	/// <param name="rewardList">報奨リスト</param>
	public void setItems(JsonParse rewardList)
	{
		// テキスト表示
		rewardBaseLwf.SetText("text_popUpTitle", _textDict["LABEL_REWARD_TITLE"].ToString());	// Rewards

		// 報酬アイテム表示
		List<JsonParse>	rewardListArray	= rewardList["win"].ToList();
		// Win rewards come first and entry rewards are appended; both keys are read from
		// rewardList.
		rewardListArray.AddRange(rewardList["enter"].ToList());
		ScrollParts.setScroll ( scrollArea, rewardListArray, new Action<JsonParse, UIParts>( (item, parts) => {
			GvgRewardItem item_ 	= parts.gameObject.GetComponent<GvgRewardItem>();
			if(item_ == null){return;}
			
			item_.setItem(item);	// 報奨アイテムの表示
		}));
	}
}
