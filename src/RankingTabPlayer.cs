/*
 * Fetches one page of the weekly PvP ranking, LIMIT entries at a time, and fills the scroll list
 * and the tabulation dates. showRanking works out the page offset from the mode and the page
 * direction. It then sends a bulk request whose second call looks up player status for every
 * ranking entry's value, and attaches each player record to its entry before filling the scroll.
 * The offsets the server returns are stored, and updateSideBtn uses them to show or hide the next
 * and prev buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ランキングタブ（ランキング）
/// </summary>
public class RankingTabPlayer : MonoBehaviour, IRankingTab
{
	/// <summary>
	/// 取得するランキング件数
	/// </summary>
	const int LIMIT = 20;
	

	/// <summary>
	/// 日付(LWF)子ども
	/// </summary>
	public LWFParts lwfDate;
	/// <summary>
	/// ボタン選択(LWF)子ども
	/// </summary>
	public LWFParts lwfBtn;

	/// <summary>
	/// next20(ボタン)
	/// </summary>
	public GameObject sideNext20;
	/// <summary>
	/// prev20(ボタン)
	/// </summary>
	public GameObject sidePrev20;
	/// <summary>
	/// ランキングを見に行く(ボタン)
	/// </summary>
	public GameObject sideGoLast;

	/// <summary>
	/// ランキングスクロール子ども
	/// </summary>
	public ScrollParts scrollParts;

	/// <summary>
	/// 取得ランキング開始位置
	/// </summary>
	private int m_offset;

	/// <summary>
	/// 取得ランキング開始位置(Next)
	/// </summary>
	private int m_next_offset;

	/// <summary>
	/// UI文字列マスター
	/// </summary>
	private JSON.JsonParse m_uiTexts;
	
	/// <summary>
	/// ランキング開始処理
	/// </summary>
	public void Awake()
	{
		// The UI texts are loaded only once. setRankingScroll reads the no-data message from them.
		if (m_uiTexts == null) {
			m_uiTexts = MasterData.GetAll ("ui.ui_ranking");
		}
	}

	/// <summary>
	/// ランキング表示処理
	/// </summary>
	/// <param name="mode">表示モード </param>
	/// <param name="is_last_week">過去ランキングフラグ </param>
	/// <param name="page">表示ページ指定 </param>
	public void showRanking(RANKING_MODE mode = RANKING_MODE.MODE_TOP, bool is_last_week = false, RANKING_PAGE page = RANKING_PAGE.PAGE_DEFAULT)
	{
		// Non-top modes send "-" as the offset segment and MODE_TOP sends "0", unless a next or
		// prev page overrides it.
		string targetPage = "-";
		if (mode == RANKING_MODE.MODE_TOP) {
			targetPage = "0";
		}
		if (page != RANKING_PAGE.PAGE_DEFAULT) {
			if (page == RANKING_PAGE.PAGE_NEXT) {
				// Next uses the offset the server returned with the previous page.
				targetPage = m_next_offset.ToString ();
			} else if (page == RANKING_PAGE.PAGE_PREV) {
				// Prev steps back LIMIT from the current offset and clamps at zero. Offset 45
				// gives 25, and offset 10 gives 0.
				int pageOffset = m_offset - LIMIT;
				if (pageOffset < 0) {
					pageOffset = 0;
				}
				targetPage = pageOffset.ToString ();
			}
		}

		string urlParam = string.Empty;
		if (is_last_week) {
			// Last week's ranking adds "/last" after the limit segment of the path.
			urlParam = "/last";
		}

		HTTP.BulkRequest bulk = HTTP.RequestManager.API.bulk ();
		bulk.AddGet ("/api/ranking/weekly/pvp/" + targetPage + "/" + LIMIT.ToString () + urlParam, null, "ranking");
		// "[*].value" collects each ranking entry's value. That value is the player id used as the
		// key into player_list below.
		bulk.AddPost ("/api/player/status", new Hashtable () { { "player_list", "$.ranking.ranking_list[*].value" } });
		bulk.Send (response => {
			JSON.JsonParse resRanking = response.data["results"][0];
			JSON.JsonParse totalizeTerm = resRanking["totalize_term"];
			JSON.JsonParse[] rankingList = resRanking["ranking_list"].ToArray();
			JSON.JsonParse playerList = response.data["results"][1]["player_list"];

			// This writes the player record into each entry's underlying dictionary under
			// "player", so the row component can read item["player"].
			foreach (JSON.JsonParse item in rankingList) {
				((Dictionary<string, object>)item.value)["player"] = playerList[item["value"].ToString()].value;
			}

			setRankingScroll(rankingList);

			lwfDate.SetText("text_dateStartTabulation", RankingUtil.formatDateTime(totalizeTerm["begin"].ToDateTime()));
			lwfDate.SetText("text_dateFinishTabulation", RankingUtil.formatDateTime(totalizeTerm["end"].ToDateTime()));
			lwfDate.SetText("text_dateResultTabulation", RankingUtil.formatDateTime(totalizeTerm["announce"].ToDateTime()));
			lwfBtn.lwfSearchMovieInstance("middleMenuBtns").GotoAndStop("rewardBtn");

			// These must be stored before updateSideBtn runs, because it reads only these fields.
			m_next_offset = resRanking["next_offset"].ToInt();
			m_offset = resRanking["offset"].ToInt();
			// ランキングを見に行くボタン
			if (resRanking["is_succeed_ranking_surmmary"].ToBoolean())
			{
				sideGoLast.SetActive(true);
			} else {
				sideGoLast.SetActive(false);
			}
			updateSideBtn ();
		});
	}

	/// <summary>
	/// サイドボタンの制御
	/// </summary>
	public void updateSideBtn()
	{
		// next20ボタン
		if (m_next_offset < 0) {
			// A negative next offset means there is no further page.
			sideNext20.SetActive(false);
		} else {
			sideNext20.SetActive(true);
		}

		// prev20ボタン
		if (m_offset > 0) {
			// Prev shows only when the current page does not start at zero.
			sidePrev20.SetActive(true);
		} else {
			sidePrev20.SetActive(false);
		}
	}

	/// <summary>
	/// ランキング入力
	/// </summary>
	/// <param name="json_list">ランキング情報</param>
	private void setRankingScroll(JSON.JsonParse[] json_list)
	{
		// The no-data text is set before filling, so an empty list shows the message. Rows without
		// RankingPlayerRankingItem are left unfilled.
		scrollParts.SetNoneDataText (m_uiTexts["MESSAGE_NO_DATA_PLAYER_RANKING"].ToString ());
		ScrollParts.setScroll<JSON.JsonParse>("playerRankingScrollArea", json_list, (item, parts) =>
		{
			var script = parts.gameObject.GetComponent<RankingPlayerRankingItem>();
			if (script == null) {
				return;
			}
			script.setItem(item);
		});
	}
}
