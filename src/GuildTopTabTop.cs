/*
 * Fills the top tab of the guild screen from the shared GuildData.data cache: guild name, comment,
 * two battle entry windows, status icons and up to three favourite characters. InitScreen fetches
 * /api/guild/index/ into that cache only when it is null, then calls setScreenData, which writes
 * everything into the LWF movie and reveals it. For masters and sub-masters an information banner
 * reports pending join requests or a master assignment. Tapping the banner opens an accept popup
 * or the guildManage scene. Accepting or refusing posts to the server, clears the cache and reruns
 * InitScreen so the tab redraws from fresh data.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using LWF;
using JSON;
using HTTP;

public class GuildTopTabTop : MonoBehaviour, UIReceiver,IGuildTopTab {

    private LWFParts lwfParts;
    private GetText textDict;
    private GuildTitle title;
    /// <summary>
    /// Set only when the viewer is master or sub-master and requests are pending; e_infoBT reads it
    /// when no assignment is pending.
    /// </summary>
    private JsonParse pending_list;
    /// <summary>
    /// Reset by InitScreen and set by setScreenData; it decides whether a banner tap opens the
    /// agreement popup.
    /// </summary>
    private bool isAssignment;
    /// <summary>
    /// Kept so the accept and refuse response callbacks can hide the same popup that
    /// ShowAcceptPopup opened.
    /// </summary>
    private PopupParts popupParts;

    public void Awake() {
        textDict = new GetText("ui_guild");
        // The null checks keep references that are already assigned and only look up the named
        // scene objects otherwise.
        lwfParts = (lwfParts == null) ? GameObject.Find("LWFParts.guildTopTop").GetComponent<LWFParts>() : lwfParts;
        title = (title == null) ? GameObject.Find("guildTop/guildTitle").GetComponent<GuildTitle>() : title;
    }

    public void InitScreen() {
        // The movie stays hidden while the index request may be pending; setScreenData reactivates
        // it once every part has been written.
        lwfParts.gameObject.SetActive(false);
        isAssignment = false;
        if(GuildData.data == null) {
            RequestMessage req = RequestManager.API.get("/api/guild/index/");
            req.Send(response => {
                GuildData.data = response.data;
                setScreenData();
            });
        } else {
            setScreenData();
        }
    }

    private void setScreenData() {
        this.title.gameObject.SetActive(true);
        this.title.SetGuildName(GuildData.data["guild"]["name"].ToString());

        // The banner starts hidden and is shown only by one of the two role-gated branches below.
        lwfParts.lwfSearchMovieInstance("infoMC").SetVisible(false);

        GuildRole role = new GuildRole(GuildData.data["role"].ToInt());
        if(role.isMaster() || role.isSubMaster()) {
            if(GuildData.data["pending_list"].ToArray().Length > 0) {
                this.pending_list = GuildData.data["pending_list"];
                lwfParts.lwfSearchMovieInstance("infoMC").SetVisible(true);
                // The placeholder value receives the pending count, so three pending requests put
                // 3 into the message.
                lwfParts.SetText("text_information", textDict["MESSAGE_INFOMATION"].Trans(new Hashtable(){
                        {"value", GuildData.data["pending_list"].ToArray().Length},
                    }
                ));
            }
            // This runs after the pending check, so with both pending requests and an assignment
            // the assignment message overwrites the count text.
            if(GuildData.data["assignment"].ToBoolean()){
                isAssignment = GuildData.data["assignment"].ToBoolean();
                lwfParts.lwfSearchMovieInstance("infoMC").SetVisible(true);
                lwfParts.SetText("text_information",textDict["MESSAGE_GUILD_MASTER_ASSIGNMENT"].ToString());
            }
        }

        lwfParts.SetText("text_traditionComment", GuildData.data["guild"]["comment"].ToString());

        // An entry_time_id1 of zero or less shows NO_ENTRY; otherwise the text is the start
        // string, ENTRY_CONNECTION, then the end string. The second slot below follows the same
        // rule.
        if(GuildData.data["guild"]["entry_time_id1"].ToInt() > 0) {
            lwfParts.SetText("text_1stBattleTime", GuildData.data["guild"]["entry_time1_str"].ToString() + textDict["ENTRY_CONNECTION"].ToString() + GuildData.data["guild"]["end_time1_str"].ToString());
        } else {
            lwfParts.SetText("text_1stBattleTime", textDict["NO_ENTRY"].ToString());
        }

        if(GuildData.data["guild"]["entry_time_id2"].ToInt() > 0) {
            lwfParts.SetText("text_2ndBattleTime", GuildData.data["guild"]["entry_time2_str"].ToString() + textDict["ENTRY_CONNECTION"].ToString() + GuildData.data["guild"]["end_time2_str"].ToString());
        } else {
            lwfParts.SetText("text_2ndBattleTime", textDict["NO_ENTRY"].ToString());
        }

        // Each icon's frame is found by looking up the raw server value in the matching GuildConst
        // table.
        lwfParts.lwfSearchMovieInstance("iconTraditionMC").GotoAndStop(GuildConst.ACTIVITY_DICT[GuildData.data["guild"]["activities"].ToInt()]);
        lwfParts.lwfSearchMovieInstance("iconTraditionBeginnerMC").GotoAndStop(GuildConst.BEGINNER_DICT[GuildData.data["guild"]["beginner"].ToBoolean()]);
        lwfParts.lwfSearchMovieInstance("iconPlayGvgMC").GotoAndStop(GuildConst.GVG_ACTIVITY_DICT[GuildData.data["guild"]["gvg_activity"].ToInt()]);
        lwfParts.lwfSearchMovieInstance("iconAutoAcceptMC").GotoAndStop(GuildConst.AUTO_APPROVE_DICT[GuildData.data["guild"]["is_auto_approve"].ToBoolean()]);
        lwfParts.gameObject.SetActive(true);
        // Slots 1, 2 and 3 map to centre, left and right. A positive id shows the slot, restarts
        // animStart and loads that character's medium image; otherwise the slot is hidden.
        if(GuildData.data["guild_favorite_charactor"]["charactor1_id"].ToInt() > 0) {
            lwfParts.lwfSearchMovieInstance("favoriteStudentCenterMC").SetVisible(true);
            MCharactor entityCharactorCenter = MCharactor.Get(GuildData.data["guild_favorite_charactor"]["charactor1_id"].ToInt());
            lwfParts.lwfSearchMovieInstance("favoriteStudentCenterMC").GotoAndPlay("animStart");
            lwfParts.SetTexture("0_memberImgCenter", entityCharactorCenter.GetImagePath(ImageSize.Medium, 11));
        } else {
            lwfParts.lwfSearchMovieInstance("favoriteStudentCenterMC").SetVisible(false);
        }
        if(GuildData.data["guild_favorite_charactor"]["charactor2_id"].ToInt() > 0) {
            lwfParts.lwfSearchMovieInstance("favoriteStudentLeftMC").SetVisible(true);
            MCharactor entityCharactorLeft = MCharactor.Get(GuildData.data["guild_favorite_charactor"]["charactor2_id"].ToInt());
            lwfParts.lwfSearchMovieInstance("favoriteStudentLeftMC").GotoAndPlay("animStart");
            lwfParts.SetTexture("0_memberImgLeft", entityCharactorLeft.GetImagePath(ImageSize.Medium, 11));
        } else {
            lwfParts.lwfSearchMovieInstance("favoriteStudentLeftMC").SetVisible(false);
        }
        if(GuildData.data["guild_favorite_charactor"]["charactor3_id"].ToInt() > 0) {
            lwfParts.lwfSearchMovieInstance("favoriteStudentRightMC").SetVisible(true);
            MCharactor entityCharactorRight = MCharactor.Get(GuildData.data["guild_favorite_charactor"]["charactor3_id"].ToInt());
            lwfParts.lwfSearchMovieInstance("favoriteStudentRightMC").GotoAndPlay("animStart");
            lwfParts.SetTexture("0_memberImgRight", entityCharactorRight.GetImagePath(ImageSize.Medium, 11));
        } else {
            lwfParts.lwfSearchMovieInstance("favoriteStudentRightMC").SetVisible(false);
        }
        // Forces an LWF execution after all the text, frame and visibility changes above.
        lwfParts.lwfObject.lwf.ForceExec();
    }

    private void e_infoBT(UIEvent ev) {
        // A single tap and a long press are both treated as a press, here and on both popup
        // buttons.
        if(ev.singleTapEventp() || ev.longPressEventp()) {
            Singleton<LWFManager>.instance.SetPushedButton();
            if(isAssignment) {
                ShowAcceptPopup();
            } else if(pending_list.ToList().Count > 0) {
                Singleton<SceneManager>.instance.changeScene("guildManage");
            }
        }
    }

    private void ShowAcceptPopup() {
        // The popup is shown with this gameObject, and the returned parts are stored for the
        // response callbacks to hide it.
        popupParts = Singleton<PopupManager>.instance.show("Popup.PopUpGuildAgreement", gameObject);
        popupParts.lwfParts.SetText("text_agreement", textDict["MESSAGE_GUILD_MASTER_ASSIGNMENT_CONFIRM"].ToString());
    }

    public void e_agreementBT(UIEvent ev) {
        if(ev.singleTapEventp() || ev.longPressEventp()) {
            Singleton<LWFManager>.instance.SetPushedButton();
            RequestMessage req = RequestManager.API.post("/api/guild/organizer/accept/master/");
            req.Send(response => {
                // The agreement popup is closed before the result message is shown, and the tab is
                // then redrawn from a fresh /api/guild/index/ (the cache is cleared first).
                Singleton<PopupManager>.instance.hide(popupParts);
                Singleton<PopupManager>.instance.showErrorPopup(textDict["MESSAGE_GUILD_MASTER_ACCEPT"].ToString());
                GuildData.data = null;
                InitScreen();
            });
        }
    }

    public void e_refuseBT(UIEvent ev) {
        if(ev.singleTapEventp() || ev.longPressEventp()) {
            Singleton<LWFManager>.instance.SetPushedButton();
            RequestMessage req = RequestManager.API.post("/api/guild/organizer/denial/master/");
            req.Send(response => {
                Singleton<PopupManager>.instance.hide(popupParts);
                Singleton<PopupManager>.instance.showErrorPopup(textDict["MESSAGE_GUILD_MASTER_DENIAL"].ToString());
                // Clearing the cache makes InitScreen request /api/guild/index/ again, so the
                // role, banner and flags reflect the refusal.
                GuildData.data = null;
                InitScreen();
            });
        }
    }

    /// <summary>
    /// Nothing is reset here; the tab's state is rebuilt by InitScreen instead.
    /// </summary>
    public void UIReceiverReset() { }

    /// <summary>
    /// Returns null, so no other object is given as a delegate receiver.
    /// </summary>
    public GameObject getDelegateUIReceiver() {
        return null;
    }
}
