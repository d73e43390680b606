/*
 * Fills one student ranking row below the top three with the character's small thumbnail, name,
 * current and previous rank, trend marker and score. It hides the detail button and keeps the
 * entry in data.
 */
using UnityEngine;
using System.Collections;

public class RankingStudentRankingUnder4Item : MonoBehaviour {

	public JSON.JsonParse data;

	LWFParts lwfParts;

	GetText textDict;

	void Awake()
	{
		if(lwfParts == null)
		{
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
		textDict = new GetText("ui_ranking");
	}

	/// <summary>
	/// データをセット
	/// </summary>
	/// <param name="item">ランキング1件分のデータ</param>
	public void setItem(JSON.JsonParse item) 
	{
		MCharactor charactor = MCharactor.Get(item["charactor_id"].ToInt());
		lwfParts.SetTexture("0_itemImg100", charactor.GetThumbnailPath(ImageSize.Small), null);
		lwfParts.SetText("text_studentRanking_name", charactor.Name);

		// 順位
		int ranking = item["ranking"].ToInt();
		// Rank 0 shows a dash instead of the formatted RANK text; last_ranking below follows the
		// same rule.
		if (ranking == 0)
		{
			lwfParts.SetText("text_studentRanking_rank", "-");
		} 
		else 
		{
			lwfParts.SetText("text_studentRanking_rank", 
				textDict["RANK"].Trans(new Hashtable() { { "rank", ranking.ToString()} }));
		}

		// 前回
		int last_ranking = item["last_ranking"].ToInt();
		if (last_ranking ==0)
		{
			lwfParts.SetText("text_studentRanking_last", "-");
		} 
		else 
		{
			lwfParts.SetText("text_studentRanking_last", 
				textDict["RANK"].Trans(new Hashtable() { { "rank", last_ranking.ToString()} }));
		}



		// 上昇しているかどうか 前回ランキング外だったら非表示
		LWF.Movie up_img = lwfParts.lwfSearchMovieInstance("studentRankMC");
		// Hidden unless both ranks are positive; otherwise rankKeep, rankUp or rankDown by
		// comparing them. For example, ranking 7 after last_ranking 9 plays rankUp, because a
		// smaller number is a better rank.
		if( item["ranking"].ToInt() > 0 && item["last_ranking"].ToInt() > 0)
		{
			up_img.SetVisible(true);
			if(item["ranking"].ToInt() == item["last_ranking"].ToInt())
			{
				up_img.GotoAndStop("rankKeep");
			}
			else if(item["ranking"].ToInt() < item["last_ranking"].ToInt())
			{
				up_img.GotoAndStop("rankUp");
			}
			else if(item["ranking"].ToInt() > item["last_ranking"].ToInt())
			{
				up_img.GotoAndStop("rankDown");
			}
		}
		else
		{
			up_img.SetVisible(false);
		}


		// ポイント
		lwfParts.SetText("text_studentRanking_pt", item["score"].ToString());

		// 詳細ボタンは非表示
		lwfParts.lwfSearchMovieInstance("studentDetailBtnMC").SetVisible(false);

		data = item;
	}
}
