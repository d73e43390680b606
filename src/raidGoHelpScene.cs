/*
 * Shows a scrollable list of raid encounters the player can join as a helper. GetSendAPI builds
 * one bulk request: a GET for the encounter list, stored as "raid", and a POST for player status
 * whose player list is a path expression into that "raid" result. The scene reads the two results
 * from sceneData on both entry and return. Tapping an entry opens raid preparation, and the return
 * button either goes back or goes home, depending on the flag given to startTo.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidGoHelpScene : SceneBase, UIReceiver
{
    public GameObject scrollArea;

    /// <summary>
    /// Kept so that a tapped entry can hand the whole encounter list to the raid preparation scene.
    /// </summary>
    private JSON.JsonParse encount_list; // バー情報のをキープする用

    /// <summary>
    /// Reset to true on every startTo, so a false value from an earlier visit does not carry over
    /// when no argument is given.
    /// </summary>
    private bool _backScene = true;

    // APIコール
    public static HTTP.RequestMessage GetSendAPI(object[] args)
    {
        HTTP.BulkRequest api = HTTP.RequestManager.API.bulk();
        api.AddGet("/api/raid/encountlist/", null, "raid");

        api.AddPost("/api/player/status/", new Hashtable() { { "player_list", "$.raid..[encounter_id]" } }, null, null);

        return api;
    }

    // Use this for initialization
    public override void Init()
    {
        base.Init();

        returnButtonCallback = new System.Action<UIEvent>(e_side_returnBT);

    }

    // 遷移直後のコール
    public override void startTo(object[] args)
    {
        base.startTo(args);
        _backScene = true;
        // args[0] must be a bool, because the unchecked cast throws on any other type.
        if (args != null && args.Length >= 1)
            _backScene = (bool)args[0];

        // カウントダウンタイマーをリセット
        Singleton<SceneManager>.instance.resetRaidCountDownTime();
        Singleton<SceneManager>.instance.resetRaidComboCountdownTime();

        // 初期化
        RaidGoHelpSceneInit();

    }
    // バックしてきた時のコール
    public override void backTo(object[] args)
    {
        base.backTo(args);
        // 初期化
        RaidGoHelpSceneInit();

    }

    private void RaidGoHelpSceneInit()
    {
        Singleton<SceneManager>.instance.setBackground("Images/Background/raid_bg", backgroundType);

        Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);

        // Index 0 is read as the encounter data and index 1 as the player status, matching the
        // order in which GetSendAPI adds its two requests.
        SetData(sceneData["results"][0], sceneData["results"][1]);
    }

    //データセット
    private void SetData(JSON.JsonParse data, JSON.JsonParse playerList)
    {

        encount_list = data["encount_list"];

        List<JSON.JsonParse> stagelist = new List<JSON.JsonParse>();
        foreach (JSON.JsonParse item in data["encount_list"].ToArray())
        {
            stagelist.Add(item);
        }

        ScrollParts.setScroll(scrollArea, stagelist, (item, parts) =>
        {
            RaidGoHelpList list = parts.gameObject.GetComponent<RaidGoHelpList>();
            // Scroll parts that have no RaidGoHelpList component are left unfilled.
            if (list == null)
                return;

            list.SetItem(item , playerList["player_list"]);

        });
    }

    //デリゲート
    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    public void UIReceiverReset()
    {
    }


    private void e_goHelpBT(UIEvent ev)
    {
        // Only single taps and long presses go on; every other event kind is ignored.
        if (ev.singleTapEventp() == false && ev.longPressEventp() == false) return;

        Singleton<LWFManager>.instance.SetPushedButton();
        RaidGoHelpList item = ev.parts.gameObject.GetComponent<RaidGoHelpList>();

        RaidPrepareScene.ARGS pre_args = new RaidPrepareScene.ARGS();
        pre_args.data = item.myData;
        pre_args.isMyEncount = false;
        pre_args.encountList = encount_list;
        pre_args.isBackHelp = true;

        // Marks the encounter as someone else's, so the preparation scene receives a helper's view
        // along with the full list.
        Singleton<SceneManager>.instance.changeScene("raidPrepare", new object[] { pre_args }, false, false, false);

    }
    private void e_scenarioQuestBT(UIEvent ev)
    {
        if (ev.singleTapEventp() == false && ev.longPressEventp() == false) return;
        Singleton<LWFManager>.instance.SetPushedButton();

        Singleton<SceneManager>.instance.changeScene("scenarioSelect", null, false, false, false);

    }

    ////////////////////////////////////////////////////////
    #region UI event handling
    /// <summary>
    /// メニュー[戻る]ボタンのハンドラ
    /// </summary>
    protected void e_side_returnBT(UIEvent e)
    {
        if (e.singleTapEventp() == false && e.longPressEventp() == false)
            return;

        Singleton<LWFManager>.instance.SetCanceledButton();


        // Set from startTo's first argument, and not changed by backTo.
        if (_backScene) { // 今までの戦闘準備画面

            Singleton<SceneManager>.instance.backScene(null, false);

        } else { // ホームからの戻り

            Singleton<SceneManager>.instance.changeScene("userHome", null, true, false,false);
        }

    }
    #endregion
}
