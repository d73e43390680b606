/*
 * Fills the top-three block of the student ranking from the first three entries of a ranking
 * array. For each slot it sets the character image, name, previous rank, trend marker, rank
 * graphic and score, then keeps the array in data.
 */
using UnityEngine;
using System.Collections;

public class RankingStudentRankingTop3Item : MonoBehaviour {

	public JSON.JsonParse[] data;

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
	/// <param name="item">渡されてくるリスト。requestResponseで使用しているので配列</param>
	public void setItem(JSON.JsonParse[] item) 
	{
		// 上位3人は配列の0～2で保持する
		if (item.Length < 3)
		{
			// With fewer than three entries nothing is drawn and data keeps its previous value.
			return;
		}

		// 1回ごとに情報を入れる
		for (int index =0; index < 3; index++)
		{
			// LWFの命名の都合 1から作ることを意識する。0から作るとバグる
			string indexStr =  (index + 1).ToString();
			// LWF object names are numbered from 1, so array index 0 fills the slot suffixed 1.
			MCharactor charactor = MCharactor.Get(item[index]["charactor_id"].ToInt());

			// 画像画像部分
			LWF.Movie img = lwfParts.lwfSearchMovieInstance("studentRankingImg" + indexStr);
			lwfParts.SetTexture("0_itemImg200", charactor.GetThumbnailPath(ImageSize.Medium), img);

			// 名前部分
			lwfParts.SetTextFit("text_studentRanking_name" + indexStr, charactor.Name);

			// 前回順位
			int last_ranking = item[index]["last_ranking"].ToInt();
			// A previous rank of 0 shows a dash instead of the formatted RANK text.
			if (last_ranking ==0)
			{
				lwfParts.SetText("text_studentRanking_last" + indexStr, "-");
			} 
			else 
			{
				lwfParts.SetText("text_studentRanking_last" + indexStr, 
					textDict["RANK"].Trans(new Hashtable() { { "rank", last_ranking.ToString()} }));
			}




			// 上昇しているかどうか 前回ランキング外だったら非表示
			LWF.Movie up_img = lwfParts.lwfSearchMovieInstance("studentRankMC" + indexStr);
			// The trend movie shows only when both ranks are positive. A smaller number is a
			// better rank, so ranking 2 after last_ranking 5 plays rankUp.
			if( item[index]["ranking"].ToInt() > 0 && item[index]["last_ranking"].ToInt() > 0)
			{
				up_img.SetVisible(true);
				if(item[index]["ranking"].ToInt() == item[index]["last_ranking"].ToInt())
				{
					up_img.GotoAndStop("rankKeep");
				}
				else if(item[index]["ranking"].ToInt() < item[index]["last_ranking"].ToInt())
				{
					up_img.GotoAndStop("rankUp");
				}
				else if(item[index]["ranking"].ToInt() > item[index]["last_ranking"].ToInt())
				{
					up_img.GotoAndStop("rankDown");
				}
			}
			else
			{
				up_img.SetVisible(false);
			}

			// 順位の部分の絵
			lwfParts.lwfSearchMovieInstance("rank" + (index + 1) + "MC").GotoAndStop(item[index]["ranking"].ToInt());

			// ポイント
			lwfParts.SetText("text_studentRanking_pt" + indexStr, item[index]["score"].ToString());

		}
		// data is stored only after all three slots are drawn.
		data = item;
	}
}
