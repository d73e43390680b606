/*
 * Shows the player's leader card illustration at its rank as a ranking result, with a button that
 * moves on to the next movie. Stopping the movie changes to the rankingAnnounce scene. The
 * constructor reads the ranking start date from the JSON.
 */
using System;

using UnityEngine;

/// <summary>
/// ランキングリザルトムービー。
/// ・リーダーカードのイラストを表示。
/// </summary>

public class RankingResultMovie : AbstractMovie
{
	public Utils.DateTime begin_day;
	public RankingResultMovie(JSON.JsonParse json)
	{
		lwfDir = "rankingResult";
		lwfFile = "RankingResult";
		
		//ランキング開始日時
		begin_day = json["begin_day"].ToDateTime();
	}
	
	public override void Init(MovieLWFParts lwfParts)
	{
		MUser m_user = MUser.Get();
		
		int cardIllustId = m_user.Data["leadercard"]["card_id"].ToInt();
		//Cardデータ取得
		MCard m_card = MCard.Get(cardIllustId);

		//カードイラスト設定
		lwfParts.SetTexture("0_iliust_img", m_card.GetImagePathNF(ImageSize.Medium,m_user.Data["leadercard"]["rank_id"].ToInt()));

		SetEvent(
			"next_urlBT",
			delegate(UIEvent ev, MovieLWFParts l)
			{	
				lwfParts.GotoNextMovie();	// シェアページまたは共通ライトボックスに、終了ボタンで戻る
			}
		);
	}
	
	public override void Play(MovieLWFParts lwfParts)
	{
		lwfParts.lwfObject.lwf.rootMovie.Play();
	}

	public override void Stop(MovieLWFParts lwfParts)
	{
		Singleton<SceneManager>.instance.changeScene("rankingAnnounce",null);
	}
}
