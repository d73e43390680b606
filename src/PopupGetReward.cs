/*
 * Shows a reward-received popup: it resets the popup's LWF animation, turns a JSON reward list
 * into one text line per known entity, and fills up to ten thumbnail slots with distinct reward
 * images. The text goes into a scroll area that is built while active, then hidden until the
 * animation raises the e_showTxt event. The "present" button can be hidden per call, and pressing
 * it closes this popup through PopupManager and changes to the PresentBox scene.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JSON;
using UnityEngine;

public class PopupGetReward : MonoBehaviour, UIReceiver
{
    public LWFParts lwfBase; // Token: 0x04001E15 RID: 7701
    public GameObject scrollArea; // Token: 0x04001E16 RID: 7702
    private GetText textDict; // Token: 0x04001E17 RID: 7703

    // Token: 0x06003D9B RID: 15771 RVA: 0x000F5E3F File Offset: 0x000F423F
    public void UIReceiverReset()
    {
    }

    // Token: 0x06003D9C RID: 15772 RVA: 0x0000FD20 File Offset: 0x0000DF20
    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    // Token: 0x06003D9E RID: 15774 RVA: 0x0015AAA4 File Offset: 0x00158EA4
    private void Awake()
    {
        // The text table is created at most once, so the same component can be reused for later
        // setItem calls.
        if (this.textDict == null)
        {
            this.textDict = new GetText("parts_popupGetReward");
        }
    }

    // Token: 0x06003D9F RID: 15775 RVA: 0x0015AAC0 File Offset: 0x00158EC0
    public void setItem(JsonParse reward_list, string title = null, bool is_disp_present_btn = true)
    {
        // Interactive is switched on only around Init and ForceExec, so the movie restarts from
        // its first state on every call and then stays non-interactive.
        this.lwfBase.lwfObject.lwf.interactive = true;
        this.lwfBase.lwfObject.lwf.Init();
        this.lwfBase.lwfObject.lwf.ForceExec(null, null);
        this.lwfBase.lwfObject.lwf.interactive = false;
        // A null or empty title falls back to the localized TITLE entry.
        if (title == null || title.Length < 1)
        {
            title = this.textDict["TITLE"].ToString(null);
        }
        this.lwfBase.SetText("text_title", title);
        StringBuilder stringBuilder = new StringBuilder();
        List<string> list = new List<string>();
        LWF.Movie movie = this.lwfBase.lwfSearchMovieInstance("items");
        foreach (JsonParse jsonParse in reward_list)
        {
            int num = jsonParse["entity_type"].ToInt();
            int num2 = 0;
            // The id comes from entity_id, else from entity_value, else stays 0.
            if (jsonParse.Contains("entity_id"))
            {
                num2 = jsonParse["entity_id"].ToInt();
            }
            else if (jsonParse.Contains("entity_value"))
            {
                num2 = jsonParse["entity_value"].ToInt();
            }
            IEntityModel iEntityModel = MEntity.Get(num, num2);
            // Rewards whose entity cannot be resolved add neither a text line nor an image.
            if (iEntityModel != null)
            {
                stringBuilder.AppendLine(iEntityModel.GetNameWithQuantity(jsonParse["quantity"].ToInt()));
                // Thumbnails are de-duplicated, so three rewards of the same item fill one image
                // slot.
                if (!list.Contains(iEntityModel.GetThumbnailPath(ImageSize.Medium)))
                {
                    list.Add(iEntityModel.GetThumbnailPath(ImageSize.Medium));
                }
            }
        }
        if (stringBuilder.Length > 0)
        {
            // Trims one character, the end of the line break added after the last entry.
            stringBuilder.Length--;
        }
        if (list.Count > 0)
        {
            // At most ten slots are filled, so 13 distinct thumbnails select frame "num10" and
            // fill 0_itemImg1 to 0_itemImg10 with the first ten.
            int num4 = list.Count <= 10 ? list.Count : 10;
            if (movie != null)
            {
                movie.GotoAndStop("num" + num4);
                this.lwfBase.ForceExec();
                int num5 = 1;
                while (num5 <= num4)
                {
                    this.lwfBase.SetTexture("0_itemImg" + num5, list[num5 - 1], movie);
                    num5++;
                }
            }
        }
        LWF.Movie movie2 = this.lwfBase.lwfSearchMovieInstance("checkPresentBtnMC");
        if (movie2 != null)
        {
            movie2.SetVisible(is_disp_present_btn);
        }
        // The area is active only while the scroll content is built. It is deactivated again, and
        // the e_showTxt handler below reactivates it when the animation asks for the text.
        this.scrollArea.SetActive(true);
        ScrollParts.setScroll<string>(this.scrollArea, new string[]
        {
            stringBuilder.ToString()
        }, new Action<string, UIParts>(delegate(string item, UIParts parts)
        {
            TextParts textParts = parts as TextParts;
            if (parts == null)
            {
                return;
            }
            textParts.setColor(Color.white);
            textParts.setTextAnchor(TextAnchor.UpperCenter);
            textParts.setText(item, 28, new Rect(0f, 0f, 520f, 395f), 1f);
        }));
        this.scrollArea.SetActive(false);
        this.lwfBase.lwfObject.SetEventHandler("e_showTxt", delegate(LWF.Movie eventMovie, LWF.Button button)
        {
            this.scrollArea.SetActive(true);
        });
    }

    // Token: 0x06003DA0 RID: 15776 RVA: 0x0015AE4C File Offset: 0x0015924C
    private void e_checkPresentBtnBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        PopupManager.instance.hideGetRewardPopup();
        SceneManager.instance.changeScene("PresentBox", null, false, false, false);
    }
}
