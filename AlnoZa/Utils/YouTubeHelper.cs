using System;
using System.Globalization;

namespace AlnoZa.Utils
{
	public static class YouTubeHelper
	{
		public enum YoutubeTopListType { WeeklyTop, Billboard20 }

		/// <summary>The date of the latest weekly list (the last Monday), as yyyyMMdd, to append to a top-list address.</summary>
		public static string GetYouTubeTopListsDateString(YoutubeTopListType type)
		{
			DateTime day = DateTime.Today;
			while (day.DayOfWeek != DayOfWeek.Monday)
				day = day.AddDays(-1);
			return day.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
		}
	}
}
