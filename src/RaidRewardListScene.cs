/*
 * Shows raid rewards for up to two characters, each with a clear-reward list and a
 * clear-count-reward list on two tabs. startTo parses reward_data_list from args[0] into
 * raidRewardData, while backTo passes null, which keeps the parsed list and only redraws.
 * RaidRewardListSceneInit sets up the character balloons, selects entry 0 through
 * SetRaidRewardData and opens the clear-reward tab. Tapping a balloon calls SetRaidRewardData with
 * that index, which refreshes the card panel and refills both scroll lists. The tab buttons only
 * switch, through SetTag, which list object is active.
 */
using UnityEngine;
using System.Collections.Generic;
using JSON;

public class RaidRewardListScene : SceneBase, UIReceiver
{
    private GameObject clearRewardObject;
    private GameObject clearCountRewardObject;

    private GameObject clearRewardScrollObject;
    private GameObject clearCountRewardScrollObject;

    /// <summary>
    /// One reward line; isClear and clearCount are shown only on the clear-count tab.
    /// </summary>
    public struct RaidRewardItem
    {
        public bool isClear;
        public int clearCount;
        public int count;
        public int entityType;
        public int entityID;

        public RaidRewardItem(JsonParse data)
        {
            isClear = data["is_clear"].ToBoolean();
            clearCount = data["clear_count"].ToInt();
            count = data["count"].ToInt();
            entityType = data["entity_type"].ToInt();
            entityID = data["entity_id"].ToInt();
        }
    }

    /// <summary>
    /// One character's reward set: the card shown in the panel, the progress counts, the navigator
    /// text, and the two reward lists.
    /// </summary>
    public class RaidRewardData
    {
        public int cardID;
        public int cardGetCount;
        public int clearCount;
        public int nextRewardCount;
        public string rinkoText;

        public List<RaidRewardItem> clearRewardList = new List<RaidRewardItem>();
        public List<RaidRewardItem> clearCountRewardList = new List<RaidRewardItem>();

        public RaidRewardData(JsonParse data)
        {
            cardID = data["card_id"].ToInt();
            cardGetCount = data["card_get_count"].ToInt();
            clearCount = data["clear_count"].ToInt();
            nextRewardCount = data["next_reward_count"].ToInt();
            rinkoText = data["rinko_text"].ToString();

            foreach (JsonParse i in data["clear_reward_list"].ToArray())
            {
                clearRewardList.Add(new RaidRewardItem( i ) );
            }

            foreach (JsonParse i in data["clear_count_reward_list"].ToArray())
            {
                clearCountRewardList .Add(new RaidRewardItem( i ) );
            }
        }

    }

    /// <summary>
    /// Filled only from startTo's data, so it persists across backTo.
    /// </summary>
    List<RaidRewardData> raidRewardData = new List<RaidRewardData>();

    public override void Init()
    {
        base.Init();
        clearRewardObject = GameObject.Find("raidRewardList/ClearReward");
        clearCountRewardObject = GameObject.Find("raidRewardList/ClearCountReward");
        clearRewardScrollObject = GameObject.Find("raidRewardList/ClearReward/ClearRewardListScrollArea");
        clearCountRewardScrollObject = GameObject.Find("raidRewardList/ClearCountReward/ClearCountRewardListScrollArea");
    }

    public override void startTo(object[] args)
    {
        base.startTo(args);

        // Without args, RaidRewardListSceneInit is not called, so not even the background is set.
        if (args != null)
        {

            RaidRewardListSceneInit((JsonParse)args[0]);
        }
    }


    public override void backTo(object[] args)
    {
        base.backTo(args);

        // null keeps raidRewardData as parsed on the last startTo and rebuilds the display from
        // it.
        RaidRewardListSceneInit(null);
    }


    void RaidRewardListSceneInit(JsonParse data)
    {
        Singleton<SceneManager>.instance.setBackground("Images/Background/raid_bg", backgroundType);
        Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);

        if (data != null)
        {
            // Cleared so entries from an earlier visit are not appended to.
            raidRewardData.Clear();
            foreach (JsonParse i in data["reward_data_list"].ToArray())
            {
                raidRewardData.Add(new RaidRewardData(i));
            }
        }

        LWF.Movie ballonMC1 = MC("charaBalloonMC1");
        LWF.Movie ballonMC2 = MC("charaBalloonMC2");

        // Exactly two entries show two balloons. An empty list shows none, and any other count
        // shows only the first.
        if (raidRewardData.Count == 0)
        {
            ballonMC1.SetVisible(false);
            ballonMC2.SetVisible(false);
            // With no data the reward lists are not refilled, but the clear-reward tab is still
            // selected.
            SetTag(Tag.CLEAR_REWARD);
            return;
        }

        if (raidRewardData.Count == 2)
        {
            ballonMC1.SetVisible(true);
            ballonMC2.SetVisible(true);

            MCard selectCard = MCard.Get(raidRewardData[0].cardID);
            // Each balloon shows the character thumbnail of its entry's card.
            SetTexture("0_itemImg", selectCard.Charactor.GetThumbnailPath(ImageSize.Medium), "RewardTab", ballonMC1);

            selectCard = MCard.Get(raidRewardData[1].cardID);
            SetTexture("0_itemImg", selectCard.Charactor.GetThumbnailPath(ImageSize.Medium), "RewardTab", ballonMC2);
        }
        else
        {
            ballonMC1.SetVisible(true);
            ballonMC2.SetVisible(false);

            MCard selectCard = MCard.Get(raidRewardData[0].cardID);
            SetTexture("0_itemImg", selectCard.Charactor.GetThumbnailPath(ImageSize.Medium), "RewardTab", ballonMC1);
        }
        // Entry 0 is selected on every init, and the tab is reset to clear rewards.
        SetRaidRewardData(0);
        SetTag(Tag.CLEAR_REWARD);
    }

    /// <summary>
    /// Shows raidRewardData[index]. Indexes 0 and 1 also swap which balloon sits disabled on its
    /// "selected" frame; any other index skips that swap.
    /// </summary>
    private void SetRaidRewardData(int index)
    {
        // ballonボタンの有効化
        if (index == 0)
        {
            SetEnableButtonMC("charaBalloonMC1", false, "selected");
            SetEnableButtonMC("charaBalloonMC2", true, 1);
        }
        else if (index == 1)
        {
            SetEnableButtonMC("charaBalloonMC1", true, 1);
            SetEnableButtonMC("charaBalloonMC2", false, "selected");
        }

        RaidRewardData data = raidRewardData[index];
        MCard card = MCard.Get(data.cardID);
        SetTexture("0_rewardCardImg", card.GetImagePath(ImageSize.Medium));
        SetText("text_cardCharaName", card.Name);
        // The three parameter labels take p_vit, p_int and p_chr from the card's master data.
        SetText("text_sports", card.Data["p_vit"].ToString());
        SetText("text_knowledge", card.Data["p_int"].ToString());
        SetText("text_sense", card.Data["p_chr"].ToString());
        SetText("text_skillName", "test");
        SetText("text_charaName", card.Charactor.Name);
        SetText("text_clearMissionNum", data.clearCount.ToString());
        SetText("text_nextRewardNum", data.nextRewardCount.ToString());
        SetText("text_rewardMessage", data.cardGetCount.ToString());
        SetText("text_naviComment", data.rinkoText);

        // The good and bad subject ids are used directly as movie frame numbers.
        MC("criticalSubjectIconMC").GotoAndStop(card.Data["good_subject_id"].ToInt());
        MC("weakSubjectIconMC").GotoAndStop(card.Data["bad_subject_id"].ToInt());

		// Both lists are refilled for the selected character here, so SetTag only needs to toggle
		// visibility.
		ScrollParts.setScroll(clearRewardScrollObject, data.clearRewardList,
            (RaidRewardListScene.RaidRewardItem item, UIParts parts) =>
            {
                RaidRewardListItem view1 = parts.gameObject.GetComponent<RaidRewardListItem>();
                if (view1 == null)
                {
                    return;
                }

                // false selects the plain clear-reward frame in RaidRewardListItem.
                view1.SetItem(item, false);
            }
        );

        ScrollParts.setScroll(clearCountRewardScrollObject, data.clearCountRewardList,
            (RaidRewardListScene.RaidRewardItem item, UIParts parts) =>
            {
                RaidRewardListItem view1 = parts.gameObject.GetComponent<RaidRewardListItem>();
                if (view1 == null)
                {
                    return;
                }
                // true selects the clear-count frame, which shows the threshold and the clear
                // mark.
                view1.SetItem(item, true);
            }
        );
    }

    enum Tag
    {
        CLEAR_REWARD,
        CLEAR_COUNT_REWARD
    }

    /// <summary>
    /// Activates one list panel and puts its tab button on the disabled "selected" frame, while
    /// re-enabling the other tab button.
    /// </summary>
    private void SetTag(Tag tag)
    {
        switch ( tag )
        {
            case Tag.CLEAR_REWARD:
                clearRewardObject.SetActive(true);
                clearCountRewardObject.SetActive(false);

                SetEnableButtonMC("clearRewardBtnMC", false, "selected");
                SetEnableButtonMC("clearNumRewardBtnMC", true, 1);

                break;

            case Tag.CLEAR_COUNT_REWARD:
                clearRewardObject.SetActive(false);
                clearCountRewardObject.SetActive(true);

                SetEnableButtonMC("clearRewardBtnMC", true, 1);
                SetEnableButtonMC("clearNumRewardBtnMC", false, "selected");
                break;
        }
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    public void UIReceiverReset()
    {
    }

    private void e_clearRewardBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            SetTag(Tag.CLEAR_REWARD);
        }
    }

    private void e_clearNumRewardBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            SetTag(Tag.CLEAR_COUNT_REWARD);
        }
    }

    private void e_charaBalloon1BT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            // Balloon 1 maps to entry 0 here, and balloon 2 to entry 1 below.
            SetRaidRewardData(0);
        }
    }

    private void e_charaBalloon2BT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            SetRaidRewardData(1);
        }
    }
}
