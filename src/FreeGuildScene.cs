/*
 * Drives the guild screen for a player with no guild: a top view with create, search,
 * pending-request and invite-list entry points, plus the popups behind them. Button handlers
 * switch which of the top, search and pending views is active, send API requests, and fill scroll
 * lists whose rows are FreeGuildApplyList, FreeGuildPendingList or NewsInfoInviteList components.
 * Later handlers read guild ids back from those row components. Several popups share the single
 * okCallback field that e_okBT runs, so each popup opener must assign it after showing its popup.
 * Creating a guild, accepting an invite or a joined flag all move the scene to guildTop.
 */
using System;
using System.Collections.Generic;
using HTTP;
using LWF;
using UnityEngine;
using JSON;

public class FreeGuildScene : SceneBase, UIReceiver
{
    private GameObject freeGuildGameObject;
    private GameObject pendingObject;
    private GameObject searchObject;
    private GameObject pendingScrollObject;
    private GameObject applyScrollObject;
    private GameObject popup;
    private LWFParts freeTopLWF;
    private PopupParts popupParts;
    private GetText textDict;
    /// <summary>
    /// Run by e_okBT after it hides a popup, and replaced by each popup opener, so OK runs whatever
    /// the most recently opened popup installed; it starts as a no-op.
    /// </summary>
    System.Action okCallback = () => {
    };
    /// <summary>
    /// Level filter typed in the search popup; it is kept between searches and used as the
    /// keyboard's initial text.
    /// </summary>
    string searchLevel = string.Empty;
    /// <summary>
    /// Results of the latest search; the apply-to-all button sends every id in this list.
    /// </summary>
    List<JsonParse> searchGuildList = new List<JsonParse>();
    /// <summary>
    /// Lets Update change scene only once; Init sets it back to true.
    /// </summary>
    bool isFirst = true;

    string createGuildName = string.Empty;
    /// <summary>
    /// True while the search or pending view is shown; the return button then goes back to the top
    /// view instead of only playing the cancel sound.
    /// </summary>
    bool isBackFreeGuildTop = false;
    bool isUserGuildJoin;
    /// <summary>
    /// Guild id chosen in e_cancelGuildBT and sent later by ExecPendingCancel once the confirm
    /// popup is accepted.
    /// </summary>
    string pendingCancelGuild = string.Empty;

    public static readonly MUser User = MUser.Get();

    public FreeGuildScene()
    {

    }

    /// <summary>
    /// Asks the server whether the player already belongs to a guild before entering: if joined it
    /// jumps to guildTop, otherwise it runs continueFunc. The request is asynchronous, so the
    /// method returns false at once and the decision is made in the response callback.
    /// </summary>
    public static bool GetSendAPI(Action continueFunc, object[] args)
    {
        RequestMessage _request = RequestManager.API.get("/api/guild/index/");
        _request.Send((ResponseMessage response) =>
        {
            bool _isUserGuildJoin = response.data["joined"].ToBoolean();
            if (_isUserGuildJoin)
            {
                // ギルドに加入済みの場合はギルド系メニューTOPに遷移
                Singleton<SceneManager>.instance.changeScene("guildTop", null, false, false, false);
            }
            else
            {
                continueFunc();
            }
            return;
        });
        return false;
    }

    public static RequestMessage GetAPI(object[] args)
    {
        // Only builds the invite-list request and hands it back unsent.
        RequestMessage _request = RequestManager.API.get("/api/guild/other/invite/list/");
        return _request;
    }
    /// <summary>
    /// Pending guild invites; they drive the alert badge and the invite popup, and are replaced by
    /// the server's list after a rejection.
    /// </summary>
    private List<JsonParse> invReqList;

    public void Update()
    {
        // Polled every frame; the flag stays true once joined, so isFirst keeps this to a single
        // scene change.
        if (User.Data["is_guild_join"].ToBoolean() && isFirst)
        {
            isFirst = false;
            // ギルドに加入済みの場合はギルド系メニューTOPに遷移
            Singleton<SceneManager>.instance.changeScene("guildTop", null, false, false, false);
        }
    }

    // Methods
    public override void Init()
    {
        base.Init();
        freeGuildGameObject = GameObject.Find("free");
        pendingObject = GameObject.Find("pending");
        searchObject = GameObject.Find("search");
        // Keeps a reference that is already assigned and searches the scene only while it is still
        // null.
        freeTopLWF = freeTopLWF ?? GameObject.Find("LWFParts.guildFreeTop").GetComponent<LWFParts>();
        pendingScrollObject = GameObject.Find("pendingScroll");
        applyScrollObject = GameObject.Find("applyScroll");
        popup = GameObject.Find("popup");
        this.textDict = new GetText("ui_guild");

        // Routes the global return button to e_side_returnBT.
        returnButtonCallback = new Action<UIEvent>(this.e_side_returnBT);
        // Texts that each scroll list shows when it has no rows.
        pendingScrollObject.GetComponent<ScrollParts>().SetNoneDataText(textDict["MESSAGE_GUILD_NO_PENDING"].ToString());
        applyScrollObject.GetComponent<ScrollParts>().SetNoneDataText(textDict["MESSAGE_GUILD_NO_SEARCH_DATA"].ToString());
        
        isFirst = true;
    }

    public override void startTo(object[] args)
    {
			resetRecivers(gameObject);
			SceneManager _instance = Singleton<SceneManager>.instance;
			_instance.setBackground("Images/Background/back_guild", backgroundType);
			_instance.enableBackground();

			InitFreeGuild();
			// alertChange reads invReqList right after this, so the list must be loaded first.
			invReqList = this.sceneData["guild_list"].ToList();
			alertChange();
    }

    public override void backTo(object[] args)
    {
        SceneManager this_instance = Singleton<SceneManager>.instance;
        this_instance.setBackground("Images/Background/back_guild", backgroundType);
        this_instance.enableBackground();
        // Puts the return button back into the state matching the view that was open before
        // leaving the scene.
        if (isBackFreeGuildTop)
        {
            this_instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
        }
        else
        {
            this_instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
        }

    }

    private void InitFreeGuild()
    {
        // Shows the top view and hides both sub views, with the return button set to its top-level
        // state.
        freeTopLWF.gameObject.SetActive(true);
        pendingObject.SetActive(false);
        searchObject.SetActive(false);
        Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
    }

    private void e_okBT(UIEvent ev)
    {
        // Reacts only to a single tap or a long press, like the other button handlers; it hides
        // the popup containing the pressed button, then runs the callback installed last.
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            PopupParts _parts = ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
            Singleton<PopupManager>.instance.hide(_parts);
            if (okCallback != null)
            {
                okCallback();
            }
        }
    }

    private void e_side_returnBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetCanceledButton();
        // At the top view the return press only plays the cancel sound; from a sub view it resets
        // to the top.
        if (isBackFreeGuildTop)
        {
            isBackFreeGuildTop = false;
            InitFreeGuild();
        }
    }

    private void e_freeFoundationBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();

            // The create popup opens inside the response callback of this GET, so it appears only
            // after the server answers.
            RequestMessage _request = RequestManager.API.get("/api/guild/organizer/organize");
            _request.Send((ResponseMessage response) =>
            {
                showPopupFreeFoundation(ev);
            });
        }
    }

    private void showPopupFreeFoundation(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<PopupManager>.instance.show("Popup.PopUpFreeFoundation", base.gameObject);
        // OK on the name-entry popup moves on to the confirmation step.
        this.okCallback = delegate()
        {
            this.showPopupFreeFoundationConfirm(ev);
        };
    }

    public void e_inputGuildNameBT(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        // Restores the stored name into the field, or shows the notice frame when there is no
        // name.
        if (createGuildName != null)
            {
                MC("searchGuildNameMC").GotoAndStop("inputText");
                this.SetText("text_inputSearchName", createGuildName);
            }
            else
            {
                MC("searchGuildNameMC").GotoAndStop("notice");
            }
        // Each keyboard submit updates both the field and createGuildName, which the confirm step
        // validates.
        Singleton<KeyboardManager>.instance.OpenKeyboard(delegate(int arg1, string arg2)
        {
            MC("searchGuildNameMC").GotoAndStop("inputText");
            this.SetText("text_inputSearchName", arg2);
			createGuildName = arg2;
        }, createGuildName);
        // Matches the 16-element limit checked in showPopupFreeFoundationConfirm.
        Singleton<KeyboardManager>.instance.SetLimit(16);
    }

    private void showPopupFreeFoundationConfirm(UIEvent ev)
    {
        Singleton<LWFManager>.instance.SetPushedButton();
        // LengthInTextElements counts user-perceived characters, so a base letter with combining
        // marks counts as one.
        System.Globalization.StringInfo stringInfo = new System.Globalization.StringInfo(createGuildName);

        bool IsError = false;
        string ErrorMsg = string.Empty;
        if (stringInfo.LengthInTextElements > 16)
        {
            IsError = true;
            ErrorMsg = textDict["ERROR_MESSAGE_CREATE_GUILD_LENGTH"].ToString();
        }
        // Checked after the length test, so an empty name reports the empty-name message: an empty
        // string has length 0, passes the first test and fails here.
        if (createGuildName == null || createGuildName == string.Empty)
        {
            IsError = true;
            ErrorMsg = textDict["ERROR_MESSAGE_CREATE_GUILD"].ToString();
        }
        if ( IsError )
        {
            Singleton<PopupManager>.instance.showErrorPopup(ErrorMsg);
            return;
        }

        Singleton<PopupManager>.instance.show("Popup.PopUpFreeFoundationConfirm", base.gameObject);
        this.SetText("text_inputGuildNameConfirm", createGuildName);
        // Confirming posts the name, then sets the local is_guild_join flag so the cached user
        // data shows the join before guildTop opens.
        this.okCallback = delegate()
        {
            RequestMessage _request = RequestManager.API.post("/api/guild/organizer/organize");
            _request.SetData("guild_name", createGuildName);
            _request.Send((ResponseMessage response) =>
                {
                    User.Data.Set("is_guild_join",true);
                    Singleton<SceneManager>.instance.changeScene("guildTop", null, false, false, false);
                    return;
                });
        };
    }

    public void e_freeSearchBT(UIEvent ev)
    {

        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            pendingObject.SetActive(false);
            freeTopLWF.gameObject.SetActive(false);
            searchObject.SetActive(true);
            isBackFreeGuildTop = true;

            // Called with no arguments, so every filter is left out and the first list is
            // unfiltered.
            searchGuild();
            Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);

        }
    }

    /// <summary>
    /// Each filter is sent only when it is set: level when non-empty, activity above 1,
    /// gvg_activity above 0, and the booleans when true. Tradition frame 1 gets the not-set label
    /// in GetTranditionLabel, so activity 1 is left out like 0. For example, searchGuild("10", 1,
    /// true) sends only level 10 and is_begginer.
    /// </summary>
    private void searchGuild(string level = "", int activity = 0, bool begginer = false, int gvg_activity = 0, bool auto_approve = false)
    {

        RequestMessage _request = RequestManager.API.post("/api/guild/other/search/");
        if (level != string.Empty)
        {
            _request.SetData("level", level);
        }
		if (activity > 1)
        {
            _request.SetData("activity", activity);
        }
        if (begginer)
        {
            _request.SetData("is_begginer", begginer);
        }
        if (gvg_activity > 0)
        {
            _request.SetData("gvg_activity", gvg_activity);
        }
        if (auto_approve)
        {
            _request.SetData("is_auto_approve", auto_approve);
        }

        _request.Send((ResponseMessage response) =>
        {
            // Results are stored for the apply-all button before the scroll is filled; rows
            // without a FreeGuildApplyList component are left untouched.
            searchGuildList = response.data["search_list"].ToList();
            ScrollParts.setScroll<JsonParse>(applyScrollObject, searchGuildList, delegate(JSON.JsonParse item, UIParts parts)
            {
                FreeGuildApplyList _freeGuildApplyList = parts.gameObject.GetComponent<FreeGuildApplyList>();
                if (_freeGuildApplyList == null)
                {
                    return;
                }
                _freeGuildApplyList.setItem(item);
            });
            return;
        });
    }

    public void e_freePendingBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            SetFreePendingList();
        }
    }

    private void SetFreePendingList()
    {
        // The views switch only inside the response callback, so the current view stays up until
        // the server replies.
        RequestMessage _request = RequestManager.API.post("/api/guild/other/joinlist/");
        _request.Send((ResponseMessage response) =>
        {
            pendingObject.SetActive(true);
            searchObject.SetActive(false);
            freeTopLWF.gameObject.SetActive(false);
            isBackFreeGuildTop = true;
            Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
            ScrollParts.setScroll<JsonParse>(pendingScrollObject, response.data["join_request_list"].ToList(), delegate(JSON.JsonParse item, UIParts parts)
            {
                FreeGuildPendingList _freeGuildPendingList = parts.gameObject.GetComponent<FreeGuildPendingList>();
                if (_freeGuildPendingList == null)
                {
                    return;
                }
                _freeGuildPendingList.setItem(item);
            });
            return;
        });
    }

    public void e_visitGuildBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            // A row may be a pending entry or a search result: pending records keep the id under
            // guild_id, search records under id. If neither component is found, the scene opens
            // with an empty id.
            FreeGuildPendingList _pandingParts = ev.parts.GetComponent<FreeGuildPendingList>();
            FreeGuildApplyList _availableParts = ev.parts.GetComponent<FreeGuildApplyList>();
            string _guild_id = string.Empty;
            if (_pandingParts != null)
            {

                _guild_id = _pandingParts.pendingGuild["guild_id"].ToString();
            }
            else if(_availableParts != null)
            {
                _guild_id = _availableParts.guild["id"].ToString();
            }
            Singleton<SceneManager>.instance.changeScene("otherGuild", new object[] { _guild_id }, false, false, false);
        }
    }

    public void e_applyGuildBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            FreeGuildApplyList _freeGuildApplyList = ev.parts.GetComponent<FreeGuildApplyList>();
            List<string> _guildIds = new List<string>();
            // Applying to one guild uses the same request as apply-all, with a one-element list.
            _guildIds.Add(_freeGuildApplyList.guild["id"].ToString());

            ExecGuildApply(_guildIds);

        }
    }

    public void e_allApplyGuildBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            List<string> _guildIds = new List<string>();
            // Uses the results of the latest search; when there are none it shows an error and
            // sends nothing.
            if (searchGuildList.Count < 1)
            {
                Singleton<PopupManager>.instance.showErrorPopup(textDict["NONE_GUILD_TO_APPLY"].ToString());
                return;
            }
            foreach (var item in searchGuildList)
            {
                _guildIds.Add(item["id"].ToString());
            }

            ExecGuildApply(_guildIds);

        }
    }
    private void ExecGuildApply(List<string> guildIds)
    {
        RequestMessage _request = RequestManager.API.post("/api/guild/other/request/join/");
        // All ids go in one request; the reply is only acknowledged with the result message, shown
        // through the error popup.
        _request.SetData("guild_ids", guildIds);
        _request.Send((ResponseMessage response) =>
        {

            Singleton<PopupManager>.instance.showErrorPopup(
                textDict["MESSAGE_GUILD_JOIN_REQUEST_RESULT"].ToString());
            return;
        });
    }
    public void e_cancelGuildBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            FreeGuildPendingList _freeGuildPendingList = ev.parts.GetComponent<FreeGuildPendingList>();
            // Pending rows keep the guild id under guild.id; it is stored here because the select
            // popup calls ExecPendingCancel only on confirm.
            pendingCancelGuild = _freeGuildPendingList.pendingGuild["guild"]["id"].ToString();
            Singleton<PopupManager>.instance.showPopup(textDict["MESSAGE_JOIN_REQUEST_CANCEL"].ToString(),
                Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, string.Empty, ExecPendingCancel, null);
        }
    }

    private void ExecPendingCancel(string name, PopupParts popup)
    {
        RequestMessage _request = RequestManager.API.post("/api/guild/other/request/join/delete/");
        _request.SetData("guild_id", pendingCancelGuild);
        _request.Send((ResponseMessage response) =>
        {
            // Refetches the pending list so the cancelled entry disappears, then closes the
            // confirm popup.
            SetFreePendingList();
            Singleton<PopupManager>.instance.hidePopup();
            return;
        });
    }

    private void e_searchGuildBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            // popupParts must be set here before the toggle and level handlers run, since they all
            // reach their movie clips through it.
            popupParts = Singleton<PopupManager>.instance.show("Popup.PopUpFreeSearchGuild", base.gameObject);
            okCallback = delegate()
            {
                MC("freeSearchContainer").GotoAndStop("resultScreen");
                this.SetTextFit("text_searchResultLevel", this.searchLevel);

                Movie _searchGuildTraditionMC = popupParts.lwfParts.lwfSearchMovieInstance("searchGuildTraditionMC");
                // The tradition frame is passed straight through as the activity filter.
                int _searchGuildTraditionFrame = _searchGuildTraditionMC.currentFrame;
                Movie _searchGuildTraditionBeginnerMC = popupParts.lwfParts.lwfSearchMovieInstance("searchGuildTraditionBeginnerMC");
                int _searchGuildTraditionBeginnerFrame = _searchGuildTraditionBeginnerMC.currentFrame;
                bool _beginnerFlag = false;
                // Frame 2 of the beginner toggle turns the beginner filter on; any other frame
                // leaves it off.
                if (_searchGuildTraditionBeginnerFrame == 2)
                {
                    _beginnerFlag = true;
                }
                Movie _searchGuildPlayGvgMC = popupParts.lwfParts.lwfSearchMovieInstance("searchGuildPlayGvgMC");
                // The GvG and auto-approve frames are translated through GuildConst tables into
                // the values that the label helpers and the search take.
                int _searchGuildPlayGvgFrame = GuildConst.EDIT_GVG_ACTIVITY_DICT[_searchGuildPlayGvgMC.currentFrame];
                Movie _searchGuildAutoAcceptMC = popupParts.lwfParts.lwfSearchMovieInstance("searchGuildAutoAcceptMC");
                bool _autoAcceptFlag = GuildConst.EDIT_AUTO_APPROVE_DICT[_searchGuildAutoAcceptMC.currentFrame];


                SetText("text_searchResultTradition", GetTranditionLabel(_searchGuildTraditionFrame));
                SetText("text_searchResultBeginner", GetBegginerLabel(_beginnerFlag));
                SetText("text_searchResultPlayGvg", GetGvGActivityLabel(_searchGuildPlayGvgFrame));
                SetText("text_searchAutoAccept", GetAutoApproveLabel(_autoAcceptFlag));

                // The result summary is written before the request goes out.
                searchGuild(this.searchLevel, _searchGuildTraditionFrame, _beginnerFlag,
                    _searchGuildPlayGvgFrame, _autoAcceptFlag);
            };
        }
    }

    private void e_inputGuildLvBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            
            Singleton<LWFManager>.instance.SetPushedButton();
            // Number pad with at most 3 characters; the typed text is stored as a string and sent
            // as it is.
            Singleton<KeyboardManager>.instance.OpenKeyboard(delegate(int arg1, string arg2)
            {
                popupParts.lwfParts.lwfSearchMovieInstance("searchGuildLvMC").GotoAndStop("inputText");
                popupParts.lwfParts.SetTextFit("text_inputSearchLevel", arg2);
                searchLevel = arg2;
            }, searchLevel, TouchScreenKeyboardType.NumberPad);
            Singleton<KeyboardManager>.instance.SetLimit(3);
        }
    }

    /// <summary>
    /// Maps tradition toggle frames 1 to 4 to labels; any other frame gives an empty string.
    /// </summary>
    private string GetTranditionLabel(int tandition)
    {
        switch (tandition)
        {
            case 1:
                return textDict["LABEL_TRANDITION_NOT_SET"].ToString();
            case 2:
                return textDict["LABEL_TRANDITION_EASY"].ToString();
            case 3:
                return textDict["LABEL_TRANDITION_NORMAL"].ToString();
            case 4:
                return textDict["LABEL_TRANDITION_HARD"].ToString();
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// GvG values 0 to 3 have labels; any other value gives an empty string.
    /// </summary>
    private string GetGvGActivityLabel(int activity)
    {
        string _retValue = string.Empty;
        switch (activity)
        {
            case 0:
                _retValue = textDict["LABEL_GVG_ACTIVITY_NOSET"].ToString();
                break;
            case 1:
                _retValue = textDict["LABEL_GVG_ACTIVITY_CHILLED"].ToString();
                break;
            case 2:
                _retValue = textDict["LABEL_GVG_ACTIVITY_ONE_TIME"].ToString();
                break;
            case 3:
                _retValue = textDict["LABEL_GVG_ACTIVITY_TWO_TIME"].ToString();
                break;
            default:
                break;
        }

        return _retValue;
    }

    private string GetAutoApproveLabel(bool auto_approve)
    {
        string _retValue = string.Empty;
        if (auto_approve)
        {
            _retValue = textDict["LABEL_AUTO_APPROVE_OK"].ToString();
        }
        else
        {
            _retValue = textDict["LABEL_AUTO_APPROVE_NG"].ToString();
        }
        return _retValue;
    }
    private string GetBegginerLabel(bool isBegginer)
    {
        if (isBegginer)
        {
            return textDict["LABEL_BEGINNER_OK"].ToString();
        }
        else
        {
            return textDict["LABEL_BEGINNER_NG"].ToString();
        }
    }

    private void e_iconTraditionChangeBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {

            Singleton<LWFManager>.instance.SetPushedButton();
            Movie _searchGuildTraditionMC = popupParts.lwfParts.lwfSearchMovieInstance("searchGuildTraditionMC");
            int _searchGuildTraditionFrame = _searchGuildTraditionMC.currentFrame;
            // The next frame comes from GuildConst.GetTrandition based on the current one, and it
            // is only read when OK is pressed in the search popup.
            _searchGuildTraditionMC.GotoAndStop(GuildConst.GetTrandition(_searchGuildTraditionFrame));
        }
    }

    private void e_iconTraditionBeginnerChangeBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            Movie _searchGuildTraditionBeginnerMC = popupParts.lwfParts.lwfSearchMovieInstance("searchGuildTraditionBeginnerMC");
            int _searchGuildTraditionBeginnerFrame = _searchGuildTraditionBeginnerMC.currentFrame;
            _searchGuildTraditionBeginnerMC.GotoAndStop(GuildConst.GetBegginer(_searchGuildTraditionBeginnerFrame));
        }
    }

    private void e_iconPlayGvgChangeBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            Movie _searchGuildPlayGvgMC = popupParts.lwfParts.lwfSearchMovieInstance("searchGuildPlayGvgMC");
            int _searchGuildPlayGvgFrame = _searchGuildPlayGvgMC.currentFrame;
            // Passes 4 as the second argument of GetNextFrame, while the auto-approve toggle
            // passes 2; the frame is read back by the search popup's OK callback.
            _searchGuildPlayGvgMC.GotoAndStop(GuildConst.GetNextFrame(_searchGuildPlayGvgFrame, 4));
        }
    }
    private void e_iconAutoAcceptChangeBT(UIEvent ev)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            Movie _searchGuildAutoAcceptMC = popupParts.lwfParts.lwfSearchMovieInstance("searchGuildAutoAcceptMC");
            int _searchGuildAutoAcceptMCFrame = _searchGuildAutoAcceptMC.currentFrame;
            _searchGuildAutoAcceptMC.GotoAndStop(GuildConst.GetNextFrame(_searchGuildAutoAcceptMCFrame, 2));
        }
    }



    public void UIReceiverReset()
    {
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }
	private void alertChange()
	{
		// Three pending invites, for example, show the badge with 3; an empty list hides it.
		if (invReqList.Count >0)
		{
			freeTopLWF.lwfSearchMovieInstance("alertMC").SetVisible(true);
			freeTopLWF.SetText("text_alert", invReqList.Count);
		}
		else
		{
			freeTopLWF.lwfSearchMovieInstance("alertMC").SetVisible(false);
		}
	}
		public void e_kanyuuichiranBT(UIEvent ev)
		{
			Singleton<LWFManager>.instance.SetPushedButton();

			// Opens the invite popup, which is filled from invReqList without a new request.
			ShowPopupGuildInviteList();

		}
		private void ShowPopupGuildInviteList()
		{
			PopupParts _parts = Singleton<PopupManager>.instance.show("Popup.popupNewsInfoBase", base.gameObject);
			_parts.lwfParts.SetText("text_title", this.textDict["LABEL_INVITE"].ToString());
			SetGuildInviteList();
		}

		private void SetGuildInviteList()
		{
			// Fills the popup's scroll, found by name, from invReqList; it is called again after a
			// rejection to redraw.
			ScrollParts.setScroll<JsonParse>("guildInviteScroll", invReqList, delegate(JSON.JsonParse item, UIParts parts)
			{
				NewsInfoInviteList _newsInfoInviteList = parts.gameObject.GetComponent<NewsInfoInviteList>();
				if (_newsInfoInviteList == null)
				{
					return;
				}
				_newsInfoInviteList.setItem(item);
			});
		}
		private void e_rejectionBT(UIEvent ev)//!<  リジェクト（拒否）
		{
			if (ev.singleTapEventp() || ev.longPressEventp())
			{
				Singleton<LWFManager>.instance.SetPushedButton();
				NewsInfoInviteList _newsInfoInviteList = ev.parts.GetComponent<NewsInfoInviteList>();

				RequestMessage _request = RequestManager.API.post("/api/guild/other/invite/reject/");
				_request.SetData("guild_id",_newsInfoInviteList.guild["id"].ToString());
				_request.Send((ResponseMessage responce) => {
					// The reply carries the remaining invites, so the list, the scroll and the
					// badge are all rebuilt from it.
					invReqList = responce.data["guild_list"].ToList();
					SetGuildInviteList();
					alertChange();
					return;
				});
			}
		}

		private void e_visitGuild_newInfoBT(UIEvent ev)//!< ギルドに遷移（ギルド・トップ画面遷移）
		{
			if (ev.singleTapEventp() || ev.longPressEventp())
			{
				Singleton<LWFManager>.instance.SetPushedButton();
				NewsInfoInviteList _newsInfoInviteList = ev.parts.GetComponent<NewsInfoInviteList>();
				// Changes scene before hiding the popup that holds the row.
				Singleton<SceneManager>.instance.changeScene("otherGuild", new object[] { _newsInfoInviteList.guild["id"].ToString() }, false, false, false);
				Singleton<PopupManager>.instance.hide("Popup.popupNewsInfoBase");
			}
		}

		private void e_agreementBT(UIEvent ev)//!< 承認
		{
			if (ev.singleTapEventp() || ev.longPressEventp())
			{
				Singleton<LWFManager>.instance.SetPushedButton();
				NewsInfoInviteList _newsInfoInviteList = ev.parts.GetComponent<NewsInfoInviteList>();

				RequestMessage _request = RequestManager.API.post("/api/guild/other/invite/approve/");
				_request.SetData("guild_id",_newsInfoInviteList.guild["id"].ToString());
				// Accepting an invite joins that guild, so the scene goes to guildTop and the
				// invite popup is closed.
				_request.Send((ResponseMessage responce) => {
					Singleton<SceneManager>.instance.changeScene("guildTop", null, false, false, false);
					Singleton<PopupManager>.instance.hide("Popup.popupNewsInfoBase");
					return;
				});
			}
		}
}
