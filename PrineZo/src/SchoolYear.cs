using System;
using Microsoft.Win32;

namespace PrineZo
{
    /// <summary>
    /// The school year a date falls in, counted from a month/day cut-off, and when that school year started.
    /// </summary>
    public static class SchoolYear
    {
        public const int DefaultMonth = 9;
        public const int DefaultDay = 1;

        public static bool IsValid(int month, int day)
        {
            if (month is < 1 or > 12 || day < 1)
            {
                return false;
            }
            // February allows 29 so a 29 February cut-off validates; in other years CutoffInYear
            // clamps it to the 28th.
            int days = month == 2 ? 29 : DateTime.DaysInMonth(2023, month);
            return day <= days;
        }

        /// <summary>The school year containing <paramref name="today"/>, counted from the supplied cut-off.</summary>
        public static int Year(DateTime today, int month, int day)
        {
            DateTime cutoff = CutoffInYear(today.Year, month, day);
            // The cut-off day itself belongs to the new school year; e.g. with a 1 September
            // cut-off, 31 August 2024 is school year 2023.
            return today.Date >= cutoff ? today.Year : today.Year - 1;
        }

        public static DateTime Start(DateTime today, int month, int day) => CutoffInYear(Year(today, month, day), month, day);

        private static DateTime CutoffInYear(int year, int month, int day)
        {
            int m = month is >= 1 and <= 12 ? month : DefaultMonth;
            int available = DateTime.DaysInMonth(year, m);
            // A day past the month's end is clamped to its last day; a day below 1 becomes the
            // 1st. A bad month falls back to September.
            int d = day >= 1 ? Math.Min(day, available) : 1;
            return new DateTime(year, m, d);
        }
    }
}
