/*
 * Switches the player status screen between its main, records and comment pages and slides the tab
 * pages out and back in on each switch. Awake records each tab page's world position by instance
 * ID, and later positions are built as that stored default plus an offset. A page button activates
 * one page, selects its tab, then tweens every active page 600 units down. When that tween
 * finishes, tweenComplete snaps the pages to the lowered spot and tweens them back to their
 * defaults. UIReceiverReset and Awake stop tweens and put pages back at their stored positions.
 */
using UnityEngine;

using System.Collections.Generic;


/// <summary>
/// プレイヤーステータスタブ
/// </summary>
public class PlayerStatusTab : MonoBehaviour, UIReceiver
{
	public TabParts tabParts;
	public GameObject mainObject;
	public GameObject recordsObject;
	public GameObject editCommentObject;

	private string nextTabName;
	/// <summary>
	/// Default page positions keyed by GetInstanceID; the first recorded value is kept and never
	/// overwritten, and a page missing from it makes getPosition throw KeyNotFoundException.
	/// </summary>
	private Dictionary<int, Vector3> defaultPositions = new Dictionary<int, Vector3>();

	//--------------------------------------------------------------------------
	void Awake()
	{
		// Falls back to a TabParts on the same GameObject when none was assigned.
		if (tabParts == null) {
			tabParts = gameObject.GetComponent<TabParts>();
		}

		// タブページ取得
		mainObject = GameObject.Find("LWFParts.playerStatusPlayerStatusMain");
		recordsObject     = GameObject.Find("LWFParts.playerStatusPlayerStatusMainRecords");
		editCommentObject = GameObject.Find("LWFParts.playerStatusPlayerStatusMainEditComment");

		// No positions are registered yet, so this only stops tweens; the positions stored in the
		// loop below are whatever the pages hold after that.
		stopITween();

		foreach (var page in tabParts.pages) {
			registerPosition(page);
		}
	}

	/// <summary>
	/// 戦績画面表示ボタン押下
	/// </summary>
	void e_recordsBT(UIEvent ev)
	{
		LWFManager.instance.SetPushedButton();

		// The new page is activated before sliding so that the slide-in shows it.
		mainObject.SetActive(false);
		editCommentObject.SetActive(false);
		recordsObject.SetActive(true);

		nextTabName = "tab_records";
		tabParts.setTab(nextTabName);

		slideOut();
	}

	/// <summary>
	/// コメント画面表示ボタン押下
	/// </summary>
	void e_commentBT(UIEvent ev)
	{
		LWFManager.instance.SetPushedButton();

		mainObject.SetActive(false);
		editCommentObject.SetActive(true);
		recordsObject.SetActive(false);

		nextTabName = "tab_comment";
		tabParts.setTab(nextTabName);

		slideOut();
	}

	/// <summary>
	/// プレイヤーステータスタブ表示ボタン押下
	/// </summary>
	void e_playerStatusBT(UIEvent ev)
	{
		LWFManager.instance.SetPushedButton();

		mainObject.SetActive(true);
		editCommentObject.SetActive(false);
		recordsObject.SetActive(false);

		nextTabName = "tab_playerStatus";
		tabParts.setTab(nextTabName);

		slideOut();
	}

	//--------------------------------------------------------------------------
 	//UIReceiver必須関数
	public void UIReceiverReset()
	{
		// Restores the default tab and page, then stops tweens and resets positions so a reset
		// during a slide leaves no page offset.
		tabParts.setTab("tab_playerStatus");

		mainObject.SetActive(true);
		editCommentObject.SetActive(false);
		recordsObject.SetActive(false);

		stopITween();
	}

	//UIReceiver必須関数
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	//--------------------------------------------------------------------------
	private void tweenComplete() {
		slideIn();
	}

	//-------------------------------------------------------------------------
	private void transformTo(GameObject go, Vector3 pos) {
		// Cancels any running tween first; an inactive page keeps its current position.
		iTween.Stop(go);

		if (go.activeSelf) {
			go.transform.position = pos; 
		}
	}

	//-------------------------------------------------------------------------
	private void moveTo(GameObject go, Vector3 pos, bool force = true, string oncomplete = null) {
		// A running tween is stopped before a new one starts so two moves never fight over the
		// same page.
		iTween.Stop(go);

		if (go.activeSelf) {
			if (oncomplete == null) {
				iTween.MoveTo(go,
					iTween.Hash(
						"easetype", iTween.EaseType.easeOutQuad,
						"x", pos.x,
						"y", pos.y,
						"z", pos.z,
						"time", 0.2
					)
				);
			} else {
				iTween.MoveTo(go,
					iTween.Hash(
						"easetype", iTween.EaseType.easeOutQuad,
						"x", pos.x,
						"y", pos.y,
						"z", pos.z,
						"time", 0.2,
						"oncomplete", oncomplete,
						"oncompletetarget", gameObject
					)
				);
			}
		} else if (force) {
			// Inactive pages cannot tween, so with force set they are placed directly at the
			// target.
			go.transform.position = pos; 
		}
	}

	//-------------------------------------------------------------------------
	private void slideOut() {
		foreach (var page in tabParts.pages) {
			// Each active page gets its own 0.2 second tween whose oncomplete calls tweenComplete
			// on this object, so slideIn runs once per active page. Example: a default y of 100
			// targets y -500.
			moveTo(page, getPosition(page, 0, -600), true, "tweenComplete");
		}
	}

	//-------------------------------------------------------------------------
	private void slideIn() {
		foreach (var page in tabParts.pages) {
			// Active pages are snapped to the lowered spot and tweened home without an oncomplete,
			// which ends the chain started by slideOut.
			transformTo(page, getPosition(page, 0, -600));
			moveTo(page, getPosition(page, 0, 0));
		}
	}

	//-------------------------------------------------------------------------
	private Vector3 getPosition(GameObject go, int offsetx = 0, int offsety = 0) {
		// Vector3 is a struct, so adding offsets to the copy leaves the stored default untouched.
		// Example: default (0, 120, 0) with offsety -600 gives (0, -480, 0).
		Vector3 pos = defaultPositions[go.GetInstanceID()];
		pos.x += offsetx;
		pos.y += offsety;
		return pos;
	}

	//--------------------------------------------------------------------------
	private void registerPosition(GameObject go) {
		if (!defaultPositions.ContainsKey(go.GetInstanceID())) {
			defaultPositions[go.GetInstanceID()] = go.transform.position;
		}
	}

	//-------------------------------------------------------------------------
	private void resetPosition(GameObject go) {
		// Pages never registered are left where they are.
		if (defaultPositions.ContainsKey(go.GetInstanceID())) {
			go.transform.position = defaultPositions[go.GetInstanceID()];
		}
	}

	//--------------------------------------------------------------------------
	private void stopITween() {
		foreach (var page in tabParts.pages) {
			iTween.Stop(page);
			resetPosition(page);
		}
	}
}
