/*
 * One player row of the match detail. It shows stats, score and avatar read directly from the row
 * JSON, a rank label, and a band marking own or enemy guild. The detail button is hidden on the
 * viewer's own row. BattleData must be set before setItem, because the guild comparison reads its
 * MyGuildId.
 */
using UnityEngine;
using System.Collections;
using System;
using JSON;

/// <summary>
/// ギルド戦のリザルト明細のアイテム用コールバックを行うコントローラークラス
/// </summary>
public class GvgResultDetailItem : MonoBehaviour {
	public LWFParts lwfParts;
	public GvgBattleData BattleData { private get; set; }
	public string PlayerId
	{
		get;
		private set;
	}

	// Use this for initialization
	void Awake ()
	{
		if(null == this.lwfParts)
			lwfParts = this.gameObject.GetComponent<LWFParts>();
	}

	/// <summary>
	/// アイテムの表示
	/// </summary>
	/// <param name="jsonData">データ</param>
	public void setItem(JsonParse jsonData, int ranking, string myPlayerId)
	{
		GetText 		unitDict				= new GetText("label_unit");
		PlayerId = jsonData["player_id"].ToString();
		// Player info comes from this row's JSON, not from BattleData.
		GvgPlayerInfo	playerInfo				= new GvgPlayerInfo(jsonData);

		// レベルを表示
		lwfParts.SetText("text_lv_list", playerInfo.Level);
		// 名前を表示
		lwfParts.SetText("text_name_list", playerInfo.NickName);
		
		// 体力
		lwfParts.SetText("text_sports", playerInfo.Vit);
		// 知力
		lwfParts.SetText("text_knowledge", playerInfo.Int);
		// 魅力
		lwfParts.SetText("text_sense", playerInfo.Chr);
		// スコア表示
		lwfParts.SetTextFit("text_score_list", playerInfo.Point);
		
		lwfParts.SetTexture("0_itemImg", playerInfo.ThumbnailImagePath);

		// Normal順位ムービー
		LWF.Movie rankingNumMC = lwfParts.lwfSearchMovieInstance("rankingNumMC");
		// Ranks 0 to 2 use special frames 1 to 3. Any other rank uses frame 4 with a number, so
		// ranking 5 shows rank 6.
		if(0 <= ranking && ranking <= 2)
		{
			// 特別な表示ラベル
			rankingNumMC.GotoAndStop(ranking + 1);
		}
		else
		{
			// 数字で順位を表示
			rankingNumMC.GotoAndStop(4);
			GetText		textDict 	= new GetText("ui_gvg");
			lwfParts.SetText("text_rankingNum", 	textDict["LABEL_RANK"].Trans(new Hashtable(){{"rank",(ranking + 1).ToString()}}));		// Rank
		}

		// パーティーの情報を記したムービー
		LWF.Movie rewardObiMC = lwfParts.lwfSearchMovieInstance("rewardObiMC");
		string enemyGuildId = jsonData["guild_id"].ToString();

		// Rows whose guild_id equals MyGuildId get the player-guild band; all others get the enemy
		// band.
		if(BattleData.MyGuildId.Equals(enemyGuildId))
		{
			rewardObiMC.GotoAndStop("playerGuild");
		}
		else
		{
			rewardObiMC.GotoAndStop("enemyGuild");
		}
		
		LWF.Movie detailTeacherBtnMC = lwfParts.lwfSearchMovieInstance("detailTeacherBtnMC");
		if (myPlayerId == PlayerId)
		{
			detailTeacherBtnMC.SetVisible( false );
		}
		else
		{
			detailTeacherBtnMC.SetVisible( true );
		}

		// Runs the LWF once immediately so that the frame and text changes above take effect.
		lwfParts.lwfObject.lwf.ForceExec();// 事前に計算を実行
	}
}
