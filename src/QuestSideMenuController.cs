/*
 * Drives the quest screen's side menus. Awake records the starting local position of each LWF
 * element under the four menu roots, parks it at x 1000, and indexes it by name in lwfList. show
 * slides the current menu's elements out to x 1000 and the new menu's elements in from there, one
 * after another, and stores the new menu in currentMenu for the next switch. switchObj swaps the
 * normal and special quest buttons, and the event callbacks pair that swap with switching the
 * scene's list, or leave for the raid scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestSideMenuController : MonoBehaviour, UIReceiver
{
    /// メニューオブジェクト
    public GameObject questMenu;    // クエスト選択
    public GameObject questSelect;    // クエスト決定
    public GameObject readyMenu;
    public GameObject supporterMenu;

    /// シーン
    public QuestSelectScene questSelectScene;

    /// <summary>
    /// Starting local position of each registered object, keyed by instance id. An entry is added
    /// on the first resetPosition call for that object.
    /// </summary>
    private Dictionary<int, Vector3> defaultPositions = new Dictionary<int, Vector3>();
    /// <summary>
    /// LWF elements keyed by GameObject name. A later element with the same name replaces an
    /// earlier one.
    /// </summary>
    private Dictionary<string, LWFParts > lwfList = new Dictionary<string, LWFParts > ();
    /// <summary>
    /// The menu whose elements are on screen. It stays null until show is first called.
    /// </summary>
    private GameObject currentMenu = null;

    public void UIReceiverReset() {}

    public GameObject getDelegateUIReceiver() { return null; }

    public void Awake()
    {
        // All four menu fields must be assigned, because each one is searched for LWFParts
        // children.
        foreach(GameObject topObj in new GameObject[]{questMenu, questSelect, readyMenu, supporterMenu}){
            foreach(var a in topObj.GetComponentsInChildren<LWFParts>()){
                resetPosition(a.gameObject);
                lwfList[a.name]=a;
            }
        }
    }

    public void Start()
    {
    }

    /// 画面初期位置を設定
    private void resetPosition(GameObject go)
    {
        int instanceId = go.GetInstanceID();
        // On later calls the object goes back to its recorded position. On the first call the
        // position is recorded and the object is moved to x 1000, keeping y and z.
        if (this.defaultPositions.ContainsKey(instanceId)){
            go.transform.localPosition = this.defaultPositions[instanceId];
        }else{
            Vector3 defaultPosition = go.transform.localPosition;
            this.defaultPositions[instanceId] = defaultPosition;
            go.transform.localPosition =
            new Vector3(1000 ,defaultPosition.y,defaultPosition.z);
        }
    }

    private void hideCurrentMenu(){
        if(this.currentMenu != null) {
            int delay_count = 0;
            // Each element slides to x 1000, with a delay that starts at 0 for the first element
            // and grows by 0.1 s for each one after it.
            foreach (LWFParts parts in this.currentMenu.GetComponentsInChildren<LWFParts>()) {
                // Stopping any running tween first keeps an earlier slide from fighting the new
                // one.
                iTween.Stop(parts.gameObject);
                float delay = 0.1f*delay_count;
                iTween tween = iTween.MoveTo(
                        parts.gameObject,
                        iTween.Hash("easetype", "easeInQuad",
                                    "islocal",true,
                                    "x", 1000,
                                    "time", 0.2f,
                                    "delay", delay));
                delay_count ++;
            }
        }
    }
    private void show(GameObject go)
    {
        this.hideCurrentMenu ();

        this.currentMenu = go;

        // Starting the count at 1 delays the first incoming element by 0.1 s, so it starts after
        // the outgoing slides begin.
        int delay_count = 1;
        foreach(LWFParts parts in go.GetComponentsInChildren<LWFParts>()){
            iTween.Stop(parts.gameObject);
            // Putting the element back at its recorded position lets MoveFrom animate it from x
            // 1000 to where it belongs.
            resetPosition(parts.gameObject);
            float delay = 0.1f*delay_count;
            iTween tween = iTween.MoveFrom(
                    parts.gameObject,
                    iTween.Hash("easetype", "easeInQuad",
                                "islocal",true,
                                "x", 1000,
                                "time", 0.2f,
                                "delay", delay));
            delay_count ++;
        }
    }

    /// 表示するオブジェクトと非表示にするオブジェクトを指定して画面遷移させる
    private void switchObj(GameObject showObj,GameObject hideObj)
    {
        // Both objects are in lwfList, so they were recorded in Awake, and these calls return them
        // to their recorded positions.
        resetPosition(showObj);
        resetPosition(hideObj);
        // The two buttons get different depths (0.1 and 0), so they do not share a z while
        // crossing.
        showObj.transform.localPosition = new Vector3(showObj.transform.localPosition.x,showObj.transform.localPosition.y,0.1f);
        hideObj.transform.localPosition = new Vector3(hideObj.transform.localPosition.x,hideObj.transform.localPosition.y,0f);
        // The hidden button slides to x 600 over 0.3 s, while the shown button slides in from x
        // 600 starting 0.15 s later.
        iTween tween = iTween.MoveTo(
                hideObj,
                iTween.Hash("easetype", "easeInQuad",
                            "islocal",true,
                            "x", 600,
                            "time", 0.3f));
        iTween tween2 = iTween.MoveFrom(
                showObj,
                iTween.Hash("easetype", "easeInQuad",
                            "islocal", true,
                            "x", 600,
                            "delay", 0.15f,
                            "time", 0.3f));
    }
    // 以下、外部から呼ばれる関数
    /// クエスト選択ページを表示
    public void ShowQuestSelect()
    {
        this.show(questMenu);
    }
    public void ShowSuppoterMenu()
    {
        this.show(this.supporterMenu);
    }
    public void ShowReadyMenu()
    {
        this.show(this.readyMenu);
    }
    public void SetEnableRaidBtn(bool is_enable)
    {
        // Requires an element named SideMenuTimeQuest. The dictionary indexer throws a
        // KeyNotFoundException otherwise.
        this.lwfList["SideMenuTimeQuest"].gameObject.SetActive(is_enable);
    }

    #region EventCallback
    /// 特別クエストを表示
    private void e_specialQuestBT(UIEvent e)
    {
        switchObj(this.lwfList["SideMenuNormalQuest"].gameObject,this.lwfList["SideMenuSpecialQuest"].gameObject);
        this.questSelectScene.switchSpecialQuestList();
    }

    /// 通常クエストを表示
    private void e_normalQuestBT(UIEvent e)
    {
        switchObj(this.lwfList["SideMenuSpecialQuest"].gameObject,this.lwfList["SideMenuNormalQuest"].gameObject);
        this.questSelectScene.switchNormalQuestList();
    }

    /// アライ参戦クエストを表示
    private void e_timeQuestBT(UIEvent e)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        // Leaves for the raidTop scene without moving the side menus.
        Singleton<SceneManager>.instance.changeScene("raidTop", null, false, false ,false);
    }

    #endregion
}
