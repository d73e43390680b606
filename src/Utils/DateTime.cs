/*
 * Parses an ISO-like date-time string into its parts with one regex and formats them back through
 * System.DateTime.
 */
using System.Text.RegularExpressions;

namespace Utils
{
	public class DateTime
	{
		public int Year {get;private set;}
		public int Month {get;private set;}
		public int Day {get;private set;}
		public int Hour {get;private set;}
		public int Minute {get;private set;}
		public int Second {get;private set;}
		public int MilliSecond {get;private set;}
		public string Timezone {get;private set;}
		
		public DateTime(string dateTimeString)
		{
			
			MatchCollection matches = regex.Matches(dateTimeString);
			// The regex is unanchored and takes the first match anywhere in the string; with no
			// match, matches[0] throws, which callers can check first with isDateTimeFormat.
			GroupCollection groups = matches[0].Groups;
			Year = int.Parse(groups["year"].Value);
			Month = int.Parse(groups["month"].Value);
			Day = int.Parse(groups["date"].Value);
			Hour = int.Parse(groups["hour"].Value);
			Minute = int.Parse(groups["minute"].Value);
			Second = int.Parse(groups["second"].Value);
			
			try{
				// The millisecond group is optional; when it is absent its value is empty,
				// int.Parse throws, and the catch gives 0.
				MilliSecond = int.Parse(groups["millisecond"].Value);
			}catch{
				MilliSecond = 0;
			}
			
			// Timezone is whatever text follows the seconds, possibly empty, and neither formatTo
			// uses it.
			Timezone = groups["timezone"].Value;
		}
		
		private static Regex regex = new Regex(@"(?<year>[0-9]{4})-(?<month>[0-9]{2})-(?<date>[0-9]{2})[T\s]{1}(?<hour>[0-9]{2}):(?<minute>[0-9]{2}):(?<second>[0-9]{2})(:?\.(?<millisecond>[0-9]{3}))?(?<timezone>.*)");
		
        public string formatTo() 
        {
			return new System.DateTime(Year, Month, Day).ToString("yyyy/MM/dd");
        }
        
        public string formatTo(string format)
        {
			return new System.DateTime(Year, Month, Day, Hour, Minute, Second, MilliSecond).ToString(format);
        }

		public static bool isDateTimeFormat(string dateTimeString)
		{
			MatchCollection matches = regex.Matches(dateTimeString);
            return matches.Count > 0;
		}
	}
}
