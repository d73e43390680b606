/*
 * Shows what a gacha draw returned: startTo takes the result JSON and a retry-button flag, then
 * shows either a scrolling list of several rewards or the detail tab for a single one. The list is
 * sorted by rarity, and its rows mark rewards whose ids the server flagged as new. Tapping a row
 * opens that reward in the detail tab, and the return button goes back to the list before it
 * leaves the scene. Init must run before startTo so the two child views and the text table are
 * found. Retry restarts the GachaProcess that GachaManager holds, reusing its request and
 * handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaResultScene : SceneBase, UIReceiver
{
    public GameObject[] retryBtns;

    protected GachaResultDetailTab resultDetail;

    protected GachaResultScroll resultList;

    /// <summary>
    /// Entity ids flagged is_new_card in the current result; rows and detail check membership by
    /// id, so every reward sharing a flagged id shows as new.
    /// </summary>
    protected List<int> m_newIdList = new List<int>();
    protected List<ICardModel> m_rewardList;
    protected JSON.JsonParse resultData;

    private GetText m_textDict;

    public void UIReceiverReset()
    {
    }
    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    // Use this for initialization
    public override void Init()
    {
        base.Init();

        if (resultDetail == null)
        {
            this.resultDetail = gameObject.GetComponentInChildren<GachaResultDetailTab>();
        }

        if (resultList == null)
        {
            this.resultList = gameObject.GetComponentInChildren<GachaResultScroll>();
        }

        // The side return button uses e_side_returnBT, which steps back from detail to list first.
        this.returnButtonCallback = e_side_returnBT;

        if (m_textDict == null)
        {
            m_textDict = new GetText("ui_gacha");
        }
    }

    /// <summary>
    /// One of the list and detail views is active at a time; activeDetail also loads the chosen
    /// reward.
    /// </summary>
    public void activeList()
    {
        resultList.gameObject.SetActive(true);
        resultDetail.gameObject.SetActive(false);
    }

    public void activeDetail(ICardModel entity, bool is_new)
    {
        resultList.gameObject.SetActive(false);
        resultDetail.gameObject.SetActive(true);
        resultDetail.setup(entity, is_new);
    }

    // いくつの景品が当たったか、やりたいこと。
    public override void startTo(object[] args)
    {
        this.resetRecivers(gameObject);

        var sceneManager = Singleton<SceneManager>.instance;
        sceneManager.setBackground("Images/Background/back_campus", this.backgroundType);
        sceneManager.enableBackground();
        sceneManager.getGlobalMenuParts().SetSceneBackReturn(true, true);

        // guiReceiverを有効で表示
        foreach (GameObject g in retryBtns)
        {
            // args[1] is the bool the process passes as is_disp_retry, and every retry button
            // follows it.
            g.SetActive((bool)args[1]);
        }

        this.resultData = (JSON.JsonParse)args[0];

        // More than one reward shows the list; a single reward goes straight to detail.
        if (this.resultData["reward_list"].Count > 1)
        {
            this.activeList();

            this.m_rewardList = this.resultData["reward_list"].ToList().ConvertAll<ICardModel>(data =>
            {
                var entity_id = data["entity_id"].ToInt();
                return (ICardModel)MEntity.Get(data["entity_type"].ToInt(), entity_id);
            });

            // Sorts by rarity pk in descending order, so pk 5 comes before pk 2; the scroll is
            // built from this sorted list, so row n is m_rewardList[n].
            this.m_rewardList.Sort((a, b) =>
            {
                return b.Rarity.pk - a.Rarity.pk;
            });

            m_newIdList.Clear();
            foreach(JSON.JsonParse parser in this.resultData["reward_list"].ToList() )
            {
                if (parser["is_new_card"].ToBoolean())
                {
                    m_newIdList.Add(parser["entity_id"].ToInt());
                }
            }


            ScrollParts.setScroll("resultScroll", this.m_rewardList, (rewardEntity, parts) =>
            {
                var lwfParts = parts.gameObject.GetComponent<LWFParts>();
                var gakunen = lwfParts.lwfSearchMovieInstance("gakunenMC");

                if (rewardEntity.IsCard)
                {
                    var rewardCard = (MCard)rewardEntity;

                    // The character's element_id picks the gakunen frame; non-card rewards use
                    // frame 4.
                    var element = rewardCard.Charactor.Data["element_id"].ToInt();

                    gakunen.GotoFrame(element);

                    lwfParts.SetTexture("0_cardListImg", rewardEntity.GetThumbnailPath(ImageSize.Small));
                    lwfParts.SetTextFit("text_multiName", rewardEntity.Name);

                    // ステータス
                    if (rewardEntity is MCard)
                    {
                        lwfParts.lwfSearchMovieInstance("resultListMC").GotoAndStop(1);
                        lwfParts.SetText("text_lv", "1");

                        lwfParts.SetText("text_multiCost", (rewardEntity.Data["cost"]).ToString());
                        lwfParts.SetText("text_multiSports", (rewardEntity.Data["p_vit"]).ToString());
                        lwfParts.SetText("text_multiKnowledge", (rewardEntity.Data["p_int"]).ToString());
                        lwfParts.SetText("text_multiSense", (rewardEntity.Data["p_chr"]).ToString());
                    }
                    else
                    {
                        lwfParts.lwfSearchMovieInstance("resultListMC").GotoAndStop("teacher");
                        lwfParts.SetText("text_teacher", rewardEntity.Data["description"].ToString());
                    }

                    if (this.m_newIdList.Contains(rewardEntity.EntityId))
                    {
                        lwfParts.lwfSearchMovieInstance("noticeNewMC").SetVisible(true);
                    }
                    else
                    {
                        lwfParts.lwfSearchMovieInstance("noticeNewMC").SetVisible(false);
                    }
                }
                else
                {
                    // 仮画像
                    gakunen.GotoFrame(4);
                    lwfParts.SetTexture("0_cardListImg", rewardEntity.GetThumbnailPath(ImageSize.Small));

                    lwfParts.SetTextFit("text_multiName", rewardEntity.Name);

                    lwfParts.lwfSearchMovieInstance("resultListMC").GotoAndStop("teacher");
                    lwfParts.SetText("text_teacher", rewardEntity.Data["description"].ToString());

                    if (this.m_newIdList.Contains(rewardEntity.EntityId))
                    {
                        lwfParts.lwfSearchMovieInstance("noticeNewMC").SetVisible(true);
                    }
                    else
                    {
                        lwfParts.lwfSearchMovieInstance("noticeNewMC").SetVisible(false);
                    }
                }
            });
        }
        else
        {
            // With a single reward, entry 0 is shown in detail with its own new flag.
            var reward = resultData["reward_list"][0];
            this.activeDetail((ICardModel)MEntity.Get(reward["entity_type"].ToInt(), reward["entity_id"].ToInt()), reward["is_new_card"].ToBoolean());
        }

        // Bonus items from omake_list appear in a reward popup over the result.
        if ((int)resultData["omake_list"].Count > 0)
        {
            // omake_listを表示
            Singleton<PopupManager>.instance.showGetRewardPopup(
                   resultData["omake_list"],
                   m_textDict["TITLE_GET_OMAKE"].ToString()
           );
        }
    }

    // 景品をもう１回引く
    private void e_retryBT(UIEvent e)
    {
        if ((!e.singleTapEventp()) && (!e.longPressEventp()))
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
        // Restarts the stored process: its validation reruns with the ticket count the last
        // response stored, and the retry popup opens instead of the first confirm popup.
        GachaManager.Process.Start();
    }

    protected void e_side_returnBT(UIEvent e)
    {
        if ((!e.singleTapEventp()) && (!e.longPressEventp()))
        {
            return;
        }

        Singleton<LWFManager>.instance.SetCanceledButton();

        // In a multi-reward result, return goes from detail back to the list; from the list, or
        // from a single-reward detail, it leaves the scene.
        if (resultData["reward_list"].Count > 1 && resultDetail.gameObject.activeSelf)
        {
            this.activeList();
        }
        else
        {
            Singleton<SceneManager>.instance.backScene();
        }
    }

    // 特訓
    private void e_tokkunBT(UIEvent e)
    {
        // Accepts a tap or a long press and only reports the push to LWFManager; no other action
        // follows.
        if ((!e.singleTapEventp()) && (!e.longPressEventp()))
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
    }

    // リストから詳細へ
    protected void e_detailBT(UIEvent e)
    {
        if ((!e.singleTapEventp()) && (!e.longPressEventp()))
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();

        // The row index is the number after the last dot in the part name, so a name ending ".3"
        // gives 3; it indexes the sorted reward list.
        string[] tagParts = e.parts.name.Split('.');
        int btnNo = int.Parse(tagParts[tagParts.Length - 1]);

        var entity = m_rewardList[btnNo];
        // The entity is fetched again by type and id before it is shown, and the new mark comes
        // from the id list.
        this.activeDetail((ICardModel)MEntity.Get(entity.EntityType, entity.EntityId), m_newIdList.Contains(entity.EntityId));
    }
}
