/*
 * Draws one completion-reward row: a looping reward shows its loop start and loop counts, a
 * one-off reward its required count, followed by the name, the image and a clear mark.
 */
using UnityEngine;
using System.Collections;
using LWF;

public class TreasureRewardList : MonoBehaviour {
    
    GetText textDict;
	public LWFParts lwfParts;
	
	void Awake()
	{
		if(lwfParts == null)
			lwfParts = gameObject.GetComponent<LWFParts>();
        textDict = new GetText("ui_treasure");
	}
	
	public void setItem(TreasureCompleateReward reward, int compCount)
	{
		if (reward.loopFlag)
		{
			lwfParts.SetText("text_comment", textDict["LABEL_COMP_REWARD_LOOP"].Trans(new Hashtable(){
			    {"value", reward.loopCompleteCountStart},
			    {"count", reward.loopCompleteCount}
            }));
		}
		else
		{
			lwfParts.SetText("text_comment", textDict["LABEL_COMP_REWARD"].Trans(new Hashtable(){
			    {"value",  reward.completeCount}
            }));
		}

		lwfParts.SetText("text_rewardName", reward.description);		
		// The mark shows once compCount reaches completeCount, e.g. 5 against 5; the loop fields
		// play no part in this check.
		if(compCount >= reward.completeCount){
			lwfParts.lwfSearchMovieInstance("clearMark").SetVisible(true);
		}
		else{
			lwfParts.lwfSearchMovieInstance("clearMark").SetVisible(false);
		}

		lwfParts.SetTexture("0_rewardList_itemImg", reward.imagePath);
	}
}
