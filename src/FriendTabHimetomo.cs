/*
 * Drives the close-friend tab. showList sorts the given list with the comparison picked by the
 * dropdown index and fills the scroll area, and the dropdown callback re-sorts and redraws it.
 * Greeting runs as three popups that share the private fields: a greet request fetches a default
 * comment and shows the first popup, its OK opens a second popup with the comment and target
 * count, and that OK posts the comment and shows the result. A null m_listPlayer marks a
 * single-target greeting and a non-null one a bulk greeting, which picks both the endpoint and the
 * count shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendTabHimetomo : MonoBehaviour, UIReceiver, IFriendTab
{
	// ----------------------------- //
	// = INSPECTOR VARIABLES - START = //
	public GameObject selectDropdown;
	public LWFParts lwfBtnArea;
	public LWFParts lwfpopupGreet1;
	public FriendPopupGreet1 greet1Popup;
	public FriendPopupGreet2 greet2Popup;
	public FriendPopupGreet3 greet3Popup;
	public ScrollParts scrollParts;
	public PopupParts popupPartsGreet1;
	public PopupParts popupPartsGreet2;
	public PopupParts popupPartsGreet3;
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

	// 挨拶文
	private string m_comment = string.Empty;

	// まとめて挨拶の場合のプレイヤーIDのリスト
	private List<string> m_listPlayer = null;

	// 挨拶結果
	private JSON.JsonParse m_blessResult;

	// 特定の1名への挨拶の場合のプレイヤーID
	private string m_targetPlayerID = string.Empty;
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
		return "himetomo";
	}

	/// <summary>
	/// 仲のいい人リストの表示
	/// </summary>
	public void showList(List<JSON.JsonParse> jsonList)
	{
		// Rebuilds the dropdown on the existing object with the current index and leaves it hidden
		// until showDropDown. Reading FriendUtil.listDropDownHimetomo here also loads the key
		// lists that getCompareHimetomo needs on the next line.
		createDropDownParts(this.selectDropdown, m_selectIndex, FriendUtil.listDropDownHimetomo, this.setDropCallback);

		// Keeps the caller's list itself, so this sort and later dropdown sorts reorder it in
		// place.
		this.m_displayList = jsonList;
		this.m_displayList.Sort(FriendUtil.getCompareHimetomo(this.m_selectIndex));

		this.lwfBtnArea.SetText("text_sort", FriendUtil.listDropDownHimetomo[this.m_selectIndex]);

		this.setFriendScroll(this.m_displayList);
	}

	public void showDropDown()
	{
		selectDropdown.SetActive(true);
	}


	/// <summary>
	/// ドロップダウンリストでインデックスを選択した時
	/// </summary>
	public void setDropCallback(int index, string text)
	{
		// The label only changes when the index differs, but the list is re-sorted and the scroll
		// rebuilt on every call.
		if(m_selectIndex != index)
		{
			m_selectIndex = index;
			lwfBtnArea.SetText("text_sort", text);
		}
		m_displayList.Sort(FriendUtil.getCompareHimetomo(index));
		this.setFriendScroll(this.m_displayList);
	}

	/// <summary>
	/// individual greet
	/// </summary>
	public void executeGreet(JSON.JsonParse json)
	{
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/greet/greet/" + json["player_id"].ToString());
		request.Send((HTTP.ResponseMessage responce) => {
			// The response opens the first popup and records the target, the default comment and
			// the response so the later handlers and the cancel path can reuse them.
			this.openedPopup = Singleton<PopupManager>.instance.show(this.popupPartsGreet1, this.gameObject);
			this.openedPopup.setHandler("okBT", popupHandlerGreet1);
			this.greet1Popup.setItem(responce.data, null);
			m_targetPlayerID = json["player_id"].ToString();
			m_comment = responce.data["default_comment"].ToString();
			// 自分専用なのでプレイヤーID群はnullでクリア
			m_listPlayer = null;
			m_blessResult = responce.data;
		});
	}

	/// <summary>
	/// bulk greet
	/// </summary>
	public void executeBulkGreet(List<JSON.JsonParse> jsonList)
	{
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/greet/bulkgreet/");

		// The ID list is built before sending. Because it is non-null, it later routes the comment
		// to the bulk endpoint and sets the count to its size.
		m_listPlayer = new List<string>();
		foreach(JSON.JsonParse json in jsonList)
		{
			m_listPlayer.Add(json["player_id"].ToString());

		}
		request.SetData("target_player_ids", m_listPlayer);

		request.Send((HTTP.ResponseMessage responce) => {
			this.openedPopup = Singleton<PopupManager>.instance.show(this.popupPartsGreet1, this.gameObject);
			this.openedPopup.setHandler("okBT", popupHandlerGreet1);
			this.greet1Popup.setItem(responce.data, null);
			// Clears the single target so that only the bulk path applies.
			m_targetPlayerID = string.Empty;
			m_comment = responce.data["default_comment"].ToString();
			m_blessResult = responce.data;
		});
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
		this.scrollParts.SetNoneDataText(FriendUtil.friendTextDict["MESSAGE_HIMETOMO_NO_DATA"].ToString());
		ScrollParts.setScroll("himetomoScrollArea", json_list, (JSON.JsonParse item , UIParts parts) => {
			FriendHimetomoItem script = parts.gameObject.GetComponent<FriendHimetomoItem>();
			if(script == null) { return; }

			script.setItem(item);
		});
	}

	/// <summary>
	/// 挨拶の1枚目でokボタンを押した時のハンドラ
	/// </summary>
	private void popupHandlerGreet1(string button_name, PopupParts popup)
	{
		Singleton<PopupManager>.instance.hide(this.openedPopup);

		this.openedPopup = Singleton<PopupManager>.instance.show(this.popupPartsGreet2, this.gameObject);
		this.openedPopup.setHandler("okBT", popupHandlerGreet2);
		this.openedPopup.setHandler("cancelBT", popupHandlerGreet2Cancel);

		// A single greeting counts as 1 and a bulk greeting counts its IDs; for example, three
		// selected players give 3.
		var listCount = (m_listPlayer == null) ? 1 : m_listPlayer.Count;
		this.greet2Popup.setItem(m_comment, listCount);
	}

	/// <summary>
	/// 挨拶2枚目でokボタン押した時のハンドラ
	/// </summary>
	private void popupHandlerGreet2(string button_name, PopupParts popup)
	{
		Singleton<PopupManager>.instance.hide(this.openedPopup);

		// A single target posts to the comment path with the player ID appended; a non-null ID
		// list switches to the bulk path and sends the IDs along with the comment.
		string path = "/api/greet/comment/" + m_targetPlayerID;
		if(m_listPlayer != null)
		{
			path = "/api/greet/bulkcomment/";
		}

		HTTP.RequestMessage request = HTTP.RequestManager.API.post(path);
		request.SetData("comment", m_comment);
		if(m_listPlayer != null)
		{
			request.SetData("target_player_ids", m_listPlayer);
		}
		request.Send((HTTP.ResponseMessage responce) => {
			this.openedPopup = Singleton<PopupManager>.instance.show(this.popupPartsGreet3, this.gameObject);

			var listCount = (m_listPlayer == null) ? 1 : m_listPlayer.Count;
			this.greet3Popup.setItem(responce.data, listCount);
		});
	}

	private void popupHandlerGreet2Cancel(string button_name, PopupParts popup)
	{
		Singleton<PopupManager>.instance.hide(this.openedPopup);

		// Returns to the first popup with the saved response and the comment as edited so far, so
		// the edit is kept.
		this.openedPopup = Singleton<PopupManager>.instance.show(this.popupPartsGreet1, this.gameObject);
		this.openedPopup.setHandler("okBT", popupHandlerGreet1);
		this.greet1Popup.setItem(this.m_blessResult, this.m_comment);
	}

	private void e_cancelvBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton();

		Singleton<PopupManager>.instance.hide(this.openedPopup);
	}

	private void e_txtInputBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// Opens the keyboard prefilled with the current comment; only an OK result replaces the
		// stored comment and redraws it fitted to 3 lines.
		Singleton<KeyboardManager>.instance.OpenKeyboard((int mode, string text) => {
			if(mode == KeyboardManager.INPUT_OK) {
				this.lwfpopupGreet1.SetTextFitLineCount("text_comment", 3, text);
				this.m_comment = text;
			}
		}, this.m_comment);
	}

	/**
	 * プロフィール
	 */
	private void e_profileBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		FriendHimetomoItem script = ev.parts.gameObject.GetComponent<FriendHimetomoItem>();
		// Takes the player ID from the item component on the tapped part and opens that player's
		// page.
		Singleton<SceneManager>.instance.changeScene("othersPage" , new object[]{ script.data["player_id"].ToString() });
	}
}
