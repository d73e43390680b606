using System;
using System.Collections.Generic;

namespace Utils
{
	public static class StringUtils
	{
		/// <summary>
		/// The text before the first delimiter, or the whole text when the delimiter is absent; for
		/// example a store title "100 Crystals (Game)" cut at "(" gives "100 Crystals ".
		/// </summary>
		public static string Slice(string text, string delimiter)
		{
			int index = text.IndexOf(delimiter, StringComparison.Ordinal);
			return index < 0 ? text : text.Substring(0, index);
		}

		/// <summary>
		/// A count of seconds as hours, minutes and seconds, hours not wrapped: 3725 gives "1:02:05"
		/// and 90000 gives "25:00:00". A negative count shows as "0:00:00".
		/// </summary>
		public static string StringForSeconds(int seconds)
		{
			seconds = Math.Max(seconds, 0);
			return string.Format("{0}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		}

		/// <summary>
		/// Lays the text out in lines of at most length characters, breaking at the text's own line
		/// breaks too, and keeps at most lineCount lines. When anything is cut off, the last kept line
		/// ends in "…".
		/// </summary>
		public static string Truncation(string text, int length, int lineCount)
		{
			List<string> lines = new List<string>();
			foreach (string line in text.Replace("\r\n", "\n").Split('\n')) {
				string rest = line;
				do {
					int take = Math.Min(length, rest.Length);
					lines.Add(rest.Substring(0, take));
					rest = rest.Substring(take);
				} while (rest.Length > 0);
			}
			if (lines.Count > lineCount) {
				lines = lines.GetRange(0, lineCount);
				string last = lines[lineCount - 1];
				lines[lineCount - 1] = (last.Length < length ? last : last.Substring(0, length - 1)) + "…";
			}
			return string.Join("\n", lines.ToArray());
		}
	}
}
