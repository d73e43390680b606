/*
 * Formats a year, month and day as strings, using the Japanese culture's long-date and month-day
 * patterns.
 */
using System;
using System.Globalization;

namespace Utils.Date
{
    public static class DateFormatter
    {
        private static CultureInfo ci = new CultureInfo("ja-JP");
        
        public static string formatToLongDate(int year, int month, int day)
        {
			return new System.DateTime(year, month, day).ToString("D", ci);
        }
        
        public static string formatToLongDateWithoutYear(int month, int day)
        {
			// Year 2000 is a leap year, so day 29 of month 2 is accepted.
			return new System.DateTime(2000, month, day).ToString("M", ci);
        }
        
        public static string formatTo(int year, int month, int day) 
        {
        	// No culture is passed, so '/' becomes the current culture's date separator.
        	return new System.DateTime(year, month, day).ToString("yyyy/MM/dd");
        }
    }
}
