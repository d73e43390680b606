/*
 * Fills a confirmation popup. Mode 0 or 1 picks the title and the announcement, with the count
 * inserted, and three money lines show the reward, the carried-over money and their sum. Awake
 * must run before setItem, since it fetches the LWFParts component and the ui_combine text table.
 */
using UnityEngine;
using System.Collections;

public class CombinePopupComfirmTenkou : MonoBehaviour,  UIReceiver {
	private LWFParts lwfParts;

	private GetText textDict;


	public void UIReceiverReset(){
	}

	public GameObject getDelegateUIReceiver() {
		return null;
	}


	void Awake( ){
		if( lwfParts == null ) lwfParts = this.gameObject.GetComponent<LWFParts>();

		textDict = new GetText("ui_combine");
	}



	/// <summary>
	/// Any other mode leaves the title and announcement untouched; the money lines are always set.
	/// </summary>
	public void setItem(int count, int beforeMoney, int rewardMoney, int mode){

		if(mode == 0) { //特訓
			lwfParts.SetText("text_popupTitle", textDict["MESSAGE_COMFIRM_TENKOU_TITEL"].ToString());
			lwfParts.SetText("text_announce_agree_tenkou", textDict["MESSAGE_COMFIRM_TENKOU"].Trans(new Hashtable(){{"count", count.ToString()}}));
		} else if(mode == 1) { //転任
			lwfParts.SetText("text_popupTitle", textDict["MESSAGE_COMFIRM_TENNIN_TITEL"].ToString());
			lwfParts.SetText("text_announce_agree_tenkou", textDict["MESSAGE_COMFIRM_TENNIN"].Trans(new Hashtable(){{"count", count.ToString()}}));
		}
		//上昇したお金
		lwfParts.SetText("text_getYen_agree_tenkou", textDict["REWARD_MONEY_LABEL"].Trans(new Hashtable(){{"reward_money", rewardMoney.ToString()}}));
		//引き継いだお金
		lwfParts.SetText("text_beforeYen_agree_tenkou", textDict["BEFORE_MONEY_LABEL"].Trans(new Hashtable(){{"before_money", beforeMoney.ToString()}}));
		//残るお金
		int after_money = rewardMoney + beforeMoney;
		// For example, a reward of 500 and 1200 carried over shows 1700.
		lwfParts.SetText("text_afterYen_agree_tenkou", textDict["AFTER_MONEY_LABEL"].Trans(new Hashtable(){{"after_money", after_money.ToString()}}));

	}
}
