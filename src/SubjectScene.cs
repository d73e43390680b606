/*
 * Shows the subject list screen: the bulk request from GetSendAPI fetches the list, and LoadData
 * sorts it with completed subjects first and hands it to a scroll area whose rows are SubjectList
 * components. Tapping a row either claims a finished, unclaimed reward through a POST and then
 * rebuilds the list and shows a popup, or switches to the scene that matches the subject's
 * condition type. Init must run before LoadData or showClearPopup, since both read m_uitext.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using JSON;

public class SubjectScene : SceneBase, UIReceiver{
    public List<JsonParse> subjects;
    
    GetText m_uitext;
    private enum CATEGORY_TYPE : int
    {
        Review = 1,
        QuestLevel = 2,
        PointGachaCount = 3,
        BuildupCount = 4,
        LimitBreakCount = 5,
        PlayerLevel = 6,
        EncountRaidWinCount = 7,
        PvpWinCount = 8,
        PvpDeck = 9,
        QuestDeck = 10,
        Deck = 11,
        RareSeal = 12,
        QuestClear = 13,
        GvgJoin = 14,
    }

    public void UIReceiverReset()
    {
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }
    
    /// <summary>
    /// Bundles one GET into a bulk request; LoadData reads subject_list from the first entry of
    /// sceneData results.
    /// </summary>
    public static HTTP.RequestMessage GetSendAPI(object[] args)
    {
        var bulk = HTTP.RequestManager.API.bulk();
        bulk.AddGet("/api/subject/list");
        return (HTTP.RequestMessage)bulk;
    }
    public override void Init()
    {
        base.Init();
        if (null == m_uitext)
        {
            m_uitext = new GetText("ui_subject");
        }
    }
    
    public override void startTo(object[] args)
    {
        resetRecivers(gameObject);
        SceneManager sceneMng = SceneManager.instance;
        sceneMng.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
        sceneMng.enableBackground();
        // A true first argument calls SetSceneBackReturn(true) on the global menu; if args is
        // non-null, index 0 must hold a bool or the cast throws.
        if (args != null && (bool)args[0])
        {
            SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(true);
        }
        LoadData();
    }
    
    /// <summary>
    /// Returning to this scene only restores the background; the list is not reloaded.
    /// </summary>
    public override void backTo(object[] args)
    {
        SceneManager sceneMng = SceneManager.instance;
        sceneMng.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
        sceneMng.enableBackground();
    }

    /// <summary>
    /// Rebuilds subjects as a stable partition: completed entries first, then the rest, each group
    /// keeping server order. For example [A open, B done, C open] becomes [B, A, C].
    /// </summary>
    private void SetList(List<JsonParse> list)
    {
        subjects.Clear();

        // クリア済みをアップ
        foreach(JsonParse subject in list)
        {
            if (subject["completed"].ToBoolean())
            {
                subjects.Add(subject);
            }
        }

        // 未クリアをコピー
        foreach (JsonParse subject in list)
        {
            if (!subject["completed"].ToBoolean())
            {
                subjects.Add(subject);
            }
        }
    }

    private void LoadData()
    {
        // A fresh list here gives SetList's Clear an object to work on.
        subjects = new List<JsonParse>();
        SetList(this.sceneData["results"][0]["subject_list"].ToList());	
        SetScroll();

        SetText("text_guide", m_uitext["LABEL_GUIDE"].ToString());
    }

    private void SetScroll()
    {
        // The callback binds each item to its row; rows without a SubjectList component are
        // skipped.
        ScrollParts.setScroll<JsonParse>(name:"ScrollArea", items: subjects, callback: delegate(JsonParse subject, UIParts parts) {
            SubjectList listParts = parts.gameObject.GetComponent<SubjectList>();
            if (listParts == null) return;
            listParts.setItem(subject);
		});
    }


    private void e_item_BT(UIEvent ev)
    {
        // Only single taps and long presses act; other events are ignored.
        if (!(ev.singleTapEventp() || ev.longPressEventp())) return;
		LWFManager.instance.SetPushedButton();

        SubjectList listParts = ev.parts.gameObject.GetComponent<SubjectList>();
        JsonParse subject = listParts.subject;
        
        // A completed subject not yet taken is claimed; any other tap navigates.
        if (!subject["is_take"].ToBoolean() && subject["completed"].ToBoolean())
        {
            var request = HTTP.RequestManager.API.post("/api/subject/take");
            request.SetData("subject_id", subject["subject"]["id"].ToInt());
            // The response carries the updated list, which replaces subjects before the popup
            // opens and the scroll is rebuilt.
            request.Send((response) =>
            {
                SetList(response.data["subject_list"].ToList());
                showClearPopup(subject); 
                SetScroll();
            });
        }
        else
        {
            string nextScene = null;
            // Maps the condition type to a target scene; a value with no case leaves nextScene
            // null and nothing changes.
            switch (subject["subject"]["cond_type"].ToInt())
            {
                case 1: // 招待
                    nextScene = "referral";
                    break;
                case 3: // ガチャ
                    nextScene = "gacha";
                    break;
                case 2: // クエスト解放状況
                case 6:
                case 13:
                    nextScene = "questSelect";
                    break;
                case 4: // 装備合成
                case 5: // 装備精錬
                    nextScene = "combine";
                    break;
                case 8: // コロシアム
                    nextScene = "pvpTop";
                    break;
                case 9: // コロシアム編成
                case 10: // クエスト編成
                case 11: // 編成
                    nextScene = "deck";
                    break;
                case 12: // レアメダル交換所
                    nextScene = "shop";
                    break;
                case 7: // エンカウント
                    nextScene = "scenarioSelect";
                    break;
                case 14: // ギルド
                    // Guild members go to gvgTop, everyone else to freeGuild.
                    if (MUser.Get().Data["is_guild_join"].ToBoolean())
                    {
                        nextScene = "gvgTop";
                    }
                    else
                    {
                        nextScene = "freeGuild";
                    }
                    break;
            }
            if (!string.IsNullOrEmpty(nextScene))
            {
                SceneManager.instance.changeScene(nextScene);
            }
        }
	}

    public void showClearPopup(JsonParse subject)
    {
        // Fills the detail popup in its claimed state: clear mark shown, reward thumbnail, name
        // and description fitted to two lines, and the received-reward message with the reward
        // name and quantity inserted as value.
        var popup = PopupManager.instance.show("Popup.PopUpTaskDetail", this.gameObject);
        IEntityModel entity = MEntity.Get(subject["subject"]["entity_type"].ToInt(), subject["subject"]["entity_id"].ToInt());
        popup.lwfParts.lwfSearchMovieInstance("clearMarkMC").GotoAndStop("show");
        popup.lwfParts.SetTexture("0_itemImg", entity.GetThumbnailPath(ImageSize.Small));
        popup.lwfParts.SetTextFitLineCount("text_questName", 2, subject["subject"]["cond_text"].ToString());
        popup.lwfParts.SetTextFitLineCount("text_Comment1", 2, subject["subject"]["cond_text_long"].ToString());
        popup.lwfParts.SetText("text_Comment2", m_uitext["MESSAGE_GET"].Trans(new Hashtable() {
            { "value", entity.GetNameWithQuantity(subject["subject"]["quantity"].ToInt()) }
        }));
    }
}
