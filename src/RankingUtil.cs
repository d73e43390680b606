/*
 * Formats a date as its formatTo text plus H:MM:SS, with the hour space-padded to two characters,
 * so 9:05:07 becomes " 9:05:07". A null date gives an empty string.
 */
using UnityEngine;
using System;

/// <summary>
/// ランキング(一般処理)
/// </summary>
public static class RankingUtil
{
	/// <summary>
	/// 日付文字列
	/// </summary>
	/// <param name="date">日付</param>
	public static string formatDateTime(Utils.DateTime date)
	{
		if (date == null) {
			return string.Empty;
		}
		return date.formatTo () + " " 
			+ date.Hour.ToString().PadLeft(2)
				+ ":" + date.Minute.ToString ("D2") + ":" + date.Second.ToString ("D2");
	}
}
