/*
 * Fills one row of the scenario area list from episode, area and player-progress JSON, and works
 * out the row's stamina cost from the floor master. setItem keeps the three JSON objects in public
 * fields so the scene's tap handlers can read them later. A null player record draws the row as
 * locked and hides its extras. GetCurrentFloorCousume reads areaData and playerAreaData, so it
 * only works after setItem has stored a non-null player record.
 */
using UnityEngine;
using System.Collections;

public class ScenarioSelectAreaItem : MonoBehaviour 
{
    /// <summary>
    /// Created on the first setItem call and then shared by every row.
    /// </summary>
    private static GetText uiTextDict = null;

    public LWFParts lwfParts;
    public int areaID;
    public JSON.JsonParse episodeData;
    public JSON.JsonParse areaData;
    public JSON.JsonParse playerAreaData;

    public void setItem(JSON.JsonParse episode, JSON.JsonParse area, JSON.JsonParse player_area, bool isBiginner, bool isEvent)
    {
        if (uiTextDict == null)
        {
            uiTextDict = new GetText("ui_scenarioquest");
        }

        episodeData = episode;
        areaData = area;
        playerAreaData = player_area;

        areaID = area["id"].ToInt();
        string img_path = "Images/ScenarioQuest/Area/" + areaID;
        lwfParts.SetTexture("0_areaListImg", img_path);

        LWF.Movie buttonMovie = lwfParts.lwfSearchMovieInstance("areaListBtnMC");
        LWF.Movie scenarioMovie = lwfParts.lwfSearchMovieInstance("readScenarioBtnMC");
        LWF.Movie currentMovie = lwfParts.lwfSearchMovieInstance("currentAreaMC");
        LWF.Movie apMovie = lwfParts.lwfSearchMovieInstance("apMC");
        LWF.Movie beginnerLabelMovie = lwfParts.lwfSearchMovieInstance("beginnerLabelMC");

        if (playerAreaData != null)
        {
            // 解放済み
            buttonMovie.GotoAndStop(1);
            // The read button shows when either story was already read and the area has that
            // story. For example, a read start story with start_scenario_id 0 and an unread clear
            // story gives false.
            bool is_read_scenario = (playerAreaData["is_read_startscenario"].ToBoolean() && area["start_scenario_id"].ToInt() > 0)
                                 || (playerAreaData["is_read_clearscenario"].ToBoolean() && area["clear_scenario_id"].ToInt() > 0);
            scenarioMovie.SetVisible(is_read_scenario);

            // 解放済み
            if (area["floor_count"].ToInt() > 1)
            {
                currentMovie.SetVisible(true);
                // The shown floor is current_floor plus one, capped at floor_count. With
                // floor_count 5, current_floor 2 shows 3 and current_floor 5 shows 5.
                lwfParts.SetText("text_currentArea", 
                    uiTextDict.Trans(
                        "AREALIST_AREA_COUNT",
                        new System.Collections.Hashtable() {
                {"current", Mathf.Min(playerAreaData["current_floor"].ToInt()+1, areaData["floor_count"].ToInt())},
                {"max"    , area["floor_count"].ToString()}
            }));
            }
            else
            {
                currentMovie.SetVisible(false);
            }

            // スタミナ表示
            lwfParts.SetText("text_ap",
                uiTextDict.Trans(
                    "AREALIST_CONSUME_COUNT",
                    new System.Collections.Hashtable() {
                {"consume", GetCurrentFloorCousume()}
            }));
            beginnerLabelMovie.SetVisible(isBiginner);
        }
        else
        {
            // 未解放
            buttonMovie.GotoAndStop("deactivate");
            scenarioMovie.SetVisible(false);
            currentMovie.SetVisible(false);
            apMovie.SetVisible(false);
            beginnerLabelMovie.SetVisible(false);
        }

        LWF.Movie frameMovie = lwfParts.lwfSearchMovieInstance("areaListFrameMC");
        if (frameMovie != null)
        {
            // Event episodes use frame 2 of the frame movie and others use frame 1; rows without
            // that movie skip this step.
            if (isEvent)
            {
                // イベント
                frameMovie.GotoAndStop(2);
            }
            else
            {
                // イベントじゃない
                frameMovie.GotoAndStop(1);
            }
        }

        lwfParts.ForceExec();
    }

    /// <summary>
    /// Returns the consume value of the first floor master row for this area whose start_floor to
    /// end_floor range holds the current floor, or 0 when no row matches. With rows for floors 1–5
    /// costing 10 and floors 6–10 costing 15, current_floor 5 gives floor 6 and a cost of 15.
    /// </summary>
    private int GetCurrentFloorCousume()
    {
        // 現在のフロア数を調べる
        int currentFloor = Mathf.Min(playerAreaData["current_floor"].ToInt() + 1, areaData["floor_count"].ToInt());
        int areaId = areaData["id"].ToInt();

        // フロアマスタを使用
        JSON.JsonParse floorMaster = MasterData.GetAll("scenarioquest.floor");

        foreach (System.Collections.Generic.KeyValuePair<string, JSON.JsonParse> floorData in floorMaster.Items)
        {
            if (floorData.Value["area_id"].ToInt() == areaId &&
                floorData.Value["start_floor"].ToInt() <= currentFloor &&
                currentFloor <= floorData.Value["end_floor"].ToInt())
            {
                return floorData.Value["consume"].ToInt();
            }
        }

        return 0;
    }

}
