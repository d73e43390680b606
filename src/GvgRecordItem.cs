/*
 * One row of the battle record: writes the opposing guild name, a date header, both scores and a
 * win or lose mark. It keeps matching_id so the parent popup can request the match detail.
 */
using UnityEngine;
using System.Collections;
using System;
using JSON;

/// <summary>
/// 戦歴
/// </summary>
public class GvgRecordItem : MonoBehaviour {

	/// <summary>
	/// 日付も兼用している
	/// </summary>
	public LWFParts lwfParts;
	public string MatchingID 
	{
		get;
		private set;
	}

	// Use this for initialization
	void Awake () {
		if(null == lwfParts)
			lwfParts = this.gameObject.GetComponent<LWFParts>();

		// Empty until setItem runs.
		MatchingID = string.Empty;
	}

	/// <summary>
	/// アイテムの表示
	/// </summary>
	/// <param name="jsonData">データ</param>
	public void setItem(JsonParse jsonData )
	{
		GetText		unitDict	= new GetText("label_unit");
		GetText 	textDict 	= new GetText("ui_gvg");

		lwfParts.SetTextFit("text_enemyGuildName_list",	jsonData["target_guild_name"].ToString() );	// ギルド名 / アイテム部分に表示するのはホームギルドのみの為

		Utils.DateTime	startDate	= jsonData["start_at"].ToDateTime();
		// Only the minute is zero-padded: 9:05 shows minute "05", but the hour stays "9".
		string			listHeader		= textDict["YYMMDDHHmm"].Trans(new Hashtable(){
			{"year"	, startDate.Year.ToString()},
			{"month", startDate.Month.ToString()},
			{"day"	, startDate.Day.ToString()},
			{"hour"	, startDate.Hour.ToString()},
			{"minute", startDate.Minute.ToString("D2")},
		});
		lwfParts.SetText("text_listHeader"		, listHeader);	// 年月日-時間

		LWF.Movie resultMarkMC = lwfParts.lwfSearchMovieInstance("resultMarkMC");
		int enemyPoint = jsonData["target_point"].ToInt();
		int playerPoint = jsonData["point"].ToInt();
		lwfParts.SetTextFit("text_playerTotalScore", playerPoint.ToString() + " " + unitDict["UNIT_SCORE"].ToString());
		lwfParts.SetTextFit("text_enemyTotalScore", enemyPoint.ToString() + " " + unitDict["UNIT_SCORE"].ToString());
		MatchingID = jsonData["matching_id"].ToString();	// 詳細情報取得のために保存

		// A tie counts as a loss.
		if(playerPoint > enemyPoint)
		{
			resultMarkMC.GotoAndStop("win");	// WIN
		}
		else
		{
			resultMarkMC.GotoAndStop("lose");	// LOSE
		}
	}
}
