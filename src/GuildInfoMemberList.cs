/*
 * Fills one row of the guild member list from a member's JSON record: level, nickname, a role
 * label, a relative last-login time and the leader card thumbnail. setItem keeps the record so the
 * row's buttons can find the member later.
 */
using UnityEngine;

// ギルド情報シーンのメンバーリスト
public class GuildInfoMemberList : MonoBehaviour {

    // LWFパーツ
    public LWFParts lwfParts = null;
    // 文言取得
    private GetText textDict;

    // 結果情報取得
    public JSON.JsonParse player;

    // 初期化
    private void Awake() {
        // Falls back to the LWFParts on this same object when none was assigned in the Inspector.
        if (lwfParts == null) {
            lwfParts = gameObject.GetComponent<LWFParts>();
        }
        textDict = new GetText("ui_guild");
    }

    // レベル、名前、役職、ログイン時刻設定
    public void setItem(JSON.JsonParse data) {
        // レベル
        lwfParts.SetText("text_level", data["level"].ToString());

        // 名前
        lwfParts.SetTextFit("text_name", data["nickname"].ToString());

        // 役職
        GuildRole gr = new GuildRole(data["role"].ToInt());
        string roleName = string.Empty;
        // Master is checked first, then sub-master; any other role value, including an unknown
        // one, shows the plain member label.
        if (gr.isMaster())
        {
            roleName = textDict["LABEL_ROLE_MASTER"].ToString();
        }
        else if (gr.isSubMaster())
        {
            roleName = textDict["LABEL_ROLE_SUB_MASTER"].ToString();
        }
        else
        {
            roleName = textDict["LABEL_ROLE_MEMBER"].ToString();
        }

        // 役職表示
        lwfParts.SetText("text_post", roleName);

        // ログイン時刻
        lwfParts.SetText("text_lastLogin", FriendUtil.formatPastTime(data["lastlogin_seconds"].ToInt()));

        // The viewer's own row hides the greeting and visit buttons.
        if (data["is_self"].ToBoolean())
        {
            lwfParts.lwfSearchMovieInstance("greetingMC").SetVisible(false);
            lwfParts.lwfSearchMovieInstance("visitMemberMC").SetVisible(false);
        }

        MPlayerCard leadercard = new MPlayerCard(data["leadercard"]);
        lwfParts.SetTexture("0_guildMemberImg", leadercard.GetThumbnailPath(ImageSize.Small), null);
        
        // Read back by e_visitMemberBT and e_inviteBT in GuildInfoTabMember, which take it from
        // the tapped row's component.
        player = data;
    }
}
