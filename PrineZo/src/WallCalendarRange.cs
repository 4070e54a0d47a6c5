using System;

namespace PrineZo
{
	/// <summary>
	/// Which days a calendar view asks for.
	/// </summary>
	public static class WallCalendarRange
	{
		public static DateTime SundayOf(DateTime date)
		{
			// DayOfWeek runs Sunday 0 through Saturday 6, so subtracting it always lands on the
			// Sunday on or before the date.
			int start = (int)date.DayOfWeek;   // Sunday is 0
			return date.Date.AddDays(-start);
		}

		/// <summary>
		/// A WEEK starts on the anchor date and is seven days long; a MONTH starts on the
		/// Sunday of the anchor's week and runs six full weeks.
		/// </summary>
		public static (DateTime From, DateTime To) View(bool week, DateTime anchor)
		{
			DateTime from = week ? anchor.Date : SundayOf(anchor);
			// To is exclusive: a month view anchored on Wed 2024-05-15 covers Sun 5-12 up to, but
			// not including, Sun 6-23 (42 days).
			return (from, from.AddDays(week ? 7 : 42));
		}
	}
}
