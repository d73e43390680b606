/*
 * One row of the guild invitation list. setItem writes the guild name, the master's nickname, the
 * level and the member count, shows the master's leader card thumbnail, and sets the activity and
 * beginner icons. It then keeps the data in guild so the accept, reject and visit handlers in
 * NewsInfoList can read its id.
 */
using UnityEngine;

public class NewsInfoInviteList : MonoBehaviour
{
    public LWFParts lwfParts = null;
    public JSON.JsonParse guild = null;
    private GetText _unitDict;
    private void Awake()
    {   
        if(lwfParts == null){
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
        _unitDict = new GetText("label_unit");
    }

    public void setItem(JSON.JsonParse data)
    {
        // アイテム情報設定
        lwfParts.SetTextFit("text_guildName", data["name"].ToString());
        lwfParts.SetTextFit("text_guildMasterName", data["master"]["nickname"].ToString());
        lwfParts.SetText(  "text_guildLv", data["level"].ToString());
        // For example, member_count 12 and limit_member_count 30 show "12/30" followed by the unit
        // label.
        lwfParts.SetTextFit("text_guildMember", data["member_count"].ToString() + "/" + data["limit_member_count"].ToString() + _unitDict["UNIT_HUMAN"].ToString());
        // サムネイル設定
        MPlayerCard card = new MPlayerCard(data["master"]["leadercard"]);
        lwfParts.SetTexture("0_cardThumbImg", card.GetThumbnailPath(ImageSize.Small));
        // 活動方針設定
        lwfParts.lwfSearchMovieInstance("iconTraditionMC").GotoAndStop(GuildConst.ACTIVITY_DICT[data["activities"].ToInt()]);
        // 初心者方針設定
        lwfParts.lwfSearchMovieInstance("iconTraditionBeginnerMC").GotoAndStop(GuildConst.BEGINNER_DICT[data["beginner"].ToBoolean()]);
        guild = data;
    }

}
