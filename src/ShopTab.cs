/*
 * Switches between the shop's tab pages with a slide. Awake records each page's starting position,
 * keyed by instance id. A tab button selects its page and slides all pages 600 units down with
 * iTween; each finished tween calls tweenComplete, which snaps the pages to that offset and slides
 * them back to their recorded spots. UIReceiverReset stops the tweens, restores the recorded
 * positions and returns to the buy tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopTab : MonoBehaviour, UIReceiver {

    public TabParts tabParts;
    private string nextTabName;
    private Dictionary<int, Vector3> defaultPositions = new Dictionary<int, Vector3>();

	// Use this for initialization
	void Awake () {
        if(tabParts == null){
            tabParts = gameObject.GetComponent<TabParts>();
        }

        // Runs before any positions are recorded, so on the first Awake it only stops tweens;
        // registerPosition then stores the untouched positions.
        stopITween();
        foreach (GameObject g in tabParts.pages)
        {
            registerPosition(g);
        }
	}

    // !! ハンドラ系 =============================================
    // 購入タブ
    private void e_tabBuyBT(UIEvent ev)
    {
		Singleton<LWFManager>.instance.SetPushedButton ();
        nextTabName = "tabBuy";
        tabParts.setTab(nextTabName);
        this.slideOut();
    }

    // レア石タブ
    private void e_tabRareSealBT(UIEvent ev)
    {
		Singleton<LWFManager>.instance.SetPushedButton ();
        nextTabName = "tabRareSeal";
        tabParts.setTab(nextTabName);
        this.slideOut();
    }

    // 履歴タブ
    private void e_tabHistoryBT(UIEvent ev)
    {
		Singleton<LWFManager>.instance.SetPushedButton ();
        nextTabName = "tabHistory";
        tabParts.setTab(nextTabName);
        this.slideOut();
    }

    // !! UIReceiver系 ============================================
    // リセット
    public void UIReceiverReset()
    {
        this.stopITween();
        tabParts.setTab("tabBuy");
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    // !! iTween ============================================
    private void tweenComplete()
    {
        // Reached through iTween's oncomplete, targeted at this GameObject, when a page's
        // slide-out tween finishes.
        this.slideIn();
    }

    private void transformTo(GameObject go, Vector3 pos)
    {
        // Stops any running tween so it cannot move the page after the snap.
        iTween.Stop(go);
        if(go.activeSelf){
            go.transform.position = pos;
        }
    }

    private void moveTo(GameObject go, Vector3 pos, bool force = true, string oncomplete = null)
    {
        iTween.Stop(go);
        if(go.activeSelf){
            if(oncomplete == null){
                iTween.MoveTo(go, iTween.Hash(
                                 "easetype", iTween.EaseType.easeOutQuad,
                                 "x", pos.x,
                                 "y", pos.y,
                                 "z", pos.z,
                                 "time", 0.2
                                ));
            }else{
                iTween.MoveTo(go, iTween.Hash(
                                 "easetype", iTween.EaseType.easeOutQuad,
                                 "x", pos.x,
                                 "y", pos.y,
                                 "z", pos.z,
                                 "time", 0.2,
                                 "oncomplete", oncomplete,
                                 "oncompletetarget", this.gameObject
                                ));

            }
        }else if(force){
            // Inactive pages are not tweened; with force they are placed at once, otherwise they
            // stay where they are.
            go.transform.position = pos;
        }
    }

    private void slideOut()
    {
        foreach(GameObject g in tabParts.pages)
        {
            // The slide-out target is each page's recorded position moved 600 units down in y.
            this.moveTo(g, this.getPosition(g, 0, -600), true, "tweenComplete");
        }
    }

    private void slideIn()
    {
        foreach(GameObject g in tabParts.pages){
            this.transformTo(g, this.getPosition(g, 0, -600));
            this.moveTo(g, this.getPosition(g));
        }
    }

    // 初期位置の取得
    private Vector3 getPosition(GameObject go, int offsetx = 0, int offsety = 0)
    {
        // Vector3 is a struct, so the offsets change only this copy; the dictionary indexer throws
        // KeyNotFoundException for a page that was never registered.
        Vector3 pos = defaultPositions[go.GetInstanceID()];
        pos.x += offsetx;
        pos.y += offsety;

        return pos;
    }

    // 初期位置を記憶
    private void registerPosition(GameObject go)
    {
        // The first recorded position wins, so later calls cannot overwrite the rest position.
        if(!defaultPositions.ContainsKey(go.GetInstanceID())){
            defaultPositions[go.GetInstanceID()] = go.transform.position;
        }
    }

    // 初期位置の書き戻し
    private void resetPosition(GameObject go)
    {
        if(defaultPositions.ContainsKey(go.GetInstanceID())){
            go.transform.position = defaultPositions[go.GetInstanceID()];
        }
    }

    // 移動の停止
    private void stopITween()
    {
        foreach (GameObject g in tabParts.pages)
        {
            iTween.Stop(g);
            this.resetPosition(g);
        }
    }
}
