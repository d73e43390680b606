/*
 * One notification row. setItem stores the item, shows its message and picks one of five row
 * frames. Tapping the detail button maps the item's message_id to a target scene. For guild
 * invitations it instead opens a popup listing pending invites from the server. The accept, reject
 * and visit handlers act on NewsInfoInviteList rows in that popup, using the guild each row
 * stored. m_parent is the popup that holds the row, and it is hidden after a scene change.
 */
using UnityEngine;

using HTTP;

public class NewsInfoList : MonoBehaviour, UIReceiver
{
    private LWFParts lwfParts;
    private LWFObject lwfObject;
    private MUser User = MUser.Get();
    
	private GetText textDict;
	private JSON.JsonParse m_item = null;
    private PopupParts m_parent = null;
    
    // 各動作ごとの値
    #region message value
    private const string MSG_UNDELIVERED_GIFT = "UndeliveredGift";
    private const string MSG_ONCE_A_DAY_GACHA = "OnceADayGacha";
    private const string MSG_ADDED_NEW_STORY = "AddedNewStory";
    private const string MSG_ADDED_NEW_POSE = "AddedNewCharactorPose";
    private const string MSG_ADDED_NEW_CHARACTOR = "AddedNewCharactor";
    private const string MSG_ADDED_NEW_VOICE = "AddedNewVoice";
    private const string MSG_ADDED_NEW_CHARACTOR_ALL = "AddedNewCharactorAll";
    private const string MSG_CHALLENGE_REWARD = "ChallengeReward";
    private const string MSG_CHARA_REWARD = "CharactorAchievementReward";
    private const string MSG_PLAYER_REWARD = "PlayerAchievementReward";
    private const string MSG_ARCHIVE_BONUS = "ArchiveBonus";
    private const string MSG_LIMITED_BREAK_NOTICE = "LimitBreakNotice";
    private const string MSG_GUILD_JOIN_REQUEST = "GuildJoinRequest";
    private const string MSG_GUILD_INVITATION = "GuildInvitation";
    private const string MSG_TREASURE_COMPLETE = "TreasureComplete";
    private const string MSG_ALLOCATABLE_SKILLPOINT = "AllocatableSkillPoint";

    #endregion
    //------------------------------------------------
    void Awake () {
        // Both components are fetched only when lwfParts is unset. If lwfParts was already
        // assigned, lwfObject stays null.
        if (lwfParts == null) {
            this.lwfParts = this.gameObject.GetComponent<LWFParts> ();
            this.lwfObject = this.gameObject.GetComponent<LWFObject> ();
        }
        
        // Supplies the invite popup's title text.
        this.textDict = new GetText ("ui_guild");
    }
    //------------------------------------------------
    public void setItem(JSON.JsonParse item, int index, PopupParts parent)
    {
        // アイテム情報設定
        this.m_item = item;
        this.lwfParts.SetText(  "text_infoName", this.m_item["message"].ToString());
        // Callers pass an index from 1 to 5, which selects frames "list1" to "list5".
        string motionStr = "list" + index.ToString();
        this.lwfParts.lwfSearchMovieInstance("itemMC").GotoAndStop(motionStr);
        this.m_parent = parent;
    }

    //------------------------------------------------
	public void UIReceiverReset () {}
	public GameObject getDelegateUIReceiver() { return null; }
    
	private void changeScene(string scene, object[] args = null)
	{
		// The scene changes first, and then the holding popup is hidden.
		Singleton<SceneManager>.instance.changeScene(scene, args);
        // m_parent is null when the row comes from NewsInfoScene, so there is nothing to hide for
        // those rows.
        if (m_parent != null) m_parent.hide();
	}

    // 遷移処理
	private void e_detailBT(UIEvent ev)
	{
        Debug.Log(ev.parts.name);
        // Only a single tap or a long press acts. Every other event is ignored.
        if(!(ev.singleTapEventp() || ev.longPressEventp())) return;

        Singleton<LWFManager>.instance.SetPushedButton();
        // Compared with the MSG_ constants. An unknown id matches no case and does nothing.
        string message_id = m_item["message_id"].ToString();
        switch(message_id)
        {
            // 未受取りプレゼントあり
            case MSG_UNDELIVERED_GIFT:
                changeScene("PresentBox");
            break;
            // ガチャ回数付与
            case MSG_ONCE_A_DAY_GACHA:
                changeScene("gacha");
            break;
            // 新規ストーリー追加
            case MSG_ADDED_NEW_STORY:
                changeScene("story");
            break;
            // 新規ポーズ追加
            case MSG_ADDED_NEW_POSE:
                changeScene("blog");
            break;
            // 新規キャラ追加
            case MSG_ADDED_NEW_CHARACTOR:
                changeScene("blog");
            break;
            // 新規ボイス追加
            case MSG_ADDED_NEW_VOICE:
                changeScene("blog");
            break;
            // 新規キャラ完全解禁
            case MSG_ADDED_NEW_CHARACTOR_ALL:
                changeScene("blog");
            break;
            // チャレンジ報酬
            case MSG_CHALLENGE_REWARD:
                changeScene("subject");
            break;
            // キャラアチーブ報酬
            case MSG_CHARA_REWARD:
                // Opens the blog scene with arguments [0, achievement sort]. The other blog cases
                // pass no arguments.
                object[] charaAchieveArgs= new object[2];
                charaAchieveArgs[0] = 0;
                charaAchieveArgs[1] = BlogScene.SORT_TYPE.SORT_TYPE_ACHIEVMENT;
                changeScene("blog", charaAchieveArgs);
            break;
            // プレイヤーアチーブ報酬
            case MSG_PLAYER_REWARD:
                changeScene("playerStatus");
            break;
            // アルバム達成報酬
            case MSG_ARCHIVE_BONUS:
                changeScene("album_bonus");
            break;
            // 神化解放通知
            case MSG_LIMITED_BREAK_NOTICE:
                changeScene("combine");
            break;
            // ギルド加入依頼
            case MSG_GUILD_JOIN_REQUEST:
                changeScene("guildTop");
            break;
            // ギルド勧誘
            case MSG_GUILD_INVITATION:
                // This case stays in the current scene and opens a popup on top of it.
                ShowPopupGuildInviteList();
            break;
            // 財宝発見通知
            case MSG_TREASURE_COMPLETE:
                changeScene("treasure");
            break;
            // スキルポイント付与
            case MSG_ALLOCATABLE_SKILLPOINT:
                changeScene("skillTree");
            break;
            default:
            break;
        }
	}
    // ギルド勧誘リスト表示処理
    private void ShowPopupGuildInviteList()
    {
        PopupParts topPop = Singleton<PopupManager>.instance.show("Popup.popupNewsInfoBase_Home", this.gameObject);
        topPop.lwfParts.SetText("text_title", textDict["LABEL_INVITE"].ToString());
        // The title is set first, then the list is requested and filled asynchronously.
        SetGuildInviteList();
    }
    // ギルド勧誘リスト情報
    private void SetGuildInviteList()
    {
        RequestMessage requestMsg = RequestManager.API.get("/api/guild/other/invite/list/");
        requestMsg.Send((ResponseMessage responce) => {
            // Fills guildInviteScroll from guild_list. Rows without a NewsInfoInviteList component
            // are skipped.
            ScrollParts.setScroll("guildInviteScroll", responce.data["guild_list"].ToList(), (JSON.JsonParse item, UIParts parts)=>{
                NewsInfoInviteList itemObj = parts.gameObject.GetComponent<NewsInfoInviteList>();
                if(itemObj == null) return;
                itemObj.setItem(item);
            });
        });
    }
    
    // 除名ボタン押下時処理
    private void e_rejectionBT(UIEvent ev)
	{
        if(ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            // ev.parts is the row whose button was pressed. Its NewsInfoInviteList holds the guild
            // that setItem stored.
            NewsInfoInviteList guild_item = ev.parts.GetComponent<NewsInfoInviteList>();
            RequestMessage requestMsg = RequestManager.API.post("/api/guild/other/invite/reject/");

            requestMsg.SetData("guild_id", guild_item.guild["id"].ToString());
            requestMsg.Send((ResponseMessage responce) => {
                // Reloads the whole invite list from the server after the reject request returns.
                SetGuildInviteList();
            });
        }
	}   
    // ギルド詳細ボタン押下時処理
    private void e_visitGuild_newInfoBT(UIEvent ev)
    {
        if(ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            NewsInfoInviteList guild_item = ev.parts.GetComponent<NewsInfoInviteList>();
            // Goes straight to the guild page with the id string as its only argument. No server
            // request is made.
            changeScene("otherGuild", new object[] {guild_item.guild["id"].ToString()});
            Singleton<PopupManager>.instance.hide("Popup.popupNewsInfoBase_Home");
        }        
    }
    // 了承ボタン押下時処理
    private void e_agreementBT(UIEvent ev)
	{
        if(ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            NewsInfoInviteList guild_item = ev.parts.GetComponent<NewsInfoInviteList>();
            RequestMessage requestMsg = RequestManager.API.post("/api/guild/other/invite/approve/");
  
            requestMsg.SetData("guild_id", guild_item.guild["id"].ToString());
            // The scene change and the popup hide happen only once the approve response arrives.
            requestMsg.Send((ResponseMessage responce) => {
                changeScene("guildTop");
                Singleton<PopupManager>.instance.hide("Popup.popupNewsInfoBase_Home");
            });
        }
	}
}
