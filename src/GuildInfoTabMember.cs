/*
 * Drives the member tab. InitScreen fetches /api/guild/index/, refreshes GuildData.data and fills
 * a scroll list of GuildInfoMemberList rows sorted by role. Row buttons open another member's page
 * or greet one member, and the bulk button greets every other member. Greeting runs through three
 * popups: the greet request opens popup 1 with a default comment, its OK opens popup 2, and popup
 * 2's OK posts the comment and shows popup 3 with the result. m_comment, m_listPlayer,
 * m_targetPlayerID and m_blessResult carry state between these steps, and a null m_listPlayer
 * marks a single greeting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JSON;
using Utils;
using HTTP;

// ギルド情報シーン_メンバータブ
public class GuildInfoTabMember : MonoBehaviour, UIReceiver, IGuildInfoTab
{
    // LWFパーツ
    public LWFParts lwfParts = null;

    // スクロールのゲームObject
    private GameObject scrollObject;

    // あいさつポップアップ
    public FriendPopupGreet1 greet1Popup;
    public FriendPopupGreet2 greet2Popup;
    public FriendPopupGreet3 greet3Popup;
    // あいさつポップアップ用lwfParts
    public LWFParts greetLwfParts;
    // ポップアップ
    private PopupParts openedPopup;

    // あいさつポップアップで渡す値
    // あいさつ文章
    private String m_comment = String.Empty;

    // 対象プレイヤーリスト
    private List<String> m_listPlayer;

    // 対象プレイヤーID
    private String m_targetPlayerID = String.Empty;

    // 結果情報取得
    private JsonParse m_blessResult;

     // 文言取得
    private GetText _unitDict;

    // 初期化
    public void Awake()
    {
        // Found by name in the loaded scene, so the scroll object must be active when this
        // component wakes.
        scrollObject = GameObject.Find("memberScroll");
        // An Inspector value wins; otherwise the parts are found by object name.
        lwfParts = lwfParts ?? GameObject.Find("LWFParts.guildInfoMemberBase").GetComponent<LWFParts>();

        _unitDict = new GetText("label_unit"); 
    }

    // データをサーバから取得し、各要素を設定
    public void InitScreen()
    {
        // Always requests fresh data instead of reading the cache, and stores the response in
        // GuildData.data only after joined is confirmed.
        HTTP.RequestMessage reqmsg = HTTP.RequestManager.API.get("/api/guild/index/");

        reqmsg.Send(response =>
        {
            // ギルドに加入していない場合は
            Boolean joined = response.data["joined"].ToBoolean();
            // A player no longer in a guild is sent to freeGuild and nothing on the tab is filled.
            if (!joined)
            {
                // ギルド加入しているか確認して画面遷移
                SceneManager sceneManager = Singleton<SceneManager>.instance;
                sceneManager.changeScene(
                        "freeGuild",
                        null, false, false);

                // 終了
                return;
            }

            GuildData.data = response.data;

            // メンバー一覧をセット
            List<JsonParse> member = response.data["member_list"].ToList();
            
            // 人数上限
            lwfParts.SetTextFit("text_member", member.Count.ToString() + "/" + response.data["guild"]["limit_member_count"].ToString() + _unitDict["UNIT_HUMAN"].ToString());

            // ロール等でリストをソート
            member.Sort((j1, j2) =>
            {
                // Ascending role value, so roles 2, 0, 1 sort as 0, 1, 2; List.Sort is not stable,
                // so members with equal roles may come in any order.
                return j1["role"].ToInt() - j2["role"].ToInt();
            });

            ScrollParts.setScroll(scrollObject, member, (item, parts) =>
            {
                GuildInfoMemberList guildInfoMemberList = parts.gameObject.GetComponent<GuildInfoMemberList>();
                // Rows without a GuildInfoMemberList component are left untouched.
                if (guildInfoMemberList == null)
                {
                    return;
                }
                guildInfoMemberList.setItem(item);
            });
        });
    }

    // 会いに行くボタン
    private void e_visitMemberBT(UIEvent ev)
	{
		// Opens the page of the player whose record setItem stored on the tapped row.
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
            Singleton<LWFManager>.instance.SetPushedButton();

            GuildInfoMemberList list = ev.parts.gameObject.GetComponent<GuildInfoMemberList>();
            
            Singleton<SceneManager>.instance.changeScene("othersPage", new System.Object[] { list.player["player_id"].ToString() }, false, false);
        }
    }

    // 一括挨拶ボタン
    private void e_allGreetingBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();

        // メンバーリストの取得
        var memberInfo = GuildData.data["member_list"];

        // 自身を消したリストを作成
        List<JSON.JsonParse> memberList = new List<JSON.JsonParse>();
        // Reads the cached GuildData.data, so the list comes from the last fetch; the viewer's own
        // entry is left out.
        foreach(JSON.JsonParse json in memberInfo.ToArray()) {
            if(!json["is_self"].ToBoolean()) {
                memberList.Add(json);
            }
        }

        // メンバーが０の場合
        if (memberList.Count == 0)
        {
            // メッセージ
            var messageNoData = FriendUtil.friendTextDict["MESSAGE_GREET_NO_DATA"].ToString();
            // With nobody else to greet, only a notice is shown.
            Singleton<PopupManager>.instance.showPopup(
                messageNoData,
                Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
                string.Empty, null, null);
            return;
        }

        // メンバーが１人だけの場合は通常の挨拶を呼ぶ
        if (memberList.Count == 1)
        {
             // 通常挨拶(相手はメンバーリストの一人目)
            executeGreet(memberList.ToArray()[0]);
       }
        else
        {
            // 一括挨拶(相手はメンバーリスト以下)
            executeBulkGreet(memberList.ToArray());
        }
    }

    // 挨拶ボタン
    private void e_inviteBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();

        GuildInfoMemberList input = ev.parts.gameObject.GetComponent<GuildInfoMemberList>();

        // Greets the member whose row was tapped, using the record setItem stored in player.
        executeGreet(input.player);
    }

    /// <summary>
    /// ポップアップ1の処理
    /// </summary>
    /// <param name="button_name">押されたボタンの名前</param>
    /// <param name="popup">押されたボタンがついていたポップアップ</param>
    private void popupHandlerGreet1(string button_name, PopupParts popup)
    {
        // Popup 1 is closed before popup 2 opens, so openedPopup refers to the one now shown.
        Singleton<PopupManager>.instance.hide(openedPopup);

        openedPopup = Singleton<PopupManager>.instance.show("Popup.friendPopupPopUpGreeting2", base.gameObject);
        openedPopup.setHandler("okBT", new PopupParts.PopupHandler(popupHandlerGreet2));
        openedPopup.setHandler("cancelBT", new PopupParts.PopupHandler(popupHandlerGreet2Cancel));

        // The count shown is 1 for a single greeting (m_listPlayer null) or the number of targets
        // for a bulk greeting, e.g. 4 ids give 4.
        int listCount = 1;
        if (m_listPlayer != null)
        {
            listCount = m_listPlayer.Count;
        }
        greet2Popup.setItem(m_comment, listCount);
    }

    /// <summary>
    /// ポップアップ2の処理
    /// </summary>
    /// <param name="button_name">押されたボタンの名前</param>
    /// <param name="popup">押されたボタンがついていたポップアップ</param>
    private void popupHandlerGreet2(string button_name, PopupParts popup)
    {
        // A single greeting posts to comment/ plus m_targetPlayerID; a bulk one posts to
        // bulkcomment/ with the same id list the bulk greet used.
        Singleton<PopupManager>.instance.hide(openedPopup);

        // 挨拶実行
        var url = "/api/greet/comment/" + m_targetPlayerID;
        if (m_listPlayer != null) {
            url = "/api/greet/bulkcomment/";
        }
        HTTP.RequestMessage req = HTTP.RequestManager.API.post(url);

        // 挨拶する場合にコメントをサーバへ持たせる
        req.SetData("comment", m_comment);

        // 一括挨拶の場合にリストをサーバへ持たせる
        if (m_listPlayer != null) {
            req.SetData("target_player_ids", m_listPlayer);
        }

        req.Send((responce) =>
        {
           // ポップアップ3を表示
            openedPopup = Singleton<PopupManager>.instance.show("Popup.friendPopupPopUpGreeting3", base.gameObject);
            int listCount = 1;
            if (m_listPlayer != null)
            {
                listCount = m_listPlayer.Count;
            }
            greet3Popup.setItem(responce.data, listCount);
        });
    }

    /// <summary>
    /// ポップアップ2_1の処理
    /// </summary>
    /// <param name="button_name">押されたボタンの名前</param>
    /// <param name="popup">押されたボタンがついていたポップアップ</param>
    private void popupHandlerGreet2Cancel(string button_name, PopupParts popup)
    {
        // Cancelling popup 2 goes back to popup 1, rebuilt from the saved m_blessResult with the
        // current m_comment, so an edited comment is kept.
        Singleton<PopupManager>.instance.hide(openedPopup);

        // ポップアップ1を表示
        openedPopup = Singleton<PopupManager>.instance.show("Popup.friendPopupPopUpGreeting1", base.gameObject);
        openedPopup.setHandler("okBT", new PopupParts.PopupHandler(popupHandlerGreet1));
        greet1Popup.setItem(m_blessResult, m_comment);
    }

    /// <summary>
    /// 通常挨拶用の関数
    /// </summary>
    public void executeGreet(JsonParse json)
    {
        // 挨拶本体
        HTTP.RequestMessage req = HTTP.RequestManager.API.post("/api/greet/greet/" + json["player_id"].ToString());

        // Greeting state is saved only when the response arrives; until then the fields hold the
        // previous greeting's values.
        req.Send((responce) =>
        {
            // ポップアップ1を表示
            openedPopup = Singleton<PopupManager>.instance.show("Popup.friendPopupPopUpGreeting1", base.gameObject);
            openedPopup.setHandler("okBT", new PopupParts.PopupHandler(popupHandlerGreet1));
            greet1Popup.setItem(responce.data, null);

            // 挨拶した対象プレイヤーIDを挨拶用コメント最終送信用として保存
            m_targetPlayerID = json["player_id"].ToString();

            // デフォルトコメントを保存
            m_comment = responce.data["default_comment"].ToString();

            // 結果を保存
            m_listPlayer = null;
            // Setting m_listPlayer to null marks this as a single greeting for the popup 2
            // handlers, and m_blessResult lets a cancel in popup 2 rebuild popup 1.
            m_blessResult = responce.data;
        });
    }

    /// <summary>
    /// 一括挨拶用の関数
    /// </summary>
    public void executeBulkGreet(JsonParse[] jsonList)
    {
        // 挨拶本体
        HTTP.RequestMessage req = HTTP.RequestManager.API.post("/api/greet/bulkgreet/");

        // リクエストボディセット
        m_listPlayer = new List<String>();
        // m_listPlayer is filled before the request is sent and is reused by popup 2 for the bulk
        // comment and the target count.
        foreach(JsonParse json in jsonList) {
            m_listPlayer.Add(json["player_id"].ToString());
            Debug.Log(json["player_id"].ToString());
        }
        req.SetData("target_player_ids", m_listPlayer);

        req.Send((responce) =>
        {
            // ポップアップ1を表示
            openedPopup = Singleton<PopupManager>.instance.show("Popup.friendPopupPopUpGreeting1", base.gameObject);
            openedPopup.setHandler("okBT", new PopupParts.PopupHandler(popupHandlerGreet1));
            greet1Popup.setItem(responce.data, null);

            // 一括挨拶なので対象プレイヤーIDは空にしておく
            m_targetPlayerID = String.Empty;

            // デフォルトコメントを保存
            m_comment = responce.data["default_comment"].ToString();

            // 結果を保存
            m_blessResult = responce.data;
        });
    }

    /// <summary>
    /// ポップアップ3の「戻る」ボタン
    /// </summary>
    private void e_cancelvBT(UIEvent ev)
    {
        // Closes whichever popup openedPopup currently holds.
        Singleton<LWFManager>.instance.SetCanceledButton();
        Singleton<PopupManager>.instance.hide(openedPopup);
    }

    /// <summary>
    /// ポップアップ3の「挨拶を追加する」テキストボタン
    /// </summary>
    private void e_txtInputBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();

        // キーボード表示
        Singleton<KeyboardManager>.instance.OpenKeyboard((mode, text) =>
        {
            // OKの場合
            if (mode == KeyboardManager.INPUT_OK)
            {
                // The keyboard opens with m_comment as its text; only an OK result updates it,
                // setting text_comment on the greeting parts with a line count of 3 and storing
                // the text as the comment that will be sent.
                greetLwfParts.SetTextFitLineCount("text_comment", 3, text);
                m_comment = text;
            }
        }, m_comment);
    }

    // UIReceiverの処理
    public void UIReceiverReset()
    {
    }

    // UIReceiverの処理
    public GameObject getDelegateUIReceiver()
    {

        return null;
    }
}
