/*
 * Runs the login reward sequence from server data: an optional start-dash campaign, the monthly
 * stamp sheet, then any special-bonus popups, after which it hands off to the next movie. Init
 * prepares all three stages up front, filling textures and registering button and timeline
 * handlers. Show then picks the stage from the shared state counter and the startDash and
 * specialBonus flags. The campaign end event increments state, and the second tap on the login end
 * button jumps to SpecialBonus. The popups walk bonusCount until the list runs out and state
 * reaches End.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginBonusMovie : AbstractMovie
{
    /// <summary>
    /// These values are compared as ints through the state field, so their order matters: Show's
    /// "&lt;=" tests rely on StartDash &lt; LoginStamp &lt; SpecialBonus &lt; End.
    /// </summary>
    private enum State
    {
        StartDash,
        LoginStamp,
        SpecialBonus,
        End,
    }

    private GetText textDict;
    private JSON.JsonParse data;//サーバから受け取った状況データ
    /// <summary>
    /// startDash is set only when the server lists at least two items for the current start-dash
    /// day, and startDashNext only when the next day also has at least two.
    /// </summary>
    private bool startDash;
    private bool startDashNext;
    private bool specialBonus;

    /// <summary>
    /// Stage index cast from State. It starts at 0 (StartDash) and is moved forward by the campaign
    /// end event, the login end button and the special-bonus walk.
    /// </summary>
    private int state;

    private List<JSON.JsonParse> startDashCampaignList; //キャンペーンとして受け取るアイテムのリスト

    private Dictionary<int, JSON.JsonParse> stampList; //月ごとのログインボーナスリスト
    private List<JSON.JsonParse> specialBonusList;
    /// <summary>
    /// Index of the next special-bonus entry to show in a popup.
    /// </summary>
    private int bonusCount;

    private JSON.JsonParse m_masterData;

    /// <summary>
    /// These tap counters let the same button show a follow-up message on its first tap and advance
    /// on later taps.
    /// </summary>
    private int tapCountStartDash;
    private int tapCountLoginStamp;

    /// <summary>
    /// Shared by the campaign setup and the stamp setup, so only the first of them that runs
    /// registers a voice.
    /// </summary>
    private bool is_set_rinko_voice = false;

    public LoginBonusMovie(JSON.JsonParse json)
    {
        lwfDir = "loginBonus";
        lwfFile = "LoginBounusAnim";

        textDict = new GetText("ui_navi");
        data = json;
        // Message templates looked up by keys such as "startdash1" and "loginstamp1" and filled
        // through Trans placeholders.
        m_masterData = MasterData.GetAll("loginbonus.message");
    }

    public override void Init(MovieLWFParts lwfParts)
    {
        // The order of these calls matters: the campaign setup runs first, so when it has items it
        // takes the voice and the stamp setup skips its own.
        is_set_rinko_voice = false;
        InitStartDashCampaign(lwfParts);
        InitLoginBonus(lwfParts);
        InitSpecialBonus(lwfParts);
    }

    public override void Play(MovieLWFParts lwfParts)
    {
        Show(lwfParts);
    }

    public override void Stop(MovieLWFParts lwfParts)
    {
    }

    private void Show(MovieLWFParts lwfParts)
    {
        // Example: with startDash false, state 0 falls to the second branch and the stamp sheet
        // shows at once. With specialBonus false, state 2 falls through to GotoNextMovie, as does
        // state 3 (End).
        if (startDash && state == (int)State.StartDash)
        {
            ShowStartDashCampaign(lwfParts);
        }
        else if (state <= (int)State.LoginStamp)
        {
            ShowLoginBonus(lwfParts);
        }
        else if (specialBonus && state <= (int)State.SpecialBonus)
        {
            ShowSpecialBonus(lwfParts);
        }
        else
        {
            lwfParts.GotoNextMovie();
        }
    }

    private void InitStartDashCampaign(MovieLWFParts lwfParts)
    {
        if (data["start_dash_campaign_list"] == null)
        {
            return;
        }

        // The voice is registered whenever the list has any item, even when today has fewer than
        // the two items the campaign stage needs.
        if (data["start_dash_campaign_list"].ToList().Count >= 1)
        {
            if (!is_set_rinko_voice)
            {
                lwfParts.SetVoice(
                    "campaignMC",
                    CommonConst.GetVoicePath(0),
                    7,
                    false);
            }
            is_set_rinko_voice = true;
        }

        startDashCampaignList = data["start_dash_campaign_list"].ToList();
        int startDashCount = data["start_dash_count"].ToInt();

        List<JSON.JsonParse> currentDayItemData = new List<JSON.JsonParse>();
        List<JSON.JsonParse> nextDayItemData = new List<JSON.JsonParse>();
        int day_count = 0;
        MCard cardData = null;
        // Sorts each item into today's or tomorrow's list and puts its thumbnail into cell
        // cpItemMC{login_times}_{row}. Row becomes 2 when the previous item had the same
        // login_times. Example: login_times 1, 1, 2, 2 fill cpItemMC1_1, cpItemMC1_2, cpItemMC2_1
        // and cpItemMC2_2, so items of one day must be adjacent; a third item of the same day
        // would reuse row 2.
        foreach (JSON.JsonParse item_data in startDashCampaignList)
        {
            int loginTimes = item_data["login_times"].ToInt();
            if (loginTimes == startDashCount)
            {
                currentDayItemData.Add(item_data);
            }
            else if (loginTimes == startDashCount + 1)
            {
                nextDayItemData.Add(item_data);
            }

            int row = 1;

            if (day_count == loginTimes)
            {
                row += 1;
            }

            day_count = loginTimes;

            IEntityModel entity = MEntity.Get(item_data["entity_type"].ToInt(), item_data["entity_id"].ToInt());
            lwfParts.SetTexture("0_itemImg", entity.GetThumbnailPath(ImageSize.Small), lwfParts.lwfSearchMovieInstance("cpItemMC" + loginTimes + "_" + row));

            // cardData ends up as the last card-type entity in the whole list, not necessarily one
            // of tomorrow's items.
            if (entity.IsCard == true)
            {
                cardData = (MCard)entity;
            }
        }

        // With fewer than two items for today, startDash stays false and Show skips the campaign
        // stage, even though the cell thumbnails above were already set.
        if (currentDayItemData.Count < 2)
        {
            return;
        }

        if (nextDayItemData.Count >= 2)
        {
            //nextday capaign exist
            startDashNext = true;
        }

        startDash = true;

        lwfParts.SetTexture("popUpWindow_Sx", "Images/Background/popUpWindow_Sx", null);

        // Only the first two items of each day fill the large today and next slots.
        IEntityModel todayItem1 = MEntity.Get(currentDayItemData[0]["entity_type"].ToInt(), currentDayItemData[0]["entity_id"].ToInt());
        IEntityModel todayItem2 = MEntity.Get(currentDayItemData[1]["entity_type"].ToInt(), currentDayItemData[1]["entity_id"].ToInt());
        lwfParts.SetTexture("0_itemImgL", todayItem1.GetThumbnailPath(ImageSize.Medium), lwfParts.lwfSearchMovieInstance("todaysItemMC1"));
        lwfParts.SetTexture("0_itemImgL", todayItem2.GetThumbnailPath(ImageSize.Medium), lwfParts.lwfSearchMovieInstance("todaysItemMC2"));

        lwfParts.SetTextFit("text_todaysItem1", todayItem1.GetNameWithQuantityInnerText(currentDayItemData[0]["quantity"].ToInt()));
        lwfParts.SetTextFit("text_todaysItem2", todayItem2.GetNameWithQuantityInnerText(currentDayItemData[1]["quantity"].ToInt()));

        if (startDashNext)
        {
            IEntityModel nextItem1 = MEntity.Get(nextDayItemData[0]["entity_type"].ToInt(), nextDayItemData[0]["entity_id"].ToInt());
            IEntityModel nextItem2 = MEntity.Get(nextDayItemData[1]["entity_type"].ToInt(), nextDayItemData[1]["entity_id"].ToInt());
            lwfParts.SetTexture("0_itemImgL", nextItem1.GetThumbnailPath(ImageSize.Medium), lwfParts.lwfSearchMovieInstance("text_nextItemMC1"));
            lwfParts.SetTexture("0_itemImgL", nextItem2.GetThumbnailPath(ImageSize.Medium), lwfParts.lwfSearchMovieInstance("text_nextItemMC2"));
            lwfParts.SetTextFit("text_nextItem1", nextItem1.GetNameWithQuantityInnerText(nextDayItemData[0]["quantity"].ToInt()));
            lwfParts.SetTextFit("text_nextItem2", nextItem2.GetNameWithQuantityInnerText(nextDayItemData[1]["quantity"].ToInt()));

            if (cardData != null)
            {
                lwfParts.SetTexture("0_cardImg", cardData.GetImagePath(ImageSize.Short));
            }
        }

        // Marks the days before today as done. Example: start_dash_count 3 greys out grayOutMC1
        // and grayOutMC2, while day 3 plays its stamp later from campaignNext3BT.
        for (int i = 1; i < data["start_dash_count"].ToInt(); i++)
        {
            LWF.Movie nowStampDayMovie = lwfParts.lwfSearchMovieInstance("grayOutMC" + i);
            nowStampDayMovie.GotoAndPlay("stamp_done");
        }

        // When a next-day campaign exists, a tap moves to its preview (campaignStart2). Without
        // one, the first tap shows the startdash4 message and any later tap plays the closing
        // animation and the character's exit.
        SetEvent(
            "campaignNext1BT",
            delegate
            {
                if (startDashNext)
                {
                    lwfParts.SetText("text_comment", getTextForStartDashBounus2());
                    lwfParts.lwfSearchMovieInstance("campaignMC").GotoAndPlay("campaignStart2");
                }
                else
                {
                    if (tapCountStartDash == 0)
                    {
                        lwfParts.SetText("text_comment", getTextForStartDashBounus4());
                    }
                    else
                    {
                        lwfParts.lwfSearchMovieInstance("campaignMC").GotoAndPlay("campaignStart5");
                        lwfParts.lwfSearchMovieInstance("chara01").GotoAndPlay("exit");
                    }
                    tapCountStartDash++;
                }
            }
        );

        SetEvent(
            "campaignNext2BT",
            delegate
            {
                lwfParts.SetText("text_comment", getTextForStartDashBounus5());
                // This follows the next-day preview: it shows the startdash5 message and chains
                // campaignStart3.
                lwfParts.AddChain(new ChainData(lwfParts.lwfSearchMovieInstance("campaignMC"), "campaignStart3"));
            }
        );

        SetEvent(
            "campaignNext3BT",
            delegate
            {
                lwfParts.SetText("text_comment", getTextForStartDashBounus3());
                lwfParts.AddChain(new ChainData(lwfParts.lwfSearchMovieInstance("campaignMC"), "campaignStart4"));
                lwfParts.SetSkipPoint();
                // Today's grey cell plays its stamp after the skip point, using the startDashCount
                // captured when Init ran.
                lwfParts.AddChain(new ChainData(lwfParts.lwfSearchMovieInstance("grayOutMC" + startDashCount.ToString()), "stamp_play"));
            }
        );

        SetEvent(
            "campaignNext4BT",
            delegate
            {
                lwfParts.lwfSearchMovieInstance("campaignMC").GotoAndPlay("campaignStart5");
                lwfParts.lwfSearchMovieInstance("chara01").GotoAndPlay("exit");
            }
        );

        lwfParts.lwfObject.SetEventHandler(
            "e_campaignEnd",
            delegate
            {
                // Moving state from StartDash to LoginStamp makes Show open the stamp sheet.
                state++;
                Show(lwfParts);
            }
        );
    }

    private void ShowStartDashCampaign(MovieLWFParts lwfParts)
    {
        lwfParts.lwfObject.lwf.rootMovie.GotoAndPlay("campaign");

        lwfParts.SetText("text_charaname", textDict["NAME"].ToString());
        lwfParts.SetTexture("0_card_dum", CommonConst.GetImagePath(ImageSize.Large));

        // Fills the startdash1 template with today's count and the names of today's two rewards.
        List<string> entityName = getEntityTextForStartDash(data["start_dash_count"].ToInt());
        string message = m_masterData["startdash1"]["message"].Trans(new Hashtable(){
            { "count", data["start_dash_count"].ToString() },
            { "reward1", entityName[0] },
            { "reward2", entityName[1] }
        });

        lwfParts.SetText("text_comment", message);
        lwfParts.lwfSearchMovieInstance("chara01").GotoAndPlay("entry");
    }

    private void InitLoginBonus(MovieLWFParts lwfParts)
    {
        lwfParts.SetText("text_month", data["month"].ToInt());

        stampList = new Dictionary<int, JSON.JsonParse>();

        foreach (JSON.JsonParse stampData in data["stamp_list"].ToList())
        {
            // Keyed by day of the month; a later entry for the same day replaces an earlier one.
            stampList[stampData["day"].ToInt()] = stampData;
        }

        if (!is_set_rinko_voice)
        {
            lwfParts.SetVoice(
                "loginMC",
                CommonConst.GetVoicePath(0),
                41,
                false);
        }
        is_set_rinko_voice = true;

        // The stamp sound is attached to the cell for today's stamp_count, which is the cell that
        // plays stamp_play in ShowLoginBonus.
        lwfParts.SetSE("stamp" + data["stamp_count"].ToString(), "stamp", 16, false);
    }

    private void ShowLoginBonus(MovieLWFParts lwfParts)
    {
        lwfParts.SetText("text_charaname", textDict["NAME"].ToString());
        lwfParts.SetTexture("0_card_dum", CommonConst.GetImagePath(ImageSize.Large));

        lwfParts.lwfObject.lwf.rootMovie.GotoAndPlay("login");
        // ForceExec applies the jump to the login frame at once, so the instances searched below
        // belong to that frame.
        lwfParts.lwfObject.lwf.ForceExec(null, null);

        // loginStart2 is used when the start-dash campaign list has at least one entry;
        // loginStart1 is used otherwise.
        if (data["start_dash_campaign_list"].ToList().Count < 1)
        {
            lwfParts.lwfSearchMovieInstance("loginMC").GotoAndPlay("loginStart1");
        }
        else
        {
            lwfParts.lwfSearchMovieInstance("loginMC").GotoAndPlay("loginStart2");
        }

        // The sheet has 36 cells (1 to 36). Each cell shows its day's reward thumbnail or the
        // blank frame, and cells before today show as already stamped. Example: stamp_count 5
        // marks stamps 1 to 4 done and leaves 5 to 36 empty, then stamp5 plays its animation.
        for (int i = 1; i < 37; i++)
        {
            lwfParts.lwfSearchMovieInstance("sheet" + i).GotoAndStop(i);

            if (stampList.ContainsKey(i))
            {
                IEntityModel entity = MEntity.Get(stampList[i]["entity_type"].ToInt(), stampList[i]["entity_id"].ToInt());
                lwfParts.SetTexture("0_itemImg", entity.GetThumbnailPath(ImageSize.Small), lwfParts.lwfSearchMovieInstance("sheet" + i));
            }
            else
            {
                lwfParts.lwfSearchMovieInstance("sheet" + i).GotoAndStop("blank");
            }

            if (data["stamp_count"].ToInt() > i)
            {
                lwfParts.lwfSearchMovieInstance("stamp" + i).GotoAndStop("stamp_done");
            }
            else
            {
                lwfParts.lwfSearchMovieInstance("stamp" + i).GotoAndStop("none");
            }
        }

        lwfParts.lwfSearchMovieInstance("stamp" + data["stamp_count"].ToString()).GotoAndPlay("stamp_play");

        int todayStamp = data["stamp_count"].ToInt();
        // stampList must hold entries for day stamp_count and for day 1, or these indexers throw
        // KeyNotFoundException.
        JSON.JsonParse todayStampData = stampList[todayStamp];

        DateTime dateTime = DateTime.Today;

        JSON.JsonParse nextStamp = stampList[1];
        // Picks the reward to preview for tomorrow: day 1 once stamp_count reaches the number of
        // days in the current month, otherwise the next day's entry, or null when there is none.
        // Example: stamp_count 30 in a 30-day month previews day 1, and stamp_count 12 previews
        // day 13 if it is listed.
        if (data["stamp_count"].ToInt() >= DateTime.DaysInMonth(dateTime.Year, dateTime.Month))
        {
            //next month
            nextStamp = stampList[1];
        }
        else if (stampList.ContainsKey(todayStamp + 1))
        {
            nextStamp = stampList[todayStamp + 1];
        }
        else
        {
            nextStamp = null;
        }

        IEntityModel todayItem = MEntity.Get(todayStampData["entity_type"].ToInt(), todayStampData["entity_id"].ToInt());
        string stampMessage = m_masterData["loginstamp1"]["message"].Trans(
			new Hashtable(){
			{"count", data["stamp_count"].ToString()},
			{"reward",todayItem.GetNameWithQuantity(todayStampData["quantity"].ToInt())},
        });

        lwfParts.SetText("text_comment", stampMessage);

        SetEvent(
            "loginEndBT",
            delegate
            {
                // The first tap previews tomorrow's reward with loginstamp2, leaving the shown
                // text unchanged when there is none. Any later tap moves to the special-bonus
                // stage.
                if (tapCountLoginStamp == 0)
                {
                    if (nextStamp != null)
                    {
                        IEntityModel item = MEntity.Get(nextStamp["entity_type"].ToInt(), nextStamp["entity_id"].ToInt());

                        stampMessage = m_masterData["loginstamp2"]["message"].Trans(
                            new Hashtable(){
                    {"reward",item.GetNameWithQuantity(nextStamp["quantity"].ToInt())},
                });

                        lwfParts.SetText("text_comment", stampMessage);
                    }
                    else
                    {
                        stampMessage = string.Empty;
                    }
                }
                else
                {
                    // Setting state directly makes Show either open the popups or, with no special
                    // bonus, go to the next movie.
                    state = (int)State.SpecialBonus;
                    Show(lwfParts);
                }

                tapCountLoginStamp++;
            }
        );
    }

    private void InitSpecialBonus(MovieLWFParts lwfParts)
    {
        if (data["special_bonus"] == null)
        {
            return;
        }

        // specialBonus gates the popup stage in Show, and the walk through the list restarts at
        // index 0.
        specialBonus = true;
        specialBonusList = data["special_bonus"].ToList();
        bonusCount = 0;
    }

    private void ShowSpecialBonus(MovieLWFParts lwfParts)
    {
        // Stops at the end of the list or at the first null entry, then End makes Show go to the
        // next movie.
        if (specialBonusList.Count <= bonusCount || specialBonusList[bonusCount] == null)
        {
            state = (int)State.End;
            Show(lwfParts);
            return;
        }

        JSON.JsonParse bonusData = specialBonusList[bonusCount];
        IEntityModel entity = MEntity.Get(bonusData["entity_type"].ToInt(), bonusData["entity_id"].ToInt());
        string title = bonusData["title"].ToString();
        string message = bonusData["message"].ToString();
        string entityImgPath = entity.GetThumbnailPath(ImageSize.Medium);

        // Both callbacks hide the popup and call this method again, so the bonuses appear one
        // popup after another.
        Singleton<PopupManager>.instance.showPopup(
            message,
            title,
            Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
            entityImgPath,
                delegate(string name, PopupParts popup)
                {
                    popup.hide();
                    ShowSpecialBonus(lwfParts);
                },
                delegate(string name, PopupParts popup)
                {
                    popup.hide();
                    ShowSpecialBonus(lwfParts);
                }
        );

        // Advanced after the popup is requested, so the callback's call shows the following entry.
        bonusCount++;
    }

    /// <summary>
    /// Returns two reward names with quantities for the given login count, taken from the first two
    /// matching campaign entries. With a single match, one null is added, which gives [name, ""].
    /// </summary>
    private List<string> getEntityTextForStartDash(int count)
    {
        //指定されたログイン回数のキャンペーン取得
        List<JSON.JsonParse> campaignList = new List<JSON.JsonParse>();
        foreach (JSON.JsonParse campaign in data["start_dash_campaign_list"])
        {
            if (campaign["login_times"].ToInt() == count)
            {
                campaignList.Add(campaign);
            }
        }

        if (campaignList.Count < 2)
        {
            campaignList.Add(null);
        }

        //アイテムキャンペーン用テキスト生成
        List<string> entityName = new List<string>();
        for (int i = 0; i < 2; i++)
        {
            JSON.JsonParse campaign = campaignList[i];
            if (campaign == null)
            {
                entityName.Add(string.Empty);
                continue;
            }

            IEntityModel entityModel = MEntity.Get(campaign["entity_type"].ToInt(), campaign["entity_id"].ToInt());
            entityName.Add(entityModel.GetNameWithQuantity(campaign["quantity"].ToInt()));
        }

        return entityName;
    }

    private string getTextForStartDashBounus2()
    {
        // Uses the next day's count, so the message names tomorrow's two rewards.
        List<string> entityName = getEntityTextForStartDash(data["start_dash_count"].ToInt() + 1);

        string message = m_masterData["startdash2"]["message"].Trans(
               new Hashtable(){
                {"reward1",entityName[0]},
                {"reward2",entityName[1]},
        });
        return message;
    }

    private string getTextForStartDashBounus3()
    {
        //スタンプボタンがタップされたあとのメッセージ
        string stampstartDash3 = m_masterData["startdash3"]["message"].ToString();
        return stampstartDash3;
    }

    private string getTextForStartDashBounus4()
    {
        //あらかじめログインされていた状態の場合コメント

        string message = m_masterData["startdash4"]["message"].ToString();
        return message;
    }

    private string getTextForStartDashBounus5()
    {
        string message = m_masterData["startdash5"]["message"].ToString();
        return message;
    }

}
