/*
 * Lists the player's past raid battles. GetSendAPI builds one bulk request whose first result is
 * the history and whose second is player status for the encounter_id and player_id values found in
 * it. RaidRecordListSceneInit reads these as results[0] and results[1] of sceneData. Each history
 * entry becomes a RaidRecordListItem row, and tapping a row opens raidRecordDetail with that entry
 * and the player status result.
 */
using UnityEngine;
using System.Collections;
using JSON;
using Utils;

public class RaidRecordListScene : SceneBase, UIReceiver
{
    private GameObject scrollArea;

    public override void Init()
    {
        base.Init();
        scrollArea = GameObject.Find("raidRecordList/raidRecordListScrollArea");
        GetText textDict = new GetText("ui_raid_record_list");

        scrollArea.GetComponent<ScrollParts>().SetNoneDataText(textDict["MESSAGE_NONE_RESOLUTION_HISTORY"].ToString());
    }

    public static HTTP.RequestMessage GetSendAPI(object[] args)
    {
		var bulk = HTTP.RequestManager.API.bulk();
		bulk.AddGet( "/api/raid/history/", null, "history" );
		// The player_list parameter refers to the result named "history" above, and the order of
		// the two calls fixes the result indices that RaidRecordListSceneInit reads.
		bulk.AddPost( "/api/player/status/", new Hashtable { { "player_list", "$.history..[encounter_id,player_id]" } } );

        return bulk;
    }

    public override void startTo(object[] args)
    {
        base.startTo(args);

        RaidRecordListSceneInit();
    }


    public override void backTo(object[] args)
    {
        base.backTo(args);

        // Rebuilds the list from the same sceneData on return.
        RaidRecordListSceneInit();
    }


    void RaidRecordListSceneInit()
    {
        Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
        Singleton<SceneManager>.instance.setBackground("Images/Background/raid_bg", backgroundType);

        // Indices 0 and 1 follow the order of the calls in GetSendAPI.
        SetRecordList(sceneData["results"][0]["histories"], sceneData["results"][1]["player_list"]);
    }

    private void SetRecordList(JsonParse data, JsonParse playerList)
    {
        ScrollParts.setScroll(scrollArea, data.ToList(),
            (JsonParse item, UIParts parts) =>
            {
                RaidRecordListItem view1 = parts.gameObject.GetComponent<RaidRecordListItem>();
                if (view1 == null)
                {
                    return;
                }

                view1.SetItem(item, playerList);
            }
        );
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    public void UIReceiverReset()
    {
    }

    private void e_memberDetailBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();

            RaidRecordListItem listItem = ev.parts.gameObject.GetComponent<RaidRecordListItem>();
            // Argument order is what RaidRecordDetailScene.startTo expects: the entry at index 0
            // and the player status result at index 1.
            Singleton<SceneManager>.instance.changeScene("raidRecordDetail", new object[] { listItem.myData, sceneData["results"][1] }, false, false, false);
        }
    }

}
