/*
 * Fills one row of the raid history list from a history entry: boss name with a rare suffix when
 * is_rare is set, level, MVP name, finder, a win or lose label, and the boss card image. myData
 * keeps the entry so RaidRecordListScene can pass it on when the row is tapped.
 */
using UnityEngine;
using JSON;

public class RaidRecordListItem : MonoBehaviour
{
    public JsonParse myData;
    LWFParts lwfParts;
    /// <summary>
    /// Static, so the text dictionary is loaded once and shared by every row.
    /// </summary>
    static GetText textDict;

    private void Awake()
    {
        if (lwfParts == null)
        {
            lwfParts = gameObject.GetComponent<LWFParts>();
        }

        if (textDict == null)
        {
            textDict = new GetText("ui_raid_record_list");
        }
    }

    /// <summary>
    /// アイテムのデータをセットする
    /// </summary>
    public void SetItem(JsonParse data, JsonParse playerList)
    {
        // Stored before the lwfParts check, so a tapped row still carries its data even if nothing
        // was drawn.
        myData = data;

        if (lwfParts == null)
        {
            return;
        }

        JsonParse bossMaster = MasterData.Get("raid.raidboss", (data["raidboss_id"].ToInt()));

        MCard card = MCard.Get(bossMaster["card_id"].ToInt());


        // レア討伐
        if (data["is_rare"].ToBoolean())
        {
            lwfParts.SetText("text_battleName", bossMaster["name"].ToString() + textDict["MESSAGE_RAID_RARE_TEXT"].ToString());
        }
        else
        {
            lwfParts.SetText("text_battleName", bossMaster["name"].ToString());
        }
        
        lwfParts.SetText("text_lv", "Lv." + data["level"].ToString());


        if (data.Contains("mvp_player_name"))
        {
            // The text_bossHp slot shows the MVP name here and is blanked when the entry has none.
            lwfParts.SetTextFit("text_bossHp", data["mvp_player_name"].ToString());
        }
        else
        {
            lwfParts.SetText("text_bossHp", string.Empty);
        }

        lwfParts.SetTextFit("text_finder", data["encounter_name"].ToString());

        // hp at or below 0 counts as a win.
        lwfParts.SetText("text_comment", data["hp"].ToInt() <= 0 ? "win" : "lose");

        lwfParts.SetTexture("0_rewardCardImg", card.GetImagePathNF(ImageSize.Medium), null);
    }
}
