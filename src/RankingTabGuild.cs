/*
 * Loads the weekly guild ranking in pages of LIMIT entries. showRanking builds an offset from the
 * mode and page direction, then sends one bulk request for the ranking slice and the details of
 * every ranked guild. It merges each guild into its ranking entry, fills the scroll and period
 * texts, and stores the returned offsets for the next paging call and for updateSideBtn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankingTabGuild : MonoBehaviour, IRankingTab
{

	/// <summary>
	/// 一度に読み込むランキングリストの数
	/// </summary>
	private const int LIMIT = 20;

	/// <summary>
	/// 成績集計期間等UI.
	/// </summary>
	public LWFParts lwfDate;

	/// <summary>
	/// ボタンUI.
	/// </summary>
	public LWFParts lwfBtn;

	/// <summary>
	/// 次20ボタン.
	/// </summary>
	public GameObject sideNext20;

	/// <summary>
	/// 前20ボタン.
	/// </summary>
	public GameObject sidePrev20;

	/// <summary>
	/// 前週成績ボタン.
	/// </summary>
	public GameObject sideGoLast;

	/// <summary>
	/// リストを表示するスクロール
	/// </summary>
	public ScrollParts scrollParts;


	/// <summary>
	/// 現在のランキングリストの始まるオフセット
	/// </summary>
	private int m_offset = 0;

	/// <summary>
	/// 次のランキングリストの始まるオフセット
	/// </summary>
	private int m_next_offset = 0;


	/// <summary>
	/// UIテキストマスターデータ.
	/// </summary>
	private JSON.JsonParse m_uiTexts;

	public void Awake()
	{
		if (m_uiTexts == null)
		{
			m_uiTexts = MasterData.GetAll("ui.ui_ranking");
		}
	}

	/// <summary>
	/// ランキングリストの表示.
	/// </summary>
	/// <param name="mode">Mode.</param>
	/// <param name="is_last_week">If set to <c>true</c> is last week.</param>
	public void showRanking(RANKING_MODE mode = RANKING_MODE.MODE_TOP,bool is_last_week = false,RANKING_PAGE page = RANKING_PAGE.PAGE_DEFAULT)
	{
		// MODE_OWN sends "-" as the offset and MODE_TOP sends 0; paging overrides both. For
		// PAGE_PREV with m_offset 10, 10 - 20 is clamped to 0.
		string offset = "-";
		if(mode == RANKING_MODE.MODE_TOP)
		{
			offset = "0";
		}
		if(page != RANKING_PAGE.PAGE_DEFAULT)
		{
			if(page == RANKING_PAGE.PAGE_NEXT)
			{
				offset = m_next_offset.ToString();
			}
			else if(page == RANKING_PAGE.PAGE_PREV)
			{
				int prev = m_offset - LIMIT;
				if(prev < 0)
				{
					prev = 0;
				}
				offset = prev.ToString();
			}
		}

		string op_str = string.Empty;
		if(is_last_week)
		{
			op_str = "/last";
		}

		HTTP.BulkRequest req = HTTP.RequestManager.API.bulk();
		req.AddGet("/api/ranking/weekly/guild/" + offset + "/" + LIMIT + op_str, null, "ranking");

		// The second request refers to the first by its "ranking" label, taking every ranking_list
		// value as the guild list, so both must stay in this bulk in this order.
		req.AddPost("/api/guild/list", new Hashtable{{ "guild_list" , "$.ranking.ranking_list[*].value"}}, null, null);

		req.Send((HTTP.ResponseMessage response) => 
			{
				JSON.JsonParse ranking_info = response.data["results"][0];
				JSON.JsonParse[] rankingList = ranking_info["ranking_list"].ToArray ();
				JSON.JsonParse totalizeTerm = ranking_info["totalize_term"];
				JSON.JsonParse guildlist = response.data["results"][1]["guild_list"];
				// Each entry's value is a guild id used as a key into guild_list; the matching
				// guild is stored under "guild", which RankingScene.e_guildDetailBT reads back as
				// guild.id.
				foreach(var ranking in rankingList)
				{
					((Dictionary<string, object>)ranking.value)["guild"] = guildlist[ranking["value"].ToString()].value;
				}
				setRankingScroll(rankingList);

				// 集計期間等
				lwfDate.SetText("text_dateStartTabulation", RankingUtil.formatDateTime(totalizeTerm["begin"].ToDateTime()));
				lwfDate.SetText("text_dateFinishTabulation", RankingUtil.formatDateTime(totalizeTerm["end"].ToDateTime()));
				lwfDate.SetText("text_dateResultTabulation", RankingUtil.formatDateTime(totalizeTerm["announce"].ToDateTime()));

				lwfBtn.lwfSearchMovieInstance("middleMenuBtns").GotoAndStop("rewardBtn");


				// Offsets come from the response, so paging follows the server; a negative
				// next_offset hides the next button in updateSideBtn.
				m_next_offset = ranking_info["next_offset"].ToInt();
				m_offset = ranking_info["offset"].ToInt();

				// 瓦版
				if(ranking_info["is_succeed_ranking_surmmary"].ToBoolean())
				{
					// The last-week button appears only when the response sets
					// is_succeed_ranking_surmmary to true.
					sideGoLast.SetActive(true);
				}
				else
				{
					sideGoLast.SetActive(false);
				}


				updateSideBtn();

			}, null);
	}

	/// <summary>
	/// 次20件ボタン、前20件ボタンの表示切り替え
	/// </summary>
	public void updateSideBtn()
	{
		// Next shows for any next_offset of 0 or more; previous shows only when the current page
		// does not start at offset 0.
		if (m_next_offset < 0)
		{
			sideNext20.SetActive(false);
		}
		else
		{
			sideNext20.SetActive(true);
		}

		if (m_offset > 0)
		{
			sidePrev20.SetActive(true);
		}
		else
		{
			sidePrev20.SetActive(false);
		}
	}


	private void setRankingScroll(JSON.JsonParse[] json_list)
	{
		scrollParts.SetNoneDataText(m_uiTexts["MESSAGE_NO_DATA_PLAYER_GUILD"].ToString());

		// Rows whose part lacks RankingGuildRankingItem are skipped; the no-data message is set
		// first so an empty list shows it.
		ScrollParts.setScroll("guildRankingScrollArea", json_list, (JSON.JsonParse item, UIParts parts) =>
			{
				RankingGuildRankingItem	p = parts.gameObject.GetComponent<RankingGuildRankingItem> ();
				if( p == null ){
					return;
				}
				p.setItem (item);
			});
	}
}
