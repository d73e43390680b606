using System.Collections.Generic;
using UnityEngine;
using JSON;
using HTTP;

/// <summary>
/// フレンド画面。仲のいい人、未承認の申請、検索の3タブを切り替えて表示し、
/// 行やサイドのボタンから各タブの処理を呼ぶ。
/// </summary>
public class FriendScene : SceneBase, UIReceiver
{
	// タブ
	public FriendTabHimetomo tabHimetomo;
	public FriendTabNoAccept tabNoAccept;
	public FriendTabSearch tabSearch;

	// タブごとのボタン表示を切り替えるLWF
	public LWFParts lwfBtnArea;

	// 申請却下の確認ポップアップ
	public FriendPopupRefuse refusePopup;
	public PopupParts refusePopupParts;

	// 仲のいい人のリスト
	private List<JsonParse> m_friendList = new List<JsonParse>();
	// 未承認の申請のリスト
	private List<JsonParse> m_requestList = new List<JsonParse>();

	// 表示中のタブ
	private MonoBehaviour m_currentTab = null;

	// 検索する紹介コード
	private string m_referralCode = string.Empty;

	public void UIReceiverReset() {}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	/// <summary>
	/// フレンド一覧を取るリクエストはコードに残っていないので、同じデータを扱う隣の
	/// リクエスト（/api/friend/approve, /api/friend/search/... など）と同じ /api/friend/ の下の
	/// /api/friend/list/ とする。friend_list に仲のいい人、request_list に未承認の申請が入る。
	/// </summary>
	public static RequestMessage GetSendAPI(object[] args)
	{
		return RequestManager.API.get("/api/friend/list/");
	}

	public override void startTo(object[] args)
	{
		resetRecivers(gameObject);
		SceneManager sm = Singleton<SceneManager>.instance;
		sm.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		sm.enableBackground();

		m_friendList = new List<JsonParse>(sceneData["friend_list"].ToArray());
		m_requestList = new List<JsonParse>(sceneData["request_list"].ToArray());
		sceneData = null;

		m_currentTab = null;
		SwitchTab(tabHimetomo);
	}

	public override void backTo(object[] args)
	{
		base.backTo(args);
		startTo(args);
	}

	/// <summary>
	/// タブを切り替えて、そのタブのリストを表示する
	/// </summary>
	private void SwitchTab(MonoBehaviour next)
	{
		m_currentTab = next;
		foreach (MonoBehaviour tab in new MonoBehaviour[] { tabHimetomo, tabNoAccept, tabSearch }) {
			tab.gameObject.SetActive(tab == next);
		}

		IFriendTab friendTab = next as IFriendTab;
		LWF.Movie btnAreaMC = lwfBtnArea.lwfSearchMovieInstance("btnAreaMC");
		if (btnAreaMC != null) {
			btnAreaMC.GotoAndStop(friendTab.getBtnAreaMCName());
		}

		if (next == tabHimetomo) {
			friendTab.showList(m_friendList);
		} else if (next == tabNoAccept) {
			friendTab.showList(m_requestList);
		} else {
			friendTab.showList(null);
		}
	}

	// 承認された申請を未承認リストから仲のいい人リストへ移す
	private void MoveToFriendList(List<JsonParse> approvedList)
	{
		foreach (JsonParse json in approvedList) {
			m_requestList.Remove(json);
			m_friendList.Add(json);
		}
		(tabNoAccept as IFriendTab).showList(m_requestList);
	}

	#region タブ切り替え
	private void e_tabHimetomoBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SwitchTab(tabHimetomo);
	}

	private void e_tabNoAcceptBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SwitchTab(tabNoAccept);
	}

	private void e_tabSearchBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		SwitchTab(tabSearch);
	}

	/// <summary>
	/// 並び替えのドロップダウンを開く
	/// </summary>
	private void e_sortBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		(m_currentTab as IFriendTab).showDropDown();
	}
	#endregion

	#region 仲のいい人
	/// <summary>
	/// ひとりに挨拶
	/// </summary>
	private void e_greetBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		FriendHimetomoItem item = ev.parts.gameObject.GetComponent<FriendHimetomoItem>();
		tabHimetomo.executeGreet(item.data);
	}

	/// <summary>
	/// 全員に挨拶
	/// </summary>
	private void e_bulkGreetBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		tabHimetomo.executeBulkGreet(m_friendList);
	}
	#endregion

	#region 未承認の申請
	/// <summary>
	/// ひとりの申請を承認
	/// </summary>
	private void e_acceptBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		FriendNoAcceptItem item = ev.parts.gameObject.GetComponent<FriendNoAcceptItem>();
		tabNoAccept.executeUpdate(new List<JsonParse> { item.data }, MoveToFriendList);
	}

	/// <summary>
	/// すべての申請を承認
	/// </summary>
	private void e_acceptAllBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		tabNoAccept.executeUpdate(new List<JsonParse>(m_requestList), MoveToFriendList);
	}

	/// <summary>
	/// 申請の却下。確認してから送る。
	/// </summary>
	private void e_refuseBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		JsonParse target = ev.parts.gameObject.GetComponent<FriendNoAcceptItem>().data;

		PopupParts popup = Singleton<PopupManager>.instance.show(refusePopupParts, gameObject);
		refusePopup.setItem(target);
		popup.setHandler("okBT", (string name, PopupParts p) => {
			Singleton<PopupManager>.instance.hide(p);
			tabNoAccept.executeUpdateCancel(target, () => {
				m_requestList.Remove(target);
				(tabNoAccept as IFriendTab).showList(m_requestList);
			});
		});
		popup.setHandler("cancelBT", (string name, PopupParts p) => {
			Singleton<PopupManager>.instance.hide(p);
		});
	}
	#endregion

	#region 検索
	/// <summary>
	/// 紹介コードの入力
	/// </summary>
	private void e_inputReferralBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<KeyboardManager>.instance.OpenKeyboard((int mode, string text) => {
			if (mode == KeyboardManager.INPUT_OK) {
				m_referralCode = text;
				lwfBtnArea.SetText("text_referral", text);
			}
		}, m_referralCode);
	}

	/// <summary>
	/// 紹介コードで検索
	/// </summary>
	private void e_searchBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		tabSearch.executeSearch(m_referralCode);
	}

	/// <summary>
	/// おすすめを検索し直す
	/// </summary>
	private void e_recommendBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		tabSearch.executeRecommendSearch();
	}

	/// <summary>
	/// 検索したプレイヤーにフレンド申請
	/// </summary>
	private void e_applyBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		FriendSearchItem item = ev.parts.gameObject.GetComponent<FriendSearchItem>();
		GameObject row = item.gameObject;
		tabSearch.executeUpdate(item.data, () => {
			// 申請済みの行は押せないようにする
			LWFParts parts = row.GetComponent<LWFParts>();
			if (parts != null) {
				parts.SetEnableButtonMC("applyBtnMC", false, "deactivate");
			}
		});
	}
	#endregion
}
