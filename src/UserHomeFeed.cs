/*
 * Drives the home-screen feed: a horizontally auto-scrolling ticker and a popup with three tabs.
 * SetFeed merges the information and feed messages into strings for the ticker, and hides the
 * ticker when there are none. e_feedBT opens the popup and sorts feed_list entries by feed_type
 * into the everyone-action and community tabs, while the info tab takes information_list as it is.
 * The tab handlers switch which scroll is shown, and the item handlers ask the pressed item to
 * change scene and close the popup only when it did.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using JSON;

public class UserHomeFeed : MonoBehaviour , UIReceiver {

	public LWFParts feedParts;

	public GameObject feedScroll;

	public LWFParts feedPopupLWFPats;

	public GameObject feedCommunityScroll;
	public GameObject feedEveryoneActionScroll;
	public GameObject feedInfoScroll;

	/// <summary>
	/// Ticker strings: information_list messages first, then feed_list messages.
	/// </summary>
	private readonly List<string> feedList=new List<string>();
	
	/// <summary>
	/// Last data given to SetFeed; the popup reads feed_list, information_list and leader_card_list
	/// from it.
	/// </summary>
	private JsonParse feedData;

	// スクロールが表示しているインデックス
	private int m_dispIndex=0;
	private float now_x=0;

	/// <summary>
	/// Ticker scroll from the last SetFeed; null when the feed was empty or setScroll returned some
	/// other part type.
	/// </summary>
	private UserHomeFeedScrollParts scrollParts;

	public void SetFeed( JsonParse data ){
		feedList.Clear();
		feedData = data;

		foreach( JsonParse information in data["information_list"] ){
			feedList.Add(information["feed_message"].ToString());
		}
		foreach( JsonParse feed in data["feed_list"] ){
			feedList.Add(feed["message"].ToString());
		}
		m_dispIndex = 0;
		now_x = 0;

		//設定した情報があるなら（データがある時）表示する
		if (0 < feedList.Count) {
			feedScroll.SetActive(true);
			// Each ticker item that is a UserHomeFeedItemParts gets its string at size 24; items
			// of other types are left unset.
			scrollParts = ScrollParts.setScroll<string>(feedScroll,this.feedList,(string item, UIParts parts)=>{
				UserHomeFeedItemParts str = parts as UserHomeFeedItemParts;
				if( str==null ){
					return;
				}
				str.setText(item,24, new Rect(0f,0f,0f,0f),1.0f);
			}) as UserHomeFeedScrollParts;
			
			if( scrollParts!=null ){
				// Starts the looping auto-scroll.
				scrollParts.AutoScrollStart();
			}
		}else{
			scrollParts = null;
			//表示していた情報を非表示に
			feedScroll.SetActive(false);
		}
	}

	public void StopScroll(){
		// Does nothing when no ticker is showing.
		if( scrollParts!=null ){
			scrollParts.AutoScrollStop();
		}
	}

	#region UIReceiver実装

	public void UIReceiverReset() {
	}
	
	/// <summary>
	/// ここのリスナーに来ないイベントを受信するための空オブジェクト
	/// SceneがUIReceiverを実装している場合、それが登録されるが
	/// 登録されていない場合、デフォルトのリスナーが登録されるので
	/// それを受信するためのオブジェクト
	/// </summary>
	/// <returns></returns>
	public GameObject getDelegateUIReceiver() {
		return null;
	}
	#endregion

	/// <summary>
	/// フィードスクロールのポップアップを開ける
	/// </summary>
	/// <param name="ev"></param>
	private void e_feedBT( UIEvent ev ){
		// Ignored when the ticker had no text to show.
		if (!ev.touchEventp() || feedList.Count == 0) {
			return;
		}

		GetText textData = new GetText("ui_userHome");

		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<PopupManager>.instance.show("Popup.LWFParts.userHomeFeedPopUp",this.gameObject);
		List<JsonParse> list=new List<JsonParse>();
		List<JsonParse> info_list=new List<JsonParse>();
		// feed_type 1 entries fill the everyone-action tab and feed_type 2 the community tab;
		// entries of any other type appear in neither.
		foreach(JsonParse feedd in feedData["feed_list"]){
			switch(feedd["feed_type"].ToInt()){
			case 1:
				info_list.Add(feedd);
				break;
			case 2:
				list.Add(feedd);
				break;
			}
			
		}

		// The popup opens on the everyone-action tab.
		feedPopupLWFPats.setMovieSelected("everyoneActionTabBtnMC",true,string.Empty);
		feedPopupLWFPats.setMovieSelected("communityTabBtnMC",false,string.Empty);
		feedPopupLWFPats.setMovieSelected("infoTabBtnMC",false,string.Empty);
		// All three scrolls are active while they are filled; the two hidden tabs are deactivated
		// at the end.
		feedEveryoneActionScroll.SetActive(true);
		feedCommunityScroll.SetActive(true);
		feedInfoScroll.SetActive(true);
		ScrollParts.setScroll<JsonParse>(feedCommunityScroll,list, (JsonParse item, UIParts parts)=>{
			UserHomeFeedCommunityItem str = parts.GetComponent<UserHomeFeedCommunityItem>();
			if( str==null ){
				return;
			}
			// The card for an entry is looked up in leader_card_list by the entry's target_id,
			// which gives its card id and rank.
			JsonParse card = feedData["leader_card_list"][item["target_id"].ToString()];
			str.SetItem(item,card["card_id"].ToInt(),card["rank_id"].ToInt());
		});
		ScrollParts.setScroll<JsonParse>(feedEveryoneActionScroll,info_list, (JsonParse item, UIParts parts)=>{
			UserHomeFeedEveryonActionItem str = parts.GetComponent<UserHomeFeedEveryonActionItem>();
			if( str==null ){
				return;
			}
			JsonParse card = feedData["leader_card_list"][item["target_id"].ToString()];
			str.SetItem(item,card["card_id"].ToInt(),card["rank_id"].ToInt());
		});
		// The info tab lists information_list entries directly.
		ScrollParts.setScroll<JsonParse>(feedInfoScroll,feedData["information_list"].ToList(), (JsonParse item, UIParts parts)=>{
			UserHomeFeedInfoItem str = parts.GetComponent<UserHomeFeedInfoItem>();
			if( str==null ){
				return;
			}
			str.SetItem(item);
		});
		feedCommunityScroll.SetActive(false);
		feedInfoScroll.SetActive(false);
	}

	/// <summary>
	/// タブ 全員の活動
	/// </summary>
	/// <param name="ev"></param>
	private void e_everyoneActionTabBT( UIEvent ev ){
		if (!ev.touchEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		// Each tab handler selects its own button, deselects the other two and shows only its own
		// scroll.
		feedPopupLWFPats.setMovieSelected("everyoneActionTabBtnMC",true,string.Empty);
		feedPopupLWFPats.setMovieSelected("communityTabBtnMC",false,string.Empty);
		feedPopupLWFPats.setMovieSelected("infoTabBtnMC",false,string.Empty);
		feedEveryoneActionScroll.SetActive(true);
		feedCommunityScroll.SetActive(false);
		feedInfoScroll.SetActive(false);
	}

	/// <summary>
	/// タブ　コミュニティ
	/// </summary>
	/// <param name="ev"></param>
	private void e_communityTabBT( UIEvent ev ){
		
		if (!ev.touchEventp()) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton();
		feedPopupLWFPats.setMovieSelected("everyoneActionTabBtnMC",false,string.Empty);
		feedPopupLWFPats.setMovieSelected("communityTabBtnMC",true,string.Empty);
		feedPopupLWFPats.setMovieSelected("infoTabBtnMC",false,string.Empty);
		feedEveryoneActionScroll.SetActive(false);
		feedCommunityScroll.SetActive(true);
		feedInfoScroll.SetActive(false);
	}

	/// <summary>
	/// タブ　インフォメーション
	/// </summary>
	/// <param name="ev"></param>
	private void e_infoTabBT( UIEvent ev ){
		
		if (!ev.touchEventp()) {
			return;
		}
		
		Singleton<LWFManager>.instance.SetPushedButton();
		feedPopupLWFPats.setMovieSelected("everyoneActionTabBtnMC",false,string.Empty);
		feedPopupLWFPats.setMovieSelected("communityTabBtnMC",false,string.Empty);
		feedPopupLWFPats.setMovieSelected("infoTabBtnMC",true,string.Empty);
		feedEveryoneActionScroll.SetActive(false);
		feedCommunityScroll.SetActive(false);
		feedInfoScroll.SetActive(true);
	}

	/// <summary>
	/// コミュニティボタンを押した後の挙動
	/// </summary>
	/// <param name="ev"></param>
	private void e_goCommunityBT( UIEvent ev ){
		if (!ev.touchEventp()) {
			return;
		}
		UserHomeFeedCommunityItem partsParam = ev.parts.GetComponent<UserHomeFeedCommunityItem>();
		if (partsParam == null)	{
			return;
		}

		// The button sound and popup close happen only if the item had a scene to go to.
		if (partsParam.chageScene()) {
			Singleton<LWFManager>.instance.SetPushedButton();
			Singleton<PopupManager>.instance.hide("Popup.LWFParts.userHomeFeedPopUp");
		}
	}

	/// <summary>
	/// 全員の活動のボタンを押したときの挙動
	/// </summary>
	/// <param name="ev"></param>
	private void e_everyoneActionBT( UIEvent ev ){
		
		if (!ev.touchEventp()) {
			return;
		}
		
		UserHomeFeedEveryonActionItem partsParam = ev.parts.GetComponent<UserHomeFeedEveryonActionItem>();
		if (partsParam == null)	{
			return;
		}
		
		if (partsParam.chageScene()) {
			Singleton<LWFManager>.instance.SetPushedButton();
			Singleton<PopupManager>.instance.hide("Popup.LWFParts.userHomeFeedPopUp");
		}
	}

	/// <summary>
	/// インフォメーションを押したときの挙動
	/// </summary>
	/// <param name="ev"></param>
	private void e_infoBT( UIEvent ev ){
		UserHomeFeedInfoItem partsParam = ev.parts.GetComponent<UserHomeFeedInfoItem>();
		if (partsParam == null)	{
			return;
		}
		
		// Closes the popup only when the info item had a scene to go to.
		if (partsParam.chageScene()) {
			Singleton<LWFManager>.instance.SetPushedButton();
			Singleton<PopupManager>.instance.hide("Popup.LWFParts.userHomeFeedPopUp");
		}
		
	}
}
