/*
 * Keeps a registry of popup parts, keyed by GameObject name, and slides them on and off screen
 * with iTween, disabling the hardware key while a popup is open. Each specialised popup is loaded
 * from a Resources prefab on first request and kept as a root object plus its script. It is then
 * shown through the registry and filled with data. init destroys most of these so that later calls
 * rebuild them, while the notification and tips objects survive. One shared notification popup
 * serves plain, error and send-error messages, and its error flag decides whether a news popup may
 * open. Hiding finishes later in hideComplete, which deactivates the popup and unloads its
 * texture.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class PopupManager : Singleton<PopupManager>
{
    // Token: 0x04002B12 RID: 11026
    private readonly float moveEffectTime = 0.3f; // Token: 0x04002B0E RID: 11022
    /// <summary>
    /// Root of the shared notification prefab. Its name is the registry key that every message
    /// popup below uses.
    /// </summary>
    private GameObject util_popup; // Token: 0x04002B0F RID: 11023
    private Popup_notification notification;
    private GameObject popupPlayerCardObj; // Token: 0x04002B10 RID: 11024
    private PopupPlayerCardDetail popupPlayerCard; // Token: 0x04002B11 RID: 11025
    private GameObject popupNewsObj; // Token: 0x04002B13 RID: 11027
    private NewsScript newsScript; // Token: 0x04002B14 RID: 11028
    private GameObject maintenanceObj; // Token: 0x04002B15 RID: 11029
    private PopupTips popupTips; // Token: 0x04002B16 RID: 11030
    private GameObject popupTipsObj; // Token: 0x04002B17 RID: 11031
    private MaintenancePopup maintenanceScript; // Token: 0x04002B18 RID: 11032
    private GameObject popupGetRewardObj; // Token: 0x04002B19 RID: 11033
    private PopupGetReward popupGetReward; // Token: 0x04002B1A RID: 11034
    private GameObject popupHelpObj; // Token: 0x04002B1B RID: 11035
    private PopupHelp popupHelp; // Token: 0x04002B1C RID: 11036
    private GameObject popupHelpDetailObj; // Token: 0x04002B1D RID: 11037
    private HelpPopup popupHelpDetail; // Token: 0x04002B1E RID: 11038
    private GameObject popupRecoveryObj; // Token: 0x04002B1F RID: 11039
    private PopupRecovery popupRecovery; // Token: 0x04002B20 RID: 11040
    private GameObject popupFullCardObj; // Token: 0x04002B21 RID: 11041
    private PopupFullCard popupFullCard; // Token: 0x04002B22 RID: 11042
    private GameObject popupGvgDeckObj; // Token: 0x04002B23 RID: 11043
    private PopupGvgDeck popupGvgDeck; // Token: 0x04002B24 RID: 11044
    /// <summary>
    /// Popups registered under their GameObject name. Because addPopup assigns by indexer, a popup
    /// with a name already present replaces the earlier entry.
    /// </summary>
    private Dictionary<string, PopupParts> popupDict = new Dictionary<string, PopupParts>(); // Token: 0x04002B0D RID: 11021

    // Token: 0x06004E0F RID: 19983 RVA: 0x0019DC78 File Offset: 0x0019C078
    public override void init()
    {
        base.init();
        // The notification and tips objects are created once and kept across later init calls.
        // Every other popup object is destroyed below.
        if (this.util_popup == null)
        {
            this.util_popup = (Instantiate(Resources.Load("Prefabs/PopUp_notification")) as GameObject);
            GlobalObject.FontInit();
            this.notification = this.util_popup.GetComponentInChildren<Popup_notification>();
            this.notification.gameObject.GetComponent<LWFParts>().startInit();
            // Starting inactive lets the first show call take the slide-in path, which checks
            // activeInHierarchy.
            this.util_popup.SetActive(false);
        }
        if (this.popupTipsObj == null)
        {
            this.popupTipsObj = (Instantiate(Resources.Load("Prefabs/PopUpTips")) as GameObject);
            this.popupTips = this.popupTipsObj.GetComponentInChildren<PopupTips>();
            this.popupTipsObj.SetActive(false);
        }
        // Destroying and nulling these makes the matching show method instantiate a fresh prefab
        // on its next call, because each one tests its field for null.
        if (this.popupPlayerCardObj != null)
        {
            Destroy(this.popupPlayerCardObj);
            this.popupPlayerCardObj = null;
        }
        if (this.popupNewsObj != null)
        {
            Destroy(this.popupNewsObj);
            this.popupNewsObj = null;
        }
        if (this.popupGetRewardObj != null)
        {
            Destroy(this.popupGetRewardObj);
            this.popupGetRewardObj = null;
        }
        if (this.popupHelpObj != null)
        {
            Destroy(this.popupHelpObj);
            this.popupHelpObj = null;
        }
        if (this.popupHelpDetailObj != null)
        {
            Destroy(this.popupHelpDetailObj);
            this.popupHelpDetailObj = null;
        }
        if (this.popupRecoveryObj != null)
        {
            Destroy(this.popupRecoveryObj);
            this.popupRecoveryObj = null;
        }
        if (this.popupFullCardObj != null)
        {
            Destroy(this.popupFullCardObj);
            this.popupFullCardObj = null;
        }
        if (this.popupGvgDeckObj != null)
        {
            Destroy(this.popupGvgDeckObj);
            this.popupGvgDeckObj = null;
        }
    }

    // Token: 0x06004E10 RID: 19984 RVA: 0x0001BC7A File Offset: 0x00019E7A
    public void RestartGame()
    {
    }

    public void addPopup(PopupParts popup)
    {
        // Same-name registration overwrites, so the registry keeps only the latest popup for a
        // given name.
        this.popupDict[popup.gameObject.name] = popup;
    }

    public void removePopup(PopupParts popup)
    {
        this.popupDict.Remove(popup.gameObject.name);
    }

    // Token: 0x06004E13 RID: 19987 RVA: 0x0019DE74 File Offset: 0x0019C274
    public void reset()
    {
        this.popupDict.Clear();
    }

    // Token: 0x06004E14 RID: 19988 RVA: 0x0019DE81 File Offset: 0x0019C281
    public PopupParts show(PopupParts popup, GameObject uiReceiver = null)
    {
        // Only an inactive popup is animated in. Calling show on an open popup just returns it, so
        // the hard key is disabled once per opening and re-enabled once in hide.
        if (!popup.gameObject.activeInHierarchy)
        {
            SceneManager.instance.DisableHardKey();
            GameObject translateObject = popup.getTranslateObject();
            // The object is reset to its resting position first, because MoveFrom starts the tween
            // at y = Calc.LWFHeight and moves it back to this position over moveEffectTime.
            translateObject.transform.localPosition = popup.getDefaultPosition();
            iTween.MoveFrom(translateObject, iTween.Hash(new object[]
            {
                "y",
                Calc.LWFHeight,
                "time",
                this.moveEffectTime
            }));
            // The delegate receiver is changed only when one is given. Otherwise the popup keeps
            // its previous one.
            if (uiReceiver != null)
            {
                popup.setDelegateUIReceiver(uiReceiver);
            }
            popup.gameObject.SetActive(true);
        }
        return popup;
    }

    public PopupParts show(string name, GameObject uiReceiver = null)
    {
        PopupParts popup;
        // Unregistered names yield null. A registered popup reloads its texture before showing,
        // which pairs with the UnloadTexture call in hideComplete.
        if (this.popupDict.TryGetValue(name, out popup))
        {
            popup.ReloadTexture();
            return this.show(popup, uiReceiver);
        }
        return null;
    }

    public PopupParts get(string name)
    {
        if (this.popupDict.ContainsKey(name))
        {
            return this.popupDict[name];
        }
        return null;
    }

    // Token: 0x06004E16 RID: 19990 RVA: 0x0019DF10 File Offset: 0x0019C310
    public PopupParts hide(PopupParts popup)
    {
        // Only an active popup animates out. The hard key is re-enabled at once, not when the
        // slide ends.
        if (popup.gameObject.activeInHierarchy)
        {
            SceneManager.instance.EnableHardKey();
            GameObject translateObject = popup.getTranslateObject();
            // The popup slides to y = Calc.LWFHeight over moveEffectTime, then iTween calls
            // hideComplete on this manager's GameObject with the popup as its argument. Until then
            // the popup stays active.
            iTween.MoveTo(translateObject, iTween.Hash(new object[]
            {
                "y",
                Calc.LWFHeight,
                "time",
                this.moveEffectTime,
                "oncomplete",
                "hideComplete",
                "oncompletetarget",
                base.gameObject,
                "oncompleteparams",
                popup
            }));
        }
        return popup;
    }

    public PopupParts hide(string name)
    {
        PopupParts popup;
        if (this.popupDict.TryGetValue(name, out popup))
        {
            return this.hide(popup);
        }
        return null;
    }

    // Token: 0x06004E18 RID: 19992 RVA: 0x0019DFFC File Offset: 0x0019C3FC
    private void hideComplete(PopupParts popup)
    {
        // Deactivates the popup and frees its texture. It then moves the translate object back by
        // Calc.LWFHeight, undoing the hide slide.
        popup.gameObject.SetActive(false);
        popup.UnloadTexture();
        GameObject translateObject = popup.getTranslateObject();
        translateObject.transform.Translate(0f, -(float)Calc.LWFHeight, 0f);
    }

    // Token: 0x06004E19 RID: 19993 RVA: 0x0019E048 File Offset: 0x0019C448
    public void showPopup(string message, string title, [Optional] [DefaultParameterValue(Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK)] Popup_notification.POPUPNOTIFICATION_BUTTON mode, string image_path = "", PopupParts.PopupHandler okHandler = null, PopupParts.PopupHandler cancelHandler = null)
    {
        // The error flag is cleared first, so showedErrorPopup reports false while a plain message
        // is shown.
        this.notification.setError(false);
        if (!this.util_popup.activeSelf)
        {
            // The notification's own GameObject becomes the UI receiver, so its buttons go to
            // Popup_notification.
            this.show(this.util_popup.name, this.notification.gameObject);
        }
        else
        {
            // If the notification is already open, the slide-in is replayed and the receiver
            // re-pointed, without calling show. This keeps the hard-key disable/enable calls
            // paired.
            PopupParts popupParts;
            if (this.popupDict.TryGetValue(this.util_popup.name, out popupParts))
            {
                GameObject translateObject = popupParts.getTranslateObject();
                translateObject.transform.localPosition = popupParts.getDefaultPosition();
                iTween.MoveFrom(translateObject, iTween.Hash(new object[]
                {
                    "y",
                    Calc.LWFHeight,
                    "time",
                    this.moveEffectTime
                }));
                popupParts.setDelegateUIReceiver(this.notification.gameObject);
            }
        }
        // Content is set after the popup is made visible. clear runs after the handlers and before
        // the title.
        this.notification.setNotify(message, image_path);
        this.notification.setButtonMode(mode);
        this.notification.setOKHandler(okHandler);
        this.notification.setCancelHandler(cancelHandler);
        this.notification.clear();
        this.notification.setTitle(title);
    }

    // Token: 0x06004E1A RID: 19994 RVA: 0x0019E10E File Offset: 0x0019C50E
    public void showPopup(string message, [Optional] [DefaultParameterValue(Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK)] Popup_notification.POPUPNOTIFICATION_BUTTON mode, string image_path = "", PopupParts.PopupHandler okHandler = null, PopupParts.PopupHandler cancelHandler = null)
    {
        // Delegates with an empty title.
        this.showPopup(message, string.Empty, mode, image_path, okHandler, cancelHandler);
    }

    // Token: 0x06004E1B RID: 19995 RVA: 0x0019E124 File Offset: 0x0019C524
    public void hidePopup()
    {
        // Hides through the registry and clears the notification's handlers.
        PopupParts popupParts = this.hide(this.util_popup.name);
        popupParts.clearHandler();
    }

    // Token: 0x06004E1C RID: 19996 RVA: 0x0019E14C File Offset: 0x0019C54C
    public void showErrorPopup(string message)
    {
        // An open news popup is closed before the error is shown.
        if (this.popupNewsObj != null && this.popupNewsObj.activeInHierarchy)
        {
            this.hideNewsPopup();
        }
        this.notification.setError(true);
        if (!this.util_popup.activeSelf)
        {
            this.show(this.util_popup.name, this.notification.gameObject);
        }
        else
        {
            PopupParts popupParts;
            if (this.popupDict.TryGetValue(this.util_popup.name, out popupParts))
            {
                GameObject translateObject = popupParts.getTranslateObject();
                translateObject.transform.localPosition = popupParts.getDefaultPosition();
                iTween.MoveFrom(translateObject, iTween.Hash(new object[]
                {
                    "y",
                    Calc.LWFHeight,
                    "time",
                    this.moveEffectTime
                }));
                popupParts.setDelegateUIReceiver(this.notification.gameObject);
            }
        }
        // Unlike the titled overload, this one sets no handlers and does not call clear. Only the
        // message, a close-button mode and an empty title change.
        this.notification.setNotify(message, null);
        this.notification.setButtonMode(Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_CLOSE);
        this.notification.setTitle(string.Empty);
    }

    // Token: 0x06004E1D RID: 19997 RVA: 0x0019E250 File Offset: 0x0019C650
    public void showErrorPopup(string message, string title, [Optional] [DefaultParameterValue(Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK)] Popup_notification.POPUPNOTIFICATION_BUTTON mode, PopupParts.PopupHandler okHandler = null, PopupParts.PopupHandler cancelHandler = null)
    {
        // Same sequence as showPopup, but with the error flag set.
        this.notification.setError(true);
        if (!this.util_popup.activeSelf)
        {
            this.show(this.util_popup.name, this.notification.gameObject);
        }
        else
        {
            PopupParts popupParts;
            if (this.popupDict.TryGetValue(this.util_popup.name, out popupParts))
            {
                GameObject translateObject = popupParts.getTranslateObject();
                translateObject.transform.localPosition = popupParts.getDefaultPosition();
                iTween.MoveFrom(translateObject, iTween.Hash(new object[]
                {
                    "y",
                    Calc.LWFHeight,
                    "time",
                    this.moveEffectTime
                }));
                popupParts.setDelegateUIReceiver(this.notification.gameObject);
            }
        }
        this.notification.setNotify(message, null);
        this.notification.setButtonMode(mode);
        this.notification.setOKHandler(okHandler);
        this.notification.setCancelHandler(cancelHandler);
        this.notification.clear();
        this.notification.setTitle(title);
    }

    // Token: 0x06004E1E RID: 19998 RVA: 0x0019E35C File Offset: 0x0019C75C
    public void showSendError(string message, Action okCallback, Action cancelCallback)
    {
        // Offers a two-button choice after a failed send. The caller's callbacks are wrapped
        // below.
        this.notification.setError(true);
        if (!this.util_popup.activeSelf)
        {
            this.show(this.util_popup.name, this.notification.gameObject);
        }
        else
        {
            PopupParts popupParts;
            if (this.popupDict.TryGetValue(this.util_popup.name, out popupParts))
            {
                GameObject translateObject = popupParts.getTranslateObject();
                translateObject.transform.localPosition = popupParts.getDefaultPosition();
                iTween.MoveFrom(translateObject, iTween.Hash(new object[]
                {
                    "y",
                    Calc.LWFHeight,
                    "time",
                    this.moveEffectTime
                }));
                popupParts.setDelegateUIReceiver(this.notification.gameObject);
            }
        }
        this.notification.setNotify(message, null);
        this.notification.setButtonMode(Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT);
        // Each wrapper hides the popup before running the caller's callback, so a callback that
        // opens another notification runs after this one has begun to close.
        this.notification.setOKHandler(delegate(string name, PopupParts popup)
        {
            popup.hide();
            okCallback();
        });
        this.notification.setCancelHandler(delegate (string name, PopupParts popup)
        {
            popup.hide();
            cancelCallback();
        });
        this.notification.setTitle(string.Empty);
    }

    // Token: 0x06004E1F RID: 19999 RVA: 0x00003D8E File Offset: 0x00001F8E
    public bool isActivePopupNotification()
    {
        // Reports the root's own active state, not whether it is active in the hierarchy.
        return this.util_popup.activeSelf;
    }

    // Token: 0x06004E20 RID: 20000 RVA: 0x000B697C File Offset: 0x000B4D7C
    public bool showedErrorPopup()
    {
        // True after any of the error variants until a plain showPopup clears it.
        return this.notification.GetErrorFlag();
    }

    // Token: 0x06004E21 RID: 20001 RVA: 0x0019E450 File Offset: 0x0019C850
    public void hideErrorPopup()
    {
        this.hidePopup();
    }

    // Token: 0x06004E22 RID: 20002 RVA: 0x0019E458 File Offset: 0x0019C858
    public void showPlayerCardPopup(MPlayerCard data, bool isLeader = false)
    {
        // Built once from the prefab and kept inactive until show slides it in.
        if (this.popupPlayerCardObj == null)
        {
            this.popupPlayerCardObj = (Instantiate(Resources.Load("Prefabs/PopupPlayerCard")) as GameObject);
            this.popupPlayerCard = this.popupPlayerCardObj.GetComponentInChildren<PopupPlayerCardDetail>();
            this.popupPlayerCardObj.SetActive(false);
        }
        // Shown before setItem, so the card data is filled into an already visible popup.
        this.show(this.popupPlayerCardObj.name, this.popupPlayerCard.gameObject);
        this.popupPlayerCard.setItem(data, isLeader);
    }

    // Token: 0x06004E23 RID: 20003 RVA: 0x0019E4D8 File Offset: 0x0019C8D8
    public void hidePlayerCardPopup()
    {
        if (this.popupPlayerCardObj == null)
        {
            return;
        }
        this.hide(this.popupPlayerCardObj.name);
    }

    // Token: 0x06004E24 RID: 20004 RVA: 0x0019E4FC File Offset: 0x0019C8FC
    public void showNewsPopup(string url, int header_type = 1)
    {
        // News is refused while an error notification is on screen. showErrorPopup likewise closes
        // news first, so errors take precedence.
        if (this.util_popup.activeSelf && this.notification.GetErrorFlag())
        {
            return;
        }
        if (this.popupNewsObj == null)
        {
            this.popupNewsObj = (Instantiate(Resources.Load("Prefabs/news")) as GameObject);
            this.newsScript = this.popupNewsObj.GetComponentInChildren<NewsScript>();
            this.popupNewsObj.SetActive(false);
        }
        // Each call resets the close handler to null. SetNewsPopupCloseHandler must therefore be
        // called after showNewsPopup.
        this.newsScript.LoadNews(url, header_type);
        this.newsScript.SetCloseHandler(null);
        this.show(this.popupNewsObj.name, null);
    }

    // Token: 0x06004E25 RID: 20005 RVA: 0x0019E596 File Offset: 0x0019C996
    public void SetNewsPopupCloseHandler(Action closeHandler)
    {
        // Does nothing until a news popup has been created once.
        if (this.newsScript != null)
        {
            this.newsScript.SetCloseHandler(closeHandler);
        }
    }

    // Token: 0x06004E26 RID: 20006 RVA: 0x0019E5AF File Offset: 0x0019C9AF
    public void hideNewsPopup()
    {
        if (this.popupNewsObj == null)
        {
            return;
        }
        // The news script is told to hide before the popup slides out.
        this.newsScript.Hide();
        this.hide(this.popupNewsObj.name);
    }

    // Token: 0x06004E27 RID: 20007 RVA: 0x0019E5D8 File Offset: 0x0019C9D8
    public void showMaintenancePopup(string text)
    {
        // Created once, and unlike the others it is neither deactivated here nor destroyed by
        // init.
        if (this.maintenanceObj == null)
        {
            this.maintenanceObj = (Instantiate(Resources.Load("Prefabs/Popup.PopUpMaintenance")) as GameObject);
            this.maintenanceScript = this.maintenanceObj.GetComponent<MaintenancePopup>();
        }
        this.show(this.maintenanceObj.name, this.maintenanceScript.gameObject);
        this.maintenanceScript.SetText(text);
    }

    // Token: 0x06004E28 RID: 20008 RVA: 0x0019E644 File Offset: 0x0019CA44
    private void hideMaintenancePopup()
    {
        if (this.maintenanceObj == null)
        {
            return;
        }
        this.hide(this.maintenanceObj.name);
    }

    // Token: 0x06004E29 RID: 20009 RVA: 0x0019E668 File Offset: 0x0019CA68
    public void showGetRewardPopup(JSON.JsonParse json, string title = null, PopupParts.PopupHandler okHandler = null, bool is_disp_present_btn = true)
    {
        if (this.popupGetRewardObj == null)
        {
            this.popupGetRewardObj = (Instantiate(Resources.Load("Prefabs/PopupGetReward")) as GameObject);
            this.popupGetReward = this.popupGetRewardObj.GetComponentInChildren<PopupGetReward>();
            this.popupGetRewardObj.SetActive(false);
        }
        // The popup root is passed as receiver. The OK handler is bound to "okBT" on the returned
        // part before the reward list is filled in.
        PopupParts popupParts = this.show(this.popupGetRewardObj.name, this.popupGetRewardObj.gameObject);
        popupParts.setHandler("okBT", okHandler);
        this.popupGetReward.setItem(json, title, is_disp_present_btn);
    }

    // Token: 0x06004E2A RID: 20010 RVA: 0x0019E702 File Offset: 0x0019CB02
    public void hideGetRewardPopup()
    {
        if (this.popupGetRewardObj == null)
        {
            return;
        }
        this.hide(this.popupGetRewardObj.name);
    }

    // Token: 0x06004E2B RID: 20011 RVA: 0x0019E728 File Offset: 0x0019CB28
    public void showHelpPopup(List<string> categoryList)
    {
        // Same pattern as the others: create once, show through the registry, then pass the
        // category list.
        if (this.popupHelpObj == null)
        {
            this.popupHelpObj = (Instantiate(Resources.Load("Prefabs/PopupHelp")) as GameObject);
            this.popupHelp = this.popupHelpObj.GetComponentInChildren<PopupHelp>();
            this.popupHelpObj.SetActive(false);
        }
        this.show(this.popupHelpObj.name, this.popupHelpObj.gameObject);
        this.popupHelp.setItem(categoryList);
    }

    // Token: 0x06004E2C RID: 20012 RVA: 0x0019E779 File Offset: 0x0019CB79
    public void hideHelpPopup()
    {
        if (this.popupHelpObj == null)
        {
            return;
        }
        this.hide(this.popupHelpObj.name);
    }

    // Token: 0x06004E2D RID: 20013 RVA: 0x0019E79C File Offset: 0x0019CB9C
    public void showHelpDetailPopup(string title, string detail, bool leftArrow, bool rightArrow, Action leftHandler, Action rightHandler)
    {
        if (this.popupHelpDetailObj == null)
        {
            this.popupHelpDetailObj = (Instantiate(Resources.Load("Prefabs/Popup.helpDetail")) as GameObject);
            this.popupHelpDetail = this.popupHelpDetailObj.GetComponentInChildren<HelpPopup>();
            this.popupHelpDetailObj.SetActive(false);
        }
        // The arrow flags and their handlers go to the detail popup after it is shown.
        this.show(this.popupHelpDetailObj.name, this.popupHelpDetailObj.gameObject);
        this.popupHelpDetail.setItem(title, detail, leftArrow, rightArrow, leftHandler, rightHandler);
    }

    // Token: 0x06004E2E RID: 20014 RVA: 0x0019E82D File Offset: 0x0019CC2D
    public void hideHelpDetailPopup()
    {
        if (this.popupHelpDetailObj == null)
        {
            return;
        }
        this.hide(this.popupHelpDetailObj.name);
    }

    // Token: 0x06004E2F RID: 20015 RVA: 0x0019E850 File Offset: 0x0019CC50
    public void showRecoveryApPopup()
    {
        // Recovery popups are not routed through show here. Each variant only makes sure the
        // prefab exists and calls the matching PopupRecovery method.
        if (this.popupRecoveryObj == null)
        {
            this.popupRecoveryObj = (Instantiate(Resources.Load("Prefabs/PopupRecovery")) as GameObject);
            this.popupRecovery = this.popupRecoveryObj.GetComponentInChildren<PopupRecovery>();
        }
        this.popupRecovery.ShowRecoveryAp();
    }

    // Token: 0x06004E30 RID: 20016 RVA: 0x0019E89C File Offset: 0x0019CC9C
    public void showRecoveryBpPopup()
    {
        if (this.popupRecoveryObj == null)
        {
            this.popupRecoveryObj = (Instantiate(Resources.Load("Prefabs/PopupRecovery")) as GameObject);
            this.popupRecovery = this.popupRecoveryObj.GetComponentInChildren<PopupRecovery>();
        }
        this.popupRecovery.ShowRecoveryBp();
    }

    // Token: 0x06004E31 RID: 20017 RVA: 0x0019E8E8 File Offset: 0x0019CCE8
    public void showRecoveryBothPopup()
    {
        if (this.popupRecoveryObj == null)
        {
            this.popupRecoveryObj = (Instantiate(Resources.Load("Prefabs/PopupRecovery")) as GameObject);
            this.popupRecovery = this.popupRecoveryObj.GetComponentInChildren<PopupRecovery>();
        }
        this.popupRecovery.ShowRecoveryBoth();
    }

    // Token: 0x06004E32 RID: 20018 RVA: 0x0019E934 File Offset: 0x0019CD34
    public void showUpCapacityPopup()
    {
        if (this.popupRecoveryObj == null)
        {
            this.popupRecoveryObj = (Instantiate(Resources.Load("Prefabs/PopupRecovery")) as GameObject);
            this.popupRecovery = this.popupRecoveryObj.GetComponentInChildren<PopupRecovery>();
        }
        this.popupRecovery.ShowUpCapacity();
    }

    // Token: 0x06004E33 RID: 20019 RVA: 0x0019E980 File Offset: 0x0019CD80
    public void hideRecoveryPopup()
    {
        if (this.popupRecoveryObj == null)
        {
            return;
        }
        this.hide(this.popupRecoveryObj.name);
    }

    // Token: 0x06004E34 RID: 20020 RVA: 0x0019E9A4 File Offset: 0x0019CDA4
    public void showFullCardPopup()
    {
        if (this.popupFullCardObj == null)
        {
            this.popupFullCardObj = (Instantiate(Resources.Load("Prefabs/PopupFullCard")) as GameObject);
            this.popupFullCard = this.popupFullCardObj.GetComponentInChildren<PopupFullCard>();
            this.popupFullCardObj.SetActive(false);
            // init on the script runs only when the prefab is first created, not on every show.
            this.popupFullCard.init();
        }
        PopupManager.instance.show(this.popupFullCardObj.name, this.popupFullCard.gameObject);
    }

    // Token: 0x06004E35 RID: 20021 RVA: 0x0019EA2C File Offset: 0x0019CE2C
    public void hideFullCardPopup()
    {
        if (this.popupFullCardObj == null)
        {
            return;
        }
        this.hide(this.popupFullCardObj.name);
    }

    // Token: 0x06004E36 RID: 20022 RVA: 0x0019EA50 File Offset: 0x0019CE50
    public void showSubTutorial(JSON.JsonParse data)
    {
        // A new instance is created on every call and is not stored in any field.
        GameObject gameObject = Instantiate(Resources.Load("Prefabs/Popup.subTutorial")) as GameObject;
        SubTutorialPopup component = gameObject.GetComponent<SubTutorialPopup>();
        List<string> list = new List<string>();
        // Reads image_1 to image_5 and keeps the non-empty paths in order. With only image_1 and
        // image_3 set, the list holds those two.
        for (int i = 1; i <= 5; i++)
        {
            string text = data["image_" + i].ToString();
            if (!string.IsNullOrEmpty(text))
            {
                list.Add(text);
            }
        }
        component.SetImagePaths(list);
        PopupManager.instance.show(gameObject.name, null);
    }

    public void showGvgDeckPopup(List<string> keys, string key, int position, Action<string, int> handler)
    {
        // Creation is decided by the script field rather than the root object.
        if (this.popupGvgDeck == null)
        {
            this.popupGvgDeckObj = (Instantiate(Resources.Load("Prefabs/PopUpGvgDeck")) as GameObject);
            this.popupGvgDeck = this.popupGvgDeckObj.GetComponentInChildren<PopupGvgDeck>();
        }
        this.show(this.popupGvgDeckObj.name, this.popupGvgDeckObj.gameObject);
        // The deck popup receives the keys, the current key, the position index and the callback
        // after it is shown.
        this.popupGvgDeck.setItem(keys, key, position, handler);
    }

    // Token: 0x06004E38 RID: 20024 RVA: 0x0019EB45 File Offset: 0x0019CF45
    public void hideGvgDeckPopup()
    {
        if (this.popupGvgDeckObj == null)
        {
            return;
        }
        this.hide(this.popupGvgDeckObj.name);
    }

    public void showTipsPopup(string category, bool is_loading_disp)
    {
        // Relies on init having created popupTipsObj. The loading flag is set before the category
        // content.
        this.show(this.popupTipsObj.name, this.popupTipsObj.gameObject);
        this.popupTips.SetLoadingDisp(is_loading_disp);
        this.popupTips.SetItem(category, null);
    }

    // Token: 0x06004E3A RID: 20026 RVA: 0x0019EB92 File Offset: 0x0019CF92
    public void hideTipsPopup()
    {
        // Slides the tips popup out through the registry.
        this.hide(this.popupTipsObj.name);
    }
}
