/*
 * Shows serial-code campaigns one at a time, taken from the scene's "campaign_list" data, and
 * sends a typed code to the pick endpoint for the campaign on screen. startTo resets m_index to 0
 * and calls loadCampaignData, which either shows an empty-state screen or calls showCampaign. The
 * arrow handlers move m_index and redraw, the keyboard handler stores the code in
 * m_inputedSerialCode, and the send handler posts it. On success the current entry is rebuilt
 * locally; on failure the list is reloaded from scene data.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LWF;
using UnityEngine;
using Utils;
using HTTP;
using JSON;

public class SerialCodeScene : SceneBase, UIReceiver
{
    public GameObject mainObj;
    public GameObject arrowObj;

    public LWFParts lwfMain;
    public LWFParts lwfArrow;
    public LWFParts lwfPopupBase;

    public SerialCodePopupScrollParts detailScroll;

    private GetText textDict;
    private SceneManager m_sm;

    /// <summary>
    /// Parsed campaign entries and the index of the one on screen; every handler reads the entry at
    /// m_index.
    /// </summary>
    private JsonParse[] m_campaignList;
    private int m_index;

    public string testSerialCode = string.Empty;
    /// <summary>
    /// Code the player typed for the current campaign. The keyboard callback sets it, showCampaign
    /// clears it, and e_inputOkBT sends it.
    /// </summary>
    private string m_inputedSerialCode = string.Empty;


    private static Dictionary<string, int> ask;
    private static Dictionary<string, int> asl;

    public void UIReceiverReset()
    {

    }

    public override void Init()
    {
        base.Init();
        m_sm = SceneManager.instance;
        // The ?? keeps an existing dictionary if Init runs again.
        textDict = textDict ?? new GetText("ui_serialcode");
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    /// <summary>
    /// Builds a GET for the campaign list endpoint; args is not read.
    /// </summary>
    public static RequestMessage GetSendAPI(object[] args)
    {
        RequestMessage message = RequestManager.API.get("/api/serialcode/list");

        return message;
    }

    override public void startTo(object[] args)
    {
        resetRecivers(gameObject);
        m_sm.setBackground("Images/Background/back_campus",
                           SceneManager.BackgroundType.PATTERN_RAND);
        m_sm.enableBackground();

        // The screen is hidden here, and loadCampaignData turns it back on after reading the list.
        setActiveScreen(false);
        m_index = 0;
        loadCampaignData();
    }

    /// <summary>
    /// Returning to the scene only restores the background; m_index and the displayed campaign are
    /// left as they were.
    /// </summary>
    public override void backTo(object[] args)
    {
        m_sm.setBackground("Images/Background/back_campus",
                           SceneManager.BackgroundType.PATTERN_RAND);
        m_sm.enableBackground();
    }

    private void setActiveScreen(bool flag)
    {
        mainObj.SetActive(flag);
        arrowObj.SetActive(flag);
    }

    private void loadCampaignData()
    {
        m_campaignList = sceneData["campaign_list"].ToArray();

        setActiveScreen(true);

        // With no campaigns, this shows a fixed empty state (no arrows, "nothing" input frame,
        // "none" banner, hidden check) and returns without calling showCampaign.
        if (m_campaignList.Length < 1) {
            arrowObj.SetActive(false);
            LWF.Movie inputMovie = lwfMain.lwfSearchMovieInstance("inputIdMC");
            inputMovie.GotoAndStop("nothing");
            lwfMain.SetTexture("_bannerImg", "Images/SerialCode/Banner/none");
            lwfMain.lwfSearchMovieInstance("checkMC").SetVisible(false);
            lwfMain.SetText("text_cautionTxt", textDict["NONE_CAMPAIGN"].ToString());
            return;
        }
        lwfMain.SetText("text_cautionTxt", textDict["TEXT_ATTENTION"].ToString());
        showCampaign(m_index);
    }

    private void showCampaign(int index)
    {
        // Clearing the code on every redraw stops a code typed for one campaign from being sent
        // for another after paging.
        m_inputedSerialCode = string.Empty;
        lwfMain.SetText("text_friendCode", string.Empty);

        JsonParse campaign = m_campaignList[index];

        lwfMain.SetTexture("_bannerImg", "Images/SerialCode/Banner/" + campaign["campaign_id"].ToString());
        LWF.Movie inputMovie = lwfMain.lwfSearchMovieInstance("inputIdMC");

        // A status of 1 allows input. A status of 2 shows "finished" with FIELD_INPUTED. Any other
        // value shows "finished" with FIELD_LIMITED.
        int inputStatus = campaign["input_status"].ToInt();
        if (inputStatus == 1)
        {
            inputMovie.GotoAndStop(1);
        }
        else
        {
            inputMovie.GotoAndStop("finished");

            string text = string.Empty;

            if (inputStatus == 2)
            {
                text = textDict["FIELD_INPUTED"].ToString();
            }
            else
            {
                text = textDict["FIELD_LIMITED"].ToString();
            }

            lwfMain.SetText("text_friendCode_gray", text);
        }
        // The arrow handlers change m_index with no bound check, so these visibility rules are
        // what limit it to 0..Length-1. For example, with 3 campaigns, index 0 shows only the
        // right arrow and index 2 shows only the left arrow.
        lwfArrow.lwfSearchMovieInstance("arrowLContainer").SetVisible(index > 0);
        lwfArrow.lwfSearchMovieInstance("arrowRContainer").SetVisible(index < m_campaignList.Length - 1);
    }

    private string colorTagString(string str, string colorStr = "#666666")
    {

        // For example, "ABC" becomes "<color=#666666>ABC</color>".
        return "<color=" + colorStr + ">" + str + "</color>";
    }

    private string formatDateTimeLong(Utils.DateTime date)
    {
        // Returns an empty string for a missing date. Otherwise it fills the YYMMDDHHMM template
        // by the keys year, month, day, hour and minute.
        if (date == null)
        {
            return string.Empty;
        }

        return textDict["YYMMDDHHMM"].Trans(new Hashtable() {
            {"year", date.Year},
            {"month", date.Month},
            {"day", date.Day},
            {"hour", date.Hour},
            {"minute", date.Minute}
        });
    }

    // 次へ
    private void e_arrowRBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        m_index++;
        showCampaign(m_index);
    }

    // 戻る
    private void e_arrowLBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        m_index--;
        showCampaign(m_index);
    }

    // シリアルコード入力ボタン
    private void e_inputTxtBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        // The keyboard opens with the current code as its starting text. Only INPUT_OK changes
        // anything: the label gets the gray-tagged text, while the raw text is stored for sending.
        KeyboardManager.instance.OpenKeyboard((mode, text) =>
        {
            if (mode == KeyboardManager.INPUT_OK)
            {
                lwfMain.SetText("text_friendCode", colorTagString(text));
                m_inputedSerialCode = text;
            }
        }, m_inputedSerialCode);
    }

    // キャンペーンの説明文
    private void e_bannerBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        JsonParse campaign = m_campaignList[m_index];
        PopupManager.instance.show("popupDetail", this.gameObject);

        string titleStr = textDict["TITLE_DETAIL_POPUP"].Trans(new Hashtable() {
            {"name", campaign["title"].ToString()}
        });

        lwfPopupBase.SetText("text_title", titleStr);

        detailScroll.Reset();
        detailScroll.setImageParts(campaign["campaign_id"].ToInt());

        System.Text.StringBuilder description = new System.Text.StringBuilder();

        Debug.Log(campaign["end_at"].ToString());
        // The deadline block (label, date, suffix, blank line) is added only when end_at has a
        // date format; otherwise the description starts with the reward label.
        if(Utils.DateTime.isDateTimeFormat(campaign["end_at"].ToString()))
        {

            description.Append(textDict["LABEL_DATE"].ToString());
            description.Append(formatDateTimeLong(campaign["end_at"].ToDateTime()));
            description.AppendLine(textDict["SUFFIX"].ToString());
            description.AppendLine();
        }
        description.AppendLine(textDict["LABEL_REWARD"].ToString());
        foreach (JsonParse reward in campaign["reward_list"])
        {
            IGiftEntityModel gift = (IGiftEntityModel)MEntity.Get(reward["entity_type"].ToInt(), reward["entity_id"].ToInt());

            // Rewards whose entity lookup returns null are left out of the list.
            if (gift == null)
            {
                continue;
            }

            string num = gift.GetQuantityText(reward["quantity"].ToInt());
            // Each reward line is indented four spaces, as "    <name> x <quantity text>".
            description.AppendLine("    " + gift.Name + " x " + num);
        }
        description.AppendLine();
        description.Append(campaign["detail"].ToString());
        detailScroll.setTextParts(description.ToString());
    }

    // シリアルコード送信ボタン
    private void e_inputOkBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        // A null or empty code shows an error popup and sends no request.
        if (m_inputedSerialCode == null || m_inputedSerialCode.Length < 1)
        {
            PopupManager.instance.showErrorPopup(textDict["NONE_SERIALCODE"].ToString());
            return;
        }

        // The campaign id goes in the URL path, and the code goes in the "serialcode" field.
        RequestMessage message = RequestManager.API.post("/api/serialcode/pick/" + m_campaignList[m_index]["campaign_id"].ToString());
        message.SetData("serialcode", m_inputedSerialCode);
        message.Send((response) =>
        {
            PopupManager.instance.showGetRewardPopup(response.data["reward_list"]
                , okHandler: null);

            LWF.Movie inputMovie = lwfMain.lwfSearchMovieInstance("inputIdMC");
            // For a campaign with is_duplicate set, the input is locked as already entered.
            // Otherwise the input returns to frame 1 with its label cleared, so another code can
            // be entered.
            if (m_campaignList[m_index]["is_duplicate"].ToBoolean())
            {
                inputMovie.GotoAndStop("finished");

                string text = textDict["FIELD_INPUTED"].ToString();

                lwfMain.SetText("text_friendCode_gray", text);
            }
            else
            {
                inputMovie.GotoAndStop(1);
                lwfMain.SetText("text_friendCode", string.Empty);
            }

            // API叩かずともキャンペーンデータを再構築
            Dictionary<string, object> newJson = new Dictionary<string, object>();
            // Copies every field of the current entry into a new dictionary, turning known keys
            // into plain values, so the list matches the server result without a new list request.
            foreach (var param in m_campaignList[m_index].Items)
            {
                // Duplicate campaigns get status 2, so a later showCampaign on this entry shows
                // FIELD_INPUTED. Other campaigns keep their status.
                if(param.Key == "input_status")
                {
                    if (m_campaignList[m_index]["is_duplicate"].ToBoolean())
                    {
                        newJson.Add(param.Key, 2L);
                    }
                    else
                    {
                        newJson.Add(param.Key, param.Value.ToLong());
                    }


                    continue;
                }

                object setValue = null;
                switch(param.Key)
                {
                    case "campaign_id":
                        setValue = param.Value.ToLong();
                        break;

                    case "begin_at":
                    case "title":
                    case "detail":
                    case "end_at":
                        setValue = param.Value.ToString();
                        break;

                    // reward_list keeps the campaign's list as it is, for the detail popup.
                    case "reward_list":
                        setValue = param.Value.value;
                        break;
                    case "is_duplicate":
                        setValue = param.Value.ToBoolean();
                        break;

                    default:
                        // Unknown keys keep the parsed value object as it is.
                        setValue = param.Value;
                        break;
                }

                newJson.Add(param.Key, setValue);


            }

            // 成功したので、更新する。
            m_campaignList[m_index] = new JsonParse(newJson);
        }
        , (errorResponse) =>
        {
            // On failure the list is read again from scene data and the campaign at m_index is
            // redrawn, which also clears the typed code.
            loadCampaignData();
        });
    }
}
