/*
 * Draws one character's level and rank growth on the PVP result screen. Each gauge has a base bar
 * for the old value and an "_after" bar for the new value. On a level-up or rank-up the base bar
 * is set to zero so only the new value shows. Level bars use a scale of 100 and rank bars a scale
 * of 1000, and the up arrows and up/stay frames follow the level-up, rank-up and growth fields.
 */
using UnityEngine;

/// <summary>
/// PVP 結果画面 成長値ポップアップ アイテムのスクリプト
/// </summary>
public class PvpPopupGrowUpItem : MonoBehaviour
{
	private LWFParts lwfParts;

	void Awake()
	{
		if (lwfParts == null) {
			lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}

	/// <summary>
	/// 成長値変更分データのセット
	/// </summary>
	public void SetItem( PvpResultScene.GrowUpListData item )
	{
		lwfParts.SetText( "text_name", item.name );
		lwfParts.SetTexture( "0_cardThumbImg", item.chara_thumbnail_img_path );

		// レベル
		LWF.Movie expGaugeMC = lwfParts.lwfSearchMovieInstance( "expGaugeMC" );
		lwfParts.SetText( expGaugeMC, "text_lv", item.level_id.ToString() );
		// When isLevelUp is set, the next call overrides this one. Example: a before rate of 80
		// with a level-up shows an empty base bar and an after bar of, say, 20 out of 100.
		lwfParts.SetBar( "expUpGauge", item.level_gauge_rate_before, 100 );

		if ( item.isLevelUp ) {
			lwfParts.SetBar( "expUpGauge", 0, 100 );
		}
		lwfParts.SetBar( "expUpGauge_after", item.level_gauge_rate, 100 );

		LWF.Movie arrowMC = expGaugeMC.SearchMovieInstance( "upArrowMC", true );
		arrowMC.SetVisible( item.isLevelUp );

		LWF.Movie growPerMC = expGaugeMC.SearchMovieInstance( "expGrowPerMC", true );
		// 成長値がプラスならUPの表記に、無ければ変動なしの表記
		if( item.level_grow_per > 0 ) {
			growPerMC.GotoAndStop( "up" );
			lwfParts.SetText( expGaugeMC, "text_perAfter", item.level_grow_per.ToString() + "%" );
		} else {
			growPerMC.GotoAndStop( "stay" );
			// With no positive growth, the text shows the current gauge rate instead of a change.
			lwfParts.SetText( expGaugeMC, "text_perAfter", item.level_gauge_rate.ToString() + "%" );
		}

		// ランク
		LWF.Movie rankUpGaugeMC = lwfParts.lwfSearchMovieInstance( "rankUpGaugeMC" );
		lwfParts.SetText( rankUpGaugeMC, "text_rank", item.rank_id.ToString() );
		//灰色が元の値
		lwfParts.SetBar( "rankUpGauge", item.rank_gauge_rate_bofore, 1000 );

		if ( item.isRankUp ) {
			lwfParts.SetBar( "rankUpGauge", 0, 1000 );
		}

		//オレンジが増減分
		lwfParts.SetBar( "rankUpGauge_after", item.rank_gauge_rate, 1000 );

		LWF.Movie rankArrowMC = rankUpGaugeMC.SearchMovieInstance( "upArrowMC", true );
		rankArrowMC.SetVisible( item.isRankUp );

		LWF.Movie rankGrowPerMC = rankUpGaugeMC.SearchMovieInstance( "rankGrowPerMC", true );
		if( item.rank_grow_per > 0 ) {
			rankGrowPerMC.GotoAndStop( "up" );
		} else {
			rankGrowPerMC.GotoAndStop( "stay" );
		}

		// The steps reduce to Ceiling(rank_grow_per) / 10, so any fractional part rounds up.
		// Example: 57 becomes 5.7 and prints "5.7%", and 57.2 would print "5.8%".
		decimal afterPar10 = (decimal)item.rank_grow_per / 10.0m;
		afterPar10 *= 10;
		afterPar10 = System.Math.Ceiling( afterPar10 );
		afterPar10 /= 10;
		lwfParts.SetText( rankUpGaugeMC, "text_perAfter", afterPar10.ToString("0.0") + "%" );
	}
}
