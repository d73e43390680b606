/*
 * Drives the friend search tab. Opening it clears any previous results and loads recommended
 * players, and a referral-code search replaces them with the single player found. Results go into
 * one scroll area whose component is kept in m_scroll for the next clear. Sending a friend request
 * shows a confirmation popup and runs the caller's callback.
 */
using UnityEngine;

public class FriendTabSearch : MonoBehaviour, UIReceiver, IFriendTab
{
	// ----------------------------- //
	// = INSPECTOR VARIABLES - START = //
	public FriendPopupApplyFriend applyPopup = null;
	public PopupParts applyPopupParts = null;
	// ----------------------------- //
	// = INSPECTOR VARIABLES - END = //

	// ----------------------------- //
	// = PRIVATE VARIABLES - START = //

	// スクロールリストのコンポーネント
	private ScrollParts m_scroll;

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
		return "searchFriend";
	}

	/// <summary>
	/// 検索タブのリスト表示
	/// </summary>
	public void showList(System.Collections.Generic.List<JSON.JsonParse> json)
	{
		// The list passed in is ignored; a null m_scroll means no results have been shown yet.
		if(m_scroll != null)
		{
			m_scroll.ClearChildren();
		}

		executeRecommendSearch();
	}

	public void showDropDown()
	{
	}

	/// <summary>
	/// プレイヤー検索
	/// </summary>
	public void executeSearch(string referralCode)
	{
		// An empty code shows an error popup and sends no request.
		if(referralCode.Length < 1)
		{
			Singleton<PopupManager>.instance.showErrorPopup(FriendUtil.friendTextDict["MESSAGE_NOT_INPUT_REFERRAL"].ToString());
			return;
		}

		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/friend/search/referral/" + referralCode);
		request.Send((HTTP.ResponseMessage responce) =>{
			// The single target_player is wrapped in a one-element array so it goes through the
			// same scroll builder as the recommended list.
			JSON.JsonParse[] player = new JSON.JsonParse[]{responce.data["target_player"]};
			setFriendScroll(player);
		});
	}

	/// <summary>
	/// おすすめプレイヤーの検索
	/// </summary>
	public void executeRecommendSearch()
	{
		HTTP.RequestMessage request = HTTP.RequestManager.API.@get("/api/friend/search/recommend");
		request.Send((HTTP.ResponseMessage responce) =>{
			setFriendScroll(responce.data["target_player_list"].ToArray());
		});
	}

	/// <summary>
	/// プレイヤーにフレンド申請をする
	/// </summary>
	public void executeUpdate(JSON.JsonParse json, System.Action callback)
	{
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/friend/request/" + json["player_id"].ToString());

		request.Send((HTTP.ResponseMessage responce) => {

			// Shows and fills the popup before running the callback; the OK handler is set
			// afterwards and only hides this popup.
			Singleton<PopupManager>.instance.show(this.applyPopupParts, this.gameObject);
			this.applyPopup.setItem(json);
			callback();

			this.applyPopupParts.setHandler("okBT", (string button_name, PopupParts popup) => {

				Singleton<PopupManager>.instance.hide(this.applyPopupParts);
			});

		});
	}

	/**
	 * スクロールアイテム生成
	 */
	private void setFriendScroll(JSON.JsonParse[] json_list)
	{
		// Stores the returned scroll so showList can clear it later.
		m_scroll = ScrollParts.setScroll("searchScrollArea", json_list, (JSON.JsonParse item , UIParts parts) => {
			FriendSearchItem script = parts.gameObject.GetComponent<FriendSearchItem>();
			if(script == null) { return; }
			
			script.setItem(item);
		});
	}

	/**
	 * プロフィール
	 */
	private void e_profileBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		FriendSearchItem script = ev.parts.gameObject.GetComponent<FriendSearchItem>();
		Singleton<SceneManager>.instance.changeScene("othersPage" , new object[]{ script.data["player_id"].ToString() });
	}

}
