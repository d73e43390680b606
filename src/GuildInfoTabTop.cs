/*
 * Basic info tab: fills guild name, level, member count, experience, founding date, master, the
 * ranking block and a featured member from the shared GuildData.data. It fetches /api/guild/index/
 * only when that cache is empty. setScreenData also sets is_ranking, which GuildInfoScene reads
 * for its ranking button. The master is the first member GuildRole reports as master, and the
 * featured member is simply the first entry of member_list in server order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JSON;
using Utils;
using HTTP;

// ギルド情報シーン_基本情報タブ
public class GuildInfoTabTop : MonoBehaviour, IGuildInfoTab
{
	// LWFパーツ
	public LWFParts lwfParts = null;

    // タイトルのゲームオブジェクト
    private GuildTitle title;

    // 文言取得
    private GetText textDict;

     // 文言取得
    private GetText _unitDict;

    // ギルドランキング概要用
    public Boolean is_ranking;

	// 初期化
	public void Awake() {

		if (lwfParts == null) {
			// The object is found by name only when no LWFParts was assigned.
			lwfParts = lwfParts ?? GameObject.Find("LWFParts.guildInfoTop").GetComponent<LWFParts>();
        }
        // タイトルのゲームオブジェクト
        title = title ?? GameObject.Find("guildTitle").GetComponent<GuildTitle>();
        
        // 文言取得
        textDict = new GetText("ui_guild");
        // 文言取得
        _unitDict = new GetText("label_unit"); 
	}
    
	// データをサーバから取得し、各要素を設定
	public void InitScreen() {

        // データがあるかの確認
        if (GuildData.data == null)
        {
            // Cached data is used as is, so values may be from an earlier fetch; the member tab's
            // InitScreen is what refreshes the cache.
            HTTP.RequestMessage reqmsg = HTTP.RequestManager.API.get("/api/guild/index/");

            reqmsg.Send(response =>
            {
                GuildData.data = response.data;
                setScreenData();
            });
        }
        else
        {
            setScreenData();
        }
    }

    void setScreenData() {

        // ギルドに加入していない場合は
        Boolean joined = GuildData.data["joined"].ToBoolean();
        // Cached data is checked as well, so a player who is not in a guild goes to freeGuild
        // before any field is filled.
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

        // ギルド名
        title.SetGuildName(GuildData.data["guild"]["name"].ToString());

        // ギルドレベル
        lwfParts.SetText("text_guildLevel", GuildData.data["guild"]["level"].ToInt());

        // メンバー数
        lwfParts.SetTextFit("text_guildMember", GuildData.data["member_list"].Count.ToString() + "/" + GuildData.data["guild"]["limit_member_count"].ToString() + _unitDict["UNIT_HUMAN"].ToString());

        // ギルド経験値
        lwfParts.SetText("text_guildExp", GuildData.data["guild"]["experience"].ToLong());

        // 結成日
        Utils.DateTime time = new Utils.DateTime(GuildData.data["guild"]["created_at"].ToString());
        lwfParts.SetText("text_guildDate", time.formatTo());

        // リストを作成
        List<JsonParse> member = GuildData.data["member_list"].ToList();

        // マスターの情報をセット
        foreach (var json in member) {

            // ロール
            GuildRole guildRole = new GuildRole(json["role"].ToInt());
            // Stops at the first master; if none is found, the master fields keep their previous
            // contents.
            if(guildRole.isMaster()) {
                // マスター名
                lwfParts.SetTextFit("text_masterName", json["nickname"].ToString());

                // マスターレベル
                lwfParts.SetText("text_masterLevel", "Lv." + json["level"].ToString());

                // マスター画像
                MPlayerCard leadercard = new MPlayerCard(json["leadercard"]);
                lwfParts.SetTexture("0_guildMasterImg", leadercard.GetThumbnailPath(ImageSize.Small), null);

                break;
            }
        }

        // ギルド概要用
        GetText gtRank = new GetText("ui_ranking");
        LWF.Movie rankingLwf = lwfParts.lwfSearchMovieInstance("rankingMC");
        // A ranking key inside ranking means the guild is ranked. Ranks 1 to 3 go to frames
        // ranking1 to ranking3, and any other rank uses ranking4 with the translated RANK text;
        // for rank 7, rank=7 is filled into RANK.
        if(GuildData.data["ranking"].Contains("ranking")) {
            var ranking = GuildData.data["ranking"]["ranking"].ToInt();
            var score = GuildData.data["ranking"]["score"].ToInt();
            if(ranking >= 1 && ranking <= 3) {
                rankingLwf.GotoAndStop("ranking" + ranking);
            } else {
                rankingLwf.GotoAndStop("ranking4");

                lwfParts.SetTextFit(rankingLwf, "text_ranking",
                    gtRank.Trans("RANK", new Hashtable {
                            { "rank", ranking },
                    }));
            }
            lwfParts.SetTextFit(rankingLwf, "text_rankingPt", score);
            // is_ranking is true only on this ranked path and feeds the scene's ranking button.
            is_ranking = true;
        } else {
            // Unranked guilds show the OUTOFRANK text and 0 points on the ranking4 frame.
            rankingLwf.GotoAndStop("ranking4");
            lwfParts.SetTextFit(rankingLwf, "text_ranking", gtRank["OUTOFRANK"].ToString());
            lwfParts.SetTextFit(rankingLwf, "text_rankingPt", "0");
            is_ranking = false;
        }

        // 人気ギルドメンバーの情報をセット
        var popularMember = member[0];

        // メンバー名
        lwfParts.SetTextFit("text_popularName", popularMember["nickname"].ToString());

        // 活躍度
        lwfParts.SetText("text_popularParam", textDict["LABEL_MVP"].ToString() + popularMember["this_week_artifact_experience"].ToInt());

        // メンバー画像
        MPlayerCard leadercard2 = new MPlayerCard(popularMember["leadercard"]);
        lwfParts.SetTexture("0_guildStrongestImg", leadercard2.GetThumbnailPath(ImageSize.Small), null);
    }
}
