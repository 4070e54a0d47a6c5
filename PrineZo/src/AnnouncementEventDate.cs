/*
 * Reads the first date named in announcement text and places it against a given Sunday. TryRead
 * pulls month, day and optional year, preferring a numeric month/day/year over spelled month
 * names, and TryDate builds the DateTime without throwing. OccurredBefore and Find share one rule
 * for a missing year: use the Sunday's year, then push a date more than 183 days back into the
 * following year.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PrineZo
{
    public static class AnnouncementEventDate
    {
        /// <summary>
        /// Null when no date reads or the parts form no real date, such as February 30; a date on
        /// the Sunday itself yields false.
        /// </summary>
        public static bool? OccurredBefore(string? text, DateTime sunday)
        {
            if (!TryRead(
                    text,
                    out int month,
                    out int day,
                    out int? year))
                return null;
            int readYear = year ?? sunday.Year;
            if (!TryDate(readYear, month, day, out DateTime date))
                return null;

            // Example: Sunday 2024-12-08 and text "Jan 5" first read as 2024-01-05, 338 days back,
            // so it becomes 2025-01-05 and the answer is false. An explicit year is never moved.
            if (year == null
                && date.Date < sunday.Date
                && sunday.Date - date.Date > TimeSpan.FromDays(183)
                && TryDate(readYear + 1, month, day, out DateTime nextYear))
                date = nextYear;
            return date.Date < sunday.Date;
        }
        public static DateTime? Find(string? text, DateTime sunday)
        {
            if (OccurredBefore(text, sunday) == null
                || !TryRead(
                    text,
                    out int month,
                    out int day,
                    out int? year))
                return null;
            int readYear = year ?? sunday.Year;
            if (!TryDate(readYear, month, day, out DateTime date))
                return null;

            // A date without a year that lies more than half a year back is
            // read as next year's.
            if (year == null
                && date.Date < sunday.Date
                && sunday.Date - date.Date > TimeSpan.FromDays(183)
                && TryDate(readYear + 1, month, day, out DateTime nextYear))
                return nextYear;
            return date;
        }

        private static bool TryRead(
            string? text,
            out int month,
            out int day,
            out int? year)
        {
            month = day = 0;
            year = null;
            if (string.IsNullOrWhiteSpace(text)) return false;

            // The numeric form is month first and needs a four-digit year, so "3/4/2025" is March
            // 4; when present it wins over any month name in the text.
            Match numeric = Regex.Match(
                text,
                @"\b(\d{1,2})/(\d{1,2})/(\d{4})\b",
                RegexOptions.CultureInvariant);
            if (numeric.Success
                && int.TryParse(numeric.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int numericMonth)
                && int.TryParse(numeric.Groups[2].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int numericDay)
                && int.TryParse(numeric.Groups[3].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int numericYear))
            {
                month = numericMonth; day = numericDay; year = numericYear;
                return true;
            }

            // Among month names the one that appears first in the text wins; a match at an equal
            // index is skipped, so the earlier list entry stays.
            int earliest = int.MaxValue;
            bool found = false;
            var months = new[]
            {
                ("January", 1), ("February", 2), ("March", 3), ("April", 4),
                ("May", 5), ("June", 6), ("July", 7), ("August", 8),
                ("September", 9), ("October", 10), ("November", 11), ("December", 12),
                ("Jan", 1), ("Feb", 2), ("Mar", 3), ("Apr", 4), ("Jun", 6),
                ("Jul", 7), ("Aug", 8), ("Sept", 9), ("Sep", 9), ("Oct", 10),
                ("Nov", 11), ("Dec", 12),
            };
            foreach ((string label, int number) in months)
            {
                // Accepts an optional period, an ordinal suffix and a year after a comma or space:
                // "June 9th, 2025" yields 6, 9, 2025 and "Jun. 9" yields 6, 9 with no year.
                Match match = Regex.Match(
                    text,
                    @"\b" + label + @"\.?\s+(\d{1,2})(?:st|nd|rd|th)?(?:(?:,\s*|\s+)(\d{4}))?\b",
                    RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                if (!match.Success || match.Index >= earliest
                    || !int.TryParse(match.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int matchDay))
                    continue;
                earliest = match.Index;
                month = number;
                day = matchDay;
                year = null;
                if (match.Groups[2].Success
                    && int.TryParse(match.Groups[2].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int matchYear))
                    year = matchYear;
                found = true;
            }
            return found;
        }
        private static bool TryDate(
            int year,
            int month,
            int day,
            out DateTime date)
        {
            date = default;
            try
            {
                // Month 13, or day 31 in a 30-day month, throws here and becomes false instead.
                date = new DateTime(year, month, day);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Holds a received time with a subject and body, both empty rather than null by default.
    /// </summary>
    public sealed class NurseryMailPiece
    {
        public DateTimeOffset Received { get; init; }
        public string Subject { get; init; } = string.Empty;
        public string Body { get; init; } = string.Empty;
    }
}
