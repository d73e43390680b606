/*
 * Drives the pending-request tab. showList sorts the list with the "other" comparisons chosen by
 * the dropdown index and fills the scroll area, and the dropdown callback re-sorts and redraws it.
 * executeUpdate approves players on the server, hands back only those the server reports as
 * approved, then shows a confirmation popup. executeUpdateCancel refuses one request and shows a
 * notification with the player's nickname. In both cases the caller's callback runs before the
 * popup is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendTabNoAccept : MonoBehaviour, UIReceiver, IFriendTab
{
	// ----------------------------- //
	// = INSPECTOR VARIABLES - START = //
	public GameObject selectDropdown;
	public LWFParts lwfBtnArea;
	public FriendPopupAccept acceptPopup;
	public ScrollParts scrollParts;
	// ----------------------------- //
	// = INSPECTOR VARIABLES - END = //

	// ----------------------------- //
	// = PRIVATE VARIABLES - START = //

	// セレクトしているドロップダウンリストのインデックス
	private int m_selectIndex = 0;

	// 表示中のリスト
	private List<JSON.JsonParse> m_displayList;

	// 表示中のポップアップ
	private PopupParts openedPopup;

	// ----------------------------- //
	// = PRIVATE VARIABLES - END = //

	public void Awake()
	{
	}

	// リセット
	public void UIReceiverReset()
	{

	}

	public UnityEngine.GameObject getDelegateUIReceiver()
	{
		return null;
	}

	public string getBtnAreaMCName()
	{
		return "noAccept";
	}

	/// <summary>
	/// 未承認の申請のリスト表示
	/// </summary>
	public void showList(List<JSON.JsonParse> jsonList)
	{
		// The "other" list omits DROP_SORT_3_NEW and DROP_SORT_4_OLD, so the same index can mean a
		// different sort here than on the close-friend tab.
		createDropDownParts(this.selectDropdown, m_selectIndex, FriendUtil.listDropDownOther, this.setDropCallback);

		// Sorting happens in place on the caller's list.
		this.m_displayList = jsonList;
		this.m_displayList.Sort(FriendUtil.getCompareOther(this.m_selectIndex));

		this.lwfBtnArea.SetText("text_sort", FriendUtil.listDropDownOther[this.m_selectIndex]);

		this.setFriendScroll(this.m_displayList);
	}

	public void showDropDown()
	{
		selectDropdown.SetActive(true);
	}

	/// <summary>
	/// 申請を承認する
	/// </summary>
	public void executeUpdate(IList<JSON.JsonParse> jsonList, System.Action<List<JSON.JsonParse>> callback)
	{
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/friend/approve");
		List<string> idList = new List<string>();
		foreach(var json in jsonList)
		{
			idList.Add(json["player_id"].ToString());
		}
		// All IDs go in one request under target_player_ids.
		request.SetData("target_player_ids", idList);

		request.Send((HTTP.ResponseMessage responce) =>{
			// Collects the IDs the server approved; entries in the request that are missing from
			// this list are dropped from the result.
			List<string> serverChoiceds = new List<string>();
			foreach(JSON.JsonParse json in responce.data["approved_player_list"])
			{
				serverChoiceds.Add(json.ToString());
			}

			List<JSON.JsonParse> applydList = new List<JSON.JsonParse>();

			// Filters the original entries rather than the IDs, keeping input order, so the
			// callback gets full player data. For example, sending A, B and C with A and C
			// approved yields [A, C].
			foreach(var json in jsonList)
			{
				if(serverChoiceds.Contains(json["player_id"].ToString()))
				{
					applydList.Add(json);
				}
			}
			callback(applydList);

			this.openedPopup = Singleton<PopupManager>.instance.show("popupAccept", this.gameObject);
			this.openedPopup.setHandler("okBT", popupHandlerAccept);

			// Exactly one approval shows that player's details; any other count, zero included,
			// shows only the count.
			if(applydList.Count == 1)
			{
				this.acceptPopup.setItemSingle(applydList[0]);
			}
			else
			{
				this.acceptPopup.setItemAll(applydList.Count);
			}
		});
	}

	/// <summary>
	/// 申請を却下する
	/// </summary>
	public void executeUpdateCancel(JSON.JsonParse json, System.Action callback)
	{
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/friend/cancel/" + json["player_id"].ToString());

		request.Send((HTTP.ResponseMessage responce) => {
			callback();

			// Fills the name placeholder of the refusal message with the player's nickname.
			string text = FriendUtil.friendTextDict["MESSAGE_REFUSE"].Trans(new Hashtable{{"name", json["nickname"].ToString()}});
			Singleton<PopupManager>.instance.showPopup(text, Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK);
		});
	}

	/// <summary>
	/// ドロップダウンリストでインデックスを選択した時
	/// </summary>
	public void setDropCallback(int index, string text)
	{
		// The label changes only on a new index; sorting and rebuilding happen every time.
		if(m_selectIndex != index)
		{
			m_selectIndex = index;
			lwfBtnArea.SetText("text_sort", text);
		}
		m_displayList.Sort(FriendUtil.getCompareOther(index));
		this.setFriendScroll(this.m_displayList);
	}

	/**
	 * ドロップダウンリストの作成
	 */
	public GameObject createDropDownParts(string name , int selectedIndex, List<string> list, DropDownListParts.SetIndexCallback callback)
	{
		DropDownListParts parts = DropDownListParts.SetList(name , list);
		parts.setSelectedIndex(selectedIndex);
		parts.setCallback(callback);

		GameObject drop = parts.gameObject;
		drop.SetActive(false);
		return drop;
	}

	/**
	 * ドロップダウンリストの作成
	 * ゲームオブジェクトが既存の場合
	 */
	private void createDropDownParts(GameObject go , int selectedIndex, List<string> list, DropDownListParts.SetIndexCallback callback)
	{
		DropDownListParts parts = DropDownListParts.SetList(go, list);
		parts.setSelectedIndex(selectedIndex);
		parts.setCallback(callback);

		go.SetActive(false);
	}

	/**
	 * スクロールアイテム生成
	 */
	private void setFriendScroll(List<JSON.JsonParse> json_list)
	{
		// Sets the text for an empty list before filling the scroll; items without a
		// FriendNoAcceptItem component are left untouched.
		this.scrollParts.SetNoneDataText(FriendUtil.friendTextDict["MESSAGE_ACCEPT_NO_DATA_LIST"].ToString());
		ScrollParts.setScroll("noAcceptScrollArea", json_list, (JSON.JsonParse item , UIParts parts) => {
			FriendNoAcceptItem script = parts.gameObject.GetComponent<FriendNoAcceptItem>();
			if(script == null) { return; }
			
			script.setItem(item);
		});
	}

	/// <summary>
	/// 申請承認の確認のポップアップのokボタンを押した時のハンドラ
	/// </summary>
	private void popupHandlerAccept(string button_name, PopupParts popup)
	{
		Singleton<PopupManager>.instance.hide(this.openedPopup);
	}

	/**
	 * プロフィール
	 */
	private void e_profileBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		FriendNoAcceptItem script = ev.parts.gameObject.GetComponent<FriendNoAcceptItem>();
		Singleton<SceneManager>.instance.changeScene("othersPage" , new object[]{ script.data["player_id"].ToString() });
	}
}
