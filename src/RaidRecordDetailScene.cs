/*
 * Shows one raid battle in detail: boss name, level, HP, attacker count, remaining or final time,
 * finder, MVP, and a scroll list of every attack. startTo receives the battle JSON as args[0] and
 * the player status JSON, holding player_list and my_player_id, as args[1].
 * RaidRecordDetailSceneInit fills the screen from them, and backTo repeats this only once both are
 * set. Each history entry becomes a RecordMemberItem joined with its player's profile, and
 * RaidRecordMemberListItem draws each row. While the battle state is 1, Update rewrites the time
 * label every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using JSON;
using Utils;

// 持ち時間：制限時間表示
public class RaidRecordDetailScene : SceneBase, UIReceiver
{
    private JsonParse battleData;
    private JsonParse playerList;

    private GameObject scrollArea;

    private List<RecordMemberItem> memberList = new List<RecordMemberItem>();

    /// <summary>
    /// One attack row: the history entry's damage, time and combo, merged with the attacker's
    /// nickname, level and leader card taken from playerList.
    /// </summary>
    public struct RecordMemberItem
    {
        public bool isMe;
        public string playerId;
        public int leaderCardID;
        public int leaderRankID;
        public int level;
        public string playerName;
        public int damage;
        public DateTime attackTime;
        public int comboNum;

        public RecordMemberItem(JsonParse data, JsonParse playerList, string my_player_id)
        {
            playerId = data["player_id"].ToString();
            // Marks the viewer's own row so RaidRecordMemberListItem hides its details button.
            isMe = (playerId == my_player_id);

            // playerList is keyed by player id, so each attacker's profile is found through the
            // history entry's player_id.
            playerName = playerList[playerId]["nickname"].ToString();
            level = playerList[playerId]["level"].ToInt();
            leaderCardID = playerList[playerId]["leadercard"]["card_id"].ToInt();
            leaderRankID = playerList[playerId]["leadercard"]["rank_id"].ToInt();


            damage = data["damage"].ToInt();
            attackTime = data["created_at"].ToDateTime();
            comboNum = data["combo_num"].ToInt();
        }
    }

    public override void Init()
    {
        base.Init();
        scrollArea = GameObject.Find("raidRecordDetail/raidRecordDetailScrollArea");
        GetText textDict = new GetText("ui_raid_record_detail");

        scrollArea.GetComponent<ScrollParts>().SetNoneDataText(textDict["MESSAGE_NONE_COOPERATION_HISTORY"].ToString());

        // Unit-label dictionary that SetData uses for the attacker count suffix.
        _unitDict = new GetText("label_unit");
    }

    public override void startTo( object[] args )
    {
        base.startTo( args );

        // Matches the argument order of RaidRecordListScene.e_memberDetailBT: args[0] is the
        // chosen history entry and args[1] the player status result.
        playerList = (JsonParse)args[1];
        battleData = (JsonParse)args[0];

        RaidRecordDetailSceneInit();
    }

    public override void backTo( object[] args )
    {
        base.backTo( args );

        // nullだとデータ初期化前なので
        if (playerList !=null && battleData != null)
        {
            RaidRecordDetailSceneInit();
        }
    }


    private void RaidRecordDetailSceneInit()
    {
        Singleton<SceneManager>.instance.setBackground("Images/Background/raid_bg", backgroundType);
        Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);

        SetData(battleData);
    }

    GetText _unitDict;

    private void SetData(JsonParse data)
    {
        // The boss name comes from master data looked up by raidboss_id rather than from the
        // battle JSON.
        JsonParse bossMaster = MasterData.Get("raid.raidboss", (data["raidboss_id"].ToInt()));

        SetText("text_battleName", bossMaster["name"].ToString());
        SetText("text_lv", "Lv." + data["level"].ToString());
        SetText("text_bossHp", data["hp"].ToString() + "/" + data["max_hp"].ToString());
        SetText("text_memberNum", data["attacker_count"].ToString() + _unitDict["UNIT_HUMAN"].ToString());

        // 時間
        // まだ討伐してない場合
        if (battleData["state"].ToInt() == 1)
        {
            // In state 1 the live limit from SceneManager is shown, and Update keeps refreshing
            // it; in any other state the stored countdown_time is shown.
            SetText("text_limitTime2", StringUtils.StringForSeconds((int)Singleton<SceneManager>.instance.getRaidTimeLimit()));
        }
        else
        {
            SetText("text_limitTime2", StringUtils.StringForSeconds(data["countdown_time"].ToInt()));
        }

        // 発見者
        if (data.Contains("encounter_name"))
        {
            SetTextFit("text_finder2", data["encounter_name"].ToString());
        }
        else
        {
            // Blanked so a finder from a previously shown battle does not remain on screen.
            SetTextFit("text_finder2", string.Empty);
        }

        // MVP
        if (data.Contains("mvp_player_name"))
        {
            SetTextFit("text_mvp2", data["mvp_player_name"].ToString());
        }
        else
        {
            SetText("text_mvp2", string.Empty);
        }



        // 参加メンバーリストの作成
        memberList.Clear();
        // memberList is cleared just above because SetData runs again on every backTo; each entry
        // in histories yields one row.
        foreach (JsonParse i in data["histories"].ToArray())
        {
            memberList.Add(new RecordMemberItem(i, playerList["player_list"], playerList["my_player_id"].ToString()));
        }

        // スクロールにリストをセット
        ScrollParts.setScroll(scrollArea, memberList,
            (RecordMemberItem item, UIParts parts) =>{
                    // Rows without a RaidRecordMemberListItem component are left unfilled.
                    RaidRecordMemberListItem view1 = parts.gameObject.GetComponent<RaidRecordMemberListItem>();
                    if (view1 == null)
                    {
                        return;
                    }

                    view1.SetItem(item);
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

    private void e_detailTeacherBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();

            RaidRecordMemberListItem listItem = ev.parts.gameObject.GetComponent<RaidRecordMemberListItem>();
            if (listItem == null)
            {
                return;
            }

            // Opens the tapped attacker's page using the id the row stored in SetItem; the
            // viewer's own row has this button hidden.
            Singleton<SceneManager>.instance.changeScene("othersPage", new object[] { listItem.playerID }, false, false, false);
        }
    }

    void Update()
    {
        // 時間
        // まだ討伐してない場合
        if (battleData != null)
        {
            // Runs every frame while state is 1, so the countdown label follows the scene
            // manager's raid time limit.
            if (battleData["state"].ToInt() == 1)
            {
                SetText("text_limitTime2", StringUtils.StringForSeconds((int)Singleton<SceneManager>.instance.getRaidTimeLimit()));
            }
        }
    }
}
