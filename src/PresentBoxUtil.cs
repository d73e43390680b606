/*
 * Formats a date as month/day and time for the present box.
 */
using System;

#pragma warning disable 0219

public static class PresentBoxUtil
{
	/**
	*    日付文字列を返す
	*
	*    @params DateTime    date
	*
	*/
	public static String formatDateTime( Utils.DateTime date )
	{
		if ( date == null ) {
			return string.Empty;
		}
		// The hour is padded with a space and the minutes with a zero, so March 5 at 9:07 gives
		// "3/5  9:07".
		string ret = date.Month.ToString() + "/" + date.Day.ToString() + " " + date.Hour.ToString().PadLeft(2) + ":" + date.Minute.ToString("D2");
		return ret;
	}
}
