/*
 * Situation tab: each InitScreen call requests /api/guild/index/recent/ and fills situationScroll
 * with GuildInfoSituationList rows. Entries are ordered by descending id, so id 12 comes before id
 * 9, and rows lacking the row component are skipped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JSON;
using Utils;
using HTTP;

// ギルド情報シーン_ギルド状況タブ
public class GuildInfoTabSituation : MonoBehaviour, IGuildInfoTab
{
	// LWFパーツ
	public LWFParts lwfParts = null;

	// 初期化
	public void Awake()
    {
	}
    
	// データをサーバから取得し、各要素を設定
	public void InitScreen()
    {
		HTTP.RequestMessage reqmsg = HTTP.RequestManager.API.get("/api/guild/index/recent/");

        reqmsg.Send(response =>
		{
			// 最近のリストをセット
			List<JsonParse> recent = response.data["recent_list"].ToList();

			// 新しい順にソート
			recent.Sort((j1, j2) =>
			{
				return j2["id"].ToInt() - j1["id"].ToInt();
			});

			ScrollParts.setScroll("situationScroll", recent, (item, parts) =>
			{
				GuildInfoSituationList guildInfoSituationList = parts.gameObject.GetComponent<GuildInfoSituationList>();
				if (guildInfoSituationList == null)
				{
					return;
				}
				guildInfoSituationList.setItem(item);
			});
		});
	}

}
