using UnityEngine;
using System.Linq;

/// <summary>
/// ランキングタブ（塾生ランキング）
/// </summary>
public class RankingTabStudent : MonoBehaviour, IRankingTab
{
	/// <summary>
	/// 日付(LWF)子ども
	/// </summary>
	public LWFParts lwfDate;

	/// <summary>
	/// next20(ボタン)
	/// </summary>
	public GameObject sideNext20;
	/// <summary>
	/// prev20(ボタン)
	/// </summary>
	public GameObject sidePrev20;

	/// <summary>
	/// ランキングスクロール子ども
	/// </summary>
	public RankingStudentScrollParts scroll;

	/// <summary>
	/// ランキング開始処理
	/// </summary>
	public void Awake()
	{

	}

	/// <summary>
	/// ランキング表示処理
	/// </summary>
	/// <param name="mode">表示モード </param>
	/// <param name="is_last_week">過去ランキングフラグ </param>
	public void showRanking(RANKING_MODE mode = RANKING_MODE.MODE_TOP, bool is_last_week = false, RANKING_PAGE page = RANKING_PAGE.PAGE_DEFAULT)
	{
		// This tab ignores mode, is_last_week and page; it always requests the one current
		// character ranking.
		HTTP.RequestMessage req = HTTP.RequestManager.API.get("/api/ranking/weekly/charactor");
		req.Send((responce) => 
		{
			setRankingScroll(responce.data["ranking_list"].ToArray());
			lwfDate.SetText("text_dateStartTabulation", RankingUtil.formatDateTime(responce.data["totalize_term"]["begin"].ToDateTime()));
			lwfDate.SetText("text_dateFinishTabulation", RankingUtil.formatDateTime(responce.data["totalize_term"]["end"].ToDateTime()));
			// This ranking has no result announcement date, so a dash is shown.
			lwfDate.SetText("text_dateResultTabulation", "-");

			// Paging is never offered here, so both side buttons are always hidden.
			sideNext20.SetActive(false);
			sidePrev20.SetActive(false);
		});
	}

	/// <summary>
	/// サイドボタンの制御
	/// </summary>
	public void updateSideBtn()
	{

	}

	/// <summary>
	/// ランキング入力
	/// </summary>
	/// <param name="json_list">ランキング情報</param>
	private void setRankingScroll(JSON.JsonParse[] json_list)
	{
		// データかない場合
		if (json_list.Length < 3) {
			return;
		}
		// The first three entries go to the top-three parts and every entry from the fourth onward
		// to the lower list.
		JSON.JsonParse[] deckCardList1 = json_list.Take(3).ToArray();
		JSON.JsonParse[] deckCardList2 = json_list.Skip(3).ToArray();
		
		// The scroll is cleared before refilling so a repeated showRanking does not stack rows.
		scroll.Reset();
		scroll.setTop3Parts(deckCardList1);
		scroll.setUnder4Parts(deckCardList2);

		scroll.createScrollBar();
	}
}
